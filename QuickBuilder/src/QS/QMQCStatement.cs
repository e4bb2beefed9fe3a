using System;

using ActiproSoftware.SyntaxEditor;

namespace QuickBuilder.QS
{
    // this models a QC statement during compilation.
    public class QMQCStatement : System.ICloneable
    {
        /// <summary>
        /// pos and endpos are passed in by the constructor, and Clone copies them.
        /// </summary>
        public int pos;        // position of statement (set at end-compiling)
        public int endpos;     // end position (set at end-compiling)
        public int line;       // line in document (1 based)
        public QMOP ilist = new QMOP();

        /// <summary>
        /// Every statement starts with a line marker as its first instruction. Calling clear()
        /// removes that marker too.
        /// </summary>
        public QMQCStatement(int pos, int endpos, int line)
        {
            this.pos = pos;
            this.endpos = endpos;
            this.line = line;
            // The line number is cast to ushort, so a line above 65535 wraps around, e.g. 65536
            // becomes 0.
            add(new MOP_LINE((ushort)line));	// put this in so later the stepname can be set.
        }

        public void add(MOP mop)
        {
            // Null instructions are skipped without error, so callers can pass an optional result
            // directly.
            if (mop == null)
                return;
            ilist.add(mop);
        }

        public void clear()
        {
            ilist.clear();
        }

        public void add(QMOP mop)
        {
            if (mop == null)
                return;
            ilist.add(mop);
        }
        public int SizeInBytes
        {
            get
            {
                int size = 0;
                // The total size is the sum over the instructions, including the line marker added
                // in the constructor.
                foreach (MOP o in ilist.ilist)
                {
                    size += (int)o.SizeInBytes;
                }
                return size;
            }
        }
        public Object Clone()
        {
            // The constructor adds a fresh line marker, and the next line then replaces the whole
            // list with a copy of this one, so the marker is not doubled.
            QMQCStatement clone = new QMQCStatement(pos, endpos, line);
            clone.ilist = (QMOP)this.ilist.Clone();
            return clone;
        }
    }
}
