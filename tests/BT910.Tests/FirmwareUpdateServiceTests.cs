/*
 * Checks that FirmwareUpdateService extracts from a ZIP only the entry named like firmware for the
 * current customer code, and how FirmwareFileValidation judges the files against a device's mode
 * and firmware version.
 */
using BT910.Models;
using BT910.Services;
using Ionic.Zip;

namespace BT910.Tests;

public class FirmwareUpdateServiceTests
{
    [Fact]
    public void FirmwareZipIsExtractedAndChecked()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        var code = LandarenTesterConstants.currentCustomerCode;
        try
        {
            var zipPath = Path.Combine(folder, "firmware.zip");
            using (var zip = new ZipFile())
            {
                // The ZIP holds one valid firmware file, a text file, and an entry whose path
                // leads out of the extraction folder.
                zip.AddEntry($"BT910_{code}_V01.B.bin", new byte[] { 1, 2, 3 });
                zip.AddEntry("readme.txt", "not firmware");
                zip.AddEntry($"../BT910_{code}_V09.A.bin", new byte[] { 4 });
                zip.Save(zipPath);
            }
            var service = new FirmwareUpdateService();
            var device = new DeviceInfo { DEVICE_STATUS = DEVICE_STATUS.ReadWrite, FirmwareVersion = "V01.A" };

            // Extraction goes into a "bin" subfolder; the result maps each kept file to its
            // extracted path.
            var files = service.ExtractFirmwareFiles(Path.Combine(folder, "bin"), zipPath);
            Assert.True(File.Exists(Assert.Single(files).Value));
            // The entry with "../" must not be written to the parent folder.
            Assert.False(File.Exists(Path.Combine(folder, $"BT910_{code}_V09.A.bin")));
            // A read-write device on V01.A and a V01.B file give FileIsMatch.
            Assert.Equal(FirmwareUpdateResult.FileIsMatch, service.FirmwareFileValidation(device, files));

            device.FirmwareVersion = "V01.B";
            // With the device already on V01.B, the same file gives VersionIsOlder.
            Assert.Equal(FirmwareUpdateResult.VersionIsOlder, service.FirmwareFileValidation(device, files));
            device.DEVICE_STATUS = DEVICE_STATUS.BootloaderMode;
            // In bootloader mode the same file matches again, although its version equals the
            // device's.
            Assert.Equal(FirmwareUpdateResult.FileIsMatch, service.FirmwareFileValidation(device, files));
            // A BT920 file name does not fit this device and gives InvalidDevice.
            Assert.Equal(FirmwareUpdateResult.InvalidDevice,
                service.FirmwareFileValidation(device, new Dictionary<string, string> { { $"BT920_{code}_V02.A.bin", "" } }));
            // An empty file list gives FileNotFound.
            Assert.Equal(FirmwareUpdateResult.FileNotFound, service.FirmwareFileValidation(device, new Dictionary<string, string>()));
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }
}
