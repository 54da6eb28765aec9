/*
 * Sets translated labels on the page's battery-report, system-report and import buttons when the
 * page is built, and again whenever DQAService reports a culture change.
 */
using BT910.Dtos;
using BT910.Resources.Locale;
using BT910.Services;
using Microsoft.EntityFrameworkCore;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;

namespace BT910.Views
{
    /// <summary>
    /// ViewTestResultPage.xaml 的交互逻辑
    /// </summary>
    public partial class ViewTestResultPage : Page
    {
        public ViewTestResultPage()
        {
            InitializeComponent();
            SetTexts();

            DQAService.CultureInfoChanged += SetTexts;
        }

        private void SetTexts()
        {
            // The keys come from nameof on ResTexts members, so a key that no longer exists there
            // fails to compile rather than failing at runtime.
            Btn_BatteryTestReport.Content = Translator.getCurrentValue(nameof(ResTexts.resReport_BatteryTest));
            Btn_SystemTestReport.Content = Translator.getCurrentValue(nameof(ResTexts.resReport_SystemTest));
            Btn_Import.Content = Translator.getCurrentValue(nameof(ResTexts.resViewResult_Import));
        }
    }
}
