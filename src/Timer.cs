/*
 * One-shot timeout flag: Start disposes any earlier timer, clears timedout, and the new timer sets
 * it once the delay passes.
 */
namespace BT910
{
    public class Timer
    {
        public System.Threading.Timer tmrComm;
        public volatile bool timedout;

        public void Start(double milliseconds)
        {
            tmrComm?.Dispose();
            timedout = false;
            tmrComm = new System.Threading.Timer(_ => timedout = true, null, (long)milliseconds, System.Threading.Timeout.Infinite);
        }
    }
}
