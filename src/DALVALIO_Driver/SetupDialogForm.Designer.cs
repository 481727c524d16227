namespace ASCOM.DALVALIO
{
    partial class SetupDialogForm
    {
        private void InitializeComponent()
        {
            this.labelComPort = new System.Windows.Forms.Label();
            this.comboBoxComPort = new System.Windows.Forms.ComboBox();
            this.labelTimeout = new System.Windows.Forms.Label();
            this.numericUpDownTimeout = new System.Windows.Forms.NumericUpDown();
            this.dataGridViewFilters = new System.Windows.Forms.DataGridView();
            this.cmdOK = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.fcDataSet = new System.Data.DataSet();
            this.fcTable = new System.Data.DataTable();
            this.fwPosition = new System.Data.DataColumn();
            this.fwName = new System.Data.DataColumn();
            this.fwFocusOffsets = new System.Data.DataColumn();
            //
            // fcDataSet
            //
            this.fcDataSet.DataSetName = "fcDataSet";
            this.fcDataSet.Tables.AddRange(new System.Data.DataTable[] { this.fcTable });
            this.fcTable.Columns.AddRange(new System.Data.DataColumn[] { this.fwPosition, this.fwName, this.fwFocusOffsets });
            this.fcTable.TableName = "fcTable";
            this.fwPosition.Caption = "#";
            this.fwPosition.ColumnName = "fwPosition";
            this.fwName.Caption = "ASCOM Filter Name";
            this.fwName.ColumnName = "fwName";
            this.fwFocusOffsets.Caption = "Focus Offset";
            this.fwFocusOffsets.ColumnName = "fwFocusOffsets";
            this.fwFocusOffsets.DefaultValue = "0";
            //
            // labelComPort
            //
            this.labelComPort.Location = new System.Drawing.Point(12, 15);
            this.labelComPort.Size = new System.Drawing.Size(90, 20);
            this.labelComPort.Text = "Serial port";
            //
            // comboBoxComPort
            //
            this.comboBoxComPort.Location = new System.Drawing.Point(110, 12);
            this.comboBoxComPort.Name = "comboBoxComPort";
            this.comboBoxComPort.Size = new System.Drawing.Size(160, 21);
            //
            // labelTimeout
            //
            this.labelTimeout.Location = new System.Drawing.Point(12, 45);
            this.labelTimeout.Size = new System.Drawing.Size(90, 20);
            this.labelTimeout.Text = "Timeout (s)";
            //
            // numericUpDownTimeout
            //
            this.numericUpDownTimeout.Location = new System.Drawing.Point(110, 42);
            this.numericUpDownTimeout.Maximum = short.MaxValue;
            this.numericUpDownTimeout.Name = "numericUpDownTimeout";
            this.numericUpDownTimeout.Size = new System.Drawing.Size(80, 20);
            //
            // dataGridViewFilters
            //
            this.dataGridViewFilters.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridViewFilters.DataSource = this.fcDataSet;
            this.dataGridViewFilters.DataMember = "fcTable";
            this.dataGridViewFilters.Location = new System.Drawing.Point(12, 75);
            this.dataGridViewFilters.Name = "dataGridViewFilters";
            this.dataGridViewFilters.Size = new System.Drawing.Size(360, 300);
            //
            // cmdOK
            //
            this.cmdOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.cmdOK.Location = new System.Drawing.Point(216, 385);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Text = "OK";
            this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
            //
            // cmdCancel
            //
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(297, 385);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Text = "Cancel";
            //
            // SetupDialogForm
            //
            this.AcceptButton = this.cmdOK;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(384, 420);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                this.labelComPort, this.comboBoxComPort, this.labelTimeout, this.numericUpDownTimeout,
                this.dataGridViewFilters, this.cmdOK, this.cmdCancel });
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "DALVALIO Setup";
            this.Load += new System.EventHandler(this.SetupDialogForm_Load);
        }

        private System.Windows.Forms.Label labelComPort;
        private System.Windows.Forms.ComboBox comboBoxComPort;
        private System.Windows.Forms.Label labelTimeout;
        private System.Windows.Forms.NumericUpDown numericUpDownTimeout;
        private System.Windows.Forms.DataGridView dataGridViewFilters;
        private System.Windows.Forms.Button cmdOK;
        private System.Windows.Forms.Button cmdCancel;
        private System.Data.DataSet fcDataSet;
        private System.Data.DataTable fcTable;
        private System.Data.DataColumn fwPosition;
        private System.Data.DataColumn fwName;
        private System.Data.DataColumn fwFocusOffsets;
    }
}
