/*
 * Holds the state of the application's main window: registry key paths, the docking, toolbar,
 * tree, tab, editor and list controls the form owns, and the project, debugger, licensing, update
 * and editor-selection state kept alongside them. Dispose is the only behavior here; it releases
 * the component container and then lets the base form tear down its own controls. As a partial
 * class, every other part of QBMain shares these fields, and the static MainForm field is shared
 * across all instances.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Infragistics.Win.UltraWinDock;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinStatusBar;
using Infragistics.Win.UltraWinTree;
using ActiproSoftware.SyntaxEditor;
using System.Diagnostics;
using QuickBuilder.Util;
using CTCThreadLib;

using Infragistics.Win.UltraWinTabControl;
using QuickBuilder.ProjectResources;

namespace QuickBuilder
{
  public partial class QBMain : Form
  {
    /// <summary>
    /// A relative key path with no hive, so each caller picks the hive it opens under; the verbatim
    /// string keeps the backslash as a literal separator. Because this is a public const, other
    /// assemblies compile the value into themselves and must be rebuilt if it changes.
    /// </summary>
    public const string registryLocation = @"Software\Example Automation\QuickBuilder";
    /// <summary>
    /// Same rules as registryLocation: a relative, verbatim path and a public const that is copied
    /// into referencing assemblies at compile time.
    /// </summary>
    public const string registrySupportLocation = @"Software\Example Automation\QuickBuilder Support";

    private bool skipClosed = false;
    /// <summary>
    /// Fully qualified, so it names the type from CTCThreadLib even though that namespace is also
    /// imported.
    /// </summary>
    private CTCThreadLib.UpdaterThread updater;

    /// <summary>
    /// Private const, so only members of this class, including its other partial parts, can read
    /// it.
    /// </summary>
    private const string DockVersion = "1.2.111";

    // Enable/Disable 5200 support
    private const bool hide5200 = true;

    #region IDisposable Members

    /// <summary>
    /// Follows the standard Dispose(bool) pattern. disposing is true for an explicit Dispose call
    /// and false when running from the finalizer, where other managed objects may already be
    /// finalized and must not be touched.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // components stays null if nothing was ever added to the container, so the null check keeps
      // Dispose from throwing in that case.
      if (disposing && components != null)
      {
        // Disposes every component held in the container in one call.
        components.Dispose();
      }

      // Runs last, so the base Form releases its window handle and child controls only after the
      // container has been cleaned up.
      base.Dispose(disposing);
    }
    #endregion
    #region Control Member objects

    /// <summary>
    /// Disposed as a whole in Dispose, but only when disposing is true and the field is not null.
    /// </summary>
    private System.ComponentModel.IContainer components;

    public System.Windows.Forms.ImageList navIL;

    public UltraDockManager udm;

    public UltraStatusBar status;

    public Infragistics.Win.UltraWinTree.UltraTree projTree;

    private System.Windows.Forms.Panel codePanel;
    public QuickBuilder.QS.Editor code;

    private System.Windows.Forms.Panel overPanel;
    public QuickBuilder.Util.BorderedGoOverview overview;

    private System.Windows.Forms.PropertyGrid props;

    private DS_ResTbl ds_restbl;
    public System.Windows.Forms.ImageList resIL;
    public System.Windows.Forms.ImageList projIL;

    private System.Windows.Forms.Panel resPanel;

    public Infragistics.Win.UltraWinTree.UltraTree resTree;

    private System.Windows.Forms.OpenFileDialog openDialog;

    private System.Windows.Forms.SaveFileDialog saveDialog;

    public System.Windows.Forms.ImageList syntax;

    public QuickBuilder.QS.StepEd stepEditor;

    public DS_Project projDS;

    public UnpinnedTabArea _QBMainUnpinnedTabAreaLeft;
    public UnpinnedTabArea _QBMainUnpinnedTabAreaRight;
    public UnpinnedTabArea _QBMainUnpinnedTabAreaTop;
    public UnpinnedTabArea _QBMainUnpinnedTabAreaBottom;

    public AutoHideControl _QBMainAutoHideControl;

    private UltraToolbarsDockArea _resPanel_Toolbars_Dock_Area_Left;

    private Infragistics.Win.UltraWinToolbars.UltraToolbarsManager restm;

    private UltraToolbarsDockArea _resPanel_Toolbars_Dock_Area_Right;

    private UltraToolbarsDockArea _resPanel_Toolbars_Dock_Area_Top;

    private UltraToolbarsDockArea _resPanel_Toolbars_Dock_Area_Bottom;

    private UltraToolbarsDockArea _QBMain_Toolbars_Dock_Area_Left;

    private UltraToolbarsDockArea _QBMain_Toolbars_Dock_Area_Right;

    private UltraToolbarsDockArea _QBMain_Toolbars_Dock_Area_Top;

    private UltraToolbarsDockArea _QBMain_Toolbars_Dock_Area_Bottom;

    private ToolTip projTip;

    private UltraToolbarsDockArea _codePanel_Toolbars_Dock_Area_Left;

    private Infragistics.Win.UltraWinToolbars.UltraToolbarsManager codeUTM;

    private UltraToolbarsDockArea _codePanel_Toolbars_Dock_Area_Right;

    private UltraToolbarsDockArea _codePanel_Toolbars_Dock_Area_Top;

    private UltraToolbarsDockArea _codePanel_Toolbars_Dock_Area_Bottom;

    public UltraToolbarsManager utm;

    public QBLibControl library;

    private DS_QMVar ds_qmvar;
    private UltraTabStripControl sourceTabs;
    private UltraTabSharedControlsPage ultraTabSharedControlsPage1;
    private DS_QCVar ds_qcvar;
    private HelpProvider help;

    private Panel taskPanel;
    public UltraTree task_ultraTree;
    private Panel wizardPanel;
    private UltraTabControl edit_tabControl;
    private UltraTabSharedControlsPage ultraTabSharedControlsPage2;
    private UltraTabPageControl ultraTabPageControl1;
    public QBView projView;
    public QBNet networkView;
    private UltraTabPageControl ultraTabPageControl2;
    private SplitContainer editorContainer;
    private UltraTabControl editorLeftTabControl;
    private UltraTabSharedControlsPage ultraTabSharedControlsPage3;
    private UltraTabControl editorRightTabControl;
    private UltraTabSharedControlsPage ultraTabSharedControlsPage4;
    private UltraTabPageControl ultraTabPageControl3;
    private UltraTabPageControl ultraTabPageControl4;
    private UltraTabPageControl ultraTabPageControl5;
    private QuickBuilder.QS.EditorQB syntaxEditor2;
    private UltraTabPageControl ultraTabPageControl6;
    private QuickBuilder.QS.EditorQB syntaxEditor1;
    public UltraTabControl Brkpts;
    private UltraTabSharedControlsPage ultraTabSharedControlsPage5;
    private UltraTabPageControl ultraTabPageControl7;
    private SplitContainer instruct_splitContainer;
    private UltraTabPageControl ultraTabPageControl8;
    private TXTextControl.TextControl instruct_textControl;
    public ListBox output_ListBox;
    private UltraTabPageControl ultraTabPageControl9;
    private Panel Debugger;
    private TextBox textBox_IP;
    private Label label2;
    private Label label1;
    private ComboBox comboBox_ActiveMSBAxis;
    private TextBox textBox_syntaxEditor1_Title;
    private TextBox textBox_syntaxEditor2_Title;
    private Panel DebuggerMSB;
    private TextBox Axis_mpos_textbox;
    private Label label5;
    private TextBox Axis_tpos_textbox;
    private Label label4;
    private TextBox Axis_fpos_textbox;
    private Label label3;
    public ListBox debugger_ListBox;
    private CheckBox enableMSBMonitoring;
    private Label label6;
    private Button fault_button;
    private WindowDockingArea windowDockingArea11;
    private DockableWindow dockableWindow9;
    private WindowDockingArea windowDockingArea4;
    private DockableWindow dockableWindow7;
    private DockableWindow dockableWindow8;
    private WindowDockingArea windowDockingArea1;
    private DockableWindow dockableWindow3;
    private DockableWindow dockableWindow4;
    private DockableWindow dockableWindow5;
    private DockableWindow dockableWindow6;
    private WindowDockingArea windowDockingArea2;
    private DockableWindow dockableWindow1;
    private DockableWindow dockableWindow2;
    private WindowDockingArea windowDockingArea3;
    private WindowDockingArea windowDockingArea8;
    private WindowDockingArea windowDockingArea7;
    private WindowDockingArea windowDockingArea10;
    private WindowDockingArea windowDockingArea6;
    private WindowDockingArea windowDockingArea9;
    private WindowDockingArea windowDockingArea12;
    private WindowDockingArea windowDockingArea5;
    private Label label8;
    private TextBox Axis_perr_textbox;
    private TextBox Axis_vel_textBox;
    private Label label9;
    private Label Axis_status_label;
    private UltraTabPageControl ultraTabPageControl10;
    private Panel Brkpts_Panel;
    private Panel brk_Panel;
    public ListBox brk_ListBox;
    private Label label17;
    private ComboBox Brkpts_ComboBox;
    private Button clearAllBreakpoints;
    private TextBox lineTracking_TextBox;
    private Label label7;
    private UltraTabPageControl ultraTabPageControl11;
    /// <summary>
    /// Static, so one reference is shared across all QBMain instances. Dispose does not clear it,
    /// so it keeps whatever value it was last given.
    /// </summary>
    public static QBMain MainForm;
    private QBLicense lform;
    /// <summary>
    /// Static like MainForm, so every instance reads and writes the same value. It starts as
    /// DateTime.MinValue until something assigns it.
    /// </summary>
    public static DateTime lastSaveDate;
    private DockableControlPane editorConsole;
    private string lastProject = null;      // Holds last item selected in Project Tree
    private QuickBuilder.Util.MRUManager mruManager;
    private bool importing_Quickstep = false;  //Must know if format of Quickstep source is old ucmd2 QuickStep or newer
    /// <summary>
    /// Created when the field is initialized, before any constructor body runs. readonly stops the
    /// reference from being replaced, but the worker's own handlers and settings can still be
    /// changed.
    /// </summary>
    private readonly System.ComponentModel.BackgroundWorker updaterForQuickBuilder = new System.ComponentModel.BackgroundWorker();
    /// <summary>
    /// readonly, so it can only be set here or in a constructor. If no constructor assigns it, it
    /// stays null.
    /// </summary>
    private readonly string librariesToOpen;
    public string QuickBuilderSupportDirectory;
    public bool insideVisualStudio = false;
    /// <summary>
    /// Public and mutable, so any code holding the form can change which editor counts as active.
    /// </summary>
    public QuickBuilder.QS.EditorQB activeSyntaxEditor;
    private bool groupsActive;
    /// <summary>
    /// readonly, so only a constructor can set it. It stays null if no constructor assigns it.
    /// </summary>
    private readonly SKCLNET.LFile licfile;
    private LorriRio.MSBINFO msbinfo = null;    // MSB variable and other information for monitoring and QuickStep download
    private bool loaded_OpenChanged = false;        //do not allow user to not close project if file was already open and unclosed properly
    private Infragistics.Win.UltraWinTree.UltraTreeNode projTTNode = null;
    private bool editorActive = false;
    /// <summary>
    /// Stored as an int rather than as HoverVarTypes, so any integer can be assigned. It starts at
    /// the numeric value of HoverVarTypes.Values.
    /// </summary>
    public int hoverVars = (int)HoverVarTypes.Values;

    /// <summary>
    /// internal, so any code in the same assembly can read it or replace it, not only this form.
    /// </summary>
    internal LorriRio.BinaryConnection debugConnection;

    /// <summary>
    /// Private and not initialized here, so it starts false.
    /// </summary>
    private bool debuggerEnabled;

    /// <summary>
    /// Public and not initialized here, so it starts false and any code holding the form can set
    /// it.
    /// </summary>
    public bool projectVerified;
    /// <summary>
    /// Not initialized here, so it is null until some member assigns it.
    /// </summary>
    private ControllerResource onlineControllerResource;
    public int debugVar;
    #endregion
  }
}
