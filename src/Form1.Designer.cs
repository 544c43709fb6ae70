namespace TestDAQ_CSharp
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.DeviceModel = new System.Windows.Forms.ComboBox();
            this.StartStop = new System.Windows.Forms.Button();
            this.Channels = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // DeviceModel
            // 
            this.DeviceModel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.DeviceModel.FormattingEnabled = true;
            this.DeviceModel.Location = new System.Drawing.Point(87, 7);
            this.DeviceModel.Name = "DeviceModel";
            this.DeviceModel.Size = new System.Drawing.Size(240, 21);
            this.DeviceModel.TabIndex = 0;
            this.DeviceModel.SelectedIndexChanged += new System.EventHandler(this.DeviceModel_SelectedIndexChanged);
            // 
            // StartStop
            // 
            this.StartStop.Location = new System.Drawing.Point(6, 7);
            this.StartStop.Name = "StartStop";
            this.StartStop.Size = new System.Drawing.Size(75, 23);
            this.StartStop.TabIndex = 1;
            this.StartStop.Text = "Start";
            this.StartStop.UseVisualStyleBackColor = true;
            this.StartStop.Click += new System.EventHandler(this.StartStop_Click);
            // 
            // Channels
            // 
            this.Channels.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.Channels.FormattingEnabled = true;
            this.Channels.Location = new System.Drawing.Point(333, 7);
            this.Channels.Name = "Channels";
            this.Channels.Size = new System.Drawing.Size(121, 21);
            this.Channels.TabIndex = 2;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1480, 518);
            this.Controls.Add(this.Channels);
            this.Controls.Add(this.StartStop);
            this.Controls.Add(this.DeviceModel);
            this.DoubleBuffered = true;
            this.Name = "Form1";
            this.Text = "TestDAQ";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form1_FormClosed);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.Form1_Paint);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ComboBox DeviceModel;
        private System.Windows.Forms.Button StartStop;
        private System.Windows.Forms.ComboBox Channels;
    }
}
