/*
 * Keeps a list of library files in a drop-down and shows the chosen library's items in a detail
 * list. Loading a file adds it and selects it, and that selection change refills the list through
 * showItems. Add, Delete and New change the in-memory Library and then rewrite its whole file with
 * save. The Libraries string round-trips the set of open files, enableAdd is driven from outside
 * by the page selection, and dragging list rows hands the selected items to a drop target as a
 * copy.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Northwoods.Go;
using QuickBuilder.ProjectResources;

namespace QuickBuilder
{
    /// <summary>
    /// The library pane: open library files (*.qbl), the items of the chosen one, which are
    /// dragged onto a page to paste them, and Add, which stores the objects selected on the page,
    /// with the resources they use, as a new item. Every change is saved to the file at once.
    /// </summary>
    public class QBLibControl : UserControl
    {
        /// <summary>
        /// Holds Library objects, not strings; every handler casts SelectedItem back and treats
        /// anything else as nothing selected.
        /// </summary>
        private readonly ComboBox libraries = new ComboBox();
        private readonly ListView list = new ListView();
        private readonly Button addButton = new Button();

        public QBLibControl()
        {
            FlowLayoutPanel bar = new FlowLayoutPanel();
            bar.Dock = DockStyle.Top;
            bar.AutoSize = true;
            libraries.DropDownStyle = ComboBoxStyle.DropDownList;
            libraries.SelectedIndexChanged += delegate { showItems(); };
            bar.Controls.Add(libraries);
            bar.Controls.Add(button("Open...", open_Click));
            bar.Controls.Add(button("New...", new_Click));
            addButton.Text = "Add";
            addButton.AutoSize = true;
            addButton.Enabled = false;
            addButton.Click += add_Click;
            bar.Controls.Add(addButton);
            bar.Controls.Add(button("Delete", delete_Click));
            list.Dock = DockStyle.Fill;
            list.View = View.Details;
            list.Columns.Add("Name", 100);
            list.Columns.Add("Description", 100);
            list.Columns.Add("Modified", 100);
            list.Columns.Add("User", 60);
            // The drag payload is the ListView's SelectedItems collection itself, offered only
            // with the Copy effect, so a drop target has to accept that type.
            list.ItemDrag += delegate { list.DoDragDrop(list.SelectedItems, DragDropEffects.Copy); };
            Controls.Add(list);
            Controls.Add(bar);
        }

        private static Button button(string text, EventHandler click)
        {
            Button b = new Button();
            b.Text = text;
            b.AutoSize = true;
            b.Click += click;
            return b;
        }

        /// <summary>
        /// The open library files, apart by ';'. Files that cannot be read are left out.
        /// </summary>
        public string Libraries
        {
            // Joins file names in combo order, e.g. two libraries give "a.qbl;b.qbl"; with none
            // open the result is an empty string.
            get
            {
                string s = "";
                foreach (Library lib in libraries.Items)
                    s += (s.Length > 0 ? ";" : "") + lib.filename;
                return s;
            }
            set
            {
                // Clears before loading, and a null value is read as empty; empty segments such as
                // in "a.qbl;;b.qbl" are skipped. Each successful load selects its library, so the
                // last readable file ends up selected.
                libraries.Items.Clear();
                foreach (string f in (value ?? "").Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    try
                    {
                        load(f);
                    }
                    catch (Exception)
                    {
                        // a moved or damaged file is dropped from the list
                    }
                }
            }
        }

        /// <summary>
        /// Add is possible while objects are selected on the page.
        /// </summary>
        public void enableAdd(bool on)
        {
            addButton.Enabled = on;
        }

        private void load(string file)
        {
            // The library is added to the combo only after ReadXml returns, so a file that fails
            // to read leaves the list unchanged and the exception goes to the caller.
            Library lib = new Library();
            lib.filename = file;
            lib.shortname = Path.GetFileName(file);
            using (XmlReader r = XmlReader.Create(file))
                lib.ReadXml(r);
            // Setting SelectedIndex raises SelectedIndexChanged, which shows the new library's
            // items.
            libraries.SelectedIndex = libraries.Items.Add(lib);
        }

        private static void save(Library lib)
        {
            // XmlWriter.Create replaces an existing file, so each save writes the library out
            // whole.
            using (XmlWriter w = XmlWriter.Create(lib.filename))
                lib.WriteXml(w);
        }

        private void showItems()
        {
            // Rebuilds the list from the selected library's items; with nothing selected the list
            // is left empty.
            list.Items.Clear();
            Library lib = libraries.SelectedItem as Library;
            if (lib != null)
                list.Items.AddRange(lib.items.ToArray());
        }

        private void open_Click(object sender, EventArgs e)
        {
            OpenFileDialog d = new OpenFileDialog();
            d.Filter = "Libraries|*.qbl";
            if (d.ShowDialog(this) != DialogResult.OK)
                return;
            try
            {
                load(d.FileName);
            }
            catch (Exception ex)
            {
                QBMain.Error("Could not open the library: " + ex.Message);
            }
        }

        private void new_Click(object sender, EventArgs e)
        {
            SaveFileDialog d = new SaveFileDialog();
            d.Filter = "Libraries|*.qbl";
            if (d.ShowDialog(this) != DialogResult.OK)
                return;
            // The empty library is written to disk at once, creating the file before it is listed.
            Library lib = new Library();
            lib.filename = d.FileName;
            lib.shortname = Path.GetFileName(d.FileName);
            save(lib);
            libraries.SelectedIndex = libraries.Items.Add(lib);
        }

        private void add_Click(object sender, EventArgs e)
        {
            Library lib = libraries.SelectedItem as Library;
            if (lib == null)
            {
                QBMain.Info("Open or make a library first.");
                return;
            }
            // A cancelled or blank name adds nothing.
            string name = LorsaLia.InputForm.InputBox("Name of the library item?", "QuickBuilder", "") as string;
            if (string.IsNullOrEmpty(name))
                return;
            GoSelection sel = QBMain.MainForm.projView.Selection;
            LibraryItem li = new LibraryItem();
            // Copies the objects selected on the page into the item's own document with no offset.
            li.document.CopyFromCollection(sel, false, false, new SizeF(0, 0), null);
            // Each base-folder resource that references at least one selected object is cloned
            // once into the item; the break stops the same resource being added again for a second
            // matching object.
            foreach (ResourceObjectNode r in QBProject.Instance.Document.Page.ResourceManager.getBaseFolder().ResObjCollection)
            {
                foreach (GoObject o in sel)
                {
                    if (r.References.ContainsKey(o))
                    {
                        li.resources.Add((ResourceObjectNode)r.Clone());
                        break;
                    }
                }
            }
            // Sub-items follow the column order: an empty description, the current local time as
            // Modified and the login name as User.
            ListViewItem item = new ListViewItem(name);
            item.ImageIndex = 0;
            item.SubItems.Add("");
            item.SubItems.Add(DateTime.Now.ToString());
            item.SubItems.Add(Environment.UserName);
            // The Tag carries the LibraryItem, so the stored objects and resources travel with the
            // row.
            item.Tag = li;
            lib.items.Add(item);
            save(lib);
            showItems();
        }

        private void delete_Click(object sender, EventArgs e)
        {
            Library lib = libraries.SelectedItem as Library;
            if (lib == null)
                return;
            // Removes the selected rows from the library; the file is rewritten even when nothing
            // was selected.
            foreach (ListViewItem item in list.SelectedItems)
                lib.items.Remove(item);
            save(lib);
            showItems();
        }
    }
}
