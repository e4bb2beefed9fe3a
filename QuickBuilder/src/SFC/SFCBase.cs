/*
 * Represents one block of a sequential-function-chart diagram as a Northwoods GoMultiTextNode that
 * carries a name text item and a syntax-editor document of code. It saves and loads itself as a
 * fixed sequence of XML elements, and subclasses add their own elements through the ReadXml2 and
 * WriteXml2 hooks. Parse sends the block's own code, its generated code and its transition code
 * through QS4Document, and reports every error to QS4ErrorDS. Properties such as getCodeAsText,
 * TransitionCodeAsText and DoneAsText build goto, tgoto, done and return statements from the links
 * and the owning top-level block. The generate* methods turn the same text into C1 print objects
 * for reports, using a font that generateRenderObjects sets first.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Drawing;
using System.Drawing.Text;
using System.Collections.Generic;
using System.Collections;

using System.Windows.Forms;
using Northwoods.Go;

using QuickScope;
using C1.C1Preview;

using ActiproSoftware.SyntaxEditor;
using QuickBuilder.QS;
using QuickBuilder.Project;
using QuickBuilder.Util;

namespace QuickBuilder.SFC
{
	/// <summary>
	/// Common base for every block type; many members branch on the concrete subtype with chains of
	/// 'is' checks instead of overrides, so a new subtype has to be added to chains such as
	/// ResILIconName, getCodeAsText and DocumentingText.
	/// </summary>
	[Serializable()]
    public class SFCBase: GoMultiTextNode, IVObject, IXmlSerializable
	{
		/// <summary>
		/// Number of left and right side port slots. ReadXml and WriteXml both loop over slots 0 to
		/// 3, producing lport0..lport3 and rport0..rport3, so both methods depend on this one
		/// value.
		/// </summary>
		const int MaxParts = 4;
		/// <summary>
		/// Width captured in init (MIN_SFCBASE_BLOCK_SIZE, 96). ReadXml uses it as the lower bound
		/// when it sizes the block to its name.
		/// </summary>
		public float initialWidth;
		protected int widthAdj;
        /// <summary>
        /// A fresh GUID for each instance. CopyObject replaces it so a copy never shares its
        /// original's value, and ReadXml never reads one, so a loaded block also gets a new value.
        /// </summary>
        public String guid = System.Guid.NewGuid().ToString();
        /// <summary>
        /// The text item that shows the block's name. This node observes it, and the text "name" is
        /// the placeholder that Named treats as unnamed.
        /// </summary>
        protected GoText stepname;
        /// <summary>
        /// The block's code body, created in init through the virtual newDocument. It can be
        /// replaced or set to null through Code, and the XML methods handle null.
        /// </summary>
        protected ActiproSoftware.SyntaxEditor.Document code;
        /// <summary>
        /// The top-level block that owns this one. ParentName, FullName and DoneAsText read it, and
        /// CopyObject clears it on copies.
        /// </summary>
        private IVObject parentTFE;
        protected bool isState;
        /// <summary>
        /// Formatted as four zero-padded digits in QS2StepName for done and goto blocks; for
        /// example 7 becomes "__DONE__0007".
        /// </summary>
        public int uniqueID;
        /// <summary>
        /// Set at the start of generateRenderObjects from the report configuration and read by the
        /// header, code and transition renderers. It is null until the first report, and
        /// DoneAsRenderObject falls back to defaultFont in that case.
        /// </summary>
        private Font renderFont;

        public SFCBase() 
        {
            this.BorderPen = null;
            init(this);
        }

        public String GUID
        {
            get { return guid; }
            set { guid = value; }
        }

        public bool executeAsState
        {
            get { return isState; }
            set { isState = value; }
        }
        
        /// <summary>
        /// Maps the concrete type to an icon file name and returns null for any type not listed.
        /// The first matching check wins, so the order matters if one listed type derives from
        /// another. A module's icon also depends on StartingStep.
        /// </summary>
        public string ResILIconName
        {
            get
            {
                if (this is SFCBegin)
                    return "begin.png";
                else if (this is SFCStep)
                    return "step.png";
                else if (this is SFCCStep)
                    return "cstep.png";
                else if (this is SFCDecision)
                    return "decision.png";
                else if (this is SFCDo)
                    return "do.png";
                else if (this is SFCDone)
                    return "done.png";
                else if (this is SFCEvent)
                    return "event.png";
                else if (this is SFCFunction)
                    return "function.png";
                else if (this is SFCGoto)
                    return "go2.png";
                else if (this is SFCModule)
                    if ((this as SFCModule).StartingStep)
                        return "modstart.png";
                    else
                        return "mod.png";
                else if (this is SFCMSB)
                    return "msb.png";
                else if (this is SFCCSB)
                    return "csb.png";
                return null;
            }

        }

        /// <summary>
        /// newDocument is virtual, so a subclass override runs here, before that subclass's
        /// constructor body has run.
        /// </summary>
        private static void init(SFCBase qb)
        {
            qb.code = qb.newDocument(qb);
            // The "name" placeholder matches what Named tests and what formatStepName returns for
            // an empty string.
            qb.stepname = GoTextQB.CreateText("name", true, 0);
            qb.stepname.FontSize = 8;
            qb.stepname.FamilyName = "Arial";
            qb.TopLeftMargin = new System.Drawing.SizeF(0.0F, 0.0F);
            qb.BottomRightMargin = new System.Drawing.SizeF(0.0F, 0.0F);
            qb.Resizable = false;
            // MIN_SFCBASE_BLOCK_SIZE (96) is both the starting width and, through initialWidth,
            // the smallest width ReadXml allows later.
            qb.ItemWidth = MIN_SFCBASE_BLOCK_SIZE;
            qb.initialWidth = qb.ItemWidth;

            qb.LinePen = null;

            // Without this observer, name edits would never reach OnObservedChanged, and the code
            // window would not refresh.
            qb.stepname.AddObserver(qb);
            qb.executeAsState = false;
        }

        /// <summary>
        /// Location is mapped onto Center, so setting a Location places the node's centre, not its
        /// top-left corner, at that point.
        /// </summary>
        public override PointF Location
        {
            get { return this.Center; }
            set { this.Center = value; }
        }

        /// <summary>
        /// Reads exactly the sequence WriteXml writes: id, bounds, name, code, tport, bport, the
        /// four side port pairs, then the subtype elements, then the closing tag. ReadElementString
        /// reads in sequence, so any change in order on either side misaligns every later read.
        /// </summary>
        public virtual void ReadXml(XmlReader r)
		{
            // Steps past the vobject start element onto the id element.
            r.Read();
            PartID = XmlConvert.ToInt32(r.ReadElementString("id"));

            // keep unnamed steps the same size as when they had a name
            float x = XmlConvert.ToSingle(r["x"]);
            float y = XmlConvert.ToSingle(r["y"]);
            Position = new PointF(x, y);
            // Saved because resizing the item and setting the name below can shift the node; the
            // saved point is put back afterwards.
            PointF pt = Position;
            
            // These attributes are read while the reader still sits on the bounds element.
            Width = XmlConvert.ToSingle(r["w"]);
            Height = XmlConvert.ToSingle(r["h"]);
            
            // Moves off the empty bounds element onto the name element.
            r.Read();
            string s = r.ReadElementString("name");

            // keep unnamed steps the same size as when they had a name
            Graphics g = System.Drawing.Graphics.FromHwnd(QBMain.MainForm.Handle);
            // Measures the name in the name's own font and keeps the larger of that width and
            // initialWidth. For example, a name 60 pixels wide gives 96, and one 150 pixels wide
            // gives 150.
            SizeF sz = g.MeasureString(s, stepname.Font);
            ItemWidth = (sz.Width < initialWidth) ? initialWidth : sz.Width;

            stepname.Text = s;
            // keep unnamed steps the same size as when they had a name
            Position = pt;

            // The code element is read even when Code is null, so the reader stays lined up for
            // the port elements.
            if (Code == null)
                r.ReadElementString("code");
            else
                Code.Text = r.ReadElementString("code");

            // An empty element means no top port existed when the block was written; otherwise the
            // stored PartID is applied to the port this node already has.
            String tp = r.ReadElementString("tport");
            if (tp.Length > 0)
                (TopPort as GoPort).PartID = XmlConvert.ToInt32(tp);

            String bp = r.ReadElementString("bport");
            if (bp.Length > 0)
                (BottomPort as GoPort).PartID = XmlConvert.ToInt32(bp);

            // The side ports are interleaved as lport0, rport0, lport1, rport1 and so on, matching
            // the order WriteXml uses.
            for (int i = 0; i < MaxParts; ++i)
            {
                String lp = r.ReadElementString("lport" + i);
                if (lp.Length > 0)
                    (GetLeftPort(i) as GoPort).PartID = XmlConvert.ToInt32(lp);
                String rp = r.ReadElementString("rport" + i);
                if (rp.Length > 0)
                    (GetRightPort(i) as GoPort).PartID = XmlConvert.ToInt32(rp);
            }
            // Not stored in the XML, so every loaded block starts with this flag off.
            executeAsState = false;
            // finally, read in subtype-specific properties
            ReadXml2(r);
            // Closes the vobject element only after ReadXml2 has consumed the subtype's elements.
            r.ReadEndElement();
        }

        public virtual void WriteXml(XmlWriter w)
		{
            // The class attribute holds the runtime type's full name, not SFCBase, so the written
            // element names the actual subtype.
            w.WriteStartElement("vobject");
            w.WriteAttributeString("class",this.GetType().ToString());

            w.WriteElementString("id", XmlConvert.ToString(PartID));

            // Position and size are written as attributes of one empty bounds element, which
            // ReadXml reads back through the reader's attribute indexer.
            w.WriteStartElement("bounds");
            w.WriteAttributeString("x", XmlConvert.ToString(Position.X));
            w.WriteAttributeString("y", XmlConvert.ToString(Position.Y));
            w.WriteAttributeString("w", XmlConvert.ToString(Width));
            w.WriteAttributeString("h", XmlConvert.ToString(Height));
            w.WriteEndElement();

            w.WriteElementString("name", stepname.Text);
            w.WriteElementString("code", Code == null ? "" : Code.Text);

            // A missing port is written as an empty element, not left out, so the element sequence
            // stays fixed for ReadXml.
            if (TopPort == null)
                w.WriteElementString("tport", "");
            else
                w.WriteElementString("tport", XmlConvert.ToString((TopPort as GoPort).PartID));

            if (BottomPort == null)
                w.WriteElementString("bport", "");
            else
                w.WriteElementString("bport", XmlConvert.ToString((BottomPort as GoPort).PartID));

            for (int i = 0; i < MaxParts; ++i)
            {
                if (GetLeftPort(i) == null)
                    w.WriteElementString("lport" + i, "");
                else
                    w.WriteElementString("lport" + i, XmlConvert.ToString((GetLeftPort(i) as GoPort).PartID));

                if (GetRightPort(i) == null)
                    w.WriteElementString("rport" + i, "");
                else
                    w.WriteElementString("rport" + i, XmlConvert.ToString((GetRightPort(i) as GoPort).PartID));
            }

            // finally, write sub-type specific properties
            WriteXml2(w);
            w.WriteEndElement();
		}

        /// <summary>
        /// Returning null is the usual IXmlSerializable answer when no schema is supplied.
        /// </summary>
        public virtual XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Hook for subtype elements; the base version reads nothing.
        /// </summary>
        public virtual void ReadXml2(XmlReader r)
        {
        }

        /// <summary>
        /// Overrides write their elements here, between the side ports and the closing vobject tag,
        /// and must keep them in the order their ReadXml2 reads them. The base version writes no
        /// elements.
        /// </summary>
        public virtual void WriteXml2(XmlWriter w)
        {
            if (code == null)
                return;

            code.LineModificationMarkingEnabled = false;
            code.LineModificationMarkingEnabled = true;
        }

        /// <summary>
        /// Builds the menu from the items each GoTextQB or GoTextDiamond part offers, and a TFE
        /// then adds its own entries. The menu appears only if any item was added; returning true
        /// marks the click as handled, and an empty menu falls back to the default behaviour.
        /// </summary>
        public override bool OnContextClick(GoInputEventArgs evt, GoView view)
        {
            ContextMenu cm = new ContextMenu();

            GoTextQB emptyText = null;
            for (int i = 0; i < ItemCount; i++)
            {
                GoObject part = this.GetItem(i);
                if (part is GoTextQB)
                {
                    MenuItem mi = (part as GoTextQB).getContextMenuItem(view);
                    if (mi == null)
                    {
                        if (emptyText == null)
                            emptyText = part as GoTextQB;
                    }
                    else
                        cm.MenuItems.Add(mi);
                }
                else if (part is GoTextDiamond)
                {
                    MenuItem mi = (part as GoTextDiamond).getContextMenuItem(view);
                    if (mi != null)
                        cm.MenuItems.Add(mi);
                }
            }

            if (this is TFE)
                (this as TFE).handleContextMenu(cm, evt, view);

            if (cm.MenuItems.Count > 0)
            {
                cm.Show(view, new Point(evt.MouseEventArgs.X, evt.MouseEventArgs.Y));
                return true;
            }
            else
                return base.OnContextClick(evt, view);
        }

        /// <summary>
        /// Only a text change of the name item matters here, and the code window is refreshed only
        /// while the node has a Parent.
        /// </summary>
        protected override void OnObservedChanged(GoObject observed, int subhint, int oldI, object oldVal, RectangleF oldRect, int newI, object newVal, RectangleF newRect)
        {
            base.OnObservedChanged(observed, subhint, oldI, oldVal, oldRect, newI, newVal, newRect);
            if (observed.Equals(stepname))
            {
                switch (subhint)
                {
                    case GoText.ChangedText:
                        if (Parent != null)
                            ((QBMain)QBMain.MainForm).updateCodeWindow();
                        break;
                }
            }
        }

        /// <summary>
        /// Returning null means the base class builds no end ports; subclasses that need ports
        /// override this, and WriteXml writes empty elements for the missing ones.
        /// </summary>
        public override GoObject CreateEndPort(bool top)
        {
            return null;
        }

        public override GoObject CreatePort(bool left, int idx)
        {
            return null;
        }

        /// <summary>
        /// Removes index 0 repeatedly because each removal shifts the remaining items down. The
        /// count is read first because ItemCount shrinks as items go.
        /// </summary>
        protected void ClearItems()
        {
            int count = this.ItemCount;
            for (int i = 0; i < count; i++)
            {
                this.RemoveItem(0);
            }
        }

        /// <summary>
        /// The copy is detached from any page and owner. Its name field is pointed at the copied
        /// text item found in the copy dictionary, and it gets its own new document holding the
        /// same text, so the two blocks don't share editor state. It also gets a new GUID.
        /// </summary>
        public override GoObject CopyObject(GoCopyDictionary env)
        {
            SFCBase s = (SFCBase)base.CopyObject(env);

            s.Page = null;
            s.ParentTFE = null;
            s.stepname = (GoText)((Hashtable)env)[stepname];
            s.code = newDocument(s);
            s.code.Text = code.Text;
            s.guid = System.Guid.NewGuid().ToString();

            return s;
        }

        /// <summary>
        /// Code that is not a QS4Document, including null, counts as comments here and as motion
        /// below, but not as C. generateCode tests comments first, so such code is rendered as
        /// comments.
        /// </summary>
        public bool CodeIsComments
        {
            get { if (this.Code is QS4Document)
                    return ((QS4Document)this.Code).semanticParserType.Equals("comment");
                else return true; }
        }
        public bool CodeIsMotion
        {
            get
            {
                if (this.Code is QS4Document)
                    return ((QS4Document)this.Code).semanticParserType.Equals("motion");
                else
                    return true;
            }
        }
        public bool CodeIsC
        {
            get
            {
                if (this.Code is QS4Document)
                    return ((QS4Document)this.Code).semanticParserType.Equals("c");
                else
                    return false;
            }
        }

        /// <summary>
        /// Called from init and CopyObject; the base version builds a "step" document bound to the
        /// given block.
        /// </summary>
        public virtual ActiproSoftware.SyntaxEditor.Document newDocument(SFCBase obj)
        {
            return new QS4Document("step", obj);
        }

        /// <summary>
        /// Does nothing unless the block sits in an SFCDocument that has a Page. It clears this
        /// block's earlier errors, drops its resource reference, and then collects errors from the
        /// editor code, the generated code (ParseInternal) and the transition code
        /// (ParseTransitions).
        /// </summary>
        public virtual void Parse()
        {
            if (Document == null)
                return;

            if (!(Document is SFCDocument))
                return;

            if ((Document as SFCDocument).Page == null)
                return;

            // Clearing first keeps errors from piling up across repeated parses of the same block.
            QS4ErrorDS.Instance.ClearErrorsForObject(this);
            // Each link in the chain Page, ResourceManager, base folder is checked for null before
            // the reference is removed.
            if (Page != null && Page.ResourceManager != null && Page.ResourceManager.getBaseFolder() != null)
                Page.ResourceManager.getBaseFolder().removeReference (this);
            
            if (code != null)
            {
                (code as QS4Document).Parse();
                if ((code as QS4Document).QS4ParseResults != null)
                {
                    foreach (ParseError pe in (code as QS4Document).QS4ParseResults.errors)
                        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(this, pe));
                }
                if ((code as QS4Document).QMQCParseResults != null)
                {
                    foreach (ParseError pe in (code as QS4Document).QMQCParseResults.errors)
                        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(this, pe));
                }
            }

            // The generated statements are parsed as a separate document from the editor text, so
            // errors in either one are reported.
            QS4Document doc = ParseInternal();
            if (doc != null && doc.QS4ParseResults != null)
            {
                foreach (ParseError pe in doc.QS4ParseResults.errors)
                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(this, pe));
            }

            QS4Document doc2 = ParseTransitions();
            if (doc2 != null && doc2.QS4ParseResults != null)
            {
                foreach (ParseError pe in doc2.QS4ParseResults.errors)
                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(this, pe));
            }

        }

        /// <summary>
        /// Parses what getCodeAsText(false) produces. For modules, functions and steps that text is
        /// empty, so the error colouring is cleared and null is returned. For decisions or events
        /// the statements are parsed and the block is coloured by whether any errors were found.
        /// </summary>
        public virtual QS4Document ParseInternal()
        {
            String codeText = getCodeAsText(false);
            if (codeText.Length == 0)
            {
                colorCodeAsError(false);
                return null;
            }

            QS4Document qs4Doc = new QS4Document("step",codeText, this);
            qs4Doc.Parse();
            if (qs4Doc.QS4ParseResults.errors.Count == 0)
                colorCodeAsError(false);
            else
                colorCodeAsError(true);
            return (qs4Doc);
        }

        /// <summary>
        /// Always returns a parsed document, even for empty transition text. The bottom link's
        /// transition object turns WhiteSmoke when the text parses cleanly and Pink when it has
        /// errors.
        /// </summary>
        public virtual QS4Document ParseTransitions()
        {
            String transitionText = TransitionCodeAsText;
            QS4Document qs4Doc =new QS4Document("step",transitionText, this);
            qs4Doc.Parse();
            if (qs4Doc.QS4ParseResults.errors.Count == 0)
                BottomSFCLinkColor = Color.WhiteSmoke;
            else
                BottomSFCLinkColor = Color.Pink;
            return (qs4Doc);
        }


        /// <summary>
        /// Hook for subclasses to show an error state; the base version draws nothing.
        /// </summary>
        public virtual void colorCodeAsError(bool err)
        {
        }

        /// <summary>
        /// The block's name is the name text itself, so setting ID changes the visible text and
        /// fires the name observer.
        /// </summary>
        public virtual string ID
        {
            get { return stepname.Text; }
            set { stepname.Text = value; }
        }
        /// <summary>
        /// False only when the text is exactly the placeholder "name"; the comparison is
        /// case-sensitive.
        /// </summary>
        public bool Named
        {
            get { return !(stepname.Text.Equals("name")); }
        }
    	/// <summary>
    	/// These accessors return null when the port is missing or is not a GoPort. The side
    	/// accessors look only at slot 0.
    	/// </summary>
    	public virtual GoPort myTopPort()
		{
            return (TopPort as GoPort);
		}
		public virtual GoPort myBottomPort()
		{
            return (BottomPort as GoPort);
		}
		public virtual GoPort myLeftSidePort()
		{
            return (GetLeftPort(0) as GoPort);
		}
        public virtual GoPort myRightSidePort()
        {
            return (GetRightPort(0) as GoPort);
        }

        public ActiproSoftware.SyntaxEditor.Document Code
        {
            get { return code; }
            set { code = value; }
        }
        /// <summary>
        /// Page is kept on the containing document. It reads null, and setting it does nothing,
        /// when the node is in no document or the document is not an IVDocument.
        /// </summary>
        public SFCPageNode Page
        {
            get
            {
                GoDocument td = Document;
                if (td == null)
                    return null;

                IVDocument tfd = td as IVDocument;
                if (tfd == null)
                    return null;

                return tfd.Page;
            }
            set
            {
                GoDocument td = Document;
                if (td == null)
                    return;

                IVDocument tfd = td as IVDocument;
                if (tfd == null)
                    return;

                tfd.Page = value;
            }
        }
        /// <summary>
        /// Null when there is no code; otherwise the results of the document's latest QS4 parse.
        /// </summary>
        public QS4Parse ParseResults
        {
            get
            {
                if (Code == null)
                    return null;
                return (Code as QS4Document).QS4ParseResults;
            }
        }
        /// <summary>
        /// Shows at most 10 code lines, and any line longer than 64 characters is cut to 61 plus
        /// "...". An extra "..." line is added when there are more than 10 lines; for example, 12
        /// lines show 10 lines and "...". A missing or blank result gives ".".
        /// </summary>
        public override string GetToolTip(GoView view)
        {
            if (this.code == null)
                return ".";

            String tip = "";
            int i = 0;
            foreach (DocumentLine qDI in this.code.Lines)
            {
                String text = qDI.Text;
                if (text.Length > 64)
                    text = text.Substring(0, 61) + "...";
                tip = tip + text + "\n";
                if (++i >= 10)
                    break;
            }
            tip += (this.code.Lines.Count > 10) ? "...\n" : "";

            tip = tip.Trim();
            if (tip.Length > 0)
                return tip;
            else
                return ".";
        }

        public IVObject ParentTFE
        {
            get { return parentTFE; }
            set { parentTFE = value; }
        }

        /// <summary>
        /// Modules, functions and events are top-level and answer themselves. Every other block
        /// answers its ParentTFE, which can be null.
        /// </summary>
        public IVObject ParentTFEorSelf
        {
            get
            {
                if (this is SFCModule)
                    return this;
                if (this is SFCFunction)
                    return this;
                if (this is SFCEvent)
                    return this;
                return ParentTFE;
            }
        }
        /// <summary>
        /// Top-level blocks and SFCMSB give their own ID, others give their owner's ID, and "?" is
        /// used when no owner is set.
        /// </summary>
        public string ParentName
        {
            get 
            {
                if (this is SFCModule)
                    return ID;
                if (this is SFCFunction)
                    return ID;
                if (this is SFCEvent)
                    return ID;
                if (this is SFCMSB)
                    return ID;   // special hack to get Cycle_End_MSB working -- for now...

                IVObject ot = this.ParentTFE;
                return (ot == null) ? "?" : ot.ID;
            }
        }
        /// <summary>
        /// Joins owner and name with a dot, so owner "Init" and step "Wait" give "Init.Wait", or
        /// "?.Wait" without an owner.
        /// </summary>
        public string FullName
        {
            get
            {
                if (this is SFCModule)
                    return ID;
                if (this is SFCFunction)
                    return ID;
                if (this is SFCEvent)
                    return ID;

                if (this is SFCMSB)
                    return ID;   // special hack to get Cycle_End_MSB working -- for now...

                IVObject ot = this.ParentTFE;
                return (ot == null) ? "?." + stepname.Text : ot.ID + "." + stepname.Text;
            }
        }

        /// <summary>
        /// Looks for a block whose ID equals name exactly, among the nodes
        /// GoUtils.ComputeConnections finds from the owning top-level block; the first match wins.
        /// Gotos are skipped because, as getCodeAsText shows, their ID is the name they jump to;
        /// done blocks are skipped as well. Returns null when the block has no owner or nothing
        /// matches.
        /// </summary>
        public SFCBase searchForName(string name)
        {
            IVObject ot = this.ParentTFEorSelf;
            if (ot == null)
                return null;

            GoCollection col = GoUtils.ComputeConnections(ot.GoObject);

            foreach (GoObject o in col)
            {
                if (o is SFCBase && !(o is SFCGoto) && !(o is SFCDone))
                {
                    String n = (o as SFCBase).ID;
                    if (n.Equals(name))
                        return o as SFCBase;
                }

            }

            // Only while a QS import is running does the search widen to the connections of every
            // TFE on the owner's page.
            if (((QBMain)QBMain.MainForm).ImportingQS)
            {
                ot = this.ParentTFEorSelf;
                foreach (IVObject io in ot.Page.TFE)
                {
                    col = GoUtils.ComputeConnections(io.GoObject);

                    foreach (GoObject o in col)
                    {
                        if (o is SFCBase && !(o is SFCGoto) && !(o is SFCDone))
                        {
                            String n = (o as SFCBase).ID;
                            if (n.Equals(name))
                                return o as SFCBase;
                        }

                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Uses the same filter as searchForName but returns every match, or an empty array when
        /// the block has no owner.
        /// </summary>
        public SFCBase[] ConnectedSteps
        {
            get
            {
                List<SFCBase> names = new List<SFCBase>();

                IVObject ot = this.ParentTFEorSelf;

                if (ot == null)
                    return new SFCBase[0];

                GoCollection col = GoUtils.ComputeConnections(ot.GoObject);

                foreach (GoObject o in col)
                {
                    if (o is SFCBase && !(o is SFCGoto) && !(o is SFCDone))
                    {
                        names.Add(o as SFCBase);
                    }

                }
                return names.ToArray();
            }
        }


        /// <summary>
        /// For example, step "Wait" under "Main" gives "Main_Wait", module "Main" gives "Main", and
        /// a done block with uniqueID 3 under "Main" gives "Main__DONE__0003".
        /// </summary>
        public String QS2StepName
        {
            get
            {
                bool isModule = (this is SFCModule) || (this is SFCFunction) || (this is SFCEvent);
                if (this is SFCDone)
                    return ParentName + string.Format("__DONE__{0:0000}", uniqueID);
                else if (this is SFCGoto)
                    return ParentName + string.Format("__GOTO__{0:0000}", uniqueID);
                else
                    return ParentName + (isModule ? "" : "_" + ID);
            }
        }

        /// <summary>
        /// A change to the name is cleaned up and the code window is refreshed; a change to any
        /// other object, such as a condition, triggers a reparse.
        /// </summary>
        public void ConditionOrStepNameChanged(GoObject obj)
        {
            if (obj.Equals(stepname))
            {
                handleStepNameChange();
                ((QBMain)QBMain.MainForm).updateCodeWindow();
            }
            else
                Parse();

        }
        /// <summary>
        /// An empty name becomes "name". Any character that is not a letter, digit or underscore
        /// becomes '_', a leading digit gets a '_' prefix, and the result is cut to 45 characters.
        /// For example, "2nd pass!" becomes "2nd_pass_" and then "_2nd_pass_". char.IsLetterOrDigit
        /// also accepts non-ASCII letters.
        /// </summary>
        public static String formatStepName(String stepName)
        {
            String s = "";
            if (stepName.Length == 0)
            {
                s = "name";
                return s;
            }
            foreach (char c in stepName)
            {
                if (char.IsLetterOrDigit(c))
                    s += c;
                else if (c == '_')
                    s += c;
                else
                    s += "_";
            }
            if (char.IsDigit(s[0]))
                s = "_" + s;
            if (s.Length > MAX_SFCBASE_NAME_SIZE)
                s = s.Substring(0, MAX_SFCBASE_NAME_SIZE);

            return s;
        }

        /// <summary>
        /// Name length limit applied by formatStepName and handleStepNameChange.
        /// </summary>
        private static int MAX_SFCBASE_NAME_SIZE = 45;
        private static int MIN_SFCBASE_NAME_SIZE = 16;
        /// <summary>
        /// Starting block width used by init.
        /// </summary>
        private static int MIN_SFCBASE_BLOCK_SIZE = 96;
        /// <summary>
        /// Static initializers run in textual order, so this reads the 45 declared above and comes
        /// to 270.
        /// </summary>
        private static int MAX_SFCBASE_BLOCK_SIZE = MAX_SFCBASE_NAME_SIZE * 6;

        /// <summary>
        /// Applies the same rules as formatStepName to the live name. It writes the text back only
        /// when a rule changed something, so a name that is already valid is not reassigned, which
        /// would raise another text change. An empty name is reset to "name" right away.
        /// </summary>
        private void handleStepNameChange()
        {
            String s = "";
            bool changed = false;

            if (stepname.Text.Length == 0)
            {
                stepname.Text = "name";
                return;
            }

            foreach (char c in stepname.Text)
            {
                if (char.IsLetterOrDigit(c))
                    s += c;
                else if (c == '_')
                    s += c;
                else
                {
                    s += "_";
                    changed = true;
                }
            }
            if (char.IsDigit(s[0]))
            {
                s = "_" + s;
                changed = true;
            }
            if (s.Length > MAX_SFCBASE_NAME_SIZE)
            {
                s = s.Substring(0, MAX_SFCBASE_NAME_SIZE);
                changed = true;
            }

            if (changed)
                stepname.Text = s;
        }

        /// <summary>
        /// Used by DoneAsRenderObject when renderFont has not been set yet.
        /// </summary>
        private static readonly Font defaultFont = new Font("Courier New", 8);

        /// <summary>
        /// Sets renderFont before any of the four pieces is built, because the header, code and
        /// trailer all render with it. Inside this method, the local named code hides the field.
        /// Done blocks add nothing to the list, and the icon is dropped when the report
        /// configuration turns code icons off.
        /// </summary>
        public List<RenderObject> generateRenderObjects(C1PrintDocument doc, List<String> options, OutlineNode parentON)
        {
            renderFont = new Font(QBProject.Instance.ReportConfiguration.CodeFont.FontFamily, QBProject.Instance.ReportConfiguration.CodeFont.Size);

            List<RenderObject> result = new List<RenderObject>();


            RenderObject pic = generatePic(doc, options);
            RenderObject header = generateHeader(doc, options, parentON);
            RenderObject code = generateCode(doc, options);
            RenderObject trailer = generateTrailer(doc, options);

            if (!QBProject.Instance.ReportConfiguration.CodeIcons)
                pic = null;

            if (this is SFCDone)    // never show done steps
                return result;

            // When both icon and header exist, they share a two-column table with a 0.75in icon
            // column. The code and trailer below are then indented 1.25in instead of keeping their
            // default padding.
            if (pic != null && header != null)   // imageHeader
            {
                RenderTable rt = new RenderTable();
                rt.Style.Padding.All = "0in";
                rt.StretchColumns = StretchTableEnum.AllVectors;
                pic.Style.Padding.All = "0in";
                pic.Style.Padding.Top = "0.25in";
                header.Style.Padding.All = "0in";
                rt.Cells[0, 0].RenderObject = pic;
                rt.Cells[0, 1].RenderObject = header;
                rt.Cols[0].Width = "0.75in";
                result.Add(rt);
            }
            else
            {
                if (pic != null)
                    result.Add(pic);
                if (header != null)
                    result.Add(header);
            }
            if (code != null)
            {
                if (pic != null && header != null)
                    code.Style.Padding.Left = "1.25in";
                result.Add(code);
            }
            if (trailer != null)
            {
                if (pic != null && header != null)
                    trailer.Style.Padding.Left = "1.25in";
                result.Add(trailer);
            }
            return result;
        }

        /// <summary>
        /// Paints the node itself at half scale through the project view, with small top and bottom
        /// padding and no page breaks around it.
        /// </summary>
        public virtual RenderObject generatePic(C1PrintDocument doc, List<String> options)
        {
            QBView picView = QBMain.MainForm.projView;

            RenderGraphics rg = new RenderGraphics(doc);

            rg.Graphics.ScaleTransform(0.5F, 0.5F);

            this.Paint(rg.Graphics, picView);
            rg.Style.Padding.Top = "0.125in";
            rg.Style.Padding.Bottom = "0.0625in";
            rg.BreakBefore = BreakEnum.None;
            rg.BreakAfter = BreakEnum.None;

            return rg;

        }

        /// <summary>
        /// Each code line becomes "// " plus the line and a newline.
        /// </summary>
        public string CodeAsComments
        {
            get
            {
                String s = "";
                foreach (DocumentLine qDI in this.Code.Lines)
                {
                    s += "// " + qDI.Text + "\n";
                }
                return s;
            }
        }
        /// <summary>
        /// Joins the code lines, each ending in a newline; CodeAsMotion below builds the same text.
        /// </summary>
        public string CodeAsC
        {
            get
            {
                String s = "";
                foreach (DocumentLine qDI in this.Code.Lines)
                {
                    s += qDI.Text + "\n";
                }
                return s;
            }
        }
        public string CodeAsMotion
        {
            get
            {
                String s = "";
                foreach (DocumentLine qDI in this.Code.Lines)
                {
                    s += qDI.Text + "\n";
                }
                return s;
            }
        }

        /// <summary>
        /// Builds the statement that leaves this block: "" when SFCLink reports no transition,
        /// otherwise a conditional "tgoto" to the destination or DoneAsText. For example, a bottom
        /// link with condition "x&gt;5" to "Next" gives "when (x&gt;5) tgoto Next;\n". A done
        /// destination always gives DoneAsText, whatever the condition.
        /// </summary>
        public string TransitionCodeAsText
        {
            get
            {
                if (SFCLink.isNoTransition(this))
                    return "";

                // Without a bottom port, a destination is looked for only when QS2.optimization is
                // at least 3; below that the result is always DoneAsText.
                if (this.myBottomPort() == null)
                {
                    if ((int)QS2.optimization >= 3) // 3
                    {
                        IVObject dest = Destination;
                        if (dest == null)
                            return DoneAsText;
                        if (dest is SFCDone)
                        {
                            if (this.BottomDestinationCondition != null)
                            {
                                if (this.BottomDestinationCondition.Length > 0)
                                    return this.DoneAsText;
                                else
                                    return this.DoneAsText;
                            }
                            else
                                return this.DoneAsText;
                        }
                        else
                            return this.BottomDestinationCondition + "tgoto " + dest.ID + ";\n";
                    }
                    else
                        return DoneAsText;
                }

                // Destination takes the first IVObject among all the node's destinations, but the
                // condition always comes from the bottom port's link.
                IVObject o1 = Destination;
                if (o1 == null)
                {
                    // With a bottom port but no destination, optimization 3 or more makes the
                    // block tgoto itself; lower levels give DoneAsText.
                    if ((int)QS2.optimization >= 3) // 3 
                    {
                        return this.BottomDestinationCondition + "tgoto " + this.ID + ";\n";
                    } 
                    else
                        return DoneAsText;
                }
                    
                if (o1 is SFCDone)
                {
                    if (this.BottomDestinationCondition != null)
                    {
                        if (this.BottomDestinationCondition.Length > 0)
                            return this.DoneAsText;
                        else
                            return this.DoneAsText;
                    }
                    else
                        return this.DoneAsText;
                }
                else
                    return this.BottomDestinationCondition + "tgoto " + o1.ID + ";\n";

            }

        }
        /// <summary>
        /// Report version of the transition. It uses "goto" instead of "tgoto" and ignores the
        /// optimization level. A missing bottom port, a missing destination or a done destination
        /// all give DoneAsRenderObject, and renderFont must already be set by
        /// generateRenderObjects.
        /// </summary>
        public RenderObject TransitionCodeAsRenderObject
        {
            get
            {
                if (SFCLink.isNoTransition(this))
                    return null;

                if (this.myBottomPort() == null)
                {
                    return DoneAsRenderObject;
                }
                else
                {
                    IVObject o1 = this.Destination;
                    if (o1 == null)
                        return this.DoneAsRenderObject;
                    else if (o1 is SFCDone)
                    {
                        return DoneAsRenderObject;
                    }
                    else
                    {
                        QS4Document qDoc = new QS4Document("step", BottomDestinationCondition + "goto " + o1.ID + ";\n");

                        String rtb = qDoc.GetTextAsRtf(renderFont, LineTerminator.Newline);
                        RenderObject ro = new RenderRichText(rtb);
                        ro.BreakBefore = BreakEnum.None;
                        ro.BreakAfter = BreakEnum.None;
                        ro.Style.Padding.Left = "0.5in";
                        return ro;
                    }

                }

            }
        }
        /// <summary>
        /// With complete false, as ParseInternal and generateCode use it, modules, functions and
        /// steps give "". With complete true they give the body plus the exit statement. An event
        /// becomes a when/goto line, and only the complete form adds "&amp;&amp;($_EVENTENABLE)". A
        /// decision with targets A and B gives "if c\n\tthen goto A;\n\telse goto B;\n", each
        /// branch prefixed by its own condition. Unlisted types give "".
        /// </summary>
        public String getCodeAsText(bool complete)
        {
            if (this is SFCModule)
            {
                if (!complete)
                    return "";
                return code.Text + "\n" + this.TransitionCodeAsText;
            }
            else if (this is SFCFunction)
            {
                IVObject io = this.Destination;

                String trc = ((io == null) ? DoneAsText : "goto " + io.ID + ";\n");

                if (!complete)
                    return "";
                return code.Text + "\n" + trc;
            }
            else if (this is SFCEvent)
            {
                SFCEvent sfcE = this as SFCEvent;
                IVObject io = this.Destination;

                if (io == null)
                    return "when (" + sfcE.condition.Text + ") " + DoneAsText;
                if (complete)
                    return "when (" + sfcE.condition.Text + ")&&($_EVENTENABLE) goto " + io.ID + ";\n";
                else
                    return "when (" + sfcE.condition.Text + ") goto " + io.ID + ";\n";
            }
            else if (this is SFCDecision)
            {
                SFCDecision sfcD = this as SFCDecision;
                String ifStr = "if " + sfcD.condition.Text + "\n";
                IVObject to = sfcD.getTrueDestObject();
                IVObject fo = sfcD.getFalseDestObject();
                String tc = sfcD.getTrueDestCondition();
                String fc = sfcD.getFalseDestCondition();
                ifStr += "\tthen ";

                if (to == null)
                    ifStr += DoneAsText;
                else if (to is SFCDone)
                    ifStr += DoneAsText;
                else
                    ifStr += tc + "goto " + to.ID + ";\n";
                ifStr += "\telse ";
                if (fo == null)
                    ifStr += DoneAsText;
                else if (fo is SFCDone)
                    ifStr += DoneAsText;
                else
                    ifStr += fc + "goto " + fo.ID + ";";
                return ifStr + "\n";
            }
            else if (this is SFCDone)
            {
                return this.DoneAsText;
            }
            else if (this is SFCStep)
            {
                if (!complete)
                    return "";
                if ((int)QS2.optimization >= 3) // 3 
                    return this.Code.Text + "\n" + TransitionCodeAsText;
                else
                    return this.Code.Text + "\n" + TransitionCodeAsText;
            }
            else if (this is SFCCStep)
            {
                return this.CodeAsComments + this.TransitionCodeAsText;
            }
            else if (this is SFCGoto)
            {
                return "goto " + this.ID + ";";
            }
            else if (this is SFCDoBegin)
            {
                SFCDoBegin sfcDB = this as SFCDoBegin;
                return sfcDB.getDBType() + " (" + sfcDB.getTaskList() + ");\n" + (complete ? this.TransitionCodeAsText : "");
            }

            else
                return "";
        }

        /// <summary>
        /// The raw condition text for events and decisions. For any other type, get returns "" and
        /// set does nothing.
        /// </summary>
        public string RawCodeAsText
        {
            get
            {
                if (this is SFCEvent)
                    return (this as SFCEvent).condition.Text;
                else if (this is SFCDecision)
                    return (this as SFCDecision).condition.Text;
                else
                    return "";
            }
            set
            {
                if (this is SFCEvent)
                    (this as SFCEvent).condition.Text = value;
                else if (this is SFCDecision)
                    (this as SFCDecision).condition.Text = value;
            }
        }
        /// <summary>
        /// Report heading label; for example, a starting module "Main" gives "Start Task Main".
        /// Done blocks give "", and unlisted types give just the ID.
        /// </summary>
        public string DocumentingText
        {
            get
            {
                if (this is SFCModule)
                    return ((this as SFCModule).StartingStep ? "Start Task " : "Task ") + ID;
                else if (this is SFCFunction)
                    return "Function " + ID;
                else if (this is SFCEvent)
                    return "Event " + ID;
                else if (this is SFCStep)
                    return "Step " + ID;
                else if (this is SFCDecision)
                    return "Decision " + ID;
                else if (this is SFCDo)
                    return "Do " + ID;
                else if (this is SFCBegin)
                    return "Begin " + ID;
                else if (this is SFCDone)
                    return "";
                return ID;
            }
        }
        /// <summary>
        /// For example, sources A and B give "(from A,B)"; Substring(1) drops the leading comma,
        /// and no sources give "".
        /// </summary>
        public string SourcesString
        {
            get
            {
                String s = "";
                List<String> srcsIDs = SourceIDs;
                if (srcsIDs.Count > 0)
                {
                    foreach (String ss in srcsIDs)
                        s += "," + ss;
                }
                if (s.Length > 0)
                    s = "(from " + s.Substring(1) + ")";
                return s;
            }
        }
        /// <summary>
        /// Only source nodes that are IVObjects contribute their ID.
        /// </summary>
        public List<String> SourceIDs
        {
            get
            {
                List<String> srcsIDs = new List<string>();
                foreach (IGoNode gn in this.Sources)
                {
                    if (gn is IVObject)
                    {
                        srcsIDs.Add((gn as IVObject).ID);
                    }
                }
                return srcsIDs;
            }

        }
        /// <summary>
        /// The first IVObject among all destinations, whichever port leads to it, or null if there
        /// is none.
        /// </summary>
        public IVObject Destination
        {
            get
            {
                foreach (IGoNode gn in this.Destinations)
                {
                    if (gn is IVObject)
                    {
                        return (gn as IVObject);
                    }
                }
                return null;
            }

        }

        /// <summary>
        /// Formatted as "when (cond) " with a trailing space, so it can be put straight in front of
        /// a goto.
        /// </summary>
        public string BottomDestinationCondition
        {
            get
            {
                return findDestinationCondition(myBottomPort());
            }
        }

        public string RawBottomDestinationCondition
        {
            get
            {
                return getRawDestinationCondition(myBottomPort());
            }
            set
            {
                setRawDestinationCondition(myBottomPort(), value);
            }
        }

        public Color BottomSFCLinkColor
        {
            set
            {
                setSFCLinkColor(myBottomPort(), value);
            }
        }
        /// <summary>
        /// Returns the first SFCLink condition that is not blank, trimmed and wrapped; for example,
        /// "  x &gt; 5 " gives "when (x &gt; 5) ". Blank conditions are skipped here, unlike in
        /// getRawDestinationCondition.
        /// </summary>
        public string findDestinationCondition(GoPort p)
        {
            if (p == null)
                return "";

            foreach (IGoLink gl in (p.DestinationLinks))
            {
                if (gl is SFCLink)
                {
                    SFCLink sfcL = gl as SFCLink;
                    string cond = sfcL.getTransitionCondition();
                    if (cond != null)
                        if (cond.Trim().Length > 0)
                            return "when (" + cond.Trim() + ") ";
                }
            }
            return "";
        }

        /// <summary>
        /// Returns the first non-null condition trimmed, even if it is blank.
        /// </summary>
        public string getRawDestinationCondition(GoPort p)
        {
            if (p == null)
                return "";

            foreach (IGoLink gl in (p.DestinationLinks))
            {
                if (gl is SFCLink)
                {
                    SFCLink sfcL = gl as SFCLink;
                    string cond = sfcL.getTransitionCondition();
                    if (cond != null)
                            return cond.Trim();
                }
            }
            return "";
        }

        /// <summary>
        /// Only the first SFCLink leaving the port receives the condition.
        /// </summary>
        public void setRawDestinationCondition(GoPort p, String condition)
        {
            if (p == null)
                return;

            foreach (IGoLink gl in (p.DestinationLinks))
            {
                if (gl is SFCLink)
                {
                    SFCLink sfcL = gl as SFCLink;
                    sfcL.setTransitionCondition(condition);
                    break;      // only one port
                }
            }
        }

        /// <summary>
        /// Colours the transition object of each SFCLink in turn and stops at the first link that
        /// has no transition object.
        /// </summary>
        public void setSFCLinkColor(GoPort p, Color color)
        {
            if (p == null)
                return;
            foreach (IGoLink gl in (p.DestinationLinks))
            {
                if (gl is SFCLink)
                {
                    SFCLink sfcL = gl as SFCLink;
                    if (sfcL.getTransitionObject() == null)
                        break;
                    sfcL.getTransitionObject().BackgroundColor= color;
                }
            }
        }

        /// <summary>
        /// Only SFCPort ports are followed; the result is the first link target that is an
        /// IVObject.
        /// </summary>
        public IVObject chasePort(GoPort p)
        {
            if (p == null)
                return null;
            SFCPort portP = p as SFCPort;
            if (portP == null)
                return null;
            foreach (IGoLink gl in (portP.DestinationLinks))
            {
                    if (gl.ToNode is IVObject)
                        return gl.ToNode as IVObject;
            }
            return null;
        }
        /// <summary>
        /// An ownerless block renders nothing unless it is an event, which then acts as its own
        /// owner. Inside a function the exit is "return;", inside an event it jumps back with goto
        /// to the event's name, and elsewhere it is "done;".
        /// </summary>
        public RenderObject DoneAsRenderObject
        {
            get
            {
                IVObject io = this.ParentTFE;
                if (io == null) // event case
                {
                    if (this is SFCEvent)
                        io = this;
                    else
                        return null;
                }
                    QS4Document qDoc = new QS4Document("step", "");
                    if (io is SFCFunction)
                        qDoc.AppendText("return;\n");
                    else if (io is SFCEvent)
                        qDoc.AppendText("goto " + this.ParentName + ";\n");
                    else
                        qDoc.AppendText("done;\n");

                    String rtb = qDoc.GetTextAsRtf(renderFont != null ? renderFont : defaultFont, LineTerminator.Newline);
                    RenderObject ro = new RenderRichText(rtb);
                    ro.Style.Padding.Left = "0.5in";
                    return ro;
            }
        }
        /// <summary>
        /// Same choice as DoneAsRenderObject, but an ownerless non-event block gives "done;" with
        /// no trailing newline, unlike the other cases.
        /// </summary>
        public string DoneAsText
        {
            get
            {
                IVObject io = this.ParentTFE;
                if (io == null) // event case
                {
                    if (this is SFCEvent)
                        io = this;
                    else
                        return "done;";
                }

                if (io is SFCFunction)
                    return "return;\n";
                else if (io is SFCEvent)
                    return "goto " + this.ParentName + ";\n";
                else
                    return "done;\n";
            }
        }
        /// <summary>
        /// Writes a green comment rule, 32 dashes or 64 for top-level blocks, then the heading as a
        /// hyperlink whose user data carries this block. The sources text is padded to line up:
        /// heading "Step Wait" (9 characters) padded to 34 and cut at 9 leaves 25 spaces before
        /// "(from A)". A heading longer than the padding leaves no gap at all.
        /// </summary>
        public virtual RenderObject generateHeader(C1PrintDocument doc, List<String> options, OutlineNode parentON)
        {
            if (this is SFCDone)
                return null;
            RenderParagraph para = new RenderParagraph(renderFont, Color.Green);

            para.Style.HyperlinkAttrs = new C1HyperlinkTextAttrs(Color.White, Color.Green, false);
            para.Style.VisitedHyperlinkAttrs = new C1HyperlinkTextAttrs(Color.White, Color.Green, false);
            para.Style.HoverHyperlinkAttrs = new C1HyperlinkTextAttrs(Color.Black, Color.Yellow, false);

            bool isModule = (this is SFCModule) || (this is SFCFunction) || (this is SFCEvent);

            string outline = "--------------------------------" + (isModule ? "--------------------------------" : "") + "\n";
            para.Content.AddText("// " + outline, renderFont, Color.Green);

            String heading1 = this.DocumentingText;
            String heading2 = this.SourcesString;
            if (heading2.Length > 0)
                heading2 = heading1.PadRight(outline.Length + 1, ' ').Substring(heading1.Length) + heading2;

            para.Content.AddText("// ");

            ParagraphObject po = para.Content.AddHyperlink(heading1, new C1LinkTargetUser());
            po.Hyperlink.UserData = new QBReportHL("IVObject", this);

            para.Content.AddText(heading2 + "\n");

            para.BreakBefore = BreakEnum.None;
            para.BreakAfter = BreakEnum.None;

            // Only blocks below top level get an outline entry under parentON.
            if (!isModule && parentON != null)  // function outlines are made at page level
            {
                OutlineNode myON = new OutlineNode(heading1, para);
                parentON.Children.Add(myON);
            }

            return para;
        }


        /// <summary>
        /// Picks the body text by parser type and appends the generated text from
        /// getCodeAsText(false). When both are non-empty, the body is trimmed and given a single
        /// newline between them. Returns null when both are empty, otherwise an indented RTF
        /// rendering in renderFont.
        /// </summary>
        public virtual RenderObject generateCode(C1PrintDocument doc, List<String> options)
        {
            if (Code == null)
                return null;

            if (this is SFCDone)
                return null;


            String cd1;
            if (this.CodeIsComments)
                cd1 = this.CodeAsComments;
			else if (this.CodeIsC)
                cd1 = this.CodeAsC;
			else if (this.CodeIsMotion)
                cd1 = this.CodeAsMotion;
            else
                cd1 = this.Code.Text;
            String cd2 = this.getCodeAsText(false);
            
            if (cd1.Length > 0 && cd2.Length > 0)
                cd1 = cd1.Trim() + "\n";

            String cd = cd1 + cd2;

            if (cd.Length == 0)
                return null;

            QS4Document qDoc = new QS4Document("step", cd);
            String rtb = qDoc.GetTextAsRtf(renderFont, LineTerminator.Newline);
            RenderObject ro = new RenderRichText(rtb);
            ro.BreakBefore = BreakEnum.None;
            ro.BreakAfter = BreakEnum.None;
            ro.Style.Padding.Left = "0.5in";
            return ro;
        }

        /// <summary>
        /// The trailer is the rendered transition, which can be null when SFCLink reports no
        /// transition.
        /// </summary>
        public virtual RenderObject generateTrailer(C1PrintDocument doc, List<String> options)
        {
            return TransitionCodeAsRenderObject;
        }
    }
}
