/*
 * Shows whether a tester is attached and, when one is, lets a bound command ask it to delete its
 * stored test results. ScanTesterService reports device status changes, and each report is queued
 * onto the UI dispatcher. A read-write status marks the tester connected, builds a tester through
 * TesterFactory and keeps it for the command; any other status marks it disconnected. After each
 * report the page image switches between the delete picture and the disconnected picture from
 * application resources.
 */
using BT910.Command;
using BT910.Models;
using BT910.Services;
using BT910.Views;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace BT910.ViewModels
{
    internal class DeletePageViewModel : ViewModelBase
    {
        private bool _isTesterConnected;
        private BitmapImage _deleteImage;

        public bool IsTesterConnected
        {
            set
            {
                _isTesterConnected = value;
                OnPropertyChanged(nameof(IsTesterConnected));
            }
            get
            {
                return _isTesterConnected;
            }
        }

        public BitmapImage DeleteImage
        {
            set
            {
                _deleteImage = value;
                OnPropertyChanged(nameof(DeleteImage));
            }
            get
            {
                return _deleteImage;
            }
        }

        public System.Windows.Input.ICommand DeleteCommand { get; }
        private readonly TesterFactory _testerFactory;
        private BT910Tester _bt910Tester { set; get; }

        /// <summary>
        /// Handling the scanner's current device info right after subscribing sets the starting
        /// state, so a tester attached before this page was built still shows as connected.
        /// </summary>
        public DeletePageViewModel(ScanTesterService scanTesterService, TesterFactory testerFactory)
        {
            _testerFactory = testerFactory;

            DeleteCommand = new RelayCommand(Delete);

            scanTesterService.DeviceStatusChangedEvent += DeviceStatusChanged;
            DeviceStatusChanged(scanTesterService.currentDeviceInfo);
        }

        /// <summary>
        /// Does nothing while disconnected; the tester it calls is the one stored by the most
        /// recent read-write status report.
        /// </summary>
        private async void Delete()
        {
            if (IsTesterConnected)
            {
                await _bt910Tester.DeleteTestResult();
            }
        }

        private void DeviceStatusChanged(Models.DeviceInfo info)
        {
            // InvokeAsync queues the body, so the bound properties change and the resources are
            // read on the UI thread; this holds even for the constructor's own call, whose result
            // appears only after the queued work runs.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                if (info.DEVICE_STATUS == DEVICE_STATUS.ReadWrite)
                {
                    IsTesterConnected = true;
                    _testerFactory.CreateTester(info);
                    _bt910Tester = _testerFactory.GetTester();
                }
                else
                {
                    IsTesterConnected = false;
                }

                doUIRefresh();
            });
        }

        private void doUIRefresh()
        {
            if (IsTesterConnected)
            {
                DeleteImage = (BitmapImage)Application.Current.Resources["DeleteImage"];
            }
            else
            {
                DeleteImage = (BitmapImage)Application.Current.Resources["TesterDisconnectedImage"];
            }
        }
    }
}
