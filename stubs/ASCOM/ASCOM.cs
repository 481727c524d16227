// Stand-in for the ASCOM Platform: the types and members that the DALVALIO driver and its host use.
// Serial carries the port's traffic over TCP to the filter wheel stand-in (PortName is host:port).
using System;
using System.Collections;
using System.Net.Sockets;
using System.Text;
using Microsoft.Win32;

namespace ASCOM
{
    /// <summary>
    /// Derives directly from Exception in this stub; in ASCOM it derives from DriverException and
    /// carries an error number.
    /// </summary>
    public class NotConnectedException : Exception
    {
        public NotConnectedException(string message) : base(message) { }
    }

    public class InvalidValueException : Exception
    {
        public InvalidValueException(string message) : base(message) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DeviceIdAttribute : Attribute
    {
        public DeviceIdAttribute(string deviceId) { }
        public string DeviceName { get; set; }
    }

    // The settings are kept in the user's configuration file.
    public class SettingsProvider : System.Configuration.LocalFileSettingsProvider { }
}

namespace ASCOM.DeviceInterface
{
    public interface IFilterWheelV2
    {
        bool Connected { get; set; }
        string Description { get; }
        string DriverInfo { get; }
        string DriverVersion { get; }
        short InterfaceVersion { get; }
        string Name { get; }
        void SetupDialog();
        string Action(string actionName, string actionParameters);
        void CommandBlind(string command, bool raw);
        bool CommandBool(string command, bool raw);
        string CommandString(string command, bool raw);
        void Dispose();
        ArrayList SupportedActions { get; }
        int[] FocusOffsets { get; }
        string[] Names { get; }
        short Position { get; set; }
    }
}

namespace ASCOM.Utilities
{
    public class Util : IDisposable
    {
        public void Dispose() { }
    }

    public class Profile : IDisposable
    {
        public string DeviceType { get; set; }

        private string DriverKey(string id)
        {
            return @"Software\ASCOM\" + DeviceType + @" Drivers\" + id;
        }

        public void Register(string id, string description)
        {
            // This stub registers under the current user key; ASCOM's Profile keeps driver entries
            // under the local machine key.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(DriverKey(id)))
                key.SetValue("", description);
        }

        public void Unregister(string id)
        {
            Registry.CurrentUser.DeleteSubKeyTree(DriverKey(id), false);
        }

        public void Dispose() { }
    }

    public enum SerialSpeed { ps9600 = 9600 }
    public enum SerialParity { None }
    public enum SerialStopBits { One }

    public class Serial : IDisposable
    {
        private TcpClient client;
        private string received = "";

        public string PortName { get; set; }
        /// <summary>
        /// Speed, Parity, DataBits and StopBits are stored but never applied in this stub, unlike
        /// ASCOM's Serial, which configures the port with them.
        /// </summary>
        public SerialSpeed Speed { get; set; }
        public SerialParity Parity { get; set; }
        public int DataBits { get; set; }
        public SerialStopBits StopBits { get; set; }
        // in seconds
        public int ReceiveTimeout { get; set; }

        public bool Connected
        {
            get { return client != null; }
            set
            {
                if (value == Connected)
                    return;
                if (value)
                {
                    string[] hostPort = PortName.Split(':');
                    client = new TcpClient(hostPort[0], int.Parse(hostPort[1]));
                }
                else
                {
                    client.Close();
                    client = null;
                }
                received = "";
            }
        }

        public void Transmit(string data)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(data);
            client.GetStream().Write(bytes, 0, bytes.Length);
        }

        // Waits for at least one character and returns all that have arrived.
        public string Receive()
        {
            WaitFor(1);
            return Take(received.Length);
        }

        public string ReceiveCounted(int count)
        {
            WaitFor(count);
            return Take(count);
        }

        public void ClearBuffers()
        {
            while (client.Available > 0)
                Read();
            received = "";
        }

        public void Dispose()
        {
            Connected = false;
        }

        private void WaitFor(int count)
        {
            DateTime deadline = DateTime.Now.AddSeconds(ReceiveTimeout);
            while (received.Length < count)
            {
                double left = (deadline - DateTime.Now).TotalMilliseconds;
                if (left <= 0 || !client.Client.Poll((int)left * 1000, SelectMode.SelectRead))
                    throw new TimeoutException("Serial port timed out waiting for " + count + " characters");
                Read();
            }
        }

        private void Read()
        {
            byte[] bytes = new byte[256];
            int n = client.GetStream().Read(bytes, 0, bytes.Length);
            if (n == 0)
                throw new System.IO.IOException("The port was closed at the other end");
            received += Encoding.ASCII.GetString(bytes, 0, n);
        }

        private string Take(int count)
        {
            string data = received.Substring(0, count);
            received = received.Substring(count);
            return data;
        }
    }
}
