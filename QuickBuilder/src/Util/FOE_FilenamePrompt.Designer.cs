namespace QuickBuilder.Util
{
    partial class FOE_FilenamePrompt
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
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.FOE_System_TextBox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.done_Button = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.FOE_Slave_TextBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // FOE_System_TextBox
            // 
            this.FOE_System_TextBox.Location = new System.Drawing.Point(188, 27);
            this.FOE_System_TextBox.MaxLength = 128;
            this.FOE_System_TextBox.Name = "FOE_System_TextBox";
            this.FOE_System_TextBox.Size = new System.Drawing.Size(224, 20);
            this.FOE_System_TextBox.TabIndex = 0;
            this.FOE_System_TextBox.Text = "driveconfig.xml";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(31, 30);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(151, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Name to store uploaded file to:";
            // 
            // done_Button
            // 
            this.done_Button.Location = new System.Drawing.Point(188, 91);
            this.done_Button.Name = "done_Button";
            this.done_Button.Size = new System.Drawing.Size(75, 23);
            this.done_Button.TabIndex = 2;
            this.done_Button.Text = "OK";
            this.done_Button.UseVisualStyleBackColor = true;
            this.done_Button.Click += new System.EventHandler(this.done_Button_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(31, 61);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(141, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Name used by slave device:";
            // 
            // FOE_Slave_TextBox
            // 
            this.FOE_Slave_TextBox.Location = new System.Drawing.Point(188, 58);
            this.FOE_Slave_TextBox.MaxLength = 48;
            this.FOE_Slave_TextBox.Name = "FOE_Slave_TextBox";
            this.FOE_Slave_TextBox.Size = new System.Drawing.Size(181, 20);
            this.FOE_Slave_TextBox.TabIndex = 4;
            this.FOE_Slave_TextBox.Text = "driveconfig";
            // 
            // FOE_FilenamePrompt
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(435, 126);
            this.Controls.Add(this.FOE_Slave_TextBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.done_Button);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.FOE_System_TextBox);
            this.Name = "FOE_FilenamePrompt";
            this.Text = "File Over EtherCAT Upload File Name Information";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FOE_FilenamePrompt_Closing);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox FOE_System_TextBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button done_Button;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox FOE_Slave_TextBox;
    }
}
