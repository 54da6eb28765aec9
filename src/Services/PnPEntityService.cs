/*
 * Looks up Windows Plug and Play devices through WMI Win32_PnPEntity queries, either by USB vendor
 * and product ID or by the port name shown in the caption. Values are escaped for WQL before being
 * placed in the query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;


namespace BT910.Services
{
    class PnPEntityService
    {
        public static List<PnPEntityInfo> QueryByVIDAndPID(string vid, string pid)
        {
            string query;
            List<PnPEntityInfo> pnpEntityInfoList = new();
            try
            {
                // The % wildcards match VID_xxxx&PID_yyyy anywhere in the device ID, so several
                // interfaces of one device can all be returned.
                query = $"SELECT * FROM Win32_PnPEntity WHERE PNPDeviceID LIKE '%VID_{EscapeWql(vid)}&PID_{EscapeWql(pid)}%'";
                using var managementObjectSearcher = new ManagementObjectSearcher("root\\CIMV2", query);
                using var managementObjects = managementObjectSearcher.Get();
                foreach (ManagementObject managementObject in managementObjects)
                {
                    using var _ = managementObject;
                    var pnpClassGuid = new Guid((string)managementObject["ClassGuid"]);

                    var pnpEntityInfo = new PnPEntityInfo
                    {
                        PNPDeviceID = (string)managementObject["PNPDeviceID"],
                        Name = (string)managementObject["Name"],
                        Description = (string)managementObject["Description"],
                        Service = (string)managementObject["Service"],
                        Status = (string)managementObject["Status"],
                        VendorID = Convert.ToUInt16(vid, 16),
                        ProductID = Convert.ToUInt16(pid, 16),
                        ClassGuid = pnpClassGuid,

                    };

                    // The port is the text between the first '(' and the first ')' of the caption;
                    // "USB Serial Device (COM5)" gives COM5, and a caption without both brackets
                    // leaves PortName null.
                    var portStart = managementObject["Caption"].ToString().IndexOf('(') + 1;
                    var portEnd = managementObject["Caption"].ToString().IndexOf(')');
                    if (portStart > 0 && portEnd != -1)
                    {
                        pnpEntityInfo.PortName = managementObject["Caption"].ToString().Substring(portStart, portEnd - portStart);
                    }
                    pnpEntityInfoList.Add(pnpEntityInfo);
                }

                return pnpEntityInfoList;
            }
            catch (Exception exception)
            {
                // Any failure is logged, and the entries collected before it are still returned.
                LogService.Error(exception.Message);

                return pnpEntityInfoList;
            }
        }

        /// <summary>
        /// Returns the first device whose caption contains the port name in brackets, or null when
        /// none does.
        /// </summary>
        internal static ManagementObject GetUSBDeviceInfo(string portName)
        {
            string query = "SELECT * FROM Win32_PnPEntity WHERE Caption LIKE '%(" + EscapeWql(portName) + ")%'";
            using ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", query);
            using var matchingUsbDevices = searcher.Get();
            return matchingUsbDevices.OfType<ManagementObject>().FirstOrDefault();
        }

        /// <summary>
        /// Backslashes are doubled before quotes are escaped, so the backslashes added for quotes
        /// are not doubled again; null returns null.
        /// </summary>
        private static string EscapeWql(string value)
        {
            return value?.Replace("\\", "\\\\").Replace("'", "\\'");
        }
    }

    public class PnPEntityInfo
    {
        //Property accessor methods
        public string PNPDeviceID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Service { get; set; }
        public string Status { get; set; }
        public ushort VendorID { get; set; }
        public ushort ProductID { get; set; }
        public Guid ClassGuid { get; set; }
        public string PortName { get; set; }
    }
}
