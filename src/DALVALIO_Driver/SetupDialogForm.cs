/*
 * Setup window that edits the driver's saved settings: serial port, timeout, and the filter table
 * of positions, names and focus offsets. The constructor fills the controls from the settings; OK
 * copies them back, storing the table as XML that the driver loads on connect, and the caller
 * decides whether to save.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace ASCOM.DALVALIO
{
    public partial class SetupDialogForm : Form
    {
        public SetupDialogForm()
        {
            InitializeComponent();
            comboBoxComPort.Items.AddRange(System.IO.Ports.SerialPort.GetPortNames());
            comboBoxComPort.Text = Properties.Settings.Default.CommPort;
            numericUpDownTimeout.Value = Properties.Settings.Default.FWTimeout;
            try
            {
                fcDataSet.ReadXml(new System.IO.StringReader(Properties.Settings.Default.DataSet1), XmlReadMode.IgnoreSchema);
            }
            catch (System.Xml.XmlException)
            {
                // no saved table yet: one row per filter name
                int position = 0;
                // When the saved table cannot be parsed as XML, rows are built from the saved Name
                // list, numbered from 0.
                foreach (string name in Properties.Settings.Default.Name)
                    fcTable.Rows.Add(position++, name);
            }
        }

        private void SetupDialogForm_Load(object sender, EventArgs e)
        {
            foreach (DataGridViewColumn column in dataGridViewFilters.Columns)
                column.HeaderText = fcTable.Columns[column.DataPropertyName].Caption;
        }

        private void cmdOK_Click(object sender, EventArgs e)
        {
            Properties.Settings.Default.CommPort = comboBoxComPort.Text;
            Properties.Settings.Default.FWTimeout = (short)numericUpDownTimeout.Value;
            Properties.Settings.Default.DataSet1 = fcDataSet.GetXml();
        }
    }
}
