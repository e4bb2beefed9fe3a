/*
 * Turns the token list from Scanner into a list of statements, each holding stack ops in postfix
 * order, plus the byte address, variables and SB names the script uses. Parse walks the statements
 * one at a time: a bracketed name becomes a label; an assignment, "if ... then" or "wait until" is
 * built by hand; anything else is tried against the pattern tables until one matches up to ";".
 * Expressions are parsed by precedence climbing and emit their operand pushes before the operator
 * op. Every error goes through SynErr, which throws the private Abort. The statement loop catches
 * it, skips to the next ";" and drops the statement, so only whole statements reach Statements,
 * Vars, SBs and Addr.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using QuickBuilder.QS.QS4;

namespace QuickBuilder.QS.QM
{
    /// <summary>
    /// Parser of the motion script language (MSB). Each statement becomes a QMQCStatement of MOP
    /// ops; "[name]" defines a label at the current address. Expressions push their operands and
    /// apply the operator ops; a command pushes its expression operands in the order written and
    /// ends in its op, or in MOP_CALL(VFC code) for the motion commands the controller runs as
    /// VFC commands (the VFC codes of LorsaLia's fault decoder). Variables are made by use: every
    /// name read or written goes into Vars.
    /// </summary>
    public class Parser : IParser
    {
        /// <summary>
        /// An action run once its pattern has matched; it reads the words captured in nums, names,
        /// h, fg and opt and adds ops to the current list.
        /// </summary>
        delegate void Act(Parser q);

        // A pattern is words to match, with "#" an expression, "N" an integer and "N*" a list of
        // them, "L" a label (name or [name]), "S" an SB name, "G" FG or BG, "V" a variable,
        // "a/b" one of the words (its index goes to nums), "?w" an optional word, "H" a handler
        // (ignore, goto L, start S G) and "0"/"1" a constant pushed. The action is an Act, a VFC
        // code (MOP_CALL) or minus an opcode (MOP_OP).
        static readonly object[] core =
        {
            "goto L", (Act)(q => q.Add(new MOP_BR(q.names[0]))),
            "delay # ms", (Act)(q => q.Add(new MOP_DELAY())),
            "wait for rise/fall of N", (Act)(q => q.Add(q.nums[0] == 0 ? (MOP)new MOP_WAITRISE(q.N(1)) : new MOP_WAITFALL(q.N(1)))),
            "wait common bit # #", -0x262,
            "wait common var # # , #", -0x263,
            "wait common var # not # , #", -0x264,
            "set common bit # #", -0x260,
            "set common var # #", -0x261,
            "set timeout #", (Act)(q => q.Add(new MOP_SETTIM())),
            "start S G", (Act)(q => q.Add(new MOP_START(q.names[0], q.fg))),
            "end", (Act)(q => q.Add(new MOP_END(null, false))),
            "end and start S G", (Act)(q => q.Add(new MOP_END(q.names[0], q.fg))),
            "abort S", (Act)(q => q.Add(new MOP_ABORT(q.names[0]))),
            "loadmsb S , G , ram/flash", (Act)(q => q.Add(new MOP_LOADMSB(q.names[0], q.fg, q.nums[0]))),
            "setout N*", (Act)(q => q.nums.ForEach(n => q.Add(new MOP_SETOUT((ushort)n)))),
            "clrout N*", (Act)(q => q.nums.ForEach(n => q.Add(new MOP_CLROUT((ushort)n)))),
            "pulse N for #", (Act)(q => q.Add(new MOP_PULSE(q.N(0)))),
            "on riseof N H", (Act)(q => q.Add(q.h == 0 ? new MOP_ONRISE(q.N(0), null) : q.h == 1 ? (MOP)new MOP_ONRISE1(q.N(0), q.names[0]) : new MOP_ONRISE2(q.N(0), q.names[0], q.fg))),
            "on fallof N H", (Act)(q => q.Add(q.h == 0 ? new MOP_ONFALL(q.N(0), null) : q.h == 1 ? (MOP)new MOP_ONFALL1(q.N(0), q.names[0]) : new MOP_ONFALL2(q.N(0), q.names[0], q.fg))),
            "on timeout H", (Act)(q => q.Add(q.h < 2 ? new MOP_ONTIM1(q.h == 0 ? null : q.names[0]) : (MOP)new MOP_ONTIM2(q.names[0], q.fg))),
            "host read/write V , #", (Act)(q => q.Host(0)),
            "host read/write V , # , # , #", (Act)(q => q.Host(1)),
        };

        /// <summary>
        /// Tried only while motion is true. A "0" word pushes a zero without reading input, so
        /// "move to x;" matches "move to # 0 0" and calls VFC 1 with x, 0, 0. It is the same code
        /// as the "using" form with both operands written. Word indexes feed codes too: "pls 4 on;"
        /// gives CALL 19 and "off" gives 20, and "slew begin" gives MOP_SETM(2).
        /// </summary>
        static readonly object[] motionOnly =
        {
            "on hardfault H", (Act)(q => q.Add(q.h == 0 ? new MOP_ONFAULT(null) : q.h == 1 ? (MOP)new MOP_ONFAULT1(q.names[0]) : new MOP_ONFAULT2(q.names[0], q.fg))),
            "on capture H ?arm", (Act)(q => q.Add(q.h < 2 ? new MOP_ONCAP1(q.h == 0 ? null : q.names[0], q.opt) : (MOP)new MOP_ONCAP2(q.names[0], q.fg, q.opt))),
            "on pls N H", (Act)(q => q.Add(q.h < 2 ? new MOP_ONPLS1(q.h == 0 ? null : q.names[0], q.nums[0]) : (MOP)new MOP_ONPLS2(q.names[0], q.fg, q.nums[0]))),
            "drive disable/enable", (Act)(q => q.Add(q.nums[0] == 0 ? new MOP_DRDIS() : (MOP)new MOP_DREN())),
            "stop ?slewed", (Act)(q => q.Add(new MOP_STOPMO(q.opt))),
            "stop table", 0x106,
            "reset", 13,
            "move to # using # , #", 1,
            "move to # 0 0", 1,
            "move for # using # , #", 2,
            "move for # 0 0", 2,
            "move at # to # using # , #", 3,
            "move at # to # 0 0", 3,
            "move at # for # using # , #", 4,
            "move at # for # 0 0", 4,
            "move trap to # using #", 5,
            "move trap for # using #", 6,
            "move in # to #", 7,
            "move in # for #", 8,
            "move in # to # mode #", 21,
            "move in # for # mode #", 22,
            "move master at # for #", 24,
            "move master at # forever", 26,
            "move master at # for # using #", 27,
            "move master at # forever using #", 28,
            "virtual rate # limit #", 24,
            "slew at # in #", 9,
            "slew for #", 10,
            "slew end/begin", (Act)(q => q.Add(new MOP_SETM((ushort)(q.nums[0] * 2)))),
            "new endposition # using #", 11,
            "new endposition relative # using #", 12,
            "new ratio # in #", -0x265,
            "generate output # rate #", 14,
            "generate alternate off/on", (Act)(q => q.Push(-0x256)),
            "generate # steps on #", -0x255,
            "set target position ?counts #", (Act)(q => q.Push(15)),
            "set feedback position ?counts #", (Act)(q => q.Push(16)),
            "offset position ?counts #", (Act)(q => q.Push(17)),
            "offset slave by # in #", 0x204,
            "set simulated feedback off/on", (Act)(q => q.Push(23)),
            "set loopperiod #", 29,
            "set master N", (Act)(q => q.Add(new MOP_SETMS(q.nums[0], 0))),
            "set master N using global", (Act)(q => q.Add(new MOP_SETMS(q.nums[0], 1))),
            "set slave #", 0x206,
            "set mode positioning/tracking", (Act)(q => q.Add(new MOP_SETM(q.N(0)))),
            "set capture rise/fall/edge of input N", (Act)(q => q.Add(new MOP_SETCAP(q.nums[1], q.nums[0], 0xffff, false))),
            "set capture rise/fall/edge of input N gate input N off/on", (Act)(q => q.Add(new MOP_SETCAP(q.nums[1], q.nums[0], q.nums[2], q.nums[3] == 1))),
            "set capwin range # , # using N ?arm", (Act)(q => q.Add(new MOP_SETCAPWIN(q.nums[0], q.opt))),
            "wait for in position", (Act)(q => q.Add(new MOP_WAITIP())),
            "wait capture", (Act)(q => q.Add(new MOP_WAITCAP(null, false))),
            "wait capture if limit of # goto L", (Act)(q => q.Add(new MOP_WAITCAP(q.names[0], true))),
            "zero feedback/target position", (Act)(q => q.Add(new MOP_ZERO())),
            "zero following error", (Act)(q => q.Add(new MOP_RELAX())),
            "zero master/slave counters", (Act)(q => q.Push(-0x280)),
            "gear at # : #", 0x200,
            "gear at # : # in #", 0x201,
            "gear at # : # in # after #", 0x203,
            "gear for # in #", 0x202,
            "gear for # in # after #", 0x20d,
            "table # clear", 0x100,
            "table # addpair # , #", 0x101,
            "table # precompute", 0x103,
            "table # start # # , # , #", 0x104,
            "table # start # cam # , # , #", 0x105,
            "table # continue", 0x10a,
            "table # loadseries # , #", 0x107,
            "table # loadoffset # , # , #", 0x108,
            "table # copy from # to table # , # , #", 0x109,
            "segmove # clear", 0x208,
            "segmove # accdec to # using #", 0x209,
            "segmove # accdec to # for #", 0x20a,
            "segmove # slew until #", 0x20b,
            "segmove # start relative", 0x20c,
            "segmove # stop at # using #", 0x20e,
            "pls # on/off", (Act)(q => q.Add(new MOP_CALL((ushort)(19 + q.nums[0])))),
        };

        /// <summary>
        /// bops, prec and btypes are parallel: the operator at index i has level prec[i] and emits
        /// btypes[i], so an operator added to one needs the same index in the other two. Lower
        /// levels bind looser, from || at 0 to * / % at 8. == and != sit below the relational
        /// operators, and the shifts sit between those and + -.
        /// </summary>
        static readonly string[] bops = { "||", "&&", "|", "&", "==", "!=", "<", ">", "<=", ">=", "<<", ">>", "+", "-", "*", "/", "%" };
        static readonly int[] prec = { 0, 1, 2, 3, 4, 4, 5, 5, 5, 5, 6, 6, 7, 7, 8, 8, 8 };
        static readonly Type[] btypes = { typeof(MOP_LOR), typeof(MOP_LAND), typeof(MOP_BOR), typeof(MOP_BAND),
            typeof(MOP_CMPEQ), typeof(MOP_CMPNE), typeof(MOP_CMPLT), typeof(MOP_CMPGT), typeof(MOP_CMPLE),
            typeof(MOP_CMPGE), typeof(MOP_ASHIFTL), typeof(MOP_ASHIFTR), typeof(MOP_ADD), typeof(MOP_SUB),
            typeof(MOP_MUL), typeof(MOP_DIV), typeof(MOP_MOD) };

        /// <summary>
        /// When false, Command tries only core, so every motion pattern fails as an invalid
        /// statement.
        /// </summary>
        protected bool motion = true;
        ParserCallBack cb;
        List<Token> toks;
        /// <summary>
        /// p indexes the lookahead token. errPos is the position of the last reported syntax error,
        /// so each position is reported once, and -1 lets the first one through. nlab numbers the
        /// generated "%n" labels and is never reset, so they stay unique across the script. h is
        /// the handler form an "H" word sets: 0 ignore, 1 goto, 2 start.
        /// </summary>
        int p, errPos = -1, nlab, h;
        /// <summary>
        /// quiet silences SynErr reports while Command tries patterns; fg is true for FG and false
        /// for BG; opt records whether the pattern's "?" word was present.
        /// </summary>
        bool quiet, fg, opt;
        /// <summary>
        /// Message of the latest SynErr, kept even when quiet, so Command can pick the error of the
        /// pattern that got furthest.
        /// </summary>
        string errMsg;
        /// <summary>
        /// The list Add writes to: the statement's own list, or a fresh list for each pattern
        /// Command tries.
        /// </summary>
        QMOP ops;
        List<int> nums = new List<int>();
        /// <summary>
        /// names holds label, SB and variable names in pattern order. pvars and psbs hold the
        /// variables and SB names of the current statement, and they join Vars and SBs only when
        /// the statement parses whole.
        /// </summary>
        List<string> names = new List<string>(), pvars = new List<string>(), psbs = new List<string>();

        /// <summary>
        /// Each variable once, in order of first use among the statements that parsed.
        /// </summary>
        public List<string> Vars { get; } = new List<string>();
        public List<string> SBs { get; } = new List<string>();
        public List<QMQCStatement> Statements { get; } = new List<QMQCStatement>();
        public SortedList<string, int> Labels { get; } = new SortedList<string, int>();
        /// <summary>
        /// Sum of SizeInBytes over the statements parsed so far, which is the byte address where
        /// the next statement starts; dropped statements add nothing.
        /// </summary>
        public int Addr { get; private set; }

        public Parser(Stream stream, ParserCallBack cb)
        {
            this.cb = cb;
            // The whole stream is read and scanned up front; from then on parsing only moves p
            // over toks.
            toks = Scanner.Scan(Scanner.Read(stream));
        }

        /// <summary>
        /// Also used after Parse, by the label fix-ups.
        /// </summary>
        public void SemErr(int pos, int errid, string msg)
        {
            // Unlike SynErr, this passes the given errid and neither throws nor checks errPos.
            cb.SemanticError(new ParseError { pos = pos, errid = errid, message = msg });
        }

        /// <summary>
        /// The only start symbol is "SBStatement".
        /// </summary>
        public void Parse(string NTT)
        {
            SBStatement();
        }

        Token la
        {
            // Parsing treats a kind 0 token as the end of input, and every loop stops there.
            get { return toks[p]; }
        }

        Token Next()
        {
            return toks[p++];
        }

        bool Is(string v)
        {
            // A kind 3 token never matches a word, even with the same text. Case is ignored, so
            // "GOTO" and "goto" are one word.
            return la.kind != 3 && string.Equals(la.val, v, StringComparison.OrdinalIgnoreCase);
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
            // A word starting with a letter gives a message such as then_KW expected; punctuation
            // is quoted, as in ";" expected.
            if (!Accept(v))
                SynErr((char.IsLetter(v[0]) ? v + "_KW" : "\"" + v + "\"") + " expected");
        }

        string Ident()
        {
            // SynErr throws, so a token that is not an identifier is never consumed here.
            if (la.kind != 1)
                SynErr("ident expected");
            return Next().val;
        }

        int Number()
        {
            int n = 0;
            string v = la.val;
            // Only a lowercase "0x" prefix is read as hex, so "0x1F" gives 31. A value that does
            // not fit an int fails here as well, and the token is left unconsumed.
            if (la.kind != 2 || !(v.StartsWith("0x") ? int.TryParse(v.Substring(2), NumberStyles.HexNumber, null, out n) : int.TryParse(v, out n)))
                SynErr("number expected");
            Next();
            return n;
        }

        ushort N(int i)
        {
            // The cast keeps the low 16 bits, so 65537 becomes 1.
            return (ushort)nums[i];
        }

        void Add(MOP m)
        {
            ops.add(m);
        }

        // an op whose operand, a word index, is pushed first
        void Push(int code)
        {
            // The operand is 1 or 0 for a "?counts" pattern, otherwise the index of its a/b word,
            // else 0. It follows any expression the pattern pushed: "offset position counts 5;"
            // gives PUSHCI 5, PUSHCI 1, CALL 17.
            Add(new MOP_PUSHCI(opt ? 1 : nums.Count > 0 ? nums[0] : 0));
            Add(code > 0 ? new MOP_CALL((ushort)code) : (MOP)new MOP_OP((ushort)-code));
        }

        // host read/write: the type word is 0 for a register, 1 for register, row, column
        void Host(int type)
        {
            // nums[0] is the read/write index, 0 for read; names[0] is the variable, already put
            // in pvars by "V".
            Add(nums[0] == 0 ? new MOP_REM_READ(names[0], type) : (MOP)new MOP_REM_WRITE(names[0], type));
        }

        void SynErr(string msg)
        {
            // errMsg is set before the quiet check so Command can still compare the messages of
            // failed trials.
            errMsg = msg;
            if (!quiet && la.pos != errPos)
            {
                errPos = la.pos;
                cb.SyntaxError(new ParseError { pos = la.pos, errid = 1, message = msg });
            }
            // Every syntax error unwinds by Abort, either to Command's trial loop or to
            // SBStatement.
            throw new Abort();
        }

        void SBStatement()
        {
            while (la.kind != 0)
            {
                Token t = la;
                // Start and end positions both begin at the first token; endpos is fixed once the
                // statement parses.
                QMQCStatement s = new QMQCStatement(t.pos, t.pos, t.line);
                ops = s.ilist;
                pvars.Clear();
                psbs.Clear();
                try
                {
                    if (Is("["))
                        Label(s);
                    else
                        Statement(s);
                }
                catch (Abort)
                {
                    // Recovery skips tokens through the next ";" or to the end. The statement is
                    // not added, and its variables, SB names and size are dropped.
                    while (la.kind != 0 && Next().val != ";")
                    {
                    }
                    continue;
                }
                // Merged only now, without duplicates, so names from a dropped statement never
                // appear.
                pvars.ForEach(v => { if (!Vars.Contains(v)) Vars.Add(v); });
                psbs.ForEach(v => { if (!SBs.Contains(v)) SBs.Add(v); });
                // The end of the last consumed token: normally the ";", and the "]" for a label,
                // which takes no ";".
                s.endpos = toks[p - 1].end;
                Statements.Add(s);
                Addr += s.SizeInBytes;
            }
        }

        void Label(QMQCStatement s)
        {
            Next();
            string n = Ident();
            Expect("]");
            s.add(new MOP_LABEL(n, this, s));
        }

        void Statement(QMQCStatement s)
        {
            // Peeks one token past the lookahead to tell "name = e;" and "name -= e;" apart from
            // commands that also start with a name.
            string n = toks[p + 1].val;
            if (la.kind == 1 && (n == "=" || n == "-="))
            {
                // name = e; "ctr" is the counter, which also takes "-="
                string v = Next().val;
                bool sub = Next().val == "-=";
                Expression();
                // Example: "ctr -= 1;" gives PUSHCI 1, then OP 0x259; "x = 1;" gives PUSHCI 1,
                // STORE x and puts x in pvars.
                if (Is("ctr", v))
                    Add(new MOP_OP((ushort)(sub ? 0x259 : 0x258)));
                else if (sub)
                    SynErr("invalid Statement");
                else
                    Add(new MOP_STORE(Use(v)));
                Expect(";");
            }
            else if (Accept("if"))
            {
                // if c then name = e: the store is skipped when c is 0
                Expression();
                // Example: "if a then b = 2;" gives PUSHV a, BRZ %0, PUSHCI 2, STORE b, then the
                // %0 label.
                string l = "%" + nlab++;
                Add(new MOP_BRZ(l));
                Expect("then");
                // Only "name = e" may follow then, and the target is stored with MOP_STORE
                // whatever its name.
                string v = Ident();
                Expect("=");
                Expression();
                Add(new MOP_STORE(Use(v)));
                Expect(";");
                Add(new MOP_LABEL_NCLEAR(l, this, s));
            }
            else if (Is("wait") && Is("until", toks[p + 1].val))
            {
                // wait until c: tests c again until it is not 0
                p += 2;
                string l = "%" + nlab++;
                // The label goes before the condition so BRZ jumps back and evaluates it again:
                // "wait until x > 3;" gives the %n label, PUSHV x, PUSHCI 3, CMPGT, BRZ %n.
                Add(new MOP_LABEL_NCLEAR(l, this, s));
                Expression();
                Add(new MOP_BRZ(l));
                Expect(";");
            }
            else
                Command();
        }

        static bool Is(string a, string b)
        {
            // Unlike the one-argument Is, this checks no token kind.
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        // Tries every pattern; the one that matches up to ";" wins. When none does, the error is
        // the one of the patterns that got furthest, or "invalid Statement" if they differ.
        void Command()
        {
            // far is the furthest token any failed trial reached and msg is its error; keep is the
            // statement's list, restored at the end.
            int start = p, far = -1;
            string msg = null;
            QMOP keep = ops;
            quiet = true;
            object[][] rules = { core, motion ? motionOnly : new object[0] };
            foreach (object[] r in rules)
            {
                for (int i = 0; i < r.Length; i += 2)
                {
                    p = start;
                    // Each trial starts from the same token with fresh captures, so nothing from a
                    // failed pattern survives, ops and variables included. h is not reset, but
                    // only patterns with "H" read it, and they set it first.
                    ops = new QMOP();
                    nums.Clear();
                    names.Clear();
                    pvars.Clear();
                    psbs.Clear();
                    fg = opt = false;
                    try
                    {
                        Match((string)r[i]);
                        Expect(";");
                    }
                    catch (Abort)
                    {
                        // Checked before far moves, so only a tie at the furthest token with a
                        // different message turns into the generic one.
                        if (p == far && msg != errMsg)
                            msg = "invalid Statement";
                        if (p > far)
                        {
                            far = p;
                            msg = errMsg;
                        }
                        continue;
                    }
                    // Reporting is turned back on before the statement ends, since the next
                    // statement may fail outside Command.
                    quiet = false;
                    if (r[i + 1] is Act)
                        ((Act)r[i + 1])(this);
                    else
                        Add((int)r[i + 1] > 0 ? new MOP_CALL((ushort)(int)r[i + 1]) : (MOP)new MOP_OP((ushort)-(int)r[i + 1]));
                    // The winning pattern's ops, expression pushes first and then the action's
                    // ops, are appended to the statement.
                    keep.add(ops);
                    ops = keep;
                    return;
                }
            }
            quiet = false;
            ops = keep;
            // Rewinds to the furthest point, so the error is reported there and recovery skips
            // from there to ";".
            p = far;
            // A failure at the first token means no pattern even began to match.
            SynErr(far == start ? "invalid Statement" : msg);
        }

        void Match(string pattern)
        {
            foreach (string w in pattern.Split(' '))
            {
                int i = w.IndexOf('/');
                if (i > 0)
                {
                    // Keeps the index of the alternative matched, so "set mode tracking" puts 1 in
                    // nums. The error names only the first alternative.
                    i = Array.FindIndex(w.Split('/'), x => Is(x));
                    if (i < 0)
                        SynErr(w.Substring(0, w.IndexOf('/')) + "_KW expected");
                    Next();
                    nums.Add(i);
                    continue;
                }
                switch (w)
                {
                    case "#":
                        Expression();
                        break;
                    case "N":
                        nums.Add(Number());
                        break;
                    case "N*":
                        // "setout 1, 4, 9;" puts 1, 4 and 9 in nums, and each becomes its own
                        // MOP_SETOUT.
                        do
                            nums.Add(Number());
                        while (Accept(","));
                        break;
                    case "L":
                        bool br = Accept("[");
                        names.Add(Ident());
                        if (br)
                            Expect("]");
                        break;
                    case "S":
                        psbs.Add(Ident());
                        names.Add(psbs[psbs.Count - 1]);
                        break;
                    case "V":
                        names.Add(Use(Ident()));
                        break;
                    case "G":
                        // FG is checked first; anything else must be BG.
                        fg = Accept("FG");
                        if (!fg)
                            Expect("BG");
                        break;
                    case "H":
                        // Picks the handler form by its first word, then matches the rest with
                        // this method. Example: "on timeout goto done;" sets h to 1 and names[0]
                        // to done, giving MOP_ONTIM1(done).
                        h = Accept("ignore") ? 0 : Accept("goto") ? 1 : 2;
                        if (h == 2)
                            Expect("start");
                        if (h > 0)
                            Match(h == 1 ? "L" : "S G");
                        break;
                    case "0":
                    case "1":
                        // Pushes the constant without reading a token, so the pattern fills
                        // operands the script leaves out.
                        Add(new MOP_PUSHCI(w == "1" ? 1 : 0));
                        break;
                    default:
                        if (w[0] == '?')
                            opt = Accept(w.Substring(1));
                        else
                            Expect(w);
                        break;
                }
            }
        }

        string Use(string v)
        {
            // Every variable goes to pvars as it is parsed, and SBStatement drops the duplicates.
            pvars.Add(v);
            return v;
        }

        void Expression()
        {
            Binary(0);
        }

        void Binary(int l)
        {
            // Levels 0 to 8 are the binary levels; above them come the unary operators.
            if (l > 8)
            {
                Unary();
                return;
            }
            // Parses the left side at the next tighter level, then loops so operators of one level
            // associate left. "a - b - c" gives PUSHV a, PUSHV b, SUB, PUSHV c, SUB, and "1 + 2 *
            // 3" gives PUSHCI 1, PUSHCI 2, PUSHCI 3, MUL, ADD.
            Binary(l + 1);
            int i;
            // Only an operator token (kind 4) of exactly this level continues the loop. A tighter
            // one was taken by the recursion, and a looser one is left for the caller.
            while (la.kind == 4 && (i = Array.IndexOf(bops, la.val)) >= 0 && prec[i] == l)
            {
                Next();
                Binary(l + 1);
                // The op is built with its parameterless constructor and added after both
                // operands.
                Add((MOP)Activator.CreateInstance(btypes[i]));
            }
        }

        void Unary()
        {
            // Unary plus emits nothing. The other unary operators nest to the right, so "- -x"
            // gives PUSHV x, NEG, NEG.
            if (Accept("+"))
                Unary();
            else if (Accept("-") || Accept("!") || Accept("~"))
            {
                string o = toks[p - 1].val;
                Unary();
                Add(o == "-" ? new MOP_NEG() : o == "!" ? new MOP_LNOT() : (MOP)new MOP_BNOT());
            }
            else
                Primary();
        }

        // integers that fit 32 bits push as PUSHCI, larger ones as PUSHCL, others as PUSHCD
        void Primary()
        {
            Token t = la;
            long n;
            double d;
            if (Accept("("))
            {
                Expression();
                Expect(")");
            }
            else if (t.kind == 2 && (t.val.StartsWith("0x") ? long.TryParse(t.val.Substring(2), NumberStyles.HexNumber, null, out n) : long.TryParse(t.val, out n)))
            {
                Next();
                // Example: 3000000000 and 0xFFFFFFFF both fail n == (int)n and become PUSHCL.
                Add(n == (int)n ? new MOP_PUSHCI((int)n) : (MOP)new MOP_PUSHCL(n));
            }
            else if (t.kind == 2 && double.TryParse(t.val, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                Next();
                Add(new MOP_PUSHCD(d));
            }
            else if (Accept("true") || Accept("on") || Accept("false") || Accept("off"))
                Add(new MOP_PUSHCI(Is("true", t.val) || Is("on", t.val) ? 1 : 0));
            else if (Accept("ctr"))
                Add(new MOP_OP(0x257));
            else if (t.kind == 1)
                Add(new MOP_PUSHV(Use(Next().val)));
            else
                SynErr("invalid Primary");
        }

        /// <summary>
        /// Thrown only by SynErr, to unwind a failed parse.
        /// </summary>
        class Abort : Exception
        {
        }
    }
}
