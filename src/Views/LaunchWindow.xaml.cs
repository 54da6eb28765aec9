/*
 * Shows the launch window with its view model, a translated title and a loading status, and
 * re-applies both texts whenever DQAService reports a culture change.
 */
using BT910.Resources.Locale;
using BT910.Services;
using BT910.ViewModels;
using System.Windows;

namespace BT910.Views
{

    public partial class LaunchWindow : Window
    {
        public LaunchWindow()
        {
            InitializeComponent();
            DataContext = new LaunchWindowViewModel();
            SetTexts();

            DQAService.CultureInfoChanged += SetTexts;
        }

        private void SetTexts()
        {
            Txt_Title.Text = Translator.getCurrentValue(nameof(ResTexts.resLaunch_Title));
            Txt_Status.Text = Translator.getCurrentValue(nameof(ResTexts.resLoading));
        }
    }
}
