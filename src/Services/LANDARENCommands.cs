/*
 * Declares a transmission contract for deleting or downloading test results, sending other
 * commands and ending transmission, plus device-status and firmware-update-result enums.
 */
using System.Threading.Tasks;

namespace BT910.Services;

internal interface ILandarenTransmission
{
    Task<bool> DeleteTestResult();
    Task<string> DownloadTestResult();
    Task<string> SendOtherCommand(string command);
    void EndTransmission();
}
public enum DEVICE_STATUS
{
    /// <summary>
    /// Numbering starts at 1, so the following members take 2 through 7.
    /// </summary>
    UNKNNOW = 1,
    Invalid,
    NotFound,
    BootloaderMode,
    ReadWrite,
    Updating,
    Downloading,
}
public enum FirmwareUpdateResult
{
    Sucess = 0,
    Fail = 1,
    FileNotFound = 2,
    InvalidDevice = 3,
    VersionIsOlder = 4,
    FileIsMatch = 5,
    ChangeToBootloaderFail = 6,
}
