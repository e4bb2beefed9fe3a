using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;
using QuickBuilder;

namespace Tests
{
	/// <summary>
	/// Builds the main window as QBMain's constructor does after its licence lines, without running
	/// that constructor (whose licence check stops every start): an uninitialised QBMain, the base
	/// form's constructor, the field initialisers, then the constructor's later steps.
	/// </summary>
	static class MainWindowHost
	{
		const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		static object Get(object o, string name)
		{
			return typeof(QBMain).GetField(name, Any).GetValue(o);
		}

		static void Set(object o, string name, object value)
		{
			typeof(QBMain).GetField(name, Any).SetValue(o, value);
		}

		static object Call(object o, string name, params object[] args)
		{
			return typeof(QBMain).GetMethod(name, Any).Invoke(o, args);
		}

		/// <summary>
		/// The texts of the message boxes the window showed; each is answered with its default button.
		/// </summary>
		public static System.Collections.Generic.List<string> Messages = new System.Collections.Generic.List<string>();

		/// <summary>
		/// Answers for the next dialogs, in order: a button's text for a message box ("Yes", "No"),
		/// a file name for an open or save dialog, a folder for a folder browser, any text for a print
		/// dialog's Print (null cancels it).
		/// </summary>
		public static System.Collections.Generic.Queue<string> Answers = new System.Collections.Generic.Queue<string>();

		/// <summary>
		/// What to do with the program's next modal windows (other than message boxes and file
		/// dialogs), in order.
		/// </summary>
		public static System.Collections.Generic.Queue<Action<Form>> Dialogs = new System.Collections.Generic.Queue<Action<Form>>();

		static Timer answer;

		static void AnswerMessageBoxes(object sender, EventArgs e)
		{
			foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible && (f.GetType() == typeof(Form) || f.GetType().Assembly != typeof(Form).Assembly)).ToList())
				if (Dialogs.Count > 0)
					Dialogs.Dequeue()(f);
			foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
			{
				Messages.Add((string)f.GetType().GetField("msgbox_text", Any).GetValue(f));
				Button b = Answers.Count == 0 ? null : f.Controls.OfType<Button>().FirstOrDefault(c => c.Text.Replace("&", "") == Answers.Peek());
				if (b == null)
					f.Close();
				else
				{
					Answers.Dequeue();
					b.PerformClick();
				}
			}
			if (Answers.Count == 0)
				return;
			foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.GetType().Name == "DialogForm").ToList())
			{
				object owner = f.GetType().GetField("owner", Any).GetValue(f);
				FileDialog d = owner as FileDialog;
				if (owner is PrintDialog)
				{
					((Button)typeof(PrintDialog).GetField(Answers.Dequeue() == null ? "cancel_button" : "accept_button", Any).GetValue(owner)).PerformClick();
					continue;
				}
				if (owner is FolderBrowserDialog)
				{
					typeof(FolderBrowserDialog).GetField("selectedPath", Any).SetValue(owner, Answers.Peek());
					f.DialogResult = Answers.Dequeue() == null ? DialogResult.Cancel : DialogResult.OK;
				}
				if (d == null)
					continue;
				string file = Answers.Dequeue();
				if (file == null)
					((Button)typeof(FileDialog).GetField("cancelButton", Any).GetValue(d)).PerformClick();
				else
				{
					((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", Any).GetValue(d)).Text = file;
					((Button)typeof(FileDialog).GetField("openSaveButton", Any).GetValue(d)).PerformClick();
				}
			}
		}

		public static QBMain Open()
		{
			if (answer == null)
			{
				answer = new Timer { Interval = 50 };
				answer.Tick += AnswerMessageBoxes;
				answer.Start();
			}
			// QBMain.Run's first step: the component libraries' keys and settings
			typeof(QBMain).GetMethod("loadLicensing", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
			QBMain m = (QBMain)FormatterServices.GetUninitializedObject(typeof(QBMain));
			typeof(Form).GetConstructor(Type.EmptyTypes).Invoke(m, null);
			Set(m, "originalLayout", new MemoryStream());
			Set(m, "output_ArrayList", new ArrayList());
			Set(m, "msbmonitor_ArrayList", new ArrayList());
			Set(m, "controllerSymbols", new ArrayList());
			Set(m, "updaterForQuickBuilder", new BackgroundWorker());
			foreach (string pane in new[] { "proj_rscPanelPinned", "proj_propPanelPinned", "editor_rscPanelPinned", "editor_propPanelPinned", "editor_taskPanelPinned", "editor_wizardPanelPinned" })
				Set(m, pane, true);
			QBMain.MainForm = m;
			Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(QBMain.registrySupportLocation);
			if (key != null) {
				m.QuickBuilderSupportDirectory = key.GetValue("InstallLocation") as string;
				if (m.QuickBuilderSupportDirectory != null) {
					m.QuickBuilderSupportDirectory = m.QuickBuilderSupportDirectory + @"5X00\";
					if (!new System.IO.FileInfo(m.QuickBuilderSupportDirectory + "CoreFunc.o").Exists) {
						m.QuickBuilderSupportDirectory = null;
					} else {
						m.QuickBuilderSupportDate = new System.IO.FileInfo(m.QuickBuilderSupportDirectory + "CoreFunc.o").CreationTimeUtc;
					}
				}
			}
			Set(m, "mruManager", new QuickBuilder.Util.MRUManager(QBMain.registryLocation));

			Call(m, "InitializeComponent");
			GlobalData.restbl = ((DS_ResTbl)Get(m, "ds_restbl")).restbl;
			GlobalData.QMvartbl = ((DS_QMVar)Get(m, "ds_qmvar")).vtable;
			GlobalData.QCvartbl = ((DS_QCVar)Get(m, "ds_qcvar")).vtable;
			using (var db = new Mono.Data.Sqlite.SqliteConnection("Data Source=" + Path.Combine(Path.GetDirectoryName(typeof(MainWindowHost).Assembly.Location), "qb.db")))
			{
				new Mono.Data.Sqlite.SqliteDataAdapter("SELECT * from restbl", db).Fill(GlobalData.restbl);
				new Mono.Data.Sqlite.SqliteDataAdapter("SELECT * from vtableQM", db).Fill(GlobalData.QMvartbl);
				new Mono.Data.Sqlite.SqliteDataAdapter("SELECT * from vtableQC", db).Fill(GlobalData.QCvartbl);
			}
			QBProject.Instance = QBProject.NewInstance();
			m.changePage(QBProject.Instance.ScratchPage);
			QuickBuilder.ProjectResources.ViewManager.initializeViews();
			m.overview.Observed = m.projView;
			Call(m, "updateTitleBar");
			Set(m, "librariesToOpen", Call(m, "restoreSettings"));
			m.updateEditTools();
			m.changePage(QBProject.Instance.ScratchPage);
			UltraToolbarsManager restm = (UltraToolbarsManager)Get(m, "restm");
			restm.BeforeToolDropdown += (BeforeToolDropdownEventHandler)Delegate.CreateDelegate(typeof(BeforeToolDropdownEventHandler), m, "restm_BeforeToolDropdown");
			restm.ToolClick += (ToolClickEventHandler)Delegate.CreateDelegate(typeof(ToolClickEventHandler), m, "restm_ToolClick");
			m.utm.ToolClick += (ToolClickEventHandler)Delegate.CreateDelegate(typeof(ToolClickEventHandler), m, "utm_ToolClick");
			((QuickBuilder.Util.MRUManager)Get(m, "mruManager")).Initialize(m, m.utm.Tools["Recent Projects"].ToolbarsManager.Tools["Project List"] as ListTool);
			m.udm.PaneFromKey("wizardPanel").Close();
			m.udm.PaneFromKey("taskPanel").Close();
			m.udm.PaneFromKey("projTree").Activate();
			m.udm.PaneFromKey("stepEditor").Close();
			SplitContainer editors = (SplitContainer)Get(m, "editorContainer");
			editors.SplitterDistance = editors.Width - 30;
			Set(m, "activeSyntaxEditor", Get(m, "syntaxEditor1"));
			foreach (string name in new[] { "syntaxEditor1", "syntaxEditor2", "code" })
			{
				QuickBuilder.QS.Editor editor = (QuickBuilder.QS.Editor)Get(m, name);
				editor.EditingScript = false;
				editor.CurrentLineHighlightingVisible = true;
				editor.RendererResolved.CurrentLineHighlightBackColor = Color.WhiteSmoke;
			}
			((TXTextControl.TextControl)Get(m, "instruct_textControl")).EditMode = TXTextControl.EditMode.ReadOnly;
			((Control)Get(m, "DebuggerMSB")).Width = ((Control)Get(m, "Debugger")).Width / 2;
			((Control)Get(m, "brk_Panel")).Width = ((Control)Get(m, "Brkpts_Panel")).Width / 3 * 2;
			((ListBox)Get(m, "debugger_ListBox")).Items.Add("Check the 'Monitor Enable' checkbox to begin scanning MSB instruction execution.");
			Set(m, "editorConsole", m.udm.PaneFromKey("wizardPanel"));
			m.udm.PaneFromKey("wizardPanel").Text = "Output";
			((Control)Get(m, "clearAllBreakpoints")).Enabled = true;
			m.Show();
			Application.DoEvents();
			return m;
		}
	}
}
