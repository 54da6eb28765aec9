/*
 * Fixes the main window's title from the application-name constant and gives the four menu entries
 * translated labels. SetTexts re-applies the labels each time DQAService reports a culture change.
 */
using BT910.Resources.Locale;
using BT910.Services;
using System.Windows;
using System.Windows.Controls;

namespace BT910.Views
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            // The title is set once here and is not part of SetTexts, so a culture change leaves
            // it as it is.
            Title = LandarenTesterConstants.APPLICATION_NAME;
            SetTexts();

            DQAService.CultureInfoChanged += SetTexts;
        }

        private void SetTexts()
        {
            Menu_DownloadTestResult.Content = Translator.getCurrentValue(nameof(ResTexts.resDownload));
            Menu_ViewTestResult.Content = Translator.getCurrentValue(nameof(ResTexts.resViewResult));
            Menu_DeleteTestResult.Content = Translator.getCurrentValue(nameof(ResTexts.resDelete));
            Menu_FirmwareUpdate.Content = Translator.getCurrentValue(nameof(ResTexts.resFWUpdate));
        }
    }
}
