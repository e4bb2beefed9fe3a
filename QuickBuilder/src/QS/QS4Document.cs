/*
 * Wraps a SyntaxEditor document for one kind of script text, chosen by semanticParserType, which
 * picks both the lexer language loaded from an embedded XML resource and the semantic parser. Text
 * written through this class's Text property drops carriage returns and, when CanSelfParse is on,
 * asks the owning visual object to re-parse. Parse and NewQMQCParser dispatch on the same type
 * string, so only "step", "motion" and "control" documents ever get a parser. ResourceManager
 * finds the project resources through the visual object's page, and may first look up and cache
 * that visual object from the step currently open in the focused editor.
 */
using System;

using ActiproSoftware.SyntaxEditor;
using ActiproSoftware.SyntaxEditor.Addons.Dynamic;

using QuickBuilder.ProjectResources;
using QuickBuilder.Project;
using QuickBuilder.QS.QM;
using QuickBuilder.QS.QC;

using QuickBuilder.SFC;
using System.Windows.Forms;

namespace QuickBuilder.QS
{
    public class QS4Document : Document
    {
        /// <summary>
        /// Expected to be "step", "comment", "motion", "control" or "c"; any other value loads no
        /// language and no parser.
        /// </summary>
        public string semanticParserType;

        public IVObject visualObject;
        public QS4Parse QS4ParseResults;
        public QMQCParse QMQCParseResults;

        /// <summary>
        /// Set only by the three-argument constructor; it gates the editor-step lookup in
        /// ResourceManager.
        /// </summary>
        private bool inEditor;

        /// <summary>
        /// Assigned only for "step", "motion" and "control"; for other types it stays null and
        /// Parse returns without doing anything.
        /// </summary>
        private DynamicOutliningSyntaxLanguage parser;

        public bool shouldStepEdit = true;
        private bool canSelfParse = true;
		
		private string activeTask = "";

        /// <summary>
        /// Does not assign Text, so building a document this way never triggers a parse.
        /// </summary>
        public QS4Document(string semanticParserType, IVObject visualObject)
        {
            this.semanticParserType = semanticParserType;
            this.visualObject = visualObject;
            loadParserInstance(semanticParserType);

			this.Outlining.Mode = OutliningMode.Automatic;
			this.LineModificationMarkingEnabled = true;

            this.UndoRedoStateChanged += new UndoRedoStateChangedEventHandler(QS4Document_UndoRedoStateChanged);

            // Adds two named indicator layers, "highlight" and "errors", with different order
            // values so markers can be put on either one.
            this.SpanIndicatorLayers.Add(new SpanIndicatorLayer("highlight", 100));
            this.SpanIndicatorLayers.Add(new SpanIndicatorLayer("errors", 90));

        }

        public QS4Document(string semanticParserType, IVObject visualObject, bool inEditor)
        {
            this.semanticParserType = semanticParserType;
            this.visualObject = visualObject;
            this.inEditor = inEditor;
            loadParserInstance(semanticParserType);

            this.Outlining.Mode = OutliningMode.Automatic;
			this.LineModificationMarkingEnabled = true;

			this.UndoRedoStateChanged += new UndoRedoStateChangedEventHandler(QS4Document_UndoRedoStateChanged);

            this.SpanIndicatorLayers.Add(new SpanIndicatorLayer("highlight", 100));
            this.SpanIndicatorLayers.Add(new SpanIndicatorLayer("errors", 90));

            this.CanSelfParse = true;

            // Runs last and goes through this class's Text setter; with CanSelfParse true it calls
            // ParseUsingVisualObject.
            this.Text = "";
        }
		
		public string ActiveTask
		{
			get 
			{
				return 	this.activeTask;
			}
			
			set 
			{
				this.activeTask = value;
			}
		}

        public QS4Document(string semanticParserType, string text)
            : this(semanticParserType, (IVObject)null)
        {
            // Cleared before Text is assigned so the initial text does not trigger a parse; it
            // stays false, so later assignments skip parsing too.
            this.CanSelfParse = false;
            this.Text = text;
        }

        public QS4Document(string semanticParserType, string text, IVObject visualObject)
            : this(semanticParserType, visualObject)
        {
            this.CanSelfParse = false;
            this.Text = text;
        }

        /// <summary>
        /// Public, so calling it again loads the new language and may replace the parser, but it
        /// does not update semanticParserType, which Parse still uses. Only "step" sets
        /// shouldStepEdit to true; an unknown type changes nothing.
        /// </summary>
        public void loadParserInstance(string _semanticParserType)
        {
            switch (_semanticParserType)
            {
                case "step" :
                    System.IO.Stream QS4LexerResource = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("QuickBuilder.QS.Language-QS4.xml");
                    this.LoadLanguageFromXml(QS4LexerResource, 0);

                    this.shouldStepEdit = true;
                    parser = new QS4StepParser("QS4SFCStep");
                    break;
                case "comment" :
                    System.IO.Stream CommentLexerResource = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("QuickBuilder.QS.Language-Comment.xml");
                    this.LoadLanguageFromXml(CommentLexerResource, 0);
                    this.shouldStepEdit = false;
                    break;
                case "motion" :
                    System.IO.Stream QMLexerResource = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("QuickBuilder.QS.Language-QM.xml");
                    this.LoadLanguageFromXml(QMLexerResource, 0);
                    this.shouldStepEdit = false;
                    
                    parser = new SBParser();
                    break;
                case "control" :
                    System.IO.Stream QCLexerResource = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("QuickBuilder.QS.Language-QC.xml");
                    this.LoadLanguageFromXml(QCLexerResource, 0);
                    this.shouldStepEdit = false;

                    parser = new SBParser();
                    break;
                case "c" :
                    System.IO.Stream CLexerResource = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("QuickBuilder.QS.Language-C.xml");
                    this.LoadLanguageFromXml(CLexerResource, 0);
                    this.shouldStepEdit = false;
                    break;
                default :
                    break;
            }
        }

        /// <summary>
        /// Declared without override, so this getter and setter run only when the object is used
        /// through a QS4Document reference; code holding it as a plain Document uses the base
        /// property.
        /// </summary>
        public string Text
        {
            get { return this.GetText(LineTerminator.CarriageReturnNewline); }
            set 
            {
                // Text is stored with '\n' only and read back with "\r\n", so "a\r\nb" is kept as
                // "a\nb" and returned as "a\r\nb".
                base.Text = value.Replace("\r", "");
                if (this.CanSelfParse)
                {
                    this.ParseUsingVisualObject();
                }
            }
        }

        /// <summary>
        /// Parsing goes through the visual object, not this document; it returns silently when
        /// there is none or it is not an SFCBase.
        /// </summary>
        public void ParseUsingVisualObject()
        {
            if (this.visualObject == null)
                return;

            SFCBase _visualObject = this.visualObject as SFCBase;
            
            if (_visualObject == null)
                return;

            _visualObject.Parse();
        }

        /// <summary>
        /// "motion" and "control" share the SBParser path; "comment", "c" and unknown types do
        /// nothing.
        /// </summary>
        public void Parse()
        {
            switch (this.semanticParserType)
            {
                case "step":
                    QS4StepParser _qs4parser = this.parser as QS4StepParser;

                    if (_qs4parser == null)
                        return;

                    _qs4parser.parse(this);
                    break;
                case "comment":
                    break;
                case "motion":
                case "control":
                    SBParser _qmqcparser = this.parser as SBParser;

                    if (_qmqcparser == null)
                        return;

                    _qmqcparser.ParseSB(this);
                    break;
                case "c":
                    break;
                default :
                    break;
            }
        }

        /// <summary>
        /// Callers must handle null, which comes back for every type except "motion" and "control".
        /// </summary>
        public IParser NewQMQCParser(System.IO.Stream stream, ParserCallBack handler)
        {
            switch (this.semanticParserType)
            {
                case "step":
                    return null;
                case "comment":
                    return null;
                case "motion":
                    return new QuickBuilder.QS.QM.Parser(stream, handler);
                case "control":
                    return new QuickBuilder.QS.QC.Parser(stream, handler);
                case "c":
                    return null;
                default :
                    return null;
            }
        }

        public QuickBuilder.ProjectResources.ResourceNode getBaseFolder()
        {
            SFCResourceManager _resourceManager = this.ResourceManager;
            if (_resourceManager == null)
                return null;
            return _resourceManager.getBaseFolder();
        }

        /// <summary>
        /// When no visual object is attached, an in-editor document whose active syntax editor has
        /// focus asks the project view for the current step and caches it in visualObject, so later
        /// calls reuse it. The result is null if there is still no visual object or it has no Page.
        /// </summary>
        public SFCResourceManager ResourceManager
        {
            get
            {
                if (this.visualObject == null)
                {
                    if (this.inEditor == false)
                        return null;

                    if (QBMain.MainForm.activeSyntaxEditor.Focused == true)
                    {
                        QBProject.editorTask _outListWhich = null;
                        DocumentLine _outStepLine = null;
                        string _outHalfStepType = null;
                        // These ref outputs are filled by getCurrentEditorStep but not used here.
                        Infragistics.Win.UltraWinTree.UltraTreeNode _outSelectedNode = null;

                        // ensure that we have a step to add to
                        this.visualObject = QBMain.MainForm.projView.getCurrentEditorStep(QBMain.MainForm.activeSyntaxEditor, ref _outListWhich, ref _outStepLine, ref _outHalfStepType, ref _outSelectedNode) as IVObject;
                    }
                }

                if (this.visualObject == null || this.visualObject.Page == null)
                    return null;

                return this.visualObject.Page.ResourceManager;
            }
        }

        public bool CanSelfParse
        {
            get
            {
                return this.canSelfParse;
            }

            set
            {
                this.canSelfParse = value;
            }
        }

        /// <summary>
        /// Refreshes the main form's edit tools and the step editor's undo button whenever
        /// undo/redo state changes; any exception from these UI calls is swallowed so it never
        /// reaches the document's change processing.
        /// </summary>
        static void QS4Document_UndoRedoStateChanged(object sender, UndoRedoStateChangedEventArgs e)
        {
            try
            {
                QBMain.MainForm.updateEditTools();
                QBMain.MainForm.stepEditor.updateUndoButton();
            }
            catch (Exception)
            {
                // do nothing
            }

            return;
        }
    }
}
