// Stand-in for the DALVALIO filter wheel, a device that is not here: it plays the wheel's serial
// protocol on a loopback TCP port, where the ASCOM Serial stand-in connects.
// Usage: mono FilterWheelDevice.exe PORT SLOTS [old]
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

class FilterWheelDevice
{
    static void Main(string[] args)
    {
        int slots = int.Parse(args[1]);
        bool old = args.Length > 2 && args[2] == "old";
        int current = 0;
        TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
        listener.Start();
        Console.WriteLine("Filter wheel with {0} slots, {1} firmware, on port {2}", slots, old ? "old" : "new", args[0]);
        while (true)
        {
            using (TcpClient client = listener.AcceptTcpClient())
            {
                NetworkStream stream = client.GetStream();
                Send(stream, old ? "1" : "2");
                string command = "";
                int b;
                while ((b = stream.ReadByte()) >= 0)
                {
                    command += (char)b;
                    // one hex digit selects a slot; other commands have three letters
                    int slot = Uri.IsHexDigit(command[0]) ? Convert.ToInt32(command, 16) : -1;
                    if (slot < 0 && command.Length < 3)
                        continue;
                    string answer = null;
                    if (slot >= 0)
                    {
                        if (slot < slots)
                        {
                            current = slot;
                            answer = (old ? slot + 1 : slot).ToString("X");
                        }
                    }
                    else if (!old && command == "VRS")
                        answer = "DALVALIO filter wheel stand-in 2.0";
                    else if (!old && command == "MXP")
                        answer = (slots - 1).ToString("X");
                    else if (!old && command == "NOW")
                        answer = current.ToString("X");
                    Console.WriteLine("{0} -> {1}", command, answer ?? "(no answer)");
                    if (answer != null)
                        Send(stream, answer);
                    command = "";
                }
            }
        }
    }

    static void Send(NetworkStream stream, string line)
    {
        byte[] bytes = Encoding.ASCII.GetBytes(line + "\r\n");
        stream.Write(bytes, 0, bytes.Length);
    }
}
