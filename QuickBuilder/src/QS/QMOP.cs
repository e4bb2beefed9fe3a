/*
 * Holds an ordered list of MOPs making up one translated unit.
 */
using System;
using System.Collections.Generic;

namespace QuickBuilder.QS {
    public class QMOP : ICloneable {
        public List<MOP> ilist = new List<MOP>();

        public void add(MOP mop) {
            if (mop == null) { return; }
            ilist.Add(mop);
        }
        /// <summary>
        /// Appends the same MOP instances rather than copies, so later fixups affect both lists;
        /// `Clone` copies each one.
        /// </summary>
        public void add(QMOP q) {
            if (q == null) { return; }
            foreach (MOP mop in q.ilist) { ilist.Add(mop); }
        }
        public void clear() {
            ilist.Clear();
        }
        public object Clone() {
            QMOP qm = new QMOP();
            foreach (MOP mop in ilist) {
                qm.add((MOP)mop.Clone());
            }
            return qm;
        }
    }
}
