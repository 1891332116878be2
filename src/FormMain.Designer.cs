namespace HamComMixer
{
    partial class FormMain
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.labelType = new System.Windows.Forms.Label();
            this.comboBoxType = new System.Windows.Forms.ComboBox();
            this.labelRig = new System.Windows.Forms.Label();
            this.comboBoxRig = new System.Windows.Forms.ComboBox();
            this.labelBaud = new System.Windows.Forms.Label();
            this.comboBoxBaud = new System.Windows.Forms.ComboBox();
            this.buttonConnect = new System.Windows.Forms.Button();
            this.SuspendLayout();

            this.labelType.AutoSize = true;
            this.labelType.Location = new System.Drawing.Point(12, 15);
            this.labelType.Name = "labelType";
            this.labelType.Text = "CAT";

            this.comboBoxType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxType.Items.AddRange(new object[] {
            "YAESU",
            "KENWOOD",
            "ICOM"});
            this.comboBoxType.Location = new System.Drawing.Point(60, 12);
            this.comboBoxType.Name = "comboBoxType";
            this.comboBoxType.SelectedIndexChanged += new System.EventHandler(this.comboBoxType_SelectedIndexChanged);

            this.labelRig.AutoSize = true;
            this.labelRig.Location = new System.Drawing.Point(12, 42);
            this.labelRig.Name = "labelRig";
            this.labelRig.Text = "Rig";

            this.comboBoxRig.Location = new System.Drawing.Point(60, 39);
            this.comboBoxRig.Name = "comboBoxRig";

            this.labelBaud.AutoSize = true;
            this.labelBaud.Location = new System.Drawing.Point(12, 69);
            this.labelBaud.Name = "labelBaud";
            this.labelBaud.Text = "Baud";

            this.comboBoxBaud.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxBaud.Items.AddRange(new object[] {
            "4800",
            "9600",
            "19200",
            "38400",
            "57600",
            "115200"});
            this.comboBoxBaud.Location = new System.Drawing.Point(60, 66);
            this.comboBoxBaud.Name = "comboBoxBaud";

            this.buttonConnect.Location = new System.Drawing.Point(60, 174);
            this.buttonConnect.Name = "buttonConnect";
            this.buttonConnect.Text = "Connect";
            this.buttonConnect.Click += new System.EventHandler(this.buttonConnect_Click);

            this.ClientSize = new System.Drawing.Size(200, 209);
            this.Controls.Add(this.labelType);
            this.Controls.Add(this.comboBoxType);
            this.Controls.Add(this.labelRig);
            this.Controls.Add(this.comboBoxRig);
            this.Controls.Add(this.labelBaud);
            this.Controls.Add(this.comboBoxBaud);
            this.Controls.Add(this.buttonConnect);
            this.Name = "FormMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "HamComMixer";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormMain_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelType;
        private System.Windows.Forms.ComboBox comboBoxType;
        private System.Windows.Forms.Label labelRig;
        private System.Windows.Forms.ComboBox comboBoxRig;
        private System.Windows.Forms.Label labelBaud;
        private System.Windows.Forms.ComboBox comboBoxBaud;
        private System.Windows.Forms.Button buttonConnect;
    }
}
