/*
 * Holds the one open project: the project and resource trees shown in the main form, the selected
 * controller and page, print settings, notes and the step-name dictionary. It also drives parsing,
 * translation and publishing over the controller pages. Parsing and translation walk every
 * controller node's pages and recurse into nested diagram collections. Translation may run on a
 * thread-pool worker that reports through a progress window and saves its messages in a list,
 * which is copied into the error store on the calling thread afterward. Publishing checks each
 * eligible controller over telnet, uploads its files by FTP and starts it over telnet. The Task
 * and Event Editor support builds one text editor per task and copies edited step text back into
 * the diagram objects through named bookmarks.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using QuickBuilder.Project;
using QuickBuilder.SFC;
using QuickBuilder.ProjectResources;
using QuickBuilder.QS;
using static QuickBuilder.QS.QS4Translate;
using QuickBuilder.Util;
using Northwoods.Go;
using System.Collections;
using System.Diagnostics;
using LorsaLia;
using System.Drawing;
using System.Drawing.Printing;
using Infragistics.Win.UltraWinTree;
using ActiproSoftware.SyntaxEditor;
using System.Threading;

namespace QuickBuilder
{
    /// <summary>
    /// Objects of this class are created only through NewInstance, because the constructor is
    /// private. Callers then store the result in Instance, and that setter disposes the project
    /// that was there before. All tree setters below attach their nodes under ProjectRoot, so the
    /// root must exist before any of them runs.
    /// </summary>
    public class QBProject: IDisposable
    {
        /// <summary>
        /// Backing field of Instance, null until a project is assigned. The publish code reads the
        /// project path through this field rather than through this, so it always uses whichever
        /// project is current.
        /// </summary>
        private static QBProject _project = null;

        #region Private Members
        /// <summary>
        /// Root node of the entire project
        /// </summary>
        private ProjectNode projectroot;

        /// <summary>
        /// Root node of the entire resource views
        /// </summary>
        private ResourceNode resourceroot;
        
        /// <summary>
        /// Node that contains all controller pages 
        /// </summary>
        private ProjectNode pages;

        /// <summary>
        /// Node that contains the unassigned, scratch and network pad pages
        /// </summary>
        private ProjectNode upages;
        
        /// <summary>
        /// Node that contains all documentation 
        /// </summary>
        private ProjectNode docpages;

        /// <summary>
        /// Node that contains all debug 
        /// </summary>
        private ProjectNode debugpages;

        /// <summary>
        /// Node that contains all constants 
        /// </summary>
        private ProjectNode constants;

        /// <summary>
        /// Node that contains the scratchpad page
        /// </summary>
        private SFCPageNode scratchpage;
        /// <summary>
        /// Node that contains the network page
        /// </summary>
        private SFCPageNode networkpage;

        /// <summary>
        /// Controllers node (maybe Unassigned)
        /// </summary>
        private ResourceNode controllers;

        /// <summary>
        /// The current active document.
        /// </summary>
        private IVDocument selectedDocument;
        
        /// <summary>
        /// Unassigned resources
        /// </summary>
        private ResourceNode uresources;

        /// <summary>
        /// Printer page settings, created fresh in init and handed to the page-settings config
        /// item. Callers get it read-only through PageSettings.
        /// </summary>
        private PageSettings pageSettings;

        /// <summary>
        /// Full path of the saved project file, null until the project is saved. TranslateAll
        /// refuses to run while it is null, and publishing builds the per-controller output folder
        /// from it.
        /// </summary>
        private string projectname;

        /// <summary>
        /// Always assigned together with pagename by the SelectedPage setter, never directly, so
        /// the two stay in step.
        /// </summary>
        private SFCPageNode selectedPage;
        /// <summary>
        /// The selected controller node. Through controllername, its text decides which
        /// controller's pages the editor and lookup methods scan.
        /// </summary>
        private ProjectNode selectedController;
        /// <summary>
        /// Page text captured when SelectedPage is assigned. Unlike controllername, it keeps the
        /// old text if the page is renamed later.
        /// </summary>
        private string pagename;
        // the selected controller's name as its pages show it now, so a rename follows
        private string controllername { get { return selectedController == null ? null : selectedController.Text; } }
        /// <summary>
        /// Backing field for IgnoreUndefinedReferences; it starts as false in a new project.
        /// </summary>
        private bool ignoreUndefinedReferences;

        public bool edited = false;

        /// <summary>
        /// Page dimensions for printing preview/printing/pdf.
        /// </summary>
        private QuickBuilder.Configuration.ReportConfiguration reportConfiguration;
        
        /// <summary>
        /// Page settings configuration object
        /// </summary>
        private ConfigGridItemPageSettings configGridItemPageSettings = null;
        
        /// <summary>
        /// "hints" for translating from StepNumber to StepName in QS2 code
        /// human interface is now via StepName.#
        /// based upon XML file created during EVERY compile (QS4...)
        /// </summary>
        private SerializableDictionary<int, string> stepdictionary;

        // Notes data table (user, creation date and text)
        private System.Data.DataTable notes;

        #endregion

        /// <summary>
        /// Set to false when publishing to a controller fails.
        /// </summary>
        private bool publishOK;

        #region  Public Properties

        /// <summary>
        /// List of editors (tasks) used in Task & Event Editor.
        /// </summary>
        public static ArrayList editorTaskSet;
        /// <summary>
        /// Scratch buffer used only by loadObject to hold the text of the object being loaded.
        /// Every branch overwrites it, so it carries nothing from one call to the next.
        /// </summary>
        private string allCode;

        /// <summary>
        /// Active Task Editor
        /// </summary>
        private editorTask activeEditor;

        /// <summary>
        /// Active Task Editor key traker
        /// </summary>
        private string activeEditorKey;

        /// <summary>
        /// Root node in the Task List Tree in the Task and Event Editor dialog.
        /// </summary>
        private UltraTreeNode RootNode;
        /// <summary>
        /// The step node most recently added by loadObject. The same field is reused for the vars
        /// heading of an MSB.
        /// </summary>
        private UltraTreeNode ChildNode;
        /// <summary>
        /// Group headings of the task tree. loadObject creates each one the first time an object of
        /// that kind appears, and loadEditor resets all four to null so every load builds fresh
        /// headings in the cleared tree.
        /// </summary>
        private UltraTreeNode RootMSB;
        private UltraTreeNode RootTASK;
        private UltraTreeNode RootFUNCTION;
        private UltraTreeNode RootEVENT;
        /// <summary>
        /// Informational messages gathered by the translation worker. TranslateAll replaces the
        /// list before each run and copies its entries into the error store only after the worker
        /// has finished.
        /// </summary>
        List<QS4ErrorInfo> messages = new List<QS4ErrorInfo>();
        /// <summary>
        /// Readonly, so it can be set only in the constructor. When true, translation runs on the
        /// calling thread with a null callback instead of on a pool thread with a progress window.
        /// </summary>
        readonly bool translateOnTheFly;
        /// <summary>
        /// Readonly as well, and set under the same condition as translateOnTheFly.
        /// </summary>
        readonly bool publishOnTheFly;
        /// <summary>
        /// Result of the last runProcess call. The output handlers append to its streams and the
        /// exit code is written when the process ends, so each call overwrites the previous result.
        /// </summary>
        QS.ProcessResult pr = new QS.ProcessResult();

       
        /// <summary>
        /// init builds the trees first. The two flags are set here and not in init because readonly
        /// fields can only be assigned in a constructor.
        /// </summary>
        private QBProject()
        {
            init();
            // Translate on the calling thread when running inside Visual Studio.
            if (QBMain.MainForm.insideVisualStudio)
            {
                translateOnTheFly = true;
                publishOnTheFly = true;
            }
        }
        /// <summary>
        /// Builds the empty project trees and settings.
        /// </summary>
        private void init()
        {
            // Make sure initialization is dispatched to main/UI thread.
            if ( QBMain.MainForm.InvokeRequired )
            {
                // Re-enters init on the UI thread and returns. As a result, the body below only
                // ever runs on the thread that owns the main form's controls.
                QBMain.MainForm.Invoke(new MethodInvoker(init));
                return;
            }
            // Order matters. Every group setter below adds its node to ProjectRoot, so the root
            // must exist first. ScratchPage and NetworkPage add themselves under UnassignedPages,
            // so that group must be set before them. The UnassignedPages group has no children
            // yet, so its setter does not pick a scratchpad itself.
            ProjectRoot = new ProjectNode("QuickBuilder");
            Pages = new ProjectNode("Project Pages");
            UnassignedPages = new ProjectNode("Unassigned Project Pages");
            ScratchPage = new SFCPageNode("Scratchpad");
            NetworkPage = new SFCPageNode("Networkpad");
            DocPages = new ProjectNode("Documentation");
            DebugPages = new ProjectNode("Debug");
            Constants = new ProjectNode("Constants");
            Constants.Visible = false;
            // Expands the new root while it is still detached. The main form's tree gets the root
            // a few lines below.
            projectroot.ExpandAll();

            // The resource root is assigned to the field directly rather than through
            // ResourceRoot. The controller and unassigned resource nodes are created here but are
            // not added under it.
            resourceroot = new ResourceNode("Resources");
            resourceroot.Override.NodeAppearance.Image = 0;

            controllers = new ResourceNode(ResourceNode.NodeTypeEnum.controller_root);
            uresources = new ResourceNode(ResourceNode.NodeTypeEnum.unassigned_root);

            // Starts with an empty step-name dictionary, so lookupQS2Step returns '?' names until
            // a dictionary is loaded.
            QS2StepDictionary = new SerializableDictionary<int, string>();

            // Replaces whatever the main form's two trees held from a previous project with the
            // new roots.
            QBMain.MainForm.projTree.Nodes.Clear();
            QBMain.MainForm.projTree.Nodes.Add(projectroot);
            QBMain.MainForm.resTree.Nodes.Clear();
            QBMain.MainForm.resTree.Nodes.Add(resourceroot);

            // Resets the views and shows this project in the default view. Both trees are then
            // expanded, but only nodes that have children.
            ViewManager.initializeViews();
            ViewManager.changeToDefaultView(this);
            QBMain.MainForm.projTree.ExpandAll(Infragistics.Win.UltraWinTree.ExpandAllType.OnlyNodesWithChildren);
            QBMain.MainForm.resTree.ExpandAll(Infragistics.Win.UltraWinTree.ExpandAllType.OnlyNodesWithChildren);

            // A fresh PageSettings object and report configuration for every new project.
            pageSettings = new PageSettings();
            reportConfiguration = new QuickBuilder.Configuration.ReportConfiguration();

            // Set up the page settings editor item (display)
            // Added TRY since the users setup may not have a defined printer
            try { configGridItemPageSettings = new ConfigGridItemPageSettings(pageSettings); }
            catch ( Exception ) { configGridItemPageSettings = null; QBMain.Error("No printer installed or default printer has problem (unsupported or network issue)."); }

            // Clearing both selections also clears pagename. After this, PageName and
            // ControllerName both return null.
            SelectedPage = null;
            SelectedController = null;

            // Goes through the Notes setter with a new, non-null table, which also hands that
            // table to any open notes window.
            Notes = newNotesDataTable();

            // Disable task switching
            QBMain.MainForm.utm.Tools["Publish and Run All"].SharedProps.Enabled = false;

        }

        /// <summary>
        /// Creates a new, empty project
        /// </summary>
        /// <returns></returns>
        public static QBProject NewInstance()
        {
            // Each call builds a whole new project, and init clears and refills the main form's
            // trees, so the result should then be stored in Instance.
            return new QBProject();
        }

        /// <summary>
        /// The current project. Assigning a value first disposes the project held before, including
        /// when the new value is that same object.
        /// </summary>
        public static QBProject Instance
        {
            get { return _project; }
            set
            {
                // Null-checked so that the first assignment, when no project exists yet, disposes
                // nothing.
                if (_project != null)
                {
                    // Get rid of current project and all of it's artifacts.
                    _project.Dispose();
                }
                _project = value;
            }
        }

        /// <summary>
        /// Releases both tree roots through their own dispose methods, then forces a garbage
        /// collection right away.
        /// </summary>
        public void Dispose()
        {
            projectroot.dispose();
            resourceroot.dispose();
            System.GC.Collect();
        }

        /// <summary>
        /// Builds an empty notes table named QBNotes with three columns: User as a string, Created
        /// as a DateTime and Notes as a string.
        /// </summary>
        public static System.Data.DataTable newNotesDataTable()
        {
            System.Data.DataTable dt = new System.Data.DataTable("QBNotes");
            dt.Columns.Add("User",typeof(string));
            dt.Columns.Add("Created",typeof(DateTime));
            dt.Columns.Add("Notes",typeof(string));
            return dt;
        }
        #endregion

        #region Public Project Access

        /// <summary>
        /// Holds the full path of the project file; null means the project has not been saved.
        /// </summary>
        public string ProjectName
        {
            get { return projectname; }            
            set { projectname = value; }
        }
        /// <summary>
        /// Returns only the file name after the last directory separator. A name without a
        /// separator is returned whole, and a null or empty name gives an empty string. For
        /// example, a path whose last separator is followed by Line1.qbp gives Line1.qbp.
        /// </summary>
        public string ProjectNameShort
        {
            get 
            {
                if (projectname == null) return "";
                if (projectname.Length == 0) return "";
                int pos = projectname.LastIndexOf(Path.DirectorySeparatorChar);
                if (pos < 0) return projectname;
                return projectname.Substring(pos + 1);
            }
        }

        /// <summary>
        /// Entire project (node) contents
        /// </summary>
        public ProjectNode Pages
        {
            get { return pages; }
            set 
            {
                // Removes the previous page group from the root before adding the new one, so the
                // root never holds two. The new group is appended at the end of the root's
                // children.
                if (pages != null)
                {
                    ProjectRoot.Nodes.Remove(pages);
                }
                pages = value;
                ProjectRoot.Nodes.Add(pages);
                pages.Override.NodeAppearance.Image = 1;
            }
        }

        /// <summary>
        /// The text captured at selection time, or null when no page is selected.
        /// </summary>
        public string PageName
        {
            get { return pagename; }
        }
        /// <summary>
        /// Assigning null clears both the page and its captured name.
        /// </summary>
        public SFCPageNode SelectedPage
        {
            get { return selectedPage; }
            set
            {
                selectedPage = value;
                pagename = value==null ? null : value.Text;
            }
        }
        /// <summary>
        /// Read live from the selected controller node's Text, so it follows a rename of that node.
        /// </summary>
        public string ControllerName
        {
            get { return controllername; }
        }
        /// <summary>
        /// Stores only the node itself. ControllerName reads the node's Text on every call.
        /// </summary>
        public ProjectNode SelectedController
        {
            get { return selectedController; }
            set
            {
                selectedController = value;
            }
        }
        /// <summary>
        /// The controller resource root that resolveProjectPageGUIDs resolves against.
        /// </summary>
        public ResourceNode Controllers
        {
            get { return controllers; }
            set { controllers = value; }
        }

        /// <summary>
        /// The setter only swaps the field and its image. The main form's project tree keeps the
        /// node that init added, and the group setters add their nodes to whatever root is current.
        /// </summary>
        public ProjectNode ProjectRoot
        {
            get { return projectroot; }
            set 
            { 
                projectroot = value;
                projectroot.Override.NodeAppearance.Image = 0;
            }
        }
        /// <summary>
        /// Holds the unassigned-resources root node created in init.
        /// </summary>
        public ResourceNode UnassignedResources
        {
            get { return uresources; }
            set { uresources = value; }
        }

        /// <summary>
        /// Replaces the scratchpad under UnassignedPages, initializes its view and makes its
        /// document the active document. UnassignedPages must already be set, because the node is
        /// added to it.
        /// </summary>
        public SFCPageNode ScratchPage
        {
            get { return scratchpage; }
            set
            {
                // Only a scratchpad that is actually a child of the current group is removed
                // before the new one is added.
                if (scratchpage != null && UnassignedPages.Nodes.Contains(scratchpage))
                {
                    UnassignedPages.Nodes.Remove(scratchpage);
                }
                scratchpage = value;
                UnassignedPages.Nodes.Add(scratchpage);
                scratchpage.Override.NodeAppearance.Image = 3;
                scratchpage.initView(this);
                selectedDocument = scratchpage.getDocument();
            }
        }
        /// <summary>
        /// Works like ScratchPage but initializes a network view. Since init sets this page last,
        /// the network page's document ends up as the active document.
        /// </summary>
        public SFCPageNode NetworkPage
        {
            get { return networkpage; }
            set
            {
                if (networkpage != null && UnassignedPages.Nodes.Contains(networkpage))
                {
                    UnassignedPages.Nodes.Remove(networkpage);
                }
                networkpage = value;
                UnassignedPages.Nodes.Add(networkpage);
                networkpage.Override.NodeAppearance.Image = 3;
                networkpage.initNetworkView(this);
                selectedDocument = networkpage.getDocument();
            }
        }
        /// <summary>
        /// The active document, changed directly by this setter or as a side effect of assigning
        /// ScratchPage or NetworkPage.
        /// </summary>
        public IVDocument Document
        {
            get { return selectedDocument; }
            set { selectedDocument = value; }
        }

        /// <summary>
        /// Swaps the unassigned group under the root. When the new group already has children, its
        /// first child is taken as the scratchpad, which runs the ScratchPage setter and makes that
        /// page the active document. That first child must be an SFCPageNode, or the cast throws.
        /// </summary>
        public ProjectNode UnassignedPages
        {
            get { return upages; }
            set
            {
                if (upages != null && projectroot.Nodes.Contains(upages))
                {
                    projectroot.Nodes.Remove(upages);
                }
                upages = value;
                projectroot.Nodes.Add(upages);
                upages.Override.NodeAppearance.Image = 2;
                // Make sure the scratchpad variable gets set to the page
                if (upages.Nodes.Count > 0)
                {
                    ScratchPage = (SFCPageNode) upages.Nodes[0];
                }
            }
        }

        /// <summary>
        /// Selected by TranslateAll before translation starts.
        /// </summary>
        public ResourceNode ResourceRoot
        {
            get { return resourceroot; }
            set { resourceroot = value; }
        }

        /// <summary>
        /// Backing field is false in a new project.
        /// </summary>
        public bool IgnoreUndefinedReferences
        {
            get { return ignoreUndefinedReferences; }
            set { ignoreUndefinedReferences = value; }
        }

        /// <summary>
        /// Gets printer page dimensions configuration
        /// </summary>
        public PageSettings PageSettings
        {
            // The same object that init passed to the page-settings config item.
            get { return pageSettings; }
        }

        /// <summary>
        /// Gets configuration items used in the configuration page
        /// </summary>
        public ConfigGridItem[] PrintConfiguration
        {
            // Builds a new two-item array on every call, with the report configuration first. The
            // second entry is null when init could not create the page-settings item.
            get
            {
                return new ConfigGridItem[]
				{
					reportConfiguration, 
					configGridItemPageSettings
				};
            }
        }

        /// <summary>
        /// Null when no printer setup was available while init ran.
        /// </summary>
        public ConfigGridItemPageSettings ConfigGridItemPageSettings
        {
            get { return configGridItemPageSettings; }
        }
        /// <summary>
        /// Gets configuration items used in the configuration page
        /// </summary>
        public Configuration.ReportConfiguration ReportConfiguration
        {
            // Replaceable from outside; PrintConfiguration always returns the value held here at
            // the time of the call.
            get { return reportConfiguration; }

            set { reportConfiguration = value; }
        }

        /// <summary>
        /// A null value is replaced by a fresh Documentation node, so the property is never null
        /// after it has been assigned. Children are kept sorted in ascending order.
        /// </summary>
        public ProjectNode DocPages
        {
            get { return docpages; }
            set
            {
                if ( value == null ) value = new ProjectNode("Documentation");
                if (docpages != null)
                {
                    ProjectRoot.Nodes.Remove(docpages);
                }
                docpages = value;
                ProjectRoot.Nodes.Add(docpages);
                docpages.Override.NodeAppearance.Image = 11;
                docpages.Nodes.Override.Sort = SortType.Ascending;
            }
        }

        /// <summary>
        /// Same pattern as DocPages: null becomes a fresh Debug node, the old one is swapped out of
        /// the root, and children are sorted ascending.
        /// </summary>
        public ProjectNode DebugPages
        {
            get { return debugpages; }
            set
            {
                if ( value == null ) value = new ProjectNode("Debug");
                if (debugpages != null)
                {
                    ProjectRoot.Nodes.Remove(debugpages);
                }
                debugpages = value;
                ProjectRoot.Nodes.Add(debugpages);
                debugpages.Override.NodeAppearance.Image = 19;
                debugpages.Nodes.Override.Sort = SortType.Ascending;
            }
        }

        /// <summary>
        /// Same pattern again, except that the node is always hidden after assignment, whatever
        /// value was passed.
        /// </summary>
        public ProjectNode Constants
        {
            get { return constants; }
            set
            {
                if ( value == null ) value = new ProjectNode("Constants");
                if (constants != null)
                {
                    ProjectRoot.Nodes.Remove(constants);
                }
                constants = value;
                ProjectRoot.Nodes.Add(constants);
                constants.Override.NodeAppearance.Image = 21;
                constants.Nodes.Override.Sort = SortType.Ascending;
                constants.Visible = false;
            }
        }

        /// <summary>
        /// Null is replaced by an empty dictionary, so lookupQS2Step can always query it.
        /// </summary>
        public SerializableDictionary<int, string> QS2StepDictionary
        {
            get { return stepdictionary; }
            set
            {
                if (value == null) value = new SerializableDictionary<int, string>();
                stepdictionary = value;
            }
        }

        /// <summary>
        /// Null clears the rows of the current table and keeps that table, rather than dropping it.
        /// In either case, every notes window owned by the main form is pointed at the resulting
        /// table.
        /// </summary>
        public System.Data.DataTable Notes
        {
            get { return notes; }
            set 
            { 
                // Null resets to zero...
                if (value == null)
                {
                    notes.Rows.Clear();
                    value=notes;
                }

                notes = value; 
                foreach (Form ff in QBMain.MainForm.OwnedForms)
                {
                    if (ff is QBNotes)
                    {
                        (ff as QBNotes).setDataTable(notes);
                    }
                }
            }
        }

        /// <summary>
        /// Every child of Pages is cast to ControllerNode without a check. Each controller then
        /// resolves its GUID reference against the Controllers resource node.
        /// </summary>
        public void resolveProjectPageGUIDs()
        {
            for ( int i = 0; i < pages.Nodes.Count; i++ )
            {
                ControllerNode ctlr = (ControllerNode) pages.Nodes[i];
                ctlr.resolveGUID(Controllers);
            }
        }


        /// <summary>
        /// Only repaints the project view; no data changes here.
        /// </summary>
        public void NotifyPageSettingsChange()
        {
            // force re-paint of project tree, so that controller names are refreshed
            QBMain.MainForm.projView.Invalidate();
        }

        /// <summary>
        /// Takes the part before the first '.' as the step number and looks up its name. For
        /// example, "12.3" becomes key 12 and returns the stored name, or "?12" if key 12 is
        /// missing. Text that does not parse as a number is returned after a '?', so "abc" gives
        /// "?abc". A dot in position 0 is not stripped, so ".5" gives "?.5".
        /// </summary>
        public string lookupQS2Step(string step)
        {
            // If step Name has decimal point we need to strip it off
            // to look up in the dictionary
            int pos = step.IndexOf('.');
            if (pos > 0) step = step.Substring(0, pos);
            int key;
            string value;
            if (Int32.TryParse(step, out key))
            {
                if (QS2StepDictionary.TryGetValue(key, out value))
                {
                    return value;
                }
            }
            return "?" + step;
        }

        #endregion 

        #region Public Methods

        /// <summary>
        /// Parse all pages and report their errors.
        /// </summary>
        public void ParseAll()
        {
            // Clears all stored errors first, so the errors left afterward are exactly those this
            // re-parse reports.
            QS4ErrorDS.Instance.ClearErrors();
            work_ParseAll();
        }


        /// <summary>
        /// Local helper method, not to be accessed outside this object.
        /// </summary>
        private void work_ParseAll()
        {
            // Parse and report all errors for all pages.
            for (int k = 0; k < pages.Nodes.Count; k++)
            {
                // Walks each controller's pages first, then the unassigned pages. Every diagram
                // object is parsed at any nesting depth, and pages with no loaded document are
                // skipped.
                ControllerNode ctlr = (ControllerNode)pages.Nodes[k];
                foreach (SFCPageNode page in ctlr.Nodes)
                {
                    IVDocument doc = page.getDocument();
                    if (doc == null) continue;
                    Northwoods.Go.GoDocument col = doc.Document;
                    // Parse all the text of both byref and text types.
                    ParseGoCollection(col, page);
                }
            }
            for (int k = 0; k < upages.Nodes.Count; k++)
            {
                foreach (SFCPageNode page in upages.Nodes)
                {
                    IVDocument doc = page.getDocument();
                    if (doc == null) continue;
                    Northwoods.Go.GoDocument col = doc.Document;
                    // Parse all the text of both byref and text types.
                    ParseGoCollection(col, page);
                }
            }
        }

        private static void ParseGoCollection(Northwoods.Go.IGoCollection col, SFCPageNode page)
        {
            // Recursive descent. SFCBase objects parse their own text, other collections are
            // searched further, and anything else is ignored. An SFCBase that is also a collection
            // is parsed, but its children are not visited.
            foreach (GoObject go in col)
            {
                if ((go is SFCBase))
                {
                    (go as SFCBase).Parse();
                }
                else if (go is IGoCollection)
                {
                    // Go through the nested collections
                    ParseGoCollection(go as IGoCollection, page);
                }
            }
        }

        /// <summary>
        /// Sanity checks, parse, and report all errors for all pages.
        /// Translate all robot controller pages.
        /// </summary>
        /// <returns></returns>
        public bool TranslateAll()
        {
            // Runs the pre-checks, then the translation, then reports the elapsed time. Returns
            // true only when translation produced no errors and the first controller node has
            // AutoSaveProject set. Every failed pre-check returns false and disables the publish
            // tool.
            bool retValue = false;

            // Record time at beginning of process for debug error window.
            DateTime timeT0 = DateTime.Now;

            // Make sure we need the right version of QuickBuilder.Support
            if (QBMain.MainForm.QuickBuilderSupportDirectory == null)
            {
                QBMain.Error(QBMain.MainForm, "'QuickBuilder Support' is not installed.\n'QuickBuilder Support' must be installed to translate a QuibkBuilder project.");
                QBMain.MainForm.utm.Tools["Publish and Run All"].SharedProps.Enabled = false;
                return retValue;
            }
            // The installed support date must be at least the minimum set in QBRequirements;
            // otherwise translation stops before any page is touched.
            if (QBMain.MainForm.QuickBuilderSupportDate < QBRequirements.MinQBSupportDate)
            {
                QBMain.Error(QBMain.MainForm, "This version of QuickBuilder requires a newer version of 'QuickBuilder Support' to be installed.\nPlease update to a newer version of 'QuickBuilder Support'.");
                QBMain.MainForm.utm.Tools["Publish and Run All"].SharedProps.Enabled = false;
                return retValue;
            }
            // Make sure project has been saved before attempting to translate.
            if (ProjectName == null)
            {
                QBMain.Error(QBMain.MainForm, "Cannot translate a project that hasn't been saved.\nPlease save the project and translate again.");
                QBMain.MainForm.utm.Tools["Publish and Run All"].SharedProps.Enabled = false;
                return retValue;
            }
            // Make sure there are no errors
            QS4ErrorDS.Instance.ClearTranslationErrors();
            // After translation errors are cleared, only parse errors remain. Just the first
            // stored error decides the outcome. If it lies on the scratchpad page, the user may
            // choose to ignore it, which clears that object's errors and lets translation go on.
            // Any other first error blocks translation, and the message shows its page, object and
            // text.
            if (QS4ErrorDS.Instance.ErrorsExist())
            {
                object errorObject;
                string where = "";
                int i = QS4ErrorDS.Instance.Count;
                bool scrpad = false ;
                bool errorfound = false ;
                for (int j = 0; j != i; j++)
                {
                    errorObject = QS4ErrorDS.Instance[j].errorObject;
                    // errorObject is cast to SFCBase without a check. The scratchpad page is
                    // recognised by its qualified page name.
                    if ((errorObject as SFCBase).Page.QualifiedName.Equals("[Scratchpad]"))
                    {
                        // Allow user to continue (ignore all errors in scratchpad)
                        if (scrpad)
                            continue ;
                        where = (errorObject as SFCBase).Page.QualifiedName + "." + (errorObject as SFCBase).FullName ;
                        DialogResult result = QBMain.getYesNo("One or more errors exists in Scratchpad page (" + where + "), ignore all and continue?\n(Once ignored Scratchpad page will not report existing errors until exit QB, new will be reported)" );
                        if ( result == DialogResult.No )
                        {
                            QBMain.MainForm.utm.Tools["Publish and Run All"].SharedProps.Enabled = false;
                            return retValue;
                        }
                        scrpad = true ;
                        // Only this one object's errors are removed; the rest of the error store
                        // is left as it was.
                        QS4ErrorDS.Instance.ClearErrorsForObject(errorObject);
                        break;
                    }
                    where = "[" + (errorObject as SFCBase).Page.ToString() + "]." + (errorObject as SFCBase).FullName + "\n" + QS4ErrorDS.Instance[j].Message;
                    errorfound = true;
                    break;
                }
                if (errorfound)
                {
                    QBMain.Error(QBMain.MainForm, "Cannot translate when a syntax error exists.\nPlease correct any errors before translating.\nFirst error in:  " + where);
                    QBMain.MainForm.utm.Tools["Publish and Run All"].SharedProps.Enabled = false;
                    return retValue;
                }
            }
            QS4ErrorDS.Instance.ClearTranslationErrors();

            // Need to stop translator if controller name is NULL
            bool nameerrordetected = false;
            // Every non-expansion controller must have a friendly name. Each missing name adds
            // error 2021 against its node, and all of them are reported together before
            // translation stops.
            for (int k = 0; k < pages.Nodes.Count; k++)
            {
                ControllerNode ctlr = (ControllerNode)pages.Nodes[k];
                if (!ctlr.Controller.isExpansion)
                {
                    if (ctlr.Controller.FriendlyName == null || ctlr.Controller.FriendlyName.Length == 0)
                    {
                        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(ctlr, QS.QS4ErrorType.error, 2021));
                        nameerrordetected = true;
                    }
                }
            }
            if ( nameerrordetected )
            {
                QBMain.MainForm.openQS4ErrorWindow();
                QBMain.MainForm.utm.Tools["Publish and Run All"].SharedProps.Enabled = false;
                return retValue;
            }

            // Select the resource manager
            ResourceRoot.Selected = true;

            // Force resource multiselect to happen
            for ( int i = 0; i < 64; i++ ) Application.DoEvents();


            // A fresh list for this run. The worker only adds to it, and its entries go into the
            // error store at the end of this method.
            messages = new List<QS4ErrorInfo>();

            // If running from within visual studio, then avoid potential (unlikely) UI call 
            // from outside main application thread...
			if ( translateOnTheFly )
			{
				// Synchronous path. The null callback makes work_TranslateAll skip every progress
				// call.
				work_TranslateAll(null);
			}
				// Map translation to another thread so we can use progress bars, abort if 
				// the user wants to, etc...
			else
			{
			    // The worker gets the progress window as its state and reports through it as an
			    // IProgressCallback, ending with End. ShowDialog keeps this method here until the
			    // dialog closes.
			    ProgressWindow status = new ProgressWindow("Translating...", false, null);
			    ThreadPool.QueueUserWorkItem(work_TranslateAll, status);
			    status.ShowDialog();
			}

            // Elapsed time shown with two decimals; for example, 3.456 seconds reads "3.46
            // sec(s)".
            DateTime timeT1 = DateTime.Now;
            TimeSpan tDelta = timeT1 - timeT0;

            // Counted before the timing message is added, and that message is informational.
            if (QS4ErrorDS.Instance.ErrorCount > 0)
            {
                QBMain.MainForm.openQS4ErrorWindow();
                // Disable task switching
                QBMain.MainForm.utm.Tools["Publish and Run All"].SharedProps.Enabled = false;

                // Add some debugging information to the window.
                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS.QS4ErrorType.informational, "Translation Time ("+QS4ErrorDS.Instance.ErrorCount+" ERRORS FOUND): " + String.Format("{0:####0.00} sec(s)", tDelta.TotalSeconds), 0));
                retValue = false;
            }
            else
            {
                // Success path. The publish tool is enabled only here, so publishing requires a
                // translation run that ended without errors.
                QBMain.MainForm.openQS4ErrorWindow();
                QBMain.MainForm.utm.Tools["Publish and Run All"].SharedProps.Enabled = true;
                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS.QS4ErrorType.informational, "Translation Time (NO ERRORS): " + String.Format("{0:####0.00} sec(s)", tDelta.TotalSeconds), 0));
                // Only the first controller node's AutoSaveProject decides the return value. With
                // no controller nodes, the result is false.
                ControllerNode ctlr = pages.Nodes.Count > 0 ? (ControllerNode)pages.Nodes[0] : null;
                if (ctlr != null && ctlr.Controller.AutoSaveProject)
                {
                    retValue = true;
                }
                else
                {
                    retValue = false;
                }
            }

            // Transmit messages found during translation to the error window
            // after the thing is all done to avoid confusing try-catch mess
            // calling into the main UI thread.
            foreach (QS4ErrorInfo info in messages)
            {
                QS4ErrorDS.Instance.addError(info);
            }
            return retValue;
        }

        /// <summary>
        /// Synchronize the Task & Event Editor code.
        /// </summary>
        public static void syncEditorToProject()
        {
            // For each editor changed since it was loaded, copies the text under each object's
            // bookmark back into the object's Code and re-parses it. Step and CStep objects are
            // looked up by their full name, and MSBs by '_MSBs.' plus the full name. These match
            // the bookmark names that highlightStep writes. Every object the editor holds is
            // re-parsed, including task-level ones whose text is not copied.
            SFCBase step;
            ArrayList editorlist = findAnyModified();
            foreach (editorTask editor in editorlist)
            {
                foreach (GoObject go in editor.goObjects)
                {
                    step = go as SFCBase;
                    if (go is SFCStep)
                    {
                        step.Code.Text = getStepText(editor, step.FullName);
                    }
                    if (go is SFCCStep)
                    {
                        step.Code.Text = getStepText(editor, step.FullName);
                    }
                    else if (go is SFCMSB)
                    {
                        step.Code.Text = getStepText(editor, "_MSBs." + step.FullName );
                    }
                    step.Parse();
                }
            }
        }

        public static string getStepText(editorTask editor, string name)
        {
            int mark = 0;
            int endmark = -1;
            string txt = "\n";

            for (int i = 0; i != editor.Document.LineIndicators.Count; i++)
            {
                if (editor.Document.LineIndicators[i].Name.Equals(name))
                {
                    // An MSB editor holds one object, so its whole document is that object's text.
                    if (editor.isMSB)
                    {
                        mark = 0;
                        endmark = editor.Document.Lines.Count - 1;
                    }
                    else
                    {
                        // The bookmark sits on the header line, so code starts on the line after
                        // it and ends on the line before the next bookmark.
                        mark = editor.Document.LineIndicators[i].DocumentLineIndex;
                        if (i < editor.Document.LineIndicators.Count - 1)
                        {
                            endmark = editor.Document.LineIndicators[++i].DocumentLineIndex;
                            mark++;
                            endmark--;
                        }
                        else
                        {
                            // For the last bookmark, code runs to the end of the document. A
                            // header on the very last line yields the default newline.
                            mark++;
                            if (editor.Document.Lines.Count <= mark) return txt;
                            endmark = editor.Document.Lines.Count - 1;
                        }
                    }
                    txt = "";
                    for (int j = mark; j <= endmark; j++)
                    {
                        // Stops at the transition-code marker, so the read-only transition block
                        // that loadObject appends is not copied back into the step's code.
                        if (editor.Document.Lines[j].Text.StartsWith("// !!STEP")) { break; }
                        txt += editor.Document.Lines[j].Text + "\n";
                    }
                    // insertCode leaves code ending in a blank line, so a trailing double newline
                    // is cut to one. For example, "a=1" followed by two newlines comes back as
                    // "a=1" followed by one.
                    if (txt.Length > 1 && txt.EndsWith("\n\n"))
                    {
                        txt = txt.Substring(0, txt.Length - 1);
                    }
                    break;
                }
            }
            return txt;
        }

        public static ArrayList findAnyModified()
        {
            // Collects the editors whose document Modified flag is set. loadObject clears that
            // flag after loading, so only later user edits count. editorTaskSet must already exist
            // from loadEditor.
            ArrayList updated = new ArrayList();
            editorTask activeEditor = null;
            for (int i = 0; i != editorTaskSet.Count; i++)
            {
                activeEditor = ((editorTask)editorTaskSet[i]);
                if (activeEditor.Document.Modified)
                {
                    updated.Add(activeEditor);
                }
            }
            return updated;
        }

        /// <summary>
        /// Gets the variables parsed in all motion blocks (MSBs) of the selected controller.
        /// </summary>
        /// <returns></returns>
        public ArrayList getAllMSBVars()
        {
            // Scans only the pages of the controller whose ToString equals the selected controller
            // node's text. It looks at top-level objects and at objects one group level down.
            // Variables come from each MSB's last motion parse results, and MSBs without results
            // are skipped. Each name is added once, in first-seen order.
            ArrayList names = new ArrayList();
            for (int k = 0; k < pages.Nodes.Count; k++)
            {
                ControllerNode ctlr = (ControllerNode)pages.Nodes[k];
                if (ctlr.Controller.ToString().Equals(controllername))
                {
                    foreach (SFCPageNode page in ctlr.Nodes)
                    {
                        IVDocument doc = page.getDocument();
                        if (doc == null) continue;
                        Northwoods.Go.GoDocument col = doc.Document;
                        foreach (GoObject go in col)
                        {
                            if (go is SFCGroup)
                            {
                                IGoCollection col2 = go as IGoCollection;
                                foreach (GoObject go2 in col2)
                                {
                                    if (go2 is SFCMSB)
                                    {
                                        SFCBase sfc = go2 as SFCBase;
                                        if ((sfc.Code as QS.QS4Document).QMQCParseResults != null)
                                        {
                                            foreach (string variable in (sfc.Code as QS.QS4Document).QMQCParseResults.parser.Vars)
                                            {
                                                if (!names.Contains(variable)) names.Add(variable);
                                            }
                                        }
                                    }
                                }
                            }
                            else if (go is SFCMSB)
                            {
                                SFCBase sfc = go as SFCBase;
                                if ((sfc.Code as QS.QS4Document).QMQCParseResults != null)
                                {
                                    foreach (string variable in (sfc.Code as QS.QS4Document).QMQCParseResults.parser.Vars)
                                    {
                                        if (!names.Contains(variable)) names.Add(variable);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return names;
        }

        /// <summary>
        /// Gets the document line index of the named bookmark, -1 when not found.
        /// </summary>
        public static int getBookmarkOffset(ref editorTask editor, string oldFullName)
        {
            // Returns the line of the first bookmark with that name. The editor is passed by ref
            // but is never replaced.
            int lineIndex = -1;
            for (int i = 0; i != editor.Document.LineIndicators.Count; i++)
            {
                if (editor.Document.LineIndicators[i].Name.Equals(oldFullName))
                {
                    lineIndex = editor.Document.LineIndicators[i].DocumentLineIndex;
                    break;
                }
            }
            return lineIndex;
        }

        /// <summary>
        /// Renames a step bookmark and its node in the task tree.
        /// </summary>
        public static bool renameBookmark(ref editorTask editor, string oldFullName, string newFullName)
        {
            // Renames both the tree node and the bookmark of a step. Returns true straight away
            // when the name does not change, and false when no bookmark has the old name. If no
            // tree node matches, the bookmark is still renamed.
            if (oldFullName.Equals(newFullName)) return true;
            for (int i = 0; i != editor.Document.LineIndicators.Count; i++)
            {
                if (editor.Document.LineIndicators[i].Name.Equals(oldFullName))
                {
                    foreach (UltraTreeNode cnode in editor.RootNode.Nodes)
                    {
                        if (cnode.Key.Equals(oldFullName))
                        {
                            // The tree node keeps the full name as its key but shows only the part
                            // after the first dot; key Task1.Step2 shows Step2. A name without a
                            // dot gives pos -1 and shows the whole name.
                            int pos = newFullName.IndexOf('.');
                            try
                            {
                                // The new node is inserted right after the old one before the old
                                // one is removed, so the step keeps its place in the list.
                                UltraTreeNode chnode = editor.RootNode.Nodes.Insert(cnode.Index + 1, newFullName);
                                editor.RootNode.Nodes.Remove(cnode);
                                chnode.Text = newFullName.Substring(pos + 1);
                                chnode.Override.NodeAppearance.Image = 71;
                                break;
                            }
                            catch (Exception)
                            {
                                // An exception from the tree update returns false before the
                                // bookmark is touched.
                                return false;
                            }
                        }
                    }
                    // The bookmark is re-created at the same line with the normal step colours,
                    // because only its name changes.
                    int lineIndex = editor.Document.LineIndicators[i].DocumentLineIndex;
                    editor.Document.LineIndicators.RemoveAt(i);
                    editor.Document.LineIndicators.Add(new BookmarkLineIndicator(newFullName, 2, System.Drawing.Color.Black, System.Drawing.Color.Silver), lineIndex);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Finds the editor of a task and the object (and tree node) of a step in it.
        /// </summary>
        public static GoObject findEditorGoObject(string task, string step, ref editorTask editor, ref UltraTreeNode node)
        {
            // node is reset first so callers never see a stale value. Returns null when no editor
            // has the task name. An empty step is treated like null.
            node = null;
            editor = findEditor(task);
            if (editor == null) return null;
            if (step != null && step.Length == 0) step = null;
            foreach (GoObject go in editor.goObjects)
            {
                if (step == null)
                {
                    // With no step, the first task-level object in the editor (module, function,
                    // event or MSB) is returned together with the editor's root node.
                    if (!(go is SFCModule) && !(go is SFCFunction) && !(go is SFCEvent) && !(go is SFCMSB)) continue;
                    node = editor.RootNode;
                    return go;
                }
                SFCBase sfc = go as SFCBase;
                // Otherwise the object whose ID equals step is returned. node is then the child
                // keyed by its full name, or stays null if there is none.
                if (sfc.ID.Equals(step))
                {
                    foreach (UltraTreeNode cnode in editor.childNodes)
                    {
                        // There is no break, so when several child nodes share the key, the last
                        // one wins.
                        if (cnode.Key.Equals(sfc.FullName)) node = cnode;
                    }
                    return go;
                }
            }
            return null;
        }

        public static editorTask findEditor(string key)
        {
            // Linear search by Name over the static set; returns the first match or null. An
            // editor gets its Name from its root node key, so one whose RootNode was never set has
            // an empty name.
            editorTask editor = null;
            for (int i = 0; i != editorTaskSet.Count; i++)
            {
                editor = (editorTask)editorTaskSet[i];
                if (editor.Name.Equals(key)) return editor;
            }
            return null;
        }

        private editorTask findEditor(ref ArrayList editorTaskSet, string key)
        {
            // Same search as the static findEditor, but over the list it is given. loadObject
            // passes it editorTaskSet.
            editorTask editor = null;
            for (int i = 0; i != editorTaskSet.Count; i++)
            {
                editor = (editorTask)editorTaskSet[i];
                if (editor.Name.Equals(key)) return editor;
            }
            return null;
        }

        /// <summary>
        /// Load the specified editor (tasks).
        /// </summary>
        /// <param name="taskTree"></param>
        /// <param name="groupsActive"></param>
        /// <returns></returns>
        public bool loadEditor(ref UltraTree taskTree, ref bool groupsActive)
        {
            // Rebuilds the Task and Event Editor from scratch for the selected controller. It
            // clears the task tree, drops all previous editors and headings, then loads every
            // task-level object at the top of a page or one group level down, together with the
            // objects connected to it. Returns false as soon as loadObject aborts, leaving the
            // tree partly filled.
            activeEditor = null;
            activeEditorKey = "";

            // Headings are reset so that loadObject creates new ones in the cleared tree.
            RootMSB = RootTASK = RootFUNCTION = RootEVENT = null;
            activeEditor = null;
            activeEditorKey = "";

            // Replaces the static set, so editors from an earlier load can no longer be found by
            // findEditor or syncEditorToProject.
            editorTaskSet = new ArrayList();
            taskTree.Nodes.Clear();
            taskTree.Visible = true;

            groupsActive = false;
            for (int k = 0; k < pages.Nodes.Count; k++)
            {
                ControllerNode ctlr = (ControllerNode)pages.Nodes[k];
                if (ctlr.Controller.ToString().Equals(controllername))
                {
                    foreach (SFCPageNode page in ctlr.Nodes)
                    {
                        IVDocument doc = page.getDocument();
                        if (doc == null) continue;
                        Northwoods.Go.GoDocument col = doc.Document;
                        foreach (GoObject go in col)
                        {
                            // Objects nested in groups
                            if (go is SFCGroup)
                            {
                                IGoCollection col2 = go as IGoCollection;
                                foreach (GoObject go2 in col2)
                                {
                                    if (go2 is SFCModule || go2 is SFCEvent || go2 is SFCFunction || go2 is SFCMSB)
                                    {
                                        // Tells the caller that at least one task-level object
                                        // sits inside a group.
                                        groupsActive = true;
                                        // Loads the object's connected set rather than the object
                                        // alone. Only IVObject members are loaded, in the order
                                        // the collection returns them. A step whose task editor
                                        // does not exist yet gets a new editor, rooted at a node
                                        // named after its task prefix.
                                        GoCollection relations = GoUtils.ComputeConnections(go2);
                                        foreach (GoObject go3 in relations) if (go3 is IVObject) if (!loadObject(go3, ref taskTree)) return false;
                                    }
                                }
                            }
                            else if (go is SFCModule || go is SFCEvent || go is SFCFunction || go is SFCMSB)
                            {
                                // Top-level task objects take the same path as grouped ones,
                                // without setting groupsActive.
                                GoCollection relations = GoUtils.ComputeConnections(go);
                                foreach (GoObject go2 in relations) if ( go2 is IVObject ) if (!loadObject(go2, ref taskTree)) return false;
                            }
                        }
                    }
                }
            }
           return true;
        }

        #endregion

        #region Private Methods

        #region Editor Support

        /// <summary>
        /// Gets a list of all tasks with a specified steptype in the entire project.
        /// </summary>
        /// <param name="goType"></param>
        /// <param name="taskName"></param>
        /// <returns></returns>
        public ArrayList getAllTasks(object goType, String taskName)
        {
            // goType is a sample object, used only for its type. Modules, events, functions and
            // MSBs return full names. Steps and CSteps return only the part after the first dot,
            // and only when the part before it equals taskName; "Task1.Fill" with taskName "Task1"
            // adds "Fill". Top-level objects and objects one group level down are scanned, and
            // duplicates are kept.
            ArrayList names = new ArrayList();
            for (int k = 0; k < pages.Nodes.Count; k++)
            {
                ControllerNode ctlr = (ControllerNode)pages.Nodes[k];
                if (ctlr.Controller.ToString().Equals(controllername))
                {
                    foreach (SFCPageNode page in ctlr.Nodes)
                    {
                        IVDocument doc = page.getDocument();
                        if (doc == null) continue;
                        Northwoods.Go.GoDocument col = doc.Document;
                        foreach (GoObject go in col)
                        {
                            // Objects nested in groups
                            if (go is SFCGroup)
                            {
                                IGoCollection col2 = go as IGoCollection;
                                foreach (GoObject go2 in col2)
                                {
                                    if (go2 is SFCModule && goType is SFCModule)
                                    {
                                        SFCBase sfc = (SFCBase)go2;
                                        names.Add(sfc.FullName);
                                    }
                                    else if (go2 is SFCEvent && goType is SFCEvent)
                                    {
                                        SFCBase sfc = (SFCBase)go2;
                                        names.Add(sfc.FullName);
                                    }
                                    else if (go2 is SFCFunction && goType is SFCFunction)
                                    {
                                        SFCBase sfc = (SFCBase)go2;
                                        names.Add(sfc.FullName);
                                    }
                                    else if (go2 is SFCMSB && goType is SFCMSB)
                                    {
                                        SFCBase sfc = (SFCBase)go2;
                                        names.Add(sfc.FullName);
                                    }
                                    else if (go2 is SFCStep && goType is SFCStep)
                                    {
                                        SFCBase sfc = (SFCBase)go2;
                                        int pos = sfc.FullName.IndexOf('.');
                                        string taskname = sfc.FullName.Substring(0, pos);
                                        string stepname = sfc.FullName.Substring(pos+1);
                                        if ( taskname.Equals(taskName) ) names.Add( stepname );
                                    }
                                    else if (go2 is SFCCStep && goType is SFCCStep)
                                    {
                                        SFCBase sfc = (SFCBase)go2;
                                        int pos = sfc.FullName.IndexOf('.');
                                        string taskname = sfc.FullName.Substring(0, pos);
                                        string stepname = sfc.FullName.Substring(pos + 1);
                                        if (taskname.Equals(taskName)) names.Add(stepname);
                                    }
                                }
                            }
                            else if (go is SFCModule && goType is SFCModule)
                            {
                                SFCBase sfc = (SFCBase)go;
                                names.Add(sfc.FullName);
                            }
                            else if (go is SFCEvent && goType is SFCEvent)
                            {
                                SFCBase sfc = (SFCBase)go;
                                names.Add(sfc.FullName);
                            }
                            else if (go is SFCFunction && goType is SFCFunction)
                            {
                                SFCBase sfc = (SFCBase)go;
                                names.Add(sfc.FullName);
                            }
                            else if (go is SFCMSB && goType is SFCMSB)
                            {
                                SFCBase sfc = (SFCBase)go;
                                names.Add(sfc.FullName);
                            }
                            else if (go is SFCStep && goType is SFCStep)
                            {
                                SFCBase sfc = (SFCBase)go;
                                int pos = sfc.FullName.IndexOf('.');
                                string taskname = sfc.FullName.Substring(0, pos);
                                string stepname = sfc.FullName.Substring(pos + 1);
                                if (taskname.Equals(taskName)) names.Add(stepname);
                            }
                            else if (go is SFCCStep && goType is SFCCStep)
                            {
                                SFCBase sfc = (SFCBase)go;
                                int pos = sfc.FullName.IndexOf('.');
                                string taskname = sfc.FullName.Substring(0, pos);
                                string stepname = sfc.FullName.Substring(pos + 1);
                                if (taskname.Equals(taskName)) names.Add(stepname);
                            }
                        }
                    }
                }
            }
            return names;
        }

        public ArrayList getAllResources(object type)
        {
            // type is a sample object whose class selects which resources to return. The method
            // reads the selected controller's resource list, skips entries whose text starts with
            // '?', and returns the friendly names of matching kinds in list order.
            ArrayList names = new ArrayList();
            for (int k = 0; k < pages.Nodes.Count; k++)
            {
                ControllerNode ctlr = (ControllerNode)pages.Nodes[k];
                if (ctlr.Controller.ToString().Equals(controllername))
                {
                    List<ResourceObjectNode> cresources = ctlr.Controller.ResObjCollection;
                    // A controller with no resource list returns the empty list at once, without
                    // looking at any further controllers.
                    if (cresources == null) return names;
                    foreach (ResourceObjectNode ro in cresources)
                    {
                        bool found = false;
                        if (ro.ToString().StartsWith("?")) continue;
                        if (ro is Variable && type is Variable)
                        {
                            found = true;
                        }
                        else if (ro is NVVariable && type is NVVariable)
                        {
                            found = true;
                        }
                        else if (ro is DigitalInput && type is DigitalInput)
                        {
                            found = true;
                        }
                        else if (ro is DigitalOutput && type is DigitalOutput)
                        {
                            found = true;
                        }
                        else if (ro is AnalogInput && type is AnalogInput)
                        {
                            found = true;
                        }
                        else if (ro is AnalogOutput && type is AnalogOutput)
                        {
                            found = true;
                        }
                        else if (ro is Encoder && type is Encoder)
                        {
                            found = true;
                        }
                        else if (ro is Axis && type is Axis)
                        {
                            found = true;
                        }
                        else if (ro is ECAT_Axis && type is ECAT_Axis)
                        {
                            found = true;
                        }
                        else if (ro is PID && type is PID)
                        {
                            found = true;
                        }
                        if ( found) names.Add(ro.FriendlyName);
                    }
                }
            }
            return names;
        }

        private bool loadObject( GoObject go, ref UltraTree taskTree )
        {
            // Appends one diagram object to the editors and the task tree. Task-level objects each
            // start a new editor and tree node. Step-like objects join the editor named by the
            // part of their full name before the first dot. Each object gets a header through
            // highlightStep and its code through insertCode, and text not to be edited here is
            // covered by a read-only span.
            if (go is SFCBase)
            {
                SFCBase sfc = (SFCBase)go;
                int pos, len;
                int linestart;
                int lineend;
                TextRange range;
                if (go is SFCModule)
                {
                    // If creating the node or the editor throws, the editor already registered
                    // under this full name is reused. If there is none, the object is skipped and
                    // loading goes on.
                    try
                    {
                        if (RootTASK == null)
                        {
                            RootTASK = taskTree.Nodes.Add("_Tasks");
                            RootTASK.Override.NodeAppearance.Image = 68;
                        }
                        RootNode = RootTASK.Nodes.Add(sfc.FullName);
                        // The starting task is drawn in red, gets its own image and becomes the
                        // tree's active node.
                        if ((go as SFCModule).StartingStep)
                        {
                            RootNode.Override.NodeAppearance.ForeColor = Color.Red;
                            taskTree.ActiveNode = RootNode;
                            RootNode.Override.NodeAppearance.Image = 69;
                        }
                        else
                        {
                            RootNode.Override.NodeAppearance.Image = 68;
                        }
                        // The editor's Name comes from the RootNode key, so RootNode must be set
                        // before Name is read on the next lines.
                        editorTaskSet.Add(activeEditor = new editorTask("step"));
                        activeEditor.RootNode = RootNode;
                        activeEditorKey = activeEditor.Name;
                        activeEditor.Title = "_Tasks." + activeEditor.Name;
                    }
                    catch (Exception)
                    {
                        activeEditor = this.findEditor(ref editorTaskSet, sfc.FullName);
                        if (activeEditor != null)
                        {
                            activeEditorKey = activeEditor.Name;
                            activeEditor.Title = "_Tasks." + activeEditor.Name;
                        }
                        else return true;
                    }
                    highlightStep( ref activeEditor, go, sfc.FullName, true, false);
                    // len is one past the current end, which leaves out the newline that
                    // insertCode may add in front of the code.
                    len = activeEditor.Document.Length;
                    len++;
                    // The module code and its transition code are joined by the marker line that
                    // getStepText stops at. The whole block is then made read-only, so a task's
                    // own code cannot be edited in this editor.
                    allCode = sfc.Code.Text + "\n// !!STEP TRANSITION CODE\n" + sfc.TransitionCodeAsText;
                    // Clearing the undo history means the user cannot undo the load itself.
                    if (allCode == null || allCode.Length == 0) { activeEditor.Document.UndoRedo.Clear(); return true; }
                    insertCode(ref activeEditor, go, allCode);
                    linestart = activeEditor.Document.Length;
                    range = new TextRange(len, linestart);
                    activeEditor.Layer.Add(new ReadOnlySpanIndicator(null, System.Drawing.Color.Beige), range);
                }
                else if (go is SFCEvent)
                {
                    try
                    {
                        if (RootEVENT == null)
                        {
                            RootEVENT = taskTree.Nodes.Add("_Events");
                            RootEVENT.Override.NodeAppearance.Image = 65;
                        }
                        // Events follow the module pattern, but their code is the object's full
                        // text from getCodeAsText(true), all of it read-only.
                        RootNode = RootEVENT.Nodes.Add(sfc.FullName);
                        RootNode.Override.NodeAppearance.Image = 65;
                        editorTaskSet.Add(activeEditor = new editorTask("step"));
                        activeEditor.RootNode = RootNode;
                        activeEditorKey = activeEditor.Name;
                        activeEditor.Title = "_Events." + activeEditor.Name;
                    }
                    catch (Exception)
                    {
                        activeEditor = this.findEditor(ref editorTaskSet, sfc.FullName);
                        if (activeEditor != null)
                        {
                            activeEditorKey = activeEditor.Name;
                            activeEditor.Title = "_Events." + activeEditor.Name;
                        }
                        else return true;
                    }
                    highlightStep( ref activeEditor, go, sfc.FullName, true, false);
                    // linestart is taken as one past the end before insertion, like len in the
                    // module branch.
                    linestart = activeEditor.Document.Length;
                    linestart++;
                    allCode = sfc.getCodeAsText(true);
                    if (allCode == null || allCode.Length == 0) { activeEditor.Document.UndoRedo.Clear(); return true; }
                    insertCode(ref activeEditor, go, allCode);
                    lineend = activeEditor.Document.Length;
                    range = new TextRange(linestart, lineend);
                    activeEditor.Layer.Add(new ReadOnlySpanIndicator(null, System.Drawing.Color.Beige), range);
                }
                else if (go is SFCFunction)
                {
                    try
                    {
                            if (RootFUNCTION == null)
                            {
                                RootFUNCTION = taskTree.Nodes.Add("_Functions");
                                RootFUNCTION.Override.NodeAppearance.Image = 66;
                            }
                        // Functions are handled exactly like events, under the _Functions heading.
                        RootNode = RootFUNCTION.Nodes.Add(sfc.FullName);
                        RootNode.Override.NodeAppearance.Image = 66;
                        editorTaskSet.Add(activeEditor = new editorTask("step"));
                        activeEditor.RootNode = RootNode;
                        activeEditorKey = activeEditor.Name;
                        activeEditor.Title = "_Functions." + activeEditor.Name;
                    }
                    catch (Exception)
                    {
                        activeEditor = this.findEditor(ref editorTaskSet, sfc.FullName);
                        if (activeEditor != null)
                        {
                            activeEditorKey = activeEditor.Name;
                            activeEditor.Title = "_Functions." + activeEditor.Name;
                        }
                        else return true;
                    }
                    highlightStep( ref activeEditor, go, sfc.FullName, true, false);
                    linestart = activeEditor.Document.Length;
                    linestart++;
                    allCode = sfc.getCodeAsText(true);
                    if (allCode == null || allCode.Length == 0) { activeEditor.Document.UndoRedo.Clear(); return true; }
                    insertCode(ref activeEditor, go, allCode);
                    lineend = activeEditor.Document.Length;
                    range = new TextRange(linestart, lineend);
                    activeEditor.Layer.Add(new ReadOnlySpanIndicator(null, System.Drawing.Color.Beige), range);
                }
                else if (go is SFCMSB)
                {
                    try
                    {
                        if (RootMSB == null )
                        {
                            RootMSB = taskTree.Nodes.Add("_MSBs");
                            RootMSB.Override.NodeAppearance.Image = 70;
                        }
                        // MSB nodes are keyed as '_MSBs.' plus the full name, so they cannot clash
                        // with a task of the same name. They display only the full name.
                        RootNode = RootMSB.Nodes.Add("_MSBs." + sfc.FullName);
                        RootNode.Text = sfc.FullName;
                        RootNode.Override.NodeAppearance.Image = 70;
                        // The 'motion' document type sets MSB editors apart from the 'step'
                        // editors used for everything else.
                        editorTaskSet.Add(activeEditor = new editorTask("motion"));
                        activeEditor.RootNode = RootNode;
                        activeEditorKey = activeEditor.Name;
                        activeEditor.Title = activeEditor.Name;
                    }
                    catch (Exception)
                    {
                        activeEditor = this.findEditor(ref editorTaskSet, "_MSBs." + sfc.FullName);
                        if (activeEditor != null)
                        {
                            activeEditorKey = activeEditor.Name;
                            activeEditor.Title = activeEditor.Name;
                        }
                        else return true;
                    }
                    // isMSB changes how insertCode and getStepText treat this editor. No leading
                    // newline is added, and the whole document counts as the MSB's text.
                    activeEditor.isMSB = true;
                    // With msb set, highlightStep adds only a bookmark, with no header lines.
                    highlightStep( ref activeEditor, go, sfc.FullName, true, true );
                    allCode = sfc.CodeAsMotion;
                    // MSB code stays editable, because no read-only span is added in this branch.
                    if (allCode == null || allCode.Length == 0) { activeEditor.Document.UndoRedo.Clear(); return true; }
                    insertCode(ref activeEditor, go, allCode);

                    // Populate MSB Variables node with all variables parsed in the MSB
                    if (((sfc.Code as QS.QS4Document).QMQCParseResults != null) && (sfc.Code as QS.QS4Document).QMQCParseResults.parser.Vars.Count > 0)
                    {
                        // A vars child node, keyed as the full name plus '.vars', lists each
                        // parsed variable. The parse results are also handed to the editor's
                        // document.
                        ChildNode = activeEditor.RootNode.Nodes.Add( sfc.FullName + ".vars" ) ;
                        ChildNode.Text = "vars" ;
                        ChildNode.Override.NodeAppearance.Image = 28;
                        activeEditor.Document.QMQCParseResults = (sfc.Code as QS.QS4Document).QMQCParseResults;
                        activeEditor.varMSBNodes = ChildNode;
                        foreach (string variable in (sfc.Code as QS.QS4Document).QMQCParseResults.parser.Vars )
                        {
                            try
                            {
                                // A variable whose node cannot be added is skipped silently, and
                                // the remaining variables are still listed.
                                RootNode = ChildNode.Nodes.Add(sfc.FullName + ".vars." + variable);
                                RootNode.Text = variable;
                                RootNode.Override.NodeAppearance.Image = 28;
                            }
                            catch ( Exception  ){ }
                        }
                    }
                    else activeEditor.varMSBNodes = null;
                }
                else if (go is SFCStep)
                {
                    // A step's full name is task.step. A name without a dot, or one that starts
                    // with a dot, is skipped after clearing undo on the current editor.
                    pos = sfc.FullName.IndexOf('.');
                    if (pos <= 0) { if (activeEditor != null) activeEditor.Document.UndoRedo.Clear(); return true; }
                    string stepname = sfc.FullName.Substring(0, pos);
                    // activeEditorKey caches the current editor, so consecutive steps of one task
                    // skip the search.
                    if (!stepname.Equals(activeEditorKey))
                    {
                        activeEditor = this.findEditor(ref editorTaskSet, stepname);
                        if (activeEditor != null) activeEditorKey = activeEditor.Name;
                    }
                    if (activeEditor == null)
                    {
                        // With no editor for the task, a name starting with '?' aborts the whole
                        // load. Any other name gets a new editor rooted at a new top-level node
                        // named after the task prefix, outside the group headings.
                        if (sfc.FullName.StartsWith("?"))
                        {
                            QBMain.Error("Aborted loading into Editor.  Step: '" + sfc.FullName.Substring(2, (sfc.FullName.Length - 2)) + "' not assigned to a Task?");
                            return false;
                        }
                        RootNode = taskTree.Nodes.Add(stepname);
                        ChildNode = RootNode.Nodes.Add(sfc.FullName);
                        ChildNode.Text = sfc.FullName.Substring(pos + 1);
                        ChildNode.Override.NodeAppearance.Image = 71;
                        editorTaskSet.Add(activeEditor = new editorTask("step"));
                        activeEditor.RootNode = RootNode;
                        activeEditorKey = activeEditor.Name;
                        activeEditor.childNodes.Add(ChildNode);
                    }
                    else
                    {
                        RootNode = activeEditor.RootNode;
                        ChildNode = RootNode.Nodes.Add(sfc.FullName);
                        ChildNode.Text = sfc.FullName.Substring(pos + 1);
                        ChildNode.Override.NodeAppearance.Image = 71;
                        activeEditor.childNodes.Add(ChildNode);
                    }
                    // The step's own code stays editable. Its transition code is appended after
                    // the marker as a read-only block, and getStepText stops at that marker when
                    // copying text back.
                    highlightStep( ref activeEditor, go, sfc.FullName, false, false);
                    allCode = sfc.Code.Text + "\n";
                    if (allCode == null || allCode.Length == 0) { activeEditor.Document.UndoRedo.Clear(); return true; }
                    insertCode(ref activeEditor, go, allCode);
                    insertReadOnlyCode(ref activeEditor, "// !!STEP TRANSITION CODE\n" + sfc.TransitionCodeAsText + "\n");
                }
                else if (go is SFCCStep)
                {
                    // CSteps are handled exactly like steps, including the editable body and the
                    // read-only transition block.
                    pos = sfc.FullName.IndexOf('.');
                    if (pos <= 0) { if (activeEditor != null) activeEditor.Document.UndoRedo.Clear(); return true; }
                    string stepname = sfc.FullName.Substring(0, pos);
                    if (!stepname.Equals(activeEditorKey))
                    {
                        activeEditor = this.findEditor(ref editorTaskSet, stepname);
                        if (activeEditor != null) activeEditorKey = activeEditor.Name;
                    }
                    if (activeEditor == null)
                    {
                        if (sfc.FullName.StartsWith("?"))
                        {
                            QBMain.Error("Aborted loading into Editor.  Step: '" + sfc.FullName.Substring(2, (sfc.FullName.Length - 2)) + "' not assigned to a Task?");
                            return false;
                        }
                        RootNode = taskTree.Nodes.Add(stepname);
                        ChildNode = RootNode.Nodes.Add(sfc.FullName);
                        ChildNode.Text = sfc.FullName.Substring(pos + 1);
                        ChildNode.Override.NodeAppearance.Image = 71;
                        editorTaskSet.Add(activeEditor = new editorTask("step"));
                        activeEditor.RootNode = RootNode;
                        activeEditorKey = activeEditor.Name;
                        activeEditor.childNodes.Add(ChildNode);
                    }
                    else
                    {
                        RootNode = activeEditor.RootNode;
                        ChildNode = RootNode.Nodes.Add(sfc.FullName);
                        ChildNode.Text = sfc.FullName.Substring(pos + 1);
                        ChildNode.Override.NodeAppearance.Image = 71;
                        activeEditor.childNodes.Add(ChildNode);
                    }
                    highlightStep(ref activeEditor, go, sfc.FullName, false, false);
                    allCode = sfc.Code.Text + "\n";
                    if (allCode == null || allCode.Length == 0) { activeEditor.Document.UndoRedo.Clear(); return true; }
                    insertCode(ref activeEditor, go, allCode);
                    insertReadOnlyCode(ref activeEditor, "// !!STEP TRANSITION CODE\n" + sfc.TransitionCodeAsText + "\n");
                }
                else if (go is SFCDecision)
                {
                    // Decision objects join their task editor the same way steps do, but all of
                    // their code is read-only.
                    pos = sfc.FullName.IndexOf('.');
                    if (pos <= 0) { if (activeEditor != null) activeEditor.Document.UndoRedo.Clear(); return true; }
                    string stepname = sfc.FullName.Substring(0, pos);
                    if (!stepname.Equals(activeEditorKey))
                    {
                        activeEditor = this.findEditor(ref editorTaskSet, stepname);
                        if (activeEditor != null) activeEditorKey = activeEditor.Name;
                    }
                    if (activeEditor == null)
                    {
                        if (sfc.FullName.StartsWith("?"))
                        {
                            QBMain.Error("Aborted loading into Editor.  Decision Step: '" + sfc.FullName.Substring(2, (sfc.FullName.Length - 2)) + "' not assigned to a Task?");
                            return false;
                        }
                        RootNode = taskTree.Nodes.Add(stepname);
                        ChildNode = RootNode.Nodes.Add(sfc.FullName);
                        ChildNode.Text = sfc.FullName.Substring(pos + 1);
                        ChildNode.Override.NodeAppearance.Image = 71;
                        editorTaskSet.Add(activeEditor = new editorTask("step"));
                        activeEditor.RootNode = RootNode;
                        activeEditorKey = activeEditor.Name;
                        activeEditor.childNodes.Add(ChildNode);
                    }
                    else
                    {
                        RootNode = activeEditor.RootNode;
                        ChildNode = RootNode.Nodes.Add(sfc.FullName);
                        ChildNode.Text = sfc.FullName.Substring(pos + 1);
                        ChildNode.Override.NodeAppearance.Image = 71;
                        activeEditor.childNodes.Add(ChildNode);
                    }
                    highlightStep( ref activeEditor,go, sfc.FullName, false, false);
                    linestart = activeEditor.Document.Length;
                    linestart++;
                    allCode = sfc.getCodeAsText(true);
                    if (allCode == null || allCode.Length == 0) { activeEditor.Document.UndoRedo.Clear(); return true; }
                    insertCode(ref activeEditor, go, allCode);
                    lineend = activeEditor.Document.Length;
                    range = new TextRange(linestart, lineend);
                    activeEditor.Layer.Add(new ReadOnlySpanIndicator(null, System.Drawing.Color.Beige), range);
                }
                else if (go is SFCDo)
                {
                    // Do objects follow the decision pattern, with their own node image.
                    pos = sfc.FullName.IndexOf('.');
                    if (pos <= 0) { if (activeEditor != null) activeEditor.Document.UndoRedo.Clear(); return true; }
                    string stepname = sfc.FullName.Substring(0, pos);
                    if (!stepname.Equals(activeEditorKey))
                    {
                        activeEditor = this.findEditor(ref editorTaskSet, stepname);
                        if (activeEditor != null) activeEditorKey = activeEditor.Name;
                    }
                    if (activeEditor == null)
                    {
                        if (sfc.FullName.StartsWith("?"))
                        {
                            QBMain.Error("Aborted loading into Editor.  Do Step: '" + sfc.FullName.Substring(2, (sfc.FullName.Length - 2)) + "' not assigned to a Task?");
                            return false;
                        }
                        RootNode = taskTree.Nodes.Add(stepname);
                        ChildNode = RootNode.Nodes.Add(sfc.FullName);
                        ChildNode.Text = sfc.FullName.Substring(pos + 1);
                        ChildNode.Override.NodeAppearance.Image = 63;
                        editorTaskSet.Add(activeEditor = new editorTask("step"));
                        activeEditor.RootNode = RootNode;
                        activeEditorKey = activeEditor.Name;
                        activeEditor.childNodes.Add(ChildNode);
                    }
                    else
                    {
                        RootNode = activeEditor.RootNode;
                        ChildNode = RootNode.Nodes.Add(sfc.FullName);
                        ChildNode.Text = sfc.FullName.Substring(pos + 1);
                        ChildNode.Override.NodeAppearance.Image = 63;
                        activeEditor.childNodes.Add(ChildNode);
                    }
                    highlightStep( ref activeEditor, go, sfc.FullName, false, false);
                    linestart = activeEditor.Document.Length;
                    linestart++;
                    allCode = sfc.getCodeAsText(true);
                    if (allCode == null || allCode.Length == 0) { activeEditor.Document.UndoRedo.Clear(); return true; }
                    insertCode(ref activeEditor, go, allCode);
                    lineend = activeEditor.Document.Length;
                    range = new TextRange(linestart, lineend);
                    activeEditor.Layer.Add(new ReadOnlySpanIndicator(null, System.Drawing.Color.Beige), range);
                }
                else if (go is SFCBegin)
                {
                    // Begin objects follow the decision pattern, with their own node image.
                    pos = sfc.FullName.IndexOf('.');
                    if (pos <= 0) { if (activeEditor != null) activeEditor.Document.UndoRedo.Clear(); return true; }
                    string stepname = sfc.FullName.Substring(0, pos);
                    if (!stepname.Equals(activeEditorKey))
                    {
                        activeEditor = this.findEditor(ref editorTaskSet, stepname);
                        if (activeEditor != null) activeEditorKey = activeEditor.Name;
                    }
                    if (activeEditor == null)
                    {
                        if (sfc.FullName.StartsWith("?"))
                        {
                            QBMain.Error("Aborted loading into Editor.  Begin Step: '" + sfc.FullName.Substring(2, (sfc.FullName.Length - 2)) + "' not assigned to a Task?");
                            return false;
                        }
                        RootNode = taskTree.Nodes.Add(stepname);
                        ChildNode = RootNode.Nodes.Add(sfc.FullName);
                        ChildNode.Text = sfc.FullName.Substring(pos + 1);
                        ChildNode.Override.NodeAppearance.Image = 59;
                        editorTaskSet.Add(activeEditor = new editorTask("step"));
                        activeEditor.RootNode = RootNode;
                        activeEditorKey = activeEditor.Name;
                        activeEditor.childNodes.Add(ChildNode);
                    }
                    else
                    {
                        RootNode = activeEditor.RootNode;
                        ChildNode = RootNode.Nodes.Add(sfc.FullName);
                        ChildNode.Text = sfc.FullName.Substring(pos + 1);
                        ChildNode.Override.NodeAppearance.Image = 59;
                        activeEditor.childNodes.Add(ChildNode);
                    }
                    highlightStep( ref activeEditor, go, sfc.FullName, false, false);
                    linestart = activeEditor.Document.Length;
                    linestart++;
                    allCode = sfc.getCodeAsText(true);
                    if (allCode == null || allCode.Length == 0) { activeEditor.Document.UndoRedo.Clear(); return true; }
                    insertCode(ref activeEditor, go, allCode);
                    lineend = activeEditor.Document.Length;
                    range = new TextRange(linestart, lineend);
                    activeEditor.Layer.Add(new ReadOnlySpanIndicator(null, System.Drawing.Color.Beige), range);
                }
                else if (go is SFCDone)
                {
                    // Done objects follow the decision pattern, with their own node image.
                    pos = sfc.FullName.IndexOf('.');
                    if (pos <= 0) { if (activeEditor != null) activeEditor.Document.UndoRedo.Clear(); return true; }
                    string stepname = sfc.FullName.Substring(0, pos);
                    if (!stepname.Equals(activeEditorKey))
                    {
                        activeEditor = this.findEditor(ref editorTaskSet, stepname);
                        if (activeEditor != null) activeEditorKey = activeEditor.Name;
                    }
                    if (activeEditor == null)
                    {
                        if (sfc.FullName.StartsWith("?"))
                        {
                            QBMain.Error("Aborted loading into Editor.  Done Step: '" + sfc.FullName.Substring(2, (sfc.FullName.Length - 2)) + "' not assigned to a Task?");
                            return false;
                        }
                        RootNode = taskTree.Nodes.Add(stepname);
                        ChildNode = RootNode.Nodes.Add(sfc.FullName);
                        ChildNode.Text = sfc.FullName.Substring(pos + 1);
                        ChildNode.Override.NodeAppearance.Image = 64;
                        editorTaskSet.Add(activeEditor = new editorTask("step"));
                        activeEditor.RootNode = RootNode;
                        activeEditorKey = activeEditor.Name;
                        activeEditor.childNodes.Add(ChildNode);
                    }
                    else
                    {
                        RootNode = activeEditor.RootNode;
                        // In this branch a failure to add the child node is ignored, and the Done
                        // code is still written into the editor.
                        try
                        {
                            ChildNode = RootNode.Nodes.Add(sfc.FullName);
                            ChildNode.Text = sfc.FullName.Substring(pos + 1);
                            ChildNode.Override.NodeAppearance.Image = 64;
                            activeEditor.childNodes.Add(ChildNode);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    highlightStep( ref activeEditor, go, sfc.FullName, false, false);
                    linestart = activeEditor.Document.Length;
                    linestart++;
                    allCode = sfc.getCodeAsText(true);
                    if (allCode == null || allCode.Length == 0) { activeEditor.Document.UndoRedo.Clear(); return true; }
                    insertCode(ref activeEditor, go, allCode);
                    lineend = activeEditor.Document.Length;
                    range = new TextRange(linestart, lineend);
                    activeEditor.Layer.Add(new ReadOnlySpanIndicator(null, System.Drawing.Color.Beige), range);
                }
            }
            // Loading is not an edit. The Modified flag is cleared so findAnyModified skips this
            // editor, and undo history is cleared so the load cannot be undone. When no branch
            // ran, this applies to whichever editor was active before.
            if (activeEditor != null) activeEditor.Document.Modified = false;
            if (activeEditor != null) activeEditor.Document.UndoRedo.Clear();
            return true;
        }

        public void insertStep(string prevname, string fullname, ref QS.EditorQB syntaxEditor, ref editorTask activeEditor, string txt, int StartOffset, DocumentLine insertionLine)
        {
            // Inserts a new step's text into a task editor at StartOffset. The method colours the
            // insertion line, bookmarks it with the step's full name, protects the inserted text
            // and adds a tree node after prevname.
            Color go_color = System.Drawing.Color.LightBlue;
            int oldlinenum = -1;
            int orglen = syntaxEditor.Document.Lines.Count;
            if (insertionLine != null) oldlinenum = insertionLine.Index;
            activeEditor.Document.InsertText(DocumentModificationType.Add, StartOffset, txt);
            // The line index was read before the insert. The line at that same index is fetched
            // again from the changed document and coloured.
            if (oldlinenum >= 0)
            {
                insertionLine = activeEditor.Document.Lines[oldlinenum];
                insertionLine.BackColor = go_color;
                insertionLine.BorderColor = System.Drawing.Color.Black;
            }
            else
            {
                // With no insertion line, the line that was last before the insert is coloured.
                insertionLine = activeEditor.Document.Lines[orglen-1];
                insertionLine.BackColor = go_color;
                insertionLine.BorderColor = System.Drawing.Color.Black;
            }
            // The bookmark goes on that coloured line, so getStepText finds the step's code
            // starting on the line below it.
            activeEditor.Document.LineIndicators.Add(new BookmarkLineIndicator(fullname, 2, System.Drawing.Color.Black, System.Drawing.Color.Silver), insertionLine.Index);
            // Protects the inserted text up to two characters before its end, plus one more when
            // text follows. For example, StartOffset 100 with 40 characters of text gives 100 to
            // 138, or 100 to 139 when offset 138 is still inside the document.
            TextRange range = new TextRange(StartOffset, StartOffset + txt.Length-2+((StartOffset+txt.Length-2<activeEditor.Document.Length)?1:0));
            activeEditor.Layer.Add(new ReadOnlySpanIndicator(null, go_color), range);
            // Also colours the line that held the original insertion line, now moved down by the
            // number of lines added. Both counts come from syntaxEditor's document, so the offset
            // matches only when that editor shows activeEditor's document.
            if (oldlinenum >= 0)
            {
                insertionLine = activeEditor.Document.Lines[oldlinenum + (syntaxEditor.Document.Lines.Count - orglen)];
                insertionLine.BackColor = go_color;
                insertionLine.BorderColor = System.Drawing.Color.Black;
            }
            // If the previous name is the task root itself, the new node goes first under the
            // root. Otherwise it goes right after the node keyed prevname, and nothing is added
            // when no node has that key.
            if (activeEditor.RootNode.Text.Equals(prevname))
            {
                UltraTreeNode chnode;
                int pos = fullname.IndexOf('.');
                chnode = activeEditor.RootNode.Nodes.Insert(0, fullname);
                chnode.Text = fullname.Substring(pos + 1);
                chnode.Override.NodeAppearance.Image = 71;
                activeEditor.childNodes.Add(chnode);
            }
            else
            {
                UltraTreeNode chnode;
                foreach (UltraTreeNode cnode in activeEditor.RootNode.Nodes)
                {
                    if (cnode.Key.Equals(prevname))
                    {
                        int pos = fullname.IndexOf('.');
                        chnode = activeEditor.RootNode.Nodes.Insert(cnode.Index + 1, fullname);
                        chnode.Text = fullname.Substring(pos + 1);
                        chnode.Override.NodeAppearance.Image = 71;
                        activeEditor.childNodes.Add(chnode);
                        break;
                    }
                }
            }
            // Moves the selection start back by one character after the insert.
            syntaxEditor.SelectedView.Selection.StartOffset -= 1;

        }

        private void highlightStep(ref editorTask activeEditor, GoObject go, string fullname, bool startTask, bool msb)
        {
            // Writes the bookmark and header that mark where an object's text begins. The bookmark
            // goes on the document's last line, where the header is then appended, because the
            // previous object's code ends with a newline. Task starts get a red bookmark and may
            // get Parameters and Locals lines; steps get a silver bookmark. MSBs get only a red
            // bookmark named '_MSBs.' plus the full name.
            Color go_color = System.Drawing.Color.LightBlue;
            // The header is padded to 60 characters before the step type, so the types line up.
            // For example, "// !!Task1:" is 11 characters long and gets 49 spaces.
            int tabsize = 60 ;
            string s_param = "";
            string s_local = "";
            if (startTask)
            {
                if (msb)
                {
                    activeEditor.Document.LineIndicators.Add(new BookmarkLineIndicator("_MSBs." + fullname, 2, System.Drawing.Color.Black, System.Drawing.Color.Red), activeEditor.Document.Lines.Count - 1);
                    return;
                }
                else
                {
                    activeEditor.Document.LineIndicators.Add(new BookmarkLineIndicator(fullname, 2, System.Drawing.Color.Black, System.Drawing.Color.Red), activeEditor.Document.Lines.Count - 1);
                    string head_param = "";
                    string head_local = "";
                    // go must be a TFE for task starts. Each resource is listed as name, type and
                    // register number in parentheses, and a resource flagged as both parameter and
                    // local appears in both lists.
                    foreach (QS2Resource qresource in (go as TFE).LocalResources.Values)
                    {
                        if (qresource.isParameter)
                        {
                            s_param += head_param + qresource.localName + " " + qresource.type.ToString() + "(" + qresource.QS2RegNum + ")";
                            head_param = ", ";
                        }
                        if (qresource.isLocal)
                        {
                            s_local += head_local + qresource.localName + " " + qresource.type.ToString() + "(" + qresource.QS2RegNum + ")";
                            head_local = ", ";
                        }

                    }
                }
            }
            else
            {
                activeEditor.Document.LineIndicators.Add(new BookmarkLineIndicator(fullname, 2, System.Drawing.Color.Black, System.Drawing.Color.Silver), activeEditor.Document.Lines.Count - 1);
            }
            {
                string txt = "// !!" + fullname + ":";
                txt = txt.PadRight(tabsize);
                {
                    string step_type = "<Procedural>  ";
                    // The two type labels have the same width, so the text after them lines up as
                    // well.
                    if ((go as SFCBase).executeAsState) step_type = "<State     >  ";
                    txt += step_type;
                    {
                        txt += "!![" + go.ToString() + "]";
                        activeEditor.Document.AppendText(txt);
                        DocumentLine line = activeEditor.Document.Lines[activeEditor.Document.Lines.Count - 1];
                        line.BackColor = go_color;
                        line.BorderColor = System.Drawing.Color.Black;
                        // The read-only span covers the whole header line plus its line break when
                        // one follows. This means the header cannot be edited or joined to the
                        // next line.
                        TextRange range = new TextRange(line.StartOffset, line.EndOffset + ((line.EndOffset < activeEditor.Document.Length) ? 1 : 0));
                        activeEditor.Layer.Add(new ReadOnlySpanIndicator(null, go_color), range);
                        if (s_param.Length > 0)
                        {
                            // The parameter list gets a line of its own below the header, coloured
                            // and read-only in the same way.
                            s_param = "\n// !!Parameters - [" + s_param + "]";
                            activeEditor.Document.AppendText(s_param);
                            line = activeEditor.Document.Lines[activeEditor.Document.Lines.Count - 1];
                            line.BackColor = go_color;
                            range = new TextRange(line.StartOffset, line.EndOffset + ((line.EndOffset < activeEditor.Document.Length) ? 1 : 0));
                            activeEditor.Layer.Add(new ReadOnlySpanIndicator(null, go_color), range);
                        }
                        if (s_local.Length > 0)
                        {
                            s_local = "\n// !!Locals     - [" + s_local + "]";
                            activeEditor.Document.AppendText(s_local);
                            line = activeEditor.Document.Lines[activeEditor.Document.Lines.Count - 1];
                            line.BackColor = go_color;
                            range = new TextRange(line.StartOffset, line.EndOffset + ((line.EndOffset < activeEditor.Document.Length) ? 1 : 0));
                            activeEditor.Layer.Add(new ReadOnlySpanIndicator(null, go_color), range);
                        }
                    }
                }
            }
        }

        private void insertReadOnlyCode(ref editorTask activeEditor, string txt)
        {
            // Appends text at the end and protects exactly the appended span, from the old length
            // to the new length.
            int len = activeEditor.Document.Length;
            activeEditor.Document.AppendText(txt);
            int newlen = activeEditor.Document.Length;
            TextRange range = new TextRange(len, newlen);
            activeEditor.Layer.Add(new ReadOnlySpanIndicator(null, System.Drawing.Color.Beige), range);
        }

        private void insertCode(ref editorTask activeEditor, GoObject go, string allCode)
        {
            // For a step, "a=1" is written as a newline, then "a=1", then two newlines, leaving a
            // blank line. Text that already starts with a newline gets none added, and MSB text
            // gets no extra newlines at either end.
            if (!allCode.StartsWith("\n") && !activeEditor.isMSB) activeEditor.Document.AppendText("\n");
            activeEditor.Document.AppendText(allCode);
            // Dont append LF if MSB, and last step added has been "." terminated option selected.
            if (!(go is SFCMSB) && !allCode.EndsWith("\n\n"))
            {
                // Text that already ends in a blank line gets nothing more, so objects are always
                // separated by exactly one blank line.
                if (!allCode.EndsWith("\n"))
                    activeEditor.Document.AppendText("\n\n");
                else
                    activeEditor.Document.AppendText("\n");
            }
            // Registering the object here is what lets syncEditorToProject and findEditorGoObject
            // find it later. Objects that return before this call are not in the editor's list.
            activeEditor.goObjects.Add(go);
        }

        #endregion

        /// <summary>
        /// Internal routine to translate all
        /// </summary>
        /// <param name="status"></param>
        private void work_TranslateAll(object status)
        {
            // Runs on the calling thread when status is null; otherwise it runs on a pool thread,
            // with status as the progress window. For each non-expansion, programmable controller
            // it initializes the translator and translates every loaded page. It then compiles
            // IPOs and dumps the translation only if no errors have been recorded so far.
            IProgressCallback callback = (IProgressCallback) status;
            if (callback != null) callback.Begin(0, 1);

            if (callback != null) callback.SetText("Translating controller pages...");
            for (int k = 0; k < pages.Nodes.Count; k++)
            {
                ControllerNode ctlr = (ControllerNode)pages.Nodes[k];
                if (!shouldTranslate(ctlr.Controller)) continue;
                if (!ctlr.Controller.isProgrammable) continue;
                // Attempt initialize and translate only if we are actually going to compile
                if (QS.QS4Translate.Translator.initializeTranslator(ctlr))
                {
                    foreach (SFCPageNode page in ctlr.Nodes)
                    {
                        if (callback != null)
                        {
                            // Before each page, the progress bar is reset to 0 within a range of 0
                            // to 1.
                            callback.SetRange(0, 1);
                            callback.StepTo(0);
                            callback.SetText("Translating controller '" + ctlr.Controller.FriendlyName + "' (" + page.Text + ")");
                        }
                        IVDocument doc = page.getDocument();
                        if (doc == null) continue;

                        Northwoods.Go.GoDocument col = doc.Document;

                        // Translate 
                        TranslateGoCollection(col, page, ctlr, callback);
                        // Check for user abort...
                        if (callback != null)
                        {
                            if (callback.IsAborting)
                            {
                                // An abort, checked after each page, ends the progress window and
                                // records a message directly in the error store. It returns before
                                // the archive bookkeeping and the completion message.
                                callback.End();
                                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS.QS4ErrorType.informational,"Translation aborted.",0));
                                return;
                            }
                        }
                    }
                    // Compile in all the ipo's
                    if (QS4ErrorDS.Instance.ErrorCount == 0)
                    {
                        if (callback != null)
                        {
                            callback.SetRange(0, 1);
                            callback.StepTo(0);
                            callback.SetText("Compiling IPO's for controller '" + ctlr.Controller.FriendlyName + "'...");
                        }
                        Translator.postTranslateIPOs();
                    }
                    // Finally dump the translated project out
                    if (QS4ErrorDS.Instance.ErrorCount == 0)
                    {
                        if (callback != null)
                        {
                            callback.SetRange(0, 1);
                            callback.StepTo(0);
                            callback.SetText("Compiling project for controller '" + ctlr.Controller.FriendlyName + "'...");
                        }
                        // Controller processors share the same translator template ("5300").
                        Translator.dumpTranslation(ctlr, "5300", callback);
                    }
                }
                // Runs for every controller that passed the checks above, whether or not the
                // translator initialized. Publishing later skips any controller whose archive is
                // null. The size message goes to messages, so TranslateAll reports it after the
                // worker ends; 123456 bytes shows as 123,456 with English group separators.
                ctlr.Controller.translatedArchive = Translator.translatedArchive;
                if (ctlr.Controller.translatedArchive != null)
                    messages.Add(new QS.QS4ErrorInfo(QS.QS4ErrorType.informational, ctlr.Controller.FriendlyName + " archive size: " + String.Format("{0:###,###,##0} byte(s)", ctlr.Controller.translatedArchive.Size), 0));
            }
            if (callback != null) callback.SetText("Translation complete...");
            if (callback != null) callback.End();
        }

        private static bool shouldTranslate(ControllerResource c)
        {
            // Expansion controllers and non-programmable controllers are never translated.
            if (c.isExpansion) return false;
            if (!c.isProgrammable) return false;
            return true;
        }

        private static void TranslateGoCollection(Northwoods.Go.IGoCollection col, SFCPageNode page, ControllerNode pcon, IProgressCallback callback)
        {
            // Recurses into nested collections as ParseGoCollection does. A module marked as the
            // starting step is registered with the translator before it is translated, and the
            // progress text names every step.
            foreach (GoObject go in col)
            {
                if (go is SFCBase)
                {
                    // Translate will fail or warn on undefined references!
                    if (go is SFCModule && (go as SFCModule).StartingStep)
                    {
                        QS.QS4Translate.Translator.handleStartingStep(go as SFCModule);
                    }
                    if (callback != null)
                    {
                        callback.SetText("Translating controller '" + pcon.Controller.FriendlyName + "' (" + page.Text + ")\nStep: " + (go as SFCBase).FullName);
                    }
                    QS.QS4Translate.Translator.translateQS4Step(go as SFCBase, pcon);
                }
                else if (go is IGoCollection)
                {
                    // Go through the nested collections
                    TranslateGoCollection(go as IGoCollection, page, pcon, callback);
                }
            }
        }
        #endregion

        #region PUBLISH
        /// <summary>
        /// Publish the translated projects to the controllers (or only the named one) and run them.
        /// </summary>
        /// <param name="controllerName"></param>
        public void PublishAndRun(string controllerName)
        {
            // Runs the publish on the calling thread with no progress window, so every callback
            // call in the worker is skipped. The error window is closed first and reopened
            // afterward to show the results. A null controllerName means all eligible controllers.
            QBMain.MainForm.closeQS4ErrorWindow();
            QBMain.MainForm.closeStatusAndConfigure();
            work_PublishAndRunAll(null,controllerName);
            QBMain.MainForm.openQS4ErrorWindow();
        }

        /// <summary>
        /// Native Windows system call/output processing
        /// </summary>
        void process_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            // Called on a background thread for each output line. Null or empty lines are dropped,
            // and the rest are joined with newlines into pr.outStream, so the parsing of that text
            // never sees blank lines.
            if (string.IsNullOrEmpty(e.Data)) return;
            pr.outStream += e.Data + '\n';
        }

        /// <summary>
        /// Native Windows system call/output processing
        /// </summary>
        void process_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            // Same as the output handler, but collects into pr.errStream.
            if (string.IsNullOrEmpty(e.Data)) return;
            pr.errStream += e.Data + '\n';
        }

        /// <summary>
        /// Use native Windows system to call compiler, mimic command prompt operation w/non-blocking
        /// execution and non-blocking stdout/stderr capture so we can be verbose about what's happening
        /// </summary>
        private void runProcess(string CompilerDir, string executable, string args,bool bsysEXE,bool admin)
        {
            // Runs one external program and records its exit code in pr: -1 if Start returns
            // false, -2 if starting throws, -3 if waiting throws, or else the program's own exit
            // code. With bsysEXE set, executable is used as given, without CompilerDir in front.
            Process process = new Process();

            // Set up the Windows command prompt
            if (bsysEXE) process.StartInfo.FileName = executable;
            else process.StartInfo.FileName = CompilerDir + executable;
            process.StartInfo.WorkingDirectory = CompilerDir;
            process.StartInfo.Arguments = args;
            process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardError = true;
            process.EnableRaisingEvents = true;

            if (admin) process.StartInfo.Verb = "runas";

            // Key parts are asynchronous handlers, and setting the work environment (current folder)
            process.OutputDataReceived += new DataReceivedEventHandler(process_OutputDataReceived);
            process.ErrorDataReceived += new DataReceivedEventHandler(process_ErrorDataReceived);

            // Cleared just before starting, because the handlers append to this shared result.
            pr.clear();

            // execute and wait for exit...
            try
            {
                bool started = process.Start();
                if (!started)
                {
                    pr.exitCode = -1;
                    return;
                }
            }
            catch (Exception) { pr.exitCode = -2; return; }
            try
            {
                // Asynchronous reading begins right after Start, so output is drained while the
                // program runs.
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();

                // Stop gracefully
                do
                {
                    // Polls every 100 ms until the process has exited, then reads its exit code.
                    process.WaitForExit(100);
                } while (!process.HasExited);
                pr.exitCode = process.ExitCode;
                process.Close(); 
            }
            catch (Exception ) { pr.exitCode = -3; }
        }

        /// <summary>
        /// Internal routine to publish and run all translated projects
        /// </summary>
        /// <param name="status"></param>
        /// <param name="controllerName"></param>
        private void work_PublishAndRunAll(object status, string controllerName)
        {
            // Works in three phases over the same filtered controllers. First, each controller is
            // checked over telnet for mapping mode, mapping file and firmware versions; a telnet
            // failure or a declined mode change returns at once. Then, if at least one controller
            // qualified, each one gets its archive, symbol file and mapping file uploaded by FTP.
            // Finally, each one is started over telnet. publishOK ends false if any stage fails.
            publishOK = true;
            string publishControllerName="";
            IProgressCallback callback = (IProgressCallback)status;
            long archiveSize = 0;
            long currentSize = 0;
            int activiecontrollers = 0;
            // Gathers compatibility failures across all controllers, so each one is reported
            // before the publish is cancelled.
            bool nopage = false;
            if (callback != null) callback.Begin();

            // Clears all errors, so the window afterward shows only this publish run's results.
            QS4ErrorDS.Instance.ClearErrors();

            // The filter below is repeated in the upload loop, and the two must stay identical.
            // Otherwise the controllers checked here would differ from the ones uploaded.
            for (int k = 0; k < pages.Nodes.Count; k++)
            {
                ControllerNode ctlr = (ControllerNode)pages.Nodes[k];

                // Unassigned pages really don't have a controller object and show up here as a confounding
                // group of ControllerNodes with no length.
                if (ctlr.Controller.isExpansion) continue;
                // Don't process Unnamed controllers
                if (ctlr.Controller.FriendlyName == null || ctlr.Controller.FriendlyName.Length == 0) continue;
                if (!ctlr.Controller.isProgrammable) continue;
                if (ctlr.Controller.translatedArchive == null) continue;
                if (ctlr.Controller.Address == null || ctlr.Controller.Address.Trim().Length == 0) continue;
                // Check if we are only downloading specific controller by controllerName
                if (controllerName != null)
                {
                    // controllerName is compared with the controller node's ToString, not with the
                    // friendly name.
                    if (!ctlr.ToString().Equals(controllerName)) continue;
                }
                activiecontrollers++;
                publishControllerName = ctlr.Controller.FriendlyName;
                // Only the archives are summed. This total sets the progress range for all
                // uploads.
                archiveSize += ctlr.Controller.translatedArchive.Size;
                // "X" stays when the matching version text is not found in the telnet reply.
                string firmware = "X";
                string inTimeVersion = "X"; 
                try
                {
                    if (callback != null)
                    {
                        callback.SetText("Checking firmware version in controller: " + ctlr.Controller.FriendlyName + "...");
                    }
                    // Telnet on port 23, using the controller's own telnet timeout.
                    QuickBuilder.Util.ScriptingTelnet tel = new ScriptingTelnet(ctlr.Controller.Address, 23, ctlr.Controller.Timeout_TELNET);
                    string path;
                    // The controller directory is a separator, then either the flash path or the
                    // directory prefix, then a separator. The upload loop builds the same path.
                    if (ctlr.Controller.DirectoryPrefix == ControllerResource.PublishPath.FLASH)
                    {
                        path = ctlr.Controller.controllerFileSeparator() + ctlr.Controller.flashPath + ctlr.Controller.controllerFileSeparator();
                    }
                    else
                    {
                        path = ctlr.Controller.controllerFileSeparator() + ctlr.Controller.DirectoryPrefix + ctlr.Controller.controllerFileSeparator();
                    }
                    string type;
                    if (tel.Connect())
                    {
                        // Fixed login sequence: wait for the login prompt, send the fixed user
                        // name, send the controller's password, then wait until either the normal
                        // or the bad prompt appears.
                        tel.WaitForText("Login:  ");
                        tel.SendAndWait("admin", "Password:  ");
                        tel.SendText(ctlr.Controller.Password);
                        tel.WaitForText_DeviceCheck(ctlr.Controller.telnetPrompt(), ctlr.Controller.telnetBadPrompt());
                        // Each command is followed by a wait for the prompt, so every reply is
                        // complete before it is searched.
                        tel.SendText("get versions");
                        tel.WaitForText(ctlr.Controller.telnetPrompt());
                        tel.SendText("12306=1");
                        tel.WaitForText(ctlr.Controller.telnetPrompt());
                        // type is null when the reply has no EtherCAT slave line, and then all
                        // mapping-mode checks are skipped.
                        type = tel.FindStringBetween("EtherCAT Slave enabled", "\r\n", null);
                        if (type != null)
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS.QS4ErrorType.informational, String.Format("Controller EtherCAT Slave enabled {0}", type), 0));
                            // Each mapping mode expects a matching word in the controller's reply.
                            // On a mismatch, the user may let this code switch the controller's
                            // mode, which needs a reboot after the download. Declining
                            // disconnects, records an error and stops the whole publish, including
                            // for controllers not yet checked.
                            if (ctlr.Controller.ECATMode == ControllerResource.ecatModeTypes.TwinCAT_QBMode)
                            {
                                if (!type.Contains("TwinCAT"))
                                {
                                    DialogResult result = QBMain.getYesNo(String.Format("Program is set for {0} but controller is {1}." +
                                                                            "  They must match to continue download. Do you want the controller changed to match prior to new program download?" +
                                                                            "\r\nYou will need to reboot the controller after download if changed.", ctlr.Controller.ECATMode, type));
                                    if (result == DialogResult.Yes)
                                    {
                                        tel.SendText("enable ethercat twincat mode");
                                        tel.WaitForText(ctlr.Controller.telnetPrompt());
                                        tel.SendText("20096=1");
                                        tel.WaitForText(ctlr.Controller.telnetPrompt());
                                        QBMain.Info("Program and controller mapping modes now match, please reboot controller after program download completed.");
                                        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS.QS4ErrorType.informational, "Controller EtherCAT Slave enabled and changed to TwinCAT mode, reboot need.", 0));
                                    }
                                    else
                                    {
                                        tel.Disconnect();
                                        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS.QS4ErrorType.error, String.Format("Controller '{0}' : Program downloading aborted since the EtherCAT slave mapping modes don't match.",
                                                                                                                            ctlr.Controller.FriendlyName), 0));
                                        if (callback != null) callback.End();
                                        publishOK = false;
                                        return;
                                    }
                                }
                                // The local output folder is named after the project file without
                                // its extension and sits beside it, with one subfolder per
                                // controller friendly name. For example, Line.qbp gives folder
                                // Line, then a folder for each controller inside it.
                                // CreateSubdirectory creates the folder if it is missing.
                                System.IO.FileInfo fi = new System.IO.FileInfo(_project.ProjectName);
                                System.IO.DirectoryInfo dirInfo = fi.Directory.CreateSubdirectory(fi.Name.Substring(0, fi.Name.Length - fi.Extension.Length));
                                if (dirInfo != null)
                                {
                                    // Asks the controller for the MD5 of its mapping file, to be
                                    // compared with the local file's hash.
                                    tel.SendText("md5 " + path + "QB_ECAT_Slave.txt");
                                    tel.WaitForText(ctlr.Controller.telnetPrompt());
                                    string cMapMD5 = tel.FindStringBetween("SUCCESS: MD5 = ", ".", "X");
                                    string pmFolder = dirInfo.FullName + System.IO.Path.DirectorySeparatorChar + ctlr.Controller.FriendlyName + System.IO.Path.DirectorySeparatorChar;
                                    if (System.IO.File.Exists(pmFolder + "\\QB_ECAT_Slave.txt"))
                                    {
                                        // certutil's output is read from pr. The line after the
                                        // one containing "MD5 hash of" is the hash, with spaces
                                        // removed so it can be compared with the controller's
                                        // form.
                                        runProcess("", "certutil.exe", " -hashfile \"" + pmFolder + "\\QB_ECAT_Slave.txt\" MD5", true, false);
                                        string nMapMD5 = "";
                                        if (pr.exitCode == 0)
                                        {
                                            string[] lines = pr.outStream.Split('\n');
                                            bool gotline = false;
                                            foreach (string line in lines)
                                            {
                                                if (gotline)
                                                {
                                                    nMapMD5 = line.Replace(" ", "");
                                                    break;
                                                }
                                                if (line.IndexOf("MD5 hash of") >= 0) gotline = true;
                                                else if (line.IndexOf("failed") >= 0) QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS.QS4ErrorType.informational, String.Format("MD5 check on QB_ECAT_Slave.txt failed, check for certutil.exe"), 0));
                                            }
                                        }
                                        else
                                        {
                                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS.QS4ErrorType.informational, String.Format("MD5 process failed to run on Windows, check for certutil.exe"), 0));
                                        }
                                        // These results only inform. A missing controller hash, a
                                        // different hash, or a controller file with no local copy
                                        // each warn that a reboot is needed, and equal hashes
                                        // record a match. None of them stop the download.
                                        if (cMapMD5 == null)
                                        {
                                            QBMain.Info("Program has a mapping file but the controller does not thus does not match, please reboot the controller after the program download is completed and update TwinCAT ESI if needed.");
                                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS.QS4ErrorType.informational, String.Format("New program PDO mapping file does not match the controller, reboot needed after download."), 0));
                                        }
                                        else if (cMapMD5.Equals(nMapMD5))
                                        {
                                            //No error here
                                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS.QS4ErrorType.informational, String.Format("Both new program and controller have the same mapping file"), 0));
                                        }
                                        else
                                        {
                                            QBMain.Info("Program and controller PDO mapping do not match, please reboot the controller after the program download is completed and update TwinCAT ESI if needed.");
                                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS.QS4ErrorType.informational, String.Format("New program PDO mapping file does not match the controller, reboot needed after download."), 0));
                                        }
                                    }
                                    else if (cMapMD5 != null)
                                    {
                                        QBMain.Info("Mapping file exists in the controller but not the new project, please reboot the controller after the program download is completed for new mapping and update TwinCAT ESI if needed.");
                                        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS.QS4ErrorType.informational, String.Format("New program PDO mapping file does not match the controller, reboot needed after download."), 0));
                                    }
                                }
                            }
                            else if (ctlr.Controller.ECATMode == ControllerResource.ecatModeTypes.CTC_Standalone ||
                                        ctlr.Controller.ECATMode == ControllerResource.ecatModeTypes.TwinCAT_Standalone)
                            {
                                if (!type.Contains("standalone"))
                                {
                                    DialogResult result = QBMain.getYesNo(String.Format("Program is set for {0} but controller is {1}." +
                                                                            "  They must match to continue download.\r\nDo you want the controller changed to match prior to program download?" +
                                                                            "\r\nYou will need to reboot the controller after download if changed.", ctlr.Controller.ECATMode, type));
                                    if (result == DialogResult.Yes)
                                    {
                                        tel.SendText("disable ethercat mapping mode");
                                        tel.WaitForText(ctlr.Controller.telnetPrompt());
                                        tel.SendText("20096=1");
                                        tel.WaitForText(ctlr.Controller.telnetPrompt());
                                        QBMain.Info("Program and controller mapping modes now match, please reboot controller after program download completed.");
                                        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS.QS4ErrorType.informational, "Controller EtherCAT Slave enabled and changed to standalone mode, reboot need.", 0));
                                    }
                                    else
                                    {
                                        tel.Disconnect();
                                        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS.QS4ErrorType.error, String.Format("Controller '{0}' : Program downloading aborted since the EtherCAT slave mapping modes don't match.",
                                                                                                                            ctlr.Controller.FriendlyName), 0));
                                        if (callback != null) callback.End();
                                        publishOK = false;
                                        return;
                                    }
                                }
                                if (ctlr.Controller.ECATMode == ControllerResource.ecatModeTypes.TwinCAT_Standalone)
                                {
                                    // The same folder and hash comparison as in the first mode
                                    // branch, with the same non-blocking outcomes.
                                    System.IO.FileInfo fi = new System.IO.FileInfo(_project.ProjectName);
                                    System.IO.DirectoryInfo dirInfo = fi.Directory.CreateSubdirectory(fi.Name.Substring(0, fi.Name.Length - fi.Extension.Length));
                                    if (dirInfo != null)
                                    {
                                        tel.SendText("md5 " + path + "QB_ECAT_Slave.txt");
                                        tel.WaitForText(ctlr.Controller.telnetPrompt());
                                        string cMapMD5 = tel.FindStringBetween("SUCCESS: MD5 = ", ".", "X");
                                        string pmFolder = dirInfo.FullName + System.IO.Path.DirectorySeparatorChar + ctlr.Controller.FriendlyName + System.IO.Path.DirectorySeparatorChar;
                                        if (System.IO.File.Exists(pmFolder + "\\QB_ECAT_Slave.txt"))
                                        {
                                            runProcess("", "certutil.exe", " -hashfile \"" + pmFolder + "\\QB_ECAT_Slave.txt\" MD5", true, false);
                                            string nMapMD5 = "";
                                            if (pr.exitCode == 0)
                                            {
                                                string[] lines = pr.outStream.Split('\n');
                                                bool gotline = false;
                                                foreach (string line in lines)
                                                {
                                                    if (gotline)
                                                    {
                                                        nMapMD5 = line.Replace(" ", "");
                                                        break;
                                                    }
                                                    if (line.IndexOf("MD5 hash of") >= 0) gotline = true;
                                                    else if (line.IndexOf("failed") >= 0) QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS.QS4ErrorType.informational, String.Format("MD5 check on QB_ECAT_Slave.txt failed, check for certutil.exe"), 0));
                                                }
                                            }
                                            else
                                            {
                                                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS.QS4ErrorType.informational, String.Format("MD5 process failed to run on Windows, check for certutil.exe"), 0));
                                            }
                                            if (cMapMD5 == null)
                                            {
                                                QBMain.Info("Program has a mapping file but the controller does not thus does not match, please reboot the controller after the program download is completed and update TwinCAT ESI if needed.");
                                                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS.QS4ErrorType.informational, String.Format("New program PDO mapping file does not match the controller, reboot needed after download."), 0));
                                            }
                                            else if (cMapMD5.Equals(nMapMD5))
                                            {
                                                //No error here
                                                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS.QS4ErrorType.informational, String.Format("Both new program and controller have the same mapping file"), 0));
                                            }
                                            else
                                            {
                                                QBMain.Info("Program and controller PDO mapping do not match, please reboot the controller after the program download is completed and update TwinCAT ESI if needed.");
                                                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS.QS4ErrorType.informational, String.Format("New program PDO mapping file does not match the controller, reboot needed after download."), 0));
                                            }
                                        }
                                        else if (cMapMD5 != null)
                                        {
                                            QBMain.Info("Mapping file exists in the controller but not the new project, please reboot the controller after the program download is completed for new mapping and update TwinCAT ESI if needed.");
                                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS.QS4ErrorType.informational, String.Format("New program PDO mapping file does not match the controller, reboot needed after download."), 0));
                                        }
                                    }
                                }
                            }
                            else if (ctlr.Controller.ECATMode == ControllerResource.ecatModeTypes.None)
                            {
                                if (!type.Contains("QB Mode"))
                                {
                                    DialogResult result = QBMain.getYesNo(String.Format("Program is set for {0} but controller is {1}." +
                                                                            "  They must match to continue download.\r\nDo you want the controller changed to match prior to program download?" +
                                                                            "\r\nYou will need to reboot the controller after download if changed.", ctlr.Controller.ECATMode, type));
                                    if (result == DialogResult.Yes)
                                    {
                                        tel.SendText("enable ethercat ctc qb mode");
                                        tel.WaitForText(ctlr.Controller.telnetPrompt());
                                        tel.SendText("20096=1");
                                        tel.WaitForText(ctlr.Controller.telnetPrompt());
                                        QBMain.Info("Program and controller mapping modes now match, please reboot controller after program download completed.");
                                        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS.QS4ErrorType.informational, "Controller EtherCAT Slave enabled and changed to CTC QB Mode, reboot need.", 0));
                                    }
                                    else
                                    {
                                        tel.Disconnect();
                                        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS.QS4ErrorType.error, String.Format("Controller '{0}' : Program downloading aborted since the EtherCAT slave mapping modes don't match.",
                                                                                                                            ctlr.Controller.FriendlyName), 0));
                                        if (callback != null) callback.End();
                                        publishOK = false;
                                        return;
                                    }
                                }
                            }
                        }
                        // The version strings are searched in the replies gathered during the
                        // session, after disconnecting.
                        tel.Disconnect();

                        type = tel.FindStringBetween("Quickstep ARM9 Application", "Quickstep ARM9 Monitor", "X");
                        // Trimmed so that surrounding whitespace does not affect the string
                        // comparisons below.
                        if (type != null) { firmware = type.Trim(); }

                        type = tel.FindStringBetween("Tenasys INtime Version ", "\r\n", "X");
                        if (type != null) { inTimeVersion = type.Trim(); }
                    }
                    else
                    {
                        // A failed connection stops the whole publish at this controller, and
                        // later controllers are not checked.
                        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS.QS4ErrorType.error, String.Format("Controller '{0}' : Couldn't determine Firmware version via telnet (offline?)", ctlr.Controller.FriendlyName), 0));
                        if (callback != null) callback.End();
                        publishOK = false;
                        return;
                    }
                }
                catch (Exception e)
                {
                    // Any exception during the check is reported with its message and also stops
                    // the whole publish.
                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS.QS4ErrorType.error, String.Format("Controller '{0}' : Couldn't determine Firmware version via telnet (offline?) : {1}", ctlr.Controller.FriendlyName, e.Message), 0));
                    if (callback != null) callback.End();
                    publishOK = false;
                    return;
                }

                // Firmware check for Legacy vs. Optimized (new ThreadX / ARMLinuX)
                if (ctlr.Controller.Compiler == ControllerResource.compilerTypes.OS5_5 && firmware.CompareTo(QBRequirements.MinFirmwareVersionNewThreadX) < 0)
                {
                    nopage = true;
                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS.QS4ErrorType.error, String.Format("Attempting to load newer compiled program into older controller, compile in 'legacy' mode or upgrade firmware."), 0));
                }
                // The upper limit for the plain PC realtime compiler applies only when a runtime
                // version was found. For the 6.3 and 7.0 compilers, a missing version ("X") fails
                // the check.
                if ( ctlr.Controller.Compiler == ControllerResource.compilerTypes.PC_Realtime && ! inTimeVersion.Equals("X") &&
                        inTimeVersion.CompareTo(QBRequirements.MaxINtimeVersion_PC_Realtime) > 0)
                {
                    nopage = true;
                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS.QS4ErrorType.error, String.Format("Attempting to load older PC Realtime into newer 6.3 or greater INtime environment, recompile with PC_Realtime6_3 or PC_Realtime7_0."), 0));
                }
                if ( ctlr.Controller.Compiler == ControllerResource.compilerTypes.PC_Realtime6_3)
                {
                    if (inTimeVersion.Equals("X") || inTimeVersion.CompareTo(QBRequirements.MinINtimeVersion_PC_Realtime6_3) < 0)
                    {
                        nopage = true;
                        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS.QS4ErrorType.error, String.Format("Attempting to load newer PC Realtime 6.3 into older 6.1 INtime environment, recompile with PC_Realtime."), 0));
                    }
                }
                if (ctlr.Controller.Compiler == ControllerResource.compilerTypes.PC_Realtime7_0)
                {
                    if (inTimeVersion.Equals("X") || inTimeVersion.CompareTo(QBRequirements.MinINtimeVersion_PC_Realtime7_0) < 0)
                    {
                        nopage = true;
                        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS.QS4ErrorType.error, String.Format("Attempting to load newer PC Realtime 7.0 into older 6.X INtime environment, recompile with PC_Realtime6_3."), 0));
                    }
                }
		        // The Auto compiler setting is refused on firmware at or above the minimum used by
		        // the OS5_5 check above, so the two checks split controllers at the same version.
		        if (ctlr.Controller.Compiler == ControllerResource.compilerTypes.Auto && firmware.CompareTo(QBRequirements.MinFirmwareVersionNewThreadX) >= 0)
                {
                    nopage = true;
                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS.QS4ErrorType.error, String.Format("Attempting to load older compiled program into newer controller, compile in 'OS5_5' mode or downgrade firmware."), 0));
                }

                // Optimized builds need firmware at or above the optimized minimum, and get a
                // warning below the recommended version; other builds use the legacy limits. Only
                // a version below the minimum is fatal.
                if (ctlr.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                {
                    if (firmware.CompareTo(QBRequirements.MinFirmwareVersionOptimized) < 0)
                    {
                        nopage = true;
                        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS.QS4ErrorType.error, String.Format("Controller '{0}' : Firmware {1} < min supported version {2}", ctlr.Controller.FriendlyName, firmware, QBRequirements.MinFirmwareVersionOptimized), 0));
                    }
                    else if (firmware.CompareTo(QBRequirements.RecommendedFirmwareVersionOptimized) < 0)
                    {
                        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS.QS4ErrorType.warning, String.Format("Controller '{0}' : Firmware {1} < recommended version {2}", ctlr.Controller.FriendlyName, firmware, QBRequirements.RecommendedFirmwareVersionOptimized), 0));
                    }
                    else
                    {
                        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS.QS4ErrorType.informational, String.Format("Controller '{0}' : Firmware {1}", ctlr.Controller.FriendlyName, firmware), 0));
                    }
                }
                else
                {
                    if (firmware.CompareTo(QBRequirements.MinFirmwareVersionLegacy) < 0)
                    {
                        nopage = true;
                        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS.QS4ErrorType.error, String.Format("Controller '{0}' : Firmware {1} < min supported version {2}", ctlr.Controller.FriendlyName, firmware, QBRequirements.MinFirmwareVersionLegacy), 0));
                    }
                    else if (firmware.CompareTo(QBRequirements.RecommendedFirmwareVersionLegacy) < 0)
                    {
                        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS.QS4ErrorType.warning, String.Format("Controller '{0}' : Firmware {1} < recommended version {2}", ctlr.Controller.FriendlyName, firmware, QBRequirements.RecommendedFirmwareVersionLegacy), 0));
                    }
                    else
                    {
                        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS.QS4ErrorType.informational, String.Format("Controller '{0}' : Firmware {1}", ctlr.Controller.FriendlyName, firmware), 0));
                    }
                }
            }
            if (nopage)
            {
                if (callback != null) callback.End();
                publishOK = false;
                return;
            }

            // Make sure controller names are actually named right here.
            if (activiecontrollers == 0)
            {
                // No controller passed the filter. The error names the first controller node when
                // it has a friendly name, and otherwise points to the addresses and names.
                ControllerNode ctlr = (ControllerNode)pages.Nodes[0];
                if (ctlr.Controller.FriendlyName == null || ctlr.Controller.FriendlyName.Length == 0)
                {
                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS.QS4ErrorType.error, String.Format("Could not publish, check IP Address and controller naming."), 0));
                }
                else
                {
                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS.QS4ErrorType.error, String.Format("Controller '{0}' : Could not publish, check IP Address and other controller properties.", ctlr.Controller.FriendlyName), 0));
                }
                if (callback != null) callback.End();
                publishOK = false;
                return;
            }

            // The progress range is in kilobytes of the archives alone; for example, 300000 bytes
            // gives 292. Symbol and mapping bytes also advance currentSize, so positions are
            // clamped to this maximum.
            if (callback != null) callback.SetRange(0, (int)(archiveSize >> 10));

            // Upload and run loop. It uses the same filter as the check loop above.
            for (int k = 0; k < pages.Nodes.Count; k++)
            {
                ControllerNode ctlr = (ControllerNode)pages.Nodes[k];
                // Unassigned pages really don't have a controller object and show up here as a confounding
                // group of ControllerNodes with no length.
                if (ctlr.Controller.isExpansion) continue;
                // Don't process Unnamed controllers
                if (ctlr.Controller.FriendlyName == null || ctlr.Controller.FriendlyName.Length == 0) continue;
                if (!ctlr.Controller.isProgrammable) continue;
                if (ctlr.Controller.translatedArchive == null) continue;
                if (ctlr.Controller.Address == null || ctlr.Controller.Address.Trim().Length == 0) continue;
                // Check if we are only downloading specific controller by controllerName
                if (controllerName != null)
                {
                    if (!ctlr.ToString().Equals(controllerName)) continue;
                }
                publishControllerName = ctlr.Controller.FriendlyName;
                if (callback != null) callback.SetText("Publishing to controller '" + ctlr.Controller.FriendlyName + "'...");
                string fileName = ctlr.Controller.FileName;
                string fileNameSym = ctlr.Controller.SYMName;
                Xceed.Ftp.FtpClient client = null;
                bool hasError = false;
                // Counts failed chunk writes across all three uploads for this controller, up to a
                // limit of 8, and starts again at 0 for each controller.
                int maxRetriesWrite = 0;
                try
                {
                    client = new Xceed.Ftp.FtpClient();
                    client.PassiveTransfer = true;
                    // Timeout_FTP is divided by 1000 for the client, so 5000 becomes 5.
                    client.Timeout = ctlr.Controller.Timeout_FTP / 1000;
                    string IP_Address= ctlr.Controller.Address;
                    // An address in name=value form keeps only the part after the first '='. A
                    // plain address is used as it is.
                    int IPstart = IP_Address.IndexOf('=');
                    if (IPstart > 0) IP_Address = IP_Address.Substring(IPstart + 1);
                    client.Connect( IP_Address );
                    // Fail the connection if it takes more than X ms...
                    if ( ! client.Connected )
                    {
                        // A failed connection records the error, ends the progress window and
                        // moves on to the next controller.
                        publishOK = false;
                        hasError = true;
                        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS.QS4ErrorType.error, String.Format("Publish failed to controller '{0}'", ctlr.Controller.FriendlyName), 0));
                        if (callback != null) callback.SetText("Publish failed (connection timeout) on controller '" + ctlr.Controller.FriendlyName + "'...");
                        if (callback != null) callback.End();
                        continue;
                    }
                    client.Login("admin", ctlr.Controller.Password);
                    int writeBufferSize = 1024;
                    maxRetriesWrite = 0;
                    int maxRetriesWriteLimit = 8;
                    long readbytes ;
                    string label;
                    string controllerPath;
                    // The same directory rule as the telnet check, so the files land where that
                    // check looked.
                    if (ctlr.Controller.DirectoryPrefix == ControllerResource.PublishPath.FLASH)
                    {
                        controllerPath = ctlr.Controller.controllerFileSeparator() + ctlr.Controller.flashPath + ctlr.Controller.controllerFileSeparator();
                    }
                    else
                    {
                        controllerPath = ctlr.Controller.controllerFileSeparator() + ctlr.Controller.DirectoryPrefix + ctlr.Controller.controllerFileSeparator();
                    }
                    byte[] writeBuffer = new byte[writeBufferSize];
                    using (Stream fsWrite = client.GetUploadStream(controllerPath + fileName))
                    {
                        /// Read failures can occur while writing the FTP project, so when a read
                        /// failure occurs, simply Seek the the last known good location and re-try the write.
                        /// Only catch errors BEFORE closing (fsWrite.Dispose()), if error catch is after end of scope, read errors will never be caught.
                        using (Stream fsRead = ctlr.Controller.translatedArchive.OpenRead())
                        {
                            readbytes = fsRead.Length;
                            // Copies in chunks of 1024 bytes. Once the shared retry counter passes
                            // its limit, the read stream is closed and an error is recorded, so
                            // the transfer of this file stops.
                            int midtransfer = fsRead.Read(writeBuffer, 0, writeBufferSize);
                            while (midtransfer > 0)
                            {
                                try
                                {
                                    // Abort mid-transfer if needed
                                    // This won't prevent the controller from reading a fractional project file and rebooting!
                                    if (callback != null && callback.IsAborting)
                                    {
                                        callback.End();
                                        try
                                        {
                                            fsRead.Close();
                                            fsWrite.Close();
                                            client.Disconnect();
                                        }
                                        catch (Exception) { }

                                        return;
                                    }

                                    fsWrite.Write(writeBuffer, 0, midtransfer);
                                    currentSize += midtransfer;
                                    // Position in kilobytes, clamped to the range maximum; for
                                    // example, 10240 bytes sent gives position 10.
                                    int intpos = (int)(currentSize >> 10);
                                    if (intpos > archiveSize >> 10) intpos = (int)(archiveSize >> 10);
                                    if (callback != null) callback.StepTo(intpos);
                                    // For example, 20480 bytes read of a 307200-byte file gives
                                    // "20k of 300k".
                                    label = String.Format("{0:0}k of {1:0}k", fsRead.Position >> 10, readbytes >> 10);
                                    if (callback != null) callback.SetText("Publishing project'" + fileName + "' to controller '" + ctlr.Controller.FriendlyName + "'\n(" + label + ")");
                                }
                                catch (Exception e)
                                {
                                    if (maxRetriesWrite++ < maxRetriesWriteLimit)
                                    {
                                        fsRead.Position -= midtransfer;
                                    }
                                    else
                                    {
                                        publishOK = false;
                                        hasError = true;
                                        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS.QS4ErrorType.error, String.Format("Publish project failed to controller '{0}' : {1}, check for corrupted RAM Disk or full FLASH Disk if connection is OK.", ctlr.Controller.FriendlyName, e.Message), 0));
                                        fsRead.Close();
                                    }
                                }
                                midtransfer = fsRead.Read(writeBuffer, 0, writeBufferSize);
                            }
                        }
                    }

                    /// ///////////////////////////////////////////////////////////////////////////////
                    /// 2 for 1, Program and symbol file get downloaded
                    /// ///////////////////////////////////////////////////////////////////////////////
                    if (!hasError)
                    {
                        // The symbol file is taken from the controller's output folder and
                        // uploaded under SYMName. The same buffer, retry counter and progress
                        // total are shared with the archive upload.
                        QBMain.MainForm.setStatusMessage("[" + ctlr.Controller.FriendlyName + "] Publishing symbols...");
                        // Processes pending window messages so the new status text can be shown.
                        Application.DoEvents();
                        using (Stream fsWrite = client.GetUploadStream(controllerPath + fileNameSym))
                        {
                            System.IO.FileInfo fi = new System.IO.FileInfo(_project.ProjectName);
                            System.IO.DirectoryInfo dirInfo = fi.Directory.CreateSubdirectory(fi.Name.Substring(0, fi.Name.Length - fi.Extension.Length));
                            if (dirInfo != null)
                            {
                                string sourcePath = dirInfo.FullName + System.IO.Path.DirectorySeparatorChar + ctlr.Controller.FriendlyName + System.IO.Path.DirectorySeparatorChar;
                                if ( File.Exists( sourcePath + "\\" + fileNameSym ) )
                                {
                                    using (FileStream fsRead = new FileStream(sourcePath + "\\" + fileNameSym, FileMode.Open, FileAccess.Read))
                                    {
                                        readbytes = fsRead.Length;
                                        int midtransfer = fsRead.Read(writeBuffer, 0, writeBufferSize);
                                        while (midtransfer > 0)
                                        {
                                            try
                                            {
                                                // Abort mid-transfer if needed
                                                // This won't prevent the controller from reading a fractional project file and rebooting!
                                                if (callback != null && callback.IsAborting)
                                                {
                                                    callback.End();
                                                    try
                                                    {
                                                        fsRead.Close();
                                                        fsWrite.Close();
                                                        client.Disconnect();
                                                    }
                                                    catch (Exception) { }

                                                    return;
                                                }

                                                fsWrite.Write(writeBuffer, 0, midtransfer);
                                                currentSize += midtransfer;
                                                int intpos = (int)(currentSize >> 10);
                                                if (intpos > archiveSize >> 10) intpos = (int)(archiveSize >> 10);
                                                if (callback != null) callback.StepTo(intpos);
                                                label = String.Format("{0:0}k of {1:0}k", fsRead.Position >> 10, readbytes >> 10);
                                                if (callback != null) callback.SetText("Publishing symbols'" + fileNameSym + "' to controller '" + ctlr.Controller.FriendlyName + "'\n(" + label + ")");
                                            }
                                            catch (Exception e)
                                            {
                                                if (maxRetriesWrite++ < maxRetriesWriteLimit)
                                                {
                                                    fsRead.Position -= midtransfer;
                                                }
                                                else
                                                {
                                                    publishOK = false;
                                                    hasError = true;
                                                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS.QS4ErrorType.error, String.Format("Publish symbols failed to controller '{0}' : {1}, check for corrupted RAM Disk if connection is OK.", ctlr.Controller.FriendlyName, e.Message), 0));
                                                    fsRead.Close();
                                                }
                                            }
                                            midtransfer = fsRead.Read(writeBuffer, 0, writeBufferSize);
                                        }
                                    }
                                }
                            }
                        }
                    }
  
                    // Write the ECAT mapping file when the mapping mode needs it
                    if (!hasError)
                    {
                        // Any mapping file already on the controller is removed first, ignoring
                        // failures. As a result, the two modes excluded below finish with no
                        // mapping file there, and every other mode uploads the local one when it
                        // exists.
                        try
                        {
                            client.DeleteFile(controllerPath + "QB_ECAT_Slave.txt");
                        }
                        catch (Exception) { }
                        // Only modes other than CTC_Standalone and None get the local mapping file
                        // uploaded.
                        if (ctlr.Controller.ECATMode != ControllerResource.ecatModeTypes.CTC_Standalone && ctlr.Controller.ECATMode != ControllerResource.ecatModeTypes.None)
                        {
                            QBMain.MainForm.setStatusMessage("[" + ctlr.Controller.FriendlyName + "] Publishing ECAT mapping...");
                            Application.DoEvents();
                            using (Stream fsWrite = client.GetUploadStream(controllerPath + "QB_ECAT_Slave.txt"))
                            {
                                System.IO.FileInfo fi = new System.IO.FileInfo(_project.ProjectName);
                                System.IO.DirectoryInfo dirInfo = fi.Directory.CreateSubdirectory(fi.Name.Substring(0, fi.Name.Length - fi.Extension.Length));
                                if (dirInfo != null)
                                {
                                    string sourcePath = dirInfo.FullName + System.IO.Path.DirectorySeparatorChar + ctlr.Controller.FriendlyName + System.IO.Path.DirectorySeparatorChar;
                                    if (File.Exists(sourcePath + "\\QB_ECAT_Slave.txt"))
                                    {
                                        using (FileStream fs = new FileStream(sourcePath + "\\QB_ECAT_Slave.txt", FileMode.Open, FileAccess.Read))
                                        {
                                            readbytes = fs.Length;
                                            int midtransfer = fs.Read(writeBuffer, 0, writeBufferSize);
                                            while (midtransfer > 0)
                                            {
                                                try
                                                {
                                                    // Abort mid-transfer if needed
                                                    // This won't prevent the controller from reading a fractional project file and rebooting!
                                                    if (callback != null && callback.IsAborting)
                                                    {
                                                        callback.End();
                                                        try
                                                        {
                                                            fs.Close();
                                                            fsWrite.Close();
                                                            client.Disconnect();
                                                        }
                                                        catch (Exception) { }

                                                        return;
                                                    }

                                                    fsWrite.Write(writeBuffer, 0, midtransfer);
                                                    currentSize += midtransfer;
                                                    int intpos = (int)(currentSize >> 10);
                                                    if (intpos > archiveSize >> 10) intpos = (int)(archiveSize >> 10);
                                                    if (callback != null) callback.StepTo(intpos);
                                                    label = String.Format("{0:0}k of {1:0}k", fs.Position >> 10, readbytes >> 10);
                                                    if (callback != null) callback.SetText("Publishing ECAT mapping' QB_ECAT_Slave.txt ' to controller '" + ctlr.Controller.FriendlyName + "'\n(" + label + ")");
                                                }
                                                catch (Exception e)
                                                {
                                                    if (maxRetriesWrite++ < maxRetriesWriteLimit)
                                                    {
                                                        fs.Position -= midtransfer;
                                                    }
                                                    else
                                                    {
                                                        publishOK = false;
                                                        hasError = true;
                                                        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS.QS4ErrorType.error, String.Format("Publish symbols failed to controller '{0}' : {1}, check for corrupted RAM Disk if connection is OK.", ctlr.Controller.FriendlyName, e.Message), 0));
                                                        fs.Close();
                                                    }
                                                }
                                                midtransfer = fs.Read(writeBuffer, 0, writeBufferSize);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any other failure during this controller's upload is recorded with its
                    // message, and the loop moves on.
                    publishOK = false;
                    hasError = true;
                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS.QS4ErrorType.error, String.Format("Publish failed to controller '{0}' : {1}", ctlr.Controller.FriendlyName, e.Message), 0));
                }
                try
                {
                    // The session is disconnected here only when the upload had no error.
                    if (!hasError)
                    {
                        if (client != null && client.Connected)
                        {
                            client.Disconnect();
                        }
                        client = null;
                    }
                }
                catch (Exception e)
                {
                    publishOK = false;
                    hasError = true;
                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS.QS4ErrorType.error, String.Format("Publish failed to controller '{0}' : {1}", ctlr.Controller.FriendlyName, e), 0));
                }
                // Only runs with a progress window; it reports whether this controller's upload
                // failed or succeeded.
                if (callback != null)
                    callback.SetText("Publish " + (hasError ? "failed" : "successful") + " to controller '" + ctlr.Controller.FriendlyName + "'"); 

                if (!hasError)
                {
                    // The project is started only after a fully successful upload.
                    if (callback != null) callback.SetText("Running project on controller '" + ctlr.Controller.FriendlyName + "'...");
                    QBMain.MainForm.setStatusMessage("[" + ctlr.Controller.FriendlyName + "] Starting project...");
                    Application.DoEvents();

                    // Need to RUN by Telnetting....
                    try
                    {
                        // Opens a new telnet session, with the same login sequence as the version
                        // check.
                        QuickBuilder.Util.ScriptingTelnet tel = new ScriptingTelnet(ctlr.Controller.Address, 23, ctlr.Controller.Timeout_TELNET);
                        if (tel.Connect())
                        {
                            tel.WaitForText("Login:  ");
                            tel.SendAndWait("admin", "Password:  ");
                            tel.SendText(ctlr.Controller.Password);

                            tel.WaitForText(ctlr.Controller.telnetPrompt());
                            // Sends the numbered command with the opposite value to the one sent
                            // during the version check.
                            tel.SendText("12306=0");
                            tel.WaitForText(ctlr.Controller.telnetPrompt());

                            // When enabled, registers the uploaded file as the startup project,
                            // using the same directory rule as the upload.
                            if (ctlr.Controller.MakeStartupProject)
                            {
                                // FILE SYSTEM BOX INDEPENDENT (WIN/LIN), SEND PATH IS FUNCTION OF CONTROLLER TYPE SELECTED (ThreadX, LINUX)
                                if (ctlr.Controller.DirectoryPrefix == ControllerResource.PublishPath.FLASH)
                                {
                                    tel.SendText("set startup project " + ctlr.Controller.controllerFileSeparator() + ctlr.Controller.flashPath + 
                                        ctlr.Controller.controllerFileSeparator() + fileName);
                                }
                                else
                                {
                                    tel.SendText("set startup project " + ctlr.Controller.controllerFileSeparator() + ctlr.Controller.DirectoryPrefix + 
                                        ctlr.Controller.controllerFileSeparator() + fileName);
                                }
                                string text = tel.WaitForText(ctlr.Controller.telnetPrompt(), true);
                            }

                            // Waits one second before sending the run command.
                            Thread.Sleep(1000);
                            if (ctlr.Controller.DirectoryPrefix == ControllerResource.PublishPath.FLASH)
                            {
                                tel.SendText("run project " + ctlr.Controller.controllerFileSeparator() + ctlr.Controller.flashPath + 
                                        ctlr.Controller.controllerFileSeparator() + fileName);
                            }
                            else
                            {
                                tel.SendText("run project " + ctlr.Controller.controllerFileSeparator() + ctlr.Controller.DirectoryPrefix + 
                                        ctlr.Controller.controllerFileSeparator() + fileName);
                            }
                            string text1 = tel.WaitForText(ctlr.Controller.telnetPrompt(), true);

                            // piece1 skips "ERROR:" and the two characters after it, and piece2 is
                            // the length up to the next carriage return. For example, the reply
                            // "ERROR:  bad file" followed by a carriage return gives "bad file".
                            if (text1.Contains("ERROR:"))
                            {
                                publishOK = false;
                                int piece1 = text1.IndexOf("ERROR:", 0) + 8;
                                int piece2 = text1.IndexOf("\r", piece1) - piece1;
                                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS.QS4ErrorType.error, String.Format("'Run' failed for controller '{0}' : {1}", ctlr.Controller.FriendlyName, text1.Substring(piece1, piece2)) + " Verify the project does not require more axis than is available in the controller.", 0));
                                tel.Disconnect();
                                // A failed run skips the success message and moves on to the next
                                // controller.
                                continue;
                            }
                            tel.Disconnect();
                        }
                        else
                        {
                            publishOK = false;
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS.QS4ErrorType.error, String.Format("'Run' failed for controller '{0}', connection timeout.", ctlr.Controller.FriendlyName), 0));
                            continue;
                        }
                    }
                    catch (Exception e)
                    {
                        publishOK = false;
                        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS.QS4ErrorType.error, String.Format("'Run' failed for controller '{0}' : {1}, try increasing the Telnet timeout.", ctlr.Controller.FriendlyName, e.Message), 0));
                        continue;
                    }

                    // Recorded only when the upload and the run command both succeeded.
                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS.QS4ErrorType.informational, String.Format("SUCCESS ['{0}']:  Project downloaded and started", ctlr.Controller.FriendlyName), 0));
                }
            }
            if (callback != null) callback.End();
        }
        #endregion

        /// <summary>
        /// One editor per task-level object: a task, event, function or MSB, plus the steps loaded
        /// under it. It holds the text document with a read-only span layer, the tree nodes for the
        /// task and its steps, and goObjects, the diagram objects in the order their text was
        /// written.
        /// </summary>
        public class editorTask
        {
            private string name = "";
            private string title = "";
            /// <summary>
            /// Filled by insertCode. syncEditorToProject walks this list to copy text back, and
            /// findEditorGoObject searches it.
            /// </summary>
            public System.Collections.ArrayList goObjects = new System.Collections.ArrayList();
            private UltraTreeNode rootNode;
            private UltraTreeNode activeNode;
            /// <summary>
            /// Vars heading node of an MSB editor. It is null when the MSB has no parsed variables.
            /// </summary>
            public UltraTreeNode varMSBNodes;
            private QS.QS4Document document;
            private SpanIndicatorLayer layer;
            /// <summary>
            /// Step nodes under RootNode, searched by findEditorGoObject for the node matching a
            /// step.
            /// </summary>
            public ArrayList childNodes = new ArrayList();
            /// <summary>
            /// Set only for MSB editors. insertCode and getStepText change their behaviour when it
            /// is set.
            /// </summary>
            public bool isMSB;

            public editorTask(string type)
            {
                // The type string ('step' or 'motion', as loadObject passes it) goes to the
                // document. The read-only layer is registered on the document, so spans added
                // through Layer protect text. Name stays empty until RootNode is set.
                Document = new QS.QS4Document( type, null, true );
                layer = new SpanIndicatorLayer("Read-only", 0);
                document.SpanIndicatorLayers.Add(layer);
                name = "";
            }

            public void addGoObject(Object obj)
            {
                // Adds to the same list that insertCode fills.
                goObjects.Add(obj);
            }
            /// <summary>
            /// Root node in the Task List Tree in the Task and Event Editor dialog.
            /// </summary>
            public UltraTreeNode RootNode
            {
                get { return rootNode; }
                // Setting the root node also sets Name to the node's key, which is what findEditor
                // searches by, and tells the document which task is active.
                set
                {
                    rootNode = value;
                    name = rootNode.Key;
                    // Document class needs to know the enumeration of Tasks...
                    Document.ActiveTask = name;
                }
            }
            /// <summary>
            /// Active node in the Task List Tree in the Task and Event Editor dialog.
            /// </summary>
            public UltraTreeNode ActiveNode
            {
                get { return activeNode; }
                set { activeNode = value; }
            }
            public QS.QS4Document Document
            {
                get { return document; }
                set { document = value; }
            }
            public SpanIndicatorLayer Layer
            {
                get { return layer; }
                set { layer = value; }
            }
            public string Name
            {
                get { return name; }
                set { name = value; }
            }
            public string Title
            {
                get { return title; }
                set { title = value; }
            }
        }

    }
}
