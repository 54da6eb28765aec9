/*
 * Tracks whether a tester is attached and runs a firmware update from a ZIP file the user chooses.
 * ScanTesterService reports device status through DeviceStatusChangedEvent. Each report is applied
 * on the UI thread: it updates IsTesterConnected, the shown version and the status image, and on
 * connection asks TesterFactory for a fresh tester. FirmwareUpdateCommand uses that tester,
 * pausing the scan around the update and restarting it afterwards, and turns the result into a
 * localized message box.
 */
using BT910.Command;
using BT910.Models;
using BT910.Services;
using Microsoft.Win32;
using System;
using System.IO;
using System.Windows;

namespace BT910.ViewModels
{
    internal class FirmwareUpdateViewModel : ViewModelBase
    {
        private bool _isTesterConnected;
        private System.Windows.Media.Imaging.BitmapImage _firmwareUpdateImage;
        private string _currentFirmwareVersion;
        private readonly ScanTesterService _scanTesterService;
        private readonly TesterFactory _testerFactory;

        /// <summary>
        /// Set only by DeviceStatusChanged when the device reports a connected state;
        /// FirmwareUpdate checks IsTesterConnected before using it.
        /// </summary>
        private BT910Tester _bt910Tester { get; set; }

        public bool IsTesterConnected
        {
            get { return _isTesterConnected; }
            set
            {
                _isTesterConnected = value;
                OnPropertyChanged(nameof(IsTesterConnected));
            }
        }

        public System.Windows.Media.Imaging.BitmapImage FirmwareUpdateImage
        {
            get { return _firmwareUpdateImage; }
            set
            {
                _firmwareUpdateImage = value;
                OnPropertyChanged(nameof(FirmwareUpdateImage));
            }
        }

        public string CurrentFirmwareVersion
        {
            get { return _currentFirmwareVersion; }
            set
            {
                _currentFirmwareVersion = value;
                OnPropertyChanged(nameof(CurrentFirmwareVersion));
            }
        }

        public System.Windows.Input.ICommand FirmwareUpdateCommand { get; }

        public FirmwareUpdateViewModel(
            ScanTesterService scanTesterService,
            TesterFactory testerFactory)
        {
            _scanTesterService = scanTesterService;
            _testerFactory = testerFactory;

            // 订阅设备状态变化事件
            scanTesterService.DeviceStatusChangedEvent += DeviceStatusChanged;
            // Applies the status already known at construction, so the view starts from the
            // current device state instead of waiting for the next event.
            DeviceStatusChanged(scanTesterService.currentDeviceInfo);

            FirmwareUpdateCommand = new RelayCommand(FirmwareUpdate);
        }

        /// <summary>
        /// Does nothing unless a tester is connected and the user picks a file. Scanning is stopped
        /// just before the update. The finally block calls Start on every path, including a
        /// cancelled file dialog or a disconnected tester, because an early return still runs
        /// finally.
        /// </summary>
        private async void FirmwareUpdate()
        {
            try
            {
                if (IsTesterConnected)
                {
                    string filePath = GetFirmwareFilePath();
                    if (filePath == null) return;

                    string destinationPath = $"{LandarenTesterConstants.APPLICATION_DATA_PATH}/bin/";

                    _scanTesterService.StopScanTask();
                    FirmwareUpdateResult updateResult = await _bt910Tester.FirmwareUpdate(filePath, destinationPath);

                    // VersionIsOlder is reported with the file-not-match text, and FileNotFound
                    // and InvalidDevice share the invalid-file text. Any result not listed here
                    // falls through to the generic failure message.
                    if (updateResult == FirmwareUpdateResult.VersionIsOlder)
                    {
                        MessageBox.Show(Translator.getCurrentValue("resFWUpdate_FileNotMatch"),
                                      Translator.getCurrentValue("resNotice"),
                                      MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    else if (updateResult == FirmwareUpdateResult.FileNotFound ||
                            updateResult == FirmwareUpdateResult.InvalidDevice)
                    {
                        MessageBox.Show(Translator.getCurrentValue("resFWUpdate_FileInvalid"),
                                      Translator.getCurrentValue("resNotice"),
                                      MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    else if (updateResult == FirmwareUpdateResult.Sucess)
                    {
                        MessageBox.Show(Translator.getCurrentValue("resFWUpdate_Success"),
                                      Translator.getCurrentValue("resInfo"),
                                      MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else
                    {
                        MessageBox.Show(Translator.getCurrentValue("resFWUpdate_Failed"),
                                      Translator.getCurrentValue("resError"),
                                      MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
            catch (Exception e)
            {
                // Only the exception message is logged before the generic failure box is shown.
                LogService.Error(e.Message);
                MessageBox.Show(Translator.getCurrentValue("resFWUpdate_Failed"),
                              Translator.getCurrentValue("resError"),
                              MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                _scanTesterService.Start();
            }
        }

        private string GetFirmwareFilePath()
        {
            var openFileDialog = new OpenFileDialog
            {
                Title = Translator.getCurrentValue("resFWUpdate_ChooseFile"),
                Filter = "ZIP File|*.zip",
                FilterIndex = 1
            };

            // ShowDialog returns a nullable bool, so both false and null count as a cancel and
            // yield null.
            if (openFileDialog.ShowDialog() == true)
            {
                return openFileDialog.FileName;
            }

            return null;
        }

        /// <summary>
        /// Marshals the update onto the UI dispatcher with InvokeAsync, without waiting for it to
        /// run. Both ReadWrite and BootloaderMode count as connected. On connection a tester is
        /// created for this device and kept in _bt910Tester, and an empty firmware string is shown
        /// as "--".
        /// </summary>
        private void DeviceStatusChanged(DeviceInfo info)
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                if (info.DEVICE_STATUS == DEVICE_STATUS.ReadWrite || info.DEVICE_STATUS == DEVICE_STATUS.BootloaderMode)
                {
                    IsTesterConnected = true;
                    CurrentFirmwareVersion = string.IsNullOrEmpty(info.DeviceFirmware) ? "--" : info.DeviceFirmware;
                    _testerFactory.CreateTester(info);
                    _bt910Tester = _testerFactory.GetTester();
                }
                else
                {
                    IsTesterConnected = false;
                    CurrentFirmwareVersion = "--";
                }

                doUIRefresh();
            });
        }

        /// <summary>
        /// Picks the status image from application resources by key; the resource must be a
        /// BitmapImage or the cast throws.
        /// </summary>
        private void doUIRefresh()
        {
            if (IsTesterConnected)
            {
                FirmwareUpdateImage = (System.Windows.Media.Imaging.BitmapImage)Application.Current.Resources["FirmwareUpdateImage"];
            }
            else
            {
                FirmwareUpdateImage = (System.Windows.Media.Imaging.BitmapImage)Application.Current.Resources["TesterDisconnectedImage"];
            }
        }
    }
}
