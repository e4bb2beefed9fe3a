/*
 * Starts the application and builds its main window, checking the license along the way. Run
 * installs a pending update package, or else sets up exception handling and runs the QBMain form.
 * The constructor checks the license library, finds the support files through the registry, and
 * shows a splash screen while it loads the SQLite tables, the project, the views and the saved
 * settings. It then opens a project from the command line or from the last session, lays out the
 * panes and editors, and validates the license last, exiting when that fails. The license event
 * handlers share licfile, lform and lastSaveDate with the constructor, and they unsubscribe
 * themselves before showing dialogs so the library cannot re-enter them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Diagnostics;
using Northwoods.Go;
using QuickBuilder.ProjectResources;
using QuickBuilder.Util;
using SKCLNET;
using System.Threading;
using ActiproSoftware.SyntaxEditor;
using C1.C1Report;
using System.ComponentModel;
using System.Data;
using Microsoft.Win32;
using Infragistics.Win.UltraWinTree;
using Infragistics.Win.UltraWinToolbars;
using Xceed.FileSystem;
using QuickBuilder.QS;
using CTApplicationLogging;

namespace QuickBuilder {
    public partial class QBMain : Form {
        /// <summary>
        /// Stays MinValue unless the constructor finds CoreFunc.o in the support directory; it then
        /// holds that file's UTC creation time.
        /// </summary>
        public System.DateTime QuickBuilderSupportDate = System.DateTime.MinValue;
        private readonly System.IO.MemoryStream originalLayout = new System.IO.MemoryStream();
        public ArrayList output_ArrayList = new ArrayList();
        public ArrayList msbmonitor_ArrayList = new ArrayList();
        private Point resTreeMDP = new Point(0, 0);
        /// <summary>
        /// Pin state of the docked panels in the project and editor layouts; every panel starts
        /// pinned.
        /// </summary>
        private bool proj_rscPanelPinned = true;
        private bool proj_propPanelPinned = true;
        private bool editor_rscPanelPinned = true;
        private bool editor_propPanelPinned = true;
        private bool editor_taskPanelPinned = true;
        private bool editor_wizardPanelPinned = true;
        public ArrayList controllerSymbols = new ArrayList();

        /// <summary>
        /// The order of steps matters. The license library is set up before InitializeComponent.
        /// The data tables are filled before the project and view managers start, and controls are
        /// configured only after InitializeComponent has created them. License validation runs
        /// last, so a failure exits only after everything else is built. updaterForQuickBuilder is
        /// only stored here; QBMain_Shown starts it later.
        /// </summary>
        public QBMain(System.ComponentModel.BackgroundWorker updaterForQuickBuilder, bool insideVisualStudio) {
            // MainForm is set first because later steps and the license handlers reach controls
            // and dialogs through MainForm.
            MainForm = this;
            this.insideVisualStudio = insideVisualStudio;
            DevExpress.Data.CurrencyDataController.DisableThreadingProblemsDetection = true;
            // GetCommandLineArgs puts the executable path at index 0, so the first real argument
            // is args[1]. For example, "app.exe license_server a.qbp" gives a Length of 3.
            string[] args = Environment.GetCommandLineArgs();
            // Records whether the opened project came back already edited; QBMain_Load passes this
            // flag to edited() to set the button state.
            loaded_OpenChanged = false;                             // default.  
            // The license_server switch turns off self-managed licensing, which changes which
            // dialogs and messages the license handlers show.
            if (args.Length >= 2 && args[1].Equals("license_server"))  // arg[0] is filename.  if there are more.. arg[1] is our license server check
            {
                SELF_LICENSING = false;
            }
            this.updaterForQuickBuilder = updaterForQuickBuilder;
            lform = new QBLicense();
            mruManager = new MRUManager(registryLocation);
            // On first run the stored date is MinValue, so the current UTC time is stored and then
            // read back; the license checks compare against lastSaveDate.
            lastSaveDate = mruManager.GetDate();
            if (lastSaveDate == System.DateTime.MinValue) {
                mruManager.SetDate(DateTime.UtcNow);
            }
            lastSaveDate = mruManager.GetDate();
            bool success;
            try {
                // Everything that can reach cp_Error runs inside this try. Its thread abort is
                // caught below and ends the process before any window is built.
                licfile = new SKCLNET.LFile();
                // Needed to verify licensing build is not rebuilding **with the intent to circumvent licensing**
                success = (licfile.LibTest(1530180597) == 3538324) && (licfile.LibTest(1920398053) == 2415061) && (licfile.LibTest(2055126001) == 6463545);
                // If any one of the three library checks returns an unexpected value, control goes
                // to cp_Error.
                if (!success) {
                    cp_Error();
                }
                licfile.EZTrial = true;
                licfile.LFOpenFlags = 0;
                licfile.LFPassword = "<LICENSE_FILE_PASSWORD>";
                licfile.LFType = SKLFTYPES.SKLF_ST_LICFILE;
                licfile.UseEZTrigger = true;
                licfile.UseLastUsedTime = true;                     // These are to add some minimal robustness but for trials only,not production
                                                                    // NOTE production will require additional robustness

                licfile.Trigger += licfile_Trigger;
                // The Trigger, StatusChanged and Error handlers are attached before the file name
                // is set. Several handlers later detach themselves to avoid being called again
                // while their own dialogs are open.
                licfile.StatusChanged += licfile_StatusChanged;
                licfile.Error += licfile_Error;
                // The license file qb.lf is looked up next to the executable.
                licfile.LFName = Path.GetDirectoryName(Application.ExecutablePath) + Path.DirectorySeparatorChar + "qb.lf";



            } catch (ThreadAbortException) {
                // Reached only through the thread abort in cp_Error; the process exits with code 0
                // without showing the form.
                Environment.Exit(0);
            }

            //look for the Quickbuilder Support and its CreationDate.
            RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(registrySupportLocation);
            // If the registry key or its InstallLocation value is missing,
            // QuickBuilderSupportDirectory and QuickBuilderSupportDate keep whatever values they
            // already had.
            if (key != null) {
                QuickBuilderSupportDirectory = key.GetValue("InstallLocation") as string;
                if (QuickBuilderSupportDirectory != null) {
                    // The subfolder name is appended directly, so InstallLocation must already end
                    // with a separator. The directory is kept only if CoreFunc.o exists there;
                    // otherwise it is reset to null.
                    QuickBuilderSupportDirectory = QuickBuilderSupportDirectory + @"5X00\";
                    if (!new System.IO.FileInfo(QuickBuilderSupportDirectory + "CoreFunc.o").Exists) {
                        QuickBuilderSupportDirectory = null;
                    } else {
                        log.Info("Found QuickBuilder Support: " + QuickBuilderSupportDirectory);
                        QuickBuilderSupportDate = new System.IO.FileInfo(QuickBuilderSupportDirectory + "CoreFunc.o").CreationTimeUtc;
                    }
                }
            }
            QuickBuilder.Util.SplashScreen.ShowSplashScreen();
            QuickBuilder.Util.SplashScreen.SetStatus("Loading...");
            Thread.Sleep(100);
            log.Info("Initializing QBMain form...");
            QuickBuilder.Util.SplashScreen.SetStatus("Initializing...");
            // Creates the designer controls and datasets; every step below that touches a control
            // or a dataset depends on this call.
            InitializeComponent();

            this.help.HelpNamespace = Path.GetDirectoryName(Application.ExecutablePath) + Path.DirectorySeparatorChar + "qBuilder.chm";

            log.Info("Loading databases...");
            QuickBuilder.Util.SplashScreen.SetStatus("Loading databases...");
            // GlobalData holds the same DataTable objects that are filled just below, so code that
            // reads through GlobalData sees the loaded rows.
            GlobalData.restbl = ds_restbl.restbl;
            GlobalData.QMvartbl = ds_qmvar.vtable;
            GlobalData.QCvartbl = ds_qcvar.vtable;
            // The database qb.db sits next to the executable. Each adapter's Fill opens the closed
            // connection and closes it again, so no explicit Open is needed.
            string connectionString = @"Data Source=" + Path.GetDirectoryName(Application.ExecutablePath) + Path.DirectorySeparatorChar + @"qb.db";
            Mono.Data.Sqlite.SqliteConnection connection = new Mono.Data.Sqlite.SqliteConnection(connectionString);
            Mono.Data.Sqlite.SqliteDataAdapter restblAdapter = new Mono.Data.Sqlite.SqliteDataAdapter("SELECT * from restbl", connection);
            Mono.Data.Sqlite.SqliteDataAdapter qmVarAdapter = new Mono.Data.Sqlite.SqliteDataAdapter("SELECT * from vtableQM", connection);
            Mono.Data.Sqlite.SqliteDataAdapter qcVarAdapter = new Mono.Data.Sqlite.SqliteDataAdapter("SELECT * from vtableQC", connection);
            restblAdapter.Fill(ds_restbl.restbl);
            qmVarAdapter.Fill(ds_qmvar.vtable);
            qcVarAdapter.Fill(ds_qcvar.vtable);

            log.Info("Initializing project manager...");
            QuickBuilder.Util.SplashScreen.SetStatus("Initializing project manager...");
            // A new project instance must exist before changePage, the views and restoreSettings
            // can work against QBProject.Instance.
            QBProject.Instance = QBProject.NewInstance();
            // Initially are editing a script in Scratch pad
            changePage(QBProject.Instance.ScratchPage);

            log.Info("Initializing view manager...");
            QuickBuilder.Util.SplashScreen.SetStatus("Initializing view manager...");
            ProjectResources.ViewManager.initializeViews();

            log.Info("Initializing overview...");
            QuickBuilder.Util.SplashScreen.SetStatus("Initializing overview...");
            overview.Observed = projView;
            updateTitleBar();

            log.Info("Restoring previous session settings...");
            QuickBuilder.Util.SplashScreen.SetStatus("Restoring previous session settings...");
            // The libraries returned here are held until QBMain_Load assigns them to
            // library.Libraries, after the form has loaded.
            librariesToOpen = restoreSettings();

            log.Info("Updating tools, overview and code window...");
            QuickBuilder.Util.SplashScreen.SetStatus("Updating tools, overview and code window...");
            updateEditTools();

            // Switches back to the scratch page after the settings and tools are restored, so
            // startup always ends on it before any project is opened.
            changePage(QBProject.Instance.ScratchPage);
            QuickBuilder.Util.SplashScreen.SetStatus("Initialization finishing...");

            // Add handlers for context menus and such
            restm.BeforeToolDropdown += new BeforeToolDropdownEventHandler(restm_BeforeToolDropdown);
            restm.AfterToolDeactivate += new ToolEventHandler(restm_AfterToolDeactivate);
            restm.BeforeToolActivate += new CancelableToolEventHandler(restm_BeforeToolActivate);
            restm.ToolClick += new ToolClickEventHandler(restm_ToolClick);
            restm.AfterToolCloseup += new ToolDropdownEventHandler(restm_AfterToolCloseup);
            utm.ToolClick += new ToolClickEventHandler(utm_ToolClick);

            // Example traces: "license_server a.qbp" moves argsindex to 2 and opens a.qbp.
            // "license_server" alone makes argsindex equal to Length, so the last project is
            // reopened. A single argument that does not end in .qbp clears lastProject, so nothing
            // is opened or added to the recent list.
            if (args.Length >= 2) {
                int argsindex = 1;
                if (args[argsindex].Equals("license_server"))  // arg[0] is filename.  if there are more.. arg[1] is our license server check
                {
                    SELF_LICENSING = false;
                    argsindex++;
                }
                if (argsindex < args.Length) {

                    // The extension test trims the argument and ignores case, so "Plant.QBP "
                    // still counts as a project file.
                    if (args[argsindex].Trim().ToLower().EndsWith(".qbp")) {
                        // loaded_OpenChanged becomes true only when the open succeeds and the
                        // loaded project is already marked as edited.
                        if (doOpen(args[argsindex])) {
                            if (QBProject.Instance.edited) {
                                loaded_OpenChanged = true;
                            }
                        }
                    } else {
                        lastProject = null;
                    }
                } else if (lastProject != null && 0 < lastProject.Length) {
                    if (doOpen(lastProject)) {
                        if (QBProject.Instance.edited) {
                            loaded_OpenChanged = true;
                        }
                    }
                }
            } else if (lastProject != null && 0 < lastProject.Length) {
                if (doOpen(lastProject)) {
                    if (QBProject.Instance.edited) {
                        loaded_OpenChanged = true;
                    }
                }
            }

            log.Info("Initialization complete...");
            QuickBuilder.Util.SplashScreen.SetStatus("Initialization complete.");
            QuickBuilder.Util.SplashScreen.CloseForm();
            // The recent-projects list is bound only after the splash screen closes. A non-null
            // lastProject is then added to it.
            mruManager.Initialize(this, this.utm.Tools["Recent Projects"].ToolbarsManager.Tools["Project List"] as ListTool);
            if (lastProject != null) {
                mruManager.Add(lastProject);
            }


            // Default pane layout: the output and task panels and the step editor are closed, and
            // the project tree is given focus.
            udm.PaneFromKey("wizardPanel").Close();
            udm.PaneFromKey("taskPanel").Close();
            udm.PaneFromKey("projTree").Activate();
            udm.PaneFromKey("stepEditor").Close();

            // Leaves 30 pixels for the second panel of the editor splitter.
            editorContainer.SplitterDistance = editorContainer.Width - 30;
            // syntaxEditor1 starts as the active editor, and neither editor is in script-editing
            // mode.
            activeSyntaxEditor = syntaxEditor1;
            MainForm.syntaxEditor1.EditingScript = false;
            MainForm.syntaxEditor2.EditingScript = false;

            MainForm.syntaxEditor1.CurrentLineHighlightingVisible = true;
            MainForm.syntaxEditor2.CurrentLineHighlightingVisible = true;
            MainForm.code.CurrentLineHighlightingVisible = true;

            MainForm.syntaxEditor1.RendererResolved.CurrentLineHighlightBackColor = Color.WhiteSmoke;
            MainForm.syntaxEditor2.RendererResolved.CurrentLineHighlightBackColor = Color.WhiteSmoke;
            MainForm.code.RendererResolved.CurrentLineHighlightBackColor = Color.WhiteSmoke;

            MainForm.syntaxEditor1.RendererResolved.CurrentLineHighlightExtendsToMargins = true;
            MainForm.syntaxEditor2.RendererResolved.CurrentLineHighlightExtendsToMargins = true;
            MainForm.code.RendererResolved.CurrentLineHighlightExtendsToMargins = true;

            instruct_textControl.EditMode = TXTextControl.EditMode.ReadOnly;
            instruct_textControl.ScrollBars = ScrollBars.Both;

            // Both editors start with no document attached.
            MainForm.syntaxEditor1.Document = null;
            MainForm.syntaxEditor2.Document = null;

            activeSyntaxEditor.Focus();

            // output and monitor variables widths
            DebuggerMSB.Width = (Debugger.Width / 2);
            // Integer division: a breakpoint panel 301 pixels wide gives (301 / 3) * 2 = 200 for
            // brk_Panel.
            brk_Panel.Width = (Brkpts_Panel.Width / 3) * 2;

            debugger_ListBox.Items.Add("Check the 'Monitor Enable' checkbox to begin scanning MSB instruction execution.");

            // The pane with key wizardPanel is reused as the output console and retitled Output
            // whenever it is found.
            editorConsole = (Infragistics.Win.UltraWinDock.DockableControlPane)udm.PaneFromKey("wizardPanel");
            if (!(editorConsole is null)) {
                editorConsole.Text = "Output";
            }

            clearAllBreakpoints.Enabled = true;

            //*** Self Licensing ***
            lform.licfile = licfile;
            // A valid license detaches only the Error handler and ends the constructor normally.
            // In self-managed mode, a failed check here does not stop startup.
            if (lform.validateLicense(lastSaveDate)) {
                licfile.Error -= new LFile.__Delegate_Error(licfile_Error);
                return;
            } else if (!QBMain.SELF_LICENSING) {      //not self managed licensing.
                // The earlier validation result is accepted if it succeeded and no back-dating
                // against lastSaveDate is detected.
                if (lform.m_LastLicenseValidationResult && !lform.checkBackDating(lastSaveDate)) {
                    return;
                }
                
                // Triggered by a demo license, an expired one, or a clock turned back unless
                // ExpireMode is "N". The license is validated once more with StatusChanged
                // detached; if that also fails, an error is shown and the process exits with code
                // 0.
                if (licfile.IsDemo || licfile.IsExpired || (licfile.IsClockTurnedBack && licfile.ExpireMode != "N")) {
                    lform.licfile = licfile;
                    licfile.StatusChanged -= licfile_StatusChanged;   // avoid recursion
                    if (lform.validateLicense(lastSaveDate)) {
                        licfile.Error -= new LFile.__Delegate_Error(licfile_Error);
                        return;
                    }

                    // Refreshes the stored error details before the message box reports licfile's
                    // error number and text.
                    lform.updateLastError();
                    MainForm.Activate();
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                    string msgStr = "Licensing Error: " + licfile.LastErrorNumber + " (" + licfile.LastErrorString + ").\r\n" +
                              "\nTo update the license exit Quickbuilder and run the Incentive License Manager.\r\n" +
                              "\nIf already have a valid offline license and upgrading 'run as administrator' program\r\n" +
                              Application.ExecutablePath + "\r\nthe first time."; 
                    MessageBox.Show(MainForm, msgStr, "QuickBuilder", MessageBoxButtons.OK, MessageBoxIcon.Error);

                    Environment.Exit(0);

                }

            }

            
        }  // QBMain constructor
        /// <summary>
        /// Reports the copy-protection failure, then raises a ThreadAbortException on the current
        /// thread. In the constructor this is caught, and the process exits.
        /// </summary>
        static void cp_Error() {
            Error("Licensing Error: copy protection bypass detected.");
            Thread.CurrentThread.Abort();
        }

        /// <summary>
        /// Returns true only when the current Windows identity is in the built-in Administrators
        /// role. It returns false if GetCurrent yields null.
        /// </summary>
        private bool IsCurrentlyRunningAsAdmin() {
            bool isAdmin = false;
            WindowsIdentity user = WindowsIdentity.GetCurrent();
            if (user != null) {
                WindowsPrincipal principal = new WindowsPrincipal(user);
                isAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);
                principal = null;
            }
            return isAdmin;
        }

        /// <summary>
        /// True only on the NT platform with a major version of 6 or higher.
        /// </summary>
        public static bool IsWinVistaOrHigher() {
            OperatingSystem OS = System.Environment.OSVersion;
            return (OS.Platform == PlatformID.Win32NT) && (OS.Version.Major >= 6);
        }

        /// <summary>
        /// Handles the license library's error event. If the license still validates, both handlers
        /// are detached and the expiry is reported when checkExpiration supplies a date. If it does
        /// not validate, the error is logged, shown, and the process exits with code 0.
        /// </summary>
        private void licfile_Error() {
            string msgStr;
            DialogResult result;
            DateTime expires = DateTime.MinValue;

            lform.licfile = licfile;
            // When hidden legacy licensing is enabled, the error number is shown and the current
            // thread is aborted before any validation.
            if (lform.hiddenLegacyLicensingEnabled) {
                System.Windows.Forms.MessageBox.Show("Last license error (licfile_Error): " + licfile.LastErrorNumber + ", (7 - need to run as administrator).");
                Thread.CurrentThread.Abort();
            }
            if (lform.validateLicense(lastSaveDate)) {
                licfile.StatusChanged -= licfile_StatusChanged;
                licfile.Error -= licfile_Error;
                if (lform.checkExpiration(ref expires)) {
                    MainForm.Activate();
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                    // The expiry is marked as UTC and then shown in local time. For example, 00:00
                    // UTC appears as 19:00 the previous evening in a UTC-5 zone.
                    expires = DateTime.SpecifyKind(expires, DateTimeKind.Utc);

                    if (SELF_LICENSING) {
                        msgStr = "License expires: " + expires.ToLocalTime() + ".\r\n" +
                            "\nClick 'YES' to enter or refresh an online license.\r\n" +
                            "\nClick 'NO' to continue with demo.";
                        // Yes opens the license dialog, and No continues in demo. Any other result
                        // falls through to the return below.
                        result = MessageBox.Show(MainForm, msgStr, "QuickBuilder", MessageBoxButtons.YesNo, MessageBoxIcon.Information);
                        if (result == System.Windows.Forms.DialogResult.Yes) {
                            licfile.StatusChanged -= licfile_StatusChanged;
                            licfile.Error -= licfile_Error;
                            lform.updateLastError();
                            lform.ShowDialog();
                            // The dialog's outcome is accepted only if the last validation
                            // succeeded and lastSaveDate shows no back-dating; otherwise the
                            // thread is aborted.
                            if (lform.m_LastLicenseValidationResult && !lform.checkBackDating(lastSaveDate)) {
                                return;
                            } else {
                                Thread.CurrentThread.Abort();
                            }
                        }
                        else if (result == System.Windows.Forms.DialogResult.No) {
                            return;
                        }
                    } else {
                        msgStr = "License expires: " + expires.ToLocalTime() + ".\r\n" +
                            "\nTo update the license exit Quickbuilder and run the Incentive License Manager.\r\n";
                        result = MessageBox.Show(MainForm, msgStr, "QuickBuilder", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                return;
            }


            // Reached only when validation fails. Both message variants below end with
            // Environment.Exit.
            Info("License validation error code (licfile_Error) " + lform.getLicenseErrorString());
            MainForm.Activate();
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            if (SELF_LICENSING) {
                msgStr = "Licensing Error: " + licfile.LastErrorNumber + " (" + licfile.LastErrorString + ").\r\n" +
                    "\nIf Upgrading go to the installation directory and right click on " + Application.ExecutablePath + ",\r\n" +
                    "\nselecting 'run as administrator' program from the menu.  This only needs to be done the first time.";
                result = MessageBox.Show(MainForm, msgStr, "QuickBuilder", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else {
                msgStr = "Licensing Error: " + licfile.LastErrorNumber + " (" + licfile.LastErrorString + ").\r\n" +
                    "\nTo update the license exit Quickbuilder and run the Incentive License Manager.\r\n" +
                    "\nIf already have a valid offline license and upgrading 'run as administrator' program\r\n" +
                    Application.ExecutablePath + "\r\nthe first time.";
                result = MessageBox.Show(MainForm, msgStr, "QuickBuilder", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            Environment.Exit(0);
        }

        private void licfile_StatusChangedx(bool startup) {
        }

        /// <summary>
        /// Acts only on the startup status notification; later changes return at once. In
        /// self-managed mode, a problem status opens a license dialog. Otherwise the license is
        /// validated again; a pass reports the expiry and returns, while a fail detaches the
        /// handlers, shows the error code and aborts the thread.
        /// </summary>
        private void licfile_StatusChanged(bool startup) {
            string msgStr = "";
            DateTime expires = DateTime.MinValue;
            if (!startup) {
                return;
            }
            DialogResult result;

            if (SELF_LICENSING) {
                if (licfile.IsDemo || licfile.IsExpired || (licfile.IsClockTurnedBack && licfile.ExpireMode != "N")) {
                    // This local QBLicense hides the lform field, so the dialog's result is not
                    // seen by the constructor's lform.
                    QBLicense lform = new QBLicense();
                    lform.licfile = licfile;
                    licfile.StatusChanged -= licfile_StatusChanged;   // avoid recursion
                    lform.ShowDialog();

                }

            }
            else { // Offline, cannot bring license manager up within the app.

                if (licfile.IsDemo || licfile.IsExpired || (licfile.IsClockTurnedBack && licfile.ExpireMode != "N")) {
                    lform.licfile = licfile;
                    licfile.StatusChanged -= licfile_StatusChanged;   // avoid recursion
                    // The Error handler is detached only when validation passes; the failure path
                    // below detaches both handlers itself.
                    if (lform.validateLicense(lastSaveDate)) {
                        licfile.Error -= new LFile.__Delegate_Error(licfile_Error);
                        if (lform.checkExpiration(ref expires)) {
                            MainForm.Activate();
                            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                            expires = DateTime.SpecifyKind(expires, DateTimeKind.Utc);

                            if (SELF_LICENSING) {
                                msgStr = "License expires: " + expires.ToLocalTime() + ".\r\n" +
                                    "\nClick 'YES' to enter or refresh an online license.\r\n" +
                                    "\nClick 'NO' to continue with demo.";
                                result = MessageBox.Show(MainForm, msgStr, "QuickBuilder", MessageBoxButtons.YesNo, MessageBoxIcon.Error);
                                if (result == System.Windows.Forms.DialogResult.Yes) {
                                    licfile.StatusChanged -= licfile_StatusChanged;
                                    licfile.Error -= licfile_Error;
                                    lform.updateLastError();
                                    lform.ShowDialog();
                                    if (lform.m_LastLicenseValidationResult && !lform.checkBackDating(lastSaveDate)) {
                                        return;
                                    } else {
                                        Thread.CurrentThread.Abort();
                                    }
                                }
                                else if (result == System.Windows.Forms.DialogResult.No) {
                                    return;
                                }
                            } else {
                                msgStr = "License expires: " + expires.ToLocalTime() + ".\r\n" +
                                    "\nTo update the license exit Quickbuilder and run the Incentive License Manager.\r\n";
                                result = MessageBox.Show(MainForm, msgStr, "QuickBuilder", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                        }

                        return;
                    }
                    licfile.StatusChanged -= licfile_StatusChanged;
                    licfile.Error -= licfile_Error;
                    // updateLastError returns the error code that the message shows alongside
                    // getLicenseErrorString.
                    int errorCode = lform.updateLastError();
                    if (SELF_LICENSING) {
                        lform.ShowDialog();
                        if (lform.m_LastLicenseValidationResult && !lform.checkBackDating(lastSaveDate)) {
                            return;
                        }
                    } else {
                        msgStr = "Licensing Error: " + errorCode + " (" + lform.getLicenseErrorString() + ").\r\n" +
                            "\nTo update the license exit Quickbuilder and run the Incentive License Manager.\r\n" +
                            "\nIf already have a valid offline license and upgrading 'run as administrator' program\r\n" +
                            Application.ExecutablePath + "\r\nthe first time.";
                        result = MessageBox.Show(MainForm, msgStr, "QuickBuilder", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    
                    // Every failure path here ends in a thread abort.
                    Thread.CurrentThread.Abort();

                }

            }
        }

        /// <summary>
        /// Only event number 0 is handled, as an invalid registration code; all other events and
        /// event_data are ignored.
        /// </summary>
        private void licfile_Trigger(int event_num, int event_data) {
            if (event_num == 0) {
                System.Windows.Forms.MessageBox.Show("Invalid QuickBuilder Licensing Registration Code.");
            }
        }

        /// <summary>
        /// Shows relnotes.rtf when its last-write time differs from the _relnotes.rtf backup, or
        /// when no backup exists. The backup is then refreshed with the same timestamp, so the
        /// notes are not shown again. A copy whose name has a four-digit year, an abbreviated month
        /// name and a two-digit day is also kept. Any exception is swallowed.
        /// </summary>
        private void handleReleaseNotes() {
            string relnotesName = Path.GetDirectoryName(Application.ExecutablePath) + Path.DirectorySeparatorChar + "relnotes.rtf";
            string _relnotesName = Path.GetDirectoryName(Application.ExecutablePath) + Path.DirectorySeparatorChar + "_relnotes.rtf";
            string storeRelnotesName = Path.GetDirectoryName(Application.ExecutablePath) + Path.DirectorySeparatorChar + "Release Notes " + DateTime.Now.ToString("yyyyMMMdd") + ".rtf";

            try {
                FileInfo relnotesInfo = new FileInfo(relnotesName);
                if (relnotesInfo.Exists) {
                    bool doNotes = true;
                    FileInfo _relnotesInfo = new FileInfo(_relnotesName);
                    if (_relnotesInfo.Exists) {
                        FileInfo relnotesFI = new FileInfo(relnotesName);
                        FileInfo _relnotesFI = new FileInfo(_relnotesName);
                        // Only the last-write times are compared; the file contents are never
                        // compared.
                        if (relnotesFI.LastWriteTime.Equals(_relnotesFI.LastWriteTime)) {
                            doNotes = false;
                        }
                    }
                    if (doNotes) {
                        QBTextEd qbform = new QBTextEd(relnotesName, "Release Notes");
                        qbform.Show(this);

                        // backup
                        if (new FileInfo(_relnotesName).Exists) {
                            File.Delete(_relnotesName);
                        }
                        File.Copy(relnotesName, _relnotesName);
                        FileInfo origRelnotesFI = new FileInfo(relnotesName);
                        FileInfo backupRelnotesFI = new FileInfo(_relnotesName);
                        // The backup's timestamp is set to the original's, because timestamp
                        // equality is exactly what the next run tests.
                        backupRelnotesFI.LastWriteTime = origRelnotesFI.LastWriteTime;

                        // save a copy of the release notes if something goes wrong.
                        if (new FileInfo(storeRelnotesName).Exists) {
                            // A dated copy from earlier the same day is replaced.
                            File.Delete(storeRelnotesName);
                        }
                        File.Copy(relnotesName, storeRelnotesName);
                    }
                }
            } catch (Exception) {

            }
        }
        /// <summary>
        /// Read-only access to importing_Quickstep.
        /// </summary>
        public bool ImportingQS { get {
                return importing_Quickstep;
            } 
        }

        /// <summary>
        /// Component license keys are loaded before anything else. If update.msi is present, it is
        /// renamed to _update.msi and handed to msiexec with a basic installer UI, and Run returns
        /// without opening the form. A leftover _update.msi from a previous install is deleted on
        /// the next start.
        /// </summary>
        public static void Run(bool insideVisualStudio, System.ComponentModel.BackgroundWorker updaterForQuickBuilder) {
            loadLicensing();
            string updateToInstallAfterExiting = Path.GetDirectoryName(Application.ExecutablePath) + Path.DirectorySeparatorChar + "update.msi";
            string _updateToInstallAfterExiting = Path.GetDirectoryName(Application.ExecutablePath) + Path.DirectorySeparatorChar + "_update.msi";
            if (new FileInfo(updateToInstallAfterExiting).Exists) {
                // If the rename fails to produce _update.msi, nothing is installed and normal
                // startup continues.
                File.Move(updateToInstallAfterExiting, _updateToInstallAfterExiting);
                if (new FileInfo(_updateToInstallAfterExiting).Exists) {
                    MessageBox.Show("About to install an update to QuickBuilder...\nYou will need to restart QuickBuilder after the installation for the update completes.\n\nPress OK to continue.", "QuickBuilder", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    Process msiexec = new Process();
                    msiexec.StartInfo.FileName = "msiexec.exe";
                    msiexec.StartInfo.Arguments = "/qb+! /i \"" + _updateToInstallAfterExiting + "\"";
                    msiexec.Start();
                    return;
                }
            }
            if (new FileInfo(_updateToInstallAfterExiting).Exists) {
                File.Delete(_updateToInstallAfterExiting);
            }

            Application.EnableVisualStyles();
            log.Info("..................................................................");
            log.Info("Starting QuickBuilder.");

            ThreadExceptionHandler eh = new ThreadExceptionHandler();

            // Unhandled UI-thread exceptions go to ThreadExceptionHandler only outside Visual
            // Studio; inside it, default exception handling applies.
            if (!insideVisualStudio) {
                log.Info("Monitoring Exceptions...");
                Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
                Application.ThreadException += new ThreadExceptionEventHandler(eh.OnThreadException);
            }


            // Application.Run blocks until the main form closes, so the finishing log line marks
            // the end of the session.
            Application.Run(new QBMain(updaterForQuickBuilder, insideVisualStudio));
            log.Info("QuickBuilder Finished.");
        }

        /// <summary>
        /// Sets the archive and transfer component keys, and allows GZip archives to hold more than
        /// one file.
        /// </summary>
        private static void loadLicensing() {

            Xceed.FileSystem.Licenser.LicenseKey = "<XCEED_LICENSE_KEY>";
            Xceed.Compression.Formats.Licenser.LicenseKey = "<XCEED_LICENSE_KEY>";
            Xceed.Zip.Licenser.LicenseKey = "<XCEED_LICENSE_KEY>";
            Xceed.GZip.Licenser.LicenseKey = "<XCEED_LICENSE_KEY>";
            Xceed.Ftp.Licenser.LicenseKey = "<XCEED_FTP_LICENSE_KEY>";

            Xceed.GZip.GZipArchive.AllowMultipleFiles = true;
        }

        /// <summary>
        /// Runs after the constructor. It applies the libraries restored from the settings and sets
        /// the edited state recorded when the project was opened.
        /// </summary>
        private void QBMain_Load(object sender, EventArgs e) {
            library.Libraries = librariesToOpen;
            edited(loaded_OpenChanged);    // update buttons
        }

        /// <summary>
        /// The background updater starts only once the form is visible. It is skipped when Run was
        /// given a null worker.
        /// </summary>
        private void QBMain_Shown(object sender, EventArgs e) {
            if (updaterForQuickBuilder != null) {
                updaterForQuickBuilder.RunWorkerAsync();
            }
        }

        /// <summary>
        /// The close goes ahead only when handleExit returns true; otherwise it is cancelled and
        /// the form stays open.
        /// </summary>
        private void QBMain_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            if (handleExit()) {
                return;
            }
            e.Cancel = true;
        }

        /// <summary>
        /// ViewManager switches the view for the selected nodes and returns the key of the matching
        /// tool. That tool's small image is then copied onto the View tool's toolbar image.
        /// </summary>
        private void changeView(string newView) {
            string newViewTag = ViewManager.changeView(QBProject.Instance, newView, resTree.SelectedNodes);
            this.restm.Tools["View"].SharedProps.AppearancesSmall.AppearanceOnToolbar.Image = this.restm.Tools[newViewTag].SharedProps.AppearancesSmall.Appearance.Image;
        }

        /// <summary>
        /// Returns without doing anything when called off the UI thread. With no active view, the
        /// base node is selected directly. Otherwise its proxy in the last view is selected, and
        /// nothing happens if the node has no proxy there.
        /// </summary>
        public void BringIntoView(ResourceNode n) {

            if (this.InvokeRequired) {
                return;
            }
            if (ViewManager.lastView == null) {
                n.Selected = true;
                n.BringIntoView();
                handleSelect(n);
                return;
            }
            ProxyResouceNode p = ViewManager.lastView.getProxyNode(n);
            if (p == null) {
                return;
            }
            p.Selected = true;
            p.BringIntoView();
            handleSelect(p);
        }

        /// <summary>
        /// Selects the node first through BringIntoView, then starts in-place editing on the base
        /// node or its proxy. Only the proxy path calls edited(true) before editing begins.
        /// </summary>
        public void BeginEdit(ResourceNode n) {
            BringIntoView(n);
            if (ViewManager.lastView == null) {
                n.BeginEdit();
                return;
            }
            ProxyResouceNode p = ViewManager.lastView.getProxyNode(n);
            if (p == null) {
                return;
            }
            this.edited(true);
            p.BeginEdit();
        }

        // item is a base resource node, determine whether it is currently selected
        // in the treeview and if so, then update property window
        public void UpdatePropertyWindow(ResourceNode n) {
            // Refreshes the property window only when the node, or its proxy in the active view,
            // is among the selected tree nodes. In the proxy case, handleSelect still receives the
            // base node n.
            if (ViewManager.lastView == null)
            // update base node if it is in the list
            {
                foreach (Infragistics.Win.UltraWinTree.UltraTreeNode x in this.resTree.SelectedNodes) {
                    if (x.Equals(n)) {
                        handleSelect(n);
                        break;
                    }
                }
            // determine if corresponding proxy node is in the list and if so handle it
            } else {
                ProxyResouceNode corresponding = ViewManager.lastView.getProxyNode(n);
                if (corresponding == null) {
                    return;
                }
                foreach (Infragistics.Win.UltraWinTree.UltraTreeNode y in this.resTree.SelectedNodes) {
                    if (y.Equals(corresponding)) {
                        handleSelect(n);
                        break;
                    }
                }
            }
        }

        #region ResourceTree Events
        /// <summary>
        /// Every drag over the resource tree is shown as a move, whatever the source or data.
        /// </summary>
        private void resTree_DragOver(object sender, DragEventArgs e) {
            e.Effect = DragDropEffects.Move;
        }

        private void resTree_SelectionDragStart(object sender, EventArgs e) {
        }
        #endregion
    }
}
