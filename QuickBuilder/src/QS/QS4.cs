/*
 * Models parsed program text as a tree of statements, each carrying the generated instructions
 * that print themselves as text. A QS4Statement node holds a source span and line, an optional
 * SData payload, its child statements, and parent, next and previous links that callers set
 * through properties. Each node also keeps the GCode items produced for it. The QS2 subclasses
 * render as a register-style listing line, or, when the shared static optimization value is above
 * zero, as a comment line followed by a C statement. Each constructor also fixes a bc number for
 * its instruction kind.
 */
using System;
using System.Collections.Generic;

namespace QuickBuilder.QS
{
    public abstract class QS4Statement
    {
        /// <summary>
        /// pos and endpos mark the statement's span in the source, and line is its line number; the
        /// short constructors in the subclasses leave endpos at 0.
        /// </summary>
        public int pos;
        public int endpos;
        public int line;
        public SData data;
        public string stepname;

        /// <summary>
        /// These links are separate from the statements list: adding a child to statements sets
        /// none of them, so callers must assign Parent, Next and Previous themselves.
        /// </summary>
        QS4Statement parent;
        QS4Statement next;
        QS4Statement previous;

        public QS4Statement() { }
        public QS4Statement(int pos, int endpos, int line)
        {
            this.pos = pos;
            this.endpos = endpos;
            this.line = line;
        }

        /// <summary>
        /// Child statements in source order; Child and LastChild read the first and last entries
        /// and return null when the list is empty.
        /// </summary>
        public List<QS4Statement> statements = new List<QS4Statement>();
        /// <summary>
        /// Instructions generated for this statement, in emission order.
        /// </summary>
        public List<GCode> code = new List<GCode>();

        public QS4Statement Parent
        {
            get { return parent; }
            set { parent = value; }
        }
        public virtual bool IsRoot
        {
            get
            {
                return false;
            }
        }

        public bool HasChild
        {
            get
            {
                return (this.statements.Count > 0);
            }
        }

        public QS4Statement Child
        {
            get
            {
                if (this.statements.Count == 0) return null;
                else return this.statements[0];
            }
        }

        public QS4Statement LastChild
        {
            get
            {
                if (this.statements.Count == 0) return null;
                else return this.statements[this.statements.Count - 1];
            }
        }

        /// <summary>
        /// True when the payload's sn begins with '*'; a statement with no SData attached reports
        /// false.
        /// </summary>
        public bool ContainsEmbedded
        {
            get
            {
                if (data == null) return false;
                return data.sn[0].Equals('*');
            }
        }

        public bool HasNext
        {
            get
            {
                return (next != null);
            }
        }

        public bool HasPrevious
        {
            get
            {
                return (previous != null);
            }
        }

        public QS4Statement Next
        {
            get { return next; }
            set { next = value; }
        }

        public QS4Statement Previous
        {
            get { return previous; }
            set { previous = value; }
        }

        public virtual string type
        {
            get { return "?"; }
        }

        /// <summary>
        /// Appends Parent.ToString(), which in turn appends its own parent, so the text lists the
        /// whole ancestor chain up to a node with no parent.
        /// </summary>
        public override string ToString()
        {
            String result = "@" + pos + "-" + endpos + " " + type;
            result += " sd:" + (data == null ? "<null>" : data.ToString());
            result += " p:" + (Parent == null ? "<null>" : Parent.ToString());
            return result;
        }
    }

    /// <summary>
    /// The only statement kind that reports IsRoot as true.
    /// </summary>
    public class QS4SFCStep : QS4Statement
    {
        public override bool IsRoot
        {
            get
            {
                return true;
            }
        }
        public override string type
        {
            get { return "SFC"; }
        }
    }

    public class BlockStatement : QS4Statement
    {
        public BlockStatement(int pos, int endpos, int line)
            : base(pos, endpos, line)
        {
        }

        /// <summary>
        /// This form leaves endpos at 0, to be filled in once the end of the block is known.
        /// </summary>
        public BlockStatement(int pos, int line)
            : base(pos, 0, line)
        {
        }
        public override string type
        {
            get { return "BlockStatement"; }
        }
    }

    public class SingleStatement : QS4Statement
    {
        public SingleStatement(int pos, int endpos, int line)
            : base(pos, endpos, line)
        {
        }

        public SingleStatement(int pos, int line)
            : base(pos, 0, line)
        {
        }
        public override string type
        {
            get { return "SingleStatement"; }
        }
    }


	/// <summary>
	/// The payload attached to a statement: sn is a name string, sd its arguments and id a number;
	/// the constructor always replaces the default id of -1.
	/// </summary>
	public class SData
	{
		public string sn;
		public object[] sd;
		public int id = -1;

		public SData(int id, string sn, params object[] p)
		{
			this.id = id;
			this.sn = sn;
			// Clone gives a shallow copy, so replacing entries in the caller's array later does
			// not change sd, but mutable argument objects are still shared.
			this.sd = (object[])p.Clone();
		}
		public override string ToString()
		{
			String result = "SData";
			result += " id:" + id;
			result += " sn:" + sn;
			result += " (sd[" + sd.Length + "])";
			return result;
		}
	}

	
	/// <summary>
	/// Base of all generated items; ecode holds nested items for the item that owns them.
	/// </summary>
	public class GCode
	{
		public List<GCode> ecode = new List<GCode>();
	}

	public class QS2 : GCode
	{
		/// <summary>
		/// Static, so one setting drives the rendering of every QS2 instance at once; any value
		/// above zero selects the C-style output.
		/// </summary>
		public static ProjectResources.ControllerResource.optimizeTypes optimization;
		/// <summary>
		/// Stays 0 unless the subclass constructor sets it; QS2_INFO and QS2_Label leave it at 0.
		/// </summary>
		public int bc = 0;
		public string info = "";
	}

	public class QS2ES : GCode
	{
		public string stepname;
		public QS2ES(string stepname)
		{
			this.stepname = stepname;
		}
		public override string ToString()
		{
			return stepname;
		}
	}


	public class QS2_Done : QS2
	{
		public QS2_Done()
		{
			this.bc = 1;
		}
		public override string ToString()
		{
			// With the C-style output, the step is marked done and control jumps to the
			// ___exitThread label.
			if (optimization > 0)
				return "" +
					"// DONE" + "\r\n" +
                    "\t\t" + "stepDone(task); goto ___exitThread;";
            return "DONE";
		}
	}

    public class QS2_CancelOtherTasks : QS2
    {
        public QS2_CancelOtherTasks()
        {
            this.bc = 1;
        }
        public override string ToString()
        {
            if (optimization > 0)
                return "" +
                    "// CANCEL OTHER TASKS" + "\r\n" +
                    "\t\t" + "stepCancelOtherTasks(task);";
            return "CANCEL OTHER TASKS";
        }
    }

	public class QS2_TLOCK : QS2
	{
		public QS2_TLOCK()
		{
			this.bc = 8;
		}
		public override string ToString()
		{
			if (optimization > 0)
				return "" +
					"// STORE 0 TO REG#36996" + "\r\n" +
					"\t\t" + "stepUnlocked = 0; /* Lock step execution */";
            return "STORE 0 TO REG#36996";
		}
	}

	public class QS2_TUNLOCK : QS2
	{
		public QS2_TUNLOCK()
		{
			this.bc = 8;
		}
		public override string ToString()
		{
			if (optimization > 0)
				return "" +
					"// STORE 1 TO REG#36996" + "\r\n" +
					"\t\t" + "stepUnlocked = 1; /* unlock step execution */";
            return "STORE 1 TO REG#36996";
		}
	}

    public class QS2_INFO : QS2
    {
        public QS2_INFO(string debugInfo)
        {
            this.info = debugInfo;
        }
        public override string ToString()
        {
            // Both branches return the same text, so the debug string passes through unchanged in
            // either output mode.
            if (optimization > 0)
                return info;

            return info;
        }
    }

	/// <summary>
	/// Renders only the step name, which serves as the jump target for the goto forms.
	/// </summary>
	public class QS2_Label : QS2
	{
		public string stepname;
		public QS2_Label(string stepname)
		{
			this.stepname = stepname;
		}
		public override string ToString()
		{
			return stepname;
		}
	}

	public class QS2_Goto : QS2
	{
		/// <summary>
		/// Either an SFCBase, whose QS2StepName is printed, or any other object, which is printed
		/// through its own ToString.
		/// </summary>
		readonly object dest;
		public QS2_Goto(object dest)
		{
			this.bc = 3;
			this.dest = dest;
		}
		public override string ToString()
		{
			if (optimization > 0)
			{
				if (dest is QuickBuilder.SFC.SFCBase)
					return string.Format("// GOTO {0}" + "\r\n" + "\t\t" + "goto {0};", (dest as QuickBuilder.SFC.SFCBase).QS2StepName);
                return string.Format("// GOTO {0}" + "\r\n" + "\t\t" + "goto {0};", dest);
			}
			if (dest is QuickBuilder.SFC.SFCBase)
				return string.Format("GOTO {0}", (dest as QuickBuilder.SFC.SFCBase).QS2StepName);
			return string.Format("GOTO {0}", dest);
		}
	}

	public class QS2_TGoto : QS2
	{
		readonly object dest;
		public QS2_TGoto(object dest)
		{
			this.bc = 3;
			this.dest = dest;
		}
		public override string ToString()
		{
			if (optimization > 0)
			{
                // This branch casts dest without checking its type. A dest that is not an SFCBase
                // becomes null and throws NullReferenceException. It clears firstPass before
                // jumping, and the label gets "_telbezo_01" appended to QS2StepName.
                if ((int)optimization >= 3)
                    return string.Format(
                        "// GOTO {0}" + "\r\n" + "\t\t" + "Q4T(task)->firstPass = 0;" + "\r\n" + "\t\t" + "goto {0};",
                        ((dest as QuickBuilder.SFC.SFCBase).QS2StepName) + "_telbezo_01");
                else if (dest is QuickBuilder.SFC.SFCBase)
					return string.Format("// GOTO {0}" + "\r\n" + "\t\t" + "goto {0};", (dest as QuickBuilder.SFC.SFCBase).QS2StepName);
                // Reached only below level 3 when dest is not an SFCBase, so the label comes from
                // dest's own ToString.
                return string.Format("// GOTO {0}" + "\r\n" + "\t\t" + "goto {0};", dest);
			}
			if (dest is QuickBuilder.SFC.SFCBase)
				return string.Format("GOTO {0}", (dest as QuickBuilder.SFC.SFCBase).QS2StepName);
			return string.Format("GOTO {0}", dest);
		}
	}

	public class QS2_Store36990 : QS2
	{
		string value;
	    /// <summary>
	    /// Left at 0 by the one-argument constructor; any non-zero value selects the guarded C form
	    /// in ToString.
	    /// </summary>
	    int timeout_conditional;
		public QS2_Store36990(string value)
		{
			// int.Parse throws on text that is not an integer. A parsed value inside 0..65535
			// gives bc 7 and one outside gives 9, e.g. "42" gives 7, while "70000" or "-1" give 9.
			int x = int.Parse(value);
			this.bc = (x < 0 || x > 65535) ? 9 : 7;
			this.Value = value;
		}
        public QS2_Store36990(string value, int timeout)
        {
            this.timeout_conditional = timeout;
            int x = int.Parse(value);
            this.bc = (x < 0 || x > 65535) ? 9 : 7;
            this.Value = value;
        }
		public string Value
		{
			get
			{
				return this.value;
			}
			set
			{
				this.value = value;
			}
		}
		public override string ToString()
		{
			if (optimization > 0)
			{
				// Level 3 and above only runs the table call on the step's first pass. Below that,
				// a non-zero timeout makes the call run once until start_of_step_timeout_flag is
				// reset; the doubled braces print as single braces in string.Format.
				if ((int)optimization >= 3)
                    return string.Format("// STORE {0} TO REG#36990" + "\r\n" + "\t\t" + "if (Q4T(task)->firstPass) process_ATABLE({0}, task);", Value);
				else if (timeout_conditional == 0)
					return string.Format("// STORE {0} TO REG#36990" + "\r\n" + "\t\t" + "process_ATABLE({0}, task);", Value);
				else
					return string.Format("// STORE {0} TO REG#36990" + "\r\n" + "\t\t" + "if (start_of_step_timeout_flag == 0) {{ process_ATABLE({0}, task); start_of_step_timeout_flag = 1; }}", Value);
			}
			return string.Format("STORE {0} TO REG#36990", Value);
		}
	}

    public class QS2_Store36990_noFirstPass : QS2
    {
        string value;
        public QS2_Store36990_noFirstPass(string value)
        {
            int x = int.Parse(value);
            this.bc = (x < 0 || x > 65535) ? 9 : 7;
            this.Value = value;
        }
        public string Value
        {
            get
            {
                return this.value;
            }
            set
            {
                this.value = value;
            }
        }
        public override string ToString()
        {
            if (optimization > 0)
            {
                // Unlike QS2_Store36990, level 3 here has no firstPass guard, and below level 3
                // the call also resets start_of_step_timeout_flag to 0.
                if ((int)optimization >= 3)
                    return string.Format("// STORE {0} TO REG#36990" + "\r\n" + "\t\t" + "process_ATABLE({0}, task);", Value);
                else
                    return string.Format("// STORE {0} TO REG#36990" + "\r\n" + "\t\t" + "process_ATABLE({0}, task); start_of_step_timeout_flag = 0;", Value);
            }
            return string.Format("STORE {0} TO REG#36990", Value);
        }
    }

	public class QS2_IfNZ36991 : QS2
	{
		readonly object dest;
		public QS2_IfNZ36991(object dest)
		{
			// Both conditional jumps evaluate process_CTABLE on R36991 and branch on a non-zero or
			// zero result.
			this.bc = 10;
			this.dest = dest;
		}
		public override string ToString()
		{
			if (optimization > 0)
			{
				if (dest is QuickBuilder.SFC.SFCBase)
					return string.Format("//IF REG#36991<>0 GOTO {0}" + "\r\n" + "\t\t" + "if (process_CTABLE(R36991, task) != 0) goto {0};",
						(dest as QuickBuilder.SFC.SFCBase).QS2StepName);
				// Built by concatenation rather than string.Format, but it gives the same layout
				// as the SFCBase branch above.
				return "// IF REG#36991<>0 GOTO " + dest + "\r\n" + "\t\t" + "if (process_CTABLE(R36991, task) != 0) goto " + dest + ";";
			}
			if (dest is QuickBuilder.SFC.SFCBase)
				return string.Format("IF REG#36991<>0 GOTO {0}", (dest as QuickBuilder.SFC.SFCBase).QS2StepName);
			return "IF REG#36991<>0 GOTO " + dest;
		}
	}

	public class QS2_IfZ36991 : QS2
	{
		readonly object dest;
		public QS2_IfZ36991(object dest)
		{
			this.bc = 10;
			this.dest = dest;
		}
		public override string ToString()
		{
			if (optimization > 0)
			{
				if (dest is QuickBuilder.SFC.SFCBase)
					return string.Format("// IF REG#36991=0 GOTO {0}" + "\r\n" + "\t\t" + "if (process_CTABLE(R36991, task) == 0) goto {0};", (dest as QuickBuilder.SFC.SFCBase).QS2StepName);
                return string.Format("// IF REG#36991=0 GOTO {0}" + "\r\n" + "\t\t" + "if (process_CTABLE(R36991, task) == 0) goto {0};", dest);
			}
			if (dest is QuickBuilder.SFC.SFCBase)
				return string.Format("IF REG#36991=0 GOTO {0}", (dest as QuickBuilder.SFC.SFCBase).QS2StepName);
			return string.Format("IF REG#36991=0 GOTO {0}", dest);
		}
	}

	public class QS2_Store36991 : QS2
	{
		readonly string value;
		public QS2_Store36991(string value)
		{
			// Same range rule as QS2_Store36990: bc is 7 for 0..65535 and 9 otherwise. The C form
			// assigns R36991 directly instead of calling a table routine.
			int x = int.Parse(value);
			this.bc = (x < 0 || x > 65535) ? 9 : 7;
			this.value = value;
		}
		public override string ToString()
		{
			if (optimization > 0)
				return string.Format("// STORE {0} TO REG#36991" + "\r\n" + "\t\t" + "R36991 = {0};", value);
			else
				return string.Format("STORE {0} TO REG#36991", value);
		}
	}

	public class C : GCode
	{
	}
}
