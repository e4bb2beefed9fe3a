/*
 * Diagram document for a sequential function chart page, built on GoDocument, that adds objects
 * inside undoable transactions and saves and loads itself as XML. OnChanged watches change hints:
 * add and remove changes notify the page's resource manager and mark the parent links stale. A
 * later content change then makes updateParentTFE reassign each object's owning module, event or
 * function. ReadXml fixes up links again after loading and clears the undo history.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using Northwoods.Go;
using System.Drawing;
using QuickBuilder.Util;
using QuickBuilder.QS;
using QuickBuilder.Project;

namespace QuickBuilder.SFC
{
	[Serializable]
	public class SFCDocument : GoDocument, IVDocument, IXmlSerializable
	{
		int id = 0;
		/// <summary>
		/// Divisor for the page size; see updateScale.
		/// </summary>
		float scale = 1f;
		SFCPageNode page;
		/// <summary>
		/// Set by hints 901, 902 and 903, and consumed only when a later 105, 108 or 110 change
		/// arrives.
		/// </summary>
		bool updateParentTFEFlag = false;

		public SFCDocument() : base()
		{
			this.init();
		}

		internal void init()
		{
			this.MaintainsPartID = true;
			this.PaperColor = Color.LightGoldenrodYellow;
			updateScale();
			this.UndoManager = new GoUndoManager();
		}
		private void updateScale()
		{
			// The page shrinks as scale grows: scale 1 gives 1700 by 2200, and scale 2 gives 850
			// by 1100.
			this.Size = new SizeF(1700f / scale, 2200f / scale);
		}

		#region IVDocument Members

		public Type LinkDefault
		{
			get
			{
				return typeof(SFCLink);
			}
		}

		public IVObject createObjectDefault()
		{
			return new SFCStep();
		}

		public IVObject createObjectByName(string name)
		{
			// Always returns null, so no object type is created by name here.
			return null;
		}

		public void addObject(IVObject obj)
		{
			this.StartTransaction();
			this.Add(((IGoGraphPart)obj).GoObject);
			this.FinishTransaction("add");
		}

		protected override void OnChanged(GoChangedEventArgs evt)
		{
			base.OnChanged(evt);
			// Hint 903 clears the object's errors and tells the resource manager it was removed,
			// then returns without rebuilding parents.
			if (evt.Hint == 903)
			{
				QS4ErrorDS.Instance.ClearErrorsForObject(evt.GoObject);
				updateParentTFEFlag = true;
				if (Page != null && Page.ResourceManager != null)
					Page.ResourceManager.handleObjectRemove(evt.GoObject as IVObject);
				return;
			}
			else if (evt.Hint == 902)
			{
				updateParentTFEFlag = true;
				if (Page != null && Page.ResourceManager != null)
					Page.ResourceManager.handleObjectAdd(evt.GoObject as IVObject);
				return;
			}
			else if (evt.Hint == 901)
			{
				updateParentTFEFlag = true;
				return;
			}
			else if (evt.Hint == 105 ||
				evt.Hint == 108 ||
				evt.Hint == 110)
			{	// changes it needs to inform project
				if (Page != null)
					Page.updateChildren();	
			}
			else
				return;

			// Reached only for hints 105, 108 and 110. Parents are rebuilt only if an earlier add,
			// remove or 901 change left the flag set.
			if (updateParentTFEFlag == false)
				return;

			updateParentTFEFlag = false;
			updateParentTFE();
		}

		public void updateParentTFE()
		{
			// Every parent is cleared first, so objects no longer connected to any module, event
			// or function end up with none. If a part connects to more than one such root, the one
			// enumerated last wins.
			foreach (GoObject go in this)
			{
				IVObject ivo = go as IVObject;
				if (ivo != null)
					ivo.ParentTFE = null;
			}

			foreach (GoObject go in this)
			{
				if (go is SFCModule || go is SFCEvent || go is SFCFunction)
				{
					GoCollection connectedParts = GoUtils.ComputeConnections(go);
					foreach (GoObject part in connectedParts)
					{
						if (!part.Equals(go))
						{
							IVObject childIVO = part as IVObject;
							if (childIVO != null)
								childIVO.ParentTFE = go as IVObject;
						}
					}
				}
			}
		}

		public GoDocument Document
		{
			get
			{
				return this;
			}
		}
		#endregion


		public virtual void ReadXml(XmlReader r)
		{
			StartTransaction();
			r.Read();
			Name = r.ReadElementString("name");
			scale = XmlConvert.ToSingle(r.ReadElementString("scale"));
			while (r.NodeType != XmlNodeType.EndElement)
			{
				GoObject n = Persist.deserializeClassedObject(r) as GoObject;
				if (n != null)
				{
					if (n is IVLink)
					{
						((IVLink)n).fixUpLinks(this);
					}
					if (n is IVGroup)
					{
						((IVGroup)n).addObjects(QBMain.MainForm.projView, this);
					}
					this.Add(n);
				}
			}
			r.ReadEndElement();
			// After every read object has been added, each link in the document is fixed up again
			// against the complete set.
			foreach (GoObject go in GetEnumerator())
			{
				if (go is IVLink)
				{
					((IVLink)go).fixUpLinks(this);
				}
			}

			updateScale();
			FinishTransaction(null);							

			// Clears the undo history so the load itself cannot be undone.
			UndoManager.Clear();

		}

		public virtual void WriteXml(XmlWriter w)
		{
			w.WriteStartElement("vdocument");
			w.WriteAttributeString("class", this.GetType().ToString());
			w.WriteElementString("name", Name);
			w.WriteElementString("scale", XmlConvert.ToString(scale));

			// Objects are written before links, so on reading, the endpoints come before the links
			// that refer to them.
			foreach (GoObject go in GetEnumerator())
				if (go is IXmlSerializable && go is IVObject)
					((IXmlSerializable)go).WriteXml(w);

			foreach (GoObject go in GetEnumerator())
				if (go is IXmlSerializable && go is IVLink)
					((IXmlSerializable)go).WriteXml(w);

			w.WriteEndElement();
		}


		#region IXmlSerializable Members

		public virtual System.Xml.Schema.XmlSchema GetSchema()
		{
			return null;
		}

		#endregion
		public override RectangleF GetAvoidableRectangle(GoObject obj)
		{
			RectangleF r = base.GetAvoidableRectangle(obj);
			// Grows the rectangle by 1 on the left and right and by 2 on the top and bottom, so
			// (10,10,20,20) becomes (9,8,22,24).
			r.Offset(-1, -2);
			r.Width += 2;	// +- 1
			r.Height += 4;
			return r;
		}

		public string NextID
		{
			get
			{
				// Post-increment: the first call returns "0" and the next "1". The counter is not
				// written to XML and starts at 0 for each new document.
				return (id++).ToString();
			}
		}

		public bool IsSFC
		{
			get
			{
				return true;
			}
		}

		public QuickBuilder.Project.SFCPageNode Page
		{
			get
			{
				return page;
			}
			set
			{
				page = value;
			}
		}		

	}
}
