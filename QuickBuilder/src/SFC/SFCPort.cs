using System;
using Northwoods.Go;
using System.Drawing;

namespace QuickBuilder.SFC
{
    [Serializable]
    public class SFCPort : GoGeneralNodePort
    {// flag indicating this port is for inbound transition (at top) or from TFE (side).
        public bool inbound;
        // flag indicated this port is on either side of the box (otherwise on top)
        public bool side;

        public SFCPort(bool inbound, bool side, bool left)
        : base()
        {
            init(inbound, side, left);
        }

        internal void init(bool _inbound, bool _side, bool _left)
        {
            this.inbound = _inbound;
            this.side = _side;
            this.Brush = Brushes.LightGray;
            this.Pen = Pens.Black;
            if (_side)
            {
                // Side ports get a left or right style and connect at the middle of that side;
                // top/bottom ports link downward from the bottom middle into the top middle.
                this.Style = _left ? (GoPortStyle)25 : (GoPortStyle)27;
                this.FromSpot = (_left ? GoObject.MiddleLeft : GoObject.MiddleRight);
                this.ToSpot = (_left ? GoObject.MiddleLeft : GoObject.MiddleRight);
            }
            else
            {
                this.Style = (GoPortStyle)2;
                this.FromSpot = GoObject.MiddleBottom;
                this.ToSpot = GoObject.MiddleTop;
            }
            Size = new SizeF(8f, 8f);
            this.Visible = true;
            // An inbound port can only receive links and an outbound one can only start them.
            this.IsValidFrom = !_inbound;
            this.IsValidTo = _inbound;
            this.IsValidSelfNode = true;
            // Side ports use a longer end segment (12 against 8) so links clear the box edge.
            this.EndSegmentLength = (float)(side ? 12 : 8);
            this.AutoRescales = false;
        }

        public override bool IsValidLink(IGoPort toPort)
        {
            // Links are always validated from their source port, so an inbound port never starts
            // one.
            if (this.inbound) return false;     // "to" not allowed
            if (!base.IsValidLink(toPort)) return false;

            SFCPort sp = toPort as SFCPort;
            if (sp == null) return false;

            // A side port on a goto may gather several links, so only this port's own count is
            // checked here.
            if (sp.side && (LinksCount == 0)) return sameTFE(sp);   // connecting to goto
            
            // Every other port carries at most one link at each end.
            if (LinksCount > 0) return false;       // only one link per port

            if( sp.LinksCount > 0 ) return false;   // only one link per port
            return sameTFE(sp);
        }

        /// <summary>
        /// Return true if the parent node of this port and the
        /// destination port have a common parent tfe or self.
        /// </summary>
        /// <returns></returns>
        public bool sameTFE(SFCPort dest)
        {
            GoObject g1 = this.GoObject.ParentNode;
            GoObject g2 = dest.ParentNode;
            
            // Nodes outside any TFE, or ports not on SFC nodes, may connect freely; otherwise both
            // ends must share the same TFE.
            if (g1 is SFCBase && g2 is SFCBase)
            {
                if ((g1 as SFCBase).ParentTFEorSelf == null) return true;
                if ((g2 as SFCBase).ParentTFEorSelf == null) return true;
                return (g1 as SFCBase).ParentTFEorSelf.Equals(
                    (g2 as SFCBase).ParentTFEorSelf);
            }
            return true;
        }

    }
}
