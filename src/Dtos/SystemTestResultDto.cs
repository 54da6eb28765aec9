/*
 * One stored system test (cranking, idle, load and ripple). The result fields are BT910Protocol
 * enums, and voltages, times and the test time are strings, so SQL comparisons on them compare
 * text.
 */
using static BT910.Models.BT910Protocol;

namespace BT910.Dtos
{
    public class SystemTestResultDto
    {
        public int Id { get; set; }
        public string Note { get; set; }
        public TestType TestType { get; set; }
        public VoltageChannel VoltageChannel { get; set; }
        public DieselCheck DieselCheck { get; set; }
        public CrankingResult CrankingResult { get; set; }
        public string CrankingVoltage { get; set; }
        public string CrankingTime { get; set; }
        public IdleResult IdleResult { get; set; }
        public string IdleVoltage { get; set; }
        public LoadResult LoadResult { get; set; }
        public string LoadVoltage { get; set; }
        public RippleResult RippleResult { get; set; }
        public string RippleVoltage { get; set; }
        public string TestTime { get; set; }
    }
}
