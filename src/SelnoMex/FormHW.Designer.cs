namespace SelnoMex
{
    partial class FormHW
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
        /// the contents of this method with the code generator.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormHW));
            this.buttonQuit = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.tmrLookForHotWire = new System.Windows.Forms.Timer(this.components);
            this.buttonHelp = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonDataLogs = new System.Windows.Forms.Button();
            this.buttonServoGUI = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonQuit
            // 
            this.buttonQuit.Location = new System.Drawing.Point(265, 114);
            this.buttonQuit.Name = "buttonQuit";
            this.buttonQuit.Size = new System.Drawing.Size(75, 25);
            this.buttonQuit.TabIndex = 3;
            this.buttonQuit.Text = "Exit";
            this.buttonQuit.UseVisualStyleBackColor = true;
            this.buttonQuit.Click += new System.EventHandler(this.buttonQuit_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(52, 10);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(249, 96);
            this.pictureBox1.TabIndex = 1;
            this.pictureBox1.TabStop = false;
            // 
            // tmrLookForHotWire
            // 
            this.tmrLookForHotWire.Interval = 1000;
            this.tmrLookForHotWire.Tick += new System.EventHandler(this.tmrLookForHotWire_Tick);
            // 
            // buttonHelp
            // 
            this.buttonHelp.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonHelp.Location = new System.Drawing.Point(186, 114);
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.Size = new System.Drawing.Size(75, 25);
            this.buttonHelp.TabIndex = 2;
            this.buttonHelp.Text = "Help";
            this.buttonHelp.UseVisualStyleBackColor = true;
            this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.SystemColors.ButtonHighlight;
            this.label1.Location = new System.Drawing.Point(6, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(40, 27);
            this.label1.TabIndex = 3;
            this.label1.Text = "Copyright\r\nLanravan, Inc.\r\n2009-17";
            // 
            // buttonDataLogs
            // 
            this.buttonDataLogs.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonDataLogs.Location = new System.Drawing.Point(105, 114);
            this.buttonDataLogs.Name = "buttonDataLogs";
            this.buttonDataLogs.Size = new System.Drawing.Size(75, 25);
            this.buttonDataLogs.TabIndex = 1;
            this.buttonDataLogs.Text = "Data Logs";
            this.buttonDataLogs.UseVisualStyleBackColor = true;
            this.buttonDataLogs.Visible = false;
            this.buttonDataLogs.Click += new System.EventHandler(this.buttonDataLogs_Click);
            // 
            // buttonServoGUI
            // 
            this.buttonServoGUI.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonServoGUI.Location = new System.Drawing.Point(24, 114);
            this.buttonServoGUI.Name = "buttonServoGUI";
            this.buttonServoGUI.Size = new System.Drawing.Size(75, 25);
            this.buttonServoGUI.TabIndex = 4;
            this.buttonServoGUI.Text = "Servo GUI";
            this.buttonServoGUI.UseVisualStyleBackColor = true;
            this.buttonServoGUI.Click += new System.EventHandler(this.buttonServoGUI_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.ForeColor = System.Drawing.SystemColors.ButtonHighlight;
            this.label2.Location = new System.Drawing.Point(103, 154);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(67, 9);
            this.label2.TabIndex = 5;
            this.label2.Text = "Current Firmware";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.ForeColor = System.Drawing.SystemColors.ButtonHighlight;
            this.label3.Location = new System.Drawing.Point(32, 154);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(56, 9);
            this.label3.TabIndex = 6;
            this.label3.Text = "Byte Received:";
            // 
            // FormHW
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlText;
            this.ClientSize = new System.Drawing.Size(352, 268);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.buttonServoGUI);
            this.Controls.Add(this.buttonDataLogs);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.buttonQuit);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormHW";
            this.Text = "Lanravan HotWire";
            this.Load += new System.EventHandler(this.FormHW_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

	    }

        #endregion

        private System.Windows.Forms.Button buttonQuit;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Timer tmrLookForHotWire;
        private System.Windows.Forms.Button buttonHelp;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button buttonDataLogs;
        private System.Windows.Forms.Button buttonServoGUI;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
    }
}
