/*
 * Static hub that runs space-separated text commands and serves shared UI actions. DoCommand reads
 * the second token as the keyword and the third as its argument, then changes culture, forwards to
 * the DisplayWindow callback, shows a localized message box, or opens the tool window.
 * ChangeCulture updates every culture setting, reloads Translator and fires CultureInfoChanged,
 * which other parts use to rebuild culture-bound objects. Initialize must run before
 * ShowDQAToolWindow, because the tool window's view model receives the stored service provider.
 */
using System;
using System.Globalization;
using System.Net;
using System.IO;
using System.Text.Json.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using BT910.Views;
using ClosedXML.Excel;
using static System.Net.WebRequestMethods;
using File = System.IO.File;
using System.Threading;
using WPFLocalizeExtension.Engine;
using BT910.ViewModels;

namespace BT910.Services
{
    class DQAService
    {
        /// <summary>
        /// Holds the single tool window instance; it is replaced once the window is no longer
        /// visible.
        /// </summary>
        private static DQAToolWindow? _dqaToolWindow;
        private static IServiceProvider _serviceProvider = null!;
        /// <summary>
        /// Raised after the new culture is fully applied, so subscribers read strings in the new
        /// language.
        /// </summary>
        public static Action CultureInfoChanged { get; set; } = null!;

        public static Action<string> DisplayWindow { get; set; } = null!;

        public static void Initialize(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }
        public static void DoCommand(string command)
        {
            try
            {
                // The first token is ignored; for "x locale en-US", cmdargs[1] is "locale" and
                // cmdargs[2] is "en-US". Only the keyword is lower-cased, so the argument keeps
                // its case.
                var cmdargs = command.Split(' ');
                switch (cmdargs[1].ToLower())
                {
                    case "locale":
                        ChangeCulture(cmdargs[2]);
                        break;
                    case "display":
                        // The display command does nothing unless some other code has assigned
                        // DisplayWindow.
                        DisplayWindow?.Invoke(cmdargs[2]);
                        break;
                    case "message":
                        showMessageBox(cmdargs[2]);
                        break;
                    case "tool":
                        ShowDQAToolWindow();
                        break;
                    // Unknown keywords are silently ignored.
                    default:
                        break;
                }
            }
            catch(Exception ex)
            {
                // Missing tokens (IndexOutOfRangeException) and unknown culture names both end up
                // here as an error box.
                MessageBox.Show("Run Command Failed : \n" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        
        private static void showMessageBox(string msgName)
        {
            switch(msgName)
            {
                case "printFailed":
                    MessageBox.Show(Translator.getCurrentValue("resReport_PrintFailed"), Translator.getCurrentValue("resError"), MessageBoxButton.OK, MessageBoxImage.Error);
                    break;
                case "exportFailed":
                    MessageBox.Show(Translator.getCurrentValue("resReport_ExportFailed"), Translator.getCurrentValue("resError"), MessageBoxButton.OK, MessageBoxImage.Error);
                    break;
                case "downloadFailed":
                    MessageBox.Show(Translator.getCurrentValue("resDownload_Failed"), Translator.getCurrentValue("resError"), MessageBoxButton.OK, MessageBoxImage.Error);
                    break;
                case "downloadConnectionError":
                    MessageBox.Show(Translator.getCurrentValue("resDownload_ErrorMessage"), Translator.getCurrentValue("resError"), MessageBoxButton.OK, MessageBoxImage.Error);
                    break;
                case "btFull":
                    // The storage-full cases use an information icon while keeping the error
                    // title.
                    MessageBox.Show(Translator.getCurrentValue("resDownload_BTFull"), Translator.getCurrentValue("resError"), MessageBoxButton.OK, MessageBoxImage.Information);
                    break;
                case "stFull":
                    MessageBox.Show(Translator.getCurrentValue("resDownload_STFull"), Translator.getCurrentValue("resError"), MessageBoxButton.OK, MessageBoxImage.Information);
                    break;
                case "deleteFailed":
                    MessageBox.Show(Translator.getCurrentValue("resDelete_ErrorMessage"), Translator.getCurrentValue("resDelete_ErrorTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                    break;
                case "deleteConnectionError":
                    MessageBox.Show(Translator.getCurrentValue("resDeleteTestResult_ErrorConnectionMessage"), Translator.getCurrentValue("resError"), MessageBoxButton.OK, MessageBoxImage.Error);
                    break;
                case "updateFailed":
                    MessageBox.Show(Translator.getCurrentValue("resFWUpdate_Failed"), Translator.getCurrentValue("resError"), MessageBoxButton.OK, MessageBoxImage.Error);
                    break;
                case "fileInvalid":
                    MessageBox.Show(Translator.getCurrentValue("resFWUpdate_FileInvalid"), Translator.getCurrentValue("resError"), MessageBoxButton.OK, MessageBoxImage.Error);
                    break;
                case "fileNotMatch":
                    MessageBox.Show(Translator.getCurrentValue("resFWUpdate_FileNotMatch"), Translator.getCurrentValue("resError"), MessageBoxButton.OK, MessageBoxImage.Error);
                    break;
                default:
                    // Any other name is used directly as a resource key, shown under the title
                    // "Test Only".
                    MessageBox.Show(Translator.getCurrentValue(msgName), "Test Only", MessageBoxButton.OK, MessageBoxImage.Information);
                    break;
            }
        }

        internal static void ChangeCulture(string locale)
        {

            var culture = new CultureInfo(locale);
            // Setting both the current thread and the process defaults means threads started
            // later, such as import tasks, parse and format with the new culture.
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            LocalizeDictionary.Instance.Culture = culture;
            // Translator is reloaded before the event fires, so handlers that call getCurrentValue
            // already get the new language.
            Translator.LoadLocalizations();
            CultureInfoChanged?.Invoke();
        }

        public static void ShowDQAToolWindow()
        {
            // A closed window reports IsVisible false, so a fresh window and view model are built;
            // an open one is only brought to the front.
            if (_dqaToolWindow == null || !_dqaToolWindow.IsVisible)
            {
                _dqaToolWindow = new DQAToolWindow();
                _dqaToolWindow.DataContext = new DQAToolViewModel(_serviceProvider);
                _dqaToolWindow.Show();
            }
            else
            {
                _dqaToolWindow.Activate();
            }
        }
    }
}
