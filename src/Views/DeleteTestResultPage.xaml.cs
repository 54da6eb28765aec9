/*
 * Code-behind for the delete page. It only fills the title, info, button and not-connected texts
 * from the resource strings, once at construction and again each time DQAService raises
 * CultureInfoChanged.
 */
using BT910.Resources.Locale;
using BT910.Services;
using System.Windows.Controls;

namespace BT910.Views
{
    public partial class DeleteTestResultPage : Page
    {
        public DeleteTestResultPage()
        {
            InitializeComponent();
            SetTexts();

            // The static event holds this page; App registers the page as a singleton, so it
            // subscribes once.
            DQAService.CultureInfoChanged += SetTexts;
        }

        private void SetTexts()
        {
            Txt_Title.Text = Translator.getCurrentValue(nameof(ResTexts.resDelete));
            Txt_Info.Text = Translator.getCurrentValue(nameof(ResTexts.resDelete_Info));
            Btn_Delete.Content = Translator.getCurrentValue(nameof(ResTexts.resDelete_Button));
            Txt_TesterNotConnected.Text = Translator.getCurrentValue(nameof(ResTexts.resTesterNotConnected));
        }
    }
}
