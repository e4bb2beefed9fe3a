/*
 * Runs a singleton Find window that searches the loaded project and lists each match as a row in a
 * DataTable bound to a grid. findB_Click turns the checkboxes and the "Use" combo into options and
 * calls the static find. find clears the table and searches resource names first, when the scope
 * allows. It then walks every controller's pages and then the unassigned pages, recursing through
 * each Go document and searching each SFC's code, transition condition and internal text. Each
 * match is a FindResult object that adds its own row; selecting, replacing and offset bumping are
 * all delegated to that object.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

using ActiproSoftware.SyntaxEditor;
using Northwoods.Go;

using QuickBuilder.Project;
using QuickBuilder.ProjectResources;
using QuickBuilder.QS;
using QuickBuilder.SFC;

#endregion

namespace QuickBuilder
{
  /// <summary>
  /// Find results table
  /// </summary>
  public class QBFind : Form
  {
    /// <summary>
    /// Holds designer components so Dispose can release them with the form.
    /// </summary>
    IContainer components;
    Label findWhatLbl;
    ComboBox findWhatCB;
    RadioButton entireProjectRB;
    GroupBox scopeGB;
    RadioButton pageRB;
    RadioButton controllerRB;
    CheckBox resourcesOnlyCB;
    Button findB;
    CheckBox matchCaseCB;
    CheckBox useChkB;
    ComboBox useCB;
    Infragistics.Win.UltraWinGrid.UltraGrid results;
    Panel topPanel;
    Panel bottomPanel;

    /// <summary>
    /// The one live window, built lazily by Instance and cleared on FormClosing.
    /// </summary>
    static QBFind instance;

    /// <summary>
    /// Results table that every search fills and the grid displays; its four columns come from
    /// initTable.
    /// </summary>
    readonly DataTable _table;

    // Constructor
    QBFind()
    {
      InitializeComponent();
      // The columns must exist before binding, so the grid picks up the Type, Page, Step and
      // Result layout.
      initTable(_table = new DataTable());
      results.DataSource = _table;
    }

    /// <summary>
    /// Instance of the singleton <see cref="QBFind"/> class
    /// </summary>
    public static QBFind Instance
    {
      get
      {
        // After the form has closed, FormClosing has left this null, so a fresh window is built
        // rather than the closed one being handed back.
        if (instance == null)
        {
          instance = new QBFind();
        }

        return instance;
      }
    }

    void QBFind_FormClosing(object sender, FormClosingEventArgs e)
    {
      // Dropping the reference makes the next Instance call construct a new form.
      instance = null;
    }

    void useChkB_CheckedChanged(object sender, EventArgs e)
    {
      // Checking the box selects index 0 (Regular Expessions, the first useCB item). Unchecking
      // sets -1, which findB_Click maps to a normal search.
      if (useChkB.Checked)
      {
        useCB.Enabled = true;
        useCB.SelectedIndex = 0;
      }
      else
      {
        useCB.Enabled = false;
        useCB.SelectedIndex = -1;
      }
    }

    void QBFind_VisibleChanged(object sender, EventArgs e)
    {
      // Refreshes the controller label and the Find button each time the window is shown or
      // hidden.
      updateControls();
    }

    void QBFind_Activated(object sender, EventArgs e)
    {
      // Refreshes again on activation, since the selected controller may have changed while
      // another window had focus.
      updateControls();
    }

    void findWhatCB_TextUpdate(object sender, EventArgs e)
    {
      // Keeps the Find button enabled only while there is text to search for.
      updateControls();
    }

    void findWhatCB_KeyPress(object sender, KeyPressEventArgs e)
    {
    }

    void findWhatCB_KeyDown(object sender, KeyEventArgs e)
    {
      // On Return, updateControls runs first so findB.Enabled matches the current text. The search
      // then runs through the same path as a click, with null event args. Handled stops any
      // further processing of the key.
      if (e.KeyCode == Keys.Return)
      {
        updateControls();
        if (findB.Enabled)
        {
          findB_Click(this, null);
        }
        e.Handled = true;
      }
    }

    void resourcesOnlyCB_CheckedChanged(object sender, EventArgs e)
    {
      // Resource-name mode forces a case-insensitive, plain search: match case is cleared, and
      // both search-type controls are disabled and reset.
      if (resourcesOnlyCB.Checked)
      {
        matchCaseCB.Enabled = false;
        matchCaseCB.Checked = false;

        useChkB.Enabled = false;
        useChkB.Checked = false;

        useCB.Enabled = false;
        useCB.SelectedIndex = -1;
      }
      else
      {
        // Re-enables match case and the Use checkbox. useCB stays disabled until Use is checked
        // again.
        matchCaseCB.Enabled = true;

        useChkB.Enabled = true;

        useCB.Enabled = false;
      }
    }

    void updateControls()
    {
      // With no controller name, the controller scope is labelled as the Scratchpad page(s).
      if (QBProject.Instance.ControllerName == null)
      {
        controllerRB.Text = "'Scratchpad' page(s)";
      }
      else
      {
        controllerRB.Text = "Pages within '" + QBProject.Instance.ControllerName + "'";
      }

      // An empty find text disables Find, and with it the Return shortcut in findWhatCB_KeyDown.
      findB.Enabled = findWhatCB.Text.Length > 0;
    }

    void findB_Click(object sender, EventArgs e)
    {
      // Search type: normal unless another one is selected
      FindReplaceSearchType stype = FindReplaceSearchType.Normal;

      if (useChkB.Checked)
      {
        // Maps the useCB index to a search type: 0 is RegularExpression and 1 is Wildcards. -1, or
        // an unchecked Use box, stays Normal.
        switch (useCB.SelectedIndex)
        {
          case -1:
            stype = FindReplaceSearchType.Normal;
            break;
          case 0:
            stype = FindReplaceSearchType.RegularExpression;
            break;
          case 1:
            stype = FindReplaceSearchType.Wildcards;
            break;
        }
      }

      // Scope comes from two radio buttons: page first, then controller. When neither is checked
      // (entireProjectRB), the whole project is searched. searchRes is true, so resources are
      // included whenever the scope is not a single page.
      find((string)findWhatCB.Text.Clone(), _table, true, 
        pageRB.Checked, QBProject.Instance.SelectedPage,
        controllerRB.Checked, QBProject.Instance.SelectedController,
        stype, matchCaseCB.Checked, resourcesOnlyCB.Checked);

      // Clearing DataSource and setting it again rebinds the grid to the rows that find just
      // added.
      results.DataSource = null;
      results.DataSource = _table;
      if (_table.Rows.Count == 0)
      {
        return;
      }

      // When there are results, the first row becomes active and its FindResult is selected
      // straight away, just as a double click on it would do.
      results.ActiveRow = results.Rows[0];
      handleSelection(_table, 0);
    }

    void results_DoubleClickRow(object sender, Infragistics.Win.UltraWinGrid.DoubleClickRowEventArgs e)
    {
      // ListIndex is the row's position in the bound table, not its display position. The lookup
      // therefore stays correct after the grid is sorted by a header click.
      handleSelection(_table, e.Row.ListIndex);
    }

    static void handleSelection(DataTable table, int idx)
    {
      // A row whose Result cell does not hold a FindResult is ignored.
      DataRow row = table.Rows[idx];

      FindResult result = row["Result"] as FindResult;
      if (result == null)
      {
        return;
      }

      result.handleSelection();
    }

    /// <summary>
    /// Set up the results table format
    /// </summary>
    /// <param name="table"></param>
    public static void initTable(DataTable table)
    {
      // Only the Result column is given a type: it holds the FindResult object that selection,
      // replace and bump read back. The other three columns default to string. Note that the
      // variable names do not match their column captions.
      DataColumn typeCol = new DataColumn("Type");
      DataColumn moduleCol = new DataColumn("Page");
      DataColumn resultCol = new DataColumn("Step");
      DataColumn stepCol = new DataColumn("Result", Type.GetType("QuickBuilder.FindResult"));

      table.Columns.Add(typeCol);
      table.Columns.Add(moduleCol);
      table.Columns.Add(resultCol);
      table.Columns.Add(stepCol);
    }

    /// <summary>
    /// Perform the search
    /// </summary>
    /// <param name="text">search text</param>
    /// <param name="table">results table</param>
    /// <param name="searchRes">search resources</param>
    /// <param name="matchPage">match pages</param>
    /// <param name="spage">matching page name</param>
    /// <param name="matchController">match controller</param>
    /// <param name="scontroller">matching controller name</param>
    /// <param name="stype">search type</param>
    /// <param name="matchCase">match case</param>
    /// <param name="resOnly">match whole reference</param>
    public static void find(string text, DataTable table, bool searchRes, 
      bool matchPage, SFCPageNode spage,
      bool matchController, ProjectNode scontroller,
      FindReplaceSearchType stype, bool matchCase, bool resOnly)
    {
      // Clear the results table
      table.Rows.Clear();

      // Resource matches are collected only when the scope is not a single page and searchRes is
      // set. This places them ahead of all page matches in the table.
      if (!matchPage)
      {
        if (searchRes)
        {
          searchResources(text, matchController, scontroller, table, stype, matchCase, resOnly);
        }
      }

      // Every top-level node under Pages is cast to ControllerNode. Pages whose getDocument
      // returns null are skipped. Page scope takes precedence over controller scope, and when
      // neither is set every page is searched.
      for (int i = 0; i < QBProject.Instance.Pages.Nodes.Count; i++)
      {
        ControllerNode controller = (ControllerNode)QBProject.Instance.Pages.Nodes[i];

        foreach (SFCPageNode page in controller.Nodes)
        {
          IVDocument IVDoc = page.getDocument();

          if (IVDoc == null)
          {
            continue;
          }

          Northwoods.Go.GoDocument doc = IVDoc.Document;

          if (matchPage)
          {
            if (page.Equals(spage))
            {
              searchGoDocument(text, doc, page, table, stype, matchCase, resOnly);
            }
          }
          else
          {
            if (matchController)
            {
              if (controller.Equals(scontroller))
              {
                searchGoDocument(text, doc, page, table, stype, matchCase, resOnly);
              }
            }
            else
            {
              searchGoDocument(text, doc, page, table, stype, matchCase, resOnly);
            }
          }
        }
      }

      // Unassigned pages are searched after all controllers. Under controller scope they match
      // only when the selected controller is the UnassignedPages node itself.
      foreach (SFCPageNode page in QBProject.Instance.UnassignedPages.Nodes)
      {
        IVDocument IVDoc = page.getDocument();

        if (IVDoc == null)
        {
          continue;
        }

        Northwoods.Go.GoDocument doc = IVDoc.Document;

        if (matchPage)
        {
          if (page.Equals(spage))
          {
            searchGoDocument(text, doc, page, table, stype, matchCase, resOnly);
          }
        }
        else
        {
          if (matchController)
          {
            if (QBProject.Instance.UnassignedPages.Equals(scontroller))
            {
              searchGoDocument(text, doc, page, table, stype, matchCase, resOnly);
            }
          }
          else
          {
            searchGoDocument(text, doc, page, table, stype, matchCase, resOnly);
          }
        }
      }
    }

    // Assumes QBProject is loaded
    /// <summary>
    /// Search resources
    /// </summary>
    /// <param name="text">find text</param>
    /// <param name="matchController">match controller</param>
    /// <param name="scontroller">matching controller</param>
    /// <param name="table">result table</param>
    /// <param name="stype">search type</param>
    /// <param name="matchCase">match case</param>
    /// <param name="resOnly">match reference</param>
    public static void searchResources(string text, bool matchController, ProjectNode scontroller, DataTable table, FindReplaceSearchType stype, bool matchCase, bool resOnly)
    {
      // Resource names are compared only as plain text, so a regular-expression or wildcard search
      // returns no resource hits at all.
      if (stype != FindReplaceSearchType.Normal)
      {
        return;
      }

      foreach (ControllerResource controller in QBProject.Instance.Controllers.Nodes)
      {
        if (matchController)
        {
          // A controller resource is in scope when its pages node equals the selected controller.
          // This lines resource scope up with the page scope used in find.
          if (controller.pages.Equals(scontroller))
          {
            searchResources(text, controller, table, matchCase, resOnly);
          }
        }
        else
        {
          searchResources(text, controller, table, matchCase, resOnly);
        }
      }

      // Unassigned resources follow the same rule as unassigned pages: they are included for the
      // whole project, or when UnassignedPages is the selected controller.
      if (matchController)
      {
        if (QBProject.Instance.UnassignedPages.Equals(scontroller))
        {
          searchResources(text, QBProject.Instance.UnassignedResources, table, matchCase, resOnly);
        }
      }
      else
      {
        searchResources(text, QBProject.Instance.UnassignedResources, table, matchCase, resOnly);
      }
    }

    /// <summary>
    /// Search the resources below a resource node
    /// </summary>
    /// <param name="text">find text</param>
    /// <param name="c">resource node</param>
    /// <param name="table">result table</param>
    /// <param name="matchCase">matchCase</param>
    /// <param name="resOnly">resOnly</param>
    public static void searchResources(string text, ResourceNode c, DataTable table, bool matchCase, bool resOnly)
    {
      // Only the immediate SubCollection entries that are ResourceObjectNode are examined. Other
      // node types are skipped without recursing into them.
      foreach (ResourceNode n in c.SubCollection)
      {
        if (n is ResourceObjectNode)
        {
          searchResourceObject(text, n as ResourceObjectNode, table, matchCase, resOnly);
        }
      }
    }

    /// <summary>
    /// Search resource object
    /// </summary>
    /// <param name="text">find text</param>
    /// <param name="r">resource object</param>
    /// <param name="table">result table</param>
    /// <param name="matchCase">matchCase</param>
    /// <param name="resOnly">resOnly</param>
    public static void searchResourceObject(string text, ResourceObjectNode r, DataTable table, bool matchCase, bool resOnly)
    {
      // The name and the text are copied, and both are lowercased unless matchCase is set. The
      // copies used when searching the property references are therefore lowercased as well.
      string name = (string)r.FriendlyName.Clone();
      string searchText = (string)text.Clone();

      if (!matchCase)
      {
        name = name.ToLower();
      }

      if (!matchCase)
      {
        searchText = searchText.ToLower();
      }

      // In reference mode the whole name must be equal, e.g. "motor1" matches "Motor1" but "motor"
      // does not. Independently of whether the name matched, any IQS4Object also reports each of
      // its properties that references the search text.
      if (resOnly)
      {
        if (name.Equals(searchText))
        {
          processResourceMatch(r, table);
        }
        
        IQS4Object qs4object = r as IQS4Object;
        if (qs4object != null)
        {
          string[] properties = qs4object.getPropertiesWhichReferenceResource(searchText);

          foreach (string property in properties)
          {
            ResourcePropertyFindResult gpR = new ResourcePropertyFindResult(qs4object, property);

            gpR.addToTable(table);
          }
        }
      }
      else
      {
        // Otherwise a substring is enough: ignoring case, "mot" matches "Motor1" because
        // "motor1".IndexOf("mot") is 0.
        if (name.IndexOf(searchText) >= 0)
        {
          processResourceMatch(r, table);
        }
      }
    }

    /// <summary>
    /// Resource matched pattern, add to table
    /// </summary>
    /// <param name="r">resource</param>
    /// <param name="table">results table </param>
    public static void processResourceMatch(ResourceObjectNode r, DataTable table)
    {
      // Wraps the matched resource in a result row so selecting it delegates to
      // ResourceFindResult.
      ResourceFindResult gpR = new ResourceFindResult(r);

      gpR.addToTable(table);
    }

    // Plain search, not including resources 
    // Traverse a go collection (document)
    /// <summary>
    /// Search go document
    /// </summary>
    /// <param name="text">find text</param>
    /// <param name="col">what to search</param>
    /// <param name="page">the page</param>
    /// <param name="table">results table</param>
    /// <param name="stype">search type</param>
    /// <param name="resOnly">resOnly</param>
    public static void searchGoDocument(string text, IGoCollection col, SFCPageNode page,
      DataTable table, FindReplaceSearchType stype, bool matchCase, bool resOnly)
    {
      // SFC objects are searched three ways and are not descended into. Any other collection is
      // searched recursively. SFCBase is tested first, so an object that is both goes down the SFC
      // path.
      foreach (GoObject go in col)
      {
        if (go is SFCBase)
        {
          SFCBase qb = go as SFCBase;

          searchCode(text, qb, page, table, stype, matchCase, resOnly);
          searchTransition(text, qb, page, table, stype, matchCase, resOnly);
          searchInternal(text, qb, page, table, stype, matchCase, resOnly);
        }
        else if (go is IGoCollection)
        {
          searchGoDocument(text, go as IGoCollection, page, table, stype, matchCase, resOnly);
        }
      }
    }

    /// <summary>
    /// Search SFC code
    /// </summary>
    /// <param name="text">find text</param>
    /// <param name="qb">SFC</param>
    /// <param name="page">the page</param>
    /// <param name="table">results table</param>
    /// <param name="stype">search type</param>
    /// <param name="resOnly">resOnly</param>
    public static void searchCode(string text, SFCBase qb, SFCPageNode page, DataTable table,
      FindReplaceSearchType stype, bool matchCase, bool resOnly)
    {
      // Searches the SFC's code Document in place, honouring the user's search type and case
      // setting.
      Document doc = qb.Code as Document;

      FindReplaceOptions replacementOptions = new FindReplaceOptions();
      replacementOptions.FindText = text;
      replacementOptions.SearchType = stype;
      replacementOptions.MatchCase = matchCase;

      FindReplaceResultSet search = doc.FindReplace.FindAll(replacementOptions);

      foreach (FindReplaceResult result in search)
      {
        // In reference mode a match is kept only when it is exactly one identifier token: the same
        // start, the same length and key IdentifierToken. For example, "x" found inside "xy"
        // starts at the token but its length is 1, not 2, so it is dropped.
        if (resOnly)
        {
          IToken t = doc.Tokens.GetTokenAtOffset(result.StartOffset);

          if (t == null)
          {
            continue;
          }

          if (t.StartOffset != result.StartOffset ||
              t.Length != result.Length ||
              !t.Key.Equals("IdentifierToken"))
          {
            continue;
          }
        }

        CodeFindResult cR = new CodeFindResult(qb, page, result);

        cR.addToTable(table);
      }
    }

    /// <summary>
    /// Search SFC transition
    /// </summary>
    /// <param name="text">find text</param>
    /// <param name="qb">SFC</param>
    /// <param name="page">the page</param>
    /// <param name="table">results table</param>
    /// <param name="stype">search type</param>
    /// <param name="resOnly">resOnly</param>
    public static void searchTransition(string text, SFCBase qb, SFCPageNode page,
      DataTable table, FindReplaceSearchType stype, bool matchCase, bool resOnly)
    {
      // A null or empty transition condition yields nothing to search.
      string code = qb.RawBottomDestinationCondition;
      if (code == null)
      {
        return;
      }
      if (code.Length == 0)
      {
        return;
      }

      // The raw condition is wrapped in a temporary QS4Document. This gives it a token stream for
      // the reference check, and the result keeps this document as its offset base.
      Document doc = new QS4Document("step", code);

      FindReplaceOptions replacementOptions = new FindReplaceOptions();
      replacementOptions.FindText = text;
      replacementOptions.SearchType = stype;
      replacementOptions.MatchCase = matchCase;
      // This overrides the search type set above, so transition conditions are always searched as
      // plain text, whatever search type the user chose.
      replacementOptions.SearchType = FindReplaceSearchType.Normal;

      // Because SearchType was forced to Normal above, a regex pattern is matched here literally.
      FindReplaceResultSet search = doc.FindReplace.FindAll(replacementOptions);

      foreach (FindReplaceResult result in search)
      {
        if (resOnly)
        {
          IToken t = doc.Tokens.GetTokenAtOffset(result.StartOffset);

          if (t == null)
          {
            continue;
          }

          if (t.StartOffset != result.StartOffset ||
              t.Length != result.Length ||
              !t.Key.Equals("IdentifierToken"))
          {
            continue;
          }
        }

        // The result holds both the SFC and the temporary document, so its offsets refer to the
        // condition text.
        TransitionFindResult tR = new TransitionFindResult(qb,
          doc, page, result);

        tR.addToTable(table);
      }
    }

    /// <summary>
    /// Search SFC internal
    /// </summary>
    /// <param name="text">find text</param>
    /// <param name="qb">SFC</param>
    /// <param name="page">the page</param>
    /// <param name="table">results table</param>
    /// <param name="stype">search type</param>
    /// <param name="resOnly">resOnly</param>
    public static void searchInternal(string text, SFCBase qb, SFCPageNode page, 
      DataTable table, FindReplaceSearchType stype, bool matchCase, bool resOnly)
    {
      // Same pattern as searchTransition, applied to the raw code text. Here the user's search
      // type is honoured.
      string code = qb.RawCodeAsText;
      if (code == null)
      {
        return;
      }
      if (code.Length == 0)
      {
        return;
      }

      Document doc = new QS4Document("step", code);

      FindReplaceOptions replacementOptions = new FindReplaceOptions();
      replacementOptions.FindText = text;
      replacementOptions.SearchType = stype;
      replacementOptions.MatchCase = matchCase;

      FindReplaceResultSet search = doc.FindReplace.FindAll(replacementOptions);

      foreach (FindReplaceResult result in search)
      {
        if (resOnly)
        {
          IToken t = doc.Tokens.GetTokenAtOffset(result.StartOffset);

          if (t == null)
          {
            continue;
          }

          if (t.StartOffset != result.StartOffset ||
              t.Length != result.Length ||
              !t.Key.Equals("IdentifierToken"))
          {
            continue;
          }
        }

        InternalFindResult iR = new InternalFindResult(qb, doc, page, result);

        iR.addToTable(table);
      }
    }

    /// <summary>
    /// Perform a replace all action
    /// </summary>
    /// <param name="table">results table</param>
    /// <param name="text">replace text</param>
    public static void replaceAll(DataTable table, string text)
    {
      // The row count is captured once, then replace is applied to index 0 that many times. This
      // walks every result in table order as long as each replace removes the row it handled.
      int count = table.Rows.Count;
      for (int i = 0; i < count; i++)
      {
        replace(table, 0, text);
      }
    }

    /// <summary>
    /// Replace a find 
    /// </summary>
    /// <param name="table">results</param>
    /// <param name="idx">result index</param>
    /// <param name="text">replace text</param>
    public static void replace(DataTable table, int idx, string text)
    {
      DataRow row = table.Rows[idx];

      // Rows without a FindResult are left in place and nothing is replaced.
      FindResult result = row["Result"] as FindResult;
      if (result == null)
      {
        return;
      }

      result.replace(text);

      // The row is deleted before bumping, so the replaced result does not shift itself.
      table.Rows[idx].Delete();

      // Delta is the replacement length minus result.getLength(), read after the replace. For
      // example, a 5-character match replaced by "ab" gives 2 - 5 = -3.
      bumpTable(table, result, text.Length - result.getLength());
    }

    /// <summary>
    /// Bump differential offsets by an amount
    /// </summary>
    /// <param name="table">results</param>
    /// <param name="f">result</param>
    /// <param name="delta">bump amount</param>
    public static void bumpTable(DataTable table, FindResult f, int delta)
    {
      // Every remaining result is handed the replaced result and the delta, so each can decide
      // whether its own offsets move.
      foreach (DataRow row in table.Rows)
      {
        FindResult result = row["Result"] as FindResult;
        if (result == null)
        {
          continue;
        }

        result.bump(f, delta);
      }
    }

    #region Windows Component Designer generated code

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // Releases the designer components only on an explicit dispose, then lets the base Form
      // clean up.
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the layout and wires the event handlers. The order of the useCB items fixes the
    /// indices that findB_Click maps to search types.
    /// </summary>
    void InitializeComponent()
    {
      Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance9 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance10 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance11 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance12 = new Infragistics.Win.Appearance();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QBFind));
      this.findWhatLbl = new System.Windows.Forms.Label();
      this.findWhatCB = new System.Windows.Forms.ComboBox();
      this.entireProjectRB = new System.Windows.Forms.RadioButton();
      this.scopeGB = new System.Windows.Forms.GroupBox();
      this.pageRB = new System.Windows.Forms.RadioButton();
      this.controllerRB = new System.Windows.Forms.RadioButton();
      this.resourcesOnlyCB = new System.Windows.Forms.CheckBox();
      this.findB = new System.Windows.Forms.Button();
      this.matchCaseCB = new System.Windows.Forms.CheckBox();
      this.useChkB = new System.Windows.Forms.CheckBox();
      this.useCB = new System.Windows.Forms.ComboBox();
      this.results = new Infragistics.Win.UltraWinGrid.UltraGrid();
      this.topPanel = new System.Windows.Forms.Panel();
      this.bottomPanel = new System.Windows.Forms.Panel();
      this.scopeGB.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.results)).BeginInit();
      this.topPanel.SuspendLayout();
      this.bottomPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // findWhatLbl
      // 
      this.findWhatLbl.AutoSize = true;
      this.findWhatLbl.Location = new System.Drawing.Point(3, 9);
      this.findWhatLbl.Name = "findWhatLbl";
      this.findWhatLbl.Size = new System.Drawing.Size(56, 13);
      this.findWhatLbl.TabIndex = 0;
      this.findWhatLbl.Text = "Find what:";
      // 
      // findWhatCB
      // 
      this.findWhatCB.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
      this.findWhatCB.FormattingEnabled = true;
      this.findWhatCB.Location = new System.Drawing.Point(68, 6);
      this.findWhatCB.Name = "findWhatCB";
      this.findWhatCB.Size = new System.Drawing.Size(174, 21);
      this.findWhatCB.TabIndex = 1;
      this.findWhatCB.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.findWhatCB_KeyPress);
      this.findWhatCB.KeyDown += new System.Windows.Forms.KeyEventHandler(this.findWhatCB_KeyDown);
      this.findWhatCB.TextUpdate += new System.EventHandler(this.findWhatCB_TextUpdate);
      // 
      // entireProjectRB
      // 
      this.entireProjectRB.Checked = true;
      this.entireProjectRB.Location = new System.Drawing.Point(28, 17);
      this.entireProjectRB.Name = "entireProjectRB";
      this.entireProjectRB.Size = new System.Drawing.Size(288, 17);
      this.entireProjectRB.TabIndex = 2;
      this.entireProjectRB.TabStop = true;
      this.entireProjectRB.Text = "Entire project";
      this.entireProjectRB.UseVisualStyleBackColor = true;
      // 
      // scopeGB
      // 
      this.scopeGB.Controls.Add(this.pageRB);
      this.scopeGB.Controls.Add(this.controllerRB);
      this.scopeGB.Controls.Add(this.entireProjectRB);
      this.scopeGB.Location = new System.Drawing.Point(258, 12);
      this.scopeGB.Name = "scopeGB";
      this.scopeGB.Size = new System.Drawing.Size(322, 76);
      this.scopeGB.TabIndex = 4;
      this.scopeGB.TabStop = false;
      this.scopeGB.Text = "Scope";
      // 
      // pageRB
      // 
      this.pageRB.Location = new System.Drawing.Point(28, 51);
      this.pageRB.Name = "pageRB";
      this.pageRB.Size = new System.Drawing.Size(160, 17);
      this.pageRB.TabIndex = 4;
      this.pageRB.Text = "Only on this page";
      this.pageRB.UseVisualStyleBackColor = true;
      // 
      // controllerRB
      // 
      this.controllerRB.AutoEllipsis = true;
      this.controllerRB.Location = new System.Drawing.Point(28, 34);
      this.controllerRB.Name = "controllerRB";
      this.controllerRB.Size = new System.Drawing.Size(288, 17);
      this.controllerRB.TabIndex = 3;
      this.controllerRB.UseVisualStyleBackColor = true;
      // 
      // resourcesOnlyCB
      // 
      this.resourcesOnlyCB.AutoSize = true;
      this.resourcesOnlyCB.Location = new System.Drawing.Point(6, 92);
      this.resourcesOnlyCB.Name = "resourcesOnlyCB";
      this.resourcesOnlyCB.Size = new System.Drawing.Size(128, 17);
      this.resourcesOnlyCB.TabIndex = 5;
      this.resourcesOnlyCB.Text = "Resource names only";
      this.resourcesOnlyCB.UseVisualStyleBackColor = true;
      this.resourcesOnlyCB.CheckedChanged += new System.EventHandler(this.resourcesOnlyCB_CheckedChanged);
      // 
      // findB
      // 
      this.findB.Location = new System.Drawing.Point(167, 36);
      this.findB.Name = "findB";
      this.findB.Size = new System.Drawing.Size(75, 23);
      this.findB.TabIndex = 7;
      this.findB.Text = "Find";
      this.findB.UseVisualStyleBackColor = true;
      this.findB.Click += new System.EventHandler(this.findB_Click);
      // 
      // matchCaseCB
      // 
      this.matchCaseCB.AutoSize = true;
      this.matchCaseCB.Location = new System.Drawing.Point(68, 40);
      this.matchCaseCB.Name = "matchCaseCB";
      this.matchCaseCB.Size = new System.Drawing.Size(82, 17);
      this.matchCaseCB.TabIndex = 8;
      this.matchCaseCB.Text = "Match case";
      this.matchCaseCB.UseVisualStyleBackColor = true;
      // 
      // useChkB
      // 
      this.useChkB.AutoSize = true;
      this.useChkB.Location = new System.Drawing.Point(6, 69);
      this.useChkB.Name = "useChkB";
      this.useChkB.Size = new System.Drawing.Size(48, 17);
      this.useChkB.TabIndex = 10;
      this.useChkB.Text = "Use:";
      this.useChkB.UseVisualStyleBackColor = true;
      this.useChkB.CheckedChanged += new System.EventHandler(this.useChkB_CheckedChanged);
      // 
      // useCB
      // 
      this.useCB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.useCB.Enabled = false;
      this.useCB.FormattingEnabled = true;
      this.useCB.Items.AddRange(new object[] {
            "Regular Expessions",
            "Wildcards"});
      this.useCB.Location = new System.Drawing.Point(68, 65);
      this.useCB.Name = "useCB";
      this.useCB.Size = new System.Drawing.Size(174, 21);
      this.useCB.TabIndex = 11;
      // 
      // results
      // 
      appearance1.BackColor = System.Drawing.SystemColors.Window;
      appearance1.BorderColor = System.Drawing.SystemColors.InactiveCaption;
      this.results.DisplayLayout.Appearance = appearance1;
      this.results.DisplayLayout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ResizeAllColumns;
      this.results.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
      this.results.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;
      appearance2.BackColor = System.Drawing.SystemColors.ActiveBorder;
      appearance2.BackColor2 = System.Drawing.SystemColors.ControlDark;
      appearance2.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
      appearance2.BorderColor = System.Drawing.SystemColors.Window;
      this.results.DisplayLayout.GroupByBox.Appearance = appearance2;
      appearance3.ForeColor = System.Drawing.SystemColors.GrayText;
      this.results.DisplayLayout.GroupByBox.BandLabelAppearance = appearance3;
      this.results.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
      this.results.DisplayLayout.GroupByBox.Hidden = true;
      appearance4.BackColor = System.Drawing.SystemColors.ControlLightLight;
      appearance4.BackColor2 = System.Drawing.SystemColors.Control;
      appearance4.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
      appearance4.ForeColor = System.Drawing.SystemColors.GrayText;
      this.results.DisplayLayout.GroupByBox.PromptAppearance = appearance4;
      this.results.DisplayLayout.MaxColScrollRegions = 1;
      this.results.DisplayLayout.MaxRowScrollRegions = 1;
      appearance5.BackColor = System.Drawing.SystemColors.Window;
      appearance5.ForeColor = System.Drawing.SystemColors.ControlText;
      this.results.DisplayLayout.Override.ActiveCellAppearance = appearance5;
      appearance6.BackColor = System.Drawing.SystemColors.Highlight;
      appearance6.ForeColor = System.Drawing.SystemColors.HighlightText;
      this.results.DisplayLayout.Override.ActiveRowAppearance = appearance6;
      this.results.DisplayLayout.Override.AllowAddNew = Infragistics.Win.UltraWinGrid.AllowAddNew.No;
      this.results.DisplayLayout.Override.AllowColMoving = Infragistics.Win.UltraWinGrid.AllowColMoving.WithinGroup;
      this.results.DisplayLayout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
      this.results.DisplayLayout.Override.AllowUpdate = Infragistics.Win.DefaultableBoolean.False;
      this.results.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Dotted;
      this.results.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Dotted;
      appearance7.BackColor = System.Drawing.SystemColors.Window;
      this.results.DisplayLayout.Override.CardAreaAppearance = appearance7;
      appearance8.BorderColor = System.Drawing.Color.Silver;
      appearance8.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
      this.results.DisplayLayout.Override.CellAppearance = appearance8;
      this.results.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
      this.results.DisplayLayout.Override.CellPadding = 0;
      appearance9.BackColor = System.Drawing.SystemColors.Control;
      appearance9.BackColor2 = System.Drawing.SystemColors.ControlDark;
      appearance9.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
      appearance9.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
      appearance9.BorderColor = System.Drawing.SystemColors.Window;
      this.results.DisplayLayout.Override.GroupByRowAppearance = appearance9;
      appearance10.TextHAlignAsString = "Left";
      this.results.DisplayLayout.Override.HeaderAppearance = appearance10;
      this.results.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortSingle;
      this.results.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.WindowsVista;
      appearance11.BackColor = System.Drawing.SystemColors.Window;
      appearance11.BorderColor = System.Drawing.Color.Silver;
      this.results.DisplayLayout.Override.RowAppearance = appearance11;
      this.results.DisplayLayout.Override.RowSelectorHeaderStyle = Infragistics.Win.UltraWinGrid.RowSelectorHeaderStyle.SeparateElement;
      this.results.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.True;
      this.results.DisplayLayout.Override.SelectTypeCell = Infragistics.Win.UltraWinGrid.SelectType.None;
      this.results.DisplayLayout.Override.SelectTypeCol = Infragistics.Win.UltraWinGrid.SelectType.None;
      this.results.DisplayLayout.Override.SelectTypeRow = Infragistics.Win.UltraWinGrid.SelectType.Extended;
      appearance12.BackColor = System.Drawing.SystemColors.ControlLight;
      this.results.DisplayLayout.Override.TemplateAddRowAppearance = appearance12;
      this.results.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
      this.results.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
      this.results.DisplayLayout.ViewStyleBand = Infragistics.Win.UltraWinGrid.ViewStyleBand.OutlookGroupBy;
      this.results.Dock = System.Windows.Forms.DockStyle.Fill;
      this.results.Location = new System.Drawing.Point(0, 0);
      this.results.Name = "results";
      this.results.Size = new System.Drawing.Size(592, 154);
      this.results.TabIndex = 12;
      this.results.DoubleClickRow += new Infragistics.Win.UltraWinGrid.DoubleClickRowEventHandler(this.results_DoubleClickRow);
      // 
      // topPanel
      // 
      this.topPanel.Controls.Add(this.findB);
      this.topPanel.Controls.Add(this.findWhatLbl);
      this.topPanel.Controls.Add(this.useCB);
      this.topPanel.Controls.Add(this.findWhatCB);
      this.topPanel.Controls.Add(this.useChkB);
      this.topPanel.Controls.Add(this.scopeGB);
      this.topPanel.Controls.Add(this.matchCaseCB);
      this.topPanel.Controls.Add(this.resourcesOnlyCB);
      this.topPanel.Dock = System.Windows.Forms.DockStyle.Top;
      this.topPanel.Location = new System.Drawing.Point(0, 0);
      this.topPanel.Name = "topPanel";
      this.topPanel.Size = new System.Drawing.Size(592, 120);
      this.topPanel.TabIndex = 13;
      // 
      // bottomPanel
      // 
      this.bottomPanel.Controls.Add(this.results);
      this.bottomPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.bottomPanel.Location = new System.Drawing.Point(0, 120);
      this.bottomPanel.Name = "bottomPanel";
      this.bottomPanel.Size = new System.Drawing.Size(592, 154);
      this.bottomPanel.TabIndex = 14;
      // 
      // QBFind
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(592, 274);
      this.Controls.Add(this.bottomPanel);
      this.Controls.Add(this.topPanel);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MinimumSize = new System.Drawing.Size(600, 300);
      this.Name = "QBFind";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Find";
      this.TopMost = true;
      this.Activated += new System.EventHandler(this.QBFind_Activated);
      this.VisibleChanged += new System.EventHandler(this.QBFind_VisibleChanged);
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.QBFind_FormClosing);
      this.scopeGB.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.results)).EndInit();
      this.topPanel.ResumeLayout(false);
      this.topPanel.PerformLayout();
      this.bottomPanel.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion
  }
}
