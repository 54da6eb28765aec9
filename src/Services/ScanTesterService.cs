/*
 * Watches the USB ports in a background loop for a supported tester and reports its state. Each
 * pass first looks for a device with the bootloader VID and PID. If none is present, it lists the
 * standard serial adapters and sends the identify command on each port, accepting the first reply
 * that matches the version pattern with an allowed model and customer code. A change of
 * DEVICE_STATUS replaces currentDeviceInfo and fires DeviceStatusChangedEvent on the loop's
 * thread. Start and StopScanTask share isScanning and the cancellation source, and init swaps the
 * command and pattern and resets the state.
 */
using BT910.Models;
using System.IO.Ports;
using System.Text.RegularExpressions;
using System.Threading;
namespace BT910.Services
{
    public class ScanTesterService
    {
        public DeviceInfo currentDeviceInfo { get; set; } = new DeviceInfo() { DEVICE_STATUS = DEVICE_STATUS.UNKNNOW };
        public Action<DeviceInfo> DeviceStatusChangedEvent { get; set; }
        string CHECK_DEVICE_IS_LANDAREN_COMMAND = "zf\r";

        private CancellationTokenSource ScanDeviceTask_TokenSource { get; set; } = new CancellationTokenSource();
        private bool isScanning { get; set; }

        string DeviceVersionPattern = LandarenTesterConstants.DeviceVersionPattern;

        public void init(string cmd, string pattern)
        {
            CHECK_DEVICE_IS_LANDAREN_COMMAND = cmd;
            DeviceVersionPattern = pattern;
            currentDeviceInfo = new DeviceInfo() { DEVICE_STATUS = DEVICE_STATUS.UNKNNOW };
            currentPortName = "";
        }
        string currentPortName { get; set; }
        public void Start()
        {

            // A second Start while a loop runs is ignored, so only one loop polls the ports.
            if (isScanning == true) return;
            isScanning = true;
            ScanDeviceTask_TokenSource = new CancellationTokenSource();
            CancellationToken ScanDevice_TaskToken = ScanDeviceTask_TokenSource.Token;

            Task.Run(() =>
            {
                DeviceInfo deviceInfo = new DeviceInfo();
                deviceInfo.DEVICE_STATUS = DEVICE_STATUS.NotFound;
                while (true)
                {
                    try
                    {
                        deviceInfo = hasBootloaderDevice();

                        if (deviceInfo.DEVICE_STATUS == DEVICE_STATUS.NotFound)
                        {
                            deviceInfo = DetectAndHandshake();
                        }

                        // Cancellation is checked after detection and before publishing, so a
                        // result found while stopping is dropped and does not overwrite
                        // StopScanTask's reset.
                        if (ScanDevice_TaskToken.IsCancellationRequested)
                        {
                            break;
                        }

                        // Only the status is compared, so a device reappearing on another port
                        // with the same status raises no event.
                        if (currentDeviceInfo.DEVICE_STATUS != deviceInfo.DEVICE_STATUS)
                        {
                            currentDeviceInfo = deviceInfo;
                            currentPortName = deviceInfo.PortName;
                            DeviceStatusChangedEvent?.Invoke(deviceInfo);
                        }
                        Thread.Sleep(500);
                    }
                    catch (Exception ex)
                    {
                        // Errors are logged and polling continues; only cancellation ends the
                        // loop.
                        LogService.Debug(ex.Message);
                    }
                }
                isScanning = false;
            });

        }
        /// <summary>
        /// Blocks the caller, checking every 200 ms, until the loop clears isScanning, then resets
        /// the device state. When no loop is running, it returns at once.
        /// </summary>
        public void StopScanTask()
        {
            ScanDeviceTask_TokenSource.Cancel();
            while (isScanning == true)
            {
                Thread.Sleep(200);
            }
            currentDeviceInfo = new DeviceInfo() { DEVICE_STATUS = DEVICE_STATUS.UNKNNOW };
            currentPortName = "";
            return;
        }
        private DeviceInfo hasBootloaderDevice()
        {
            var bootloaderList = PnPEntityService.QueryByVIDAndPID(LandarenTesterConstants.sLANDAREN_BOOTLOADER_VID, LandarenTesterConstants.sLANDAREN_BOOTLOADER_PID);

            if (bootloaderList.Count == 0)
            {
                return new DeviceInfo() { DEVICE_STATUS = DEVICE_STATUS.NotFound };
            }
            else
            {
                return new DeviceInfo()
                {
                    DEVICE_STATUS = DEVICE_STATUS.BootloaderMode,
                    PortName = bootloaderList.First().PortName
                };
            }
        }
        private DeviceInfo DetectAndHandshake()
        {
            // check CH340
            // check LANDAREN Device
            var CH340List = PnPEntityService.QueryByVIDAndPID(LandarenTesterConstants.sLANDAREN_Standard_VID, LandarenTesterConstants.sLANDAREN_Standard_PID);
            List<string> CH340PortNames = new List<string>();
            if (CH340List.Count > 0)
            {
                CH340PortNames = CH340List.Select(x => x.PortName).ToList();
            }
            else
            {
                // With no adapters present the known port is forgotten, so a reconnected device is
                // handshaken again.
                currentPortName = "";
            }
            foreach (var port in CH340PortNames)
            {
                // The port of the device already known is not reopened; its stored info is
                // returned unchanged.
                if(port == currentPortName)
                {
                    return currentDeviceInfo;
                }
                var deviceInfo = TryHandshake(port);
                if (deviceInfo != null && !String.IsNullOrEmpty(deviceInfo.DeviceName))
                {
                    return deviceInfo;
                }
            }
            return new DeviceInfo() { DEVICE_STATUS = DEVICE_STATUS.NotFound };

#pragma warning restore CA1416 // 驗證平台相容性
        }
        /// <summary>
        /// Opens the port with the shared serial settings and a 500 ms read timeout, sends one
        /// command, and closes the port before parsing. Any exception from the exchange reaches
        /// Start's loop.
        /// </summary>
        private DeviceInfo TryHandshake(string portName)
        {
            // Create new serial port and Open it
            SerialPort serialPort = new SerialPort(
                portName,
                LandarenTesterConstants.BAUD_RATE,
                LandarenTesterConstants.DEFAULT_PARITY,
                LandarenTesterConstants.DATA_TYPE,
                LandarenTesterConstants.DEFAULT_STOPBITES);
            serialPort.Encoding = System.Text.Encoding.UTF8;
            serialPort.ReadTimeout = 500;
            ComPortService ComPortService = new ComPortService();
            ComPortService.UpdateServiceSerialPort(serialPort);

            var retStr = ComPortService.SendReceiveData(CHECK_DEVICE_IS_LANDAREN_COMMAND);

            ComPortService.CloseSerialPort();
            var match = Regex.Match(retStr, DeviceVersionPattern);
            if (match.Success)
            {
                DeviceInfo deviceInfo = new DeviceInfo();
                deviceInfo.PortName = portName;

                deviceInfo.DeviceName = match.Groups[1].Value;

                deviceInfo.DeviceSeries = deviceInfo.DeviceName;

                // Firmware is the trimmed reply without its first two characters, and the version
                // is its last underscore-separated part; for example, firmware A_B_C gives version
                // C.
                deviceInfo.DeviceFirmware = retStr.Trim().Substring(2);
                var firmwarelist = deviceInfo.DeviceFirmware.Split('_');
                deviceInfo.CustomerCode = match.Groups[2].Value;
                deviceInfo.FirmwareVersion = firmwarelist.Last();
                deviceInfo.DEVICE_STATUS = DEVICE_STATUS.ReadWrite;


                // Only the BT910 model with a listed customer code is accepted, and that code is
                // also stored in the shared constants; other matches return null like a failed
                // match.
                if (deviceInfo.DeviceName == "BT910" && LandarenTesterConstants.CUSTOMER_CODE.Contains(deviceInfo.CustomerCode))
                {
                    LandarenTesterConstants.currentCustomerCode = deviceInfo.CustomerCode;
                    return deviceInfo;
                }
            }
            return null;
        }
    }
}
