namespace QuickBuilder.Project
{
    using System.Collections.Generic;
    using System.Drawing;
    using Infragistics.Win.UltraWinTree;
    

    using System.Xml;
    using Northwoods.Go;
    using Northwoods.Go.Layout;
    using System.Windows.Forms;
    using QuickBuilder.SFC;

    /// <summary>
    /// The SFCPageNode class encapsulates all of the information about a single SFCPage for Project Management. This
    /// includes the SFC page itself, its name, and any additional attributes that it may posses.
    /// </summary>
    public class SFCPageNode : ProjectNode, IGoDocumentNode, System.Xml.Serialization.IXmlSerializable, QuickBuilder.Project.ITFEManager {
        #region Private Member Data
        private IVDocument doc;
        private SFCResourceManager rman;
        #endregion

        #region Constructors
        /// <summary>
        /// Default Constructor
        /// </summary>
        public SFCPageNode() : base() {
            init();
        }
        public SFCPageNode(string text) : base(text) {
            init();
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Clears the diagram and drops both references. Members that read doc must not be used
        /// after this call.
        /// </summary>
        public override void dispose() {
            doc.Document.Clear();
            doc = null;
            rman = null;
            base.dispose();
        }
        /// <summary>
        /// The read order must mirror WriteXml: base elements, then the document, then the "nodes"
        /// element, then the end element.
        /// </summary>
        public override void ReadXml(System.Xml.XmlReader r) {
            
            r.Read();

            readBaseElements(r); // Read in the BaseElements

            // Read in the SFC Document, and change it's associated page to us to establish the parent/child relationship
            doc = (IVDocument)Persist.deserializeClassedObject( r ); 
            // The deserialized document replaces the one created in init, so its back-reference
            // has to be pointed at this node again.
            doc.Page = this;

            // Read in the list of Nodes
            Nodes.Clear();
            // WriteXml always writes this element empty. Tree children are rebuilt from the
            // document by updateChildren below instead.
            readNodes( "nodes", r ); // Nothing to do?  Not in this type of node, anyway.

            r.ReadEndElement();

            updateChildren();
        }

        /// <summary>
        /// The element order here is what ReadXml expects. Change both together.
        /// </summary>
        public override void WriteXml(System.Xml.XmlWriter w) {
            w.WriteStartElement("pnode");               // Write the type name
            w.WriteAttributeString( "class", GetType().ToString() ); // This is not used on deserialization, but it may help out later 
    
            writeBaseElements( w ); // Let ProjectNode Write out the BaseElements

            doc.WriteXml( w ); // Write out the Document

            w.WriteStartElement( "nodes" );     // Write out the Child Nodes (none)
            w.WriteEndElement();

            w.WriteEndElement();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Runs for both constructors, so every page starts with a fresh document and resource
        /// manager.
        /// </summary>
        private void init() {
            Key = null;
            this.Override.NodeAppearance.Image = 4; // Ideally, this shouldn't be hardcoded, but whatever.
            initdoc();
            rman = new SFCResourceManager(this);
            // Resource children added by updateChildren are shown sorted by text.
            Nodes.Override.Sort = SortType.Ascending;
        }

        // Initializes a new SFC Document
        private void initdoc() {
            doc = new QuickBuilder.SFC.SFCDocument();
            doc.Page = this;
        }
        #endregion

        #region Public
        /// <summary>
        /// Updates the child list for this item. Useful when this item is modified outside of the project management environment.
        /// </summary>
        public void updateChildren()
        {
            // Only top-level Module, Event and Function objects become tree children, each
            // labelled with its ID. Nested ones found by TFE are not listed here.
            Nodes.Clear();
            GoObject o;
            SFCBase n;
            GoLayerCollectionObjectEnumerator e = doc.Document.GetEnumerator();
            while( e.MoveNext() ) {
                o = e.Current;
                if( o is SFCModule || o is SFCEvent || o is SFCFunction ) {
                    n = o as SFCBase;
                    Nodes.Add( new SFCResourceNode( n.ID, n ) );
                }
            }
        }

        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets the SFCPageNode that owns this InstrumentView.
        /// </summary>
        /// <value>A SFCPageNode or null.</value>
        public SFCPageNode Page {
            get { return doc.Page; }
            set { doc.Page = value; }
        }
        /// <summary>
        /// Gets the instance of the SFCDocument contained in the InstrumentView.
        /// </summary>
        /// <value>A valid SFCDocument.</value>
        public GoDocument Document { get { return doc.Document; } }

        public SFCResourceManager ResourceManager { get { return rman; } }
        public ITFEManager TFEManager { get { return this; } }

        /// <summary>
        /// For a page "Main" under a ControllerNode "C1" this gives "[C1].[Main]". Otherwise it
        /// gives "[Main]".
        /// </summary>
        public string QualifiedName {
            get {
                if( Parent is ControllerNode )
                    return "[" + Parent.Text + "].[" + Text + "]";
                else
                    return "[" + Text + "]";
            }
        }
        
        #endregion

        #region ITFEManager Members

        /// <summary>
        /// Collects TFE objects from every SFCPageNode under the same parent, this one included, so
        /// Events, Tasks and Functions are parent-wide rather than per page. Parent must be set
        /// before this is read.
        /// </summary>
        internal TFE[] TFE {
            get {
                    TreeNodesCollection tnc = Parent.Nodes;
                    List<TFE> tfeList = new List<TFE>();
                    for(int i=0; i<tnc.Count; i++) {
                        SFCPageNode pn = tnc[i] as SFCPageNode;
                        if( pn != null ) {
                            IVDocument ivdoc = pn.getDocument();
                            if ( doc != null ) {
                                searchGoCollection(ivdoc.Document, tfeList);
                            }
                        }
                    }
                    return tfeList.ToArray();
                }
        }

        /// <summary>
        /// Depth-first walk. An object that is both a TFE and a collection is added and its
        /// contents are searched as well.
        /// </summary>
        private void searchGoCollection(IGoCollection col, List<TFE> tfeList)
        {
            foreach (GoObject go in col)
            {
                if (go is TFE)
                {
                    tfeList.Add(go as TFE);
                }
                if (go is IGoCollection)
                {
                    searchGoCollection(go as IGoCollection, tfeList);
                }
            }
        }

        /// <summary>
        /// Each access rescans every sibling page's document, so callers that need the list
        /// repeatedly should keep the result.
        /// </summary>
        public TFE[] Events {
            get {
                    List<TFE> l = new List<TFE>();
                    TFE[] tList = TFE;
                    foreach( TFE t in tList ) {
                        if( t is SFCEvent )
                            l.Add( t );
                    }
                    return l.ToArray();
                }
        }

        /// <summary>
        /// Modules flagged as the starting step are not counted as tasks.
        /// </summary>
        public TFE[] Tasks {
            get {
                    List<TFE> l = new List<TFE>();
                    TFE[] tList = TFE;
                    foreach( TFE t in tList ) {
                        if( t is SFCModule && !( t as SFCModule ).StartingStep )
                            l.Add( t );
                    }
                    return l.ToArray();
                }
        }
        

        public TFE[] Functions {
            get {
                    List<TFE> l = new List<TFE>();
                    TFE[] tList = TFE;
                    foreach( TFE t in tList ) {
                        if( t is SFCFunction )
                            l.Add( t );
                    }
                    return l.ToArray();
                }
        }

        #endregion



        #region Public Methods
        /// <summary>
        /// Initializes the given project to edit this page
        /// </summary>
        /// <remarks>
        /// The given QBProject is to reset its current document to point to a page meant to edit the contents of us
        /// </remarks>
        /// <param name="project"></param> The project we interact with to register our page
        public void initView(QBProject project) {
            // The previous page's node is read from the view's UserObject before the view's
            // document is replaced, so that node can be unbolded.
            GoView view = QBMain.MainForm.projView;

            // Do this on the main project view only
            if( view.Document != null && view.Document.UserObject is SFCPageNode ) {
                SFCPageNode n = (SFCPageNode)view.Document.UserObject;
                n.Override.NodeAppearance.FontData.Bold = Infragistics.Win.DefaultableBoolean.False;
            }
            project.Document = doc;
            view.Document = (GoDocument)doc;
            // Storing this node lets the next initView call find it and clear its bold font.
            view.Document.UserObject = this;
            // Links drawn in the view use this document's default link type.
            view.NewLinkClass = doc.LinkDefault;
            Override.NodeAppearance.FontData.Bold = Infragistics.Win.DefaultableBoolean.True;
        }

        /// <summary>
        /// Draws a fixed sample network: a Master, a Controller and two Servo Drives linked in a
        /// chain. Any existing content in the network view is cleared on each call.
        /// </summary>
        public void initNetworkView(QBProject project) {
            GoView view = QBMain.MainForm.networkView;
            
            view.GridSnapResize = GoViewSnapStyle.Jump;
            view.GridSnapDrag = GoViewSnapStyle.Jump;
            view.GridLineColor = Color.LightGray;
            view.GridOrigin = new PointF(0, 0);
            view.GridCellSize = new SizeF(10, 10);
            view.GridStyle = GoViewGridStyle.Dot;
            view.BackColor = Color.LightYellow;
            if( view.Document != null ) {
                view.Document.Clear();
            }

            GoBasicNode mn = new GoBasicNode();
            mn.Location = new PointF(100, 100);
            mn.Text = "Master";
            mn.Editable = false;
            mn.Shape.BrushColor = Color.Blue;
            view.Document.Add(mn);

            // Create parent node
            GoGeneralNode pn = new GoGeneralNode();
            
            // Changed "Panel" to "Controller" to keep from breaking VFD
            pn.Initialize(QBMain.MainForm.resIL, 14, "Controller", "",1,3);
            pn.Editable = false;

            GoBalloon pb = new GoBalloon();
            pb.Text = "This is some information\r\nabout the Controller";
            pb.Anchor = pn;

            view.Document.Add(pn);
            view.Document.Add(pb);

            // Create child node
            GoGeneralNode cn = new GoGeneralNode();
            cn.Editable = false;
            cn.Initialize(QBMain.MainForm.resIL, 27, "Servo Drive", "",1,3);
            cn.Editable = true;

            GoBalloon cb = new GoBalloon();
            cb.Text = "This is some information\r\nabout the Servo Drive";
            cb.Anchor = cn;

            view.Document.Add(cn);
            view.Document.Add(cb);

            // Create child node
            GoGeneralNode cn2 = new GoGeneralNode();
            cn2.Editable = false;
            cn2.Initialize(QBMain.MainForm.resIL, 27, "Servo Drive", "", 1,3);
            cn2.Editable = true;

            cb= new GoBalloon();
            cb.Text = "This is some information\r\nabout the Servo Drive";
            cb.Anchor = cn2;

            view.Document.Add(cn2);
            view.Document.Add(cb);

            GoLink lnk;
            // Create some links
            lnk = new GoLink();
            lnk.AvoidsNodes = true;
            lnk.ToArrow = true;
            lnk.PenColor = Color.Orange;
            lnk.FromPort = mn.Port;
            lnk.ToPort = pn.GetLeftPort(0);
            view.Document.Add(lnk);

            // Create some links
            lnk = new GoLink();
            lnk.AvoidsNodes = true;
            lnk.ToArrow = true;
            lnk.PenColor = Color.Orange;
            lnk.FromPort = mn.Port;
            lnk.ToPort = cn.GetLeftPort(0);
            view.Document.Add(lnk);

            lnk = new GoLink();
            lnk.AvoidsNodes = true;
            lnk.ToArrow = true;
            lnk.PenColor = Color.Orange;
            lnk.FromPort = pn.GetRightPort(0);
            lnk.ToPort = cn.GetLeftPort(0);
            view.Document.Add(lnk);

            lnk = new GoLink();
            lnk.AvoidsNodes = true;
            lnk.ToArrow = true;
            lnk.PenColor = Color.Orange;
            lnk.FromPort = cn.GetRightPort(0);
            lnk.ToPort = cn2.GetLeftPort(0);
            view.Document.Add(lnk);

            // If the primary selection is a subgraph, only that subgraph is laid out. Otherwise
            // everything is laid out.
            GoSubGraph s = view.Selection.Primary as GoSubGraph;

            if( s != null) {
                GoLayoutTree treelayout = new GoLayoutTree();
                treelayout.Alignment = GoLayoutTreeAlignment.End;
                treelayout.CommentMargin = 2;
                treelayout.CommentSpacing = 2;

                treelayout.Document = view.Document;
                treelayout.Network = treelayout.CreateNetwork();
            
                treelayout.Arrangement=GoLayoutTreeArrangement.Horizontal;
                treelayout.Sorting=GoLayoutTreeSorting.Ascending;
                treelayout.Style=GoLayoutTreeStyle.Alternating;
            
                   
                treelayout.Network.AddNodesAndLinksFromCollection(s, true);
                treelayout.PerformLayout();
            } else {
                GoLayoutTree treelayout = new GoLayoutTree();
                treelayout.Alignment = GoLayoutTreeAlignment.End;
                treelayout.CommentMargin = 2;
                treelayout.CommentSpacing = 2;

                treelayout.Document = view.Document;
                treelayout.Network = treelayout.CreateNetwork();
            
                treelayout.Arrangement=GoLayoutTreeArrangement.Horizontal;
                treelayout.Sorting=GoLayoutTreeSorting.Ascending;
                treelayout.Style=GoLayoutTreeStyle.Alternating;

                // Selects everything so the whole network goes into the layout. The view keeps
                // that selection afterwards.
                QBMain.MainForm.networkView.SelectAll();
                treelayout.Network.AddNodesAndLinksFromCollection(view.Selection, true);
                treelayout.PerformLayout();
            }
        }

        public IVDocument getDocument() {
            return doc;
        }
        #endregion
    }


}
