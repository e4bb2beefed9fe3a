/*
 * Turns step-language source into a statement tree, and single expressions into C text. Scanner
 * reads the stream, drops '\r' and splits the text into Tokens that carry a kind, offsets and a
 * line. Parser walks that list with one index p, and each nonterminal method consumes tokens and
 * builds an SData record inside a SingleStatement or BlockStatement added under AST. A syntax
 * error is sent to the callback at most once per token, and the private Abort exception then
 * unwinds to StatementList, which skips ahead and goes on. ParseExpression runs the same
 * expression methods on a new token list, and the field last carries the kind of the latest
 * primary out to its callers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace QuickBuilder.QS.QS4
{
    /// <summary>
    /// Recursive-descent parser of the step language. There is one method per nonterminal, named
    /// as QS4Parse.InterKWs lists them, because QS4Parse.Interpret words an error after the parser
    /// method it is reported from. Operands go into SData as their source text (tokens joined,
    /// comments and line breaks turned into one space); ParseExpression turns such a text into C
    /// with every variable wrapped in U+1000..U+1002 and every subscript in "[U+2001..U+2001]".
    /// </summary>
    public class Parser
    {
        /// <summary>
        /// The root node; every top-level statement that parses is appended to its statements list.
        /// </summary>
        public QS4Statement AST = new QS4SFCStep();

        // "stringlen" and the rest are the source names; the others are what the translator reads
        static readonly string[] sfun = { "stringlen", "____len", "stringcompare", "____compare",
            "stringfind", "STRFIND", "stringleft", "STRLEFT", "stringright", "STRRIGHT",
            "stringmid", "STRMID", "stringpadl", "STRPADL", "stringpadr", "STRPADR" };
        /// <summary>
        /// Precedence from loosest (index 0) to tightest. Binary(l) handles levels[l] and recurses
        /// for the higher indices, so in "a + b * c" the product is grouped first, and every level
        /// is left-associative.
        /// </summary>
        static readonly string[][] levels = { new[] { "||" }, new[] { "&&" }, new[] { "|" },
            new[] { "^" }, new[] { "&" }, new[] { "==", "!=" }, new[] { "<", ">", "<=", ">=" },
            new[] { "<<", ">>" }, new[] { "+", "-" }, new[] { "*", "/", "%" } };
        /// <summary>
        /// Profile options: the option at index i fills sd[i + 2] in MotionStep, so "ds" lands in
        /// sd[2] and "ratio" in sd[7].
        /// </summary>
        static readonly string[] pkeys = { "ds", "dur", "motr", "mont", "motoff", "ratio" };
        /// <summary>
        /// CounterStep uses the index: indices 0 to 4 give the id SFC4_COUNTERUP plus the index,
        /// and "start" (5) takes the optional up, down and reset sources.
        /// </summary>
        static readonly string[] ckeys = { "up", "down", "enable", "disable", "reset", "start" };

        /// <summary>
        /// Null for a parser built without a stream; errors are then not reported and variables not
        /// announced, but Abort still unwinds.
        /// </summary>
        ParserCallBack cb;
        /// <summary>
        /// Scan always ends the list with a kind 0 token, and the parser never consumes that token,
        /// so la stays in range.
        /// </summary>
        List<Token> toks;
        /// <summary>
        /// p is the index of the lookahead token; errPos is the position of the last reported
        /// error, starting at -1 so the first error is always sent.
        /// </summary>
        int p, errPos = -1;
        int last;   // what the last primary was: 0 other, 1 string, 2 variable

        /// <summary>
        /// Leaves toks null, so only ParseExpression and IsStringExpression, which scan their own
        /// text, can run on such an instance.
        /// </summary>
        public Parser()
        {
        }

        public Parser(Stream stream, ParserCallBack cb)
        {
            this.cb = cb;
            // The whole stream is read and split at once; p starts at 0.
            toks = Scanner.Scan(Scanner.Read(stream));
        }

        /// <summary>
        /// The only start symbol is "QS4SFCStep". After syntax errors AST holds the statements
        /// that did parse.
        /// </summary>
        public void Parse(string startNonTerminal)
        {
            // Errors are caught statement by statement below, so Parse returns normally even after
            // syntax errors.
            QS4SFCStep();
        }

        /// <summary>
        /// Returns the C form of an expression, or null when it does not parse.
        /// </summary>
        public string ParseExpression(string expr, out bool isStr)
        {
            // Replaces the token list and position, so any earlier parse state in this instance is
            // gone.
            toks = Scanner.Scan(expr);
            p = 0;
            isStr = false;
            try
            {
                string r = Expression();
                // Expression stops at the first token that cannot continue it, so trailing text
                // such as the "b" in "a b" is reported here and the result is null.
                if (la.kind != 0)
                    SynErr("EOF expected");
                // Any operator resets last to 0, so "\"x\"" gives true while "a.s + b.s" gives
                // false.
                isStr = last == 1;
                return r;
            }
            catch (Abort)
            {
                // The error has already been passed to the callback when there is one.
                return null;
            }
        }

        /// <summary>
        /// True for a string literal, a string function, a ".s" variable or a plain variable,
        /// whose type the translator decides.
        /// </summary>
        public bool IsStringExpression(string expr)
        {
            bool s;
            // last is 2 for a plain variable, so a lone untyped variable also counts; on a parse
            // failure the null test decides first.
            return ParseExpression(expr, out s) != null && last != 0;
        }

        Token la
        {
            get { return toks[p]; }
        }

        /// <summary>
        /// Clamps to the final token, so lookahead past the end always sees the kind 0 token.
        /// </summary>
        Token At(int i)
        {
            return toks[Math.Min(i, toks.Count - 1)];
        }

        Token Next()
        {
            return toks[p++];
        }

        bool Is(string v)
        {
            // Only the text is compared, so keywords are case-sensitive and not reserved: any name
            // token with that text matches, while string literals never do.
            return la.kind != 3 && la.val == v;
        }

        bool Accept(string v)
        {
            if (!Is(v))
                return false;
            p++;
            return true;
        }

        void Expect(string v)
        {
            // Keywords are reported with a "_KW" suffix and punctuation in quotes, e.g.
            // Expect("then") reports then_KW expected and Expect(";") reports ";" expected.
            if (!Accept(v))
                SynErr((char.IsLetter(v[0]) ? v + "_KW" : "\"" + v + "\"") + " expected");
        }

        SData End(SData d)
        {
            // Every simple statement ends through here; the forms that end in a nested statement
            // (if-then, while, for) do not call it.
            Expect(";");
            return d;
        }

        string Ident()
        {
            // Kind 1 includes names written with a leading $ or #.
            if (la.kind != 1)
                SynErr("ident expected");
            return Next().val;
        }

        // one error per token; the statement is then abandoned
        void SynErr(string msg)
        {
            // A second error at the same token is not reported again, but it still aborts.
            if (cb != null && la.pos != errPos)
            {
                errPos = la.pos;
                cb.SyntaxError(new ParseError { pos = la.pos, errid = 1, message = msg });
            }
            // Thrown even without a callback, so parsing always stops at the first error of a
            // statement.
            throw new Abort();
        }

        // the source text of the tokens from index "from" on
        string Text(int from)
        {
            StringBuilder b = new StringBuilder();
            for (int i = from; i < p; i++)
            {
                if (i > from && toks[i].pos > toks[i - 1].end)
                    b.Append(' ');
                b.Append(toks[i].val);
            }
            return b.ToString();
        }

        string Expr()
        {
            // The C form that Expression builds is dropped and the operand is stored as source
            // text, but the parse still checks the syntax and reports variables to the callback.
            int s = p;
            Expression();
            return Text(s);
        }

        string Var()
        {
            int s = p;
            Variable();
            return Text(s);
        }

        void QS4SFCStep()
        {
            // StatementList only returns at the end of the text or at a "}" with no open block, so
            // this loop handles stray closing braces.
            while (la.kind != 0)
            {
                StatementList(AST.statements);
                if (Is("}"))
                {
                    try
                    {
                        // A stray "}" is reported as EOF expected and then skipped by p++, so the
                        // statements after it are still parsed.
                        SynErr("EOF expected");
                    }
                    catch (Abort)
                    {
                        p++;
                    }
                }
            }
        }

        void StatementList(List<QS4Statement> list)
        {
            // Stops before a "}" so that the enclosing Statement can Expect it.
            while (la.kind != 0 && !Is("}"))
            {
                try
                {
                    // A statement that aborts adds nothing. The recovery loop consumes tokens up
                    // to and including the next ';', but stops before any brace, so a '}' still
                    // closes its block and a '{' begins the next statement.
                    list.Add(Statement());
                }
                catch (Abort)
                {
                    // skip to past the next ';' or to the next brace
                    while (la.kind != 0 && !Is("{") && !Is("}"))
                        if (Next().val == ";")
                            break;
                }
            }
        }

        QS4Statement Statement()
        {
            if (!Is("{"))
                return SingleStatement();
            // A brace opens a BlockStatement whose nested list is filled by a recursive
            // StatementList.
            Token t = Next();
            BlockStatement b = new BlockStatement(t.pos, t.line);
            StatementList(b.statements);
            // If the "}" is missing, the Abort drops the whole block, including the statements
            // inside it that did parse.
            Expect("}");
            // toks[p - 1] is the "}" just consumed, so endpos is the offset of the closing brace.
            b.endpos = toks[p - 1].pos;
            return b;
        }

        QS4Statement SingleStatement()
        {
            Token t = la;
            SData d = null;
            // A lone ";" gives a SingleStatement whose data is null.
            if (!Accept(";"))
            {
                if (t.kind != 1)
                    SynErr("invalid SingleStatement");
                string n = At(p + 1).val;
                // A keyword followed by something that starts an assignment is treated as a
                // variable, so "delay = 3;" or "for.x = 1;" go to AssignStep. "<-" is two tokens
                // to the Scanner, hence the check of the token after "<".
                bool assign = n == "=" || n == "+=" || n == "-=" || n == "[" || n == "." || n == "<" && At(p + 2).val == "-";
                switch (assign ? "" : t.val)
                {
                    case "if": d = IfStep(); break;
                    case "when": d = WhenStep(); break;
                    case "while": d = WhileStep(); break;
                    case "for": d = ForStep(); break;
                    case "repeat": d = RepeatStep(); break;
                    case "goto":
                    case "tgoto": d = GotoStep(); break;
                    case "store": d = StoreStep(); break;
                    case "set": d = SetStep(); break;
                    case "setbit":
                    case "clrbit":
                    case "setebit":
                    case "clrebit": d = SetBitClrBitStep(); break;
                    case "rotate":
                    case "shift": d = SRStep(); break;
                    // break, continue and done take no operands but still need the ';'.
                    case "break": Next(); d = End(new SData(Q4.SFC4_BREAK, "BreakStep")); break;
                    case "continue": Next(); d = End(new SData(Q4.SFC4_CONTINUE, "ContinueStep")); break;
                    case "done": Next(); d = End(new SData(Q4.SFC4_DONE, "DoneStep")); break;
                    case "return": d = ReturnStep(); break;
                    // A delay is a TimeSpec, an expression followed by "ms", e.g. "delay t * 2
                    // ms;".
                    case "delay": Next(); d = End(new SData(Q4.SFC4_DELAY, "DelayStep", TimeSpec())); break;
                    case "timeout": d = TimeoutStep(); break;
                    case "call": d = CallStep(); break;
                    case "begin": d = BeginStep(); break;
                    case "do": d = DoStep(); break;
                    case "cancel": d = CancelStep(); break;
                    case "enable":
                    case "disable": d = EnaDisStep(); break;
                    case "scount": d = CounterStep(); break;
                    case "motion":
                    case "search":
                    case "zero":
                    case "turn":
                    case "start":
                    case "stop":
                    case "profile": d = MotionStep(); break;
                    default: d = AssignStep(); break;
                }
            }
            // The start is the offset of the first token and the end is the last character of the
            // last token, since Token.end is exclusive; for a lone ";" both are the same offset.
            SingleStatement s = new SingleStatement(t.pos, toks[p - 1].end - 1, t.line);
            s.data = d;
            return s;
        }

        SData AssignStep()
        {
            string v = Var();
            // C# evaluates arguments left to right, so the operator is consumed before the
            // right-hand expression is read.
            return End(new SData(AssignmentOperator(), "AssignStep", v, Expr()));
        }

        int AssignmentOperator()
        {
            if (Accept("="))
                return Q4.SFC4_ASSIGN;
            if (Accept("+="))
                return Q4.SFC4_ADD_ASSIGN;
            if (Accept("-="))
                return Q4.SFC4_SUB_ASSIGN;
            // The "-" must touch the "<": "a < -b;" is rejected here rather than read as an
            // indirect assignment.
            if (!Is("<") || At(p + 1).val != "-" || At(p + 1).pos != la.end)
                SynErr("invalid AssignmentOperator");
            p += 2;
            return Q4.SFC4_ASSIGN_INDIRECT;
        }

        SData IfStep()
        {
            // Forms: "if c goto S;" or "if c then stmt [else stmt]". The names beginning with '*'
            // are the forms whose data holds nested statements.
            Next();
            string c = Expr();
            if (Accept("goto"))
                return End(new SData(Q4.SFC4_IF_GOTO, "IfStep", c, StepID()));
            Expect("then");
            QS4Statement a = Statement();
            // The then-form needs no End, because the nested statement brings its own ';' or
            // braces. An inner if takes the else first, so a dangling else binds to the nearest
            // if.
            if (!Accept("else"))
                return new SData(Q4.SFC4_IF_THEN, "*IfStep", c, a);
            return new SData(Q4.SFC4_IF_THEN_ELSE, "*IfStep", c, a, Statement());
        }

        SData WhenStep()
        {
            Next();
            string c = Expr();
            // Either goto keyword is accepted, and both give the same id with no marker.
            if (!Accept("tgoto"))
                Expect("goto");
            return End(new SData(Q4.SFC4_WHEN_GOTO, "WhenStep", c, StepID()));
        }

        SData WhileStep()
        {
            // "while c repeat stmt", stored with the id SFC4_REPEAT_UNTIL.
            Next();
            string c = Expr();
            Expect("repeat");
            return new SData(Q4.SFC4_REPEAT_UNTIL, "*WhileStep", c, Statement());
        }

        SData ForStep()
        {
            // "for v = a to b [by s] repeat stmt"; the by-form adds the step and uses SFC4_FORBY.
            Next();
            string v = Var();
            Expect("=");
            string a = Expr();
            Expect("to");
            string b = Expr();
            if (!Accept("by"))
            {
                Expect("repeat");
                return new SData(Q4.SFC4_FOR, "*ForStep", v, a, b, Statement());
            }
            string by = Expr();
            Expect("repeat");
            return new SData(Q4.SFC4_FORBY, "*ForStep", v, a, b, by, Statement());
        }

        SData RepeatStep()
        {
            // "repeat stmt until c;": the body comes before the condition in sd.
            Next();
            QS4Statement s = Statement();
            Expect("until");
            return End(new SData(Q4.SFC4_REPEAT, "*RepeatStep", s, Expr()));
        }

        // "tgoto" is the transition form: it keeps a marker in sd[1]
        SData GotoStep()
        {
            string k = Next().val;
            return End(new SData(Q4.SFC4_GOTO, "GotoStep", StepID(), k == "tgoto" ? k : null));
        }

        SData StoreStep()
        {
            // "store e to v;".
            Next();
            string e = Expr();
            Expect("to");
            return End(new SData(Q4.SFC4_STORE, "StoreStep", e, Var()));
        }

        SData SetStep()
        {
            // "set v1, v2, ... true|false|on|off;": the constant follows the last variable
            // directly.
            Next();
            List<string> l = new List<string>();
            do
                l.Add(Var());
            while (Accept(","));
            return End(new SData(Q4.SFC4_SET, "SetStep", l.ToArray(), BooleanConstant()));
        }

        SData SetBitClrBitStep()
        {
            string k = Next().val;
            // The operand type depends on the id values: ids below SFC4_SETEBIT take a
            // BitConstant, the others any expression; the target variable comes last.
            int id = k == "setbit" ? Q4.SFC4_SETBIT : k == "clrbit" ? Q4.SFC4_CLRBIT : k == "setebit" ? Q4.SFC4_SETEBIT : Q4.SFC4_CLREBIT;
            string b = id < Q4.SFC4_SETEBIT ? BitConstant() : Expr();
            return End(new SData(id, "SetBitClrBitStep", b, Var()));
        }

        // sd[0] is "2" for right (>>), "1" for left (<<)
        SData SRStep()
        {
            // "rotate|shift a >>|<< b [n times];", where a missing count leaves sd[3] null.
            int id = Next().val == "rotate" ? Q4.SFC4_ROTATE : Q4.SFC4_SHIFT;
            string a = Var();
            string d = Accept(">>") ? "2" : "1";
            if (d == "1")
                Expect("<<");
            string b = Var();
            string n = null;
            if (!Is(";"))
            {
                n = Expr();
                Expect("times");
            }
            return End(new SData(id, "SRStep", d, a, b, n));
        }

        SData ReturnStep()
        {
            Next();
            // A bare "return;" gives SFC4_SCRIPT with no operand.
            if (Accept(";"))
                return new SData(Q4.SFC4_SCRIPT, "ReturnStep");
            return End(new SData(Q4.SFC4_SCRIPT_VAR, "ReturnStep", Expr()));
        }

        SData TimeoutStep()
        {
            Next();
            string t = TimeSpec();
            Expect("goto");
            return End(new SData(Q4.SFC4_TIMEOUT, "TimeoutStep", t, StepID()));
        }

        string TimeSpec()
        {
            string t = Expr();
            Expect("ms");
            return t;
        }

        SData CallStep()
        {
            Next();
            // "call f;" gives QSCRIPT with no argument array, while "call f();" gives SFC4_CALL
            // with an empty one. "store to v" turns these into CALLR and CALLSR.
            string f = FunctionID();
            string[] a = null;
            if (Accept("("))
            {
                a = Is(")") ? new string[0] : ArgList();
                Expect(")");
            }
            if (!Accept("store"))
                return End(a == null ? new SData(Q4.QSCRIPT, "CallStep", f) : new SData(Q4.SFC4_CALL, "CallStep", f, a));
            Expect("to");
            string r = Var();
            return End(a == null ? new SData(Q4.SFC4_CALLR, "CallStep", f, r) : new SData(Q4.SFC4_CALLSR, "CallStep", f, a, r));
        }

        string[] ArgList()
        {
            List<string> l = new List<string>();
            do
                l.Add(Expr());
            while (Accept(","));
            return l.ToArray();
        }

        string[] Tasks()
        {
            // Commas between task names are optional, so "(a b, c)" is accepted; "()" fails
            // because TaskID meets ")".
            Expect("(");
            List<string> l = new List<string>();
            do
            {
                l.Add(TaskID());
                Accept(",");
            }
            while (!Accept(")"));
            return l.ToArray();
        }

        SData BeginStep()
        {
            Next();
            // "begin (t1, t2) [tasks to v];" starts a group, while "begin t [task to h] [with
            // args];" starts one task, with ids chosen by whether h and the argument list are
            // present.
            if (Is("("))
            {
                string[] l = Tasks();
                if (!Accept("tasks"))
                    return End(new SData(Q4.SFC4_DOPUL, "+BeginStep", l));
                Expect("to");
                return End(new SData(Q4.SFC4_DOPULS, "BeginStep", l, Var()));
            }
            string t = TaskID(), h = null;
            if (Accept("task"))
            {
                Expect("to");
                h = Var();
            }
            if (!Accept("with"))
                return End(h == null ? new SData(Q4.SFC4_DO, "BeginStep", t) : new SData(Q4.SFC4_STARTR, "BeginStep", t, h));
            string[] a = ArgList();
            return End(h == null ? new SData(Q4.SFC4_CALLW, "BeginStep", t, a) : new SData(Q4.SFC4_CALLS, "BeginStep", t, h, a));
        }

        SData DoStep()
        {
            Next();
            // "do (t1, t2);" joins a group, "do t;" runs one task, and "do t with args;" starts it
            // with arguments.
            if (Is("("))
                return End(new SData(Q4.SFC4_JOIN, "+DoStep", Tasks()));
            string t = TaskID();
            if (!Accept("with"))
                return End(new SData(Q4.SFC4_DOJOIN, "DoStep", t));
            return End(new SData(Q4.SFC4_START, "DoStep", t, ArgList()));
        }

        SData CancelStep()
        {
            Next();
            // "cancel all tasks;", "cancel other tasks;" or "cancel v1, v2;"; the keyword that
            // matched is read back from the token just consumed.
            if (Accept("all") || Accept("other"))
            {
                string k = toks[p - 1].val;
                Expect("tasks");
                return End(new SData(k == "all" ? Q4.SFC4_CANCELALL : Q4.SFC4_CANCELOTHERTASKS, "CancelStep"));
            }
            List<string> l = new List<string>();
            do
                l.Add(Var());
            while (Accept(","));
            return End(new SData(Q4.SFC4_CANCEL, "CancelStep", l.ToArray()));
        }

        SData EnaDisStep()
        {
            // "enable|disable event name;".
            int id = Next().val == "enable" ? Q4.SFC4_ENABLE : Q4.SFC4_DISABLE;
            Expect("event");
            return End(new SData(id, "EnaDisStep", Ident()));
        }

        // scount start: sd[1] is the mode, 1 up, 2 down, 4 reset, with the sources in sd[2..4]
        SData CounterStep()
        {
            Next();
            // The key is looked up by text whatever its token kind, so a string token never
            // matches.
            int i = Array.IndexOf(ckeys, la.val);
            if (i < 0)
                SynErr("invalid CounterStep");
            Next();
            string c = Expr();
            if (i < 5)
                return End(new SData(Q4.SFC4_COUNTERUP + i, "CounterStep", c));
            object[] sd = { c, null, null, null, null };
            int m = 0;
            for (int k = 0; k < 3; k++)
            {
                // The loop maps k = 2 to "reset" (ckeys[4]) and to bit 4. The clauses must come in
                // the order up, down, reset: "scount start c up u reset r;" gives m = 1 | 4 = 5
                // and sd = {c, "5", u, null, r}.
                if (Accept(ckeys[k == 2 ? 4 : k]))
                {
                    m |= 1 << k;
                    sd[k + 2] = Expr();
                }
            }
            sd[1] = m.ToString();
            return End(new SData(Q4.SFC4_COUNTERSTART, "CounterStep", sd));
        }

        // Flags the translator copies into C: "2" soft stop, "1" hard stop; turn cw "1", ccw "-1";
        // start FG "1", BG "0"; stop slewed "1", else "0".
        SData MotionStep()
        {
            string k = Next().val;
            // "search and zero a;" uses the keyword search; "zero a;" is a separate form.
            if (k == "search")
            {
                Expect("and");
                Expect("zero");
            }
            string a = AxisIdentifier();
            switch (k)
            {
                case "motion":
                    // "motion a softstop|hardstop;".
                    bool soft = Accept("softstop");
                    if (!soft)
                        Expect("hardstop");
                    return End(new SData(Q4.SFC4_START_MOTION, "MotionStep", a, soft ? "2" : "1"));
                case "search":
                    return End(new SData(Q4.SFC4_SEARCH_AND_HOME_MOTION, "MotionStep", a));
                case "zero":
                    return End(new SData(Q4.SFC4_ZERO_MOTION, "MotionStep", a));
                case "turn":
                    // "turn a to e;" is an absolute move; "turn a cw|ccw [n steps];" is a relative
                    // one with an optional count.
                    if (Accept("to"))
                        return End(new SData(Q4.SFC4_TURN_MOTION, "MotionStep", a, Expr()));
                    string d = Accept("cw") ? "1" : "-1";
                    if (d != "1")
                        Expect("ccw");
                    string n = null;
                    if (!Is(";"))
                    {
                        n = Expr();
                        Expect("steps");
                    }
                    return End(new SData(Q4.SFC4_RTURN_MOTION, "MotionStep", a, d, n));
                case "start":
                    // "start a sb FG|BG;", where sb must be a name.
                    string sb = Ident();
                    bool fg = Accept("FG");
                    if (!fg)
                        Expect("BG");
                    return End(new SData(Q4.SFC4_START_IPM_SB, "MotionStep", a, sb, fg ? "1" : "0"));
                case "stop":
                    // "stop a [slewed];".
                    return End(new SData(Q4.SFC4_MOTION_WAIT, "MotionStep", a, Accept("slewed") ? "1" : "0"));
            }
            // profile <axis> servo|motor off|deadband|tension at position <n> {ds|dur|motr|mont|motoff|ratio <e>}
            int id = Accept("servo") ? Q4.SFC4_PROFILE_SERVO_POSITION : Accept("deadband") ? Q4.SFC4_PROFILE_DEADBAND_POSITION
                : Accept("tension") ? Q4.SFC4_PROFILE_TENSION_POSITION : Q4.SFC4_PROFILE_OFF_POSITION;
            // Any word other than servo, deadband or tension falls through to the off form, which
            // then requires "motor off".
            if (id == Q4.SFC4_PROFILE_OFF_POSITION)
            {
                Expect("motor");
                Expect("off");
            }
            Expect("at");
            Expect("position");
            // Only deadband gets eight slots, so "ratio" (sd[7]) fits only there; for the other
            // profiles the loop ends at "ratio" and End reports it.
            object[] sd = new object[id == Q4.SFC4_PROFILE_DEADBAND_POSITION ? 8 : 7];
            sd[0] = a;
            // An optional minus is joined to the number text: "at position -200" stores "-200".
            sd[1] = (Accept("-") ? "-" : "") + Constant();
            // Options may come in any order, and a repeated one overwrites the earlier value.
            for (int i; (i = Array.IndexOf(pkeys, la.val)) >= 0 && i + 2 < sd.Length; )
            {
                Next();
                sd[i + 2] = Expr();
            }
            return End(new SData(id, "MotionStep", sd));
        }

        /// <summary>
        /// NoInlining keeps this method as its own frame on the call stack, like the other one-line
        /// nonterminals below.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        string StepID()
        {
            return Ident();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string TaskID()
        {
            return Ident();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string FunctionID()
        {
            return Ident();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string AxisIdentifier()
        {
            Token t = la;
            string a = Ident();
            // The axis is passed to the callback with an empty first argument and the offset of
            // its name, as Variable does.
            if (cb != null)
                cb.ProcessVar("", a, t.pos);
            return a;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string BooleanConstant()
        {
            // Any of the four names is accepted and returned as written.
            if (la.kind != 1 || Array.IndexOf(new[] { "true", "false", "on", "off" }, la.val) < 0)
                SynErr("invalid BooleanConstant");
            return Next().val;
        }

        // BIT0..BIT31 or a bit number
        [MethodImpl(MethodImplOptions.NoInlining)]
        string BitConstant()
        {
            int n;
            // Accepts a number token of any value, or a name BIT0 to BIT31; "BIT32" and a bare
            // "BIT" are rejected.
            if (!(la.kind == 2 || la.kind == 1 && la.val.StartsWith("BIT") && int.TryParse(la.val.Substring(3), out n) && n < 32))
                SynErr("invalid BitConstant");
            return Next().val;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string Constant()
        {
            // The number is returned as written, such as "0x1F" or "1.5e-3".
            if (la.kind != 2)
                SynErr("invalid Constant");
            return Next().val;
        }

        string Expression()
        {
            return Binary(0);
        }

        string Binary(int l)
        {
            if (l == levels.Length)
                return Unary();
            string r = Binary(l + 1);
            while (la.kind == 4 && Array.IndexOf(levels[l], la.val) >= 0)
            {
                r += " " + Next().val + " " + Binary(l + 1);
                // Reset after the right operand is parsed, so no binary expression counts as a
                // string.
                last = 0;
            }
            return r;
        }

        string Unary()
        {
            if (!Is("-") && !Is("~") && !Is("!") && !Is("+"))
                return Primary();
            string o = Next().val, r = Unary();
            last = 0;
            return o + (r[0] == o[0] ? " " : "") + r;
        }

        string Primary()
        {
            Token t = la;
            last = 0;
            // Numbers and string literals (quotes kept) pass through unchanged; only a string
            // literal sets last to 1.
            if (t.kind == 2)
                return Constant();
            if (t.kind == 3)
            {
                last = 1;
                return Next().val;
            }
            if (Accept("("))
            {
                string e = Expression();
                Expect(")");
                return "(" + e + ")";
            }
            if (t.kind != 1)
                SynErr("invalid Primary");
            if (t.val == "true" || t.val == "on" || t.val == "false" || t.val == "off")
                return BooleanConstant() == "true" || t.val == "on" ? "1" : "0";
            int n;
            if (t.val.StartsWith("BIT") && int.TryParse(t.val.Substring(3), out n) && n < 32)
                return "(1<<" + BitConstant().Substring(3) + ")";
            // A name followed by a "(" token is a call; otherwise it is a variable.
            if (At(p + 1).val == "(" && At(p + 1).kind == 4)
                return Function();
            return Variable();
        }

        // C functions pass through by name; the string functions are renamed
        string Function()
        {
            string f = Next().val;
            // Only an even index is a source name, so writing a translated name such as STRFIND
            // passes through unchanged.
            int i = Array.IndexOf(sfun, f);
            if (i >= 0 && i % 2 == 0)
                f = sfun[i + 1];
            Next();
            List<string> a = new List<string>();
            if (!Is(")"))
            {
                do
                    a.Add(Expression());
                while (Accept(","));
            }
            Expect(")");
            // The renamed STR functions yield strings, except STRFIND; ____len, ____compare and
            // the other C functions give 0.
            last = f.StartsWith("STR") && f != "STRFIND" ? 1 : 0;
            // Arguments are joined with "," and no spaces.
            return f + "(" + string.Join(",", a) + ")";
        }

        // name{.property}[i][j]; a type suffix (.s .i .f .f32 .f64 .b) goes before the subscripts
        string Variable()
        {
            Token t = la;
            string n = VariableIdentifier();
            // Properties are joined to the name, e.g. "x.s". The callback gets this name without
            // subscripts.
            while (Is("."))
                n += PropertyReference();
            string r = "\u1000" + n;
            for (int i = 0; i < 2 && Is("["); i++)
                r += ArrayReference();
            if (cb != null)
                cb.ProcessVar("", n, t.pos);
            // Set after the subscripts, so primaries inside them do not decide the variable's
            // kind.
            last = n.EndsWith(".s") ? 1 : 2;
            return r + "\u1002";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string VariableIdentifier()
        {
            if (la.kind != 1)
                SynErr("invalid VariableIdentifier");
            return Next().val;
        }

        string PropertyReference()
        {
            // The "." is consumed and a name must follow; "f32" is one name token, so ".f32"
            // parses.
            Next();
            return "." + Ident();
        }

        string ArrayReference()
        {
            Next();
            string e = Expression();
            Expect("]");
            return "[\u2001" + e + "\u2001]";
        }

        /// <summary>
        /// Used only to unwind after SynErr; StatementList, QS4SFCStep and ParseExpression catch
        /// it.
        /// </summary>
        class Abort : Exception
        {
        }
    }

    /// <summary>
    /// A token: kind 0 end of text, 1 name (with a leading $ or # when written), 2 number,
    /// 3 string (with its quotes), 4 punctuation, 5 a character no token starts with, such as
    /// "?". pos and end (exclusive) are offsets in the text without '\r'; line counts from 1.
    /// </summary>
    internal class Token
    {
        /// <summary>
        /// line is the line of the token's first character.
        /// </summary>
        public int kind, pos, end, line;
        public string val;
    }

    /// <summary>
    /// Splits the text of all three languages: // and /* */ comments and #region/#endregion
    /// lines are skipped.
    /// </summary>
    internal static class Scanner
    {
        /// <summary>
        /// The only two-character operators; every other punctuation token is one character, so
        /// "&lt;-" and "--" come out as two tokens.
        /// </summary>
        static readonly string[] ops = { "<<", ">>", "<=", ">=", "==", "!=", "&&", "||", "+=", "-=" };

        /// <summary>
        /// The editor works on text with '\n' line ends while QS4Document.Text gives "\r\n": the
        /// '\r' are dropped so that every offset is a document offset.
        /// </summary>
        public static string Read(Stream s)
        {
            // A byte order mark overrides the UTF-8 default. Every '\r' is dropped, including any
            // inside string literals.
            return new StreamReader(s, Encoding.UTF8, true).ReadToEnd().Replace("\r", "");
        }

        public static List<Token> Scan(string s)
        {
            List<Token> l = new List<Token>();
            int i = 0, line = 1;
            while (true)
            {
                while (i < s.Length)
                {
                    // Newlines are counted here, before the whitespace skip, so each '\n' is
                    // counted once.
                    if (s[i] == '\n')
                        line++;
                    if (char.IsWhiteSpace(s[i]))
                        i++;
                    else if (string.CompareOrdinal(s, i, "//", 0, 2) == 0 || IsWord(s, i, "#region") || IsWord(s, i, "#endregion"))
                    {
                        // A line comment or region line is skipped up to but not past its '\n',
                        // which the next pass counts.
                        while (i < s.Length && s[i] != '\n')
                            i++;
                    }
                    else if (string.CompareOrdinal(s, i, "/*", 0, 2) == 0)
                    {
                        int e = s.IndexOf("*/", i + 2);
                        // An unclosed block comment runs to the end of the text, and the newlines
                        // inside it are still counted.
                        e = e < 0 ? s.Length : e + 2;
                        for (; i < e; i++)
                            if (s[i] == '\n')
                                line++;
                    }
                    else
                        break;
                }
                // Each token records its offset after the skipped text, so the final kind 0 token
                // sits at the text length.
                Token t = new Token { pos = i, line = line };
                l.Add(t);
                if (i >= s.Length)
                {
                    t.end = i;
                    t.val = "";
                    return l;
                }
                char c = s[i];
                int j = i + 1;
                // A $ or # starts a name only when a letter or underscore follows; a lone "$"
                // becomes a kind 5 token. "#regionX" is a name because IsWord needs a word
                // boundary.
                if (char.IsLetter(c) || c == '_' || (c == '$' || c == '#') && j < s.Length && (char.IsLetter(s[j]) || s[j] == '_'))
                {
                    t.kind = 1;
                    while (j < s.Length && (char.IsLetterOrDigit(s[j]) || s[j] == '_'))
                        j++;
                }
                else if (char.IsDigit(c))
                {
                    t.kind = 2;
                    // A number takes letters and digits, a '.' followed by a digit, and a sign
                    // right after e or E unless its second character is 'x'. "1.5e-3" is one
                    // token, while "0x1e-2" splits into "0x1e", "-" and "2".
                    while (j < s.Length && (char.IsLetterOrDigit(s[j]) || s[j] == '.' && j + 1 < s.Length && char.IsDigit(s[j + 1])
                        || (s[j] == '-' || s[j] == '+') && (s[j - 1] == 'e' || s[j - 1] == 'E') && s[i + 1] != 'x'))
                        j++;
                }
                else if (c == '"')
                {
                    t.kind = 3;
                    // A backslash skips the next character, so \" does not close the string; the
                    // closing quote is part of the token, and the Min keeps j inside the text.
                    while (j < s.Length && s[j] != '"' && s[j] != '\n')
                        j += s[j] == '\\' ? 2 : 1;
                    j = Math.Min(j + 1, s.Length);
                }
                else
                {
                    // Characters outside the punctuation list, such as '?' or '\'', become single
                    // kind 5 tokens.
                    t.kind = "{}()[];,=<>+-*/%&|^~!.:@".IndexOf(c) >= 0 ? 4 : 5;
                    if (j < s.Length && Array.IndexOf(ops, s.Substring(i, 2)) >= 0)
                        j++;
                }
                t.val = s.Substring(i, j - i);
                t.end = i = j;
            }
        }

        static bool IsWord(string s, int i, string w)
        {
            // The word must not be followed by a letter or digit, so "#regions" is not a region
            // line, but "#region_x" is.
            return string.CompareOrdinal(s, i, w, 0, w.Length) == 0 && (i + w.Length >= s.Length || !char.IsLetterOrDigit(s[i + w.Length]));
        }
    }
}
