/*
 * Implements the ASCOM filter wheel interface over a serial link to a wheel that is moved by
 * sending one hex digit and answers with its position as a hex digit. Connecting opens the port
 * with the saved port name and timeout, reads a greeting whose first character tells old firmware
 * from new, and loads the filter table of names and focus offsets that the setup dialog stored as
 * XML. The Position setter, CommandBool and CommandBlind all go through CommandString, which maps
 * short mnemonics to device exchanges and uses the volatile isMoving flag to make other commands
 * wait while an exchange runs. Position is not read back from the wheel: the getter gives the last
 * position saved after a confirmed move, or -1 while a command is running. Changes made in the
 * setup dialog take effect at the next connect, since that is the only place the port and table
 * are read.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

using ASCOM;
using ASCOM.DeviceInterface;
using ASCOM.Utilities;

using System.Data;

namespace ASCOM.DALVALIO
{
    //
    // Your driver's DeviceID is ASCOM.DALVALIO.FilterWheel
    //
    // The Guid attribute sets the CLSID for ASCOM.DALVALIO.FilterWheel
    // The ClassInterface/None attribute prevents an empty interface called
    // _FilterWheel from being created and used as the [default] interface
    //

    [Guid("3004c2fa-3564-46eb-99c8-7fc4cded310d")]
    [ClassInterface(ClassInterfaceType.None)]
    public class FilterWheel : IFilterWheelV2
    {
        /// <summary>
        /// Used both as the key passed to the profile for registration and as the value Name
        /// reports.
        /// </summary>
        private static string driverID = "ASCOM.DALVALIO.FilterWheel";
        private static string driverDescription = "ASCOM FilterWheel Driver for DALVALIO.";

        /// <summary>
        /// Null while disconnected; IsConnected treats null as not connected, and disconnecting
        /// sets it back to null.
        /// </summary>
        ASCOM.Utilities.Serial SerPort;

        /// <summary>
        /// The table objects are built only in the Connected setter, so before the first connect
        /// fcTables is null and Names, FocusOffsets and the Position setter cannot be used.
        /// </summary>
        private DataSet fcDataSet;
        private DataTable fcTables;
        private DataColumn fwPosition;
        private DataColumn fwName;
        private DataColumn fwFocusOffset;
        /// <summary>
        /// Busy marker for a device exchange: CommandString waits in 200 ms steps while it is set,
        /// and the Position getter reports -1 while it is set.
        /// </summary>
        private volatile bool isMoving = false;
        private Util utilities;
        private int timeout = 60;
        /// <summary>
        /// Assumed true until the connect greeting says otherwise; old firmware answers one higher
        /// for positions and takes no VRS or NOW request.
        /// </summary>
        private bool oldfirmware = true;

        //
        // Constructor - Must be public for COM registration!
        //
        public FilterWheel()
        {
            utilities = new Util();
        }

        private static void RegUnregASCOM(bool bRegister)
        {
            using (Profile P = new Profile())
            {
                // Set before Register or Unregister because the profile uses the device type to
                // choose where the driver entry lives.
                P.DeviceType = "FilterWheel";
                if (bRegister)
                    P.Register(driverID, driverDescription);
                else
                    P.Unregister(driverID);
            }
        }

        //
        // PUBLIC COM INTERFACE IFilterWheelV2 IMPLEMENTATION
        //
        //
        // Register the object as an ASCOM FilterWheel object
        //
        [ComRegisterFunction]
        public static void RegisterASCOM(Type t)
        {
            RegUnregASCOM(true);
        }

        //
        // Remove the registration for the object on unload
        //
        [ComUnregisterFunction]
        public static void UnregisterASCOM(Type t)
        {
            RegUnregASCOM(false);
        }

        //
        // Display the setup tool - if it can (it doesn't work for local server!)
        //
        public void SetupDialog()
        {
            // The dialog still opens after this message; new port or table settings only take
            // effect on the next connect.
            if (IsConnected)
                System.Windows.Forms.MessageBox.Show("Already connected, just press OK");

            using (SetupDialogForm F = new SetupDialogForm())
            {
                var result = F.ShowDialog();
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    // cmdOK_Click has already copied the form's values into the settings, so Save
                    // only persists them; Reload drops any unsaved in-memory changes when the
                    // dialog is cancelled.
                    Properties.Settings.Default.Save();
                }
                else
                {
                    Properties.Settings.Default.Reload();
                }
            }
        } // SetupDialog()

        #region IFilterWheelV2 Members

        public ArrayList SupportedActions
        {
            get
            {
                // do not support any actions
                return new ArrayList();
            }
        }

        /// <summary>
        /// Every action name gives an empty string rather than an error, including names not in
        /// SupportedActions.
        /// </summary>
        public string Action(string actionName, string actionParameters)
        {
            return string.Empty;
        }

        public void CommandBlind(string command, bool raw)
        {
            CheckConnected("CommandBlind");

            // Call CommandString and return as soon as it finishes
            this.CommandString(command, raw);
        }

        public bool CommandBool(string command, bool raw)
        {
            CheckConnected("CommandBool");

            string ret =CommandString(command, raw);
            // True unless the reply is exactly "-1", so an unknown command gives false while VRS
            // on old firmware, which returns an empty string, gives true.
            return ret != "-1";
        }

        public string CommandString(string command, bool raw)
        {
            // it's a good idea to put all the low level communication with the device here,
            // then all communication calls this function
            // you need something to ensure that only one command is in progress at a time
            char[] delimiterChars = new char[] { ' ', ',', '/' };
            string response;

            // The command text is part of the message, so a NotConnectedException shows which
            // command was refused.
            CheckConnected("CommandString: " + command);

            try
            {
                // A raw command is sent unchanged and whatever Receive returns is handed back
                // unparsed.
                if (raw)
                {
                    while (isMoving)
                        System.Threading.Thread.Sleep(200);
                    isMoving = true;
                    SerPort.Transmit(command);

                    response = SerPort.Receive();
                    isMoving = false;
                    return response;
                }

                while (isMoving)
                    System.Threading.Thread.Sleep(200);


                short pos;
                // At most three words split on space, comma or slash; the first is cut to three
                // letters and upper-cased, so "position 3", "Pos,3" and "MOVE/3" all reach the
                // move branch as POS or MOV.
                string[] words = command.Split(delimiterChars, 3);
                if (words[0].Length > 3)
                    words[0] = words[0].Remove(3);
                words[0] = words[0].ToUpper();


                if (words[0] == "VRS" || words[0] == "VER")
                {
                    // Old firmware has no version request, so an empty string comes back without
                    // touching the port.
                    if (oldfirmware)
                        return string.Empty;

                    isMoving = true;
                    SerPort.Transmit("VRS");
                    response = SerPort.Receive();
                    isMoving = false;

                    return response;
                }

                if (words[0] == "MOV" || words[0] == "POS")
                {
                    // A move without a number, or with one outside the short range, falls through
                    // the later checks and ends as "-1".
                    if (words.Length >= 2)
                    {
                        if (short.TryParse(words[1], out pos))
                        {
                            short currentPos = -1;
                            short count = 0;
                            string newPos = PositionToHexString(pos);

                            isMoving = true;
                            // Resends the target until the wheel reports it, at most 16 times
                            // (count 0 to 15); the last reported position is returned even when it
                            // never matched, so callers must compare it.
                            while ((currentPos != pos) && (count <= 15))
                            {
                                SerPort.Transmit(newPos);
                                response = SerPort.Receive();
                                // Only the first reply character is parsed as hex: a reply "A"
                                // followed by more text becomes "0A", cut to two characters,
                                // giving 10.
                                response = "0" + response;
                                if (response.Length > 2)
                                    response = response.Remove(2);
                                currentPos = Int16.Parse(response, System.Globalization.NumberStyles.AllowHexSpecifier);
                                // Example: old firmware asked for position 3 answers "4", which is
                                // parsed as 4 and lowered to 3.
                                if (oldfirmware)
                                    currentPos--;
                                count++;
                            }
                            isMoving = false;
                            return currentPos.ToString();
                        }
                    }
                }

                if (words[0] == "MXP" || words[0] == "MAX")
                {
                    if (!oldfirmware)
                    {
                        // New firmware reports its highest position directly, parsed from the
                        // first reply character like a move reply.
                        isMoving = true;
                        SerPort.Transmit("MXP");
                        response = SerPort.Receive();
                        response = "0" + response;
                        if (response.Length > 2)
                            response = response.Remove(2);
                        short max = short.Parse(response, System.Globalization.NumberStyles.AllowHexSpecifier);
                        isMoving = false;

                        return max.ToString();
                    }
                    else // so we can look for it first
                    {
                        bool timedout = false;
                        short max = -1;

                        // Old firmware is probed by moving the wheel to positions 1 to 14 in turn;
                        // max keeps the last position that answered, so the wheel ends up there.
                        for(short i = 1; (!timedout) && i < 15; i++)
                        {
                            string newPos = PositionToHexString(i);
                            isMoving = true;
                            try
                            {
                                // Each probe waits at most 10 units of the port's receive timeout
                                // so a missing position ends the search sooner than the configured
                                // timeout.
                                SerPort.ReceiveTimeout = 10;

                                SerPort.Transmit(newPos);
                                // Waits for three characters but parses only the first one.
                                response = SerPort.ReceiveCounted(3);
                                response = "0" + response;
                                if (response.Length > 2)
                                    response = response.Remove(2);
                                max = short.Parse(response, System.Globalization.NumberStyles.AllowHexSpecifier);
                                max--; // old firmware answers one higher
                                isMoving = false;
                            }
                            catch (TimeoutException )
                            {
                                // The first timeout ends the search; if no probe answered, max
                                // stays -1 and "-1" is returned.
                                timedout = true;
                            }
                        }
                        // Restores the configured timeout that the probes replaced.
                        SerPort.ReceiveTimeout = Properties.Settings.Default.FWTimeout;
                        isMoving = false;
                        return max.ToString();
                    }
                }

                if (words[0] == "NOW" || words[0] == "CUR")
                {
                    // Old firmware skips this and gets the "-1" below.
                    if (!oldfirmware)
                    {
                        isMoving = true;
                        SerPort.Transmit("NOW");
                        response = SerPort.Receive();
                        response = "0" + response;
                        if (response.Length > 2)
                            response = response.Remove(2);
                        short cur = short.Parse(response, System.Globalization.NumberStyles.AllowHexSpecifier);
                        isMoving = false;

                        return cur.ToString();
                    }
                }

                // Any command not matched above, or a move without a usable number, gives "-1".
                return "-1";
            }
            catch
            {
                // a failed exchange leaves the wheel free for the next command
                isMoving = false;
                throw;
            }
        }

        public void Dispose()
        {
            // Releases only the utilities object; the serial port is closed by setting Connected
            // to false, which the host does before calling this.
            utilities.Dispose();
            utilities = null;
        }

        public bool Connected
        {
            get
            {
                return IsConnected;
            }
            set
            {
                // Asking for the state already in place does nothing, so a second connect does not
                // reopen the port.
                if (value == IsConnected)
                    return;

                if (value)
                {
                    // Port name and timeout come from the settings saved by the setup dialog; line
                    // settings are fixed at 9600 baud, 8 data bits, no parity, one stop bit.
                    string comPort = Properties.Settings.Default.CommPort;
                    SerPort = new Serial();
                    SerPort.PortName = comPort;
                    SerPort.Speed = SerialSpeed.ps9600;
                    SerPort.Parity = SerialParity.None;
                    SerPort.DataBits = 8;
                    SerPort.StopBits = SerialStopBits.One;

                    SerPort.ReceiveTimeout = Properties.Settings.Default.FWTimeout;
                    SerPort.Connected = true;
                    try
                    {
                        string response = SerPort.Receive();
                        // The greeting's first character selects the protocol: "1" means old
                        // firmware, anything else new.
                        oldfirmware = (response[0] == '1');
                        // Drops any remaining greeting characters so they are not taken as the
                        // reply to the first command.
                        SerPort.ClearBuffers();

                        // The table is built with the same names and columns as the setup dialog's
                        // table so the XML it saves with GetXml loads into it.
                        fcDataSet = new System.Data.DataSet();
                        fcTables = new System.Data.DataTable();
                        fwPosition = new System.Data.DataColumn();
                        fwName = new System.Data.DataColumn();
                        fwFocusOffset = new System.Data.DataColumn();

                        //fcDataSet
                        this.fcDataSet.DataSetName = "fcDataSet";
                        this.fcDataSet.Tables.AddRange(new System.Data.DataTable[] {
                this.fcTables});

                        this.fcTables.Columns.AddRange(new System.Data.DataColumn[] {
                this.fwPosition,
                this.fwName,
                this.fwFocusOffset});
                        this.fcTables.TableName = "fcTable";

                        this.fwPosition.Caption = "#";
                        this.fwPosition.ColumnName = "fwPosition";
                        this.fwName.Caption = "ASCOM Filter Name";
                        this.fwName.ColumnName = "fwName";
                        this.fwFocusOffset.Caption = "Focus Offset";
                        this.fwFocusOffset.ColumnName = "fwFocusOffsets";
                        // No DataType is set on these columns, so they hold strings; this is why
                        // Names casts to string and FocusOffsets parses with int.Parse.
                        this.fwFocusOffset.DefaultValue = "0";
                        System.IO.StringReader fcSR = new
                        System.IO.StringReader(Properties.Settings.Default.DataSet1);
                        // IgnoreSchema reads the data into the columns defined above and discards
                        // anything that does not match them.
                        this.fcDataSet.ReadXml(fcSR, XmlReadMode.IgnoreSchema);
                    }
                    catch
                    {
                        // a connection that fails leaves the port closed
                        SerPort.Connected = false;
                        throw;
                    }
 
                }
                else
                {
                    // Closing, disposing and nulling the port makes IsConnected false again.
                    SerPort.Connected = false;
                    SerPort.Dispose();
                    SerPort = null;
                }
            }
        }

        public string Description
        {
            get
            {
                return driverDescription;
            }
        }

        public string DriverInfo
        {
            get
            {
                Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                string driverInfo = "DALVALIO Driver by Jane Doe. Version: " + String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}.{1}", version.Major, version.Minor);
                return driverInfo;

            }
        }

        public string DriverVersion
        {
            get
            {
                Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                string driverVersion = String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}.{1}", version.Major, version.Minor);
                return driverVersion;
            }
        }

        public short InterfaceVersion
        {
            // Reports version 2 of the filter wheel interface.
            get { return 2; }
        }

        private bool IsConnected
        {
            get
            {
                if (SerPort == null)
                    return false;
                return SerPort.Connected; 
            }
        }

        private void CheckConnected(string message)
        {
            if (!IsConnected)
            {
                throw new ASCOM.NotConnectedException(message);
            }
        }

        /// <summary>
        /// Positions above 15 give "F"; otherwise the second of two hex digits is kept, so 10 gives
        /// "0A" and sends "A".
        /// </summary>
        private string PositionToHexString(short pos)
        {
            if (pos > 15)
                return "F";
            string tmp = pos.ToString("X2");
            return String.Format("{0}", tmp[1]);
        }

        /// <summary>
        /// Returns the focus offsets of all filter wheel positions
        /// </summary>
        public int[] FocusOffsets
        {
            get
            {
                // Offsets are in table row order, which matches the order of Names.
                int[] offsets= new int[fcTables.Rows.Count];
                int i=0;
                foreach (DataRow dr in fcTables.Rows)
                {
                    offsets[i] = int.Parse((string) dr["fwFocusOffsets"]);
                    i++;
                }
                return offsets;
            }
        }
        /// <summary>
        /// Returns the name of this device
        /// </summary>
        public string Name
        {
            get
            {
                return driverID;
            }
        }
        /// <summary>
        /// Returns the list of filter wheel names.
        /// </summary>
        public string[] Names
        {
            get
            {
                string[] names = new string[fcTables.Rows.Count];
                int i = 0;

                foreach (DataRow dr in fcTables.Rows)
                {
                    names[i] = (string)dr["fwName"];
                    i++;
                }
                return names;
            }
        }

        /// <summary>
        /// Returns/sets active filter wheel position.
        /// </summary>
        public short Position
        {
            get
            {
                // Gives the position saved after the last confirmed move, not one asked from the
                // wheel, or -1 while a command is running.
                return isMoving ? (short) -1 : Properties.Settings.Default.Position; 
            }
            set
            {
                short pos = -1;
                string response = "-1";

                // The valid range is 0 up to the number of filter table rows minus one; with 5
                // rows, 5 is rejected.
                if (value < 0 || value >= fcTables.Rows.Count)
                    throw new ASCOM.InvalidValueException("Position out of range");

                // When the saved position already equals the request, no command is sent.
                if (Properties.Settings.Default.Position != value)
                {
                    try
                    {
                        // "POSITION n" is cut to "POS" by CommandString and runs the move loop,
                        // which returns the position the wheel reported.
                        response = CommandString("POSITION " + value, false);
                        pos = short.Parse(response);
                    }
                    catch (Exception )
                    {
                        // Any failure here, including a missing connection or a timeout, is
                        // reported as invalid position data.
                        throw new ASCOM.InvalidValueException("Invalid Position Data Returned");
                    }

                    // The new position is saved only when the wheel reported exactly the requested
                    // one.
                    if (pos == value)
                    {
                        Properties.Settings.Default.Position = value;
                    }
                    else
                    {
                        throw new ASCOM.InvalidValueException("Filter Wheel did not accept value! Invalid Position Returned");
                    }
                }
                // Clears the busy flag also when no move was needed.
                isMoving = false;
            }
        }
        #endregion
    }
}
