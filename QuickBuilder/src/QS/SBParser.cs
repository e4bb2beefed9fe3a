/*
 * Supplies code folding and parse-error squiggles for a SyntaxEditor language.
 * GetTokenOutliningAction pairs the start and end tokens of multi-line comments and region
 * directives into outlining nodes, and SetOutliningNodeCollapsedText builds the label shown when
 * such a node is collapsed. ParseSB reparses the whole document, resolves offset fixups in the
 * parsed statements, and rebuilds the "errors" indicator layer through ShowError. It then stores
 * the parse result on the document.
 */
using System;
using System.Drawing;
using System.Web;

using ActiproSoftware.SyntaxEditor;
using ActiproSoftware.SyntaxEditor.Addons.Dynamic;
using ActiproSoftware;

using QuickBuilder.Util;
using QuickBuilder.QS;

namespace QuickBuilder.QS {
    // ********************************************************************************************
    public class SBParser : DynamicOutliningSyntaxLanguage {
        /// <summary>
        /// Token keys not listed leave both ref arguments untouched, so those tokens neither open
        /// nor close a node; start and end tokens of one kind share a key so they pair up.
        /// </summary>
        public override void GetTokenOutliningAction(TokenStream tokenStream, ref string outliningKey, ref OutliningNodeAction tokenAction) {
            IToken token = tokenStream.Peek();

            switch (token.Key) {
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

        public override void SetOutliningNodeCollapsedText(OutliningNode node) {
            TokenCollection tokens = node.Document.Tokens;
            // Finds the token that opened this node from the node's start offset.
            int tokenIndex = tokens.IndexOf(node.StartOffset);

            switch (tokens[tokenIndex].Key) {
                case "MultiLineCommentStartToken":
                    string regionText = String.Empty;
                    while (++tokenIndex < tokens.Count) {
                        if (tokens[tokenIndex].Key == "MultiLineCommentEndToken") break;
                        regionText += node.Document.GetTokenText(tokens[tokenIndex]);
                    }
                    regionText = regionText.Trim();
                    int termPos = regionText.IndexOf('\n');
                    if (termPos > 0)
                        regionText = regionText.Substring(0, termPos);
                    node.CollapsedText = "/* " + regionText.Trim() + "... */";
                    break;

                case "RegionPreProcessorDirectiveStartToken":
                    string nameText = String.Empty;
                    // The region's label is all text after the directive start up to its end
                    // token, trimmed.
                    while (++tokenIndex < tokens.Count) {
                        if (tokens[tokenIndex].Key == "PreProcessorDirectiveEndToken") break;
                        nameText += node.Document.GetTokenText(tokens[tokenIndex]);
                    }
                    node.CollapsedText = nameText.Trim();
                    break;
            }
        }






        // *********************************************************************
        // Advanced syntax tools
        public void ParseSB(QS4Document doc) {

            if (doc == null) {
                return;
            }

            // The " end;" suffix is appended after the document text, so positions inside the
            // original text still match document offsets.
            StringStream tmpStream = new StringStream(doc.Text + " end;");
            QMQCParse pr = QMQCParse.Parse(tmpStream, doc, "SBStatement");
            foreach (QMQCStatement stmt in pr.stmts) {
                QMOP ops = stmt.ilist;
                // Offset-fixup operations are resolved per statement against the finished parser,
                // before the result is stored.
                foreach (MOP mop in ops.ilist) {
                    if (mop is MOP_OFFSETFIX) {
                        (mop as MOP_OFFSETFIX).fixupLabel(stmt, pr.parser);
                    }
                }
            }

            // Clears before re-adding because ShowError skips any error whose token overlaps an
            // existing squiggle; stale spans would otherwise hide new errors.
            doc.SpanIndicatorLayers["errors"].Clear();
            foreach(ParseError p in pr.errors) {
               ShowError(doc, p);
            }

            doc.QMQCParseResults = pr;
        }

        public void ShowError(Document parsingDocument, ParseError p) {
            if (parsingDocument == null) {
                return;
            }
            // The squiggle's message carries the error info in brackets when info is present.
            SquiggleLineIndicator indicator = new SquiggleLineIndicator(p.message + ((p.info == null) ? "" : " [" + p.info + "]"), Color.Red);
            
            bool seenCommentOrPreProcessorDirective = false;
            
            // Walks backward by decrementing p.pos in place, so the ParseError's position is
            // changed. Before any comment or directive is met, whitespace and document end are
            // skipped; after one is met, line terminators are skipped too. If p.pos drops below
            // zero, nothing is marked.
            while(p.pos >= 0) {
                int ix = parsingDocument.Tokens.IndexOf(p.pos);
                IToken t = parsingDocument.Tokens[ix];

                if (t.IsWhitespace || t.IsDocumentEnd) {
                    if (seenCommentOrPreProcessorDirective == false) {
                        p.pos--;
                        continue;
                    }
                }

                if (t.Key.IndexOf("LineTerminator") >= 0 && seenCommentOrPreProcessorDirective != false) {
                    p.pos--;
                }
                else if (t.Key.IndexOf("PreProcessorDirective") >= 0) {
                    seenCommentOrPreProcessorDirective = true;
                    p.pos--;
                }
                else if (t.Key.IndexOf("Comment") >= 0) {
                    seenCommentOrPreProcessorDirective = true;
                    p.pos--;
                }
                else {
                    // The first token reaching here is underlined, unless an existing error span
                    // already covers its start offset.
                    int a = parsingDocument.Tokens[ix].StartOffset;
                    int l = parsingDocument.Tokens[ix].Length;
                    foreach(SpanIndicator s in parsingDocument.SpanIndicatorLayers["errors"]) {
                        if (s.TextRange.IntersectsWith(a))
                            return;
                    }
                    parsingDocument.SpanIndicatorLayers["errors"].Add(indicator, a, l);
                    return;
                }
            }
        }

        
    }
}
