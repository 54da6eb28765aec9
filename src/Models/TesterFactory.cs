/*
 * Keeps one BT910Tester and replaces it whenever a different DeviceInfo is passed. GetTester
 * returns null until CreateTester has run.
 */
using BT910.Attributes;
using BT910.Dtos;
using BT910.Extensions;
using BT910.Models;
using BT910.Resources.Locale;
using BT910.Services;
using BT910.Views;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Internal;
using Microsoft.Win32;
using System.Management;
using System.Windows;

namespace BT910.Models
{
    public class TesterFactory
    {
        private BT910Tester _bt910Tester { get; set; }

        public void CreateTester(DeviceInfo deviceInfo)
        {
            // This is a reference comparison, because DeviceInfo has no equality override. A new
            // DeviceInfo with equal values still builds a new tester.
            if (_bt910Tester != null && _bt910Tester.deviceInfo == deviceInfo)
                return;

            _bt910Tester = new BT910Tester(deviceInfo);
        }

        public BT910Tester GetTester()
        {
            return _bt910Tester;
        }
    }
}
