/*
 * Shows and edits the EtherCAT user options of one controller slot and moves them to and from the
 * controller over Telnet. The form keeps each option in an int field. Change handlers on the
 * controls parse or map input into these fields, and setPresentValues pushes the fields back into
 * the controls while a flag silences the cycle-time handler. refresh queues EcGetUserOptions,
 * which logs in, sends a get command and parses the reply into the same fields; Update queues
 * EcSetUserOptions, which writes the fields out as one set command. Both work items report through
 * update_Response, and Controller must be assigned before either runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Threading;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTree;
using QuickBuilder.Project;
using QuickBuilder.Util;
using QuickScope;
using QuickBuilder.ProjectResources;
using SKCLNET;
using CTCThreadLib.Threading;

namespace QuickBuilder.Project
{
	/// <summary>
	/// The int fields, not the control texts, are what EcSetUserOptions sends; every editable
	/// control writes its field as soon as it changes.
	/// </summary>
	public class EtherCATUserOptions : System.Windows.Forms.Form
	{
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Bit 0 of future_options0, set or cleared by chk_Secondary and tested in
        /// setPresentValues.
        /// </summary>
        private int USER_OPTION_ENABLE_SECONDARY_MASTER = 1;
        /// <summary>
        /// Bit 1 of future_options0, handled the same way as the secondary bit; with both boxes
        /// checked, future_options0 holds 1 | 2 = 3.
        /// </summary>
        private int USER_OPTION_ENABLE_REDUNDANT_MASTER = 2;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox VirtualDrives_textbox;
        private System.Windows.Forms.Button Cancel_button;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Button Update_button;
        private System.Windows.Forms.ToolTip treeTT;
        private System.Windows.Forms.ComboBox CycleTime_comboBox;
        /// <summary>
        /// The work items fill this with raw session text from after the command echo, then replace
        /// it with an error text or clear it. It is public so callers can read it after refresh or
        /// update.
        /// </summary>
        public string EtherCATDiscovery = "";
        private System.Windows.Forms.RadioButton beginning_radioButton;
        private System.Windows.Forms.RadioButton end_radioButton;
        private System.Windows.Forms.GroupBox UserOption_groupBox;
        /// <summary>
        /// Last outcome text from a work item; refresh falls back to setDefault when this text
        /// starts with "ERROR".
        /// </summary>
        private string update_Response = "";
        private System.Windows.Forms.CheckBox retryForever_checkBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox PDOTimeout_textBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox PDORetries_textBox;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox InitRetries_textBox;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox Status_textBox;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Button Refresh_button;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.TextBox powerup_textBox;
        private System.Windows.Forms.TextBox verify_textBox;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label15;
        /// <summary>
        /// When false, EcSetUserOptions sends only the first nine values. EcGetUserOptions clears
        /// it on a reply with exactly 21 pieces and sets it again on a full reply.
        /// </summary>
        private bool enable_future_options = true;
        private System.Windows.Forms.CheckBox chk_Secondary;
        private System.Windows.Forms.CheckBox chk_Redundant;
        private System.Windows.Forms.RadioButton fill_radioButton;

        private Infragistics.Win.AppStyling.Runtime.AppStylistRuntime appStylistRuntime1;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Label label16;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Components created with the container, such as the tooltip and stylist, are released
            // only on an explicit dispose.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.label6 = new System.Windows.Forms.Label();
			this.VirtualDrives_textbox = new System.Windows.Forms.TextBox();
			this.Cancel_button = new System.Windows.Forms.Button();
			this.label7 = new System.Windows.Forms.Label();
			this.Update_button = new System.Windows.Forms.Button();
			this.treeTT = new System.Windows.Forms.ToolTip(this.components);
			this.CycleTime_comboBox = new System.Windows.Forms.ComboBox();
			this.UserOption_groupBox = new System.Windows.Forms.GroupBox();
			this.fill_radioButton = new System.Windows.Forms.RadioButton();
			this.beginning_radioButton = new System.Windows.Forms.RadioButton();
			this.end_radioButton = new System.Windows.Forms.RadioButton();
			this.retryForever_checkBox = new System.Windows.Forms.CheckBox();
			this.PDOTimeout_textBox = new System.Windows.Forms.TextBox();
			this.PDORetries_textBox = new System.Windows.Forms.TextBox();
			this.InitRetries_textBox = new System.Windows.Forms.TextBox();
			this.Status_textBox = new System.Windows.Forms.TextBox();
			this.Refresh_button = new System.Windows.Forms.Button();
			this.powerup_textBox = new System.Windows.Forms.TextBox();
			this.verify_textBox = new System.Windows.Forms.TextBox();
			this.chk_Secondary = new System.Windows.Forms.CheckBox();
			this.chk_Redundant = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.label13 = new System.Windows.Forms.Label();
			this.label14 = new System.Windows.Forms.Label();
			this.label15 = new System.Windows.Forms.Label();
			this.appStylistRuntime1 = new Infragistics.Win.AppStyling.Runtime.AppStylistRuntime(this.components);
			this.label16 = new System.Windows.Forms.Label();
			this.label17 = new System.Windows.Forms.Label();
			this.UserOption_groupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(24, 91);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(92, 13);
			this.label6.TabIndex = 10;
			this.label6.Text = "Total Virtual Axes:";
			// 
			// VirtualDrives_textbox
			// 
			this.VirtualDrives_textbox.Location = new System.Drawing.Point(122, 88);
			this.VirtualDrives_textbox.MaxLength = 5;
			this.VirtualDrives_textbox.Name = "VirtualDrives_textbox";
			this.VirtualDrives_textbox.Size = new System.Drawing.Size(39, 20);
			this.VirtualDrives_textbox.TabIndex = 9;
			this.VirtualDrives_textbox.Text = "0";
			this.treeTT.SetToolTip(this.VirtualDrives_textbox, "Total number of virtual axes to create at reset.  Used to run virtual MSB\'s.");
			this.VirtualDrives_textbox.TextChanged += new System.EventHandler(this.VirtualDrives_TextChanged);
			// 
			// Cancel_button
			// 
			this.Cancel_button.Location = new System.Drawing.Point(262, 425);
			this.Cancel_button.Name = "Cancel_button";
			this.Cancel_button.Size = new System.Drawing.Size(75, 41);
			this.Cancel_button.TabIndex = 11;
			this.Cancel_button.Text = "Cancel";
			this.treeTT.SetToolTip(this.Cancel_button, "Refresh current IO license settings.");
			this.Cancel_button.UseVisualStyleBackColor = true;
			this.Cancel_button.Click += new System.EventHandler(this.Cancel_button_Click);
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(26, 22);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(126, 13);
			this.label7.TabIndex = 13;
			this.label7.Text = "Module PDO Cycle Time:";
			// 
			// Update_button
			// 
			this.Update_button.Location = new System.Drawing.Point(55, 425);
			this.Update_button.Name = "Update_button";
			this.Update_button.Size = new System.Drawing.Size(75, 41);
			this.Update_button.TabIndex = 17;
			this.Update_button.Text = "Update Options";
			this.treeTT.SetToolTip(this.Update_button, "Update EtherCAT User Options.");
			this.Update_button.UseVisualStyleBackColor = true;
			this.Update_button.Click += new System.EventHandler(this.Update_button_Click);
			// 
			// treeTT
			// 
			this.treeTT.IsBalloon = true;
			// 
			// CycleTime_comboBox
			// 
			this.CycleTime_comboBox.FormattingEnabled = true;
			this.CycleTime_comboBox.Items.AddRange(new object[] {
            "1 mS",
            "250 uS",
            "500 uS",
            "2 mS",
            "4 mS"});
			this.CycleTime_comboBox.Location = new System.Drawing.Point(158, 19);
			this.CycleTime_comboBox.Name = "CycleTime_comboBox";
			this.CycleTime_comboBox.Size = new System.Drawing.Size(121, 21);
			this.CycleTime_comboBox.TabIndex = 35;
			this.treeTT.SetToolTip(this.CycleTime_comboBox, "EtherCAT Master Cycle Time for control loop.");
			this.CycleTime_comboBox.SelectedIndexChanged += new System.EventHandler(this.CycleTime_SelectedIndexChanged);
			// 
			// UserOption_groupBox
			// 
			this.UserOption_groupBox.Controls.Add(this.label17);
			this.UserOption_groupBox.Controls.Add(this.label16);
			this.UserOption_groupBox.Controls.Add(this.fill_radioButton);
			this.UserOption_groupBox.Controls.Add(this.beginning_radioButton);
			this.UserOption_groupBox.Controls.Add(this.end_radioButton);
			this.UserOption_groupBox.Location = new System.Drawing.Point(184, 61);
			this.UserOption_groupBox.Name = "UserOption_groupBox";
			this.UserOption_groupBox.Size = new System.Drawing.Size(167, 93);
			this.UserOption_groupBox.TabIndex = 38;
			this.UserOption_groupBox.TabStop = false;
			this.UserOption_groupBox.Text = "Add at:";
			this.treeTT.SetToolTip(this.UserOption_groupBox, "Select whether to add the virtual drives starting as axis 1 (Beginning) or at end " +
        "after all EtherCAT drives.");
			// 
			// fill_radioButton
			// 
			this.fill_radioButton.AutoSize = true;
			this.fill_radioButton.Location = new System.Drawing.Point(22, 42);
			this.fill_radioButton.Name = "fill_radioButton";
			this.fill_radioButton.Size = new System.Drawing.Size(142, 17);
			this.fill_radioButton.TabIndex = 38;
			this.fill_radioButton.Text = "Fill Unused Axis (set total";
			this.fill_radioButton.UseVisualStyleBackColor = true;
			this.fill_radioButton.CheckedChanged += new System.EventHandler(this.fill_CheckChanged);
			// 
			// beginning_radioButton
			// 
			this.beginning_radioButton.AutoSize = true;
			this.beginning_radioButton.Location = new System.Drawing.Point(22, 19);
			this.beginning_radioButton.Name = "beginning_radioButton";
			this.beginning_radioButton.Size = new System.Drawing.Size(72, 17);
			this.beginning_radioButton.TabIndex = 36;
			this.beginning_radioButton.Text = "Beginning";
			this.beginning_radioButton.UseVisualStyleBackColor = true;
			this.beginning_radioButton.CheckedChanged += new System.EventHandler(this.beginning_CheckedChanged);
			// 
			// end_radioButton
			// 
			this.end_radioButton.AutoSize = true;
			this.end_radioButton.Checked = true;
			this.end_radioButton.Location = new System.Drawing.Point(109, 19);
			this.end_radioButton.Name = "end_radioButton";
			this.end_radioButton.Size = new System.Drawing.Size(44, 17);
			this.end_radioButton.TabIndex = 37;
			this.end_radioButton.TabStop = true;
			this.end_radioButton.Text = "End";
			this.end_radioButton.UseVisualStyleBackColor = true;
			this.end_radioButton.CheckedChanged += new System.EventHandler(this.end_CheckedChanged);
			// 
			// retryForever_checkBox
			// 
			this.retryForever_checkBox.AutoSize = true;
			this.retryForever_checkBox.Location = new System.Drawing.Point(27, 165);
			this.retryForever_checkBox.Name = "retryForever_checkBox";
			this.retryForever_checkBox.Size = new System.Drawing.Size(230, 17);
			this.retryForever_checkBox.TabIndex = 39;
			this.retryForever_checkBox.Text = "Retry forever until expected devices online.";
			this.treeTT.SetToolTip(this.retryForever_checkBox, "When begin to scan the network an option is to match found devices to expected, t" +
        "his option requires all to be online before releasing controller to continue boo" +
        "ting.");
			this.retryForever_checkBox.UseVisualStyleBackColor = true;
			this.retryForever_checkBox.CheckedChanged += new System.EventHandler(this.retryForever_CheckedChanged);
			// 
			// PDOTimeout_textBox
			// 
			this.PDOTimeout_textBox.Location = new System.Drawing.Point(106, 223);
			this.PDOTimeout_textBox.MaxLength = 5;
			this.PDOTimeout_textBox.Name = "PDOTimeout_textBox";
			this.PDOTimeout_textBox.Size = new System.Drawing.Size(39, 20);
			this.PDOTimeout_textBox.TabIndex = 41;
			this.PDOTimeout_textBox.Text = "300";
			this.treeTT.SetToolTip(this.PDOTimeout_textBox, "Number of uS before retry PDO transmission 300 uS typical for 1mS, 200 uS for 500 " +
        "uS");
			this.PDOTimeout_textBox.TextChanged += new System.EventHandler(this.PDOTimeout_TextChanged);
			// 
			// PDORetries_textBox
			// 
			this.PDORetries_textBox.Location = new System.Drawing.Point(288, 223);
			this.PDORetries_textBox.MaxLength = 5;
			this.PDORetries_textBox.Name = "PDORetries_textBox";
			this.PDORetries_textBox.Size = new System.Drawing.Size(39, 20);
			this.PDORetries_textBox.TabIndex = 44;
			this.PDORetries_textBox.Text = "2";
			this.treeTT.SetToolTip(this.PDORetries_textBox, "Number of retries before abort PDO cycle, Retries * Timeout must be < Cycle Time," +
        " default is 2.");
			this.PDORetries_textBox.TextChanged += new System.EventHandler(this.PDORetries_TextChanged);
			// 
			// InitRetries_textBox
			// 
			this.InitRetries_textBox.Location = new System.Drawing.Point(288, 258);
			this.InitRetries_textBox.MaxLength = 5;
			this.InitRetries_textBox.Name = "InitRetries_textBox";
			this.InitRetries_textBox.Size = new System.Drawing.Size(39, 20);
			this.InitRetries_textBox.TabIndex = 46;
			this.InitRetries_textBox.Text = "4";
			this.treeTT.SetToolTip(this.InitRetries_textBox, "Number of attempts to initialize the network at reset before abort, default is 4." +
        "");
			this.InitRetries_textBox.TextChanged += new System.EventHandler(this.InitRetries__TextChanged);
			// 
			// Status_textBox
			// 
			this.Status_textBox.Location = new System.Drawing.Point(74, 344);
			this.Status_textBox.MaxLength = 5;
			this.Status_textBox.Multiline = true;
			this.Status_textBox.Name = "Status_textBox";
			this.Status_textBox.ReadOnly = true;
			this.Status_textBox.Size = new System.Drawing.Size(263, 62);
			this.Status_textBox.TabIndex = 50;
			this.treeTT.SetToolTip(this.Status_textBox, "Update status information");
			// 
			// Refresh_button
			// 
			this.Refresh_button.Location = new System.Drawing.Point(158, 425);
			this.Refresh_button.Name = "Refresh_button";
			this.Refresh_button.Size = new System.Drawing.Size(75, 41);
			this.Refresh_button.TabIndex = 52;
			this.Refresh_button.Text = "Refresh";
			this.treeTT.SetToolTip(this.Refresh_button, "Read present settings in the controller.");
			this.Refresh_button.UseVisualStyleBackColor = true;
			this.Refresh_button.Click += new System.EventHandler(this.Refresh_button_Click);
			// 
			// powerup_textBox
			// 
			this.powerup_textBox.Location = new System.Drawing.Point(106, 255);
			this.powerup_textBox.MaxLength = 5;
			this.powerup_textBox.Name = "powerup_textBox";
			this.powerup_textBox.Size = new System.Drawing.Size(39, 20);
			this.powerup_textBox.TabIndex = 54;
			this.powerup_textBox.Text = "0";
			this.treeTT.SetToolTip(this.powerup_textBox, "Delay after powerup before begin scanning network, default 0.");
			this.powerup_textBox.TextChanged += new System.EventHandler(this.Powerup_TextChanged);
			// 
			// verify_textBox
			// 
			this.verify_textBox.Location = new System.Drawing.Point(106, 288);
			this.verify_textBox.MaxLength = 5;
			this.verify_textBox.Name = "verify_textBox";
			this.verify_textBox.Size = new System.Drawing.Size(39, 20);
			this.verify_textBox.TabIndex = 56;
			this.verify_textBox.Text = "2";
			this.treeTT.SetToolTip(this.verify_textBox, "Delay to pause after verify network before proceding from INIT to PRE_OP state an" +
        "d PDO initialization., default 0.");
			this.verify_textBox.TextChanged += new System.EventHandler(this.verify_TextChanged);
			// 
			// chk_Secondary
			// 
			this.chk_Secondary.AutoSize = true;
			this.chk_Secondary.Location = new System.Drawing.Point(74, 319);
			this.chk_Secondary.Name = "chk_Secondary";
			this.chk_Secondary.Size = new System.Drawing.Size(112, 17);
			this.chk_Secondary.TabIndex = 60;
			this.chk_Secondary.Text = "Secondary Master";
			this.treeTT.SetToolTip(this.chk_Secondary, "When selected an alternate MAC Address will be used for the Master and will monit" +
        "or as backup should primary fail.");
			this.chk_Secondary.UseVisualStyleBackColor = true;
			this.chk_Secondary.CheckedChanged += new System.EventHandler(this.chk_Secondary_CheckedChanged);
			// 
			// chk_Redundant
			// 
			this.chk_Redundant.AutoSize = true;
			this.chk_Redundant.Location = new System.Drawing.Point(215, 319);
			this.chk_Redundant.Name = "chk_Redundant";
			this.chk_Redundant.Size = new System.Drawing.Size(114, 17);
			this.chk_Redundant.TabIndex = 61;
			this.chk_Redundant.Text = "Redundant Master";
			this.treeTT.SetToolTip(this.chk_Redundant, "When selected can stay running with a cable cut.  Two EtherCAT ports are requried" +
        ".  The primary goes to Slave In and the redundant goes to last Slave Out.");
			this.chk_Redundant.UseVisualStyleBackColor = true;
			this.chk_Redundant.CheckedChanged += new System.EventHandler(this.chk_Redundant_CheckedChanged);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
			this.label1.Location = new System.Drawing.Point(105, 197);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(162, 16);
			this.label1.TabIndex = 40;
			this.label1.Text = "Advanced Parameters";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(26, 226);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(74, 13);
			this.label2.TabIndex = 42;
			this.label2.Text = "PDO Timeout:";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(208, 226);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(69, 13);
			this.label3.TabIndex = 43;
			this.label3.Text = "PDO Retries:";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(217, 258);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(60, 13);
			this.label4.TabIndex = 45;
			this.label4.Text = "Init Retries:";
			// 
			// label5
			// 
			this.label5.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label5.Location = new System.Drawing.Point(27, 186);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(325, 2);
			this.label5.TabIndex = 47;
			// 
			// label8
			// 
			this.label8.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label8.Location = new System.Drawing.Point(26, 50);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(325, 2);
			this.label8.TabIndex = 48;
			// 
			// label9
			// 
			this.label9.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label9.Location = new System.Drawing.Point(26, 158);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(325, 2);
			this.label9.TabIndex = 49;
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.Location = new System.Drawing.Point(24, 345);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(40, 13);
			this.label10.TabIndex = 51;
			this.label10.Text = "Status:";
			// 
			// label11
			// 
			this.label11.AutoSize = true;
			this.label11.Location = new System.Drawing.Point(18, 258);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(82, 13);
			this.label11.TabIndex = 53;
			this.label11.Text = "Powerup Delay:";
			// 
			// label12
			// 
			this.label12.AutoSize = true;
			this.label12.Location = new System.Drawing.Point(34, 291);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(66, 13);
			this.label12.TabIndex = 55;
			this.label12.Text = "Verify Delay:";
			// 
			// label13
			// 
			this.label13.AutoSize = true;
			this.label13.Location = new System.Drawing.Point(147, 226);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(20, 13);
			this.label13.TabIndex = 57;
			this.label13.Text = "uS";
			// 
			// label14
			// 
			this.label14.AutoSize = true;
			this.label14.Location = new System.Drawing.Point(147, 258);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(47, 13);
			this.label14.TabIndex = 58;
			this.label14.Text = "seconds";
			// 
			// label15
			// 
			this.label15.AutoSize = true;
			this.label15.Location = new System.Drawing.Point(147, 291);
			this.label15.Name = "label15";
			this.label15.Size = new System.Drawing.Size(47, 13);
			this.label15.TabIndex = 59;
			this.label15.Text = "seconds";
			// 
			// label16
			// 
			this.label16.AutoSize = true;
			this.label16.Location = new System.Drawing.Point(19, 62);
			this.label16.Name = "label16";
			this.label16.Size = new System.Drawing.Size(140, 13);
			this.label16.TabIndex = 39;
			this.label16.Text = " virtual to total axis in system";
			// 
			// label17
			// 
			this.label17.AutoSize = true;
			this.label17.Location = new System.Drawing.Point(23, 77);
			this.label17.Name = "label17";
			this.label17.Size = new System.Drawing.Size(120, 13);
			this.label17.TabIndex = 40;
			this.label17.Text = "including virtual desired)";
			// 
			// EtherCATUserOptions
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(383, 516);
			this.Controls.Add(this.chk_Redundant);
			this.Controls.Add(this.chk_Secondary);
			this.Controls.Add(this.label15);
			this.Controls.Add(this.label14);
			this.Controls.Add(this.label13);
			this.Controls.Add(this.verify_textBox);
			this.Controls.Add(this.label12);
			this.Controls.Add(this.powerup_textBox);
			this.Controls.Add(this.label11);
			this.Controls.Add(this.Refresh_button);
			this.Controls.Add(this.label10);
			this.Controls.Add(this.Status_textBox);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.InitRetries_textBox);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.PDORetries_textBox);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.PDOTimeout_textBox);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.retryForever_checkBox);
			this.Controls.Add(this.UserOption_groupBox);
			this.Controls.Add(this.CycleTime_comboBox);
			this.Controls.Add(this.Update_button);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.Cancel_button);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.VirtualDrives_textbox);
			this.Name = "EtherCATUserOptions";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "EtherCAT User Options";
			this.Load += new System.EventHandler(this.EtherCATUserOptions_Load);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.EtherCATUserOption_FormClosing);
			this.UserOption_groupBox.ResumeLayout(false);
			this.UserOption_groupBox.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		/// <summary>
		/// Supplies the address, password, Telnet timeout and prompt to both work items, and
		/// FormClosing writes to it, so it must be non-null before refresh, update or close.
		/// </summary>
		private ControllerResource controller;
		public ControllerResource Controller
		{
            get { return controller; }
            set { controller = value; }
		}

        /// <summary>
        /// Recreated on each refresh or update; FormClosing reads its Count, so it is only non-null
        /// after one of those has run.
        /// </summary>
        private WorkQueue work;

        /// <summary>
        /// An index into CycleTime_comboBox items, not a time: 0 is "1 mS", 2 is "500 uS", 3 is "2
        /// mS", 4 is "4 mS".
        /// </summary>
        private int pdo_cycle_time;
        private int worst_case_pdo_timeout;
        private int pdo_retries;
        private int virtual_drives;
        /// <summary>
        /// 0 means Beginning, 1 End, 2 Fill, as mapped by the radio handlers and setPresentValues.
        /// </summary>
        private int end_or_beg;
        /// <summary>
        /// 1 when retryForever_checkBox is checked, otherwise 0.
        /// </summary>
        private int wait_forever;
        private int init_retries;
        private int powerup_delayTime;
        private int verify_delayTime;
        /// <summary>
        /// Carries the secondary and redundant master bits; the other seven extra values are only
        /// read from the reply and written back unchanged.
        /// </summary>
        private int future_options0;
        private int future_options1;
        private int future_options2;
        private int future_options3;
        private int future_options4;
        private int future_options5;
        private int future_options6;
        private int future_options7;
        private int activeSlotNumber;
        private int activeBoardNumber;
        /// <summary>
        /// True while setPresentValues sets the combo from code, so CycleTime_SelectedIndexChanged
        /// neither overrides values nor calls setPresentValues again.
        /// </summary>
        private bool ignoreComboDefaultEvent;

		/// <summary>
		/// Defaults are set before InitializeComponent, and setPresentValues copies them in once
		/// the controls exist. This replaces designer texts such as the verify delay "2" with 0.
		/// Nothing is read from the controller until refresh is called.
		/// </summary>
		public EtherCATUserOptions(int activeBoardNumber, int activeSlotNumber)
		{
            setDefault();
            this.activeSlotNumber = activeSlotNumber;
            this.activeBoardNumber = activeBoardNumber;
			InitializeComponent();
            setPresentValues();
        }

        /// <summary>
        /// These defaults fit the 1 mS cycle at index 0: 2 retries times 300 uS is 600 uS, below
        /// the 1000 uS cycle. end_or_beg 1 selects End.
        /// </summary>
        private void setDefault()
        {
            virtual_drives = 0;
            pdo_cycle_time = 0;
            wait_forever = 0;
            end_or_beg = 1;
            pdo_retries = 2;
            init_retries = 4;
            worst_case_pdo_timeout = 300;
            powerup_delayTime = 0;
            verify_delayTime = 0;
            future_options0 = 0;
            future_options1 = 0;
            future_options2 = 0;
            future_options3 = 0;
            future_options4 = 0;
            future_options5 = 0;
            future_options6 = 0;
            future_options7 = 0;
        }

        /// <summary>
        /// Setting text boxes and checkboxes fires their change handlers, which parse the same text
        /// back, so the fields end up unchanged.
        /// </summary>
        private void setPresentValues()
        {
            ignoreComboDefaultEvent = true;
            VirtualDrives_textbox.Text = "" + virtual_drives;
            CycleTime_comboBox.SelectedIndex = pdo_cycle_time;
            // Select is called on the radio button that matches end_or_beg; any value other than 1
            // or 2 picks Beginning.
            if (end_or_beg == 1)
                end_radioButton.Select();
            else if (end_or_beg == 2)
                fill_radioButton.Select();
            else
                beginning_radioButton.Select();
            if (wait_forever == 1)
                retryForever_checkBox.Checked = true;
            else
                retryForever_checkBox.Checked = false;
            InitRetries_textBox.Text = "" + init_retries;
            PDORetries_textBox.Text = "" + pdo_retries;
            PDOTimeout_textBox.Text = "" + worst_case_pdo_timeout;
            powerup_textBox.Text = "" + powerup_delayTime;
            verify_textBox.Text = "" + verify_delayTime;
            // A future_options0 of 3 checks both boxes; a value of 1 checks only Secondary.
            if ((future_options0 & USER_OPTION_ENABLE_SECONDARY_MASTER) == USER_OPTION_ENABLE_SECONDARY_MASTER)
                chk_Secondary.Checked = true;
            else
                chk_Secondary.Checked = false;
            if ((future_options0 & USER_OPTION_ENABLE_REDUNDANT_MASTER) == USER_OPTION_ENABLE_REDUNDANT_MASTER)
                chk_Redundant.Checked = true;
            else
                chk_Redundant.Checked = false;
            // Cleared last so that later user picks in the combo are handled again.
            ignoreComboDefaultEvent = false;
        }

        /// <summary>
        /// Runs EcGetUserOptions through a fresh queue and waits on it with WaitAll before reading
        /// update_Response. Any unsent edits are replaced by the reply or, on an ERROR result, by
        /// the defaults, and then the controls are repainted from the fields.
        /// </summary>
        public void refresh(ControllerResource _controller)
        {
            Controller = _controller;
            setStatusText("Updating...");
            work = new WorkQueue();
            EtherCATDiscovery = "";
            work.Add(new EcGetUserOptions(this));
            work.WaitAll();
            setStatusText(update_Response);
            // setDefault() if fail
            if (update_Response.StartsWith("ERROR"))
                setDefault();
            setPresentValues();
        }

        /// <summary>
        /// Parses a decimal integer by hand. Only a leading minus counts, spaces are skipped
        /// anywhere, and the first other non-digit ends the number, so " 7" gives 7 and "12\r"
        /// gives 12. An empty array throws at ch[0].
        /// </summary>
        private static int StringToInt(char[] ch)
        {
            int num_digits = ch.Length;
            int result = 0;
            int placed = 0;
            int digit = 0;
            bool neg = false;
            int offset = 0;
            if (ch[0] == '-')
            {
                neg = true;
                offset = 1;
            }
            for (int j = offset; j < num_digits; j++)
            {
                if (ch[j] == ' ')
                    continue;
                if (ch[j] < '0' || ch[j] > '9')
                    break;
                digit = ch[j] - '0';
                // placed is still 0 while no digit has been read, so multiplying there changes
                // nothing. For "-45", placed goes 0, 4, then 40+5, and the method returns -45.
                if (j > 0)
                    placed *= 10;
                placed += digit;
            }
            if (neg)
                placed = (-1 * placed);
            result = placed;
            return result;
        }

        /// <summary>
        /// Clears the controller's userWindow reference only when the close goes ahead.
        /// </summary>
        private void EtherCATUserOption_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (work.Count > 0) // cancel close if there are thread actions not complete
            {
                e.Cancel = true;
                return;
            }
            Controller.userWindow = null;
        }

        /// <summary>
        /// When called off the UI thread, re-enters itself through Invoke so the text box is set on
        /// the thread that owns it.
        /// </summary>
        private void setStatusText(string text)
        {
            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)delegate
                {
                    setStatusText(text);
                });
                return;
            }
            Status_textBox.Text = text;
        }

        /// <summary>
        /// Blocks until EcSetUserOptions has run, then shows its result text. Fields are sent as
        /// they stand, so edits need no separate apply step.
        /// </summary>
        private void updateUserOptions()
        {
            setStatusText("Updating EtherCAT module User Options...");
            work = new WorkQueue();
            EtherCATDiscovery = "";
            work.Add(new EcSetUserOptions(this));
            work.WaitAll();
            setStatusText(update_Response);
        }

        /// <summary>
        /// Nothing is sent unless the user answers Yes.
        /// </summary>
        private void Update_button_Click(object sender, EventArgs e)
        {
            DialogResult dr = MessageBox.Show("Are you sure you want to update the User Options?\r\nExisting will be overwritten!",
                                               "Question", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (dr == DialogResult.Yes)
                updateUserOptions();
        }
        /// <summary>
        /// The close still passes through FormClosing, which refuses while work remains in the
        /// queue.
        /// </summary>
        private void Cancel_button_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Unparseable text, including an empty box while the user types, leaves the fallback 300.
        /// Negative numbers are replaced by 300 as well.
        /// </summary>
        private void PDOTimeout_TextChanged(object sender, EventArgs e)
        {
            int val = 300;
            try
            {
                val = Int32.Parse(PDOTimeout_textBox.Text);

            }
            catch (Exception)
            {
                ;
            }
            if (val < 0)
            {   // trying to be funny
                val = 300;
            }
            worst_case_pdo_timeout = val;
        }
        /// <summary>
        /// Same pattern as the timeout box, with 0 as the fallback for unparseable or negative
        /// text.
        /// </summary>
        private void PDORetries_TextChanged(object sender, EventArgs e)
        {
            int val = 0;
            try
            {
                val = Int32.Parse(PDORetries_textBox.Text);

            }
            catch (Exception)
            {
                ;
            }
            if (val < 0)
            {   // trying to be funny
                val = 0;
            }
            pdo_retries = val;
        }

        /// <summary>
        /// Same parse-and-clamp pattern, with 0 as the fallback.
        /// </summary>
        private void InitRetries__TextChanged(object sender, EventArgs e)
        {
            int val = 0;
            try
            {
                val = Int32.Parse(InitRetries_textBox.Text);

            }
            catch (Exception)
            {
                ;
            }
            if (val < 0)
            {   // trying to be funny
                val = 0;
            }
            init_retries = val;
        }

        /// <summary>
        /// Non-numeric or empty text stores 0; otherwise the parsed number is stored.
        /// </summary>
        private void VirtualDrives_TextChanged(object sender, EventArgs e)
        {
            int val = 0;
            try
            {
                val = Int32.Parse(VirtualDrives_textbox.Text);

            }
            catch (Exception)
            {
                ;
            }
            virtual_drives = val;
        }

        /// <summary>
        /// Each supported cycle gets a retry count and timeout whose product stays below the cycle.
        /// The chosen index is stored only for supported entries.
        /// </summary>
        private void CycleTime_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ignoreComboDefaultEvent)
                return;
            switch (CycleTime_comboBox.SelectedIndex)
            {
                case 0:
                    pdo_retries = 2;
                    worst_case_pdo_timeout = 300;
                    pdo_cycle_time = CycleTime_comboBox.SelectedIndex;
                    break;
                case 1:
                    // pdo_cycle_time keeps its old index, so the setPresentValues call below puts
                    // the combo back on the previous entry.
                    Status_textBox.Text = "250uS not currently supported.";   // not supported yet.
                    break;
                // 500 uS: 2 × 200 = 400 uS, under the 500 uS cycle.
                case 2:
                    pdo_retries = 2;
                    worst_case_pdo_timeout = 200;
                    pdo_cycle_time = CycleTime_comboBox.SelectedIndex;
                    break;
                // 2 mS: 3 × 600 = 1800 uS, under the 2000 uS cycle.
                case 3:
                    pdo_retries = 3;
                    worst_case_pdo_timeout = 600;
                    pdo_cycle_time = CycleTime_comboBox.SelectedIndex;
                    break;
                // 4 mS: 4 × 800 = 3200 uS, under the 4000 uS cycle.
                case 4:
                    pdo_retries = 4;
                    worst_case_pdo_timeout = 800;
                    pdo_cycle_time = CycleTime_comboBox.SelectedIndex;
                    break;
            }
            // Runs with the flag set, so the new retry and timeout values reach their text boxes
            // without re-entering this handler.
            setPresentValues();
        }

        /// <summary>
        /// CheckedChanged fires for both the button losing the check and the one gaining it.
        /// Reading all three buttons lets whichever call comes last see the final choice.
        /// </summary>
        private void end_CheckedChanged(object sender, EventArgs e)
        {
            if (fill_radioButton.Checked)
                end_or_beg = 2;
            else if (end_radioButton.Checked)
                end_or_beg = 1;
            else if (beginning_radioButton.Checked)
                end_or_beg = 0;
        }

        private void retryForever_CheckedChanged(object sender, EventArgs e)
        {
            if (retryForever_checkBox.Checked)
                wait_forever = 1;
            else
                wait_forever = 0;
        }

        /// <summary>
        /// Reads from the controller that is already assigned.
        /// </summary>
        private void Refresh_button_Click(object sender, EventArgs e)
        {
            refresh(Controller);
        }

        /// <summary>
        /// Nothing runs at load; values come from the constructor and from refresh.
        /// </summary>
        private void EtherCATUserOptions_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Same parse-and-clamp pattern, with 0 seconds as the fallback.
        /// </summary>
        private void Powerup_TextChanged(object sender, EventArgs e)
        {
            int val = 0;
            try
            {
                val = Int32.Parse(powerup_textBox.Text);

            }
            catch (Exception)
            {
                ;
            }
            if (val < 0)
            {   // trying to be funny
                val = 0;
            }
            powerup_delayTime = val;
        }

        /// <summary>
        /// Same parse-and-clamp pattern, with 0 seconds as the fallback.
        /// </summary>
        private void verify_TextChanged(object sender, EventArgs e)
        {
            int val = 0;
            try
            {
                val = Int32.Parse(verify_textBox.Text);

            }
            catch (Exception)
            {
                ;
            }
            if (val < 0)
            {   // trying to be funny
                val = 0;
            }
            verify_delayTime = val;
        }

        /// <summary>
        /// A work item that logs in over Telnet and writes the form's fields as one set command. It
        /// reads the outer form's private fields through ce and reports only through
        /// update_Response and EtherCATDiscovery.
        /// </summary>
        private class EcSetUserOptions : WorkItem
        {
            private EtherCATUserOptions ce;

            public EcSetUserOptions(EtherCATUserOptions ce)
            {
                this.ce = ce;
            }

            public override void Perform()
            {
                ScriptingTelnet st = null;
                try
                {
                    // Port 23 is the standard Telnet port; the timeout comes from the controller
                    // resource.
                    st = new ScriptingTelnet(ce.Controller.Address, 23, ce.Controller.Timeout_TELNET);
                    if (st.Connect())
                    {
                        // The sends follow the login prompts in order. Clearing the log after the
                        // shell prompt leaves only the command's own output in SessionLog.
                        st.WaitForText("Login:  ");
                        st.SendAndWait("admin", "Password:  ");
                        st.SendText(ce.Controller.Password);
                        st.WaitForText(ce.Controller.telnetPrompt());
                        st.ClearSessionLog();
                        // With the defaults and slot 1 this reads "set ethercat user options slot
                        // 1 0, 300, 2, 0, 1, 0, 4, 0, 0", with the values joined by ", ".
                        String cmd = "set ethercat user options slot " + ce.activeSlotNumber + " " + ce.pdo_cycle_time + ", " + ce.worst_case_pdo_timeout +
                                     ", " + ce.pdo_retries + ", " + ce.virtual_drives + ", " + ce.end_or_beg + ", " + ce.wait_forever + ", " + ce.init_retries + 
                                     ", " + ce.powerup_delayTime + ", " + ce.verify_delayTime;
                        // The eight extra values make seventeen in all. After a short reply from
                        // EcGetUserOptions, only nine are sent.
                        if (ce.enable_future_options)
                        {
                            cmd += ", " + ce.future_options0 + ", " + ce.future_options1 + ", " + ce.future_options2 + ", " + ce.future_options3 + ", " + 
                                   ce.future_options4 + ", " + ce.future_options5 + ", " + ce.future_options6 + ", " + ce.future_options7;
                        }
                        st.SendAndWait(cmd, ce.Controller.telnetPrompt());
                        ce.EtherCATDiscovery = st.SessionLog;
                        // Skips past the echoed command so the searches below see only the reply.
                        if (ce.EtherCATDiscovery.Contains(cmd))
                            ce.EtherCATDiscovery = ce.EtherCATDiscovery.Substring(ce.EtherCATDiscovery.LastIndexOf("set ethercat") + cmd.Length);
                        // When the prompt appears, the last 12 characters are dropped.
                        if (ce.EtherCATDiscovery.Contains(ce.Controller.telnetPrompt()))
                            ce.EtherCATDiscovery = ce.EtherCATDiscovery.Substring(0, ce.EtherCATDiscovery.Length - 12);

                        // Any "SUCCESS: " counts as success. Otherwise the last "ERROR:" text is
                        // shown as sent, or a generic failure if none appears.
                        int pos2 = ce.EtherCATDiscovery.IndexOf("SUCCESS: ");
                        if (pos2 == -1)
                        {
                            pos2 = ce.EtherCATDiscovery.LastIndexOf("ERROR:");
                            if (pos2 >= 0)
                            {
                                ce.update_Response = ce.EtherCATDiscovery.Substring(pos2);
                                ce.EtherCATDiscovery = ce.update_Response;
                                st.Disconnect();
                            }
                            else
                            {
                                ce.update_Response = "ERROR:  User Options update failed.";
                                ce.EtherCATDiscovery = ce.update_Response;
                                st.Disconnect();
                            }
                        }
                        else
                        {
                            ce.update_Response = "User Options update succeeded, reboot required.";
                            ce.EtherCATDiscovery = ce.update_Response;
                            st.Disconnect();
                        }
                    }
                    else
                    {
                        ce.update_Response = "ERROR:  No connection.";
                        ce.EtherCATDiscovery = ce.update_Response;
                    }

                }
                catch (Exception e)
                {
                    // Any exception, such as one from connecting or waiting, becomes an ERROR
                    // text; the session is closed if it was created.
                    ce.update_Response = "ERROR:  " + e.Message;
                    ce.EtherCATDiscovery = ce.update_Response;
                    if (st != null)
                        st.Disconnect();
                }
            }
        }

        /// <summary>
        /// A work item that reads the options for activeSlotNumber and parses them straight into
        /// the form's fields. It follows the same login and echo-trimming steps as
        /// EcSetUserOptions.
        /// </summary>
        private class EcGetUserOptions : WorkItem
        {
            private EtherCATUserOptions ce;
            private ScriptingTelnet st;

            public EcGetUserOptions(EtherCATUserOptions ce)
            {
                this.ce = ce;
            }

            public override void Perform()
            {
                try
                {
                    st = new ScriptingTelnet(ce.Controller.Address, 23, ce.Controller.Timeout_TELNET);
                    if (st.Connect())
                    {
                        st.WaitForText("Login:  ");
                        st.SendAndWait("admin", "Password:  ");
                        st.SendText(ce.Controller.Password);
                        st.WaitForText(ce.Controller.telnetPrompt());
                        st.ClearSessionLog();
                        String cmd = "get ethercat user options slot " + ce.activeSlotNumber;
                        int lengthOfCommandEcho = 0;
                        // The echo skip is 34 characters for a one-digit slot, and 35 when a slot
                        // of 10 or more adds a digit.
                        if (ce.activeSlotNumber >= 10)
                            lengthOfCommandEcho = 35;
                        else
                            lengthOfCommandEcho = 34;
                        st.SendAndWait(cmd, ce.Controller.telnetPrompt());
                        ce.EtherCATDiscovery = st.SessionLog;
                        if (ce.EtherCATDiscovery.Contains(cmd))
                            ce.EtherCATDiscovery = ce.EtherCATDiscovery.Substring(ce.EtherCATDiscovery.LastIndexOf(cmd) + lengthOfCommandEcho);
                        if (ce.EtherCATDiscovery.Contains(ce.Controller.telnetPrompt()))
                            ce.EtherCATDiscovery = ce.EtherCATDiscovery.Substring(0, ce.EtherCATDiscovery.Length - 12);
                        // Only the last success line is parsed.
                        int pos2 = ce.EtherCATDiscovery.LastIndexOf("SUCCESS:  User Options = ");
                        if (pos2 == -1)
                        {
                            // An "ERROR: Invalid" reply is reported as firmware that needs
                            // updating; anything else as a generic request failure.
                            pos2 = ce.EtherCATDiscovery.LastIndexOf("ERROR: Invalid");
                            if (pos2 >= 0)
                            {
                                ce.update_Response = "ERROR:  Firmware needs updating, invalid command.";
                                ce.EtherCATDiscovery = ce.update_Response;
                                st.Disconnect();
                            }
                            else
                            {
                                ce.update_Response = "ERROR:  MAC Address command request failed.";
                                ce.EtherCATDiscovery = ce.update_Response;
                                st.Disconnect();
                            }
                        }
                        else
                        {
                            ce.EtherCATDiscovery = ce.EtherCATDiscovery.Substring(pos2 + 25);  // 25 = # chars before data in response
                            // Values are separated by ", ", which splits into a value and an empty
                            // piece. So "0, 300, 2" becomes "0", "", "300", "", "2", and the
                            // seventeen values sit at the even indices 0 to 32.
                            char[] delim = { ' ', ',', '\n', '\r' };
                            String[] strings = ce.EtherCATDiscovery.Split(delim);
                            // A reply with too few pieces throws at the first missing index, and
                            // StringToInt throws on an empty piece. Fields assigned before the
                            // throw keep their new values.
                            try
                            {
                                ce.pdo_cycle_time = EtherCATUserOptions.StringToInt(strings[0].ToCharArray());
                                ce.worst_case_pdo_timeout = EtherCATUserOptions.StringToInt(strings[2].ToCharArray());
                                ce.pdo_retries = EtherCATUserOptions.StringToInt(strings[4].ToCharArray());
                                ce.virtual_drives = EtherCATUserOptions.StringToInt(strings[6].ToCharArray());
                                ce.end_or_beg = EtherCATUserOptions.StringToInt(strings[8].ToCharArray());
                                ce.wait_forever = EtherCATUserOptions.StringToInt(strings[10].ToCharArray());
                                ce.init_retries = EtherCATUserOptions.StringToInt(strings[12].ToCharArray());
                                ce.powerup_delayTime = EtherCATUserOptions.StringToInt(strings[14].ToCharArray());
                                ce.verify_delayTime = EtherCATUserOptions.StringToInt(strings[16].ToCharArray());
                                ce.future_options0 = EtherCATUserOptions.StringToInt(strings[18].ToCharArray());
                                ce.future_options1 = EtherCATUserOptions.StringToInt(strings[20].ToCharArray());
                                ce.future_options2 = EtherCATUserOptions.StringToInt(strings[22].ToCharArray());
                                ce.future_options3 = EtherCATUserOptions.StringToInt(strings[24].ToCharArray());
                                ce.future_options4 = EtherCATUserOptions.StringToInt(strings[26].ToCharArray());
                                ce.future_options5 = EtherCATUserOptions.StringToInt(strings[28].ToCharArray());
                                ce.future_options6 = EtherCATUserOptions.StringToInt(strings[30].ToCharArray());
                                ce.future_options7 = EtherCATUserOptions.StringToInt(strings[32].ToCharArray());
                                // A complete reply turns sending of all seventeen values back on.
                                ce.enable_future_options = true;
                                ce.EtherCATDiscovery = "";
                                ce.update_Response = "User Options refreshed.";
                                st.Disconnect();
                            }
                            catch (Exception e)
                            {
                                // Exactly 21 pieces is treated as a reply without the eight extra
                                // values: those are zeroed, and later updates send nine values.
                                // Any other count is reported as bad parameters.
                                if (strings.Length == 21)
                                {
                                    ce.enable_future_options = false;
                                    ce.future_options0 = 0;
                                    ce.future_options1 = 0;
                                    ce.future_options2 = 0;
                                    ce.future_options3 = 0;
                                    ce.future_options4 = 0;
                                    ce.future_options5 = 0;
                                    ce.future_options6 = 0;
                                    ce.future_options7 = 0;
                                    ce.EtherCATDiscovery = "";
                                    ce.update_Response = "User Options refreshed.";
                                    st.Disconnect();
                                }
                                else
                                {
                                    ce.update_Response = "ERROR:  Bad option parameters read.";
                                    ce.EtherCATDiscovery = ce.update_Response;
                                    st.Disconnect();
                                }
                            }
                        }
                    }
                    else
                    {
                        ce.update_Response = "ERROR:  No connection.";
                        ce.EtherCATDiscovery = ce.update_Response;
                    }
                }
                catch (Exception e)
                {
                    // An ERROR text here makes refresh reset every field to its default.
                    ce.update_Response = "ERROR:  " + e.Message;
                    ce.EtherCATDiscovery = ce.update_Response;
                    if (st != null)
                        st.Disconnect();
                }
            }
        }

        /// <summary>
        /// Changes only its own bit. With future_options0 at 2, checking gives 2 | 1 = 3 and
        /// unchecking gives 3 &amp; ~1 = 2.
        /// </summary>
        private void chk_Secondary_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (chk_Secondary.Checked)
                    future_options0 |= USER_OPTION_ENABLE_SECONDARY_MASTER;
                else
                    future_options0 &= ~USER_OPTION_ENABLE_SECONDARY_MASTER;
            }
            catch (Exception except)
            {

            }
        }

        /// <summary>
        /// Same bit handling for the redundant flag, value 2: with future_options0 at 1, checking
        /// gives 3.
        /// </summary>
        private void chk_Redundant_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (chk_Redundant.Checked)
                    future_options0 |= USER_OPTION_ENABLE_REDUNDANT_MASTER;
                else
                    future_options0 &= ~USER_OPTION_ENABLE_REDUNDANT_MASTER;
            }
            catch (Exception except)
            {

            }
        }

        /// <summary>
        /// Same mapping as end_CheckedChanged, wired to the Fill button.
        /// </summary>
        private void fill_CheckChanged(object sender, EventArgs e)
        {
            if (fill_radioButton.Checked)
                end_or_beg = 2;
            else if (end_radioButton.Checked)
                end_or_beg = 1;
            else if (beginning_radioButton.Checked)
                end_or_beg = 0;
        }

        /// <summary>
        /// Same mapping as end_CheckedChanged, wired to the Beginning button.
        /// </summary>
        private void beginning_CheckedChanged(object sender, EventArgs e)
        {
            if (fill_radioButton.Checked)
                end_or_beg = 2;
            else if (end_radioButton.Checked)
                end_or_beg = 1;
            else if (beginning_radioButton.Checked)
                end_or_beg = 0;
        }
    }
}
