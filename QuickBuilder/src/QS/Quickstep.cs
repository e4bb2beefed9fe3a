/*
 * Imports a Quickstep program into the open QuickBuilder project by reading three files that share
 * one base name: a .sym symbol list, an optional .tab data table and a .dsp source listing.
 * importQS_Symbols turns symbols into project resources and fills the lookup tables that
 * importQS_Source reads (QSSyms, FixedSyms, Outputs, DataTableColumnList, Servo, data_table), so
 * it has to run first for those lookups to find anything. importQS_Source then reads the .dsp
 * twice. Pass one creates SFC task modules from step headers and do statements. Pass two creates
 * one SFC step per header and rewrites each source line into QuickBuilder statement text. The
 * static importing flag is true while the source import runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Northwoods.Go;
using QuickBuilder.SFC;
using QuickBuilder.ProjectResources;
using LorsaLia;
using Northwoods.Go.Layout;


namespace QuickBuilder.QS
{
    /// <summary>
    /// Holds the symbol tables of one Quickstep import. The constructor binds an instance to one
    /// base file name, and the instance keeps its tables between the symbol import and the source
    /// import.
    /// </summary>
    public class Quickstep
    {
        /// <summary>
        /// Type codes from the first column of each .sym line. Each is a distinct single bit, and
        /// importQS_Symbols matches them with exact case labels, so a code with several bits set,
        /// or any code not listed here, produces no resource.
        /// </summary>
        public const int QS_TYPE_Constant = 0x00000001;
        public const int QS_TYPE_Analog_Input = 0x00000002;
        public const int QS_TYPE_Analog_Output = 0x00000004;
        public const int QS_TYPE_Counter = 0x00000008;
        public const int QS_TYPE_Data_table_column = 0x00000010;
        public const int QS_TYPE_Display = 0x00000020;
        public const int QS_TYPE_Flag = 0x00000040;
        public const int QS_TYPE_Digital_Input = 0x00000080;
        public const int QS_TYPE_Stepper = 0x00000100;
        public const int QS_TYPE_Register = 0x00000400;
        public const int QS_TYPE_Servo = 0x00000800;
        public const int QS_TYPE_Step_Name = 0x00002000;
        public const int QS_TYPE_Unknown_Step_Name = 0x00010000;
        public const int QS_TYPE_Digital_Output = 0x00020000;
        public const int QS_TYPE_Thumb_Wheel = 0x00080000;

        /// <summary>
        /// Every symbol parsed from the .sym file, sorted by type after loading. Pass two searches
        /// it for the Step_Name symbol whose resource equals stepNum + 1 when it resolves Next.
        /// </summary>
        public ArrayList QSSyms;
        /// <summary>
        /// Entries here already carry the "__" form in name; pass two replaces each original_name
        /// with it in every source line that contains '/'.
        /// </summary>
        public List<QSSymbol> FixedSyms;   // Added to support fixes to some symbol names
        /// <summary>
        /// Step_Name symbols, in the order they have in QSSyms after sorting.
        /// </summary>
        public ArrayList Steps;
        /// <summary>
        /// Unknown_Step_Name symbols collected during the symbol import.
        /// </summary>
        public ArrayList StepsUnknown;
        /// <summary>
        /// Stepper axis symbols; each also gets an Axis resource through addResource.
        /// </summary>
        public ArrayList Stepper;
        /// <summary>
        /// Servo axis symbols. A non-empty list makes importQS_Source load the motion library and
        /// write one monitor start line per servo into the main task module.
        /// </summary>
        public ArrayList Servo;
        public ArrayList Counter;
        /// <summary>
        /// Symbols for which addResource found no controller resource with a matching logical
        /// number, so a new resource was created for them instead.
        /// </summary>
        public ArrayList QSUnassigned;
        /// <summary>
        /// Digital outputs keyed by name, holding only those matched to an existing controller
        /// resource. In pass two, an output-section line whose first word is one of these names
        /// becomes an assignment of that symbol's state.
        /// </summary>
        public Dictionary<string, QSSymbol> Outputs;
        /// <summary>
        /// Data table column symbols keyed by name; store and turn statements rewrite these names
        /// into _data_table element references.
        /// </summary>
        public Dictionary<string, QSSymbol> DataTableColumnList;

        /// <summary>
        /// Set to 0 when importQS_Source starts and to 1 only when it reaches its end, so any early
        /// return leaves 0.
        /// </summary>
        public int results;
        /// <summary>
        /// True from the start of importQS_Source until it returns; each of its early returns
        /// clears it too. Being static, it is shared by all instances.
        /// </summary>
        public static bool importing = false;
        /// <summary>
        /// Line count from pass one, used as the upper end of the progress range in pass two. It is
        /// one more than the number of lines, because the counter also advances on the final null
        /// read.
        /// </summary>
        int sourceLines;
        /// <summary>
        /// Input path without its extension; the .dsp, .sym and .tab names are built by appending
        /// to it.
        /// </summary>
        public string baseFileName;

        /// <summary>
        /// Loads a library from lib.filename into lib.items, starting from an empty list. A missing
        /// file is not an error: the result is true with no items. An IOException or XmlException
        /// clears whatever was read so far and returns false; other exception types pass to the
        /// caller.
        /// </summary>
        bool deserializeLibrary(Library lib)
        {
            lib.items.Clear();
            try
            {
                FileInfo info = new FileInfo(lib.filename);
                if (info.Exists)
                {
                    XmlReader reader = XmlReader.Create(lib.filename);
                    lib.ReadXml(reader);
                    reader.Close();
                }

                return true;
            }
            catch (System.IO.IOException)
            {
            }
            catch (XmlException)
            {
            }
            lib.items.Clear();
            return false;
        }

        /// <summary>
        /// First line of the .tab file, set by importQS_Symbols. It stays empty when there is no
        /// table. When it is non-empty, pass one writes it with " 0;" appended as the opening code
        /// of the main task module.
        /// </summary>
        private string data_table = "";

        /// <summary>
        /// One row of the .sym file: type code, resource number, state and name, plus the name
        /// before renaming when that name held '/'.
        /// </summary>
        public class QSSymbol : IComparable
        {
            public int type;
            /// <summary>
            /// Second .sym column, whose meaning depends on type: a register or I/O number, a flag
            /// number added to a register base, a constant value, a column value, or the step
            /// number that Next is matched against.
            /// </summary>
            public int resource;
            /// <summary>
            /// Third .sym column. For digital inputs and outputs, a value of 1 sets ActiveState
            /// false; for outputs it is also the value written by output-section lines in pass two.
            /// </summary>
            public int state;
            public string name = "";
            /// <summary>
            /// Set only when the .sym name contained '/', to that name as it was before "/" became
            /// "__". It is empty for all other symbols.
            /// </summary>
            public string original_name = "";
            /// <summary>
            /// Orders symbols by type code alone, which is what QSSyms.Sort uses. Symbols of the
            /// same type compare equal, and ArrayList.Sort is not guaranteed to keep their file
            /// order.
            /// </summary>
            public int CompareTo(Object obj)
            {
                QSSymbol qs = (QSSymbol)obj;
                int val = type.CompareTo(qs.type);
                if (val == 0)
                {
                    val = type.CompareTo(qs.type);
                }
                return val;
            }
        }

        /// <summary>
        /// Takes the path of any of the Quickstep files and keeps everything before its last '.',
        /// so "plant.v2.dsp" gives "plant.v2". A name without a '.' makes Substring throw
        /// ArgumentOutOfRangeException. All symbol collections start empty.
        /// </summary>
        public Quickstep(string name)
        {
            baseFileName = name.Substring(0, name.LastIndexOf('.'));

            QSSyms = new ArrayList();
            FixedSyms = new List<QSSymbol>();
            Steps = new ArrayList();
            StepsUnknown = new ArrayList();
            Stepper = new ArrayList();
            Servo = new ArrayList();
            DataTableColumnList = new Dictionary<string, QSSymbol>();
            Counter = new ArrayList();
            Outputs = new Dictionary<string, QSSymbol>();
            QSUnassigned = new ArrayList();
        }

        /// <summary>
        /// Builds the task structure from the .dsp file. pw may be null; when it is not, it is used
        /// as an IProgressCallback and also cast to ProgressWindow for Refresh, so it has to be a
        /// ProgressWindow. Pass one creates task modules. Then the motion library is added if
        /// servos exist, the diagram is laid out and helper resources are added. Pass two reopens
        /// the file, creates steps and converts each line into the current step's text. Failing to
        /// open the file or the library ends progress, clears importing and returns with results
        /// still 0.
        /// </summary>
        public void importQS_Source(object pw)
        {

            // Main task module, created at the first step header in pass one. Pass two writes
            // accumulated text into it only when text is flushed before any step exists.
            SFCModule lastModule = null;
            // Also the main task module after pass one, which receives the servo start lines. In
            // pass two, TryGetValue reassigns it and leaves it null when no module is named after
            // the new step.
            SFCModule taskModule = null;
            SFCStep lastStep = null;
            // Converted text of the current step. It is written to the step's Code.Text and parsed
            // when the next header arrives or the file ends, then reset.
            string thisStep = "";
            // Number from the latest [n] header; Next in do, monitor, if, delay and testandset
            // lines resolves to stepNum + 1.
            int stepNum = 0;
            string stepName = "";
            int current_line = 0;
            results = 0;
            IProgressCallback progress = (IProgressCallback)pw;
            Dictionary<string, SFCModule> modules = new Dictionary<string, SFCModule>();
            Dictionary<string, SFCStep> steps = new Dictionary<string, SFCStep>();

            // 1 until the first [n] header is seen in a pass, then 0. In pass one only that first
            // header is handled; in pass two it marks the header that opens the first step, which
            // has no previous step to flush.
            int copyCode = 1;
            // Toggled by each line starting with "--------". While it is true, pass one ignores
            // lines and pass two treats them as output assignments.
            bool outputCode = false;
            importing = true;

            System.IO.StreamReader file = null;

            try
            {
                // Any exception while opening the file, not only a missing file, ends the import
                // here with results 0.
                file = new System.IO.StreamReader(baseFileName + ".dsp");
            }
            catch (Exception e)
            {
                if (progress != null)
                {
                    progress.End();
                }
                importing = false;
                return;
            }

            /******* Initial Pass to create Modules and Steps *****************/
            QBMain.MainForm.setStatusMessage("Import Quickstep Pass 1 (Do)...");
            if (progress != null)
            {
                progress.SetText("Importing Quickstep:  Scanning for Do statements...");
            }
            if (progress != null)
            {
                ((ProgressWindow)progress).Refresh();
            }
            string code;
            while (true)
            {
                string[] tokens;

                // ReadLine returns null at end of file, which ends the loop below. The counter is
                // advanced first, so every 50th read pumps pending window messages with DoEvents
                // during a long import.
                code = file.ReadLine();
                current_line++;
                if (current_line % 50 == 0)
                {
                    Application.DoEvents();
                }
                if (code == null)
                {
                    break;
                }
                code = code.Trim();
                // Comments are skipped
                if (code.StartsWith(";"))
                {
                    continue;
                }
                // A dashed line opens an output section and the next one closes it; in pass one
                // the marker lines themselves produce nothing.
                if (code.StartsWith("--------"))
                {
                    if (outputCode)
                    {
                        outputCode = false;
                    }
                    else
                    {
                        outputCode = true;
                    }
                    continue;
                }
                // Splits on spaces, tabs and both parentheses and drops empty pieces, so "do (fill
                // drain) goto Next" gives do, fill, drain, goto, Next.
                tokens = (code.Split(' ', '\t', '(', ')').Where(x => !string.IsNullOrEmpty(x))).ToArray();
                // Blank lines and lines inside an output section play no part in creating modules.
                if (tokens.Length == 0 || outputCode)
                {
                    continue;
                }

                // A first word starting with '[' is a step header: "[12] Init" gives step 12 named
                // Init, and "[12]" alone gives "step_12". Convert.ToInt32 throws FormatException
                // if the bracketed text is not an integer. Only the first header is handled here,
                // because copyCode drops to 0.
                if (copyCode > 0 && tokens[0].StartsWith("["))
                {
                    tokens[0] = tokens[0].TrimStart('[');
                    tokens[0] = tokens[0].TrimEnd(']');
                    stepNum = Convert.ToInt32(tokens[0]);
                    if (tokens.Length >= 2)
                    {
                        stepName = tokens[1];
                    }
                    else
                    {
                        stepName = "step_" + stepNum;
                    }
                    copyCode = 0;
                    // The first step's task is built with constructor argument true, unlike the
                    // modules created from do lines. Its ID, like every module ID, is "Task_" plus
                    // the step name, which is also its key in modules.
                    taskModule = lastModule = new QuickBuilder.SFC.SFCModule(true);
                    lastModule.ID = "Task_" + stepName;
                    QBMain.MainForm.projView.addObject(lastModule, false, System.Drawing.PointF.Empty, true);
                    modules.Add(lastModule.ID, lastModule);

                    // The main module's code starts empty, or with the .tab data table line
                    // followed by " 0;" when a table was loaded.
                    lastModule.Code.Text = "";
                    if (data_table.Length > 0)
                    {
                        lastModule.Code.Text = data_table + " 0;  // This should only happen once to init table, but if NV is problem???";
                    }

                    continue;
                }

                switch (tokens[0])
                {
                    // Every word after "do" up to the first "goto" or numeric word names a task to
                    // create, so "do (fill drain) goto Next" creates Task_fill and Task_drain. The
                    // loop has no bound, so the line must contain a goto or a number. A task name
                    // that parses as a number, such as "10", ends the list early.
                    case "do":
                        for (int x = 1; ; x++)
                        {
                            if (tokens[x].Equals("goto") || isNumeric(tokens[x]))
                            {
                                break;
                            }
                            SFCModule newModule = new QuickBuilder.SFC.SFCModule(false);
                            newModule.ID = "Task_" + tokens[x];
                            try
                            {
                                // Dictionary.Add runs before addObject, so a task name already
                                // seen throws ArgumentException. The empty catch absorbs it, and
                                // the view never gets a second module with that ID.
                                modules.Add(newModule.ID, newModule);
                                QBMain.MainForm.projView.addObject(newModule, false, System.Drawing.PointF.Empty, false);
                            }
                            catch (Exception e) { }
                        }
                        break;
                }
            }
            file.Close();
            sourceLines = current_line;

            // The library file QS_Motion_lib.qbl is looked up in a Resources folder next to the
            // executable. Every SFCMSB in every library item's document is copied into the project
            // with its code text and ID. A missing library file still counts as loaded: no MSBs
            // are copied, but the start lines below are still written.
            if (Servo.Count > 0)
            {
                Library start = new Library();
                start.filename = System.IO.Path.GetDirectoryName(Application.ExecutablePath) + System.IO.Path.DirectorySeparatorChar + "Resources" + System.IO.Path.DirectorySeparatorChar + "QS_Motion_lib.qbl";
                if (deserializeLibrary(start))
                {

                    foreach (ListViewItem item in start.items)
                    {
                        LibraryItem litem = (LibraryItem)item.Tag;
                        SFCDocument doc = litem.document;
                        foreach (Object go in doc)
                        {
                            if (go is SFCMSB)
                            {
                                SFCMSB msb = new SFCMSB();
                                msb.Code.Text = ((SFCMSB)go).Code.Text;
                                msb.ID = ((SFCMSB)go).ID;
                                QBMain.MainForm.projView.addObject(msb, false, System.Drawing.PointF.Empty, false);
                            }
                        }
                    }
                    // Each servo gets one "start <name> QS2_Monitor FG;" line, between comment
                    // banners, appended to the main task module's code after any data table line.
                    taskModule.Code.Text += "\r\n/**** Start Motion MSB's for each Axis ****/\r\n";
                    foreach (QSSymbol servo in Servo)
                    {
                        taskModule.Code.Text += "start " + servo.name + " QS2_Monitor FG;\r\n";
                    }
                    taskModule.Code.Text += "/******************************************/\r\n";


                }
                else
                {
                    // An unreadable or malformed library stops the import after the pass-one
                    // modules are already in the project.
                    QBMain.Error("Could not open QS2_Motion library.\n");
                    if (progress != null)
                    {
                        progress.End();
                    }
                    importing = false;
                    return;
                }
            }

            /****** Pass 2:  Parse remaining lines - creating steps and load them up *********/
            if (progress != null)
            {
                // The progress range runs from 0 to the pass-one line count; pass two reports its
                // line number against it every 50 lines.
                progress.Begin(0, sourceLines);
            }
            if (progress != null)
            {
                progress.SetText("Importing Quickstep:  Re-layout tasks...");
            }
            if (progress != null)
            {
                ((ProgressWindow)progress).Refresh();
            }
            QBMain.MainForm.setStatusMessage("Import Quickstep re-layout tasks...");
            //****** Now re-layout tasks
            GoLayoutLayeredDigraph layout = new GoLayoutLayeredDigraph();
            layout.DirectionOption = GoLayoutDirection.Down;
            layout.PackOption = GoLayoutLayeredDigraphPack.All;
            layout.Document = QBMain.MainForm.projView.Document;
            layout.Network = layout.CreateNetwork();
            layout.AggressiveOption = GoLayoutLayeredDigraphAggressive.More;
            layout.LayerSpacing = layout.LayerSpacing / 3;
            QBMain.MainForm.projView.SelectAll();
            layout.Network.AddNodesAndLinksFromCollection(QBMain.MainForm.projView.Selection, true);
            layout.PerformLayout();

            // After the layout the main task module becomes the selection; pass two moves the
            // selection to a step's task module before adding each step.
            QBMain.MainForm.projView.Selection.Select(taskModule);
            /**************************************************************************/



            //***** Add remaining resources before processing steps ****
            ResourceObjectNode varlocal1 = ResourceObject.NewResourceObjectNodeByType("QuickBuilder.ProjectResources.Variable");
            varlocal1.FriendlyName = "__qb_local01";
            varlocal1.ObjectStorage = ResourceObjectNode.oArray.scalar;
            ResourceNode rnode = QBProject.Instance.Document.Page.ResourceManager.getBaseFolder();
            rnode.addUndefined(varlocal1);
            varlocal1.QS2RegisterOverride = 36089;

            // These four constants, with values 5 to 8, are the second argument of the
            // _servoInfo(axis.Axis, _SERVO_...) expressions that store, monitor and if lines are
            // rewritten into. They are added before any step text is parsed in pass two.
            ResourceObjectNode vuo5 = ResourceObject.NewResourceObjectNodeByType("QuickBuilder.ProjectResources.XVar");
            vuo5.FriendlyName = "_SERVO_running";
            vuo5.Access_As = accessTypes.constant;
            vuo5.XValue = 5;
            rnode = QBProject.Instance.Document.Page.ResourceManager.getBaseFolder();
            rnode.addUndefined(vuo5);

            ResourceObjectNode vuo6 = ResourceObject.NewResourceObjectNodeByType("QuickBuilder.ProjectResources.XVar");
            vuo6.FriendlyName = "_SERVO_stopped";
            vuo6.Access_As = accessTypes.constant;
            vuo6.XValue = 6;
            rnode = QBProject.Instance.Document.Page.ResourceManager.getBaseFolder();
            rnode.addUndefined(vuo6);

            ResourceObjectNode vuo7 = ResourceObject.NewResourceObjectNodeByType("QuickBuilder.ProjectResources.XVar");
            vuo7.FriendlyName = "_SERVO_position";
            vuo7.Access_As = accessTypes.constant;
            vuo7.XValue = 7;
            rnode = QBProject.Instance.Document.Page.ResourceManager.getBaseFolder();
            rnode.addUndefined(vuo7);

            ResourceObjectNode vuo8 = ResourceObject.NewResourceObjectNodeByType("QuickBuilder.ProjectResources.XVar");
            vuo8.FriendlyName = "_SERVO_error";
            vuo8.Access_As = accessTypes.constant;
            vuo8.XValue = 8;
            rnode = QBProject.Instance.Document.Page.ResourceManager.getBaseFolder();
            rnode.addUndefined(vuo8);

            /*************************************************************/

            /******* Start Processing Lines *****************/
            try
            {
                // Pass two starts again from the top of the file. If the file cannot be opened
                // now, the modules, layout and helper resources already added stay in the project.
                file = new System.IO.StreamReader(baseFileName + ".dsp");
            }
            catch (Exception e)
            {
                if (progress != null)
                {
                    progress.End();
                }
                importing = false;
                return;
            }
            QBMain.MainForm.setStatusMessage("Import Quickstep Pass 2 Started...");


            // The line counter and copyCode restart, so pass two sees the first header again as
            // the one that opens the first step.
            current_line = 0;
            copyCode = 1;

            // Longest original names come first, so a name that contains a shorter one is replaced
            // before the shorter one can break it. With "a/b" and "a/b/c", replacing "a/b" first
            // would leave "a__b/c", which no longer matches. The query is deferred and sorts again
            // on every foreach.
            IEnumerable<QSSymbol> qai = FixedSyms.OrderByDescending(s => s.original_name.Length);   //Node which will be added and removed from new list

            while (true)
            {
                string[] tokens;
                string newCode;

                code = file.ReadLine();
                current_line++;
                // Every 50 lines pass two updates the status bar and progress window with the
                // current step number and line position, then pumps messages.
                if (current_line % 50 == 0)
                {
                    QBMain.MainForm.setStatusMessage("Import Quickstep: Step " + stepNum);
                    if (progress != null)
                    {
                        progress.SetText("Importing Quickstep:  Step " + stepNum);
                    }
                    if (progress != null)
                    {
                        progress.StepTo(current_line);
                    }
                    if (progress != null)
                    {
                        ((ProgressWindow)progress).Refresh();
                    }
                    Application.DoEvents();
                }
                if (code == null)
                {
                    break;
                }
                code = code.Trim();
                // Comments are copied
                if (code.StartsWith(";"))
                {

                    // A Quickstep comment becomes a line comment in the step text, built from what
                    // follows the last ';'. "; open valve" adds "// " followed by " open valve",
                    // so the space after the semicolon is kept.
                    int k = code.LastIndexOf(';');
                    thisStep = thisStep + "// " + code.Substring(k + 1) + "\r\n";

                    continue;

                }
                // Section markers become comment banners, so the output section's bounds stay
                // visible in the converted step.
                if (code.StartsWith("--------"))
                {
                    if (outputCode)
                    {
                        outputCode = false;
                        thisStep = thisStep + "// --------------- END OUTPUTS --------------\r\n";
                    }
                    else
                    {
                        outputCode = true;
                        thisStep = thisStep + "// -------------- START OUTPUTS ------------\r\n";
                    }
                    continue;
                }

                // Only lines with a '/' are checked for renamed symbols, and the scan stops once
                // no '/' is left. Each match replaces every occurrence of that original name.
                if (code.Contains("/"))
                {
                    foreach (QSSymbol qi in qai)
                    {
                        if (code.Contains(qi.original_name))
                        {
                            code = code.Replace(qi.original_name, qi.name);
                            if (!code.Contains("/"))
                            {
                                break;
                            }

                        }

                    }
                }
                // Tokens are taken after the renames. They do not see the ';' or inline-comment
                // handling further down, which works on code only.
                tokens = (code.Split(' ', '\t', '(', ')').Where(x => !string.IsNullOrEmpty(x))).ToArray();
                if (tokens.Length == 0)
                {
                    continue;
                }

                // In an output section, a line starting "<NO" is kept as a comment. A line whose
                // first word is a name in Outputs becomes "name = state;", so Pump with state 1
                // gives "Pump = 1;". Any other line is dropped, including one naming an output
                // that was created new rather than matched.
                if (outputCode)
                {
                    if (tokens[0].StartsWith("<NO"))
                    {
                        thisStep = thisStep + "// " + code + "\r\n";
                        continue;
                    }
                    QSSymbol output = null;
                    if (Outputs.TryGetValue(tokens[0], out output))
                    {
                        code = tokens[0] + " = " + output.state + ";";
                        thisStep = thisStep + code + "\r\n";
                    }
                    continue;
                }
                else if (tokens[0].StartsWith("["))
                {
                    tokens[0] = tokens[0].TrimStart('[');
                    tokens[0] = tokens[0].TrimEnd(']');
                    stepNum = Convert.ToInt32(tokens[0]);
                    if (tokens.Length >= 2)
                    {
                        stepName = tokens[1];
                    }
                    else
                    {
                        stepName = "step_" + stepNum;
                    }

                    // The first header has nothing to flush. The step is created and added while a
                    // task module carrying its name is selected, if there is one; otherwise it is
                    // added while the main task module selected after the layout is still
                    // selected.
                    if (copyCode > 0)
                    {
                        QBMain.MainForm.projView.Selection.Select(taskModule);
                        copyCode = 0;
                        thisStep = "";
                        lastStep = new QuickBuilder.SFC.SFCStep();
                        lastStep.ID = stepName;
                        if (modules.TryGetValue("Task_" + stepName, out taskModule))
                        {
                            QBMain.MainForm.projView.Selection.Clear();
                            QBMain.MainForm.projView.Selection.Add(taskModule);
                        }
                        QBMain.MainForm.projView.addObject(lastStep, true, System.Drawing.PointF.Empty, true);
                        steps.Add(stepName, lastStep);
                        continue;
                    }
                    else
                    {
                        // Text gathered before this header goes to the previous step, or to
                        // lastModule if no step exists yet. Parse runs on it before a new step
                        // object replaces lastStep.
                        if (lastStep == null)
                        {
                            lastModule.Code.Text = thisStep;
                            lastModule.Parse();
                        }
                        else
                        {
                            lastStep.Code.Text = thisStep;
                            lastStep.Parse();
                        }
                        thisStep = "";
                        lastStep = new QuickBuilder.SFC.SFCStep();
                        lastStep.ID = stepName;

                        // When a task module is named after the step, editor tabs are closed and
                        // that module alone is selected before the step is added. Otherwise the
                        // step is added first and then added to the current selection.
                        if (modules.TryGetValue("Task_" + stepName, out taskModule))
                        {
                            QBMain.MainForm.closeall_EditorTabs();
                            QBMain.MainForm.projView.Selection.Clear();
                            QBMain.MainForm.projView.Selection.Add(taskModule);
                            QBMain.MainForm.projView.addObject(lastStep, true, System.Drawing.PointF.Empty, true);
                        }
                        else
                        {
                            QBMain.MainForm.projView.addObject(lastStep, true, System.Drawing.PointF.Empty, true);
                            QBMain.MainForm.closeall_EditorTabs();
                            QBMain.MainForm.projView.Selection.Add(lastStep);
                        }
                        steps.Add(stepName, lastStep);
                        continue;
                    }
                }
                newCode = "";
                string comment = "";
                bool converted = false;

                // An inline comment starts at " ;" after some code, so "set Fan ;turn on" becomes
                // code "set Fan;" and comment " //turn on". Without one, ';' is appended to the
                // whole line. Either way code ends in ';', which the " Next;" matching below
                // relies on.
                int index = code.IndexOf(" ;");
                if (index > 0)
                {
                    comment = " //" + code.Substring(index + 2);
                    code = code.Substring(0, index) + ";";
                }
                else
                {
                    code = code + ";";
                }

                // Word operators are rewritten only when spaces surround them. " andnot " becomes
                // "&& ~" without those spaces, so "a andnot b" becomes "a&& ~b". " and " does not
                // match inside " andnot ", because the character after "and" is 'n'.
                code = code.Replace(" mod ", " % ");
                code = code.Replace(" and ", " && ");
                code = code.Replace(" or ", " || ");
                code = code.Replace(" xor ", " ^ ");
                code = code.Replace(" andnot ", "&& ~");


                // Each case rewrites code for its statement keyword. Every case, the default
                // included, sets converted, so every line that reaches here is appended to
                // thisStep with its comment.
                switch (tokens[0])
                {
                    // store works word by word on the text without its ';'. A data table column
                    // name becomes "_data_table[($REGISTERS[126])][name]", and "X1:position"
                    // becomes "_servoInfo(X1.Axis,_SERVO_position)", likewise for error. When the
                    // word ends in ')', the code leaves out its own ')' so the word's parenthesis
                    // closes the call. Other words pass through unchanged.
                    case "store":
                        converted = true;
                        string strippedCode = code.TrimEnd(';');
                        // Split string based on spaces
                        newCode = "";
                        string[] test = strippedCode.Split(' ');
                        QSSymbol sym = null;

                        for (int ti = 0; ti < test.Length; ti++)
                        {
                            if (DataTableColumnList.TryGetValue(test[ti], out sym))
                            {
                                test[ti] = "_data_table[($REGISTERS[126])][" + test[ti] + "]";
                            }
                            else if (test[ti].Contains(":"))
                            {
                                string[] ccode = test[ti].Split(':');
                                if (ccode[1].Equals("position") || ccode[1].Equals("error"))
                                {
                                    test[ti] = "_servoInfo(" + ccode[0] + ".Axis,_SERVO_" + ccode[1] + ")";
                                }
                                else if (ccode[1].Equals("position)") || ccode[1].Equals("error)"))
                                {
                                    test[ti] = "_servoInfo(" + ccode[0] + ".Axis,_SERVO_" + ccode[1];
                                }
                            }
                            newCode = newCode + " " + test[ti];
                        }

                        // With " ror " or " rol " present, the line is rebuilt from the words of
                        // strippedCode, so "a ror 3" becomes "(_ror(a, 3))". The words before and
                        // after the operator are consumed by moving i forward twice. The column
                        // and servo rewrites from the loop above are not part of this rebuild.
                        // When both operators appear, only ror is handled.
                        if (newCode.Contains(" ror "))
                        {
                            test = strippedCode.Split(' ');
                            newCode = "";

                            for (int i = 0; i < test.Length; i++)
                            {
                                // i < Length - 2 makes sure test[i + 1] and test[i + 2] exist
                                // before they are read; the last two words are copied as they are.
                                if (i < test.Length - 2)
                                {
                                    if (test[i + 1].Equals("ror"))
                                    {
                                        newCode = newCode + " (_ror(" + test[i] + ", " + test[i + 2] + "))";
                                        i++;
                                        i++;
                                    }
                                    else
                                    {
                                        newCode = newCode + " " + test[i];
                                    }
                                }
                                else
                                {
                                    newCode = newCode + " " + test[i];

                                }
                            }
                        }
                        else if (newCode.Contains(" rol "))
                        {
                            test = strippedCode.Split(' ');
                            newCode = "";

                            for (int i = 0; i < test.Length; i++)
                            {
                                if (i < test.Length - 2)
                                {
                                    if (test[i + 1].Equals("rol"))
                                    {
                                        newCode = newCode + " (_rol(" + test[i] + ", " + test[i + 2] + "))";
                                        i++;
                                        i++;
                                    }
                                    else
                                    {
                                        newCode = newCode + " " + test[i];
                                    }
                                }
                                else
                                {
                                    newCode = newCode + " " + test[i];

                                }
                            }
                        }

                        // The ';' removed before splitting is restored, and the leading space
                        // added by the joins is trimmed.
                        newCode = newCode + ";";
                        code = newCode.Trim();
                        break;
                    // For do, Next is first turned into a concrete step: the name of the Step_Name
                    // symbol whose resource is stepNum + 1, or "step_<stepNum + 1>" when none
                    // matches. At step 4 with no such symbol, " Next;" becomes " step_5;".
                    case "do":
                        converted = true;
                        string names = "";
                        if (code.Contains(" Next;"))
                        {
                            bool found = false;
                            foreach (QSSymbol sym1 in QSSyms)
                            {
                                if (sym1.type == QS_TYPE_Step_Name && sym1.resource == stepNum + 1)
                                {
                                    code = code.Replace(" Next;", " " + sym1.name + ";");
                                    found = true;
                                    break;
                                }
                            }
                            if (!found)
                            {
                                code = code.Replace(" Next;", " step_" + (stepNum + 1) + ";");
                            }

                        }
                        // Task names are gathered with the same stop rule as pass one, everything
                        // up to the first goto or numeric word, each prefixed with "Task_".
                        int q = 1;
                        for (q = 1; ; q++)
                        {
                            if (tokens[q].Equals("goto") || isNumeric(tokens[q]))
                            {
                                break;
                            }
                            names = names + "Task_" + tokens[q] + " ";
                        }
                        names = names.Trim();
                        // The rest of the line is read from two characters past the first ')',
                        // skipping the parenthesis and one space. "do (fill) goto step_5;" becomes
                        // "do (Task_fill);" with "goto step_5;" on the next line. Otherwise the
                        // first word is a repeat count: the do is wrapped in a for loop over
                        // __qb_local01 from 0 to that count, followed by the third and fourth
                        // words after the ')', so at least four words must follow it.
                        int index1 = code.IndexOf(")");
                        String sod = code.Substring(index1 + 2);
                        String[] rtokens = sod.Split(' ');
                        if (rtokens[0].Equals("goto"))
                        {
                            code = "do (" + names + ");\r\n" + code.Substring(index1 + 2);
                        }
                        else
                        {
                            code = "for __qb_local01 = 0 to " + rtokens[0] + " repeat {\r\n  do (" + names + ");\r\n}\r\n" + rtokens[2] + " " + rtokens[3];
                        }

                        break;
                    // monitor is rewritten into an if. Each single '=' becomes '==' unless it
                    // follows '<' or '>', so "a=5" gives "a==5" and "a<=5" stays as it is. ":set"
                    // and ":clear" become "==1" and "==0", and "<>" becomes "!=".
                    case "monitor":
                        converted = true;
                        if (code.IndexOf('=') > 0)
                        {
                            string[] values = code.Split('=');
                            int t = 0;
                            string new_code = "";
                            if (values.Length > 0)
                            {
                                int count = 0;
                                count = values.Length;
                                for (t = 0; t != count - 1; t++)
                                {
                                    if (values[t].EndsWith("<") || values[t].EndsWith(">"))
                                    {
                                        new_code = new_code + values[t] + "=";
                                    }
                                    else
                                    {
                                        new_code = new_code + values[t] + "==";
                                    }
                                }
                                new_code = new_code + values[t];
                                code = new_code;
                            }
                        }


                        code = code.Replace(":set", "==1");
                        code = code.Replace(":clear", "==0");
                        code = code.Replace("<>", "!=");
                        // "monitor" is seven characters long, so Substring(7) swaps the keyword
                        // for "if" and keeps the rest. The new comment marks the line as converted
                        // and replaces any inline comment taken earlier.
                        code = "if" + code.Substring(7);
                        comment = " // *** Converted from monitor ***";
                        if (code.Contains(" Next;"))
                        {
                            bool found = false;
                            foreach (QSSymbol sym1 in QSSyms)
                            {
                                if (sym1.type == QS_TYPE_Step_Name && sym1.resource == stepNum + 1)
                                {
                                    code = code.Replace(" Next;", " " + sym1.name + ";");
                                    found = true;
                                    break;
                                }
                            }
                            if (!found)
                            {
                                code = code.Replace(" Next;", " step_" + (stepNum + 1) + ";");
                            }
                        }

                        // Prefix groups become infix. "(or", "(and" and "(xor" open a parenthesis
                        // and push their operator, and each plain word gets the innermost pending
                        // operator appended. A word ending in ')' takes the enclosing group's
                        // operator and pops one level when more than one group is open and the
                        // next word is not goto. "if (and (or A B) C) goto X;" becomes "if ((A ||
                        // B) && C) goto X;" apart from spacing. goto empties the stack.
                        tokens = code.Split(' ');
                        newCode = "";
                        newCode = "";
                        ArrayList braces = new ArrayList();
                        for (int i = 0; i < tokens.Length; i++)
                        {
                            if (tokens[i].Equals("(or"))
                            {
                                braces.Add(" || ");
                                newCode = newCode + "(";
                            }
                            else if (tokens[i].Equals("(and"))
                            {
                                braces.Add(" && ");
                                newCode = newCode + "(";
                            }
                            else if (tokens[i].Equals("(xor"))
                            {
                                braces.Add(" ^ ");
                                newCode = newCode + "(";
                            }
                            else
                            {
                                if (tokens[i].Equals("goto"))
                                {
                                    braces.Clear();
                                }
                                else if (tokens[i].Contains(":"))
                                {
                                    // Servo words X1:stopped and X1:running become _servoInfo
                                    // calls that take the pending operator like a plain word. The
                                    // ')' form closes the call with the word's own parenthesis and
                                    // then closes a group like any word ending in ')'. A ':' word
                                    // with any other suffix is copied without an operator.
                                    String[] ccode = tokens[i].Split(':');
                                    if (ccode[1].Equals("stopped") || ccode[1].Equals("running"))
                                    {
                                        tokens[i] = "_servoInfo(" + ccode[0] + ".Axis,_SERVO_" + ccode[1] + ") ";
                                        if (braces.Count > 0)
                                        {
                                            tokens[i] = tokens[i] + braces[braces.Count - 1];
                                        }
                                    }
                                    else if (ccode[1].Equals("stopped)") || ccode[1].Equals("running)"))
                                    {
                                        tokens[i] = "_servoInfo(" + ccode[0] + ".Axis,_SERVO_" + ccode[1] + ")";
                                        if (braces.Count > 1 && !tokens[i + 1].Equals("goto"))
                                        {
                                            tokens[i] = tokens[i] + braces[braces.Count - 2];
                                            braces.RemoveAt(braces.Count - 1);
                                        }
                                    }
                                }
                                else if (tokens[i].EndsWith(")"))
                                {
                                    if (braces.Count > 1 && !tokens[i + 1].Equals("goto"))
                                    {
                                        tokens[i] = tokens[i] + braces[braces.Count - 2];
                                        braces.RemoveAt(braces.Count - 1);
                                    }
                                }
                                else
                                {
                                    if (braces.Count > 0)
                                    {
                                        tokens[i] = tokens[i] + braces[braces.Count - 1];
                                    }
                                }
                                newCode = newCode + tokens[i] + " ";
                            }
                        }
                        code = newCode.Trim();
                        break;
                    // if gets the same '=', :set, :clear and <> rewriting and Next resolution as
                    // monitor, but keeps its keyword and any inline comment. Its servo words are
                    // X1:position and X1:error rather than stopped and running.
                    case "if":
                        converted = true;
                        if (code.IndexOf('=') > 0)
                        {
                            String[] values = code.Split('=');
                            int t = 0;
                            string new_code = "";
                            if (values.Length > 0)
                            {
                                int count = 0;
                                count = values.Length;
                                for (t = 0; t != count - 1; t++)
                                {
                                    if (values[t].EndsWith("<") || values[t].EndsWith(">"))
                                    {
                                        new_code = new_code + values[t] + "=";
                                    }
                                    else
                                    {
                                        new_code = new_code + values[t] + "==";
                                    }
                                }
                                new_code = new_code + values[t];
                                code = new_code;
                            }
                        }

                        code = code.Replace(":set", "==1");
                        code = code.Replace(":clear", "==0");
                        code = code.Replace("<>", "!=");
                        if (code.Contains(" Next;"))
                        {
                            bool found = false;
                            foreach (QSSymbol sym1 in QSSyms)
                            {
                                if (sym1.type == QS_TYPE_Step_Name && sym1.resource == stepNum + 1)
                                {
                                    code = code.Replace(" Next;", " " + sym1.name + ";");
                                    found = true;
                                    break;
                                }
                            }
                            if (!found)
                            {
                                code = code.Replace(" Next;", " step_" + (stepNum + 1) + ";");
                            }
                        }
                        tokens = code.Split(' ');
                        // Convert to new style:  (or v1:stopped v1:running)   --> vz__0_v1==_SERVOst... || vz__1_v1==_SERVOst..
                        newCode = "";
                        // Same group-to-infix conversion as for monitor, starting from an empty
                        // operator stack.
                        braces = new ArrayList();
                        for (int i = 0; i < tokens.Length; i++)
                        {
                            if (tokens[i].Equals("(or"))
                            {
                                braces.Add(" || ");
                                newCode = newCode + "(";
                            }
                            else if (tokens[i].Equals("(and"))
                            {
                                braces.Add(" && ");
                                newCode = newCode + "(";
                            }
                            else if (tokens[i].Equals("(xor"))
                            {
                                braces.Add(" ^ ");
                                newCode = newCode + "(";
                            }
                            else
                            {
                                if (tokens[i].Equals("goto"))
                                {
                                    braces.Clear();
                                }
                                else if (tokens[i].Contains(":"))
                                {
                                    String[] ccode = tokens[i].Split(':');
                                    if (ccode[1].Equals("position") || ccode[1].Equals("error"))
                                    {
                                        tokens[i] = "_servoInfo(" + ccode[0] + ".Axis,_SERVO_" + ccode[1] + ") ";
                                        if (braces.Count > 0)
                                        {
                                            tokens[i] = tokens[i] + braces[braces.Count - 1];
                                        }
                                    }
                                    else if (ccode[1].Equals("position)") || ccode[1].Equals("error)"))
                                    {
                                        tokens[i] = "_servoInfo(" + ccode[0] + ".Axis,_SERVO_" + ccode[1] + ")";
                                        if (braces.Count > 1 && !tokens[i + 1].Equals("goto"))
                                        {
                                            tokens[i] = tokens[i] + braces[braces.Count - 2];
                                            braces.RemoveAt(braces.Count - 1);
                                        }
                                    }
                                }
                                else if (tokens[i].EndsWith(")"))
                                {
                                    if (braces.Count > 1 && !tokens[i + 1].Equals("goto"))
                                    {
                                        tokens[i] = tokens[i] + braces[braces.Count - 2];
                                        braces.RemoveAt(braces.Count - 1);
                                    }
                                }
                                else
                                {
                                    if (braces.Count > 0)
                                    {
                                        tokens[i] = tokens[i] + braces[braces.Count - 1];
                                    }
                                }
                                newCode = newCode + tokens[i] + " ";
                            }
                        }
                        code = newCode.Trim();
                        break;
                    // Replace works on substrings, so every "Next" in the line becomes "next",
                    // including inside longer words.
                    case "goto":
                        // Note:  change "Next" to "next"
                        code = code.Replace("Next", "next");
                        converted = true;
                        break;
                    // delay becomes a timeout whose amount is summed in milliseconds: "N sec/100"
                    // gives (N*10), "N sec" gives (N*1000), "N min" gives (N*60000) and "N ms"
                    // gives (N). At step 7 with no step symbol, "delay 2 sec 50 ms goto Next"
                    // becomes "timeout ( (2*1000)+(50) ) ms goto step_8;".
                    case "delay":
                        converted = true;
                        if (code.Contains(" Next;"))
                        {
                            bool found = false;
                            foreach (QSSymbol sym1 in QSSyms)
                            {
                                if (sym1.type == QS_TYPE_Step_Name && sym1.resource == stepNum + 1)
                                {
                                    code = code.Replace(" Next;", " " + sym1.name + ";");
                                    found = true;
                                    break;
                                }
                            }
                            if (!found)
                            {
                                code = code.Replace(" Next;", " step_" + (stepNum + 1) + ";");
                            }
                        }
                        //strip off trailing ';'
                        strippedCode = code.TrimEnd(';');
                        // Split string based on spaces
                        tokens = strippedCode.Split(' ');
                        // Calculate value according to units specified  (so far only: ms, x/100 of sec, sec, min)
                        newCode = "";
                        // calc records that a term has already been written; the sec/100, sec and
                        // ms branches put '+' before their term when it is set. The extra i++
                        // consumes a number together with its unit.
                        bool calc = false;
                        for (int i = 0; i < tokens.Length; i++)
                        {
                            if (i < tokens.Length - 1)
                            {
                                if (tokens[i + 1].Equals("sec/100"))
                                {
                                    if (calc)
                                    {
                                        newCode = newCode + "+";
                                    }
                                    newCode = newCode + "(" + tokens[i] + "*10)";
                                    i++;
                                    calc = true;
                                }
                                else if (tokens[i + 1].Equals("sec"))
                                {
                                    if (calc)
                                    {
                                        newCode = newCode + "+";
                                    }
                                    newCode = newCode + "(" + tokens[i] + "*1000)";
                                    i++;
                                    calc = true;
                                }
                                else if (tokens[i + 1].Equals("min"))
                                {
                                    newCode = newCode + "(" + tokens[i] + "*60000)";
                                    i++;
                                    calc = true;
                                }
                                else if (tokens[i + 1].Equals("ms"))
                                {
                                    if (calc)
                                    {
                                        newCode = newCode + "+";
                                    }
                                    newCode = newCode + "(" + tokens[i] + ")";
                                    i++;
                                    calc = true;
                                }
                                else if (tokens[i].Equals("goto"))
                                {
                                    // goto closes the parenthesis opened for the delay keyword and
                                    // sets the unit to ms. The last word is checked on its own
                                    // because no unit can follow it.
                                    newCode = newCode + " ) ms goto ";
                                }
                                else
                                {
                                    if (tokens[i].Equals("delay"))
                                    {
                                        tokens[i] = "timeout (";
                                    }
                                    newCode = newCode + tokens[i] + " ";
                                }
                            }
                            else
                            {
                                if (tokens[i].Equals("goto"))
                                {
                                    newCode = newCode + " ) ms goto ";
                                }
                                else
                                {
                                    if (tokens[i].Equals("delay"))
                                    {
                                        tokens[i] = "timeout (";
                                    }
                                    newCode = newCode + tokens[i] + " ";
                                }
                            }
                        }
                        code = newCode.Trim() + ";";
                        break;
                    case "clear":
                        converted = true;
                        // clear and set use the second word of the early tokens, which never
                        // include the ';' added later. "set Pump" becomes "Pump = 1;", and any
                        // inline comment is still appended.
                        code = tokens[1] + " = 0;";
                        break;
                    case "set":
                        converted = true;
                        code = tokens[1] + " = 1;";
                        break;
                    // testandset resolves Next, then uses the second word as the flag and the
                    // fourth as the jump target. The result is a loop that repeats until it reads
                    // the flag as 0, then sets it to 1 and jumps.
                    case "testandset":
                        converted = true;
                        if (code.Contains(" Next;"))
                        {
                            bool found = false;
                            foreach (QSSymbol sym1 in QSSyms)
                            {
                                if (sym1.type == QS_TYPE_Step_Name && sym1.resource == stepNum + 1)
                                {
                                    code = code.Replace(" Next;", " " + sym1.name + ";");
                                    found = true;
                                    break;
                                }
                            }
                            if (!found)
                            {
                                code = code.Replace(" Next;", " step_" + (stepNum + 1) + ";");
                            }
                        }
                        tokens = code.Split(' ');
                        code = "// testandset\r\nwhile(true) repeat { if (" + tokens[1] + "== 0) then { " + tokens[1] + " = 1; goto " + tokens[3] + "; }}";
                        break;
                    // cancel, done, rotate and shift lines are copied with only the ';', inline
                    // comment and word-operator changes made above.
                    case "cancel":
                        converted = true;
                        break;
                    case "zero":
                        converted = true;
                        strippedCode = code.TrimEnd(';');
                        test = strippedCode.Split(' ');
                        // zero keeps only its second word, so "zero X1 ..." becomes "zero X1;".
                        newCode = "zero " + test[1] + ";";
                        code = newCode.Trim();
                        break;
                    case "done":
                        converted = true;
                        break;
                    case "stop":
                        converted = true;
                        strippedCode = code.TrimEnd(';');
                        tokens = strippedCode.Split(' ');
                        // "stop goto X" becomes "goto X;" with a marker comment that replaces any
                        // inline comment, and Next becomes next. Any other form takes the second
                        // word, without its parentheses, as the axis and puts the third word
                        // before it in a motion statement.
                        if (tokens[1].Equals("goto"))
                        {
                            if (tokens[2].Equals("Next"))
                            {
                                tokens[2] = "next";
                            }
                            newCode = "goto " + tokens[2] + ";";
                            comment = " // ***** STOP CONTROLLER ???? ******";
                        }
                        else
                        {
                            string axisname = tokens[1].TrimStart('(');
                            axisname = axisname.TrimEnd(')');
                            newCode = "motion " + tokens[2] + " " + axisname + "stop;";
                        }
                        code = newCode.Trim();
                        break;
                    case "search":
                        converted = true;
                        // search keeps only the fourth word of the early tokens, whose parentheses
                        // were already removed, as the axis to search and zero.
                        code = "search and zero " + tokens[3] + ";";
                        break;
                    case "turn":
                        converted = true;
                        // turn lines mentioning "on start" are left for manual conversion. With cw
                        // or ccw as the third word, a fourth word is a step count, rewritten if it
                        // is a data table column: "turn X1 cw 200" gives "turn X1 cw 200 steps;".
                        // Any other third word leads to an absolute "turn X1 to <fourth word>;".
                        if (code.Contains("on start"))
                        {
                            // Encode in comment
                            code = "// MUST HANDLE MANUALLY:   " + code;
                            break;
                        }
                        strippedCode = code.TrimEnd(';');
                        tokens = strippedCode.Split(' ');
                        if (tokens[2].Equals("cw") || tokens[2].Equals("ccw"))
                        {
                            if (tokens.Length > 3)
                            {
                                sym = null;
                                if (DataTableColumnList.TryGetValue(tokens[3], out sym))
                                {
                                    tokens[3] = "_data_table[($REGISTERS[126])][" + tokens[3] + "]";
                                }
                                newCode = "turn " + tokens[1] + " " + tokens[2] + " " + tokens[3] + " steps;";
                            }
                            else
                            {
                                newCode = "turn " + tokens[1] + " " + tokens[2] + ";";
                            }

                        }
                        else
                        {
                            sym = null;
                            if (DataTableColumnList.TryGetValue(tokens[3], out sym))
                            {
                                tokens[3] = "_data_table[($REGISTERS[126])][" + tokens[3] + "]";
                            }
                            newCode = "turn " + tokens[1] + " to " + tokens[3] + ";";
                        }
                        code = newCode.Trim();
                        break;
                    case "profile":
                        converted = true;
                        code = code.Replace("gain=", "P=");
                        code = code.Replace("zero=", "I=");
                        code = code.Replace("pole=", "D=");
                        break;
                    case "count":
                        converted = true;
                        // count lines gain an "s" prefix, so "count C1;" becomes "scount C1;". The
                        // disable, enable and reset lines below get "scount " before the whole
                        // line.
                        code = "s" + code;
                        break;
                    case "disable":
                        converted = true;
                        code = "scount " + code;
                        break;
                    case "enable":
                        converted = true;
                        code = "scount " + code;
                        break;
                    case "reset":
                        converted = true;
                        code = "scount " + code;
                        break;
                    case "rotate":
                        converted = true;
                        break;
                    case "shift":
                        converted = true;
                        break;
                    // start echoes its original line as a comment and builds an scount start
                    // statement from the second word and the up, down and reset keywords.
                    // Splitting on parentheses as well as spaces leaves empty words, which are
                    // skipped. "start C1 up abc:x" gives "scount start C1 up abc;".
                    case "start":
                        converted = true;
                        strippedCode = code.TrimEnd(';');
                        code = strippedCode;
                        tokens = strippedCode.Split(' ', ')', '(');

                        string amtor = "";
                        string gain = "";
                        string pole = "";
                        string up = "";
                        string down = "";
                        string reset = "";

                        // amtor is one shared variable, so when several keywords appear the
                        // resource word read last is the one used. Each keyword needs a word after
                        // it; one empty word between them is skipped.
                        for (int i = 2; i < tokens.Length; i++)
                        {
                            if (tokens[i].Length == 0)
                            {
                                continue;
                            }
                            if (tokens[i].Equals("up"))
                            {
                                int colon = 0;
                                if (tokens[i + 1].Length == 0)
                                {
                                    i++;
                                }
                                if (i < tokens.Length - 1)
                                    colon = tokens[i + 1].IndexOf(':');
                                // colon > 0 requires text before the ':'; otherwise the whole
                                // following word is taken as the name.
                                if (colon > 0)
                                {
                                    string temp = tokens[i + 1].Substring(colon + 1);
                                    // The name before the colon: "abc:x" gives "abc".
                                    amtor = tokens[i + 1].Substring(0, colon);
                                }
                                else
                                {
                                    amtor = tokens[i + 1];
                                }
                                up = " up ";
                            }
                            else if (tokens[i].Equals("down"))
                            {
                                int colon = 0;
                                if (tokens[i + 1].Length == 0)
                                {
                                    i++;
                                }
                                if (i < tokens.Length - 1)
                                    colon = tokens[i + 1].IndexOf(':');
                                if (colon > 0)
                                {
                                    string temp = tokens[i + 1].Substring(colon + 1);
                                    amtor = tokens[i + 1].Substring(0, colon);
                                }
                                else
                                {
                                    amtor = tokens[i + 1];
                                }
                                down = " down ";
                            }
                            else if (tokens[i].Equals("reset"))
                            {
                                int colon = 0;
                                if (tokens[i + 1].Length == 0)
                                {
                                    i++;
                                }
                                if (i < tokens.Length - 1)
                                    colon = tokens[i + 1].IndexOf(':');
                                if (colon > 0)
                                {
                                    string temp = tokens[i + 1].Substring(colon + 1);
                                    amtor = tokens[i + 1].Substring(0, colon);
                                }
                                else
                                {
                                    amtor = tokens[i + 1];
                                }
                                reset = " reset ";
                            }
                        }
                        newCode = "// " + code + "\r\nscount start " + tokens[1] + up + amtor + down + gain + reset + pole + ";";
                        code = newCode;
                        break;
                    // Unknown keywords are kept as a comment flagged for manual conversion,
                    // including the ';' and any word-operator changes already made; the inline
                    // comment is still appended after it.
                    default:
                        converted = true;
                        code = "// MUST HANDLE MANUALLY:   " + code;
                        break;
                }
                if (converted)
                {
                    thisStep = thisStep + code + comment + "\r\n";
                }
            }
            // The text after the last header is flushed into the last step and parsed, as at each
            // header.
            if (lastStep == null)
            {
                lastModule.Code.Text = thisStep;
                lastModule.Parse();
            }
            else
            {
                lastStep.Code.Text = thisStep;
                lastStep.Parse();
            }

            file.Close();
            QBMain.MainForm.setStatusMessage("");
            if (progress != null)
            {
                progress.End();
            }
            // Editor tabs opened while steps were added are closed, results becomes 1, and every
            // controller in the project is switched to the Quickstep debug optimization.
            QBMain.MainForm.closeall_EditorTabs();
            results = 1;

            foreach (ControllerResource controller in QBProject.Instance.Controllers.Nodes)
            {
                controller.Optimization = ControllerResource.optimizeTypes.optimized_Quickstep_debug;
            }
            importing = false;
        }


        /// <summary>
        /// Reads the .sym file into QSSyms, loads the optional .tab table, then turns each symbol
        /// into a project resource. The result is the number of symbols parsed, or 0 when the .sym
        /// file cannot be opened. A FormatException from Convert.ToInt32 on the first three columns
        /// is not caught here and passes to the caller.
        /// </summary>
        public int importQS_Symbols()
        {
            System.IO.StreamReader file = null;

            try
            {
                file = new System.IO.StreamReader(baseFileName + ".sym");
            }
            catch (Exception e)
            {
                return 0;
            }
            QBMain.MainForm.setStatusMessage("Import Symbols...");
            string code;
            while ((code = file.ReadLine()) != null)
            {
                string[] tokens;

                // Lines are split on spaces and tabs. Lines with fewer than four fields are
                // skipped, and fields after the fourth are ignored. "64 12 0 Ready/Run" gives a
                // Flag symbol with resource 12, named "Ready__Run" and kept in FixedSyms with its
                // original name.
                tokens = code.Split(' ', '\t').Where(x => !string.IsNullOrEmpty(x)).ToArray();
                if (tokens.Length >= 4)
                {
                    QSSymbol new_sym = new QSSymbol();
                    new_sym.type = Convert.ToInt32(tokens[0]);
                    new_sym.resource = Convert.ToInt32(tokens[1]);
                    new_sym.state = Convert.ToInt32(tokens[2]);
                    new_sym.name = tokens[3];
                    if (new_sym.name.Contains("/"))
                    {
                        new_sym.original_name = new_sym.name;
                        new_sym.name = new_sym.name.Replace("/", "__");
                        FixedSyms.Add(new_sym);
                    }
                    QSSyms.Add(new_sym);

                }

            }
            file.Close();

            // Sorting by type changes only the order of QSSyms; FixedSyms keeps file order and is
            // ordered by name length in pass two.
            QSSyms.Sort();



            // Find Table
            try
            {
                // A missing or unreadable .tab file just means there is no data table.
                file = new System.IO.StreamReader(baseFileName + ".tab");
            }
            catch (Exception e)
            {
                file = null;
            }


            if (file != null)
            {
                bool flag = true;
                while ((code = file.ReadLine()) != null)
                {

                    // Only the first line is used: it becomes data_table, the line after it is
                    // read and skipped, and an NV table variable _data_table is created at a given
                    // register. Later lines are only scanned for one starting with '}', which ends
                    // the reading.
                    if (flag)
                    {
                        data_table = code;
                        code = file.ReadLine();
                        ResourceObjectNode vnv1 = ResourceObject.NewResourceObjectNodeByType("QuickBuilder.ProjectResources.NVVariable");
                        vnv1.FriendlyName = "_data_table";
                        vnv1.ObjectStorage = ResourceObjectNode.oArray.table;
                        vnv1.Assignment = new QS2Resource(ResourceObjectNode.oType.@int, 36800, vnv1.FriendlyName);
                        ResourceNode rnode = QBProject.Instance.Document.Page.ResourceManager.getBaseFolder();
                        rnode.addUndefined(vnv1);
                        vnv1.QS2RegisterOverride = 36800;

                        flag = false;
                    }
                    else if (code.StartsWith("}"))
                    {
                        break;
                    }
                }
                file.Close();
            }
            QBMain.MainForm.setStatusMessage("Assign Symbols to Resources...");



            // Each symbol is handled in its own try block with an empty catch, so a failure while
            // creating one resource moves on to the next symbol. Types with no case here create
            // nothing.
            foreach (QSSymbol o in QSSyms)
            {
                try
                {
                    ResourceNode rnode;
                    switch (o.type)
                    {
                        case QS_TYPE_Register:
                            // A register becomes an NV variable or a plain variable, depending on
                            // NVVariable.isNVVariable for that register number. Both are bound to
                            // the symbol's register through an int QS2Resource and
                            // QS2RegisterOverride.
                            if (NVVariable.isNVVariable(ResourceObjectNode.oType.@int, o.resource))
                            {
                                ResourceObjectNode vnv = ResourceObject.NewResourceObjectNodeByType("QuickBuilder.ProjectResources.NVVariable");
                                vnv.FriendlyName = o.name;
                                vnv.Assignment = new QS2Resource(ResourceObjectNode.oType.@int, o.resource, o.name);
                                rnode = QBProject.Instance.Document.Page.ResourceManager.getBaseFolder();
                                rnode.addUndefined(vnv);
                                vnv.QS2RegisterOverride = o.resource;
                            }
                            else
                            {
                                ResourceObjectNode vuo = ResourceObject.NewResourceObjectNodeByType("QuickBuilder.ProjectResources.Variable");
                                vuo.FriendlyName = o.name;
                                vuo.Assignment = new QS2Resource(ResourceObjectNode.oType.@int, o.resource, o.name);
                                rnode = QBProject.Instance.Document.Page.ResourceManager.getBaseFolder();
                                rnode.addUndefined(vuo);
                                vuo.QS2RegisterOverride = o.resource;
                            }

                            break;
                        case QS_TYPE_Analog_Input:
                            addResource(o, "QuickBuilder.ProjectResources.AnalogInput");
                            break;
                        case QS_TYPE_Analog_Output:
                            addResource(o, "QuickBuilder.ProjectResources.AnalogOutput");
                            break;
                        case QS_TYPE_Digital_Input:
                            addResource(o, "QuickBuilder.ProjectResources.DigitalInput");
                            break;
                        case QS_TYPE_Digital_Output:
                            // Only outputs that addResource matched to an existing controller
                            // resource go into Outputs. A duplicate name makes Outputs.Add throw,
                            // which the catch below absorbs after the resource was already named.
                            if (addResource(o, "QuickBuilder.ProjectResources.DigitalOutput"))
                            {
                                Outputs.Add(o.name, o);
                            }
                            break;
                        case QS_TYPE_Flag:
                            // Flags become variables at register resource + 13200, so flag 12 sits
                            // at 13212; the description keeps the flag number.
                            ResourceObjectNode sym = ResourceObject.NewResourceObjectNodeByType("QuickBuilder.ProjectResources.Variable");
                            sym.FriendlyName = o.name;
                            sym.Description = "Flag " + o.resource;
                            sym.Assignment = new QS2Resource(ResourceObjectNode.oType.@int, o.resource + 13200, o.name);
                            rnode = QBProject.Instance.Document.Page.ResourceManager.getBaseFolder();
                            rnode.addUndefined(sym);
                            sym.QS2RegisterOverride = o.resource + 13200;
                            break;
                        case QS_TYPE_Constant:
                            // Constants become constant XVars whose value is the resource column.
                            ResourceObjectNode vuo10 = ResourceObject.NewResourceObjectNodeByType("QuickBuilder.ProjectResources.XVar");
                            vuo10.FriendlyName = o.name;
                            vuo10.Access_As = accessTypes.constant;
                            vuo10.XValue = o.resource;
                            rnode = QBProject.Instance.Document.Page.ResourceManager.getBaseFolder();
                            rnode.addUndefined(vuo10);
                            break;
                        case QS_TYPE_Step_Name:
                            // Pass two resolves Next by searching QSSyms for these step names.
                            Steps.Add(o);
                            break;
                        case QS_TYPE_Unknown_Step_Name:
                            StepsUnknown.Add(o);
                            break;
                        case QS_TYPE_Stepper:
                            // Steppers and servos both become Axis resources; only servos lead the
                            // source import to load the motion library.
                            Stepper.Add(o);
                            addResource(o, "QuickBuilder.ProjectResources.Axis");
                            break;
                        case QS_TYPE_Servo:
                            Servo.Add(o);
                            addResource(o, "QuickBuilder.ProjectResources.Axis");
                            break;
                        case QS_TYPE_Counter:
                            Counter.Add(o);
                            // Counters become variables at their own register.
                            ResourceObjectNode vuo5 = ResourceObject.NewResourceObjectNodeByType("QuickBuilder.ProjectResources.Variable");
                            vuo5.FriendlyName = o.name;
                            vuo5.Assignment = new QS2Resource(ResourceObjectNode.oType.@int, o.resource, o.name);
                            rnode = QBProject.Instance.Document.Page.ResourceManager.getBaseFolder();
                            rnode.addUndefined(vuo5);
                            vuo5.QS2RegisterOverride = o.resource;
                            break;
                        case QS_TYPE_Data_table_column:
                            // A column name is recorded for the store and turn rewrites, and also
                            // defined as a constant equal to its resource value, which is the
                            // second index in the _data_table references.
                            DataTableColumnList.Add(o.name, o);
                            ResourceObjectNode vuo6 = ResourceObject.NewResourceObjectNodeByType("QuickBuilder.ProjectResources.XVar");
                            vuo6.FriendlyName = o.name;
                            vuo6.Access_As = accessTypes.constant;
                            vuo6.XValue = o.resource;
                            rnode = QBProject.Instance.Document.Page.ResourceManager.getBaseFolder();
                            rnode.addUndefined(vuo6);
                            break;
                        case QS_TYPE_Display:
                            // Displays and thumb wheels only get an undefined resource carrying
                            // the name.
                            ResourceObjectNode vuo7 = ResourceObject.NewResourceObjectNodeByType("QuickBuilder.ProjectResources.UndefinedResource");
                            vuo7.FriendlyName = o.name;
                            rnode = QBProject.Instance.Document.Page.ResourceManager.getBaseFolder();
                            rnode.addUndefined(vuo7);
                            break;
                        case QS_TYPE_Thumb_Wheel:
                            ResourceObjectNode vuo8 = ResourceObject.NewResourceObjectNodeByType("QuickBuilder.ProjectResources.UndefinedResource");
                            vuo8.FriendlyName = o.name;
                            rnode = QBProject.Instance.Document.Page.ResourceManager.getBaseFolder();
                            rnode.addUndefined(vuo8);
                            break;
                    }

                }
                catch (Exception ee) { }
            }
            QBMain.MainForm.setStatusMessage("");
            return QSSyms.Count;
        }

        /// <summary>
        /// Binds a symbol to a controller resource of the given type name. A resource matches when
        /// the text of its LogicalName from the first space onward parses as an integer equal to
        /// the symbol's resource, so "Input 7" matches resource 7. An unnamed match takes the
        /// symbol's name. A named match is cloned, and the clone takes the name. With no match, a
        /// new resource is created in the base folder and the symbol goes to QSUnassigned. The
        /// result is true only when a match was found.
        /// </summary>
        bool addResource(Quickstep.QSSymbol objectNode, string type)
        {
            ResourceObjectNode selectedNode = null;
            int same = 0;

            ResourceNode rnode;

            foreach (ResourceObjectNode node in QBProject.Instance.Controllers.ResObjCollection)
            {
                // Types are compared by full runtime name, which is why callers pass strings such
                // as "QuickBuilder.ProjectResources.DigitalInput".
                string ntype = node.GetType().ToString();
                if (ntype.Equals(type))
                {
                    int i = node.LogicalName.IndexOf(" ");
                    int num;
                    if (i >= 0)
                    {
                        if (int.TryParse(node.LogicalName.Substring(i), out num))
                        {
                            if (num == objectNode.resource)
                            {
                                if (node.FriendlyName.Length == 0)
                                {
                                    node.FriendlyName = objectNode.name;
                                    same = 1;
                                    selectedNode = node;
                                    // For digital inputs and outputs, a state of 1 makes
                                    // ActiveState false and any other state makes it true.
                                    if (ntype.Equals("QuickBuilder.ProjectResources.DigitalInput"))
                                    {
                                        if (objectNode.state == 1)
                                        {
                                            selectedNode.ActiveState = false;
                                        }
                                        else
                                        {
                                            selectedNode.ActiveState = true;
                                        }
                                    }
                                    else if (ntype.Equals("QuickBuilder.ProjectResources.DigitalOutput"))
                                    {
                                        if (objectNode.state == 1)
                                        {
                                            selectedNode.ActiveState = false;
                                        }
                                        else
                                        {
                                            selectedNode.ActiveState = true;
                                        }
                                    }
                                    // The loop stops at the first match, so at most one resource
                                    // is named or cloned per symbol.
                                    break;
                                }
                                else
                                {
                                    // A resource that already carries a name keeps it; a clone
                                    // with the same logical name takes the new name instead.
                                    selectedNode = (ResourceObjectNode)node.Clone();
                                    selectedNode.FriendlyName = objectNode.name;
                                    selectedNode.LogicalName = node.LogicalName;
                                    same = 1;

                                    if (ntype.Equals("QuickBuilder.ProjectResources.DigitalInput") || ntype.Equals("QuickBuilder.ProjectResources.DigitalOutput"))
                                    {
                                        if (objectNode.state == 1)
                                        {
                                            selectedNode.ActiveState = false;
                                        }
                                        else
                                        {
                                            selectedNode.ActiveState = true;
                                        }
                                    }

                                    if (ntype.Equals("QuickBuilder.ProjectResources.DigitalOutput"))
                                    {
                                        node.Parent.Nodes.IndexOf(node);
                                        // The original's index is used as the insert position, so
                                        // the clone lands directly before the original in its
                                        // parent folder.
                                        node.Parent.Nodes.Insert(node.Parent.Nodes.IndexOf(node), selectedNode);
                                    }
                                    else
                                    {
                                        node.Parent.Nodes.IndexOf(node);
                                        node.Parent.Nodes.Insert(node.Parent.Nodes.IndexOf(node), selectedNode);
                                    }

                                    // Make sure new node is proxied in the ViewManager
                                    QuickBuilder.ProjectResources.ViewManager.addProxyNode(selectedNode);

                                    // Force re-numbering of the parent folder
                                    ProjectResources.ResourceObjectNode.renumberParentCollection(node);

                                    break;
                                }
                            }
                        }
                    }
                }
            }

            if (same == 0)
            {
                // The new resource gets the same int register binding as other symbols. For
                // digital I/O only a state of 1 is applied, as ActiveState false; other states
                // leave the default.
                selectedNode = ResourceObject.NewResourceObjectNodeByType(type);
                selectedNode.FriendlyName = objectNode.name;
                selectedNode.Assignment = new QS2Resource(ResourceObjectNode.oType.@int, objectNode.resource, objectNode.name);
                rnode = QBProject.Instance.Document.Page.ResourceManager.getBaseFolder();
                selectedNode.QS2RegisterOverride = objectNode.resource;

                string ntype = selectedNode.GetType().ToString();
                if (ntype.Equals("QuickBuilder.ProjectResources.DigitalInput") || ntype.Equals("QuickBuilder.ProjectResources.DigitalOutput"))
                {
                    if (objectNode.state == 1)
                    {
                        selectedNode.ActiveState = false;
                    }
                }


                rnode.addUndefined(selectedNode);
                QSUnassigned.Add(objectNode);
            }

            if (same > 0)
            {
                return (true);

            }
            return (false);
        }

        /// <summary>
        /// Reports whether a value can be read as a number. null and DateTime give false, boxed
        /// numeric types and bool give true, and anything else is converted to a string and tried
        /// with Double.TryParse. The callers pass string tokens, so "3" and "2.5" count as numeric
        /// while "goto" does not.
        /// </summary>
        public static bool isNumeric(object Expression)
        {
            if (Expression == null || Expression is DateTime)
            {
                return false;
            }
            if (Expression is short || Expression is int || Expression is long || Expression is decimal || Expression is float || Expression is double || Expression is bool)
            {
                return true;
            }

            // The TryParse method does not generate an exception if the conversion fails.
            double retNum;
            string text = Expression as string;
            if (text == null)
            {
                text = Expression.ToString();
            }
            return Double.TryParse(text, out retNum);
        }
    }
}
