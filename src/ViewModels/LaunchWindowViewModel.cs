/*
 * Holds the application version constant and exposes it read-only for binding.
 */
namespace BT910.ViewModels
{
    public class LaunchWindowViewModel : ViewModelBase
    {
        private string _version = LandarenTesterConstants.APPLICATION_VERSION;
        public string version { get { return _version; } }

        public LaunchWindowViewModel()
        {
        }
    }
}
