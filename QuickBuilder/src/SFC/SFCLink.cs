/*
 * Draws a blue, orthogonal, node-avoiding link between ports, with an editable label at its source
 * end that holds a transition condition. WriteXml saves the link's part ID, the label text and the
 * part IDs of both ports. ReadXml reads them back in the same order but keeps the port IDs only as
 * strings. fixUpLinks must be called afterwards, once the referenced parts can be found in the
 * document, to turn those IDs into ports and reroute the link. OnPortChanged recolours the link
 * and may hide its label, based on the source node's type and the ports' side flags.
 */
namespace QuickBuilder.SFC
{
    using System;
    using Northwoods.Go;
    using System.Drawing;
    using System.Xml.Serialization;
    using System.Xml.Schema;
    using System.Xml;


    [Serializable]
    public class SFCLink : GoLabeledLink, QuickBuilder.IVLink, IXmlSerializable
    {
        public const float arrowLength = 6.0F;
        public const float shaftLength = 4.0F;
        private const float penWidth = 2.0F;
        /// <summary>
        /// Port part IDs as read by ReadXml, kept as strings until fixUpLinks resolves them; an
        /// empty string means that end had no port.
        /// </summary>
        private string fromID;
        private string toID;

        public SFCLink()
            : base()
        {
            this.init();
        }

        /// <summary>
        /// Called by the constructor. Sets routing, arrowhead and colour, then installs a bordered,
        /// editable but unselectable text label as FromLabel, which the rest of the class treats as
        /// the transition condition.
        /// </summary>
        internal void init()
        {
            this.Style = GoStrokeStyle.RoundedLineWithJumpOvers;
            this.AdjustingStyle = GoLinkAdjustingStyle.Calculate;

            this.Editable = true;
            this.Reshapable = false;

            this.Orthogonal = true;
            this.AvoidsNodes = true;

            this.ToArrowFilled = true;
            this.ToArrowLength = SFCLink.arrowLength;
            this.ToArrowShaftLength = SFCLink.shaftLength;

            this.ToArrow = true;
            this.Brush = Brushes.Blue;
            this.Pen = new Pen(Color.Blue, SFCLink.penWidth);

            GoText transLabel = new GoTextLabel();
            transLabel.Selectable = false;
            transLabel.Editable = true;
            transLabel.BackgroundColor = Color.WhiteSmoke;
            transLabel.Text = "";
            transLabel.Bordered = true;
            transLabel.FontSize = 8.0F;
            transLabel.Bold = false;
            transLabel.TransparentBackground = false;

            this.FromLabel = transLabel;
        }

        /// <summary>
        /// Drops the current route points and recomputes the stroke, so the route is rebuilt from
        /// the ports now attached; fixUpLinks relies on this after reconnecting.
        /// </summary>
        public void ClearAndUpdateRoute()
        {
            this.RealLink.ClearPoints();
            this.RealLink.CalculateStroke();
        }

        protected override void PositionEndLabel(GoObject lab, bool atEnd, PointF a, PointF b, PointF c)
        {
            base.PositionEndLabel(lab, atEnd, a, b, c);
            // Moves the label 8 units sideways and 4 up from where the base placed it. For a=(0,0)
            // and c=(10,0), c is to the right, side is -1, and the label moves 8 left.
            bool right = (c.X >= a.X);
            float side = (right) ? -1 : 1;
            lab.Position = new PointF(lab.Position.X + side * 8.0F, lab.Position.Y - 4.0F);
        }

        #region IVLink Members
        public virtual void ReadXml(System.Xml.XmlReader r)
        {
            // Steps past the start element; the children must then come in the order id, optional
            // trans, fromID, toID, matching WriteXml.
            r.Read();
            this.PartID = XmlConvert.ToInt32(r.ReadElementString("id"));
            if (r.LocalName.Equals("trans"))
            {
                if (this.FromLabel != null)
                {
                    (this.FromLabel as GoText).Text = r.ReadElementString("trans");
                }
                else
                {
                    // With no label, the trans text is still consumed so the reader stays
                    // positioned on fromID.
                    r.ReadElementString("trans");
                }
            }
            this.fromID = r.ReadElementString("fromID");
            this.toID = r.ReadElementString("toID");
            r.ReadEndElement();
        }

        public virtual void fixUpLinks(QuickBuilder.IVDocument doc)
        {
            // Requires ReadXml to have set fromID and toID first; empty IDs leave that end
            // unchanged.
            if (fromID.Length > 0)
            {
                GoObject obj = (GoObject)doc.Document.FindPart(XmlConvert.ToInt32(fromID));
                // If the found part is not a GoPort, this end becomes unconnected.
                this.FromPort = obj as GoPort;
            }
            if (toID.Length > 0)
            {
                GoObject obj = (GoObject)doc.Document.FindPart(XmlConvert.ToInt32(toID));
                this.ToPort = obj as GoPort;
            }
            this.ClearAndUpdateRoute();
        }

        public virtual void WriteXml(System.Xml.XmlWriter w)
        {
            w.WriteStartElement("vlink");
            // Records the runtime type name, so subclasses write their own class.
            w.WriteAttributeString("class", this.GetType().ToString());
            w.WriteElementString("id", XmlConvert.ToString(this.PartID));
            w.WriteElementString("trans", (this.FromLabel as GoText).Text);
            // An unconnected end is written as an empty element, which fixUpLinks later skips.
            if (this.FromPort == null)
            {
                w.WriteElementString("fromID", "");
            }
            else
            {
                w.WriteElementString("fromID", XmlConvert.ToString((this.FromPort.GoObject as GoPort).PartID));
            }
            if (this.ToPort == null)
            {
                w.WriteElementString("toID", "");
            }
            else
            {
                w.WriteElementString("toID", XmlConvert.ToString((this.ToPort.GoObject as GoPort).PartID));
            }
            w.WriteEndElement();
        }

        /// <summary>
        /// Returning null is allowed for IXmlSerializable, so no schema is supplied.
        /// </summary>
        public virtual XmlSchema GetSchema()
        {
            return null;
        }
        #endregion

        public override void OnPortChanged(IGoPort port, int subhint, int oldI, object oldVal, RectangleF oldRect, int newI, object newVal, RectangleF newRect)
        {
            base.OnPortChanged(port, subhint, oldI, oldVal, oldRect, newI, newVal, newRect);


            SFCPort toHere = this.ToPort as SFCPort;
            SFCPort fromHere = this.FromPort as SFCPort;

            if (fromHere != null)
            {

                // If any link leaving the source port starts at a no-transition node, the label is
                // hidden and cleared, the link turns olive drab, and the method returns before the
                // side-based colouring below.
                foreach (IGoLink link in fromHere.DestinationLinks)
                {
                    if (this.FromLabel != null)
                    {
                        if (SFCLink.isNoTransition(link.FromNode))
                        {
                            this.FromLabel.Visible = false;
                            (this.FromLabel as GoText).Text = "";
                            this.Brush = Brushes.OliveDrab;
                            this.Pen = new Pen(Color.OliveDrab, SFCLink.penWidth);
                            return;
                        }
                        else { this.FromLabel.Visible = true; }
                    }
                }
            }
            // Green needs both ends to be SFCPorts with at least one side flag set; every other
            // case, including a non-SFCPort end, falls back to blue.
            if (toHere != null && fromHere != null && (toHere.side || fromHere.side))
            {
                this.Brush = Brushes.Green;
                this.Pen = new Pen(Color.Green, SFCLink.penWidth);
            }
            else
            {
                this.Brush = Brushes.Blue;
                this.Pen = new Pen(Color.Blue, SFCLink.penWidth); 
            }
        }

        /**
         * These nodes don't keep track of their outgoing link's transition.
         * The link keeps which node it came from.
         * 
         * @param p - node's reference
         * @return
         */
        public static bool isNoTransition(IGoNode p)
        {
            // Decision, done, function and event nodes count as no-transition; any other node,
            // null included, gives false.
            if (p is SFCDecision) return true;
            if (p is SFCDone) return true;
            if (p is SFCFunction) return true;
            if (p is SFCEvent) return true;
            return false;
        }

        /**
         * Gets the text of this link's transition label, or an empty
         * string when the link has no label.
         * 
         * @return Condition of the link.
         */
        public string getTransitionCondition()
        {
            if (this.FromLabel == null) { return ""; }
            return (this.FromLabel as GoText).Text;
        }

        /**
         * Sets a transition condition's text to given argument.
         * 
         * @param condition - String to be set as transition condition.
         **/
        public void setTransitionCondition(string condition)
        {
            if (this.FromLabel == null) { return; }
            (this.FromLabel as GoText).Text = condition;
        }

        public GoText getTransitionObject()
        {
            // Yields null when there is no label or it is not a GoText.
            return this.FromLabel as GoText;
        }

        /**
         * Checks if a link's transition condition is changed or still the same.
         * 
         * @param txt - Text object representing the transition condition.
         * @return true || false.
         **/
        public Boolean TransitionChanged(GoText txt)
        {
            if (this.FromPort as SFCPort != null)
            {
                foreach (IGoLink link in (this.FromPort as SFCPort).DestinationLinks)
                {
                    /* If there is a label for this link AND if this link comes from an SFCBase 
                     * AND if the node it goes to is NOT an SFCDone then the transition 
                     * should be changed.
                     */
                    if (this.FromLabel != null)
                    {
                        if (link.FromNode is SFCBase && !(link.ToNode is SFCDone))
                        {
                            (link.FromNode as SFCBase).Parse();
                            // The source node is re-parsed before the change is reported.
                            return true;
                        }
                        /**
                         * If the node this link comes from is an SFCBase AND the 
                         * node this link is going to is an SFCDone then the transition
                         * for this link should NOT be changed.
                         **/
                        else if (link.FromNode is SFCBase && link.ToNode is SFCDone)
                        {
                            return false;
                        }
                    }
                }
            }
            // Also reached when the source port is not an SFCPort, there is no label, or no
            // outgoing link starts at an SFCBase.
            return true;
        }
    }
}
