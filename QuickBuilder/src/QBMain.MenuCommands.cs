/*
 * Turns a menu or toolbar key into an action on the main form, covering project files, Quickstep
 * import, clipboard and undo, inserting SFC objects, docking panes, auto-layout, printing,
 * translation, publishing and help. Most project-level commands call offlineDebugger first, and
 * they leave the Editor tab for the Project tab before doing anything else. They share several
 * pieces of state: the QBProject.Instance singleton, the two syntax editors with their title boxes
 * and activeSyntaxEditor, the importing_Quickstep flag, and the single openDialog. The import
 * commands reconfigure openDialog and then restore it to QuickBuilder project settings, and Open
 * Project relies on that restored filter.
 */
using System.Windows.Forms;

namespace QuickBuilder {
  public partial class QBMain : System.Windows.Forms.Form {

    /// <summary>
    /// The key is a tool key of utm, as the Print Configuration case shows by looking up
    /// utm.Tools[key]. Keys with no matching case fall through the switch and do nothing.
    /// </summary>
    public void utm_process(string key) {
      switch (key) {
        case "Save Project":
          offlineDebugger();
          // If the Editor tab is selected, the Project tab is selected before saving. Any other
          // tab is left as it is.
          if (edit_tabControl.SelectedTab.Index == edit_tabControl.Tabs.IndexOf("Editor"))
            edit_tabControl.SelectedTab = edit_tabControl.Tabs[edit_tabControl.Tabs.IndexOf("Project")];
          // Plain save passes false and Save As passes true. The bool that doSave returns is
          // ignored here, but New Project and Open Project use it to abort.
          doSave(false);
          break;
        case "Save Project As...": 
          offlineDebugger();
          if (edit_tabControl.SelectedTab.Index == edit_tabControl.Tabs.IndexOf("Editor"))
            edit_tabControl.SelectedTab = edit_tabControl.Tabs[edit_tabControl.Tabs.IndexOf("Project")];
          doSave(true);
          break;
        case "New Project":
          offlineDebugger();
          if (edit_tabControl.SelectedTab.Index == edit_tabControl.Tabs.IndexOf("Editor"))
            edit_tabControl.SelectedTab = edit_tabControl.Tabs[edit_tabControl.Tabs.IndexOf("Project")];
          // An unsaved project triggers a prompt. Cancel aborts. Yes saves and aborts if that save
          // fails. No continues and drops the changes.
          if (QBProject.Instance.edited) {
            DialogResult res = getYesNoCancel("Save project before continuing?");
            if (res == DialogResult.Cancel)
              return;
            if (res == DialogResult.Yes) {
              if (!doSave(false))
                return;
            }
          }
          // New projects never start in Quickstep import mode. Only the Quickstep Project case
          // sets this flag to true.
          this.importing_Quickstep = false;
          syntaxEditor1.Document = null;
          syntaxEditor2.Document = null;
          textBox_syntaxEditor1_Title.Text = "";
          textBox_syntaxEditor2_Title.Text = "";
          // Both editors are emptied, so editing focus goes back to the first editor.
          this.activeSyntaxEditor = syntaxEditor1;
          // A fresh instance replaces the singleton, and postOpen(null) then runs the usual
          // after-open setup with no file name.
          QBProject.Instance = QBProject.NewInstance();
          this.postOpen(null);
          Info("Please add a controller.  Project pages do not exist until a controller is present.\nYou are presently in the scratch pad view.");
          break;
        case "Quickstep Project":
          offlineDebugger();
          if (edit_tabControl.SelectedTab.Index == edit_tabControl.Tabs.IndexOf("Editor"))
            edit_tabControl.SelectedTab = edit_tabControl.Tabs[edit_tabControl.Tabs.IndexOf("Project")];
          // Refuses to import over an edited project that has content. A project that is edited
          // but has an empty document still passes this check.
          if (QBProject.Instance.edited && QBProject.Instance.Document.Document.Count > 0) {
            Info("Please save existing project and create a new empty project with a controller prior to importing a Quickstep project.");
            return;
          }
          // A controller must exist before import. A null ControllerName means no controller has
          // been added.
          if (QBProject.Instance.ControllerName == null) {
            Info("Please add a controller with the proper IO prior to importing a Quickstep project.");
            return;
          }
          // The controller text must contain '[' to pass. The message ties this to a controller
          // that has been selected and named.
          if (!QBProject.Instance.SelectedController.Text.Contains("[")) {
            Info("Please select a controller and assign a name to it prior to importing a Quickstep project.");
            return;
          }
          // clear editors
          syntaxEditor1.Document = null;
          // The editors are cleared before the file dialog opens, so they stay empty even if the
          // user cancels.
          syntaxEditor2.Document = null;
          textBox_syntaxEditor1_Title.Text = "";
          textBox_syntaxEditor2_Title.Text = "";
          this.activeSyntaxEditor = syntaxEditor1;
          // open Q4 project
          openDialog.DefaultExt = "dsp";
          openDialog.Filter = "Quickstep Projects|*.dsp";
          openDialog.Title = "Import a Quickstep Project";
          openDialog.FileName = "";
          // A cancelled dialog skips the import, but the dialog is still restored afterwards.
          DialogResult openQ4 = openDialog.ShowDialog(this);
          if (openQ4 == DialogResult.OK) {
            this.setCursor(true);
            // The flag is set before doImport. Passing true selects a project import, and the
            // symbols case passes false.
            this.importing_Quickstep = true;
            this.doImport(openDialog.FileName, true);
            this.setCursor(false);
          }
          // revert to qb project
          openDialog.DefaultExt = "qbp";
          openDialog.Filter = "QB Projects|*.qbp";
          openDialog.Title = "Open a QuickBuilder Project";
          break;
        case "Quickstep Symbols":
          offlineDebugger();
          if (edit_tabControl.SelectedTab.Index == edit_tabControl.Tabs.IndexOf("Editor"))
            edit_tabControl.SelectedTab = edit_tabControl.Tabs[edit_tabControl.Tabs.IndexOf("Project")];
          // Uses the same three guards as the project import: no edited content, a controller
          // present, and a named controller selected.
          if (QBProject.Instance.edited && QBProject.Instance.Document.Document.Count > 0) {
            Info("Please save existing project and create a new empty project with a controller prior to importing Quickstep symbols.");
            return;
          }
          if (QBProject.Instance.ControllerName == null) {
            Info("Please add a controller with the proper IO prior to importing Quickstep symbols.");
            return;
          }
          if (!QBProject.Instance.SelectedController.Text.Contains("[")) {
            Info("Please select a controller and assign a name to it prior to importing Quickstep symbols.");
            return;
          }
          // clear editors
          syntaxEditor1.Document = null;
          syntaxEditor2.Document = null;
          textBox_syntaxEditor1_Title.Text = "";
          textBox_syntaxEditor2_Title.Text = "";
          this.activeSyntaxEditor = syntaxEditor1;
          // open Q4 project symbols
          openDialog.DefaultExt = "sym";
          openDialog.Filter = "Quickstep Symbols|*.sym";
          openDialog.Title = "Import Quickstep Project Symbols";
          openDialog.FileName = "";
          DialogResult openSYM = openDialog.ShowDialog(this);
          if (openSYM == DialogResult.OK) {
            this.setCursor(true);
            // Passing false selects a symbols import, and importing_Quickstep is left unchanged.
            this.doImport(openDialog.FileName, false);
            this.setCursor(false);
          }
          // revert to qb project
          openDialog.DefaultExt = "qbp";
          openDialog.Filter = "QB Projects|*.qbp";
          openDialog.Title = "Open a QuickBuilder Project";
          break;
        case "Open Project":
          offlineDebugger();
          if (edit_tabControl.SelectedTab.Index == edit_tabControl.Tabs.IndexOf("Editor"))
            edit_tabControl.SelectedTab = edit_tabControl.Tabs[edit_tabControl.Tabs.IndexOf("Project")];
          // Follows the same save prompt as New Project. Cancel, or a failed save, stops before
          // the file dialog.
          if (QBProject.Instance.edited) {
            DialogResult openRes = getYesNoCancel("Save project before continuing?");
            if (openRes == DialogResult.Cancel)
              return;
            if (openRes == DialogResult.Yes) {
              if (!doSave(false))
                return;
            }
          }
          // Only FileName is reset. The filter, extension and title stay as the import cases
          // restored them or as set elsewhere.
          openDialog.FileName = "";
          DialogResult file = openDialog.ShowDialog(this);
          if (file != DialogResult.OK)
            break;
          // The editors are cleared only after a file has been chosen, so cancelling the dialog
          // keeps the current editors.
          setCursor(true);
          // clear editors
          syntaxEditor1.Document = null;
          syntaxEditor2.Document = null;
          textBox_syntaxEditor1_Title.Text = "";
          textBox_syntaxEditor2_Title.Text = "";
          this.activeSyntaxEditor = syntaxEditor1;

          this.importing_Quickstep = false;
          // A file is added to the recently-used list only if doOpen succeeds. The title bar and
          // edit tools are refreshed either way.
          bool opened = doOpen(openDialog.FileName);
          setCursor(false);
          if (opened)
            mruManager.Add(openDialog.FileName);
          updateTitleBar();
          updateEditTools();
          break;
        case "Exit":
          // This case checks ActiveTab rather than SelectedTab, and moves off the Editor tab
          // before closing the form.
          if (edit_tabControl.ActiveTab.Index == edit_tabControl.Tabs.IndexOf("Editor"))
            edit_tabControl.SelectedTab = edit_tabControl.Tabs[edit_tabControl.Tabs.IndexOf("Project")];
          this.Close();
          break;
        case "Cut":
          // Clipboard and undo commands go to whichever of projView or code has focus, with
          // projView checked first. If neither has focus, nothing happens.
          if (projView.Focused) {
            projView.EditCut();
          }
          else if (code.Focused) {
            code.Cut();
          }
          break;
        case "Copy":
          if (projView.Focused) {
            projView.EditCopy();
          }
          else if (code.Focused) {
            code.Copy();
          }
          break;
        case "Paste":
          if (projView.Focused) {
            projView.EditPaste();
          }
          else if (code.Focused) {
            code.Paste();
          }
          break;
        case "Undo":
          if (projView.Focused) {
            projView.Undo();
          }
          else if (code.Focused) {
            code.Undo();
          }
          break;
        case "Redo":
          if (projView.Focused) {
            projView.Redo();
          }
          else if (code.Focused) {
            code.Redo();
          }
          break;
        case "Group":
          // Group and Ungroup always act on projView, whichever control has focus.
          projView.Group();
          break;
        case "Ungroup":
          projView.UnGroup();
          break;
        case "SFC Task (Start)":
          // SFC objects are not added while the Editor tab is active. SFC Step is the only insert
          // that also works from the editor.
          if (edit_tabControl.ActiveTab.Index == edit_tabControl.Tabs.IndexOf("Editor"))
            break;
          // The Start variant passes true to SFCModule, and the plain SFC Task passes false. The
          // second argument is false for Task, Event, Function, MSB and CSB, and true for Step,
          // Do, Begin, Decision, Goto, Done and CStep. The last number is 8 for most objects, 0
          // for Function, Goto and Done, and 32 for Decision.
          projView.addObject((IVObject)new QuickBuilder.SFC.SFCModule(true), false, System.Drawing.PointF.Empty, true, 8);
          break;
        case "SFC Task":
          if (edit_tabControl.ActiveTab.Index == edit_tabControl.Tabs.IndexOf("Editor"))
            break;
          projView.addObject((IVObject)new QuickBuilder.SFC.SFCModule(false), false, System.Drawing.PointF.Empty, true, 8);
          break;
        case "SFC Event":
          if (edit_tabControl.ActiveTab.Index == edit_tabControl.Tabs.IndexOf("Editor"))
            break;
          projView.addObject((IVObject)new QuickBuilder.SFC.SFCEvent(), false, System.Drawing.PointF.Empty, true, 8);
          break;
        case "SFC Function":
          if (edit_tabControl.ActiveTab.Index == edit_tabControl.Tabs.IndexOf("Editor"))
            break;
          projView.addObject((IVObject)new QuickBuilder.SFC.SFCFunction(), false, System.Drawing.PointF.Empty, true, 0);
          break;
        case "SFC Step":
          // Only the Project tab uses addObject here. Every other tab takes the editor route
          // below, into activeSyntaxEditor.
          if (edit_tabControl.ActiveTab.Index == edit_tabControl.Tabs.IndexOf("Project")) {
            projView.addObject((IVObject)new QuickBuilder.SFC.SFCStep(), true, System.Drawing.PointF.Empty, true, 8);
            break;
          }
          // Inserting a step from the editor is blocked while groupsActive is set.
          if (this.groupsActive) {
            Info("Step insertion disabled while groups are present.  Insert at Project level if needed.");
            break;
          }
          projView.addObjectFromEditor(this.activeSyntaxEditor, new QuickBuilder.SFC.SFCStep(), true, System.Drawing.PointF.Empty, true, 8);
          break;
        case "SFC Do":
          if (edit_tabControl.ActiveTab.Index == edit_tabControl.Tabs.IndexOf("Editor"))
            break;
          projView.addObject((IVObject)new QuickBuilder.SFC.SFCDo(), true, System.Drawing.PointF.Empty, true, 8);
          break;
        case "SFC Begin":
          if (edit_tabControl.ActiveTab.Index == edit_tabControl.Tabs.IndexOf("Editor"))
            break;
          projView.addObject((IVObject)new QuickBuilder.SFC.SFCBegin(), true, System.Drawing.PointF.Empty, true, 8);
          break;
        case "SFC Decision":
          if (edit_tabControl.ActiveTab.Index == edit_tabControl.Tabs.IndexOf("Editor"))
            break;
          projView.addObject((IVObject)new QuickBuilder.SFC.SFCDecision(), true, System.Drawing.PointF.Empty, true, 32);
          break;
        case "SFC Goto":
          if (edit_tabControl.ActiveTab.Index == edit_tabControl.Tabs.IndexOf("Editor"))
            break;
          projView.addObject((IVObject)new QuickBuilder.SFC.SFCGoto(), true, System.Drawing.PointF.Empty, true, 0);
          break;
        case "SFC Done":
          if (edit_tabControl.ActiveTab.Index == edit_tabControl.Tabs.IndexOf("Editor"))
            break;
          projView.addObject((IVObject)new QuickBuilder.SFC.SFCDone(), true, System.Drawing.PointF.Empty, true, 0);
          break;
        case "SFC Comment":
          if (edit_tabControl.ActiveTab.Index == edit_tabControl.Tabs.IndexOf("Editor"))
            break;
          // Comments use the GoObject overload of addObject, which takes none of the extra
          // arguments.
          projView.addObject((Northwoods.Go.GoObject)new QuickBuilder.SFC.SFCComment());
          break;
        case "SFC CStep":
          if (edit_tabControl.ActiveTab.Index == edit_tabControl.Tabs.IndexOf("Editor"))
            break;
          projView.addObject((IVObject)new QuickBuilder.SFC.SFCCStep(), true, System.Drawing.PointF.Empty, true, 8);
          break;
        case "SFC MSB":
          if (edit_tabControl.ActiveTab.Index == edit_tabControl.Tabs.IndexOf("Editor"))
            break;
          projView.addObject((IVObject)new QuickBuilder.SFC.SFCMSB(), false, System.Drawing.PointF.Empty, true, 8);
          break;
        case "SFC CSB":
          if (edit_tabControl.ActiveTab.Index == edit_tabControl.Tabs.IndexOf("Editor"))
            break;
          projView.addObject((IVObject)new QuickBuilder.SFC.SFCCSB(), false, System.Drawing.PointF.Empty, true, 8);
          break;
        case "Window-Project":
          // Each Window item shows the dock pane registered under the given key.
          udm.PaneFromKey("projTree").Show();
          break;
        case "Window-Overview":
          udm.PaneFromKey("overPanel").Show();
          break;
        case "Window-Resources":
          udm.PaneFromKey("resPanel").Show();
          break;
        case "Window-Properties":
          udm.PaneFromKey("props").Show();
          break;
        case "Window-Code":
          udm.PaneFromKey("codePanel").Show();
          break;
        case "Window-Step Editor":
          udm.PaneFromKey("stepEditor").Show();
          break;
        case "Window-Library":
          udm.PaneFromKey("library").Show();
          break;
        case "AutoFormat Grouped Area":

          // If the primary selection is a subgraph, only that group is laid out. Otherwise,
          // including when nothing is selected, the whole diagram is laid out.
          Northwoods.Go.GoSubGraph groupFormat = projView.Selection.Primary as Northwoods.Go.GoSubGraph;
          if (groupFormat != null) {
            MainForm.setStatusMessage("Busy updating Group layout...");
            // DoEvents lets the status message paint before the layout, which can take a while,
            // blocks the UI thread.
            System.Windows.Forms.Application.DoEvents();
            Northwoods.Go.Layout.GoLayoutLayeredDigraph un1 = new Northwoods.Go.Layout.GoLayoutLayeredDigraph();
            un1.DirectionOption = Northwoods.Go.Layout.GoLayoutDirection.DownToUp;
            un1.PackOption = Northwoods.Go.Layout.GoLayoutLayeredDigraphPack.All;
            un1.Document = projView.Document;
            un1.Network = un1.CreateNetwork();
            un1.AggressiveOption = Northwoods.Go.Layout.GoLayoutLayeredDigraphAggressive.More;
            // Layers are placed at one third of the default spacing. For example, a spacing of 60
            // becomes 20.
            un1.LayerSpacing = un1.LayerSpacing / 3.0f;
            // The network is filled from the group's own nodes and links only, so objects outside
            // the group are not moved.
            un1.Network.AddNodesAndLinksFromCollection(groupFormat, true);
            un1.PerformLayout();
          }
          else {
            MainForm.setStatusMessage("Busy updating full layout...");
            System.Windows.Forms.Application.DoEvents();
            Northwoods.Go.Layout.GoLayoutLayeredDigraph un = new Northwoods.Go.Layout.GoLayoutLayeredDigraph();
            un.DirectionOption = Northwoods.Go.Layout.GoLayoutDirection.DownToUp;
            un.PackOption = Northwoods.Go.Layout.GoLayoutLayeredDigraphPack.All;
            un.Document = projView.Document;
            un.Network = un.CreateNetwork();
            un.AggressiveOption = Northwoods.Go.Layout.GoLayoutLayeredDigraphAggressive.More;
            un.LayerSpacing = un.LayerSpacing / 3.0f;
            // Everything is selected so that the selection can feed the network, and it stays
            // selected after the layout.
            MainForm.projView.SelectAll();
            un.Network.AddNodesAndLinksFromCollection(projView.Selection, true);
            un.PerformLayout();
          }

          MainForm.setStatusMessage("");
          System.Windows.Forms.Application.DoEvents();

          break;

        case "Print Configuration":
          QuickBuilder.Util.ConfigGrid view = new QuickBuilder.Util.ConfigGrid("Print Configuration");
          // The dialog icon is built from the small image on this tool's appearance, converted to
          // a bitmap and then to an icon handle.
          view.Icon = System.Drawing.Icon.FromHandle(new System.Drawing.Bitmap((System.Drawing.Image)utm.Tools[key].SharedProps.AppearancesSmall.Appearance.Image).GetHicon());
          // The error text treats a null ConfigGridItemPageSettings as a missing or faulty
          // printer.
          if (QBProject.Instance.ConfigGridItemPageSettings != null) {
            view.setList(QBProject.Instance.PrintConfiguration);
            view.ShowDialog();
            // The page-settings change is signalled after the dialog closes, however it was
            // closed.
            QBProject.Instance.NotifyPageSettingsChange();
          }
          else Error("No printer installed or default printer has problem (unsupported or network issue).");
          break;

        case "Print Preview":
          if (QBProject.Instance.ConfigGridItemPageSettings != null) {
            setCursor(true);
            System.Windows.Forms.Application.DoEvents();
            // Focuses the first owned QBReport whose Reader is false. The break only ends this
            // loop, and a new report is still created below.
            foreach (System.Windows.Forms.Form slave in this.OwnedForms)
              if (slave is QBReport && !(slave as QBReport).Reader) {
                slave.Focus();
                break;
              }
            // Print Configuration is disabled while a preview exists. This method does not
            // re-enable it.
            this.utm.Tools["Print Configuration"].SharedProps.Enabled = false;
            QBReport report = new QBReport(false);
            report.ShowReport();
            // Messages keep being pumped until the report form becomes visible, and only then is
            // the wait cursor removed.
            while (!report.Visible) {
              System.Windows.Forms.Application.DoEvents();
            }
            setCursor(false);
          }
          else Error("No printer installed or default printer has problem (unsupported or network issue).");
          break;
        case "Errors and Warnings":
          openQS4ErrorWindow();
          break;
        case "Notes":
          openNotesWindow();
          break;
        case "Translate":
          offlineDebugger();
          if (edit_tabControl.SelectedTab.Index == edit_tabControl.Tabs.IndexOf("Editor"))
            edit_tabControl.SelectedTab = edit_tabControl.Tabs[edit_tabControl.Tabs.IndexOf("Project")];
          setCursor(true);
          // The Translate tool is disabled while translation runs and re-enabled at the end.
          // DoEvents makes the disabled state and the status text visible.
          this.utm.Tools["Translate"].SharedProps.Enabled = false;
          MainForm.setStatusMessage("Translating...");
          System.Windows.Forms.Application.DoEvents();

          // The project is saved, without the Save As prompt, only when TranslateAll reports
          // success.
          if (QBProject.Instance.TranslateAll()) {
            doSave(false);
          }

          MainForm.setStatusMessage("");
          this.utm.Tools["Translate"].SharedProps.Enabled = true;
          setCursor(false);
          System.Windows.Forms.Application.DoEvents();
          break;
        case "Publish and Run All":
          // Unlike Translate, publishing does not switch tabs. The tool is disabled only for as
          // long as PublishAndRun(null) runs.
          offlineDebugger();
          setCursor(true);
          this.utm.Tools["Publish and Run All"].SharedProps.Enabled = false;
          MainForm.setStatusMessage("Publishing program to controller...");
          System.Windows.Forms.Application.DoEvents();

          QBProject.Instance.PublishAndRun(null);

          this.utm.Tools["Publish and Run All"].SharedProps.Enabled = true;
          setCursor(false);
          MainForm.setStatusMessage("");
          System.Windows.Forms.Application.DoEvents();
          break;
        case "About":
          QBAbout about = new QBAbout();
          about.ShowDialog();
          break;
        case "QB Help":
          // Help files are looked for in the same folder as the executable and open at their table
          // of contents.
          System.Windows.Forms.Help.ShowHelp(this, System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + System.IO.Path.DirectorySeparatorChar + "qBuilder.chm", System.Windows.Forms.HelpNavigator.TableOfContents);
          break;
        case "QuickBuilder Quick Start":
          System.Windows.Forms.Help.ShowHelp(this, System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + System.IO.Path.DirectorySeparatorChar + "qbqs.chm", System.Windows.Forms.HelpNavigator.TableOfContents);
          break;
        case "QuickMotion Quick Start":
          System.Windows.Forms.Help.ShowHelp(this, System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + System.IO.Path.DirectorySeparatorChar + "qmqs.chm", System.Windows.Forms.HelpNavigator.TableOfContents);
          break;
        case "QuickScope":
          setCursor(true);
          this.utm.Tools["QuickScope"].SharedProps.Enabled = false;
          System.Windows.Forms.Application.DoEvents();

          QuickScope.QBQuickScope scope = new QuickScope.QBQuickScope();
          // Show is modeless, so it returns at once. The tool is re-enabled straight away rather
          // than when the scope window closes.
          scope.Show(this);          
          
          this.utm.Tools["QuickScope"].SharedProps.Enabled = true;
          setCursor(false);
          System.Windows.Forms.Application.DoEvents();
          break;
      }
    }
  }
}
