/*
 * Supplies the editor's QS4 syntax language. It folds code blocks, multi-line comments and
 * regions, and builds the collapsed label for comments and regions. On "PropertyTrigger" it
 * collects the dotted name before the caret, looks it up among the base folder's resource objects
 * and lists that object's QS4 properties in a member popup. parse runs QS4Parse over a document
 * with the type given at construction, marks each error with a red squiggle and stores the
 * results. Identifiers are passed to the resource manager only after an error-free parse.
 */
using ActiproSoftware.SyntaxEditor;
using ActiproSoftware.SyntaxEditor.Addons.Dynamic;

using System.Windows.Forms;
using System.Drawing;
using System;

namespace QuickBuilder.QS
{
    public class QS4StepParser : DynamicOutliningSyntaxLanguage
    {
        protected override void OnSyntaxEditorTriggerActivated(SyntaxEditor syntaxEditor, TriggerEventArgs e) {
            Trigger trigger = e.Trigger;
            if (trigger.Key.Equals("PropertyTrigger")) {
                QuickBuilder.QS.Editor editor = QBMain.MainForm.code;

                // Without a document or base folder there is nothing to look names up in, so the
                // trigger does nothing.
                if (editor.QS4Document == null) return;
                if (editor.QS4Document.getBaseFolder() == null) return;

                // Starts from the token holding the character just before the selection end, i.e.
                // the one the user just typed.
                TokenStream sentence = editor.Document.GetTokenStream(QBMain.MainForm.code.Document.Tokens.IndexOf(editor.SelectedView.Selection.EndOffset - 1));
                string propName = string.Empty;

                // Walks backward, prepending identifiers and "." tokens; any other token sets
                // Position to 0 to end the walk. For example, tokens "Axis" "." "Pos" before the
                // caret, preceded by a space, give propName "Axis.Pos".
                while (sentence.Position > 0) {
                    IToken item = sentence.ReadReverse();


                    switch (item.Key) {
                        case "IdentifierToken":
                            propName = editor.Document.GetTokenText(item) + propName;
                            break;
                        
                        case "PunctuationToken":
                            if (editor.Document.GetTokenText(item).Equals(".")) {
                                propName = editor.Document.GetTokenText(item) + propName;
                                break;
                            } 
                            
                            sentence.Position = 0;
                            break;

                     
                        default:
                            sentence.Position = 0;
                            break;
                    }

                }
                if (propName.Length > 0) {
                    IntelliPromptMemberList members = editor.IntelliPrompt.MemberList;
                    // The reflection image list is fetched once and cached in rilist for later
                    // triggers.
                    if (rilist == null) rilist = SyntaxEditor.ReflectionImageList;
                    members.ImageList = rilist;
                    members.Clear();

                    QuickBuilder.ProjectResources.ResourceObjectNode n = editor.QS4Document.getBaseFolder().getObjectInResObjs(propName); 
                    if (n == null) {
                        return;
                    }
                    // Only objects implementing IQS4Object can list properties; any other match
                    // closes the handler with no popup.
                    if (n is QuickBuilder.ProjectResources.IQS4Object) {
                        QuickBuilder.ProjectResources.QS4Property[] props = (n as QuickBuilder.ProjectResources.IQS4Object).QS4Properties;
                        for (int i = 0; i < props.Length; i++) {
                            string text;
                            if (props[i].isReadOnly) {
                                text = "<b>" + props[i].description + "</b> RO " + props[i].type;
                            } else {
                                text = "<b>" + props[i].description + "</b> RW " + props[i].type;
                            }
                            // Image 16 marks read-only properties and 19 read-write ones, matching
                            // the RO/RW tag in the bold description text.
                            IntelliPromptMemberListItem variable = new IntelliPromptMemberListItem(props[i].name, (props[i].isReadOnly ? 16 : 19), text);
                            members.Add(variable);
                        }
                    } else {
                        return;
                    }
                    // An object with no properties produces an empty list, which is never shown.
                    if (members.Count > 0) {
                        members.Show();
                    }
                }
            } else {
                base.OnSyntaxEditorTriggerActivated(syntaxEditor, e);
            }
        }
        private readonly string type = "";                              //type defines what type of file is being passed in. ie, tasks and primaries are constructed differently
        public QS4StepParser(string type) {
            this.type = type;
        }

        #region GetTokenOutliningAction Event


        /// <summary>
        /// Start and end tokens are paired by sharing an outlining key; any other token leaves both
        /// ref values unchanged.
        /// </summary>
        public override void GetTokenOutliningAction(TokenStream tokenStream, ref string outliningKey, ref OutliningNodeAction tokenAction) {
            IToken token = tokenStream.Peek();

            switch (token.Key) {
                case "OpenCurlyBraceToken":
                    outliningKey = "CodeBlock";
                    tokenAction = OutliningNodeAction.Start;
                    break;

                case "CloseCurlyBraceToken":
                    outliningKey = "CodeBlock";
                    tokenAction = OutliningNodeAction.End;
                    break;

                case "MultiLineCommentStartToken":
                    outliningKey = "MultiLineComment";
                    tokenAction = OutliningNodeAction.Start;
                    break;

                case "MultiLineCommentEndToken":
                    outliningKey = "MultiLineComment";
                    tokenAction = OutliningNodeAction.End;
                    break;

                case "RegionPreProcessorDirectiveStartToken":
                    outliningKey = "RegionPreProcessorDirective";
                    tokenAction = OutliningNodeAction.Start;
                    break;

                case "EndRegionPreProcessorDirectiveStartToken":
                    outliningKey = "RegionPreProcessorDirective";
                    tokenAction = OutliningNodeAction.End;
                    break;

            }
        }


        #endregion


        #region SetOutliningNodeCollapsedText Event
        private ImageList rilist;

        /// <summary>
        /// Only comment and region nodes get custom collapsed text; code blocks keep the editor's
        /// default.
        /// </summary>
        public override void SetOutliningNodeCollapsedText(OutliningNode node) {

            TokenCollection tokens = node.Document.Tokens;
            int tokenIndex = tokens.IndexOf(node.StartOffset);

            switch (tokens[tokenIndex].Key) {

                case "MultiLineCommentStartToken":

                    string text = string.Empty;

                    while (++tokenIndex < tokens.Count) {
                        if (tokens[tokenIndex].Key == "MultiLineCommentEndToken") break;
                        text += node.Document.GetTokenText(tokens[tokenIndex]);
                    }

                    text = text.Trim();

                    int crPos = text.IndexOf('\n');
                    if (crPos > 0) text = text.Substring(0, crPos);

                    node.CollapsedText = "/* " + text.Trim() + "... */";
                    break;

                case "RegionPreProcessorDirectiveStartToken":

                    text = string.Empty;

                    // The collapsed label is the trimmed text between the region start token and
                    // the end of that directive.
                    while (++tokenIndex < tokens.Count) {
                        if (tokens[tokenIndex].Key == "PreProcessorDirectiveEndToken") break;
                        text += node.Document.GetTokenText(tokens[tokenIndex]);
                    }

                    node.CollapsedText = text.Trim();
                    break;

            }
        }


        #endregion

        public void parse(QS4Document doc) {
            if (doc == null) {
                return;
            }
            QuickBuilder.Project.SFCResourceManager curManager = doc.ResourceManager;
            
            // The type from the constructor is passed to the parser, since different kinds of
            // files are parsed differently.
            QS4Parse result = QS4Parse.Parse(new QuickBuilder.Util.StringStream(doc.Text), doc, type);
            // Old error marks are cleared first so only this parse's errors remain.
            doc.SpanIndicatorLayers["errors"].Clear();
            
            foreach (ParseError p in result.errors) {
                ShowError(doc, p);
            }
                // Identifiers go to the resource manager only when the parse had no errors and the
                // document has a manager; the results are stored either way.
                if (result.errors.Count == 0 && curManager!= null) {
                    curManager.handleIdentifiers(result.vars, doc.visualObject);
                }
                doc.QS4ParseResults = result;
        }

        public void ShowError(Document parsingDocument, ParseError p) {
            if (parsingDocument == null) {
                return;
            }
            // The message gets the optional info appended in square brackets, e.g. "Unexpected
            // token [foo]".
            SquiggleLineIndicator spanIndicator = new SquiggleLineIndicator(p.message + (p.info == null ? "" : " [" + p.info + "]"), Color.Red);
            bool skipPre = false;

            // Moves the error position back one character at a time to a token worth marking.
            // Whitespace and the document end are skipped until a comment or preprocessor token is
            // met; from then on line terminators are skipped too. If the position drops below 0
            // the loop ends without a mark.
            while ((p.pos >= 0))
            {
                int tokenIndex = parsingDocument.Tokens.IndexOf(p.pos);
                IToken errToken = parsingDocument.Tokens[tokenIndex];
                if ((errToken.IsWhitespace || errToken.IsDocumentEnd) && !skipPre) {
                    p.pos -= 1;
                } else if ((errToken.Key.IndexOf("LineTerminator") >= 0) && skipPre)
                {
                    p.pos -= 1;
                }
                else if (errToken.Key.IndexOf("PreProcessorDirective") >= 0)
                {
                    skipPre = true;
                    p.pos -= 1;
                }
                else if (errToken.Key.IndexOf("Comment") >= 0)
                {
                    skipPre = true;
                    p.pos -= 1;
                } else 
                {

                    int start = parsingDocument.Tokens[tokenIndex].StartOffset;
                    int offset = parsingDocument.Tokens[tokenIndex].Length;
                    // A token whose start already lies inside an existing error mark gets no
                    // second squiggle, so duplicate errors at one spot show once.
                    bool exists = false;
                    foreach (SpanIndicator indicator in parsingDocument.SpanIndicatorLayers["errors"])
                    {
                        if (indicator.TextRange.IntersectsWith(start))
                        {
                            exists = true;
                            break;
                        }
                    }
                    if (!exists)
                    {
                        parsingDocument.SpanIndicatorLayers["errors"].Add(spanIndicator, start, offset);

                    }
                    break;
                }
            }

        }
    }
}
