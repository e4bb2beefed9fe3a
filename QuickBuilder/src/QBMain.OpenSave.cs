using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using QuickBuilder.Util;
using System.Security;
using QuickBuilder.Project;
using Northwoods.Go;
using QuickBuilder.QS;
using CTApplicationLogging;
using System.Reflection.Emit;
using System.Security.Cryptography;
using Infragistics.Shared;
using Infragistics.Win;
using Infragistics.Win.UltraWinTree;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinDock;
using CTExceptionProcessing;
using LorsaLia;


namespace QuickBuilder
{
	public partial class QBMain : System.Windows.Forms.Form
	{
		/// <summary>
		/// Opens named project
		/// </summary>
		/// <param name="name">Assumed full qualified name</param>
		/// <returns></returns>
		private bool doOpen(string name)
		{
			// Opening always replaces QBProject.Instance. A missing file or any exception leaves a
			// fresh empty project, so the UI never keeps showing the previous project.
			log.Info("Opening project '" + name + "'");

			try
			{
				FileInfo fi = new FileInfo(name);
				if(!fi.Exists)
				{
					Error("Couldn't open '" + name + "'");
					QBProject.Instance = QBProject.NewInstance();
					postOpen(null);
					return false;
				}
				// The file was just confirmed to exist, so OpenOrCreate with read access opens it
				// and does not create it.
				FileStream fs = new FileStream(name, FileMode.OpenOrCreate, FileAccess.Read, FileShare.Read);
				QBProject loaded = Persist.LoadFromStream(fs);
				fs.Close();
				// A file that is not a project (already reported) leaves a fresh, unnamed project.
				QBProject.Instance = loaded ?? QBProject.NewInstance();
				// postOpen clears the source tabs and reparses before the CRC pass, so the editor
				// state matches the loaded project.
				postOpen(loaded == null ? null : name); // deal with UI side effects
				if (loaded == null)
					return false;

				// CRCs are worked out only for a named project, because the compiled files live in
				// folders derived from the project file name.
				if ((QBProject.Instance.ProjectName != null) && (QBProject.Instance.ProjectName.Length > 0))
				{
					// Calculate CRC on the compiled controller files
					for (int i=0; i<QBProject.Instance.Pages.Nodes.Count; i++)
					{
						ControllerNode c = (ControllerNode)QBProject.Instance.Pages.Nodes[i];
						if (c!=null)
						{
							// Each controller's analog IO is converted before its CRC is taken.
							c.Controller.convertAnalogIO_To_EtherCAT();

							FileInfo pi = new FileInfo(QBProject.Instance.ProjectName);
							// The project folder is the file name without its extension, e.g.
							// "Line1.qbp" gives "Line1". CreateSubdirectory also returns a folder
							// that already exists.
							DirectoryInfo p1 = pi.Directory.CreateSubdirectory(pi.Name.Substring(0, pi.Name.Length-pi.Extension.Length));
							if (p1!=null)
							{
								// Each controller's compiled output sits in
								// "<project>\<FriendlyName>" next to the project file.
								DirectoryInfo p2 = pi.Directory.CreateSubdirectory(pi.Name.Substring(0, pi.Name.Length-pi.Extension.Length) 
									+ Path.DirectorySeparatorChar + c.Controller.FriendlyName);
								if (p2!=null)
								{
									string p2name = p2.FullName + Path.DirectorySeparatorChar;

									if (c.Controller.Compiler==QuickBuilder.ProjectResources.ControllerResource.compilerTypes.PC_Realtime)
									{
										long result = 0;
										FileInfo f1 = new FileInfo(p2name + "qs4RSL.rsl");
										// A PC_Realtime controller with no .rsl file keeps its CRC
										// and the loop moves on to the next controller.
										if (!f1.Exists)
										{
											continue;
										}
										long qsiresult=0;
										qsiresult = CRC32.CRC(new FileStream(p2name + "qs4RSL.rsl", FileMode.Open));
										// With result starting at 0, the XOR leaves the .rsl CRC
										// unchanged, e.g. 0 ^ 0x1234 = 0x1234.
										result = result ^ qsiresult;

										c.Controller.CRC = result;
									}
									else
									{
										FileInfo fz = new FileInfo(p2name + Path.DirectorySeparatorChar + "qs2.dso");
										FileInfo fy = new FileInfo(p2name + Path.DirectorySeparatorChar + "qs4.cex");
										if (fz.Exists && fy.Exists)
										{
											long lenz = fz.Length;
											long leny = fy.Length;

											// Both files must exist and be non-empty, otherwise
											// the controller's CRC is left as loaded.
											if ((lenz > 0) && (leny > 0))
											{
												long result = 0;
												long dsoresult=0;
												long cexresult=0;
								
												dsoresult = CRC32.CRC(new FileStream(p2name + Path.DirectorySeparatorChar + "qs2.dso", FileMode.Open));
												cexresult = CRC32.CRC(new FileStream(p2name + Path.DirectorySeparatorChar + "qs4.cex", FileMode.Open));
												// The combined CRC is the XOR of both files, e.g.
												// 0x0F ^ 0xF0 = 0xFF.
												result = dsoresult ^ cexresult;
								
												// At Statement optimization or above, only the .cex
												// CRC is stored and the .dso is not part of it.
												if ((int)(c.Controller.Optimization)>=(int)(QuickBuilder.ProjectResources.ControllerResource.optimizeTypes.optimized_no_debug))
												{
													c.Controller.CRC = cexresult;
												}
												else
												{
													c.Controller.CRC = result;
												}
											}
										}
									}
								}
							}
						}
					}
				}
				return true;
			}
			catch(Exception ex)
			{
				// The exception is caught here so a failed open falls back to a new empty project
				// and never leaves a half-loaded one.
				Error("Couldn't open project (exception): " + ex.ToString());
				Info("It is OK to continue, exception information is for diagnostics, if Windows 7 delete any folders related to project and let them be created at this user's security level.");
				QBProject.Instance = QBProject.NewInstance();
				postOpen(null);
				return false;
			}
		}


		private bool doImport(string name, bool qsType)
		{
			LorsaLia.ProgressWindow s = new LorsaLia.ProgressWindow("Importing Quickstep Symbols...", false, null);

			s.StartPosition = FormStartPosition.Manual;

			Screen scr = Screen.PrimaryScreen;

			s.Left  = (scr.Bounds.Width - s.Width)/2;
			// The window is centered horizontally and sits one window height above vertical
			// center, e.g. (1080 - 200) / 2 - 200 = 240.
			s.Top = (scr.Bounds.Height - s.Height)/2 - s.Height;
			s.Show();

			if (qsType==false)	// quickstep project symbols...
			{
				log.Info("Opening Quickstep Project Symbols to import '" + name + "'");
				try
				{
					FileInfo fi = new FileInfo(name);
					if(!fi.Exists)
					{
						Error("Couldn't open '" + name + "'");
						s.Close();
						return false;
					}

					Quickstep qs = new QuickBuilder.QS.Quickstep(name);

					// Import the project pages and controller cards
					qs.importQS_Symbols();

					s.Close();
					return true;
				}
				catch(Exception ex)
				{
					s.Close();
					Error("Couldn't open project symbols (exception): " + ex.ToString());
					return false;
				}
			}
			else
			{
				log.Info("Opening Quickstep Project to import '" + name + "'");
				try
				{
					FileInfo fi = new FileInfo(name);
					if(!fi.Exists)
					{
						s.Close();
						Error("Couldn't open '" + name + "'");
						return false;
					}

					Quickstep qs = new QuickBuilder.QS.Quickstep(name);

					// Import the project pages and controller cards
					int n = qs.importQS_Symbols();

					if (n>0)
					{
						if (qs.QSUnassigned.Count>0)
						{
							DialogResult dlgResult = getYesNo("There are unassigned resources that should be fixed prior to continuing the import (may have to add IO/Motion cards to rack).\n\n  Do you want to continue?\n\nNote:  Suggest select 'No' and expand Unassigned folder to see list.");
							if (dlgResult==DialogResult.No)
							{
								s.Close();
								return false;
							}
						}

						// The imported project takes the Quickstep base name with ".qbp", and the
						// UI is reset before the source is imported into it.
						postOpen(qs.baseFileName + ".qbp");

						// The progress window goes to the source import, which is why it is closed
						// only after the import returns.
						qs.importQS_Source(s);

						s.Close();

						// results > 0 means some source was imported. Otherwise the user is told
						// which Quickstep files are needed.
						if (qs.results>0)
							Info("Quickstep Program importing completed.\n\nCheck for any unassigned or undefined resources.\n");
						else
						 Info("Quickstep Program importing aborted???  Make sure proper .dsp, .sym, and .tab (optional) files exist for desired Quickstep project.");
					}

					return true;
				}
				catch(Exception ex)
				{
					s.Close();
					Error("Couldn't open project symbols (exception): " + ex.ToString());
					return false;
				}
			}
		}


		/// <summary>
		/// Prepares all UI components after opening a project
		/// </summary>
		/// <param name="name">Assumed fully qualified name, null for a new project</param>
		private void postOpen(string name) 
		{
			// clear all old stuff from UI		
			changeView(null);
			// Old tabs belong to the previous project's objects, so they are cleared before the
			// new project is parsed.
			sourceTabs.Tabs.Clear();

			updateProjectName(name);
			QBProject.Instance.ParseAll();
			resetSelectionsAndExpand();
			edited(false);

			// A new or failed project stops here. Opening a first page applies only to a project
			// loaded from a file.
			if (name == null) return;

			if (QBProject.Instance == null) return;
			if (QBProject.Instance.ProjectRoot == null) return;
			if (QBProject.Instance.ProjectRoot.Nodes == null) return;

			// Try to get first page and open it...
			foreach (UltraTreeNode utn in QBProject.Instance.ProjectRoot.Nodes)
			{
				if (utn is ProjectNode) 
				{
					// Only the first ProjectNode and its first controller are searched, and the
					// first SFC page found is opened.
					if (utn.Nodes == null) return;
					if (utn.Nodes.Count == 0) return;
				
					if (utn.Nodes[0] is ControllerNode) 
					{
						foreach (UltraTreeNode utnnode in utn.Nodes[0].Nodes)
						{
							if (utnnode is SFCPageNode) 
							{
								utnnode.Selected = true;
								changePage(utnnode);
								return;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Saves the project, and notifies the user if there is a problem.
		/// </summary>
		/// <param name="forceDialog">Always shows a dialog if true, shows a dialog only if no name if false</param>
		/// <returns>True on save success</returns>
		private bool doSave(bool forceDialog) 
		{
			// The dialog appears for Save As or when the project has no name yet. Otherwise it
			// saves straight over ProjectName.
			DialogResult result = (QBProject.Instance.ProjectName == null || forceDialog) ? saveDialog.ShowDialog(this) : DialogResult.OK;
			if (result == DialogResult.OK) 
			{
				setCursor(true);
				string name = forceDialog || QBProject.Instance.ProjectName == null ? saveDialog.FileName : QBProject.Instance.ProjectName;
				log.Info("Saving project '" + name + "'");
				if (forceDialog) 
				{
					edited(true);
				}
				// FileMode.Create truncates an existing file, so the old contents are gone once
				// saving starts. A file that can't be written is reported and left as it was.
				FileStream fs;
				try
				{
					fs = new FileStream(name, FileMode.Create, FileAccess.Write, FileShare.None);
				}
				catch (Exception ex)
				{
					setCursor(false);
					Error("Couldn't save '" + name + "': " + ex.Message);
					return false;
				}
				Persist.SaveToStream(fs,QBProject.Instance);
				if (!forceDialog) 
				{
					edited(false);
				}
				fs.Close();
				updateProjectName(name);
				setCursor(false);
				// The MRU list is updated only after a save that completes.
				mruManager.Add(name);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Performs UI side-effects after an un/edited change
		/// </summary>
		/// <param name="state">Edit state</param>
		public void edited(bool state) 
		{
			if (QBProject.Instance == null) return;
			// edited(true) disables "Publish and Run All" so an unsaved project can't be
			// published. edited(false) does not enable it again here.
			QBProject.Instance.edited = state;
			if (state) 
			{	// we were edited, so stop them from publishing/running the project (be sure to re-save)
				// This may be called off the UI thread, so the toolbar change is marshalled
				// through Invoke.
				if (this.InvokeRequired)
					this.Invoke((MethodInvoker)(delegate() 
					{
						utm.Tools["Publish and Run All"].SharedProps.Enabled = false;
					}));
				else
					utm.Tools["Publish and Run All"].SharedProps.Enabled = false;
			}
			updateTitleBar();
			updateEditTools();
		}

		/// <summary>
		/// Update name/title
		/// </summary>
		/// <param name="name">Fully qualified project name or null for new project</param>
		private void updateProjectName(string name)
		{
			QBProject.Instance.ProjectName = name;
			updateTitleBar();
		}

		/// <summary>
		/// Updates the title bar text with the project name and edited state
		/// </summary>
		private void updateTitleBar() 
		{
			if (this.InvokeRequired) 
			{
				// Called from another thread, the method re-runs itself on the UI thread and
				// returns. The rest always runs on the UI thread.
				this.Invoke((MethodInvoker)(delegate() {
					updateTitleBar();
				}));
				return;
			}
			
			string projectName = QBProject.Instance.ProjectName;
			if (projectName == null) projectName = "Untitled.qbp";
			if (QBProject.Instance.edited)
			{
				// For example, an edited project "C:\p\Line1.qbp" shows "QuickBuilder -
				// C:\p\Line1.qbp*", and an unnamed one shows "Untitled.qbp".
				projectName += "*";
			}

			this.Text = "QuickBuilder - " + projectName;
		}

		/// <summary>
		/// Prompts the user if necessary and performs exit tasks
		/// </summary>
		/// <returns>False only if the user cancelled an edited project</returns>
		private bool handleExit() 
		{
			if (QBProject.Instance.edited) 
			{
				DialogResult result = getYesNoCancel("Save project before exiting?");
				if (result == DialogResult.Cancel) 
				{
					return false;
				} 
				// save size/position info before we save the project (in case of cancel)
				saveSettings();
				if (result == DialogResult.Yes) 
				{
					// Cancelling the save dialog also cancels the exit, because doSave returns
					// false.
					if (!doSave(false)) return false;
				}
			} 
			else 
			{
				// save size/position info before we save the project (in case of cancel)
				saveSettings();
			}
			return true;
		}

		/// <summary>
		/// Updates the UI on the state of the edit buttons
		/// </summary>
		public void updateEditTools() 
		{
			if (this.InvokeRequired) 
			{
				this.Invoke((MethodInvoker)(delegate() {
					updateEditTools();
				}));
				return;
			}
			if (QBProject.Instance == null) return;
			// Save is enabled only while there are unsaved edits.
			utm.Tools["Save Project"].SharedProps.Enabled = QBProject.Instance.edited;
			// The step editor and the code editor both take their cut, copy, paste, undo and redo
			// state from the code editor.
			if (code.Focused || stepEditor.Focused) 
			{
				utm.Tools["Cut"].SharedProps.Enabled = code.CanCut();
				utm.Tools["Copy"].SharedProps.Enabled = code.CanCopy();
				utm.Tools["Paste"].SharedProps.Enabled = code.CanPaste();
				utm.Tools["Undo"].SharedProps.Enabled = code.CanUndo();
				utm.Tools["Redo"].SharedProps.Enabled = code.CanRedo();
				utm.Tools["Group"].SharedProps.Enabled = false;
				utm.Tools["Ungroup"].SharedProps.Enabled = false;
			} 
			else if (projView.Focused) 
			{
				utm.Tools["Cut"].SharedProps.Enabled = projView.CanEditCut();
				utm.Tools["Copy"].SharedProps.Enabled = projView.CanEditCopy();
				utm.Tools["Paste"].SharedProps.Enabled = projView.CanEditPaste();
				utm.Tools["Undo"].SharedProps.Enabled = projView.CanUndo();
				utm.Tools["Redo"].SharedProps.Enabled = projView.CanRedo();
				// Group and Ungroup apply only on SFC documents. Ungroup also needs the primary
				// selection to be a subgraph.
				utm.Tools["Group"].SharedProps.Enabled = !GoUtils.getGroupSelection(projView.Selection).IsEmpty && (projView.Document as IVDocument).IsSFC;
				utm.Tools["Ungroup"].SharedProps.Enabled = projView.Selection.Primary is GoSubGraph && (projView.Document as IVDocument).IsSFC;
			} 
			else 
			{
				utm.Tools["Cut"].SharedProps.Enabled = false;
				utm.Tools["Copy"].SharedProps.Enabled = false;
				utm.Tools["Paste"].SharedProps.Enabled = false;
				utm.Tools["Undo"].SharedProps.Enabled = false;
				utm.Tools["Redo"].SharedProps.Enabled = false;
				utm.Tools["Group"].SharedProps.Enabled = false;
				utm.Tools["Ungroup"].SharedProps.Enabled = false;
			}
		}

		/// <summary>
		/// Update the qs4 code editor with the current selection text
		/// </summary>
		public void updateCodeWindow() 
		{
			GoSelection gs = this.projView.Selection;

			// If no selection or more than one selection, don't set code window...
			if (gs.Count==0 || gs.Count>1)
			{
				disableCodeWindow();
				return;
			}
			else
			{
				if (gs.Count==1)	// One object selected - set code window...
				{
					IVObject iv = gs.Primary as IVObject;
					if(iv == null)
					{
						disableCodeWindow();
						return;
					}
					
					if(iv.Code == null)
					{
						disableCodeWindow();
						return;
					}

					code.Document = iv.Code;

					if(code.Document is QS4Document)
					{
						// Tabs are keyed by the object's GUID and labelled with its ID, so each
						// object gets at most one tab.
						int tabIndx = (sourceTabs.Tabs as KeyedSubObjectsCollectionBase).IndexOf(iv.GUID);
						if (tabIndx<0)
						{
							UltraTab newTab = sourceTabs.Tabs.Add(iv.GUID, iv.ID);
							newTab.Tag = iv;
							newTab.Appearance.Image = ((iv.ResILIconName == null) ? null : resIL.Images[iv.ResILIconName]);
							tabIndx = newTab.Index;
						}
		
						if ((code.Document as QS4Document).shouldStepEdit)
						{
							this.udm.PaneFromKey("codePanel").Text = "QS4 Code - '" + iv.ID + "' on '" + QBProject.Instance.PageName + "'";
							code.Enabled = true;
						}
						else
						{
							// The pane title follows the document's parser type. Any type not
							// listed disables the editor.
							if ((code.Document as QS4Document).semanticParserType.Equals("comment"))
							{
								this.udm.PaneFromKey("codePanel").Text = "QS4 Comments - '" + iv.ID + "' on '" + QBProject.Instance.PageName + "'";
								code.Enabled = true;
							}
							else
							{
								if ((code.Document as QS4Document).semanticParserType.Equals("motion"))
								{
									this.udm.PaneFromKey("codePanel").Text = "QuickMotion - '" + iv.ID + "' on '" + QBProject.Instance.PageName + "'";
									code.Enabled = true;
								}
								else
								{
									if ((code.Document as QS4Document).semanticParserType.Equals("control"))
									{
										this.udm.PaneFromKey("codePanel").Text = "QuickControl - '" + iv.ID + "' on '" + QBProject.Instance.PageName + "'";
										code.Enabled = true;
									}
									else
									{
										if ((code.Document as QS4Document).semanticParserType.Equals("c"))
										{
											this.udm.PaneFromKey("codePanel").Text = "C - '" + iv.ID + "' on '" + QBProject.Instance.PageName + "'";
											code.Enabled = true;
										}
										else
										{
											disableCodeWindow();
											return;
										}
									}
								}
							}
						
							sourceTabs.Tabs[tabIndx].Selected = true;
						}
					}
					else
					{
						disableCodeWindow();
						return;
					}
				}
			}

			// Tool tips for active tabs...
			updateTabs();

		}


		private void updateTabs()
		{
			foreach(UltraTab tab in this.sourceTabs.Tabs)
			{
			 IVObject ivp = tab.Tag as IVObject;
			 if(ivp != null)
			 {
			  tab.Text = ivp.ID;
			  
			  ActiproSoftware.SyntaxEditor.Document doc = ivp.Code;
			  
			  if(doc is QS4Document)
			  {
			   QS4Document qsDoc = doc as QS4Document;
			   // The tooltip stays null for an unknown parser type, or for a step-edit document
			   // with no page.
			   string ts = null;

			   if(qsDoc != null)
			   {
			    if(qsDoc.shouldStepEdit == true)
			    {
			     if(ivp.Page != null)
			      ts = ivp.ID + " on '" + ivp.Page.Text + "'";
			    }
			    else
			    {
			     if(qsDoc.semanticParserType.Equals("comment"))
			      ts = ivp.ID + " on '" + ivp.Page.Text + "'";
			     else if(qsDoc.semanticParserType.Equals("motion"))
			      ts = ivp.ID + " on '" + ivp.Page.Text + "'";
			     else if(qsDoc.semanticParserType.Equals("control"))
			      ts = ivp.ID + " on '" + ivp.Page.Text + "'";
			     else if(qsDoc.semanticParserType.Equals("c"))
			      ts = ivp.ID + " on '" + ivp.Page.Text + "'";
			    }
			   }
			   
			   tab.ToolTipText = ts;
			  }
			 }
			}
		}

		/// <summary>
		/// Disables the code editor and resets the source tabs
		/// </summary>
		private void disableCodeWindow() 
		{
			sourceTabs.SelectedTab = null;
			updateTabs();
			if (code == null) return;
			// An empty document replaces the previous one, so later typing can't change the object
			// that was last shown.
			code.Document = new ActiproSoftware.SyntaxEditor.Document();
			udm.PaneFromKey("codePanel").Text = "(none)";
			code.Enabled = false;
		}

		/// <summary>
		/// Removes a tab from the source view
		/// </summary>
		/// <param name="obj">Owner of the tab to remove</param>
		public void removeTab(IVObject obj) 
		{
			int index = (sourceTabs.Tabs as KeyedSubObjectsCollectionBase).IndexOf(obj.GUID);
			if (index < 0) return;
			sourceTabs.Tabs.RemoveAt(index);
		}

		public void removeTabs(ControllerNode c)
		{
			foreach (UltraTreeNode utn in c.Nodes)
			{
				if (utn is SFCPageNode)
				{
					this.removeTabs(utn as SFCPageNode);
				}
			}
		}

		public void removeTabs(SFCPageNode p)
		{
			// Matching tabs are collected first and removed afterwards, because removing while
			// enumerating the tab collection would break the enumeration.
			List<UltraTab> rmlist = new List<UltraTab>();
			foreach (UltraTab ut in sourceTabs.Tabs)
			{
				// A tab of an object already taken off its page has no page.
				if (p.Equals((ut.Tag as IVObject).Page))
				{
					rmlist.Add(ut);
				}
			}
			foreach (UltraTab ut in rmlist)
			{
				sourceTabs.Tabs.Remove(ut);
			}
		}

		#region source tab handlers

		/// <summary>
		/// Handles showing the right-click menu to remove tabs
		/// </summary>
		/// <remarks>This was just easier than creating UltraToolbar crap, but that might be a nice generalisation</remarks>
		private void sourceTabs_MouseDown(object sender, MouseEventArgs e) 
		{
			// The menu opens only for a right-click on an actual tab.
			if (sourceTabs.Tabs.Count < 1) return;
			if (e.Button != System.Windows.Forms.MouseButtons.Right) return;
			UltraTab tab = sourceTabs.TabFromPoint(e.Location);
			if (tab == null) return;
			// build the right click menu
			SmartCM scm = new SmartCM(resIL);
			// The clicked tab is stored as the menu item's tag, and the click handlers read it
			// back from SharedProps.Tag.
			SmartMI closeThis = new SmartMI("close", "close this tab", -1, tab);
			closeThis.ToolClick += new ToolClickEventHandler(mi_closethis_ToolClick);
			scm.Add(closeThis);
			// The close-all options appear only when there is more than one tab.
			if (sourceTabs.Tabs.Count > 1) 
			{
				SmartMI closeAll = new SmartMI("close all tabs", "close all tabs", -1, tab);
				closeAll.ToolClick += new ToolClickEventHandler(mi_closeall_ToolClick);
				scm.Add(closeAll);
				SmartMI closeAllBut = new SmartMI("close all except this tab", "close all tabs except this one", -1, tab);
				closeAllBut.ToolClick += new ToolClickEventHandler(mi_closeallbut_ToolClick);
				scm.Add(closeAllBut);
			}
			scm.Show(sourceTabs, e.X, e.Y);
		}

		/// <summary>
		/// Handles the close all tabs but the one they clicked on
		/// </summary>
		private void mi_closeallbut_ToolClick(object sender, ToolClickEventArgs e) 
		{
			UltraTab thisTab = e.Tool.SharedProps.Tag as UltraTab;
			if (thisTab == null) return;
			// Tabs are gathered into a list before removal so the collection is not changed while
			// it is being enumerated.
			List<UltraTab> removeList = new List<UltraTab>();
			foreach (UltraTab tab in sourceTabs.Tabs)
			{
				if (!tab.Equals(thisTab))
				{
					removeList.Add(tab);
				}
			}
			foreach (UltraTab tt1 in removeList)
			{
				sourceTabs.Tabs.Remove(tt1);
			}
			projView.Selection.Clear();
			thisTab.Selected = true;
		}

		public void closeall_EditorTabs()
		{
			projView.Selection.Clear();
			sourceTabs.Tabs.Clear();
		}

		/// <summary>
		/// Handles the close all tabs toolbar button
		/// </summary>
		private void mi_closeall_ToolClick(object sender, ToolClickEventArgs e) 
		{
			projView.Selection.Clear();
			sourceTabs.Tabs.Clear();
		}

		/// <summary>
		/// Handles clicking on close this tab on the tab menu
		/// </summary>
		private void mi_closethis_ToolClick(object sender, ToolClickEventArgs e) 
		{
			UltraTab tab = e.Tool.SharedProps.Tag as UltraTab;
			if (tab == null) return;
			projView.Selection.Clear();
			sourceTabs.Tabs.Remove(tab);
		}

		/// <summary>
		/// Handles changing the selected tab
		/// </summary>
		private void sourceTabs_SelectedTabChanged(object sender, SelectedTabChangedEventArgs e) 
		{
			if (sourceTabs.SelectedTab == null) return;
			IVObject selObj = sourceTabs.SelectedTab.Tag as IVObject;
			if (selObj == null) return;
			
			GoSelection selection = projView.Selection;
			// Selection is empty or more than one component selected
			if (selection.Count == 0 || (1 < selection.Count)) 
			{
				findAndSelect(selObj);
				return;
			}
			// Just one component in selection
			IVObject selObj2 = selection.Primary as IVObject;
			if (selObj2 == null) 
			{
				findAndSelect(selObj);
				return;
			}
			// If the single selected object already owns this tab, the selection is left as it is.
			if (selObj2.Equals(sourceTabs.SelectedTab.Tag as IVObject)) return;
			findAndSelect(selObj);
		}

		/// <summary>
		/// Changes selection and views to the specified object
		/// </summary>
		/// <param name="obj">IVObject owning (directly) the source view</param>
		private void findAndSelect(IVObject obj) 
		{
			SFCPageNode spn = obj.Page;
			// The page view is rebuilt only when the object is on another page.
			if (QBProject.Instance.SelectedPage != spn) 
			{
				spn.initView(QBProject.Instance);
				QBProject.Instance.SelectedPage = spn;
				 // The page's parent node is taken as the selected controller.
				 QBProject.Instance.SelectedController = (ProjectNode)spn.Parent;
				updateOverviewPane();
			}
			projView.Selection.Clear();
			projView.Selection.Add((obj as IGoGraphPart).GoObject);
		}

		private void codeUTM_ToolClick(object sender, ToolClickEventArgs e)
		{
			switch(e.Tool.Key)  
			{
				case "Find":
				{
					if(QBFind.Instance.Visible == true)
					 QBFind.Instance.Focus();
					else
					 QBFind.Instance.Show();
				}break;

				case "Find Next":
				{
					// Find Next does nothing while the editor is disabled.
					if(code.Enabled == false)
					 return;

					code.FindNext(true);
				}break;
			}

		}
		#endregion

		private void codeUTM_ToolValueChanged(object sender, ToolEventArgs e)
		{

		}

    }
}
