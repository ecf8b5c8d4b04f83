using System;
using System.Windows.Forms;

namespace MWPHeaderParser
{
    public class MWPWebContactsChoise : Form
    {
        private System.ComponentModel.IContainer components = null;
        public Label label1;
        public Button button1;
        public Button button2;
        public CheckBox GoogleCheckbox;
        public CheckBox OutlookCheckbox;
        public CheckBox YahooCheckbox;
        public CheckBox iCloudCheckbox;
        public CheckBox MyEmailProgramCheckbox;
        public CheckBox csvCheckBox;

        public MWPWebContactsChoise()
        {
            InitializeComponent();
        }

        private void MWPWebContactsChoise_Load(object sender, EventArgs e)
        {
            MyEmailProgramCheckbox.Checked = true;
            // Google is unchecked as well as hidden, so the user can never select it.
            GoogleCheckbox.Checked = false;
            GoogleCheckbox.Visible = false;
            // All four Tops are read before any is moved, because each move overwrites a slot that
            // is still to be reused. With the designer values 80/100/120/140, the list closes
            // Google's gap: Outlook 80, Yahoo 100, iCloud 120, csv 140.
            int GooglePosition = GoogleCheckbox.Top;
            int OutlookPosition = OutlookCheckbox.Top;
            int ICloudPosition = iCloudCheckbox.Top;
            int YahooPosition = YahooCheckbox.Top;

            OutlookCheckbox.Checked = true;
            OutlookCheckbox.Top = GooglePosition;

            iCloudCheckbox.Checked = true;
            iCloudCheckbox.Top = YahooPosition;

            YahooCheckbox.Checked = true;
            YahooCheckbox.Top = OutlookPosition;

            csvCheckBox.Checked = false;
            csvCheckBox.Top = ICloudPosition;

            // to deal with the missing cancel Click event nasty fix
            button1.Focus();
        }

        /// <summary>
        /// Continue closes the dialog through its DialogResult of OK, not through this handler.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.GoogleCheckbox = new System.Windows.Forms.CheckBox();
            this.OutlookCheckbox = new System.Windows.Forms.CheckBox();
            this.YahooCheckbox = new System.Windows.Forms.CheckBox();
            this.iCloudCheckbox = new System.Windows.Forms.CheckBox();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.MyEmailProgramCheckbox = new System.Windows.Forms.CheckBox();
            this.csvCheckBox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(20, 30);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(291, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Select where to import your contacts from for the Friends List";
            // 
            // GoogleCheckbox
            // 
            this.GoogleCheckbox.AutoSize = true;
            this.GoogleCheckbox.Location = new System.Drawing.Point(35, 80);
            this.GoogleCheckbox.Name = "GoogleCheckbox";
            this.GoogleCheckbox.Size = new System.Drawing.Size(104, 17);
            this.GoogleCheckbox.TabIndex = 1;
            this.GoogleCheckbox.Text = "Google contacts";
            this.GoogleCheckbox.UseVisualStyleBackColor = true;
            // 
            // OutlookCheckbox
            // 
            this.OutlookCheckbox.AutoSize = true;
            this.OutlookCheckbox.Location = new System.Drawing.Point(35, 100);
            this.OutlookCheckbox.Name = "OutlookCheckbox";
            this.OutlookCheckbox.Size = new System.Drawing.Size(151, 17);
            this.OutlookCheckbox.TabIndex = 2;
            this.OutlookCheckbox.Text = "MS Outlook/Live contacts";
            this.OutlookCheckbox.UseVisualStyleBackColor = true;
            // 
            // YahooCheckbox
            // 
            this.YahooCheckbox.AutoSize = true;
            this.YahooCheckbox.Location = new System.Drawing.Point(35, 120);
            this.YahooCheckbox.Name = "YahooCheckbox";
            this.YahooCheckbox.Size = new System.Drawing.Size(104, 17);
            this.YahooCheckbox.TabIndex = 3;
            this.YahooCheckbox.Text = "Yahoo! contacts";
            this.YahooCheckbox.UseVisualStyleBackColor = true;
            // 
            // iCloudCheckbox
            // 
            this.iCloudCheckbox.AutoSize = true;
            this.iCloudCheckbox.Location = new System.Drawing.Point(35, 140);
            this.iCloudCheckbox.Name = "iCloudCheckbox";
            this.iCloudCheckbox.Size = new System.Drawing.Size(99, 17);
            this.iCloudCheckbox.TabIndex = 4;
            this.iCloudCheckbox.Text = "iCloud contacts";
            this.iCloudCheckbox.UseVisualStyleBackColor = true;
            // 
            // button1
            // 
            this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button1.Location = new System.Drawing.Point(95, 205);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 5;
            this.button1.Text = "Continue";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button2.Location = new System.Drawing.Point(180, 205);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(75, 23);
            this.button2.TabIndex = 6;
            this.button2.Text = "Cancel";
            this.button2.UseVisualStyleBackColor = true;
            // 
            // MyEmailProgramCheckbox
            // 
            this.MyEmailProgramCheckbox.AutoSize = true;
            this.MyEmailProgramCheckbox.Location = new System.Drawing.Point(35, 60);
            this.MyEmailProgramCheckbox.Name = "MyEmailProgramCheckbox";
            this.MyEmailProgramCheckbox.Size = new System.Drawing.Size(108, 17);
            this.MyEmailProgramCheckbox.TabIndex = 7;
            this.MyEmailProgramCheckbox.Text = "My email program";
            this.MyEmailProgramCheckbox.UseVisualStyleBackColor = true;
            // 
            // csvCheckBox
            // 
            this.csvCheckBox.AutoSize = true;
            this.csvCheckBox.Location = new System.Drawing.Point(35, 160);
            this.csvCheckBox.Name = "csvCheckBox";
            this.csvCheckBox.Size = new System.Drawing.Size(111, 17);
            this.csvCheckBox.TabIndex = 8;
            this.csvCheckBox.Text = "Plain text/CSV file";
            this.csvCheckBox.UseVisualStyleBackColor = true;
            // 
            // MWPWebContactsChoise
            // 
            this.AcceptButton = this.button1;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button2;
            this.ClientSize = new System.Drawing.Size(344, 241);
            this.Controls.Add(this.csvCheckBox);
            this.Controls.Add(this.MyEmailProgramCheckbox);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.iCloudCheckbox);
            this.Controls.Add(this.YahooCheckbox);
            this.Controls.Add(this.OutlookCheckbox);
            this.Controls.Add(this.GoogleCheckbox);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "MWPWebContactsChoise";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Import Contacts";
            this.Load += new System.EventHandler(this.MWPWebContactsChoise_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
