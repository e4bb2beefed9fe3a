using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using Northwoods.Go;
using QuickBuilder;
using QuickBuilder.Project;
using QuickBuilder.QS;
using QuickBuilder.SFC;
using C1.C1Preview;

using ActiproSoftware.SyntaxEditor;

namespace QuickBuilder.SFC
{
	/// <summary>
    /// Summary description for GoSubGraph.
	/// </summary>
	[Serializable]
	public class SFCGroup : GoSubGraph,IVGroup, IXmlSerializable
	{
		/// <summary>
		/// Expanded state read from the file. It is applied only after the children are placed in
		/// addObjects.
		/// </summary>
		private Boolean gexpand;

		public SFCGroup()
		{
			init();
		}

		/// <summary>
		/// Universal Unique ID for the GoObject
		/// </summary>
		public string GUID { get { return ""; } set { } }

		public string ResILIconName
		{
			get { 	return null; }
		}


		// =============  methods used by Java routines ===================== 

		// internal function called by all constructors
		internal void init()
		{
			// (HAVE to override so that all children won't inherit it)
			TopLeftMargin = new SizeF(8,8);
			BottomRightMargin = new SizeF(8,8);
			CollapsedTopLeftMargin = new SizeF(8,8);
			CollapsedBottomRightMargin = new SizeF(8,8);
			Pen p = new Pen((Color.FromArgb(50,Color.LightSteelBlue)),8);
			BorderPen = p;    
			BackgroundColor = Color.FromArgb(5,Color.LightSteelBlue);
			ResizesRealtime = true;
			LabelSpot = 4;
			Label.BackgroundColor = Color.FromArgb(100, Color.LightSteelBlue);
			Label.Bold = false;
			Label.FontSize = 8;
			Label.TextColor = Color.Black;
			Label.TransparentBackground = false;
		}

		
		/// <summary>
        /// Reader and writer.  This is the main code.  It translates all of the values into what they are from
        /// the graphics side of the system into what information is needed to run the QS source and compile it.
		/// </summary>
		/// <param name="r"></param>
		/// 

		#region Serialization Code

		public virtual void ReadXml(System.Xml.XmlReader r)
		{
			//This is the read.  Called when you're reading back from the file to get the values needed to be translated

			r.Read();
			// The element order id, expanded, name must match what WriteXml writes, because
			// ReadElementString reads in sequence.
			PartID = XmlConvert.ToInt32(r.ReadElementString("id"));
			gexpand= XmlConvert.ToBoolean(r.ReadElementString("expanded"));
			Label.Text = r.ReadElementString("name");

			// Children are only collected into rcol here; addObjects adds them to the document
			// later.
			while (r.NodeType != System.Xml.XmlNodeType.EndElement)
			{
				GoObject obj = Persist.deserializeClassedObject(r) as GoObject;
				if (obj != null) {
					rcol.Add(obj);
				}
			}

			r.ReadEndElement();
		}

		public virtual void WriteXml (System.Xml.XmlWriter w)
		{
			//This is the write.  Called when it's time to write it out.

			w.WriteStartElement("vobject");
			w.WriteAttributeString("class", GetType().ToString()); 
			w.WriteElementString("id", XmlConvert.ToString(PartID));
			w.WriteElementString("expanded", XmlConvert.ToString(IsExpanded));
			// The group is expanded while children are written and then restored, so its saved
			// content is the same whether it is collapsed or not.
			bool isCollapsed = !IsExpanded;
			Expand();
			w.WriteElementString("name", Label.Text);
			

			// All objects are written before all links, so that on reading, the ends of each link
			// already exist.
			foreach (GoObject o in this)
				if (o is IXmlSerializable && o is IVObject)
					((IXmlSerializable)o).WriteXml(w);
			foreach (GoObject o in this)
				if (o is IXmlSerializable && o is IVLink)
					((IXmlSerializable)o).WriteXml(w);

			if (isCollapsed)
				Collapse();
			
			w.WriteEndElement();
		}

		public virtual XmlSchema GetSchema()
		{
			return null;
		}

		protected override void CopyChildren(GoGroup newgroup, GoCopyDictionary env)
		{
			// Children are copied while expanded; the copy is then expanded and collapsed so its
			// collapsed state matches this group.
			bool iscollapsed = !IsExpanded;
			Expand();
			base.CopyChildren(newgroup, env);
			SFCGroup gnew = (SFCGroup)newgroup;
			if (iscollapsed)
			{
				Collapse();
				gnew.Expand();
				gnew.Collapse();
			}
		}

        #endregion

        #region Methods used for Java compile

        //This is so we can datadump
        private readonly GoCollection rcol = new GoCollection();
		/// <summary>
		/// Adds the children read from the file to the document, recursing into nested groups, then
		/// groups them. Expand or Collapse runs last so the layout uses the saved state.
		/// </summary>
		public void addObjects(QBView view, IVDocument doc)
		{
			foreach (GoObject child in rcol)
			{
				((GoDocument)doc).Add(child);
				if (child is SFCGroup)
					((SFCGroup)child).addObjects(view, doc);
			}
			// Throws if the view has no SubGraphDraggingTool, because the cast result is used
			// without a check.
			SubGraphDraggingTool dt = (SubGraphDraggingTool)view.FindMouseTool(typeof(SubGraphDraggingTool));
            GoSelection sel = dt.ComputeEffectiveSelection(this.rcol, true);
			if (sel.Primary != null)
				Position = sel.Primary.Position;
			AddCollection(sel, true);
			fixUpLinks(doc);
			if (gexpand)
				Expand();
			else
				Collapse();
		}

		public void fixUpLinks(IVDocument doc)
		{
			foreach (GoObject g in this)
			{
				if (g is IVLink)
					((IVLink)g).fixUpLinks(doc);
				if (g is IVGroup)
					((IVGroup)g).fixUpLinks(doc);
			}

		}
		#endregion


		public override void LayoutChildren(GoObject childchanged)
		{
            // Layout is skipped while the group is being initialized.
            if (Initializing) { return; }
			base.LayoutChildren(childchanged);
		}

        public override GoObject Pick(PointF p, bool selectableOnly)
        {
            if (!this.CanView())
                return null;
            RectangleF r = this.Bounds;
            if (!r.Contains(p))
                return null;
            if (this.Handle != null)
            {
                GoObject found = Handle.Pick(p, selectableOnly);
                if (found != null)
                    return found;
            }
            // Shrinks the bounds by the margins. For 100x80 bounds with 8 on every side, the inner
            // area is 84x64 starting at (8,8).
            SizeF m = this.TopLeftMargin;
            SizeF m2 = this.BottomRightMargin;
            r.X += m.Width;
            r.Y += m.Height;
            r.Width -= (m.Width + m2.Width);
            r.Height -= (m.Height + m2.Height);
            // in the margin always picks this GoSubGraph
            if (!r.Contains(p))
                return this;
            return base.Pick(p, selectableOnly);
        }
		
		//INamedObject
		public string ID
		{
			get { return Label.Text;}
			set { Label.Text=value;}
		}
		
		public bool Named
		{
			get { return true;}
		}
		
		public GoPort myTopPort()
		{
            return (null);
		}
		
		public GoPort myBottomPort()
		{
            return (null);
		}
		
		public GoPort myLeftSidePort()
		{
            return (null);
		}
		
		public GoPort myRightSidePort()
		{
            return (null);
		}
		
		public ActiproSoftware.SyntaxEditor.Document Code
		{
			get { return null;  }
			set {;}
		}
		
		public SFCPageNode Page
		{
            get { return null; }
		}
		
		public QS4Parse ParseResults
		{
			get { return null; }
		}

        IVObject parentTFE;
        public IVObject ParentTFE
        {
            get { return parentTFE; }
            set { parentTFE = value; }
        }

        public List<RenderObject> generateRenderObjects(C1PrintDocument doc, List<string> options, OutlineNode parentON)
        {
            return null;
        }
    }
}
