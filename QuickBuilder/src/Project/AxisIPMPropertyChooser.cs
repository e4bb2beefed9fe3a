/*
 * A modal dialog splits a set of property names between a hidden list and a visible list, and the
 * user moves selected names across with two buttons. Initialize takes a name-to-bool dictionary,
 * puts the true entries in the visible list and the false ones in the hidden list, then shows the
 * dialog and returns its result. On OK the same dictionary object is cleared and refilled from the
 * two lists, so the caller sees the new choices in place. Closing any other way leaves the
 * dictionary untouched and yields Cancel. Hovering over a list item shows a description looked up
 * from a static table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NUnit.Framework;

namespace QuickBuilder.Project
{
    /// <summary>
    /// Marked as an NUnit fixture so the test method below can be run by a test runner, which
    /// creates the form through its parameterless constructor.
    /// </summary>
    [TestFixture] 
    public class AxisIPMPropertyChooser : Form
    {
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Holds the names whose dictionary value is false; both lists are sorted and allow
        /// extended multi-selection.
        /// </summary>
        private System.Windows.Forms.ListBox hidelist;
        private System.Windows.Forms.ListBox showlist;
        private System.Windows.Forms.Button hideButton;
        private System.Windows.Forms.Button showButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        /// <summary>
        /// One tooltip is shared by both lists, and doTip replaces its text for whichever list the
        /// pointer is over.
        /// </summary>
        private System.Windows.Forms.ToolTip tips;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AxisIPMPropertyChooser));
            this.hidelist = new System.Windows.Forms.ListBox();
            this.showlist = new System.Windows.Forms.ListBox();
            this.hideButton = new System.Windows.Forms.Button();
            this.showButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.tips = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // hidelist
            // 
            this.hidelist.FormattingEnabled = true;
            this.hidelist.Location = new System.Drawing.Point(7, 11);
            this.hidelist.Name = "hidelist";
            this.hidelist.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.hidelist.Size = new System.Drawing.Size(124, 199);
            this.hidelist.Sorted = true;
            this.hidelist.TabIndex = 0;
            this.hidelist.MouseMove += new System.Windows.Forms.MouseEventHandler(this.hidelist_MouseMove);
            this.hidelist.SelectedValueChanged += new System.EventHandler(this.hidelist_SelectedValueChanged);
            // 
            // showlist
            // 
            this.showlist.FormattingEnabled = true;
            this.showlist.Location = new System.Drawing.Point(204, 12);
            this.showlist.Name = "showlist";
            this.showlist.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.showlist.Size = new System.Drawing.Size(124, 199);
            this.showlist.Sorted = true;
            this.showlist.TabIndex = 1;
            this.showlist.MouseMove += new System.Windows.Forms.MouseEventHandler(this.showlist_MouseMove);
            this.showlist.SelectedValueChanged += new System.EventHandler(this.showlist_SelectedValueChanged);
            // 
            // hideButton
            // 
            this.hideButton.Image = ((System.Drawing.Image)(resources.GetObject("hideButton.Image")));
            this.hideButton.Location = new System.Drawing.Point(137, 93);
            this.hideButton.Name = "hideButton";
            this.hideButton.Size = new System.Drawing.Size(61, 23);
            this.hideButton.TabIndex = 2;
            this.hideButton.UseVisualStyleBackColor = true;
            this.hideButton.Click += new System.EventHandler(this.hideButton_Click);
            // 
            // showButton
            // 
            this.showButton.Image = ((System.Drawing.Image)(resources.GetObject("showButton.Image")));
            this.showButton.Location = new System.Drawing.Point(137, 122);
            this.showButton.Name = "showButton";
            this.showButton.Size = new System.Drawing.Size(61, 23);
            this.showButton.TabIndex = 3;
            this.showButton.UseVisualStyleBackColor = true;
            this.showButton.Click += new System.EventHandler(this.showButton_Click);
            // 
            // okButton
            // 
            this.okButton.Image = ((System.Drawing.Image)(resources.GetObject("okButton.Image")));
            this.okButton.Location = new System.Drawing.Point(137, 187);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(61, 23);
            this.okButton.TabIndex = 4;
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(25, 213);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(88, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "hidden properties";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(224, 214);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(85, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "visible properties";
            // 
            // AxisIPMPropertyChooser
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(340, 238);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.showButton);
            this.Controls.Add(this.hideButton);
            this.Controls.Add(this.showlist);
            this.Controls.Add(this.hidelist);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "AxisIPMPropertyChooser";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Axis/IPM Property Chooser";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.AxisPropertyChooser_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Maps a list item's exact text to a longer description; a name with no entry here shows
        /// its own text as the tooltip. The table is static, so every instance shares it.
        /// </summary>
        public static Dictionary<string, string> tooltips = new Dictionary<string, string>();
        static AxisIPMPropertyChooser()
        {
            tooltips["targetgen"] = "parameters/variables used by the target generator";
            tooltips["tuning"] = "position/velocity loop tuning parameters";
            tooltips["status"] = "axis mode/status variables";
            tooltips["setup"] = "axis set-up variables";
            tooltips["torque"] = "parameters/variables relevent to torque";
            tooltips["velocity"] = "parameters/variables relevent to velocity";
            tooltips["position"] = "parameters/variables relevent to position";
            tooltips["master"] = "parameters/variables used in master mode";
            tooltips["slave"] = "parameters/variables used in slave mode";
            tooltips["gearing"] = "parameters/variables used in gearing";
            tooltips["QS2"] = "parameters/variables used in QS2 mode";
            tooltips["diagnostic"] = "parameters/variables relevent to diagnostics";
            tooltips["other"] = "other parameters/variables (uncommon)";
        }
        /// <summary>
        /// The caller's dictionary, kept by reference so okButton_Click can write the results back
        /// into it.
        /// </summary>
        Dictionary<string, bool> list;
        /// <summary>
        /// Set only by the OK button; the FormClosed handler turns it into the DialogResult that
        /// ShowDialog returns.
        /// </summary>
        bool confirm = false;

        public AxisIPMPropertyChooser()
        {
            InitializeComponent();
        }

        [Test]
        public void test()
        {
            // Entries test2, test3, test5 and test7 are true, so four names start in the visible
            // list and three in the hidden list.
            Dictionary<string, bool> list = new Dictionary<string, bool>();
            list["test1"] = false;
            list["test2"] = true;
            list["test3"] = true;
            list["test4"] = false;
            list["test5"] = true;
            list["test6"] = false;
            list["test7"] = true;
            this.Initialize(list);
        }

        public DialogResult Initialize(Dictionary<string, bool> list)
        {
            // Reset so a form reused after an earlier OK still reports Cancel unless OK is pressed
            // again.
            this.confirm = false;
            // save/store dictionary that will be used to retrieved the 
            //  default values
            this.list = list;
            // update the show and hide controls based on contents of dictionary
            foreach (KeyValuePair<string, bool> pair in list)
            {
                // Because both lists are Sorted, items appear alphabetically whatever the
                // dictionary's order.
                if (pair.Value) this.showlist.Items.Add(pair.Key);
                else this.hidelist.Items.Add(pair.Key);
            }

            // reset enables
            this.hideButton.Enabled = false;
            // Nothing is selected yet, so both move buttons stay disabled until a
            // SelectedValueChanged handler enables one.
            this.showButton.Enabled = false;
            
            // Blocks until the form closes; the result comes from the DialogResult set in
            // AxisPropertyChooser_FormClosed.
            return this.ShowDialog();
        }

        private void hideButton_Click(object sender, EventArgs e)
        {
            // Moves every selected visible name to the hidden list; with no selection it does
            // nothing.
            if (this.showlist.SelectedItems.Count == 0) return;
            List<string> temp = new List<string>();
            this.hidelist.SelectedItems.Clear();
            foreach (string value in this.showlist.SelectedItems)
            {
                // add to list
                this.hidelist.Items.Add(value);
                // store in temp so when you remove the items from here it takes effect in the other
                temp.Add(value);
            }
            // remove all those in the temp from list
            foreach (string value in temp)
            {
                // Removal waits until the enumeration above has finished, because removing inside
                // that loop would change showlist.SelectedItems while it is being iterated.
                this.showlist.Items.Remove(value);
            }
        }
        /// <summary>
        /// Mirror of hideButton_Click: moves the selected hidden names to the visible list.
        /// </summary>
        private void showButton_Click(object sender, EventArgs e)
        {
            if (this.hidelist.SelectedItems.Count == 0) return;
            List<string> temp = new List<string>();
            this.showlist.SelectedItems.Clear();
            foreach (string value in this.hidelist.SelectedItems)
            {
                // add to list
                this.showlist.Items.Add(value);
                // store in temp so when you remove the items from here it takes effect in the other
                temp.Add(value);
            }
            // remove all those in the temp from list
            foreach (string value in temp)
            {
                this.hidelist.Items.Remove(value);
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            this.confirm = true;
            // Clearing and refilling keeps the caller's dictionary instance. For example, moving
            // test1 to the visible list leaves list["test1"] set to true after OK.
            this.list.Clear();
            foreach (string name in this.showlist.Items)
            {
                this.list[name] = true;
            }
            foreach (string name in this.hidelist.Items)
            {
                this.list[name] = false;
            }
            this.Close();
        }

        private void AxisPropertyChooser_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Any close other than OK, such as the title-bar close button, leaves confirm false,
            // so the caller gets Cancel.
            this.DialogResult = this.confirm ? DialogResult.OK : DialogResult.Cancel;
        }

        private void showlist_SelectedValueChanged(object sender, EventArgs e)
        {
            if (this.showlist.SelectedItems.Count == 0)
            {
                this.hideButton.Enabled = false; return;
            }
            // A selection in one list disables the opposite move button and clears the other
            // list's selection, so only one move direction is offered at a time.
            this.hideButton.Enabled = true;
            this.showButton.Enabled = false;
            this.hidelist.SelectedItems.Clear();
        }

        private void hidelist_SelectedValueChanged(object sender, EventArgs e)
        {
            if (this.hidelist.SelectedItems.Count == 0)
            {
                this.showButton.Enabled = false; return;
            }
            // Mirror of the showlist handler for selections in the hidden list.
            this.showButton.Enabled = true;
            this.hideButton.Enabled = false;
            this.showlist.SelectedItems.Clear();
        }

        private void hidelist_MouseMove(object sender, MouseEventArgs e)
        {
            doTip(this.hidelist, e); 
        }

        private void showlist_MouseMove(object sender, MouseEventArgs e)
        {
            doTip(this.showlist, e);
        }

        private void doTip(ListBox box, MouseEventArgs e)
        {
            string text = "";
            // IndexFromPoint gives -1 when no item is under the pointer; the range check also
            // rejects any index past the last item.
            int index = box.IndexFromPoint(e.Location);
            if (index >= 0 && index < box.Items.Count) 
            {
                text = box.Items[index].ToString();
            }
            // With no item under the pointer the text stays empty, which clears the tooltip. For
            // example, hovering over "tuning" shows "position/velocity loop tuning parameters",
            // while an unknown name shows itself.
            if (text.Length> 0 && tooltips.ContainsKey(text))
            {
                text = tooltips[text];
            }
            tips.SetToolTip(box, text);
            
        }
    }
}
