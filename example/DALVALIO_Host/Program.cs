// Does the ASCOM host's part (the ASCOM Platform and an astronomy program, which are not here):
// loads the DALVALIO driver and runs the commands read from standard input, one a line.
using System;
using ASCOM.DALVALIO;
using ASCOM.DeviceInterface;

/// <summary>
/// Runs the driver in-process: each input line is one command word followed by optional text.
/// </summary>
class DALVALIO_Host
{
    [STAThread]
    static void Main()
    {
        // Created once and left disconnected; until "connect" succeeds, device commands fail and
        // their message is printed.
        IFilterWheelV2 wheel = new FilterWheel();
        string line;
        // Ends at end of input or on a line that is exactly "quit".
        while ((line = Console.ReadLine()) != null && line != "quit")
        {
            // Splits at the first space only, so "action name some text" gives "action" and "name
            // some text"; an empty line reaches the default case.
            string[] words = line.Split(new[] { ' ' }, 2);
            string text = words.Length > 1 ? words[1] : "";
            try
            {
                switch (words[0])
                {
                    case "register": FilterWheel.RegisterASCOM(typeof(FilterWheel)); break;
                    case "unregister": FilterWheel.UnregisterASCOM(typeof(FilterWheel)); break;
                    case "setup": wheel.SetupDialog(); break;
                    case "connect": wheel.Connected = true; break;
                    case "disconnect": wheel.Connected = false; break;
                    case "info":
                        Console.WriteLine("{0}\n{1}\n{2}\nversion {3}, interface {4}, {5} actions", wheel.Name, wheel.Description,
                            wheel.DriverInfo, wheel.DriverVersion, wheel.InterfaceVersion, wheel.SupportedActions.Count);
                        break;
                    case "names":
                        string[] names = wheel.Names;
                        int[] offsets = wheel.FocusOffsets;
                        // Both arrays come from the same filter table rows, so they have the same
                        // length.
                        for (int i = 0; i < names.Length; i++)
                            Console.WriteLine("{0} {1} {2}", i, names[i], offsets[i]);
                        break;
                    case "position": Console.WriteLine(wheel.Position); break;
                    // short.Parse throws on text that is not a number in short range; the catch
                    // below prints that message.
                    case "move": wheel.Position = short.Parse(text); break;
                    case "command": Console.WriteLine(wheel.CommandString(text, false)); break;
                    // Raw passes the text to the wheel unchanged; "command" lets the driver
                    // interpret it.
                    case "raw": Console.WriteLine(wheel.CommandString(text, true)); break;
                    case "bool": Console.WriteLine(wheel.CommandBool(text, false)); break;
                    case "blind": wheel.CommandBlind(text, false); break;
                    case "action":
                        string[] action = text.Split(new[] { ' ' }, 2);
                        Console.WriteLine(wheel.Action(action[0], action.Length > 1 ? action[1] : ""));
                        break;
                    default: Console.WriteLine("unknown command: " + words[0]); break;
                }
            }
            catch (Exception e)
            {
                // A failing command only prints its message, and the loop goes on.
                Console.WriteLine(e.Message);
            }
        }
        // Disconnect first because Dispose releases only the utilities object, not the serial
        // port.
        if (wheel.Connected)
            wheel.Connected = false;
        wheel.Dispose();
    }
}
