/*
 * Code-behind for the download page: its visible texts come from the resource strings, set in the
 * constructor and reset on every CultureInfoChanged, so a language switch shows at once.
 */
using BT910.Resources.Locale;
using BT910.Services;
using System.Windows.Controls;

namespace BT910.Views
{
    public partial class DownloadTestResultPage : Page
    {
        public DownloadTestResultPage()
        {
            InitializeComponent();
            SetTexts();

            // Subscribing after the first SetTexts; the static event keeps this singleton page
            // alive.
            DQAService.CultureInfoChanged += SetTexts;
        }

        private void SetTexts()
        {
            Txt_Title.Text = Translator.getCurrentValue(nameof(ResTexts.resDownload));
            Txt_Info.Text = Translator.getCurrentValue(nameof(ResTexts.resDownload_Info));
            Btn_Download.Content = Translator.getCurrentValue(nameof(ResTexts.resDownload_Button));
            Txt_TesterNotConnected.Text = Translator.getCurrentValue(nameof(ResTexts.resTesterNotConnected));
        }
    }
}
