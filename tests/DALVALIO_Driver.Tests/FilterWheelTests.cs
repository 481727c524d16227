/*
 * Exercises the DALVALIO filter wheel driver end to end. Tests that need hardware start the wheel
 * program under mono on a loopback port and point the shared CommPort setting at it. Connect then
 * writes a filter table and a short timeout before setting Connected, so the driver sees them.
 * Setup-dialog tests queue an idle handler that works the form once it opens, then call
 * SetupDialog.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using ASCOM;
using ASCOM.DALVALIO;
using ASCOM.DALVALIO.Properties;
using Microsoft.Win32;
using Xunit;

// The driver's settings are one shared instance.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// xUnit builds a new instance per test and calls Dispose after it, so each test gets a fresh
/// driver and its own wheel process.
/// </summary>
public class FilterWheelTests : IDisposable
{
    private readonly FilterWheel driver = new FilterWheel();
    private Process wheel;

    public void Dispose()
    {
        // Only a connected driver is switched off, so tests that never connect just dispose it.
        if (driver.Connected)
            driver.Connected = false;
        driver.Dispose();
        // Null when the test started no wheel, as in DriverIdentity.
        if (wheel != null)
            wheel.Kill();
    }

    // Starts the wheel stand-in on a free loopback port and points CommPort at it.
    private void StartWheel(int slots, string firmware)
    {
        // Port 0 makes the system pick a free port; the listener is stopped so the child process
        // can bind it.
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FilterWheelDevice.exe");
        // Arguments follow the program's PORT SLOTS [old] order; an empty firmware adds only a
        // trailing space, so the wheel runs new firmware.
        wheel = Process.Start(new ProcessStartInfo("mono", exe + " " + port + " " + slots + " " + firmware)
            { UseShellExecute = false, RedirectStandardOutput = true });
        // The program prints one line after it starts listening, so reading it waits until the
        // port accepts connections.
        wheel.StandardOutput.ReadLine(); // listening
        Settings.Default.CommPort = "localhost:" + port;
    }

    // Connects to a wheel with the given slots and a saved table of filters F0, F1, ... with offsets 0, 10, ...
    private void Connect(int slots, int filters, string firmware)
    {
        StartWheel(slots, firmware);
        // For filters = 2 this gives rows F0 at position 0 with offset 0 and F1 at position 1 with
        // offset 10.
        Settings.Default.DataSet1 = "<fcDataSet>" + string.Concat(Enumerable.Range(0, filters).Select(i =>
            "<fcTable><fwPosition>" + i + "</fwPosition><fwName>F" + i + "</fwName><fwFocusOffsets>" + i * 10 +
            "</fwFocusOffsets></fcTable>")) + "</fcDataSet>";
        Settings.Default.Position = 0;
        // A short timeout keeps waits brief where the wheel gives no answer, as for a missing slot
        // or old firmware.
        Settings.Default.FWTimeout = 1;
        driver.Connected = true;
    }

    // Runs the action on the setup dialog once it is shown.
    private static void OnSetupDialog(Action<Form> action)
    {
        // Declared first so the lambda can refer to itself when unsubscribing.
        EventHandler idle = null;
        idle = (sender, e) =>
        {
            // Idle fires repeatedly while the message loop waits, so the handler returns until the
            // dialog is open.
            Form form = Application.OpenForms.OfType<SetupDialogForm>().FirstOrDefault();
            if (form == null)
                return;
            // Unsubscribing before the action makes it run only once.
            Application.Idle -= idle;
            action(form);
        };
        Application.Idle += idle;
    }

    private static T Find<T>(Form form, string name) where T : Control
    {
        // Searches nested controls too; a missing name makes [0] throw.
        return (T)form.Controls.Find(name, true)[0];
    }

    [Fact]
    public void RegisterAndUnregisterRecordTheDriverInTheProfile()
    {
        const string key = @"Software\ASCOM\FilterWheel Drivers\ASCOM.DALVALIO.FilterWheel";
        // Registration writes the key with the driver description as its default value;
        // unregistering must remove the key.
        FilterWheel.RegisterASCOM(typeof(FilterWheel));
        using (RegistryKey registered = Registry.CurrentUser.OpenSubKey(key))
            Assert.Equal(driver.Description, registered.GetValue(""));
        FilterWheel.UnregisterASCOM(typeof(FilterWheel));
        Assert.Null(Registry.CurrentUser.OpenSubKey(key));
    }

    [Fact]
    public void SetupDialogOkSavesWhatWasTypedAndTheDriverReadsItBack()
    {
        // Resets the table to its default rows, so row 2 is the third filter that gets edited.
        Settings.Default.DataSet1 = (string)Settings.Default.Properties["DataSet1"].DefaultValue;
        OnSetupDialog(form =>
        {
            Find<ComboBox>(form, "comboBoxComPort").Text = "localhost:4321";
            Find<NumericUpDown>(form, "numericUpDownTimeout").Value = 7;
            DataGridView grid = Find<DataGridView>(form, "dataGridViewFilters");
            grid.Rows[2].Cells["fwName"].Value = "Red";
            grid.Rows[2].Cells["fwFocusOffsets"].Value = "25";
            Find<Button>(form, "cmdOK").PerformClick();
        });
        // Shows the dialog; the idle handler clicks OK, which closes it.
        driver.SetupDialog();

        Assert.Equal("localhost:4321", Settings.Default.CommPort);
        Assert.Equal(7, Settings.Default.FWTimeout);
        // StartWheel replaces CommPort with the live port, while the saved timeout of 7 stays.
        StartWheel(3, "");
        driver.Connected = true;
        Assert.Equal(new[] { "Off", "Filter 1", "Red", "Filter 3" }, driver.Names.Take(4));
        Assert.Equal(new[] { 0, 0, 25, 0 }, driver.FocusOffsets.Take(4));
    }

    [Fact]
    public void SetupDialogCancelReloadsTheSavedSettings()
    {
        // The saved value and the in-memory one differ, so Cancel must reload the saved 1234
        // rather than keep 9999 or the typed 4321.
        Settings.Default.CommPort = "localhost:1234";
        Settings.Default.Save();
        Settings.Default.CommPort = "localhost:9999";
        OnSetupDialog(form =>
        {
            Find<ComboBox>(form, "comboBoxComPort").Text = "localhost:4321";
            Find<Button>(form, "cmdCancel").PerformClick();
        });
        driver.SetupDialog();
        Assert.Equal("localhost:1234", Settings.Default.CommPort);
    }

    [Theory]
    [InlineData("", "DALVALIO filter wheel stand-in 2.0")]
    [InlineData("old", "")]
    public void ConnectTellsTheFirmwareAndDisconnectCloses(string firmware, string version)
    {
        Connect(3, 3, firmware);
        Assert.True(driver.Connected);
        // Old firmware does not answer a version query, hence the empty expectation; TrimEnd drops
        // any line ending.
        Assert.Equal(version, driver.CommandString("VER", false).TrimEnd());
        driver.Connected = false;
        Assert.False(driver.Connected);
        Assert.Throws<NotConnectedException>(() => driver.CommandString("NOW", false));
    }

    [Fact]
    public void ConnectThatFailsLeavesThePortClosed()
    {
        StartWheel(3, "");
        Settings.Default.DataSet1 = (string)Settings.Default.Properties["DataSet1"].DefaultValue;
        // The default table makes connecting throw, and Connected must stay false afterwards.
        Assert.Throws<System.Xml.XmlException>(() => driver.Connected = true);
        Assert.False(driver.Connected);
    }

    [Fact]
    public void NamesAndFocusOffsetsComeFromTheSavedTable()
    {
        Connect(3, 3, "");
        Assert.Equal(new[] { "F0", "F1", "F2" }, driver.Names);
        Assert.Equal(new[] { 0, 10, 20 }, driver.FocusOffsets);
    }

    [Theory]
    [InlineData("", "2")]
    [InlineData("old", "-1")]
    public void PositionMovesTheWheel(string firmware, string now)
    {
        Connect(4, 4, firmware);
        driver.Position = 2;
        Assert.Equal(2, driver.Position);
        Assert.Equal(now, driver.CommandString("NOW", false));
    }

    [Fact]
    public void PositionOutOfRangeOrOfASlotTheWheelLacksIsRefused()
    {
        // The table has 5 filters but the wheel only 3 slots, so 4 is listed yet gets no answer,
        // and 5 is past the table.
        Connect(3, 5, "");
        Assert.Throws<InvalidValueException>(() => driver.Position = 5);
        Assert.Throws<InvalidValueException>(() => driver.Position = -1);
        Assert.Throws<InvalidValueException>(() => driver.Position = 4);
        // the failed move leaves the driver free for the next command
        Assert.Equal(0, driver.Position);
    }

    [Fact]
    public void CommandsOnNewFirmware()
    {
        Connect(6, 6, "");
        // Six slots give a highest slot of 5; lowercase names and arguments are accepted, and raw
        // true keeps the line ending.
        Assert.Equal("5", driver.CommandString("max", false));
        Assert.Equal("3", driver.CommandString("MOVE 3", false));
        Assert.Equal("3", driver.CommandString("CUR", false));
        Assert.Equal("3\r\n", driver.CommandString("NOW", true));
        driver.CommandBlind("POS 1", false);
        Assert.True(driver.CommandBool("NOW", false));
        // An unknown command gets no answer, returned as "-1" or false.
        Assert.Equal("-1", driver.CommandString("FOO", false));
        Assert.False(driver.CommandBool("FOO", false));
    }

    [Fact]
    public void OldFirmwareIsProbedForItsHighestSlot()
    {
        // With 4 slots old firmware answers hex 0 to 3, so probing slot 4 times out.
        Connect(4, 4, "old");
        // the probe stops at the slot that times out and gives the highest slot, as new firmware does
        Assert.Equal("3", driver.CommandString("MXP", false));
        // Old firmware replies slot + 1, yet Position still reads back 1.
        driver.Position = 1;
        Assert.Equal(1, driver.Position);
    }

    [Fact]
    public void DriverIdentity()
    {
        Assert.Equal("ASCOM.DALVALIO.FilterWheel", driver.Name);
        Assert.Equal("1.0", driver.DriverVersion);
        Assert.EndsWith("Version: 1.0", driver.DriverInfo);
        Assert.Equal(2, driver.InterfaceVersion);
        Assert.Empty(driver.SupportedActions);
        Assert.Equal("", driver.Action("any", ""));
    }
}
