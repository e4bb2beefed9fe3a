/*
 * Draws a light salmon diamond with a small black True/False label near its bottom edge. The two
 * are grouped so they move and copy together. The label's value is picked from a drop-down list
 * and is read or written through TFValue.
 */
namespace QuickBuilder.SFC
{
    using Northwoods.Go;
    using System;
    using System.Collections;
    using System.Drawing;
    using System.Windows.Forms;

    [Serializable]
    public class GoTextDiamond : GoGroup
    {
        private GoDiamond dia = new GoDiamond();
        private GoTextQB txt = GoTextQB.CreateText("True", true, 3);

        public GoTextDiamond()
        {
            this.init();
        }

        internal void init()
        {
            this.Height = 48;

            dia.Brush = Brushes.LightSalmon;
            dia.Pen = null;

            txt.TextColor = Color.Black;
            txt.TransparentBackground = true;

            txt.EditorStyle = GoTextEditorStyle.ComboBox;
            txt.DropDownList = true;
            txt.Choices = new ArrayList(new string[] { "True", "False" });

            txt.FontSize = 8;
            txt.Bold = false;

            dia.Selectable = false;
            txt.Selectable = false;

            // Neither the group nor its parts can be selected on their own.
            Selectable = false;
            Editable = false;

            Add(dia); Add(txt);
        }
        public string TFValue
        {
            get
            {
                return txt.Text;
            }
            set
            {
                txt.Text = value;
            }
        }
        /// <summary>
        /// The diamond fills the group, and the label is centred 4 units above the bottom. For
        /// example, with Position (10,20), a 60 by 48 group and a 20 by 12 label, the label goes to
        /// (30,52).
        /// </summary>
        public override void LayoutChildren(GoObject childchanged)
        {
            dia.Bounds = Bounds;
            txt.Position = new PointF(Position.X + Width / 2 - txt.Width / 2, Position.Y + Height - txt.Height - 4);
        }
        protected override void CopyChildren(GoGroup newgroup, GoCopyDictionary env)
        {
            // The base copy duplicates the children, but the copy's fields still point at the
            // originals. env maps each original child to its copy, so both fields are pointed at
            // the copies.
            base.CopyChildren(newgroup, env);
            GoTextDiamond g = (GoTextDiamond)newgroup;
            g.dia = (GoDiamond)(((Hashtable)(env))[dia]);
            g.txt = (GoTextQB)(((Hashtable)(env))[txt]);
        }
        public override GoObject CopyObject(GoCopyDictionary env)
        {
            GoTextDiamond g = (GoTextDiamond)base.CopyObject(env);
            g.dia = (GoDiamond)(((Hashtable)(env))[dia]);
            g.txt = (GoTextQB)(((Hashtable)(env))[txt]);
            return g;
        }
        public MenuItem getContextMenuItem(GoView view)
        {
            return txt.getContextMenuItem(view);
        }
    }
}
