namespace QuickBuilder.Project
{
    partial class EtherCATModule
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        System.Windows.Forms.Label label1;
        System.Windows.Forms.TextBox DIN_textbox;
        System.Windows.Forms.Label label2;
        System.Windows.Forms.Label label3;
        System.Windows.Forms.TextBox DOUT_textbox;
        System.Windows.Forms.Label label4;
        System.Windows.Forms.TextBox AIN_textbox;
        System.Windows.Forms.Label label5;
        System.Windows.Forms.TextBox AOUT_textbox;
        System.Windows.Forms.Label label6;
        System.Windows.Forms.TextBox AXIS_textbox;
        System.Windows.Forms.Button Okay_button;
        System.Windows.Forms.Button Cancel_button;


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
            this.label1 = new System.Windows.Forms.Label();
            this.DIN_textbox = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.DOUT_textbox = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.AIN_textbox = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.AOUT_textbox = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.AXIS_textbox = new System.Windows.Forms.TextBox();
            this.Okay_button = new System.Windows.Forms.Button();
            this.Cancel_button = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(26, 22);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(204, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Enter the number of IO points on network:";
            // 
            // DIN_textbox
            // 
            this.DIN_textbox.Location = new System.Drawing.Point(103, 58);
            this.DIN_textbox.MaxLength = 3;
            this.DIN_textbox.Name = "DIN_textbox";
            this.DIN_textbox.Size = new System.Drawing.Size(39, 20);
            this.DIN_textbox.TabIndex = 1;
            this.DIN_textbox.Text = "0";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(26, 61);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(71, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Digital Inputs:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(161, 61);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(79, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "Digital Outputs:";
            // 
            // DOUT_textbox
            // 
            this.DOUT_textbox.Location = new System.Drawing.Point(245, 58);
            this.DOUT_textbox.MaxLength = 3;
            this.DOUT_textbox.Name = "DOUT_textbox";
            this.DOUT_textbox.Size = new System.Drawing.Size(39, 20);
            this.DOUT_textbox.TabIndex = 3;
            this.DOUT_textbox.Text = "0";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(26, 97);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(75, 13);
            this.label4.TabIndex = 6;
            this.label4.Text = "Analog Inputs:";
            // 
            // AIN_textbox
            // 
            this.AIN_textbox.Location = new System.Drawing.Point(103, 94);
            this.AIN_textbox.MaxLength = 3;
            this.AIN_textbox.Name = "AIN_textbox";
            this.AIN_textbox.Size = new System.Drawing.Size(39, 20);
            this.AIN_textbox.TabIndex = 5;
            this.AIN_textbox.Text = "0";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(161, 97);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(83, 13);
            this.label5.TabIndex = 8;
            this.label5.Text = "Analog Outputs:";
            // 
            // AOUT_textbox
            // 
            this.AOUT_textbox.Location = new System.Drawing.Point(245, 94);
            this.AOUT_textbox.MaxLength = 3;
            this.AOUT_textbox.Name = "AOUT_textbox";
            this.AOUT_textbox.Size = new System.Drawing.Size(39, 20);
            this.AOUT_textbox.TabIndex = 7;
            this.AOUT_textbox.Text = "0";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(26, 132);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(68, 13);
            this.label6.TabIndex = 10;
            this.label6.Text = "Drives (Axis):";
            // 
            // AXIS_textbox
            // 
            this.AXIS_textbox.Location = new System.Drawing.Point(103, 129);
            this.AXIS_textbox.MaxLength = 2;
            this.AXIS_textbox.Name = "AXIS_textbox";
            this.AXIS_textbox.Size = new System.Drawing.Size(39, 20);
            this.AXIS_textbox.TabIndex = 9;
            this.AXIS_textbox.Text = "0";
            // 
            // Okay_button
            // 
            this.Okay_button.Location = new System.Drawing.Point(51, 179);
            this.Okay_button.Name = "Okay_button";
            this.Okay_button.Size = new System.Drawing.Size(75, 23);
            this.Okay_button.TabIndex = 11;
            this.Okay_button.Text = "Okay";
            this.Okay_button.UseVisualStyleBackColor = true;
            this.Okay_button.Click += new System.EventHandler(this.Okay_button_Click);
            // 
            // Cancel_button
            // 
            this.Cancel_button.Location = new System.Drawing.Point(185, 179);
            this.Cancel_button.Name = "Cancel_button";
            this.Cancel_button.Size = new System.Drawing.Size(75, 23);
            this.Cancel_button.TabIndex = 12;
            this.Cancel_button.Text = "Cancel";
            this.Cancel_button.UseVisualStyleBackColor = true;
            this.Cancel_button.Click += new System.EventHandler(this.Cancel_button_Click);
            // 
            // EtherCATModule
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(308, 225);
            this.Controls.Add(this.Cancel_button);
            this.Controls.Add(this.Okay_button);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.AXIS_textbox);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.AOUT_textbox);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.AIN_textbox);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.DOUT_textbox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.DIN_textbox);
            this.Controls.Add(this.label1);
            this.Name = "EtherCATModule";
            this.Text = "EtherCAT Module";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
