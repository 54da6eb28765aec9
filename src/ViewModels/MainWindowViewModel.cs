/*
 * Tracks the state of a tester device reported by the scan service and exposes it as bindable
 * flags, a status icon and the current page. The constructor subscribes to the scan service's
 * status event and also runs the handler once with the current device info, so the view starts in
 * the right state without waiting for an event. The handler sets the flags for each status, and in
 * ReadWrite or BootloaderMode has the factory create a tester and subscribes to that tester's
 * status events. It then picks the icon and navigates. Tester statuses Updating and Downloading
 * turn IsAllowUse off, and any other status turns it back on.
 */
using System.Windows.Input;
using System.Windows.Media.Imaging;
using BT910.Models;
using BT910.Services;
using System.Windows.Threading;
using BT910.Command;
using System.Windows;

namespace BT910.ViewModels;

public class MainWindowViewModel : ViewModelBase
{

    private string _version = LandarenTesterConstants.APPLICATION_VERSION;
    private string _currentPage;
    private bool _isTesterConnected;
    private bool _isAllowUpdate;
    /// <summary>
    /// Starts true so the UI is usable before any tester status arrives.
    /// </summary>
    private bool _isAllowUse = true;
    private BitmapImage _statusIcon;
    /// <summary>
    /// Null until a ReadWrite or BootloaderMode status has made the factory create a tester.
    /// </summary>
    private BT910Tester? _bt910Tester = null;
    private readonly TesterFactory _testerFactory;

    public string version => _version;
    public string CurrentPage
    {
        get => _currentPage;
        set
        {
            _currentPage = value;
            OnPropertyChanged(nameof(CurrentPage));
        }
    }
    public bool IsTesterConnected
    {
        get => _isTesterConnected;
        set
        {
            _isTesterConnected = value;
            OnPropertyChanged(nameof(IsTesterConnected));
        }
    }

    public bool IsAllowUpdate
    {
        get => _isAllowUpdate;
        set
        {
            _isAllowUpdate = value;
            OnPropertyChanged(nameof(IsAllowUpdate));
        }
    }

    public bool IsAllowUse
    {
        get => _isAllowUse;
        set
        {
            _isAllowUse = value;
            OnPropertyChanged(nameof(IsAllowUse));
        }
    }

    public BitmapImage StatusIcon
    {
        get => _statusIcon;
        set
        {
            _statusIcon = value;
            OnPropertyChanged(nameof(StatusIcon));
        }
    }

    public ICommand NavigateCommand { get; }

    private NavigationService _navigationService { get; }

    public MainWindowViewModel(ScanTesterService scanTesterService,
                               NavigationService navigationService,
                               TesterFactory testerFactory
                              )
    {
        _navigationService = navigationService;
        NavigateCommand = new RelayCommand<string>(Navigate);

        scanTesterService.DeviceStatusChangedEvent += DeviceStatusChanged;
        _testerFactory = testerFactory;
        // Runs the handler directly with the scan service's current info so a device that is
        // already attached is reflected immediately.
        DeviceStatusChanged(scanTesterService.currentDeviceInfo);
    }

    /// <summary>
    /// 裝置狀態變更
    /// </summary>
    private void DeviceStatusChanged(DeviceInfo info)
    {
        // InvokeAsync queues the body on the WPF dispatcher, so the bound properties change on the
        // UI thread whichever thread raised the event, and this method returns before the body
        // runs.
        Application.Current.Dispatcher.InvokeAsync(() =>
        {
            LogService.Debug($"device status {info.DEVICE_STATUS}");

            switch (info.DEVICE_STATUS)
            {
                case DEVICE_STATUS.ReadWrite:
                    IsAllowUse = true;
                    IsTesterConnected = true;
                    IsAllowUpdate = true;
                    _testerFactory.CreateTester(info);
                    _bt910Tester = _testerFactory.GetTester();
                    _bt910Tester.TesterStatusChanged += TesterStatusChanged;
                    break;

                // Unlike ReadWrite, this leaves IsTesterConnected as it was but still allows
                // updates, so doUIRefresh shows the connected icon for a bootloader device.
                case DEVICE_STATUS.BootloaderMode:
                    IsAllowUse = true;
                    IsAllowUpdate = true;
                    _testerFactory.CreateTester(info);
                    _bt910Tester = _testerFactory.GetTester();
                    _bt910Tester.TesterStatusChanged += TesterStatusChanged;
                    break;

                // Any other status clears both flags; IsAllowUse and _bt910Tester keep their
                // previous values.
                default:
                    IsTesterConnected = false;
                    IsAllowUpdate = false;
                    break;
            }
            doUIRefresh();
        });
    }

    /// <summary>
    /// Updating and Downloading lock the UI through IsAllowUse = false; every other status unlocks
    /// it.
    /// </summary>
    private void TesterStatusChanged(DEVICE_STATUS status)
    {
        switch (status)
        {
            case DEVICE_STATUS.Updating:
            case DEVICE_STATUS.Downloading:
                IsAllowUseChanged(false);
                break;
            default:
                IsAllowUseChanged(true);
                break;
        }
    }
    public void IsAllowUseChanged(bool isAllow)
    {
        IsAllowUse = isAllow;
    }

    /// <summary>
    /// 主畫面刷新
    /// </summary>
    private void doUIRefresh()
    {
        // The icon shows connected if either flag is set, e.g. BootloaderMode with
        // IsTesterConnected false still gives "ConnectedIcon".
        if (IsTesterConnected || IsAllowUpdate)
        {
            StatusIcon = (BitmapImage)Application.Current.Resources["ConnectedIcon"];
        }
        else
        {
            StatusIcon = (BitmapImage)Application.Current.Resources["DisconnectIcon"];
        }
        // Only the first refresh chooses a page: with CurrentPage null it becomes
        // "DownloadTestResult" when connected, else "ViewTestResult"; later refreshes keep the
        // page and navigate to it again.
        CurrentPage = CurrentPage == null ? IsTesterConnected ? "DownloadTestResult" : "ViewTestResult" : CurrentPage;
        Navigate(CurrentPage);
    }

    private void Navigate(string pageName)
    {

        _navigationService.Navigate(pageName);
    }


}
