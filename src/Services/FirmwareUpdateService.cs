/*
 * Turns a password-protected firmware zip into firmware written to a USB-attached STM32 device.
 * ExtractFirmwareFiles unpacks the .bin entries. FirmwareFileValidation checks their names against
 * the device, the customer code and, outside bootloader mode, the installed version, then stores
 * the chosen paths in fields. DoBurning reads the stored main program path, writes it with the
 * STM32 programmer tool while reporting simulated progress, and then restarts the device.
 * Validation must therefore succeed before DoBurning is called.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using BT910.Models;
using Ionic.Zip;

namespace BT910.Services;

public class FirmwareUpdateService
{
    private string mainProgramFilePath { get; set; } = "";
    private string flashFilePath { get; set; } = "";
    /// <summary>
    /// Invoked with each percentage on the thread running the update, which is a thread-pool thread
    /// when started through DoBurning, so UI subscribers must marshal to the UI thread themselves.
    /// </summary>
    public Action<int>? FirmwarwUpdateService_UpdateProgress;

    public FirmwareUpdateService()
    {
    }

    public Dictionary<string, string> ExtractFirmwareFiles(string extractPath, string firmwarePath)
    {
        // The whole extraction folder is deleted first, so files from an earlier package are never
        // returned with this one.
        DeleteBinFileIfExist(extractPath);
        extractPath = Path.GetFullPath(extractPath);
        // The single trailing separator makes the prefix test below accept only paths inside the
        // folder; without it C:\fw would also accept C:\fw2\x.bin.
        var extractRoot = Path.TrimEndingDirectorySeparator(extractPath) + Path.DirectorySeparatorChar;
        // {{file,filepath}}
        Dictionary<string, string> fileDict = new Dictionary<string, string>();
        using (ZipFile zipfile = new ZipFile(firmwarePath))
        {
            zipfile.Password = LandarenTesterConstants.ZIP_Password;

            foreach (ZipEntry e in zipfile)
            {
                // test if file is bin
                if (e.FileName.EndsWith(".bin", StringComparison.OrdinalIgnoreCase))
                {
                    // Resolving the full path collapses any ".." segments, so an entry such as
                    // ../x.bin lands outside the folder and is skipped.
                    var firmwareFullName = Path.GetFullPath(Path.Combine(extractPath, e.FileName));
                    if (!firmwareFullName.StartsWith(extractRoot, StringComparison.OrdinalIgnoreCase))
                    {
                        LogService.Info($"Skipped firmware entry {e.FileName} outside the extraction folder.");
                        continue;
                    }
                    e.Extract(extractPath, ExtractExistingFileAction.OverwriteSilently);
                    // The key is the entry name as stored, including any folder part; two entries
                    // with the same name would make Add throw.
                    fileDict.Add(e.FileName, firmwareFullName);
                }
            }
        }

        return fileDict;
    }

    /// <summary>
    /// Removes the entire folder and everything in it, not only .bin files; a missing folder is
    /// simply left alone.
    /// </summary>
    internal void DeleteBinFileIfExist(string extractPath)
    {
        if (Directory.Exists(extractPath))
        {
            Directory.Delete(extractPath, true);
        }

        return;
    }

    /// <summary>
    /// The first failing file decides the result and later files are not checked; FileIsMatch needs
    /// every file to pass and at least one main program file. Both paths are cleared first, so
    /// DoBurning never sees paths from an earlier package.
    /// </summary>
    internal FirmwareUpdateResult FirmwareFileValidation(DeviceInfo deviceInfo, Dictionary<string, string> files)
    {
        mainProgramFilePath = "";
        flashFilePath = "";
        if (files.Count == 0)
        {
            LogService.Info("No firmware file found.");
            return FirmwareUpdateResult.FileNotFound;
        }

        foreach (var (fileName, filePath) in files)
        {
            var firmwareFilename = Regex.Replace(fileName, @"\.bin$", "",RegexOptions.IgnoreCase);

            Match match = Regex.Match(firmwareFilename, LandarenTesterConstants.DeviceVersionPattern);
            if (!match.Success)
            {
                return FirmwareUpdateResult.FileNotFound;
            }

            var newDeviceName = match.Groups[1].Value;
            var newDeviceCustomerCode = match.Groups[2].Value;
            // Group 1 is read as the device name and group 2 as the customer code; the version is
            // everything from the first uppercase V onward, the form CheckVersion reads by
            // position.
            var newFirmwareVersion = firmwareFilename.Substring(firmwareFilename.IndexOf("V"));

            // check Firmware Device Type    
            if (!newDeviceName.Equals("BT910"))
            {
                LogService.Info($"Selected firmware {firmwareFilename} not for this device.");
                return FirmwareUpdateResult.InvalidDevice;
            }

            // check Firmware Customer Code
            if (newDeviceCustomerCode != LandarenTesterConstants.currentCustomerCode)
            {
                LogService.Info($"Selected firmware {firmwareFilename} not for this customer.");
                return FirmwareUpdateResult.InvalidDevice;
            }

            // Checking Version for non-bootloader
            if (deviceInfo.DEVICE_STATUS != DEVICE_STATUS.BootloaderMode) 
                if (!CheckVersion(deviceInfo.FirmwareVersion, newFirmwareVersion))
            {
                // In bootloader mode the version comparison is skipped, so any version is accepted
                // there.
                LogService.Info($"Device Firmware Version: {deviceInfo.FirmwareVersion} newer than Firmware Firmware Version: {newFirmwareVersion}.");
                return FirmwareUpdateResult.VersionIsOlder;
            }

            // A name containing "FLS" marks the flash file and anything else the main program; a
            // later file of the same kind replaces an earlier one.
            if (firmwareFilename.Contains("FLS"))
            {
                flashFilePath = filePath;
            }
            else
            {
                mainProgramFilePath = filePath;
            }
        }

        // A package holding only a flash file is rejected, because DoBurning writes the main
        // program.
        if (mainProgramFilePath == "")
        {
            return FirmwareUpdateResult.FileNotFound;
        }

        return FirmwareUpdateResult.FileIsMatch;
    }

    /// <summary>
    /// Reads two digits at indexes 1-2 as the major number and the single character at index 4 as
    /// the sub-version, compared by char code. With V12.3 on the device and V12.4 in the file, the
    /// majors match and '4' &gt; '3', so the result is true. Equal versions return false, so
    /// reinstalling the same version counts as older, and a higher major wins whatever the
    /// sub-version.
    /// </summary>
    protected bool CheckVersion(string DeviceFirmwareVersion, string NewFirmwareVersion)
    {
        var deviceVersion = int.Parse(DeviceFirmwareVersion.Substring(1, 2));
        var newdeviceVersion = int.Parse(NewFirmwareVersion.Substring(1, 2));
        var deviceSubVersion = Convert.ToChar(DeviceFirmwareVersion.Substring(4, 1));
        var newdeviceSubVersion = Convert.ToChar(NewFirmwareVersion.Substring(4, 1));

        if (newdeviceVersion < deviceVersion)
        {
            return false;
        }

        if (newdeviceVersion == deviceVersion)
        {
            if (newdeviceSubVersion <= deviceSubVersion)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        return true;
    }

    /// <summary>
    /// Returns true only on exit code 0. Progress is simulated: while the tool runs, the percentage
    /// rises by one every speed milliseconds until endPercent. With DoBurning's values, going from
    /// 1 to 100 at 1200 ms takes 99 steps, about 119 seconds.
    /// </summary>
    public bool DoSTM32FirmwareUpdate(int speed,int timeout,string binPath, string address, int startPercent, int endPercent)
    {
        int exitCode = 999;
        var currentPercent = startPercent;
        using (AutoResetEvent outputWaitHandle = new AutoResetEvent(false))
        using (AutoResetEvent errorWaitHandle = new AutoResetEvent(false))
        {
            Process? cmdProcess = null;
            {
                cmdProcess = new System.Diagnostics.Process();
                cmdProcess.StartInfo.FileName = "STM32CubeProgrammer\\bin\\STM32_Programmer_CLI.exe";
                // ArgumentList quotes each argument separately, so a bin path with spaces stays
                // one argument; -v asks the tool to verify after writing.
                cmdProcess.StartInfo.ArgumentList.Add("-c");
                cmdProcess.StartInfo.ArgumentList.Add("port=usb1");
                cmdProcess.StartInfo.ArgumentList.Add("-w");
                cmdProcess.StartInfo.ArgumentList.Add(binPath ?? "");
                cmdProcess.StartInfo.ArgumentList.Add(address ?? "");
                cmdProcess.StartInfo.ArgumentList.Add("-v");
                cmdProcess.StartInfo.UseShellExecute = false;
                cmdProcess.StartInfo.RedirectStandardOutput = true;
                cmdProcess.StartInfo.RedirectStandardError = true;
                cmdProcess.StartInfo.CreateNoWindow = true;
                try
                {
                    cmdProcess.Start();

                    // The handlers are attached before the Begin...ReadLine calls so no line is
                    // missed, and a null line marks the end of its stream.
                    cmdProcess.OutputDataReceived += (sender, e) =>
                    {
                        // Access output line: e.Data
                        if (e.Data == null)
                        {
                            outputWaitHandle.Set();
                        }
                        else
                        {
                            LogService.Debug(e.Data);
                        }
                    };

                    cmdProcess.ErrorDataReceived += (sender, e) =>
                    {
                        // Access error line: e.Data
                        if (e.Data == null)
                        {
                            errorWaitHandle.Set();
                        }
                        else
                        {
                            LogService.Debug(e.Data);
                        }
                    };

                    cmdProcess.BeginOutputReadLine();
                    cmdProcess.BeginErrorReadLine();

                    // The wait is bounded at timeout plus 30 seconds, which is 90 seconds for
                    // DoBurning's 60000.
                    var timer = new Timer();
                    timer.Start(timeout + 30000);
                    while ((!cmdProcess.HasExited) && (!timer.timedout))
                    {
                        if (currentPercent < endPercent)
                        {
                            currentPercent++;
                            FirmwarwUpdateService_UpdateProgress?.Invoke(currentPercent);
                            Thread.Sleep(speed);
                        }
                    }

                    if (!cmdProcess.HasExited)
                        cmdProcess.Kill();
                    exitCode = cmdProcess.ExitCode;
                    LogService.Info("STM32 burning result = " + exitCode);
                }
                catch (Exception ex)
                {
                    LogService.Warn(ex.Message);
                    return false;
                }
                finally
                {
                    // Waits up to timeout/100 ms on each stream (600 ms for 60000), so the last
                    // lines arrive before the process is disposed.
                    outputWaitHandle.WaitOne(timeout/100);
                    errorWaitHandle.WaitOne(timeout/100);
                    cmdProcess.Dispose();
                }
            }
        }

        if (exitCode == 0)
        {
            // After success, the bar is moved the rest of the way to endPercent in 100 ms steps.
            while (currentPercent < endPercent)
            {
                currentPercent++;
                FirmwarwUpdateService_UpdateProgress?.Invoke(currentPercent);
                Thread.Sleep(100);
            }
            return true;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// Sends the tool's -g command with the address and returns its exit code after a 500 ms pause.
    /// An exception gives -1, and DoBurning treats any non-zero value as a failed reset.
    /// </summary>
    public int ResetProgram(string address)
    {
        try
        {
            int exitCode = RunEXE(@"STM32CubeProgrammer\bin\STM32_Programmer_CLI.exe",
                "-c port=usb1 -g " + address); //reset system 
            Thread.Sleep(500);
            return exitCode;
        }
        catch (Exception ex)
        {
            LogService.Debug(ex.Message);
            return -1;
        }
    }

    /// <summary>
    /// Waits with no time limit. An exception in starting or waiting returns -1, which looks the
    /// same as a tool that itself exits with -1.
    /// </summary>
    public int RunEXE(string filename, string arg)
    {
        try
        {
            int ExitCode = -1;
            var proc = new System.Diagnostics.Process
            {
                StartInfo =
                {
                    FileName = filename,
                    Arguments = arg,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                }
            };
            // Both redirected streams are read and discarded, so the tool does not block on a full
            // output pipe.
            proc.OutputDataReceived += p_DataReceived;
            proc.ErrorDataReceived += p_DataReceived;

            proc.Start();
            proc.BeginErrorReadLine();
            proc.BeginOutputReadLine();
            proc.WaitForExit();
            ExitCode = proc.ExitCode;
            proc.Close();
            return ExitCode;
        }
        catch (Exception ex)
        {
            LogService.Debug(ex.ToString());
            return -1;
        }

    }

    private void p_DataReceived(object sender, DataReceivedEventArgs e)
    {
    }

    /// <summary>
    /// Runs on a thread-pool thread and writes only mainProgramFilePath; the flash path is not used
    /// here. A burn counts as successful only when the reset at the same address also exits with 0.
    /// </summary>
    internal Task<bool> DoBurning()
    {
        return Task.Run(() =>
        {
            if (DoSTM32FirmwareUpdate(1200, 60000, mainProgramFilePath, "0X08015000", 1, 100) == false)
            {
                LogService.Warn(
                    "buring " + Path.GetFileName(mainProgramFilePath).Split('\\').Last() + " failed");
                return false;
            }

            {
                LogService.Info(
                    "buring " + Path.GetFileName(mainProgramFilePath).Split('\\').Last() + " succeed");
                if (ResetProgram("0X08015000") != 0)
                {
                    LogService.Warn("reset failed");
                    return false;
                }

                LogService.Info("reset succeed");
            }

            return true;
        });
    }
}
