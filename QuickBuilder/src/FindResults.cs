/*
 * Wraps each kind of find hit (step code, transition text, step condition text, a resource name
 * and a resource property reference) in a FindResult that can add itself as a row to a results
 * table, bring its location into view, and replace its matched text. Text hits keep the match
 * offset and length. After one hit is replaced, calling bump on the other hits with that hit and
 * the change in length keeps later offsets in the same step correct. Resource hits have no
 * offsets, so their bump does nothing and their length comes from the current name.
 */
using System;
using ActiproSoftware.SyntaxEditor;
using Northwoods.Go;
using QuickBuilder.SFC;

namespace QuickBuilder {
    /// <summary>
    /// Hit inside a step's Code document. The offset is mutable so bump can move it after earlier
    /// replacements in the same step.
    /// </summary>
    class CodeFindResult : FindResult {

        readonly SFCBase qb = null;
        readonly Project.SFCPageNode page;
        /// <summary>
        /// Text of the line containing the hit, taken once at construction. ToString shows this
        /// snapshot, so it does not change after replace.
        /// </summary>
        readonly string line;
        readonly int length;
        int offset;

        public CodeFindResult(SFCBase qb, Project.SFCPageNode page, FindReplaceResult fr) {
            this.qb = qb;
            this.page = page;
            Document d = qb.Code;
            this.line = d.Lines[d.Lines.IndexOf(fr.StartOffset)].Text;
            this.offset = fr.StartOffset;
            this.length = fr.Length;
        }

        public void addToTable(System.Data.DataTable table) {
            System.Data.DataRow dr = table.NewRow();
            dr["Type"] = "Code";
            dr["Page"] = this.page.Text;
            dr["Step"] = this.qb.ID;
            // The row stores the result object itself, not its text.
            dr["Result"] = this;
            table.Rows.Add(dr);
        }

        public void handleSelection() {
            // Switches page only when the hit is on another page, then selects the step in the
            // diagram and scrolls to it.
            if (!QBProject.Instance.SelectedPage.Equals(page)) {
                QBMain.MainForm.changePage(page);
            }
            QBMain.MainForm.projView.Selection.Clear();
            QBMain.MainForm.projView.Selection.Add(qb);
            QBMain.MainForm.projView.ScrollRectangleToVisible(qb.Bounds);

            // Selects the matched range in the code editor from the current offset, so a hit moved
            // by bump is still highlighted in the right place.
            QBMain.MainForm.code.SelectedView.Selection.StartOffset = offset;
            QBMain.MainForm.code.SelectedView.Selection.EndOffset = offset + length;
        }

        public void replace(string s) {
            // Overwrites the original match length at the current offset, directly in the step's
            // own Code document.
            qb.Code.ReplaceText(DocumentModificationType.Replace, offset, length, s);
        }

        /// <summary>
        /// Shifts this hit by delta when f is a code hit in the same step at or before it. Example:
        /// if a hit at 10 of length 3 is replaced by five characters and the caller passes delta 2,
        /// a hit at 20 moves to 22. Because the test is &lt;=, passing this result itself also
        /// shifts it.
        /// </summary>
        public void bump(FindResult f, int delta) {
            if (!(f is CodeFindResult)) return;
            CodeFindResult cfr = f as CodeFindResult;
            if (!cfr.qb.Equals(qb)) return;
            if (cfr.offset <= offset) {
                offset = offset + delta;
            }
        }

        public int getLength() {
            return this.length;
        }

        public override string ToString() {
            return this.line;
        }
    }

    /// <summary>
    /// Hit in a step's transition text. doc is what is shown, while replace rewrites the step's
    /// RawBottomDestinationCondition string.
    /// </summary>
    class TransitionFindResult : FindResult {

        readonly SFCBase qb = null;
        readonly Project.SFCPageNode page;
        readonly Document doc;
        readonly int length;
        int offset;

        public TransitionFindResult(SFCBase qb, Document doc, Project.SFCPageNode page, FindReplaceResult fr) {
            this.qb = qb;
            this.page = page;
            this.doc = doc;
            this.offset = fr.StartOffset;
            this.length = fr.Length;
        }

        public void addToTable(System.Data.DataTable table) {
            System.Data.DataRow dr = table.NewRow();
            dr["Type"] = "Transition";
            dr["Page"] = this.page.Text;
            dr["Step"] = this.qb.ID;
            dr["Result"] = this;
            table.Rows.Add(dr);
        }

        /// <summary>
        /// Unlike the code hit, only the step is selected and no text range is highlighted.
        /// </summary>
        public void handleSelection() {
            if (!QBProject.Instance.SelectedPage.Equals(page)) {
                QBMain.MainForm.changePage(page);
            }
            QBMain.MainForm.projView.Selection.Clear();
            QBMain.MainForm.projView.Selection.Add(qb);
            QBMain.MainForm.projView.ScrollRectangleToVisible(qb.Bounds);
        }

        public void replace(string s) {
            // The transition as it is now: earlier replacements in it have moved this hit (bump).
            string old = qb.RawBottomDestinationCondition;
            // Splits around the match. Example: old "a > 10", offset 4, length 2 and s "20" give
            // "a > " + "20" + "" = "a > 20". Substring throws if offset + length runs past the end
            // of the current string.
            string pre = old.Substring(0, offset);
            string post = old.Substring(offset + length, old.Length - (offset + length));
            old = pre + s + post;
            qb.RawBottomDestinationCondition = old;
        }

        /// <summary>
        /// Same shifting rule as the code hit, limited to transition hits on the same step.
        /// </summary>
        public void bump(FindResult f, int delta) {
            if (!(f is TransitionFindResult)) return;
            TransitionFindResult cfr = f as TransitionFindResult;
            if (!cfr.qb.Equals(qb)) return;
            if (cfr.offset <= offset) {
                offset = offset + delta;
            }
        }

        public int getLength() {
            return this.length;
        }

        public override string ToString() {
            return this.doc.Text;
        }
    }

    /// <summary>
    /// Hit in a step's condition text held in doc. Replace edits doc and then copies its whole text
    /// back to the step.
    /// </summary>
    class InternalFindResult : FindResult {

        readonly SFCBase qb = null;
        readonly Project.SFCPageNode page;
        readonly Document doc;
        readonly int length;
        int offset;

        public InternalFindResult(SFCBase qb, Document doc, Project.SFCPageNode page, FindReplaceResult fr) {
            this.qb = qb;
            this.page = page;
            this.doc = doc;
            this.offset = fr.StartOffset;
            this.length = fr.Length;
        }

        public void addToTable(System.Data.DataTable table) {
            System.Data.DataRow dr = table.NewRow();
            dr["Type"] = "Condition";
            dr["Page"] = this.page.Text;
            dr["Step"] = this.qb.ID;
            dr["Result"] = this;
            table.Rows.Add(dr);
        }

        public void handleSelection() {
            if (!QBProject.Instance.SelectedPage.Equals(page)) {
                QBMain.MainForm.changePage(page);
            }
            QBMain.MainForm.projView.Selection.Clear();
            QBMain.MainForm.projView.Selection.Add(qb);
            QBMain.MainForm.projView.ScrollRectangleToVisible(qb.Bounds);
        }

        public void replace(string s) {
            doc.ReplaceText(DocumentModificationType.Replace, offset, length, s);
            // Must come after the edit, because RawCodeAsText takes the full updated document and
            // later replacements on doc build on it.
            qb.RawCodeAsText = doc.Text;
        }

        /// <summary>
        /// Same shifting rule, limited to condition hits on the same step.
        /// </summary>
        public void bump(FindResult f, int delta) {
            if (!(f is InternalFindResult)) return;
            InternalFindResult cfr = f as InternalFindResult;
            if (!cfr.qb.Equals(qb)) return;
            if (cfr.offset <= offset) {
                offset = offset + delta;
            }
        }

        public int getLength() {
            return this.length;
        }

        public override string ToString() {
            return this.doc.Text;
        }
    }

    /// <summary>
    /// Hit on a resource's name. No text offsets are kept.
    /// </summary>
    class ResourceFindResult : FindResult {

        readonly ProjectResources.ResourceObjectNode r = null;

        public ResourceFindResult(ProjectResources.ResourceObjectNode r) {
            this.r = r;
        }

        public void addToTable(System.Data.DataTable table) {
            System.Data.DataRow dr = table.NewRow();
            dr["Type"] = "Resource";
            // Resources belong to no page or step, so those columns hold empty strings.
            dr["Page"] = "";
            dr["Step"] = "";
            dr["Result"] = this;
            table.Rows.Add(dr);
        }

        public void handleSelection() {
            QBMain.MainForm.BringIntoView(this.r);
        }

        public void replace(string s) {
            // Replaces the whole FriendlyName, not just a part of it.
            r.FriendlyName = s;
        }

        /// <summary>
        /// Nothing to shift, since a replacement covers the whole name.
        /// </summary>
        public void bump(FindResult f, int delta) {

        }

        public int getLength() {
            // Read live, so after replace it reports the length of the new name.
            return r.FriendlyName.Length;
        }

        public override string ToString() {
            // A null FullName is shown as an empty string.
            return r.FullName==null? "": r.FullName;
        }
    }

    /// <summary>
    /// Hit on a reference to a named property of a resource. Replace hands the rename to the
    /// resource.
    /// </summary>
    class ResourcePropertyFindResult : FindResult {

        readonly ProjectResources.IQS4Object r = null;
        readonly string propertyname;

        public ResourcePropertyFindResult(ProjectResources.IQS4Object r, String propertyname) {
            this.r = r;
            this.propertyname = propertyname;
        }

        public void addToTable(System.Data.DataTable table) {
            System.Data.DataRow dr = table.NewRow();
            dr["Type"] = "ResourceProperty";
            dr["Page"] = "";
            dr["Step"] = "";
            dr["Result"] = this;
            table.Rows.Add(dr);
        }

        public void handleSelection() {
            QBMain.MainForm.BringIntoView(this.r);
        }

        public void replace(string s) {
            r.renameResourcePropertyReference(propertyname, s);
        }

        public void bump(FindResult f, int delta) {

        }

        public int getLength() {
            // Length of "FullName.propertyname". For example, "Motor1" and "Speed" give
            // "Motor1.Speed", which is 12 characters.
            return this.ToString().Length;
        }

        public override string ToString() {
            return r.FullName + "." + propertyname;
        }
    }

}
