/*
 * Plain data about one connected tester: its port, its identity strings, and a DEVICE_STATUS that
 * starts as UNKNNOW and is updated by BT910Tester.
 */
using BT910.Services;

namespace BT910.Models
{
    public class DeviceInfo
    {
        public string PortName { get; set; }
        public string DeviceName { get; set; }
        public string DeviceSeries { get; set; }
        public string CustomerCode { get; set; }
        public string DeviceFirmware { get; set; }
        public string FirmwareVersion { get; set; }

        public DEVICE_STATUS DEVICE_STATUS { get; set; } = DEVICE_STATUS.UNKNNOW;
    }
}
