/*
 * Parses QS4 text through Parser and lets an editor find, move between and rewrite statements in
 * the parsed tree. This object is the parser's callback, so it collects variable references and
 * error reports while Parser runs. Parse and parsePartial then set stmts from parser.AST and doc,
 * and call buildAST to link Parent, Previous and Next. Position lookups and the text-editing
 * methods need both stmts and doc to be set. The edit methods change only doc's text and do not
 * themselves update stmts. The static constructor builds the keyword tables that Interpret uses to
 * turn raw parser messages into readable ones.
 */
using System;
using System.Collections.Generic;
using System.Text;
using QuickBuilder.QS;
using QuickBuilder.QS.QS4;
using QuickBuilder.Util;
using System.IO;
using System.Collections;


namespace QuickBuilder.QS
{
    public class QS4Parse : ParserCallBack
    {
        /// <summary>
        /// Filled by AddError, so every entry has already had its message rewritten by Interpret.
        /// </summary>
        public List<ParseError> errors;
        /// <summary>
        /// One entry per ProcessVar call, in the order the parser reports the references.
        /// </summary>
        public List<QS4ParseVar> vars;

        /// <summary>
        /// Root of the statement tree taken from parser.AST; buildSubTree gives it a null Parent.
        /// </summary>
        public QS4Statement stmts;
        /// <summary>
        /// Every pos and endpos in the tree is an offset into this document's Text.
        /// </summary>
        public QS4Document doc;

        /// <summary>
        /// Must stay sorted, because Interpret looks names up with BinarySearch; Sort and
        /// BinarySearch both use the default comparer, so the two orders agree.
        /// </summary>
        public static System.Collections.ArrayList InterKWs;
        /// <summary>
        /// Names that come only from NonTerms have no entry here and are shown unchanged in
        /// messages.
        /// </summary>
        public static System.Collections.Hashtable InterKWMapping;
        static QS4Parse()
        {
            string[] NonTerms = new string[] {        
                "Expression", "Variable", "Constant", "Function",
                "Controller","Module","Step", "Property", "Conditon", 
                "Time"
            };
            string[] ParseAns = new string[] {
                "Primary->Variable, Constant or Function",
                "ControllerModuleReference->Controller+Module Reference",
                "ModuleReference->Module Reference",
                "ArrayReference->Array Reference",
                "PropertyReference->Property Reference",
                "BooleanConstant->Boolean Constant",
                "BitConstant->Bit Constant", 
                "FunctionID->Function Identifier",
                "StepID->Step Identifier", 
                "TaskID->Task Identifier",
                "TimeSpec->Time Specification",
                "AxisIdentifier->Axis Identifier",
                "EncoderIdentifier->Encoder Indentifier", 
                "SensorIdentifier->Sensor Identifier",
                "SensorIdentifier->Sensor Identifier",
                "CAMTableIdentifier->CAMTable Identifier",
                "ArrayIdentifier->Array Identifier", 
                "VariableIdentifier->Variable", 
                "UserDefinedFunction->User Defined Function",
                "SingleStatement->Statement",
                "SetBitClrBitStep->SetBit / ClrBit Statement",
                "SRStep->Shift / Rotate Statement",
                "IfStep->If Statement", 
                "CancelStep->Cancel Statement",
                "MotionStep->Motion Statement", 
                "EnaDisStep->Enable / Disable Statement",
                "SingleMotionStatement->Motion Statement",
                "AssignmentOperator->Assignment Operator",
                "AxisStep->Axis Statement",
                "EncoderStep->Encoder Statement",
                "SegStep->Seg Statement", 
                "CamStep->Cam Statement",
                "SpecialConstant->Constant",
                "OneOpName->Function (1 parameter)",
                "TwoOpName->Function (2 parameter)",
                "ThreeOpName->Function (3 parameter)"
            };

            InterKWs = new System.Collections.ArrayList();
            InterKWMapping = new System.Collections.Hashtable();
            InterKWs.AddRange(NonTerms);
            foreach (string s in ParseAns)
            {
                // Each entry is split at "->": "StepID->Step Identifier" adds "StepID" to InterKWs
                // and maps it to "Step Identifier"; entries without "->" are skipped.
                int pos = s.IndexOf("->");
                if (pos < 0) continue;
                InterKWs.Add(s.Substring(0, pos));
                InterKWMapping[s.Substring(0, pos)] = s.Substring(pos + 2);
            }
            InterKWs.Sort();
        }

        /// <summary>
        /// The parse starts at the given grammar rule, and the result is linked before it is
        /// returned.
        /// </summary>
        public static QS4Parse Parse(Stream stream, QS4Document doc, string nonTerminal)
        {

            QS4Parse qsp = new QS4Parse();

            Parser parser = new Parser(stream, qsp);
            // The callbacks run inside this call, so errors and vars are already filled when stmts
            // is assigned.
            parser.Parse(nonTerminal);
            qsp.stmts = parser.AST;

            qsp.doc = doc;
            qsp.buildAST(false);
            return qsp;
        }

        /// <summary>
        /// Parses the whole document text, starting from the "QS4SFCStep" rule.
        /// </summary>
        public static QS4Parse parsePartial(QS4Document doc)
        {
            QS4Parse qsp = new QS4Parse();

            StringStream stream = new StringStream(doc.Text);

            Parser parser = new Parser(stream, qsp);
            parser.Parse("QS4SFCStep");
            qsp.stmts = parser.AST;

            qsp.doc = doc;
            qsp.buildAST(true);
            return qsp;
        }

        public QS4Parse()
        {
            errors = new List<ParseError>();
            vars = new List<QS4ParseVar>();
        }

        //
        // ParserCallback interface --
        //
        public void ProcessInst(string type, SData stmt)
        {
        }

        //
        // ParserCallback interface --
        //
        public void ProcessVar(string cmref, string vref, int pos)
        {
            // Records the controller/module reference, the variable reference and its text offset.
            QS4ParseVar qspv = new QS4ParseVar();
            qspv.conmod = cmref;
            qspv.var = vref;
            qspv.pos = pos;
            vars.Add(qspv);
        }

        private static bool isBlock(QS4Statement bors)
        {
            return bors is BlockStatement;
        }

        // Form the child - parent  relation
        public void buildAST(bool partial)
        {
            // The root is linked with a null parent; the partial argument does not change what is
            // done here.
            buildSubTree(stmts, null);

        }

        /// <summary>
        /// Sets Parent, Previous and Next links. A block is the parent of its
        /// children, and statements embedded in a statement's data.sd are added as its children and
        /// linked recursively.
        /// </summary>
        public void buildSubTree(QS4Statement stmt, QS4Statement parent)
        {
            // Siblings form a chain: the first child has a null Previous, and each child is the
            // Next of the one before it. Run this only once per parsed tree, because each run
            // appends the embedded statements to child.statements again.
            stmt.Parent = parent;
            QS4Statement prev = null;
            foreach (QS4Statement child in stmt.statements)
            {
                if (prev != null)
                {
                    prev.Next = child;
                }
                child.Previous = prev;
                prev = child;
                // A block child gets this statement as its Parent and has its own children linked
                // recursively.
                if (isBlock(child))
                {
                    buildSubTree(child, stmt);
                }
                else
                {
                    child.Parent = stmt;
                    // Statement objects found in data.sd are appended to the child's own list, so
                    // navigation and position lookup see them as children. Non-statement items in
                    // sd are ignored.
                    if (child.ContainsEmbedded)
                    {
                        //load
                        foreach (object o in child.data.sd)
                        {
                            if (o is QS4Statement)
                            {
                                child.statements.Add(o as QS4Statement);
                                buildSubTree(o as QS4Statement, child);
                            }
                        }
                    }
                }
            }

        }
        public void dumpTree()
        {
            foreach (QS4Statement qs in stmts.statements)
            {
                dumpTree(0, qs);
            }
        }
        public void dumpTree(int indent, QS4Statement bors)
        {
            for (int n = 0; n < indent; n++)
            {
            }
            foreach (QS4Statement qs in bors.statements)
            {
                dumpTree(indent + 1, qs);
            }
        }

        /// <summary>
        /// Replaces control characters with spaces and cuts the text at lenlimit. For example,
        /// "a\tb" with a limit of 2 gives "a ...". "ab" with a limit of 2 gives "ab...", because
        /// the check runs after each character is added even when nothing follows. An empty string
        /// gives "".
        /// </summary>
        public static string toNonPrint(string n, int lenlimit)
        {
            string t = "";

            for (int c = 0; c < n.Length; c++)
            {
                if (char.IsControl(n[c]))
                {
                    t += " ";
                }
                else
                {
                    t += n[c];
                }
                if (t.Length >= lenlimit)
                {
                    return t + "...";
                }
            }

            return t;
        }

        public QS4Statement getStatementByPosition(int pos)
        {
            // The search starts from the root's children.
            return getStatementByPosition(stmts.statements, pos);
        }

        // Find the smallest statenent that overlaps with "pos"
        public QS4Statement getStatementByPosition(List<QS4Statement> slist, int pos)
        {
            for (int j = 0; j < slist.Count; j++)
            {
                QS4Statement qs = (QS4Statement)slist[j];

                int start = qs.pos;
                int end = qs.endpos;
                if (pos >= start && pos <= end)
                {
                    // within range, check if has children
                    if (qs.HasChild)
                    {
                        // check children statement
                        foreach (QS4Statement child in qs.statements)
                        {
                            if (isBlock(child))
                            {
                                // When nothing inside the block holds pos, the block itself is
                                // returned if its own range holds it. Otherwise the loop moves on
                                // to the next child.
                                QS4Statement gchild = getStatementByPosition(child.statements, pos);
                                if (gchild == null)
                                {
                                    int startb = child.pos;
                                    int endb = child.endpos;
                                    if (!(pos >= startb && pos <= endb))
                                        continue;
                                    else
                                        return child;
                                }
                                else
                                    return gchild;
                            }
                            else
                            {
                                int startc = child.pos;
                                int endc = child.endpos;
                                if (pos >= startc && pos <= endc)
                                    return child;
                            }
                        }
                    }
                    // No child holds pos, so the enclosing statement is the smallest match.
                    return qs;
                }
            }

            return null;
        }

        // Parms will contain the array of objects ....
        public int replaceSTMT(QS4Statement bors, object[] stmt)
        {
            // Only the string elements of stmt become text; any other element is skipped.
            string atext = getAllText(stmt);
            int start = bors.pos;
            int end = bors.endpos;
            // When the statement has children, the range is narrowed so that the children's text
            // is kept. The ids come from getStatementID.
            if (bors.HasChild)
            {
                QS4Statement fc = bors.Child;
                int sid = getStatementID(bors);
                switch (sid)
                {
                    case 210:
                    case 212:
                    case 213:
                    case 214:
                        // Only the header before the first child is replaced. For example, with
                        // bors at 100..180 and its first child at 130, end becomes 129 and 30
                        // characters are replaced.
                        end = fc.pos - 1;
                        // go to the end of the statement
                        break;
                    case 211:
                        end = fc.pos - 1;
                        // Only the strings before the first non-string element are used.
                        atext = getAllUntilStatement(stmt);
                        break;
                    case 215:
                        QS4Statement lc = bors.LastChild;
                        // go to the end of the statement
                        start = lc.endpos + 1;
                        atext = " " + getAllAfterStatement(stmt);
                        break;
                }
            }
            // Trailing newlines are trimmed from the new text. The returned offset is bors.pos,
            // even when the replaced range started later.
            doc.ReplaceText(ActiproSoftware.SyntaxEditor.DocumentModificationType.RemoveInsertText,
                start,
                end - start + 1,
                atext.TrimEnd('\n'));
            return bors.pos;
        }

        public int deleteSTMT(QS4Statement bors)
        {
            string ref0 = "";
            int start = bors.pos;
            // The end is exclusive here, which is why one is added to the inclusive endpos.
            int end = bors.endpos + 1;
            int lineNo = doc.OffsetToPosition(start).Line;

            // Within a statement, leave an empty block in its place
            if (!(bors.IsRoot || isBlock(bors.Parent)))
            {
                ActiproSoftware.SyntaxEditor.Line sLine = doc.Lines[lineNo];
                int level = sLine.TabStopLevel;

                ref0 = "{\n}\n";
                ref0 = ref0.Replace("\n", "\n".PadRight(level + 1, '\t'));
            }

            // Also remove the whitespace that follows
            while (end < doc.Text.Length)
            {
                if (char.IsWhiteSpace(doc.Text[end]))
                {
                    end++;
                    continue;
                }
                break;
            }

            doc.ReplaceText(ActiproSoftware.SyntaxEditor.DocumentModificationType.RemoveInsertText,
                start,
                end - start,
                ref0);
            return start;
        }

        public int insertSTMT(QS4Statement qs, object[] parms, StepEd.addOperation addloc, int position)
        {
            // With AT, qs is ignored, and start, end and the indentation all come from position.
            QS4Statement stmt = (addloc == StepEd.addOperation.AT ? null : qs);
            int start = (stmt == null ? position : stmt.pos);
            int end = (stmt == null ? start : stmt.endpos);
            int lineNo = doc.OffsetToPosition(start).Line;

            //parms contains the list of strings and (maybe) blokc

            string ref0 = getAllTextIncludingStatements(parms, doc.Lines[lineNo].TabStopLevel, addloc);

            switch (addloc)
            {
                case StepEd.addOperation.BEFORE:
                    position = start;
                    break;
                case StepEd.addOperation.AFTER:
                    // AFTER inserts just past the statement's inclusive end, and BEFORE inserts at
                    // its start. The returned value is still start, which is qs.pos for AFTER.
                    position = end + 1;
                    break;
                default:
                    break;
            }
            doc.ReplaceText(ActiproSoftware.SyntaxEditor.DocumentModificationType.InsertText,
                position,
                0,
                ref0);

            return start;
        }

        public string getStatementAsText(QS4Statement qs)
        {
            // qs must be a SingleStatement; for a block, bqs is null and reading pos throws.
            SingleStatement bqs = qs as SingleStatement; //just ignore the blockstatemtn !!
            int start = bqs.pos;
            int end = bqs.endpos;
            if (qs.HasChild)
            {
                QS4Statement fc = qs.Child;
                int sid = getStatementID(qs);
                switch (sid)
                {
                    case 210:
                    case 212:
                    case 213:
                    case 214:
                        end = fc.pos - 1;
                        // go to the end of the statement
                        break;
                    case 211:
                        end = fc.pos - 1;
                        // go to the end of the statement
                        break;
                    case 215:
                        QS4Statement lc = qs.LastChild;
                        // go to the end of the statement
                        start = lc.endpos + 1;
                        break;
                }
            }
            // Returns end - start characters, so the character at end is not included, unlike
            // getStmtLength, which counts it.
            return doc.Text.Substring(start, end - start);
        }

        // Return the text that corresponds to the statement
        private static string getAllText(object[] parms)
        {
            string retval = "";

            foreach (object s in parms)
            {
                if (s is string)
                {
                    retval = retval + (s as string);
                }
            }

            return retval;
        }
        /// <summary>
        /// Non-string elements equal to StepGrid.STMT become an empty "{\n}\n" block, and every
        /// newline is followed by the line's tab level in tabs. For AFTER, a newline is put in
        /// front and the final character is removed. For example, {"if a", STMT} at level 1 gives
        /// "\nif a{\n}\n", then "\nif a{\n}", then "\n\tif a{\n\t}".
        /// </summary>
        private static string getAllTextIncludingStatements(object[] parms, int iTabStopLevel, StepEd.addOperation addloc)
        {
            string ref0 = "";
            switch (addloc)
            {
                case StepEd.addOperation.AFTER:
                    ref0 = "\n";
                    break;
                default:
                    break;
            }
            foreach (object s in parms)
            {
                if (s is string)
                {
                    ref0 = ref0 + (s as string);
                }
                if (s.Equals(StepGrid.STMT))
                {
                    ref0 += "{\n}\n";
                }
            }
            switch (addloc)
            {
                case StepEd.addOperation.AFTER:
                    ref0 = ref0.Substring(0, ref0.Length - 1);
                    break;
                default:
                    break;
            }
            return ref0.Replace("\n", "\n".PadRight(iTabStopLevel + 1, '\t'));

        }
        /// <summary>
        /// Joins strings up to the first non-string element: {"a", "b", X, "c"} gives "ab".
        /// </summary>
        private static string getAllUntilStatement(object[] parms)
        {
            string retval = "";

            foreach (object s in parms)
            {
                if (s is string)
                {
                    retval = retval + (s as string);
                }
                else
                {
                    return retval;
                }
            }
            return retval;
        }
        /// <summary>
        /// The first element is always dropped, whatever its type, because its test fails while
        /// bNotS is still false. After that, every string is appended. For example, {"x", "y", X,
        /// "z"} gives "yz".
        /// </summary>
        private static string getAllAfterStatement(object[] parms)
        {
            bool bNotS = false;
            string retval = "";
            foreach (object s in parms)
            {
                if (s is string && bNotS != false)
                {
                    retval = retval + (s as string);
                }
                else
                {
                    bNotS = true;
                }
            }
            return retval;
        }

        /// <summary>
        /// Returns -1 for a block or a statement without data; otherwise returns the id that the
        /// replaceSTMT and getStatementAsText switches test.
        /// </summary>
        public int getStatementID(QS4Statement qs)
        {
            SingleStatement bqs = qs as SingleStatement;
            if (bqs == null)
                return -1;
            if (bqs.data == null)
                return -1;
            return bqs.data.id;
        }
        /// <summary>
        /// True only when the statement's sn text begins with '*'; an empty sn gives false.
        /// </summary>
        public bool containsStatement(QS4Statement qs)
        {
            SingleStatement bqs = qs as SingleStatement;
            if (bqs == null)
                return false;
            if (bqs.data.sn.Length > 0)
            {
                return (bqs.data.sn[0].Equals('*'));
            }
            return false;
        }
        public object[] getStatementParams(QS4Statement qs)
        {
            SingleStatement bqs = qs as SingleStatement;
            if (bqs == null)
                return new object[] { };
            // When sn begins with "+" and names BeginStep or DoStep, every sd item is joined into
            // one space-separated string. For example, {"A", "B"} gives " A B" and then "A B". An
            // empty sd makes Substring(1) throw.
            bool bcombineAll = (qs.data.sn.Contains("BeginStep") || qs.data.sn.Contains("DoStep"));
            bool comb = (bcombineAll && (qs.data.sn.StartsWith("+")));
            object[] sd = bqs.data.sd;
            object[] retval = new object[sd.Length];

            if (comb)
            {

                retval = new string[] { "" };
                for (int o = 0; o < sd.Length; o++)
                {
                    retval[0] = (retval[0] as string) + " " + sd[o];
                }
                retval[0] = (retval[0] as string).Substring(1);
                return retval;
            }

            for (int n = 0; n < sd.Length; n++)
            {
                // String arrays are joined with commas, or with spaces for element 0 when
                // bcombineAll holds, and the leading separator is dropped: {"a", "b"} gives "a,b".
                // An empty array makes Substring(1) throw. Any other item is passed through
                // unchanged.
                if (sd[n] is string[])
                {

                    string q = "";
                    foreach (string j in sd[n] as string[])
                    {
                        q = q + (((bcombineAll && n == 0)) ? " " : ",") + j;
                    }
                    retval[n] = q.Substring(1);
                }
                else
                {
                    retval[n] = sd[n];
                }
            }
            return retval;
        }

        public int getStmtPosition(QS4Statement stmt)
        {
            return stmt.pos;
        }

        public int getStmtLength(QS4Statement stmt)
        {
            // Both ends are inclusive: pos 10 and endpos 19 give 10.
            return stmt.endpos - stmt.pos + 1;
        }

        /// <summary>
        /// Matches doIndent: true only when doIndent would return a statement, that is, a first
        /// child that is not a block, or a block's own first child.
        /// </summary>
        public bool canIndent(QS4Statement stmt)
        {
            // Want to be the first child of a statement
            QS4Statement c = stmt.Child;
            if (c == null)
                return false;
            if (isBlock(c))
                return c.Child != null;
            return true;
        }

        public bool canOutdent(QS4Statement stmt)
        {
            // A statement directly under the root, or without a parent, cannot be outdented.
            if (stmt.Parent == null)
                return false;
            return !stmt.Parent.IsRoot;
        }

        public bool canMovePrev(QS4Statement stmt)
        {
            return stmt.HasPrevious;
        }

        public bool canMoveNext(QS4Statement stmt)
        {
            return stmt.HasNext;
        }

        /// <summary>
        /// The navigation methods only return the statement to move to; they change neither the
        /// text nor the tree. Blocks are skipped, so the result is a real statement. A statement
        /// without children gives null.
        /// </summary>
        public QS4Statement doIndent(QS4Statement stmt)
        {
            if (stmt == null)
                return null;

            QS4Statement ch = stmt.Child;
            if (isBlock(ch))
                return ch.Child;
            return ch;
        }

        public QS4Statement doOutdent(QS4Statement stmt)
        {
            if (stmt == null)
                return null;
            QS4Statement pr = stmt.Parent;
            // A block parent is skipped, so the result is the statement that owns the block.
            if (isBlock(pr))
                return pr.Parent;
            return pr;
        }

        public QS4Statement doMovePrev(QS4Statement stmt)
        {
            if (stmt == null)
                return null;
            return stmt.Previous;
        }

        public QS4Statement doMoveNext(QS4Statement stmt)
        {
            if (stmt == null)
                return null;
            return stmt.Next;
        }


        public void SyntaxError(ParseError p)
        {
            AddError(p);
        }
        public void SemanticError(ParseError p)
        {
            AddError(p);
        }
        public void Error(ParseError p)
        {
            AddError(p);
        }
        /// <summary>
        /// Messages that arrive here are not recorded in errors.
        /// </summary>
        public void Error(string message)
        {
        }

        private void AddError(ParseError p)
        {
            // The message is rewritten before the error is stored.
            Interpret(ref p);
            errors.Add(p);
        }
        private static void Interpret(ref ParseError p)
        {

            // Frames are scanned from the innermost outward, and the first Parser method found in
            // InterKWs decides the message. For example, a frame in "QS.QS4.Parser.StepID(" gives
            // "StepID" and then "Invalid or missing 'Step Identifier'".
            string trace = System.Environment.StackTrace;
            string[] traceLines = trace.Split('\r');
            foreach (string tl in traceLines)
            {
                int pos = tl.IndexOf("QS.QS4.Parser.");
                if (pos >= 0)
                {
                    // 14 is the length of "QS.QS4.Parser.", so pos now points at the method name.
                    pos += 14;
                    int last = tl.IndexOf("(");
                    if (last >= 0 && pos <= last)
                    {

                        string methodname = tl.Substring(pos, last - pos);
                        int exist = InterKWs.BinarySearch(methodname);
                        if (exist >= 0)
                        {
                            string kwname = (string)InterKWs[exist];
                            if (InterKWMapping[kwname] != null)
                            {
                                kwname = (string)InterKWMapping[kwname];
                            }
                            p.message = "Invalid or missing '" + kwname + "'";
                            p.info = null;
                            return;
                        }
                    }
                }
            }
            //replace "KW " with "" in p.message and wrap it with ''

            int kwpos = p.message.IndexOf("KW ");
            if (kwpos > 0)
            {
                p.message = "'" + p.message.Substring(0, kwpos - 1) +
                     "'" + p.message.Substring(kwpos + 2);
                p.info = null;
                return;
            }
            // In these three fixed cases the whole message is replaced and p.info is kept.
            if (p.message.StartsWith("AtSymbol"))
            {
                p.message = "\"@\" expected";
                return;
            }
            if (p.message.StartsWith("PeriodSymbol"))
            {
                p.message = "\".\" expected"; ;
                return;
            }
            if (p.message.StartsWith("EOF "))
            {
                p.message = "Unexpected character encoutered";
                return;
            }


            // The last word of the message is looked up. For example, "this symbol not expected
            // StepID" becomes "Invalid 'Step Identifier'". A word that is not in InterKWs leaves
            // the message unchanged.
            if (p.message.StartsWith("invalid") || p.message.StartsWith("this symbol not expected"))
            {
                int lastSpace = p.message.LastIndexOf(" ");
                if (lastSpace >= 0)
                {
                    string kwname = p.message.Substring(lastSpace + 1);
                    int exist = InterKWs.BinarySearch(kwname);
                    if (exist >= 0)
                    {
                        string kwname2 = (string)InterKWs[exist];
                        if (InterKWMapping[kwname2] != null)
                        {
                            kwname2 = (string)InterKWMapping[kwname2];
                        }
                        p.message = "Invalid '" + kwname2 + "'";
                        p.info = null;
                    }
                }
            }
            return;


        }
    }

}
