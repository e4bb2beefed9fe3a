/*
 * Shows QuickBuilder's licensing dialog, which reports whether the license or demo is valid or
 * expired and offers continue, exit and unlock actions. Two license objects are used side by side.
 * licfile, a legacy license file object set by the owner, drives the expiry text and the trigger
 * dialog. m_License, with QB_licensingGui, drives validation and the activation dialog. The
 * validation result and its UTC time are kept in two fields that the GUI event handlers,
 * ManageLicense and the labels all read and update, and RegistryExtensions opens a 32- or 64-bit
 * registry view so the constructor can find the license folder.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using com.softwarekey.Client.Gui;
using com.softwarekey.Client.Licensing;
using com.softwarekey.Client.Sample;
using SKCLNET;
using Microsoft.Win32;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace QuickBuilder
{
	/// <summary>
	/// Summary description for QBLicense.
	/// </summary>
	public class QBLicense : System.Windows.Forms.Form
	{
		/// <summary>
		/// Can be replaced by the volume-license reload and by PostProcessingUpdates through its
		/// ref argument. QB_licensingGui.ApplicationLicense must always point at the same object.
		/// </summary>
		private QuickBuilderLicense m_License;
		private Infragistics.Win.AppStyling.Runtime.AppStylistRuntime appStylistRuntime1;
        private LicensingGui QB_licensingGui;
		private System.Windows.Forms.Button cmd_EnablePhone;
		private System.Windows.Forms.Label errorLabel;
		private System.Windows.Forms.Button btn_Exit;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lblText;
		private System.Windows.Forms.Label lblDays;
		private System.Windows.Forms.Button cmdUnlock;
		private System.Windows.Forms.Button cmdContinue;
		private System.Windows.Forms.Button cmdExit;
		private System.Windows.Forms.Button btn_cmdOnline;

		/// <summary>
		/// Never assigned in this class. The owner must set it before the form loads and before
		/// either trigger dialog is opened, since Load and both unlock handlers dereference it.
		/// </summary>
		public LFile licfile;

        /// <summary>
        /// Outcome of the most recent validation. It stays false until a validate call or GUI
        /// action sets it, and Load, the exit handler and the status labels all read it.
        /// </summary>
        public bool m_LastLicenseValidationResult = false;
		/// <summary>
		/// Compared by IsClockBackdatedAtRuntime in ManageLicense to detect a clock moved
		/// backwards. It starts at construction time and is restamped after each validation.
		/// </summary>
		private DateTime m_LastLicenseValidationTime = DateTime.UtcNow;

        /// <summary>
        /// Set only by the hidden cmd_EnablePhone button and never cleared here.
        /// </summary>
        public bool hiddenLegacyLicensingEnabled = false;
        public QBLicense()
		{
            // The license file path becomes the Installer folder whose name contains this text.
            // When no name matches, GetAppPath returns null and the configured path is kept.
            String path = GetAppPath("Incentive Licensing");
            if (path != null) QuickBuilder_LicenseConfiguration.LicenseFilePath = path;
            InitializeComponent();

			// The tiny button at the top-left corner is drawn flat, with its border and hover
			// colours equal to the form background. It stays unseen but still takes clicks.
			cmd_EnablePhone.FlatStyle = FlatStyle.Flat;		    
	        cmd_EnablePhone.FlatAppearance.BorderColor = BackColor;
	        cmd_EnablePhone.FlatAppearance.MouseOverBackColor = BackColor;
	        cmd_EnablePhone.FlatAppearance.MouseDownBackColor = BackColor;

            // With self licensing, the online route is hidden and phone/email unlocking is on from
            // the start. Otherwise cmdUnlock stays disabled until cmd_EnablePhone is clicked.
            if(QBMain.SELF_LICENSING)
            {
                btn_cmdOnline.Hide();
                cmdUnlock.Enabled = true;
            }

            // Must follow InitializeComponent, because it attaches handlers to QB_licensingGui,
            // which the designer code creates.
            InitializeLicensingObjects();
		}

        /// <summary>
        /// Returns the first value name under the Installer Folders key that contains productName,
        /// or null when none does. The 64-bit view is tried first, and the 32-bit view only when
        /// the key is absent there. When neither view has the key, the text "ERROR" is returned.
        /// </summary>
        String GetAppPath(String productName)
        {
            RegistryKey localKeyX64 = RegistryExtensions.OpenBaseKey(RegistryHive.LocalMachine, RegistryExtensions.RegistryHiveType.X64);
            RegistryKey localKeyX64Path = localKeyX64.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\Folders");
            if (localKeyX64Path == null)
            {
                localKeyX64 = RegistryExtensions.OpenBaseKey(RegistryHive.LocalMachine, RegistryExtensions.RegistryHiveType.X86);
                localKeyX64Path = localKeyX64.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\Folders");
            }

            if (localKeyX64Path == null)
                return "ERROR";

            // Contains is a case-sensitive ordinal match, so productName must match the folder
            // name's casing exactly.
            return localKeyX64Path.GetValueNames().FirstOrDefault(kv => kv.Contains(productName));
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QuickBuilder.QBLicense));
            this.lblText = new System.Windows.Forms.Label();
            this.lblDays = new System.Windows.Forms.Label();
            this.cmdUnlock = new System.Windows.Forms.Button();
            this.cmdContinue = new System.Windows.Forms.Button();
            this.cmdExit = new System.Windows.Forms.Button();
            this.btn_cmdOnline = new System.Windows.Forms.Button();
            this.appStylistRuntime1 = new Infragistics.Win.AppStyling.Runtime.AppStylistRuntime(this.components);
            this.QB_licensingGui = new com.softwarekey.Client.Gui.LicensingGui();
            this.cmd_EnablePhone = new System.Windows.Forms.Button();
            this.errorLabel = new System.Windows.Forms.Label();
            this.btn_Exit = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblText
            // 
            this.lblText.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblText.Location = new System.Drawing.Point(20, 16);
            this.lblText.Name = "lblText";
            this.lblText.Size = new System.Drawing.Size(384, 73);
            this.lblText.TabIndex = 0;
            // 
            // lblDays
            // 
            this.lblDays.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDays.Location = new System.Drawing.Point(16, 89);
            this.lblDays.Name = "lblDays";
            this.lblDays.Size = new System.Drawing.Size(384, 62);
            this.lblDays.TabIndex = 1;
            this.lblDays.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cmdUnlock
            // 
            this.cmdUnlock.Enabled = false;
            this.cmdUnlock.Location = new System.Drawing.Point(152, 168);
            this.cmdUnlock.Name = "cmdUnlock";
            this.cmdUnlock.Size = new System.Drawing.Size(120, 44);
            this.cmdUnlock.TabIndex = 4;
            this.cmdUnlock.Text = "&Unlock By Phone\r\n or Email";
            this.cmdUnlock.Click += new System.EventHandler(this.cmdUnlock_Click);
            // 
            // cmdContinue
            // 
            this.cmdContinue.Location = new System.Drawing.Point(324, 168);
            this.cmdContinue.Name = "cmdContinue";
            this.cmdContinue.Size = new System.Drawing.Size(80, 32);
            this.cmdContinue.TabIndex = 5;
            this.cmdContinue.Text = "&Continue";
            this.cmdContinue.Click += new System.EventHandler(this.cmdContinue_Click);
            // 
            // cmdExit
            // 
            this.cmdExit.Location = new System.Drawing.Point(293, 168);
            this.cmdExit.Name = "cmdExit";
            this.cmdExit.Size = new System.Drawing.Size(111, 44);
            this.cmdExit.TabIndex = 6;
            this.cmdExit.Text = "E&xit";
            this.cmdExit.Click += new System.EventHandler(this.cmdExit_Click);
            // 
            // btn_cmdOnline
            // 
            this.btn_cmdOnline.Location = new System.Drawing.Point(19, 168);
            this.btn_cmdOnline.Name = "btn_cmdOnline";
            this.btn_cmdOnline.Size = new System.Drawing.Size(120, 44);
            this.btn_cmdOnline.TabIndex = 7;
            this.btn_cmdOnline.Text = "Unlock &Online";
            this.btn_cmdOnline.Click += new System.EventHandler(this.btn_cmdOnline_Click);
            // 
            // QB_licensingGui
            // 
            this.QB_licensingGui.AllowOnlineDeactivation = false;
            this.QB_licensingGui.ApplicationLicense = null;
            this.QB_licensingGui.InitialLicenseID = 0;
            this.QB_licensingGui.InitialPassword = "";
            this.QB_licensingGui.LicenseManagementActionsAllowed = 59;
            // 
            // cmd_EnablePhone
            // 
            this.cmd_EnablePhone.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cmd_EnablePhone.Location = new System.Drawing.Point(0, 0);
            this.cmd_EnablePhone.Name = "cmd_EnablePhone";
            this.cmd_EnablePhone.Size = new System.Drawing.Size(14, 16);
            this.cmd_EnablePhone.TabIndex = 8;
            this.cmd_EnablePhone.Click += new System.EventHandler(this.cmd_EnablePhone_Click);
            // 
            // errorLabel
            // 
            this.errorLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.errorLabel.Location = new System.Drawing.Point(184, 220);
            this.errorLabel.Name = "errorLabel";
            this.errorLabel.Size = new System.Drawing.Size(50, 18);
            this.errorLabel.TabIndex = 9;
            this.errorLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btn_Exit
            // 
            this.btn_Exit.Location = new System.Drawing.Point(52, 168);
            this.btn_Exit.Name = "btn_Exit";
            this.btn_Exit.Size = new System.Drawing.Size(80, 32);
            this.btn_Exit.TabIndex = 10;
            this.btn_Exit.Text = "&Exit";
            this.btn_Exit.Visible = false;
            this.btn_Exit.Click += new System.EventHandler(this.btn_Exit_Click);
            // 
            // QBLicense
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(416, 247);
            this.ControlBox = false;
            this.Controls.Add(this.errorLabel);
            this.Controls.Add(this.cmd_EnablePhone);
            this.Controls.Add(this.btn_cmdOnline);
            this.Controls.Add(this.cmdExit);
            this.Controls.Add(this.cmdContinue);
            this.Controls.Add(this.cmdUnlock);
            this.Controls.Add(this.lblDays);
            this.Controls.Add(this.lblText);
            this.Controls.Add(this.btn_Exit);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "QBLicense";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "QuickBuilder Licensing...";
            this.Load += new System.EventHandler(this.CDemo_Load);
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Chooses the dialog's layout from the last validation result and the legacy file. An
		/// expired file with no valid license leaves only cmdExit; any other state shows Continue,
		/// the extra Exit button and an expiry line.
		/// </summary>
		private void CDemo_Load(object sender, System.EventArgs e)
		{
           		// A valid m_License overrides an expired licfile, so the user can still continue.
           		if(licfile.IsExpired == true && !m_LastLicenseValidationResult)
                {
                    cmdContinue.Visible = false;
                    cmdExit.Visible = true;

                    lblText.Text = "Your license or demo of QuickBuilder has expired!\n" +
                        "You must purchase QuickBuilder to continue using it." ;
                    return;
                }

                cmdContinue.Visible = true;
                cmdExit.Visible = false;

                btn_Exit.Visible = true; 
                btn_Exit.Enabled = true; 

                if (m_LastLicenseValidationResult)
                {
                    DateTime expireDate = DateTime.MinValue;
                    // checkExpiration fills expireDate only for time-limited licenses. For any
                    // other type it returns false, and the label keeps whatever text it had.
                    if (checkExpiration(ref expireDate))
                    {
                        // The end date is taken as UTC and shown in local time. For example, 12:00
                        // UTC shows as 14:00 on a machine two hours ahead.
                        DateTime utcTime =
                                     DateTime.SpecifyKind(
                                     expireDate, DateTimeKind.Utc);
                        lblDays.Text = "License expires: " +
                                      utcTime.ToLocalTime();
                    }
                    lblDays.Visible = true;
                }
                else
                {
                    // Without a valid license, the legacy file's soft expiry date and remaining
                    // day count are shown instead.
                    lblDays.Text = "License expires: " +
                                  licfile.ExpireDateSoft + ".\nYou have " +
                                  licfile.DaysLeft + " day(s) left after today.";
                    lblDays.Visible = true;
                }
        }

		/// <summary>
		/// Initialize the license objects.
		/// </summary>
		private void InitializeLicensingObjects()
		{
			// Create the license and GUI objects
            m_License = QuickBuilderLicense.CreateNewLicense(QB_licensingGui);
            // Later replacements of m_License must repeat this assignment, as the volume-license
            // reload does.
            QB_licensingGui.ApplicationLicense = m_License;

			// Set the seeds to the configured values
            QB_licensingGui.TriggerCodeSeed = QuickBuilder_LicenseConfiguration.TriggerCodeSeed;
            QB_licensingGui.RegKey2Seed = QuickBuilder_LicenseConfiguration.RegKey2Seed;

			// Bind to the events that we need to perform processing
            QB_licensingGui.LicenseManagementActionComplete += new EventHandler<LicenseManagementActionCompleteEventArgs>(PostProcessingUpdates);
            QB_licensingGui.ManualActionLoadRequested += new EventHandler<ManualActionLoadRequestedEventArgs>(ManualActionLoadRequested);
            QB_licensingGui.ManualActionSaveRequested += new EventHandler<ManualActionSaveRequestedEventArgs>(ManualActionSaveRequested);
            QB_licensingGui.SplashDoWork += new EventHandler<EventArgs>(InitializeApplicationSettings);
		}

		/// <summary>
		/// Check the license validation result
		/// </summary>
		/// <returns>Returns the result reported by the license validation result.</returns>
        public bool validateLicense(DateTime date)
		{
			// checkBackDating may reset the field to false after a successful validation, which is
			// why the field is returned rather than the first result. An exception from
			// InitializeLicense returns false and leaves the field unchanged.
			try
			{
				m_LastLicenseValidationResult = m_License.InitializeLicense();

				if (m_LastLicenseValidationResult == true)  
					checkBackDating(date);			
			}
            catch (Exception)
			{
				return false;
			}

			return m_LastLicenseValidationResult;
		}

        /// <summary>
        /// Same validation without the backdating check. Exceptions from InitializeLicense reach
        /// the caller here.
        /// </summary>
        public bool validateLicense()
        {           
            m_LastLicenseValidationResult = m_License.InitializeLicense();
            return m_LastLicenseValidationResult;
        }

        /// <summary>
        /// Runs on the GUI's SplashDoWork event. It validates, clears error 9200 after a success,
        /// and retries a failing, non-writable volume license once from a fresh file.
        /// </summary>
        private void InitializeApplicationSettings(object sender, EventArgs e)
        {
            m_LastLicenseValidationResult = m_License.InitializeLicense();

            // Replacing 9200 with error 0 matters because ManageLicense skips Validate while 9200
            // is set. With it cleared, the next ManageLicense validates again.
            if (m_LastLicenseValidationResult == true && m_License.LastError.ErrorNumber == 9200)
            {
                m_License.LastError = new LicenseError (0);
            }

            // A volume license that failed validation and cannot be written is deleted and loaded again.
            if (! m_LastLicenseValidationResult && ! m_License.IsWritable && 
                m_License.ProductOption.OptionType == LicenseProductOption.ProductOptionType.VolumeLicense)
            {
                // The volume license file is deleted when it exists; otherwise the main license
                // file is deleted.
                String path = (File.Exists(QuickBuilder_LicenseConfiguration.VolumeLicenseFilePath))
                                  ? QuickBuilder_LicenseConfiguration.VolumeLicenseFilePath
                                  : QuickBuilder_LicenseConfiguration.LicenseFilePath;
                // Failures are swallowed. Because the result was false to enter this branch, it
                // stays false unless the reload succeeds.
                try
                {
                    File.Delete(path);

                    // Reload the license. 
                    m_License = QuickBuilderLicense.CreateNewLicense(QB_licensingGui);
                    QB_licensingGui.ApplicationLicense = m_License;
                    
                    m_LastLicenseValidationResult = m_License.InitializeLicense();
                }
                catch(Exception) {}
            }
            
            // Stamped even when validation failed, so the runtime backdating check in
            // ManageLicense measures from this call.
            m_LastLicenseValidationTime = DateTime.UtcNow;
        }

		
		/// <summary>
		/// Occurs when the license GUI needs the contents of the manual action session state.
		/// </summary>
		private void ManualActionLoadRequested(object sender, ManualActionLoadRequestedEventArgs e)
		{
			e.Contents = QuickBuilderLicense.LoadManualActionSessionState();
		}

		/// <summary>
		/// Occurs when the license GUI needs to save the manual action session state.
		/// </summary>
		private void ManualActionSaveRequested(object sender, ManualActionSaveRequestedEventArgs e)
		{
			QuickBuilderLicense.SaveManualActionSessionState(e.Contents);
		}

		/// <summary>
		/// Runs after each activation-dialog action. The helper may replace m_License and the GUI
		/// reference and sets the validation result, so the time stamp and labels are refreshed
		/// only afterwards.
		/// </summary>
		private void PostProcessingUpdates(object sender, LicenseManagementActionCompleteEventArgs e)
		{
			QuickBuilderLicense.PostProcessingUpdates (ref m_License, ref QB_licensingGui, ref e, out m_LastLicenseValidationResult);
			m_LastLicenseValidationTime = DateTime.UtcNow;
			UpdateLicenseStatus();

		}

        private void SplashWorkCompleted(object sender, EventArgs e)
        {
        }

		/// <summary>
		/// check to see if the date is back dated prior to the last date 
		/// </summary>
		/// <param name="date">current date for the license file</param>
		/// <returns>true, if license is invalid, false if valid.</returns>
		public bool checkBackDating(DateTime date)
		{
			// Only time-limited licenses are checked. Any other type, or an exception, reports not
			// backdated. For example, with date one day after now, Compare returns a negative
			// value, so the result is cleared, error 9301 is set, the license is removed and true
			// is returned.
			try
			{
                if (m_License.TypeOfLicense == LicenseTypes.TimeLimited)
				{
					DateTime currentDate = DateTime.UtcNow;
					int compDate = DateTime.Compare (currentDate, date);
					//current date is before the last one;  invalid license
					if (compDate < 0)
					{
						m_LastLicenseValidationResult = false;
						//set the status of the license to back dated
						m_License.LastError = new LicenseError (9301);

						m_License.RemoveLicense();
						return true;
					}
					return false;
				}
			}
			catch(Exception) {}
			return false;
		}
		
		/// <summary>
		/// Runs for the online unlock button. It refreshes the validation state, shows it, opens
		/// the activation dialog modally, then picks Continue or Exit from the result, which
		/// handlers may change while the dialog is open.
		/// </summary>
		private void ManageLicense()
		{
			// An error of the encryption key is passed on to the license.
			if (((QuickBuilder_LicenseConfiguration.EncryptionKey.LastError.ErrorNumber != 0) && (QuickBuilder_LicenseConfiguration.EncryptionKey.LastError.ErrorNumber != 9019)))
			{
				// Validation is skipped in this branch, so m_LastLicenseValidationResult and its
				// time keep their earlier values.
				m_License.LastError = QuickBuilder_LicenseConfiguration.EncryptionKey.LastError;
			}
			else
			{
				// The clock has been backdated since the last validation.
				if (QuickBuilderLicense.IsClockBackdatedAtRuntime (m_LastLicenseValidationTime))
				{
					m_LastLicenseValidationResult = false;
					m_License.LastError = new LicenseError(9301);
				}
				else if (m_License.LastError.ErrorNumber != 9200)
				{
					// Reached only when the clock check passes and error 9200 is not set. With
					// 9200 set, the previous result and time stay.
					m_LastLicenseValidationResult = m_License.Validate();
					m_LastLicenseValidationTime = DateTime.UtcNow;
				}
			}
			UpdateLicenseStatus();
            updateLastError();
            // Modal call: the button choice below runs only after the dialog closes, using any
            // result PostProcessingUpdates stored meanwhile.
            QB_licensingGui.ShowDialog(LicensingGuiDialog.ActivationDialog, this, FormStartPosition.CenterParent);

            if (m_LastLicenseValidationResult == true)
            {
                cmdContinue.Visible = true;
                cmdExit.Visible = false;                
            }
            else
            {
                cmdContinue.Visible = false;
                cmdExit.Visible =  true;                
            }
        }

        /// <summary>
        /// Shows the last error number in the small label and returns it. 0 is used when the error
        /// cannot be read.
        /// </summary>
        public int updateLastError()
        {
            int err = 0;
            try
            {
                err = m_License.LastError.ErrorNumber;                
            }
            catch(Exception){}
            errorLabel.Text = "" + err;

            return err;
        }

        /// <summary>
        /// For time-limited licenses, writes EffectiveEndDate into myDate and returns true. For any
        /// other type, or on an exception, myDate is left as passed and false is returned.
        /// </summary>
        public bool checkExpiration(ref DateTime myDate)
        {
            try
            {
                if (m_License.TypeOfLicense == LicenseTypes.TimeLimited)
                {
                   myDate = m_License.EffectiveEndDate;         
                    return true;
                }                
            }
            catch(Exception){}
            return false;
        }

        /// <summary>
        /// Returns the license's error text, or "No License" when generating it throws.
        /// </summary>
        public string getLicenseErrorString()
        {
            try
            {
                return m_License.GenerateLicenseErrorString();                                
            }
            catch (Exception) { return "No License"; }
            
        }

		/// <summary>
		/// Update the license status label
		/// </summary>
		private void UpdateLicenseStatus()
		{
            // The status text and the GUI's status entries use the same validation result. The
            // storage path line is added only for a valid license, and the expiry date only when
            // that license is time-limited.
            lblText.Text = m_License.GenerateLicenseStatusString(m_LastLicenseValidationResult);

			// Update the license location and expiration label
			lblDays.Text = "";
			if (m_LastLicenseValidationResult == true)
			{
				lblDays.Text = "License is stored at: " + QuickBuilder_LicenseConfiguration.LicenseFilePath + "\r\n";
	
				if (m_License.TypeOfLicense == LicenseTypes.TimeLimited)
					lblDays.Text += "Expires " + m_License.EffectiveEndDate.ToString();
			}
            m_License.InitializeLicenseStatusEntries(m_LastLicenseValidationResult, QB_licensingGui);
		}

		/// <summary>
		/// Opens the legacy trigger dialog owned by this window. A return of 1 closes the form;
		/// otherwise err holds the error code, and 7 is reported as needing administrator rights.
		/// </summary>
		private void cmdUnlock_Click(object sender, System.EventArgs e)
		{
            int err = 0;

            if (licfile.ShowEZTriggerDlg(this.Handle.ToInt32(), ref err) == 1)
            {
                Close();                
            }            
            else
            {
                if (err == 7)
                {
                    MessageBox.Show("Error occured, you must run as an administrator to use this feature.");                    
                }
                else
                    MessageBox.Show("License Trigger error "+err+".");                    
            }
        }

        private void cmdContinue_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// With self licensing, this always ends the process. Otherwise a valid license only closes
        /// the dialog, and an invalid one ends the process with exit code 0.
        /// </summary>
        private void cmdExit_Click(object sender, System.EventArgs e)
        {
            if(QBMain.SELF_LICENSING)
            {
                Environment.Exit(0);
                return;
            }
            if (m_LastLicenseValidationResult == true)
            {
                Close();
                return;
            }
            else
            {
                Environment.Exit(0);
            }
        }

        private void btn_cmdOnline_Click(object sender, System.EventArgs e)
        {
            // This branch repeats cmdUnlock_Click step for step, so a change to either should be
            // made to both.
            if(QBMain.SELF_LICENSING)
            {
                int err = 0;

                if (licfile.ShowEZTriggerDlg(this.Handle.ToInt32(), ref err) == 1)
                {
                    Close();                
                }            
                else
                {
                    if (err == 7)
                    {
                        MessageBox.Show("Error occured, you must run as an administrator to use this feature.");                    
                    }
                    else
                        MessageBox.Show("License Trigger error "+err+".");                    
                }
                return;
            }

            ManageLicense();
        }

        /// <summary>
        /// Turns on phone/email unlocking. Refresh repaints the button at once so it shows as
        /// enabled.
        /// </summary>
        private void cmd_EnablePhone_Click(object sender, System.EventArgs e)
        {
            hiddenLegacyLicensingEnabled = true;
            cmdUnlock.Enabled = true;
            cmdUnlock.Refresh();
        }

        /// <summary>
        /// Load makes this button visible in every non-expired state. Unlike cmdExit, it ends the
        /// process even when the license is valid.
        /// </summary>
        private void btn_Exit_Click(object sender, System.EventArgs e)
        {
            Environment.Exit(0);            
        }        

		/// <summary>
		/// Opens a registry hive in a chosen 32- or 64-bit view by calling RegOpenKeyEx directly,
		/// then wrapping the raw handle in a RegistryKey through reflection.
		/// </summary>
		public static class RegistryExtensions
		{
			/// <summary>
			/// Access rights to a registry key.
			/// </summary>
			[Flags]
			public enum RegistryAccessMask : int
			{
				QueryValue = 1,
				SetValue = 2,
				CreateSubKey = 4,
				EnumerateSubKeys = 8,
				Notify = 16,
				CreateLink = 32,
				/// <summary>
				/// These two flags select the registry view. _accessMasks adds one of them to the
				/// requested rights.
				/// </summary>
				WoW6432 = 512,
				Wow6464 = 256,
				Write = 131078,
				Read = 131097,
				Execute = 131097,
				AllAccess = 983103,
			}

			/// <summary>
			/// Desired registry hive type.
			/// </summary>
			public enum RegistryHiveType
			{
				/// <summary>
				/// X86 selects the 32-bit view and X64 the 64-bit view, through _accessMasks on
				/// Windows and through RegistryView on Unix.
				/// </summary>
				X86 = 0,
				X64 = 1,
			}

			/// <summary>
			/// Opens the specified registry key.
			/// </summary>
			/// <param name="hKey">Handle to an open reg key.</param>
			/// <param name="subKey">Name or path of subkey to open.</param>
			/// <param name="ulOptions">0 (zero).</param>
			/// <param name="samDesired">Security access mask. See Registry Key Security and Access Rights.</param>
			/// <param name="hkResult">Address of handle to open key.</param>
			/// <returns>If the function succeeds, the return value is ERROR_SUCCESS.</returns>
			[DllImport("advapi32.dll", EntryPoint = "RegOpenKeyEx", CharSet = CharSet.Auto)]
			public static extern int RegOpenKeyEx(UIntPtr hKey, string subKey, uint ulOptions, uint samDesired, out IntPtr hkResult);

			/// <summary>
			/// Opens a new <see cref="Microsoft.Win32.RegistryKey"/> that represents the requested key for reading.
			/// </summary>
			/// <param name="registryHive">The requested <see cref="Microsoft.Win32.RegistryHive"/>.</param>
			/// <param name="registryType">The desired <see cref="RegistryHiveType"/>.</param>
			/// <returns>Returns the requested key or null if the key was not found.</returns>
			public static RegistryKey OpenBaseKey(RegistryHive registryHive, RegistryHiveType registryType)
			{
				// A hive missing from _hiveKeys throws KeyNotFoundException here, before any
				// platform check.
				var hiveKey = _hiveKeys[registryHive];

				// Windows NT 5.0 or later
				if (Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 5)
				{
                    try
                    {
                        // Rights are query and enumerate plus the view flag. For X64 that is 1 | 8
                        // | 256 = 265.
                        var rights = RegistryAccessMask.QueryValue | RegistryAccessMask.EnumerateSubKeys | _accessMasks[registryType];
                        var key = IntPtr.Zero;
                        // An empty subkey name opens the hive root itself, giving a new handle
                        // that the wrapper built below takes over.
                        int state = RegOpenKeyEx(hiveKey, string.Empty, 0, (uint)rights, out key);

                        if (state == 0) // Success
                        {
                            // SafeRegistryHandle privates
                            Type safeHandlesType = typeof(Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid).Assembly.GetType("Microsoft.Win32.SafeHandles.SafeRegistryHandle");
                            // The constructor is looked up as non-public first, then public. The
                            // true argument makes the safe handle own, and so close, the key.
                            ConstructorInfo handleConstructor = safeHandlesType.GetConstructor(
                              BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { typeof(IntPtr), typeof(Boolean) }, null);
                            if (handleConstructor == null) { handleConstructor = safeHandlesType.GetConstructor(
                              BindingFlags.Public | BindingFlags.Instance, null, new Type[] { typeof(IntPtr), typeof(Boolean) }, null); }
                            object safeRegHandle = handleConstructor.Invoke(new object[] { key, true });

                            //  RegistryKey privates
                            ConstructorInfo registryKeyConstructor = typeof(RegistryKey).GetConstructor(
                              BindingFlags.NonPublic | BindingFlags.Instance, null,
                              new Type[] { safeHandlesType, typeof(bool) }, null);

                            ConstructorInfo registryKeyConstructorO = typeof(RegistryKey).GetConstructor(
                              BindingFlags.NonPublic | BindingFlags.Instance, null,
                              new Type[] { typeof(IntPtr), typeof(bool), typeof(bool), typeof(bool), typeof(bool) }, null);

                            object result;
                            // Three ways of building the RegistryKey are tried in order. First is
                            // a five-argument constructor on the raw handle, whose last flag is
                            // true only for PerformanceData. Next is one taking the safe handle,
                            // and last the public static FromHandle.
                            if (registryKeyConstructorO != null) { result = registryKeyConstructorO.Invoke(new object[] { key, true, false, false, hiveKey == _hiveKeys[RegistryHive.PerformanceData] }); }
                            else if (registryKeyConstructor != null) { result = registryKeyConstructor.Invoke(new object[] { safeRegHandle, true }); }
                            else
                            {
                                MethodInfo regKeyOpen = typeof(RegistryKey).GetMethod("FromHandle",
                                                                    BindingFlags.Static | BindingFlags.Public,
                                                                    null, new Type[] { safeHandlesType }, null);
                                result = regKeyOpen.Invoke(null, new object[] { safeRegHandle });
                            }
                            // Clear the key name of the opened key
                            FieldInfo keyName = typeof(RegistryKey).GetField("keyName", BindingFlags.NonPublic | BindingFlags.Instance);
                            // The private keyName field is set to empty only when it exists, so
                            // the returned key carries no name.
                            if (keyName != null)
                            {
                                keyName.SetValue(result, string.Empty);
                            }
                            return (RegistryKey)result;
                        }
                        else if (state == 2)
                        {
                            // Key not found
                            return null;
                        }
                        else
                        {
                            // Unexpected state
                            throw new System.ComponentModel.Win32Exception(state);
                        }
                    }
                    catch (Exception x)
                    {
                        // Any failure, including the Win32Exception thrown above, is shown in a
                        // message box. Execution then falls through to the platform checks below.
                        System.Windows.Forms.MessageBox.Show("OpenBaseKey Exception Error:  "+x.ToString());
                    }
				}

				// Off Windows (Mono) the framework's own registry views serve.
				if (Environment.OSVersion.Platform == PlatformID.Unix)
					return RegistryKey.OpenBaseKey(registryHive, registryType == RegistryHiveType.X64 ? RegistryView.Registry64 : RegistryView.Registry32);
				// Reached on Windows after any exception above, and on Windows versions below
				// major version 5.
				throw new PlatformNotSupportedException("The platform or operating system must be Windows XP or later.");
			}

			/// <summary>
			/// Predefined root handles passed to RegOpenKeyEx, one per listed hive.
			/// </summary>
			private static Dictionary<RegistryHive, UIntPtr> _hiveKeys
				= new Dictionary<RegistryHive, UIntPtr>
				{
                    { RegistryHive.ClassesRoot, new UIntPtr(0x80000000u)  },
                    { RegistryHive.CurrentConfig, new UIntPtr(0x80000005u)  },
                    { RegistryHive.CurrentUser, new UIntPtr(0x80000001u)  },
                    { RegistryHive.DynData, new UIntPtr(0x80000006u)  },
                    { RegistryHive.LocalMachine, new UIntPtr(0x80000002u)  },
                    { RegistryHive.PerformanceData, new UIntPtr(0x80000004u)  },
                    { RegistryHive.Users, new UIntPtr(0x80000003u)  }
				};

			/// <summary>
			/// Maps the requested view to the flag OR-ed into the access rights for RegOpenKeyEx.
			/// </summary>
			private static Dictionary<RegistryHiveType, RegistryAccessMask> _accessMasks
				= new Dictionary<RegistryHiveType, RegistryAccessMask>
				{
					{ RegistryHiveType.X64, RegistryAccessMask.Wow6464 },
					{ RegistryHiveType.X86 , RegistryAccessMask.WoW6432 },
				};
		}
	}
}
