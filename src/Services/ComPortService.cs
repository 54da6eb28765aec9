/*
 * Wraps one SerialPort for request/response exchanges and reports failures as result strings
 * instead of exceptions. A caller first hands over a port with UpdateServiceSerialPort, which
 * closes any previously open port. SendReceiveData then encodes text as ASCII, opens the port if
 * needed, and clears both buffers so stale bytes are not taken as the reply. It writes the
 * command, polls until the first byte arrives or the timer expires, then drains the input in
 * chunks.
 */
using System;
using System.IO.Ports;
using System.Text;
using System.Threading;
namespace BT910.Services
{
    class ComPortService
    {
        private SerialPort SerialPort { set; get; }
        /// <summary>
        /// Wait limit passed to Timer.Start on each exchange; SetTimeoutTime replaces it for later
        /// calls only.
        /// </summary>
        private double timeoutTime = 15000;
        public ComPortService()
        {
        }

        public SerialPort GetSerialPort()
        {
            return this.SerialPort;
        }

        public void SetTimeoutTime(double timeoutTime)
        {
            this.timeoutTime = timeoutTime;
        }

        public void UpdateServiceSerialPort(SerialPort SerialPort)
        {
            // Buffers are discarded before Close so nothing left over from the old port is
            // processed.
            if (this.SerialPort != null && this.SerialPort.IsOpen)
            {
                this.SerialPort.DiscardInBuffer();
                this.SerialPort.DiscardOutBuffer();
                this.SerialPort.Close();
            }
            this.SerialPort = SerialPort;
        }
        public String SendReceiveData(string cmdstr)
        {
            // Encoding.ASCII turns any character above 127 into '?' before sending.
            byte[] cmdByteArray = new byte[] { };
            LogService.Info("Start to Send Data: " + cmdstr);
            cmdByteArray = Encoding.ASCII.GetBytes(cmdstr);
            return SendReceiveData(cmdByteArray);
        }
        public String SendReceiveData(byte[] cmdByteArray)
        {
            // Return values mix sentinel strings with data: "SerialPort Null", "No response" when
            // the write throws, "Error" on timeout, otherwise the reply text.
            if (SerialPort == null)
            {
                return "SerialPort Null";
            }
            if (!SerialPort.IsOpen)
            {
                OpenSerialPort();
            }
            // Both buffers are cleared so the poll below only sees bytes that arrive after this
            // command.
            SerialPort.DiscardInBuffer();
            SerialPort.DiscardOutBuffer();
            if (SendData(cmdByteArray) == true)
            {
                Timer timer = new Timer();
                timer.Start(timeoutTime);

                // Polls every 20 ms and stops at the first available byte or when the timer
                // reports timeout; ReceiveData then tells the two cases apart by BytesToRead.
                while (SerialPort.BytesToRead == 0 && timer.timedout == false)
                {
                    Thread.Sleep(20);
                }
                timer.tmrComm.Dispose();
                return ReceiveData();
            }
            return "No response";
        }

        private Boolean SendData(byte[] cmdByteArray)
        {
            try
            {
                SerialPort.Write(cmdByteArray, 0, cmdByteArray.Length);
                LogService.Info("Send Data Successful");
            }
            catch (Exception e)
            {
                LogService.Error("Send Data Error: " + e.Message);
                return false;
            }
            return true;
        }

        private String ReceiveData()
        {
            int count = SerialPort.BytesToRead;
            if (count == 0)
            {
                LogService.Info("Receive Data Timeout");
                return "Error";
            }
            String receiveData = "";

            // Drains whatever is buffered, then waits 300 ms; bytes that arrive in that pause
            // start another round, so a reply ends only after a quiet 300 ms.
            while (SerialPort.BytesToRead > 0)
            {
                // Read the bytes in buffer and save it into receiveByteArray
                var receiveByteArray = new byte[SerialPort.BytesToRead];
                for (int i = 0; i < receiveByteArray.Length; i++)
                {
                    receiveByteArray[i] = Convert.ToByte(SerialPort.ReadByte());
                }
                // Convert the received bytes to an ASCII string and append it
                receiveData += Encoding.ASCII.GetString(receiveByteArray);
                Thread.Sleep(300);
            }
            LogService.Info("Receive Data: " + receiveData);
            return (string.IsNullOrEmpty(receiveData)) ? "No response" : receiveData;
        }

        public void OpenSerialPort()
        {
            // Throws if the port is already open or unavailable; SendReceiveData calls it only
            // when IsOpen is false.
            SerialPort.Open();
        }

        public void CloseSerialPort()
        {
            SerialPort.Close();
        }
    }
}
