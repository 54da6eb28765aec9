/*
 * Wraps one serial port to exchange protocol commands with a connected tester. Blocking
 * send-and-receive calls run on the thread pool. Delete and download report their outcome to the
 * user with localized message boxes.
 */
using BT910.Models;
using System.IO.Ports;
using System.Windows;
namespace BT910.Services
{
    public class TransmissionService : ILandarenTransmission
    {
        BT910Protocol TesterProtocol;
        ComPortService ComPortService = new ComPortService();
        public TransmissionService(string portName, BT910Protocol protocol)
        {
            TesterProtocol = protocol;
            // With a null port name, no serial port is configured; otherwise replies get a 3000 ms
            // read timeout.
            if (portName != null)
            {
                // Create new serial port and Open it
                SerialPort serialPort = new SerialPort(
                    portName,
                    LandarenTesterConstants.BAUD_RATE,
                    LandarenTesterConstants.DEFAULT_PARITY,
                    LandarenTesterConstants.DATA_TYPE,
                    LandarenTesterConstants.DEFAULT_STOPBITES);
                serialPort.Encoding = System.Text.Encoding.UTF8;
                serialPort.ReadTimeout = 3000;
                ComPortService.UpdateServiceSerialPort(serialPort);
            }
        }
        public async Task<bool> DeleteTestResult()
        {
            try
            {
                string retStr = await Task.Run(() =>
                    {
                        //送一個資料
                        return ComPortService.SendReceiveData(TesterProtocol.ERASE_DEVICE_DATA_COMMAND);
                    });

                // Success requires a non-empty reply containing the protocol's success marker; any
                // other reply is reported as a failure.
                if (retStr.Length > 0 && retStr.Contains(TesterProtocol.ERASE_DEVICE_DATA_SUCCESS_COMMAND))
                {
                    MessageBox.Show(Translator.getCurrentValue("resDelete_SuccessMessage"), Translator.getCurrentValue("resDelete_SuccessTitle"), MessageBoxButton.OK, MessageBoxImage.Information);
                    return true;
                }
                else
                {
                    MessageBox.Show(Translator.getCurrentValue("resDelete_ErrorMessage"), Translator.getCurrentValue("resDelete_ErrorTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
            }
            catch (System.Exception ex)
            {
                // An exception from the exchange is shown as a connection error and returned as
                // false.
                MessageBox.Show(Translator.getCurrentValue("resDeleteTestResult_ErrorConnectionMessage"), Translator.getCurrentValue("resDelete_ErrorTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }
        public async Task<string> DownloadTestResult()
        {

            try
            {
                return await Task.Run(() =>
                {
                    //送一個資料
                    return ComPortService.SendReceiveData(TesterProtocol.RECEIVE_DATA_COMMAND);
                });

            }
            catch (Exception ex)
            {
                // After showing the error, an empty string is returned, the same value a device
                // that sends nothing would produce.
                MessageBox.Show(Translator.getCurrentValue("resDownload_ErrorMessage"), Translator.getCurrentValue("resError"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return "";
        }
        public void EndTransmission()
        {

            ComPortService.CloseSerialPort();
        }


        public async Task<string> SendOtherCommand(string command)
        {

            // There is no catch here, so exceptions from the exchange reach the awaiting caller.
            return await Task.Run(() =>
            {
                return ComPortService.SendReceiveData(command);
            });
        }
    }
}
