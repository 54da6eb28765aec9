using System.IO;
using System.IO.Ports;

namespace BT910
{
    public static class LandarenTesterConstants
    {
        /// <summary>
        /// Also names the data folder, so renaming it moves the log and the database to a new
        /// folder.
        /// </summary>
        public const string APPLICATION_NAME = "BT910";
        public const string APPLICATION_VERSION = "1.0.0";
        // log, firmware extraction folder and database
        public static readonly string APPLICATION_DATA_PATH = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), APPLICATION_NAME);

        #region serial port
        /// <summary>
        /// The serial settings are 115200 baud, 8 data bits, no parity and one stop bit.
        /// </summary>
        public const string CR = "\r";
        public const int BAUD_RATE = 115200;
        public const Parity DEFAULT_PARITY = Parity.None;
        public const int DATA_TYPE = 8;
        public const StopBits DEFAULT_STOPBITES = StopBits.One;
        #endregion

        // firmware id, such as BT910_<customer code>_V01.A: group 1 the device name, group 2 the customer code
        public const string DeviceVersionPattern = @"(BT\d+)_([A-Za-z0-9]+)_V\d{2}\.\w";
        // the customer codes that this build accepts (the maker's list is not part of these files)
        public static readonly string[] CUSTOMER_CODE = { "00" };
        /// <summary>
        /// Starts as the first accepted code and can be changed at run time. CUSTOMER_CODE must
        /// never be empty, or this class fails to initialize.
        /// </summary>
        public static string currentCustomerCode = CUSTOMER_CODE[0];
        // the maker's firmware ZIP password is not part of these files: null opens unencrypted ZIPs
        public static string ZIP_Password = null;

        public const int MAX_TEST_RESULT_COUNT = 1000;

        #region USB VID/PID
        // CH340 USB serial port
        public const string sLANDAREN_Standard_VID = "1A86";
        public const string sLANDAREN_Standard_PID = "7523";
        // STM32 USB DFU bootloader
        public const string sLANDAREN_BOOTLOADER_VID = "0483";
        public const string sLANDAREN_BOOTLOADER_PID = "DF11";
        #endregion
    }
}
