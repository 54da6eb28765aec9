/*
 * Wraps one connected tester. It owns the protocol, a transmission built on DeviceInfo.PortName
 * and the firmware update service, and adds user prompts and error dialogs around their calls.
 * Download and delete forward to the transmission; an exception thrown while starting either call
 * becomes a message box and an empty or false result. Firmware update extracts and validates the
 * files, shows a progress window, switches to bootloader mode if needed, then burns, and always
 * cleans up the extracted file and closes the window. Status changes reach the UI through
 * TesterStatusChanged and the shared DeviceInfo.
 */
using BT910.Dtos;
using BT910.Extensions;
using BT910.Models;
using BT910.Resources.Locale;
using BT910.Services;
using BT910.Views;
using Microsoft.Win32;
using System;
using System.Management;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace BT910.Models
{
    public class BT910Tester
    {
        /// <summary>
        /// Raised with Downloading before a download and with Updating after firmware validation
        /// passes; it may be left null.
        /// </summary>
        public Action<DEVICE_STATUS> TesterStatusChanged { get; set; }

        internal ILandarenTransmission _testerTransmission;
        internal BT910Protocol _testerProtocol;
        private FirmwareUpdateService _firmwarwUpdateService;
        private DeviceInfo _deviceInfo;

        public DeviceInfo deviceInfo
        {
            get { return _deviceInfo; }
            set { _deviceInfo = value; }
        }

        /// <summary>
        /// deviceInfo must be non-null and carry a PortName. The same object is kept, so status
        /// changes made here are visible to whoever passed it.
        /// </summary>
        public BT910Tester(DeviceInfo deviceInfo)
        {
            _deviceInfo = deviceInfo;
            _testerProtocol = new BT910Protocol();
            _testerTransmission = new TransmissionService(deviceInfo.PortName, _testerProtocol);
            _firmwarwUpdateService = new FirmwareUpdateService();
        }

        /// <summary>
        /// Both confirmation dialogs must be answered Yes; declining either returns a completed
        /// false without contacting the device.
        /// </summary>
        public Task<bool> DeleteTestResult()
        {
            if (MessageBox.Show(Translator.getCurrentValue(nameof(ResTexts.resDelete_Confirm)), Translator.getCurrentValue(nameof(ResTexts.resNotice)), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes &&
                MessageBox.Show(Translator.getCurrentValue(nameof(ResTexts.resDelete_FinalConfirm)), Translator.getCurrentValue(nameof(ResTexts.resWarning)), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                // Catches only exceptions thrown while the delete call starts; a failure inside
                // the returned task reaches whoever awaits it.
                try
                {
                    return _testerTransmission.DeleteTestResult();
                }
                catch (Exception ex)
                {
                    LogService.Error(ex.Message);
                    MessageBox.Show(Translator.getCurrentValue(nameof(ResTexts.resDeleteTestResult_ErrorConnectionMessage)), Translator.getCurrentValue(nameof(ResTexts.resError)), MessageBoxButton.OK, MessageBoxImage.Error);

                    return Task.FromResult(false);
                }
            }

            return Task.FromResult(false);
        }

        public Task<string> DownloadTestResult()
        {
            try
            {
                TesterStatusChanged?.Invoke(DEVICE_STATUS.Downloading);
                return _testerTransmission.DownloadTestResult();
            }
            catch (Exception ex)
            {
                LogService.Error(ex.Message);
                MessageBox.Show(Translator.getCurrentValue(nameof(ResTexts.resDownload_ErrorMessage)), Translator.getCurrentValue(nameof(ResTexts.resError)), MessageBoxButton.OK, MessageBoxImage.Error);

                return Task.FromResult("");
            }
        }

        public async Task<FirmwareUpdateResult> FirmwareUpdate(string firmwarePath, string extractPath)
        {
            try
            {
                var outputFiles = _firmwarwUpdateService.ExtractFirmwareFiles(extractPath, firmwarePath);

                var firmwareUpdateResult = _firmwarwUpdateService.FirmwareFileValidation(deviceInfo, outputFiles);
                // Any validation result other than FileIsMatch returns here, before the window
                // opens or the status changes.
                if (firmwareUpdateResult != FirmwareUpdateResult.FileIsMatch)
                    return firmwareUpdateResult;

                ShowBackgroundWorkerWindow();
                TesterStatusChanged?.Invoke(DEVICE_STATUS.Updating);

                // A device already in bootloader mode skips the switch command.
                if (deviceInfo.DEVICE_STATUS != DEVICE_STATUS.BootloaderMode)
                {
                    // Change to bootloader mode.
                    if (await ChangeToBootloaderMode() == false)
                    {
                        LogService.Info("Change to Bootloader mode failed.");
                        return FirmwareUpdateResult.ChangeToBootloaderFail;
                    }
                }

                deviceInfo.DEVICE_STATUS = DEVICE_STATUS.Updating;

                // Start burning
                LogService.Info("Start burning...");
                return (await _firmwarwUpdateService.DoBurning() == true) ? FirmwareUpdateResult.Sucess : FirmwareUpdateResult.Fail;
            }
            catch (Exception ex)
            {
                LogService.Error(ex.Message);
                return FirmwareUpdateResult.Fail;
            }
            finally
            {
                // Runs on every exit, including the early validation return, so the extracted file
                // is removed and the window closed even when it was never shown.
                _firmwarwUpdateService.DeleteBinFileIfExist(extractPath);
                HideBackgroundWorkerWindow();
            }
        }

        /// <summary>
        /// Created once together with the tester and reused by every update.
        /// </summary>
        private BackgroundWorkerWindow backgroundWorkerWindow { get; set; } = new BackgroundWorkerWindow(Translator.getCurrentValue(nameof(ResTexts.resFWUpdate_Processing)));
        public Action<int> FirmwarwUpdateService_UpdateProgress;

        private void ShowBackgroundWorkerWindow()
        {
            backgroundWorkerWindow.Show();

            // Connects the window to the service's progress events so that burning progress shows
            // in it.
            this._firmwarwUpdateService.FirmwarwUpdateService_UpdateProgress += backgroundWorkerWindow.Worker_ProgressChanged;
        }

        private void HideBackgroundWorkerWindow()
        {
            backgroundWorkerWindow.Close();
        }

        protected virtual async Task<bool> ChangeToBootloaderMode()
        {
            await _testerTransmission.SendOtherCommand(_testerProtocol.CHANGE_TO_BOOTLOADER_MODE_COMMAND);
            _testerTransmission.EndTransmission();

            // Polls on a thread-pool thread until the bootloader device is found or the timer
            // started with 30000 reports it has timed out, then returns one final check.
            return await Task.Run(() =>
            {
                Timer timer = new Timer();
                timer.Start(30000);
                do
                {
                } while (!IsBootloaderMode() && !timer.timedout);
                timer.tmrComm!.Dispose();

                return IsBootloaderMode();
            });
        }

        /// <summary>
        /// True when PnPEntityService finds at least one device with the bootloader VID and PID.
        /// </summary>
        private bool IsBootloaderMode()
        {
            return (PnPEntityService.QueryByVIDAndPID(LandarenTesterConstants.sLANDAREN_BOOTLOADER_VID, LandarenTesterConstants.sLANDAREN_BOOTLOADER_PID).Count > 0) ? true : false;
        }
    }
}
