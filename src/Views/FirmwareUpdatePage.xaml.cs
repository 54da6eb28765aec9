/*
 * Code-behind for the firmware update page. It only sets the page's label and button texts from
 * the resource strings, in the constructor and again after each CultureInfoChanged.
 */
using BT910.Resources.Locale;
using BT910.Services;
using System.Windows.Controls;

namespace BT910.Views
{
    public partial class FirmwareUpdatePage : Page
    {
        public FirmwareUpdatePage()
        {
            InitializeComponent();
            SetTexts();

            DQAService.CultureInfoChanged += SetTexts;
        }

        private void SetTexts()
        {
            Txt_Title.Text = Translator.getCurrentValue(nameof(ResTexts.resFWUpdate));
            Txt_Info.Text = Translator.getCurrentValue(nameof(ResTexts.resFWUpdate_Info));
            // Only the resource label is written here; this method does not put the device's
            // firmware version into Txt_CurrentVersion.
            Txt_CurrentVersion.Text = Translator.getCurrentValue(nameof(ResTexts.resFWUpdate_CurrentVersion));
            Btn_FirmwareUpdate.Content = Translator.getCurrentValue(nameof(ResTexts.resFWUpdate_Button));
            Txt_TesterNotConnected.Text = Translator.getCurrentValue(nameof(ResTexts.resTesterNotConnected));
        }
    }
}
