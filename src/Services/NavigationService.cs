/*
 * Coordinates the application's windows. It shows the launch window, then the main window once
 * startup or a device status change calls NavigateToHome, and it swaps pages in the main frame. It
 * keeps one report window per model type. _mainWindowViewModel is only set inside NavigateToHome,
 * so Navigate and ShowTestReportWindow depend on that having run.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using BT910.Views;
using BT910.Database;
using BT910.Models;
using BT910.ViewModels;
using Microsoft.Extensions.DependencyInjection;

namespace BT910.Services
{
    public class NavigationService
    {
        readonly ScanTesterService _scanTesterService;

        private readonly IServiceProvider _serviceProvider;

        private readonly MainWindow _mainWindow;
        private MainWindowViewModel _mainWindowViewModel;

        private readonly LaunchWindow _launchWindow;

        private readonly Frame _mainFrame;

        private Dictionary<Type, TestReportWindow> TestReportWindowList { get; set; } = new Dictionary<Type, TestReportWindow>();

        private bool isAlreadyNavigated = false;

        public NavigationService(MainWindow mainWindow, LaunchWindow launchWindow, IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;

            _scanTesterService = _serviceProvider.GetRequiredService<ScanTesterService>();

            _launchWindow = launchWindow;

            _mainWindow = mainWindow;
            _mainFrame = _mainWindow.MainFrame;

            // Caps the main window at the primary screen size so it cannot open larger than the
            // display.
            _mainWindow.Width = SystemParameters.FullPrimaryScreenWidth < _mainWindow.Width ? SystemParameters.FullPrimaryScreenWidth : _mainWindow.Width;
            _mainWindow.Height = SystemParameters.FullPrimaryScreenHeight < _mainWindow.Height ? SystemParameters.FullPrimaryScreenHeight : _mainWindow.Height;

            _mainWindow.Closing += Exit;

            _scanTesterService.DeviceStatusChangedEvent += DeviceStatusChanged;
            DQAService.DisplayWindow += DisplayWindowForDQA;

        }

        /// <summary>
        /// For DQA, display windows
        /// </summary>
        /// <param name="str">
        /// 
        /// the str to displate
        /// </param>
        private async void DisplayWindowForDQA(string str)
        {
            if (str.ToLower() == "launch")
            {
                _launchWindow.Show();
                await Task.Delay(5000);
                _launchWindow.Hide();
            }

        }

        /// <summary>
        /// A device reaching ReadWrite or bootloader mode opens the main window early, without
        /// waiting for the startup delay.
        /// </summary>
        private void DeviceStatusChanged(DeviceInfo info)
        {
            if (info.DEVICE_STATUS == DEVICE_STATUS.ReadWrite || info.DEVICE_STATUS == DEVICE_STATUS.BootloaderMode)
            {
                NavigateToHome();
            }
        }

        /// <summary>
        /// The continuation after five seconds runs on a thread-pool thread, which is why
        /// NavigateToHome hands its work to the dispatcher.
        /// </summary>
        internal void Start()
        {
            _launchWindow.Show();
            Translator.LoadLocalizations();
            // hide launch window and show main window

            Task.Delay(5000).ContinueWith(t =>
            {
                 NavigateToHome();
            });
        }

        /// <summary>
        /// The outer check skips needless dispatching, and the flag makes only the first call, from
        /// the timer or from a device event, show the main window.
        /// </summary>
        internal void NavigateToHome()
        {
            if (isAlreadyNavigated)
            {
                return;
            }
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                // the dispatcher runs one call at a time: a second call queued before the first ran stops here
                if (isAlreadyNavigated) return;
                isAlreadyNavigated = true;
                _launchWindow.Hide();
                _mainWindowViewModel = _serviceProvider.GetRequiredService<MainWindowViewModel>();
                _mainWindow.DataContext = _mainWindowViewModel;
                _mainWindow.Show();
            });
        }

        /// <summary>
        /// Ends the whole process with exit code 0 when the main window closes, after closing the
        /// launch window and any visible report windows.
        /// </summary>
        internal void Exit(object? sender, System.ComponentModel.CancelEventArgs e)
        {
            _mainWindow.Hide();
            _launchWindow.Close();

            foreach (var window in TestReportWindowList.Values)
            {
                if (window.IsVisible)
                {
                    window.Close();
                }
            }

            Environment.Exit(0);
        }

        /// <summary>
        /// Each page and its view model come from the service provider; any other page name leaves
        /// the frame unchanged.
        /// </summary>
        internal void Navigate(string pageName)
        {
            if (pageName == "DownloadTestResult")
            {
                var page = _serviceProvider.GetRequiredService<DownloadTestResultPage>();
                page.DataContext = _serviceProvider.GetRequiredService<DownloadPageViewModel>();
                _mainFrame.Navigate(page);
            }
            else if (pageName == "ViewTestResult")
            {
                var page = _serviceProvider.GetRequiredService<ViewTestResultPage>();
                var vm = _serviceProvider.GetRequiredService<ViewResultPageViewModel>();
                page.DataContext = vm;
                vm.AllowUseChanged += _mainWindowViewModel.IsAllowUseChanged;
                _mainFrame.Navigate(page);
            }
            else if (pageName == "DeleteTestResult")
            {
                var page = _serviceProvider.GetRequiredService<DeleteTestResultPage>();
                page.DataContext = _serviceProvider.GetRequiredService<DeletePageViewModel>();
                _mainFrame.Navigate(page);
            }
            else if (pageName == "FirmwareUpdate")
            {
                var page = _serviceProvider.GetRequiredService<FirmwareUpdatePage>();
                page.DataContext = _serviceProvider.GetRequiredService<FirmwareUpdateViewModel>();
                _mainFrame.Navigate(page);
            }
        }

        /// <summary>
        /// Disables main-window use while opening, then re-enables it. A report window is created
        /// once per TModel and reused; a new window gets 500 ms before it is shown, and a visible
        /// window is restored from minimized and brought to the front.
        /// </summary>
        internal async void ShowTestReportWindow<TModel, TDto>() where TModel : TestResultBase<TDto>
        {
            _mainWindowViewModel.IsAllowUseChanged(false);

            var testReportWindow = TestReportWindowList.ContainsKey(typeof(TModel)) ? TestReportWindowList[typeof(TModel)] : null;
            if (testReportWindow == null)
            {
                testReportWindow = InitTestReportWindow<TModel, TDto>();
                await Task.Delay(500);
            }

            if (testReportWindow.IsVisible)
            {
                testReportWindow.WindowState = System.Windows.WindowState.Normal;
                testReportWindow.Activate();
            }
            else
            {
                testReportWindow.Show();
            }

            _mainWindowViewModel.IsAllowUseChanged(true);
        }

        /// <summary>
        /// Wires events in both directions: the view model updates the window's header check box
        /// and results, and note edits in the grid are saved through the view model. It then stores
        /// the window under typeof(TModel).
        /// </summary>
        private TestReportWindow InitTestReportWindow<TModel, TDto>() where TModel : TestResultBase<TDto>
        {
            var testReportWindow = new TestReportWindow();
            var vm = new TestReportViewModel<TModel, TDto>(_serviceProvider.GetRequiredService<IDataService<TDto>>());
            testReportWindow.DataContext = vm;
            vm.AllowUseChanged += _mainWindowViewModel.IsAllowUseChanged;
            vm.SetHeaderCheckBox += testReportWindow.SetHeaderCheckBox;
            vm.TestResultsChanged += testReportWindow.TestResultsChanged;
            testReportWindow.DataGridTestNoteUpdate += vm.SavingTestNote;

            testReportWindow.Width = SystemParameters.FullPrimaryScreenWidth < testReportWindow.Width ? SystemParameters.FullPrimaryScreenWidth : testReportWindow.Width;
            testReportWindow.Height = SystemParameters.FullPrimaryScreenHeight < testReportWindow.Height ? SystemParameters.FullPrimaryScreenHeight : testReportWindow.Height;
            TestReportWindowList.Add(typeof(TModel), testReportWindow);
            return testReportWindow;
        }
    }
}
