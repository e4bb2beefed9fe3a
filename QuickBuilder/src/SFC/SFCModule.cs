/*
 * Draws a task node in an SFC diagram: a gold header reading 'Task', or 'Start Task' with a border
 * for the starting task, above an editable name. The header's border is the only store of the
 * start flag. The flag is saved as a 'startstep' element ahead of the base fields. The node widens
 * to fit its name and keeps its position when the name changes.
 */
using System;
using Northwoods.Go;
using System.Drawing;
using System.Xml;
using QuickBuilder.QS;

namespace QuickBuilder.SFC
{
    [Serializable]
    public class SFCModule : TFE
    {
        public SFCModule()
        {
            init(this);
        }

        public SFCModule(bool startstep) : this()
        {
            StartingStep = startstep;
        }

        private static void init(SFCModule m)
        {
            // The header goes in first because StartingStep reads and writes item 0.
            m.ClearItems();
            m.Corner = new SizeF(4, 2);
            m.Resizable = false;
            m.Reshapable = true;
            GoText t = GoTextQB.CreateText("Task", false, -1);
            t.BackgroundColor = Color.Gold;
            t.Bold = true;
            t.Alignment = 256;
            m.AddItem(t, null, null);
            m.stepname.Alignment = 256;
            m.AddItem(m.stepname, null, null);
            TFE.initAndAdd(m);
            // Gives the header the non-start text and border, and rescales the parts to the
            // bounds.
            m.StartingStep = false;
        }

        public bool StartingStep
        {
            get 
            {
                return (GetItem(0) as GoText).Bordered;
            }
            set
            {
                if (value)
                {
                    GoText t = GetItem(0) as GoText;
                    t.Bordered = true;
                    t.Text = "Start Task";
                }
                else
                {
                    GoText t = GetItem(0) as GoText;
                    t.Bordered = false;
                    t.Text = "Task";
                }
                RescaleChildren(this.Bounds);
            }
        }
        
        /// <summary>
        /// Reads 'startstep' before the base fields, the same order in which WriteXml2 writes them.
        /// </summary>
        public override void ReadXml2(XmlReader r) 
        {
            StartingStep = XmlConvert.ToBoolean(r.ReadElementString("startstep"));
            base.ReadXml2(r);
        }

        public override void WriteXml2(XmlWriter w)
        {
            w.WriteElementString("startstep", XmlConvert.ToString(StartingStep));
            base.WriteXml2(w);
        }

        /// <summary>
        /// Only the bottom gets a port; the top has none.
        /// </summary>
        public override GoObject CreateEndPort(bool top)
        {
            if (top) return null;
            return new SFCPort(false, false, false);
        }

        protected override void OnObservedChanged(GoObject observed, int subhint, int oldI, object oldVal, RectangleF oldRect, int newI, object newVal, RectangleF newRect)
        {
            base.OnObservedChanged(observed, subhint, oldI, oldVal, oldRect, newI, newVal, newRect);
            if (observed.Equals(stepname))
            {
                switch (subhint)
                {
                    case 1501:
                        // The location is saved and restored so that widening the node does not
                        // shift it.
                        PointF initialLoc = this.Location;
                        xLayoutChildren(observed);
                        this.Location = initialLoc;
                        break;
                }
            }
        }

        private void xLayoutChildren(GoObject childchanged)
        {
            if (!(childchanged is GoTextQB)) return;
            Graphics g = Graphics.FromHwnd(QBMain.MainForm.Handle);
            if (stepname == null) return;
            SizeF s = g.MeasureString(stepname.Text, stepname.Font);
            // Width never drops below initialWidth: a name measuring 40 with initialWidth 60 stays
            // at 60.
            this.ItemWidth = (s.Width < initialWidth) ? initialWidth : s.Width;
        }
    }
}
