/*
 * Builds the 16-bit instruction words for a translated program, one MOP object per instruction,
 * plus zero-length label markers. In each subclass's constructor, `bop[0]` holds the opcode and
 * the following words hold operands. Operands that are unknown while a statement is parsed (a
 * subroutine-block number, a label offset or a variable index) are left as zeros; `loc` records
 * where they go. A later fixup call on the `MOP_MSBFIX`, `MOP_OFFSETFIX` or `MOP_VARFIX` base
 * fills them in from the named lookup tables. The label constructors record addresses into the
 * parser's label table, and `MOP_OFFSETFIX.fixupLabel` reads them back, so every label must be
 * defined before that fixup runs.
 */
using System;
using System.Text;
using QuickBuilder.ProjectResources;

namespace QuickBuilder.QS {
    public class MOP : ICloneable {
        /// <summary>
        /// Shared across all MOPs: it picks the word order that the long and double `loadbop`
        /// overloads use for 64-bit values. It must be set before those constructors run, because
        /// the words are fixed when the object is built.
        /// </summary>
        public static bool twiddle = true;
	    /// <summary>
	    /// Instruction words as emitted; the empty default gives zero size, which is what label
	    /// markers rely on.
	    /// </summary>
	    public ushort[] bop = new ushort[0];
        /// <summary>
        /// Index in `bop` where a fixup writes its value; -1 means there is nothing to patch, so
        /// every fixup method returns early.
        /// </summary>
        public int loc = -1;
	    /// <summary>
	    /// The label, variable or block name that the fixup resolves; null for forms with no
	    /// target.
	    /// </summary>
	    public string name = null;

        /// <summary>
        /// Produces a listing line: words in hex, then the mnemonic, which is the type name after
        /// "MOP_" (for example, `QuickBuilder.QS.MOP_ADD` gives "ADD"). For the fixup kinds the
        /// mnemonic is followed by the name.
        /// </summary>
        public override string ToString() {
            string s=this.GetType().ToString();
            int i=s.IndexOf("MOP_");
            s=s.Substring(i+4);
            string outstr="";
            if (this is MOP_LABEL) { s=s+" "+(this as MOP_LABEL).name; }
            if (this is MOP_MSBFIX) {
                if (((this as MOP_MSBFIX).name!=null)) { s=s+" "+(this as MOP_MSBFIX).name; }
            }
            if (this is MOP_OFFSETFIX) {
                if (((this as MOP_OFFSETFIX).name!=null)) { s=s+" "+(this as MOP_OFFSETFIX).name; }
            }
            if (this is MOP_VARFIX) {
                if (((this as MOP_VARFIX).name!=null)) { s=s+" "+(this as MOP_VARFIX).name; }
            }
            int count=0;
            foreach (ushort u in bop) {
                // Printing the word as a short still gives four hex digits for high values, so
                // 0xFFFF prints as FFFF.
                short temp=(short)u;
                // For `MOP_DLIT` only, the words wrap four per line, under a continuation prefix.
                if ((count>=4)&&(this is MOP_DLIT)) {
                    count=0;
                    outstr+="\n           | ";
                }
                outstr+=temp.ToString("X").PadLeft(4,'0')+" ";
                count++;
            }
            outstr=outstr.Trim();
            // Aligns the mnemonic at column 26, or beyond it for long hex text. For example, 14
            // characters pad to 26; 30 characters pad to 26*1+6+26 = 58.
            outstr=outstr.PadRight((outstr.Length>26?(26*(outstr.Length/26))+6:0)+26,' ')+s;
            return outstr;
        }
        internal void loadbop(int i, ushort x) {
            bop[i]=x;
        }
        /// <summary>
        /// Splits a 32-bit value into two words, low word first on a little-endian host. For
        /// example, 0x12345678 stores 0x5678 at `i` and 0x1234 at `i`+1, so the caller must reserve
        /// two slots.
        /// </summary>
        internal void loadbop(int i, int x) {
            byte[] temp=BitConverter.GetBytes(x);
            bop[i]=BitConverter.ToUInt16(temp,0);
            bop[i+1]=BitConverter.ToUInt16(temp,2);
        }
        /// <summary>
        /// Stores the float's raw IEEE bits in the same two-word layout as the int overload.
        /// </summary>
        internal void loadbop(int i, float x) {
            byte[] temp=BitConverter.GetBytes(x);
            bop[i]=BitConverter.ToUInt16(temp,0);
            bop[i+1]=BitConverter.ToUInt16(temp,2);
        }
        /// <summary>
        /// Fills four words. On a little-endian host, 0x1122334455667788 becomes
        /// 3344,1122,7788,5566 when `twiddle` is set, and 7788,5566,3344,1122 when it is not: the
        /// two 32-bit halves are swapped, while each half keeps its low word first.
        /// </summary>
        internal void loadbop(int i, long x) {
            byte[] temp=BitConverter.GetBytes(x);
            if (twiddle) {
                bop[i]=BitConverter.ToUInt16(temp,4);
                bop[i+1]=BitConverter.ToUInt16(temp,6);
                bop[i+2]=BitConverter.ToUInt16(temp,0);
                bop[i+3]=BitConverter.ToUInt16(temp,2);
            } else {
                bop[i]=BitConverter.ToUInt16(temp,0);
                bop[i+1]=BitConverter.ToUInt16(temp,2);
                bop[i+2]=BitConverter.ToUInt16(temp,4);
                bop[i+3]=BitConverter.ToUInt16(temp,6);
            }
        }
        /// <summary>
        /// Same four-word layout as the long overload, applied to the double's raw bits.
        /// </summary>
        internal void loadbop(int i, double x) {
            byte[] temp=BitConverter.GetBytes(x);
            if (twiddle) {
                bop[i]=BitConverter.ToUInt16(temp,4);
                bop[i+1]=BitConverter.ToUInt16(temp,6);
                bop[i+2]=BitConverter.ToUInt16(temp,0);
                bop[i+3]=BitConverter.ToUInt16(temp,2);
            } else {
                bop[i]=BitConverter.ToUInt16(temp,0);
                bop[i+1]=BitConverter.ToUInt16(temp,2);
                bop[i+2]=BitConverter.ToUInt16(temp,4);
                bop[i+3]=BitConverter.ToUInt16(temp,6);
            }
        }
        public int SizeInBytes {
            // Two bytes per word; label MOPs report 0.
            get { return bop.Length<<1; }
        }
        /// <summary>
        /// `Activator.CreateInstance` needs a public parameterless constructor, which is why every
        /// subclass declares one. The `bop` it sets there is then replaced by a copy of this
        /// instance's words, so the clone shares no array with the original.
        /// </summary>
        public object Clone() {
            MOP m=(MOP)Activator.CreateInstance(GetType());    
            m.bop=new ushort[bop.Length];
            for (int i=0;i<bop.Length;i++) { m.bop[i]=bop[i]; }
            if (name!=null) { m.name=(string)name.Clone(); }
            m.loc=loc;
            return m;
        }
    }

    public class MOP_MSBFIX:MOP {
        /// <summary>
        /// Writes the block number registered under `name` in `ipm.SBnames`, truncated to one word,
        /// at `loc`.
        /// </summary>
        public void fixupMSB(IPO ipm) {
            if (loc<0) { return; }
            ushort msbno=(ushort)ipm.SBnames[name];
            loadbop(loc,msbno);
        }
    }

    public class MOP_OFFSETFIX:MOP {
        /// <summary>
        /// Patches the label address recorded by `MOP_LABEL` into `loc`. The `loadbop` overload
        /// used depends on the label value's type; the branch forms reserve two words from `loc`
        /// for it. An unknown label is reported through the parser and leaves the zeros in place.
        /// </summary>
        public void fixupLabel(QMQCStatement stmt, IParser parser) {
            if (loc<0) { return; }
            if (parser.Labels.ContainsKey((name))) {
                loadbop(loc,parser.Labels[name]);
            } else {
                parser.SemErr(stmt.pos,2001,"Missing label: "+name);
            }
        }
    }

    public class MOP_VARFIX:MOP {
        /// <summary>
        /// Encodes system variables by their non-negative position and user variables as
        /// -(index)-1, so `vars[0]` becomes 0xFFFF and `vars[5]` becomes 0xFFFA once cast to
        /// ushort. A name found in neither list gives IndexOf -1 and so 0.
        /// </summary>
        public void fixupVar(IPO ipm) {
            if (loc<0) { return; }
            int num;
            if (ipm.SystemVariables.Contains(name)) {
                num=ipm.SystemVariables.IndexOf(name);
            } else {
                num=-ipm.vars.IndexOf(name)-1;
            }
            loadbop(loc,(ushort)num);
        }
    }

    /// <summary>
    /// Zero-word marker that defines a label at construction time and emits no code.
    /// </summary>
    public class MOP_LABEL:MOP {
        public MOP_LABEL() {}
        /// <summary>
        /// `stmt.clear()` runs before `stmt.SizeInBytes` is read, so the recorded address reflects
        /// the statement after clearing. On a duplicate, the first definition is kept and an error
        /// is raised.
        /// </summary>
        public MOP_LABEL(string label, IParser parser, QMQCStatement stmt) {
            name=label;
            stmt.clear();
            if (parser.Labels.ContainsKey((label))) {
                parser.SemErr(stmt.pos,2001,"Duplicate label: "+label);
            } else {
                parser.Labels[label]=parser.Addr+stmt.SizeInBytes;
            }
        }
    }

    /// <summary>
    /// Same as `MOP_LABEL`, but the statement's existing contents count toward the recorded
    /// address, because it is not cleared.
    /// </summary>
    public class MOP_LABEL_NCLEAR:MOP { // like label except that it does not clear statement
        public MOP_LABEL_NCLEAR() {}
        public MOP_LABEL_NCLEAR(string label, IParser parser, QMQCStatement stmt) {
            name=label;
            if (parser.Labels.ContainsKey((label))) {
                parser.SemErr(stmt.pos,2001,"Duplicate label: "+label);
            } else {
                parser.Labels[label]=parser.Addr+stmt.SizeInBytes;
            }
        }
    }

    public class MOP_PUSHCI:MOP {
        public MOP_PUSHCI() { }
        /// <summary>
        /// Opcode plus two words for the int.
        /// </summary>
        public MOP_PUSHCI(int x) {
            bop=new ushort[3];
            bop[0]=0x0100;
            loadbop(1,x);
        }
    }

    public class MOP_PUSHCL:MOP {
        public MOP_PUSHCL() {}
        /// <summary>
        /// Opcode plus four words, ordered according to `twiddle`.
        /// </summary>
        public MOP_PUSHCL(long x) {
            bop=new ushort[5];
            bop[0]=0x0101;
            loadbop(1,x);
        }
    }

    public class MOP_PUSHCF:MOP {
        public MOP_PUSHCF() { }
        public MOP_PUSHCF(float x) {
            bop=new ushort[3];
            bop[0]=0x0102;
            loadbop(1,x);
        }
    }

    public class MOP_PUSHCD:MOP {
        public MOP_PUSHCD() { }
        /// <summary>
        /// Opcode plus four words holding the double, ordered according to `twiddle`.
        /// </summary>
        public MOP_PUSHCD(double x) {
            bop=new ushort[5];
            bop[0]=0x0103;
            loadbop(1,x);
        }
    }

    public class MOP_PUSHV:MOP_VARFIX {
        public MOP_PUSHV() {}
        /// <summary>
        /// Second word receives the variable index from `fixupVar`.
        /// </summary>
        public MOP_PUSHV(string v) {
            name=v;
            bop=new ushort[2];
            bop[0]=0x0104;
            loc=1;
        }
    }

    public class MOP_REM_READ:MOP_VARFIX {
        public MOP_REM_READ() {}
        /// <summary>
        /// Layout: opcode, type code truncated to 16 bits, then the variable index at word 2, which
        /// is filled by `fixupVar`.
        /// </summary>
        public MOP_REM_READ(string v, int type) {
            name=v;
            bop=new ushort[3];
            bop[0]=0x0106;
            bop[1]=(ushort)type;
            loc=2;
        }
    }

    public class MOP_REM_WRITE:MOP_VARFIX {
        public MOP_REM_WRITE() {}
        /// <summary>
        /// Same three-word layout as `MOP_REM_READ`, with its own opcode.
        /// </summary>
        public MOP_REM_WRITE(string v, int type) {
            name=v;
            bop=new ushort[3];
            bop[0]=0x0107;
            bop[1]=(ushort)type;
            loc=2;
        }
    }

    public class MOP_SDO_READ:MOP_VARFIX {     
        public MOP_SDO_READ() {}
        /// <summary>
        /// Same three-word layout as `MOP_REM_READ`, with its own opcode.
        /// </summary>
        public MOP_SDO_READ(string v, int type) {
            name=v;
            bop=new ushort[3];
            bop[0]=0x0109;
            bop[1]=(ushort)type;
            loc=2;
        }
    }

    public class MOP_SDO_WRITE:MOP_VARFIX {
        public MOP_SDO_WRITE() {}
        /// <summary>
        /// Same three-word layout as `MOP_REM_READ`, with its own opcode.
        /// </summary>
        public MOP_SDO_WRITE(string v, int type) {
            name=v;
            bop=new ushort[3];
            bop[0]=0x010a;
            bop[1]=(ushort)type;
            loc=2;
        }
    }

    public class MOP_STORE:MOP_VARFIX {
        public MOP_STORE() {}
        /// <summary>
        /// Same two-word layout as `MOP_PUSHV`; word 1 is the variable index.
        /// </summary>
        public MOP_STORE(string v) {
            name=v;
            bop=new ushort[2];
            bop[0]=0x0105;
            loc=1;
        }
    }

    public class MOP_TRISE:MOP {
        public MOP_TRISE() { }
        /// <summary>
        /// Opcode followed by the input number.
        /// </summary>
        public MOP_TRISE(ushort inno) {
            bop=new ushort[]{0x220,inno};
        }
    }

    public class MOP_TFALL:MOP {
        public MOP_TFALL() { }
        public MOP_TFALL(ushort inno) {
            bop=new ushort[] { 0x0221, inno };
        }
    }

    public class MOP_WAITIP:MOP {
        public MOP_WAITIP() {
            // Both operand words stay zero.
            bop=new ushort[]{0x0305,0,0};
        }
    }

    public class MOP_WAITRISE:MOP {
        public MOP_WAITRISE() { }
        public MOP_WAITRISE(ushort inno) {
            // Third word is left zero.
            bop=new ushort[]{0x0303,inno,0};
        }
    }

    public class MOP_WAITFALL:MOP {
        public MOP_WAITFALL() { }
        public MOP_WAITFALL(ushort inno) {
            // Third word is left zero.
            bop=new ushort[]{0x304,inno,0};
        }
    }


    public class MOP_SETOUT:MOP {
        public MOP_SETOUT() {}
        public MOP_SETOUT(ushort n) {
            // Opcode followed by the output number.
            bop=new ushort[]{0x40c,n};
        }
    }

    public class MOP_CLROUT:MOP {
        public MOP_CLROUT() {}
        public MOP_CLROUT(ushort n) {
            bop=new ushort[]{0x40d,n};
        }
    }

    public class MOP_PULSE:MOP {
        public MOP_PULSE() {}
        public MOP_PULSE(ushort n) {
            bop=new ushort[]{0x40e,n};
        }
    }

    public class MOP_PULSE_EXT:MOP {
        public MOP_PULSE_EXT() { }
        public MOP_PULSE_EXT(ushort n) {
            bop=new ushort[]{0x0414,n};
        }
    }


    /// <summary>
    /// Operator MOPs through `MOP_NEG` are a single opcode word with no operands.
    /// </summary>
    public class MOP_ADD:MOP {
        public MOP_ADD() {
            bop=new ushort[]{0x020c};
        }
    }

    public class MOP_SUB:MOP {
        public MOP_SUB() {
            bop=new ushort[]{0x020d};
        }
    }

    public class MOP_MUL:MOP {
        public MOP_MUL() {
            bop = new ushort[] { 0x020e };
        }
    }

    public class MOP_DIV:MOP {
        public MOP_DIV() {
            bop = new ushort[] { 0x020f };
        }
    }

    public class MOP_MOD:MOP {
        public MOP_MOD() {
            bop = new ushort[] { 0x0211 };
        }
    }

    public class MOP_ASHIFTL:MOP {
        public MOP_ASHIFTL() {
            bop = new ushort[] { 0x212 };
        }
    }

    public class MOP_ASHIFTR:MOP {
        public MOP_ASHIFTR() {
            bop = new ushort[] { 0x213 };
        }
    }

    public class MOP_CMPEQ:MOP {
        public MOP_CMPEQ() {
            bop = new ushort[] { 0x200 };
        }
    }

    public class MOP_CMPNE:MOP {
        public MOP_CMPNE() {
            bop = new ushort[] { 0x201 };
        }
    }

    public class MOP_CMPLT:MOP {
        public MOP_CMPLT() {
            bop = new ushort[] { 0x202 };
        }
    }

    public class MOP_CMPGT:MOP {
        public MOP_CMPGT() {
            bop = new ushort[] { 0x203 };
        }
    }

    public class MOP_CMPLE:MOP {
        public MOP_CMPLE() {
            bop = new ushort[] { 0x204 };
        }
    }

    public class MOP_CMPGE:MOP {
        public MOP_CMPGE() {
            bop = new ushort[] { 0x205 };
        }
    }

    public class MOP_LOR:MOP {
        public MOP_LOR() {
            bop = new ushort[] { 0x206 };
        }
    }

    public class MOP_LAND:MOP {
        public MOP_LAND() {
            bop = new ushort[] { 0x207 };
        }
    }

    public class MOP_BOR:MOP {
        public MOP_BOR() {
            bop = new ushort[] { 0x209 };
        }
    }

    public class MOP_BAND:MOP {
        public MOP_BAND() {
            bop = new ushort[] { 0x20a };
        }
    }

    public class MOP_LNOT:MOP {
        public MOP_LNOT() {
            bop = new ushort[] { 0x208 };
        }
    }

    public class MOP_BNOT:MOP {
        public MOP_BNOT() {
            bop = new ushort[] { 0x20b };
        }
    }

    public class MOP_NEG:MOP {
        public MOP_NEG() {
            bop = new ushort[] { 0x210 };
        }
    }
    
    public class MOP_OP:MOP {
        public MOP_OP() { }
        /// <summary>
        /// Emits any single opcode word given by the caller.
        /// </summary>
        public MOP_OP(ushort z) {
            bop=new ushort[]{z};
        }
    }

    public class MOP_START:MOP_MSBFIX {
        public MOP_START() {}
        /// <summary>
        /// Word 1 receives the block number from `fixupMSB`; word 2 holds the flag as 0 or 1.
        /// </summary>
        public MOP_START(string name, bool fg) {
            this.name=name;
            bop=new ushort[3];
            bop[0]=0x0400;
            bop[2]=(ushort)(fg?1:0);
            loc=1;
        }
    }

    public class MOP_LOADMSB:MOP_MSBFIX
    {
        public MOP_LOADMSB() { }
        /// <summary>
        /// Four words: the block number goes in word 1, the flag in word 2, and `flashram` is
        /// truncated into word 3.
        /// </summary>
        public MOP_LOADMSB(string name, bool fg, int flashram)
        {
            this.name = name;
            bop = new ushort[4];
            bop[0] = 0x0413;
            bop[2] = (ushort)(fg ? 1 : 0);
            bop[3] = (ushort)flashram;
            loc = 1;
        }
    }

    public class MOP_END:MOP_MSBFIX {
        public MOP_END() { }
        /// <summary>
        /// With a null name, word 1 is 0xFFFF, `loc` stays -1 so no fixup happens, and `fg` is not
        /// recorded.
        /// </summary>
        public MOP_END(string name, bool fg) {
            this.name=name;
            if (name==null) {
                bop=new ushort[3];
                bop[0]=0x0401;
                bop[1]=0xffff;
                return;
            }
            bop=new ushort[3];
            bop[0]=0x0401;
            bop[2]=(ushort)(fg?1:0);
            loc=1;
        }
    }

    public class MOP_ABORT:MOP_MSBFIX {
        public MOP_ABORT() {}
        /// <summary>
        /// Word 2 stays zero.
        /// </summary>
        public MOP_ABORT(string name) {
            this.name=name;
            bop=new ushort[3];
            bop[0]=0x0402;
            loc=1;
        }
    }

    public class MOP_ONTIM1:MOP_OFFSETFIX {
        public MOP_ONTIM1() {}
        /// <summary>
        /// Shares opcode 0x0307 with `MOP_ONTIM2`, with word 4 set to 1. This form is patched with
        /// a label offset in words 1–2. A null name puts 0xFFFF in word 1 and needs no fixup.
        /// </summary>
        public MOP_ONTIM1(string name) {
            this.name=name;
            bop = new ushort[] { 0x0307, 0, 0, 0, 1, 0 };
            if (name==null) { bop[1]=0xffff;
            } else { loc=1; }
        }
    }

    public class MOP_ONTIM2:MOP_MSBFIX {
        public MOP_ONTIM2() {}
        /// <summary>
        /// Word 4 is 2 and word 1 receives a block number. A null name sets word 1 to 0xFFFF and
        /// also clears word 4; `fg` goes in word 3 in both cases.
        /// </summary>
        public MOP_ONTIM2(string name, bool fg) {
            this.name=name;
            bop = new ushort[] { 0x0307, 0, 0, 0, 2, 0 };
            if (name==null) { bop[1]=0xffff;  bop[4]=0x0000;
            } else { loc=1; }
            bop[3]=(ushort)(fg?1:0);
        }
    }

    public class MOP_ONCAP1:MOP_OFFSETFIX {
        public MOP_ONCAP1() {}
        /// <summary>
        /// Label-offset form of opcode 0x40F, with word 4 set to 1 and the `arm` flag in word 5.
        /// </summary>
        public MOP_ONCAP1(string name, bool arm) {
            this.name=name;
            bop=new ushort[]{0x40f,0,0,0,0x01,0};
            if (name==null) { bop[1]=0xffff;
            } else { loc=1; }
            bop[5]=(ushort)(arm?1:0);
        }
    }

    public class MOP_ONCAP2:MOP_MSBFIX {
        public MOP_ONCAP2() {}
        /// <summary>
        /// Block-number form of opcode 0x40F. As in `MOP_ONTIM2`, a null name clears word 4. Word 3
        /// holds `fg` and word 5 holds `arm`.
        /// </summary>
        public MOP_ONCAP2(string name, bool fg, bool arm) {
            this.name=name;
            bop=new ushort[]{0x40f,0,0,0,0x02,0};
            if (name==null) { bop[1]=0xffff;  bop[4]=0x0000; 
            } else { loc=1; }
            bop[3]=(ushort)(fg?1:0);
            bop[5]=(ushort)(arm?1:0);
        }
    }

    public class MOP_ONPLS1:MOP_OFFSETFIX {
        public MOP_ONPLS1() {}
        /// <summary>
        /// Label-offset form of opcode 0x410; `n` is truncated into word 5.
        /// </summary>
        public MOP_ONPLS1(string name, int n) {
            this.name=name;
            bop=new ushort[]{0x410,0,0,0,0x01,0};
            if (name==null) { bop[1]=0xffff;
            } else { loc=1; }
            bop[5]=(ushort)n;
        }
    }

    public class MOP_ONPLS2:MOP_MSBFIX {
        public MOP_ONPLS2() {}
        /// <summary>
        /// Block-number form of opcode 0x410, with the same null-name handling as `MOP_ONTIM2`.
        /// </summary>
        public MOP_ONPLS2(string name, bool fg, int n) {
            this.name=name;
            bop=new ushort[]{0x410,0,0,0,0x02,0};
            if (name==null) { bop[1]=0xffff; bop[4]=0x0000;
            } else { loc=1; }
            bop[3]=(ushort)(fg?1:0);
            bop[5]=(ushort)n;
        }
    }

    public class MOP_BR:MOP_OFFSETFIX {
        public MOP_BR() {}
        /// <summary>
        /// Three words, leaving room for a two-word label offset from word 1.
        /// </summary>
        public MOP_BR(string name) {
            this.name=name;
            bop=new ushort[]{0x0300,0,0};
            loc=1;
        }
    }

    public class MOP_BRZ:MOP_OFFSETFIX {
        public MOP_BRZ() {}
        public MOP_BRZ(string name) {
            this.name=name;
            bop=new ushort[]{0x0301,0,0};
            loc=1;
        }
    }

    public class MOP_BRNZ:MOP_OFFSETFIX {
        public MOP_BRNZ() {}
        public MOP_BRNZ(string name) {
            this.name=name;
            bop=new ushort[]{0x0302,0,0};
            loc=1;
        }
    }

    public class MOP_WAITCAP:MOP_OFFSETFIX {
        public MOP_WAITCAP() {}
        /// <summary>
        /// The limit flag is in word 1, so the label offset starts at word 2. A null name puts
        /// 0xFFFF there instead.
        /// </summary>
        public MOP_WAITCAP(string name, bool limitflag) {
            this.name=name;
            bop=new ushort[]{0x0308,(ushort)(limitflag?1:0),0,0};
            if (name==null) { bop[2]=0xffff; 
            } else { loc=2; }
        }
    }

    public class MOP_DREN:MOP {
        public MOP_DREN() {
            bop=new ushort[]{0x0404};
        }
    }

    public class MOP_DRDIS:MOP {
        public MOP_DRDIS() {
            bop=new ushort[]{0x0405};
        }
    }

    public class MOP_STOPMO:MOP {
        public MOP_STOPMO() {}
        public MOP_STOPMO(bool slewed) {
            bop=new ushort[]{0x0403,(ushort)(slewed?1:0)};
        }
    }

    public class MOP_SETM:MOP {
        public MOP_SETM() {}
        public MOP_SETM(ushort mode) {
            bop=new ushort[]{0x0406,mode};
        }
    }

    public class MOP_DELAY:MOP {
        public MOP_DELAY() {
            bop=new ushort[]{0x0407};
        }
    }

    public class MOP_ZERO:MOP {
        public MOP_ZERO() {
            bop=new ushort[]{0x0408};
        }
    }

    public class MOP_RELAX:MOP {
        public MOP_RELAX() {
            bop=new ushort[]{0x0409};
        }
    }

    public class MOP_DCSYNC:MOP {
        public MOP_DCSYNC() {
            bop=new ushort[]{0x010b};
        }
    }

    public class MOP_SETTIM:MOP {
        public MOP_SETTIM() {
            bop=new ushort[]{0x0411};
        }
    }

    public class MOP_SETCAPWIN:MOP {
        public MOP_SETCAPWIN() {}
        public MOP_SETCAPWIN(int type, bool arm) {
            // `type` and the `arm` flag are truncated into single words.
            bop=new ushort[]{0x0412,(ushort)type,(ushort)(arm?1:0)}; //0->signed 1->unsigned
        }
    }

    public class MOP_SETMS:MOP {
        public MOP_SETMS() {}
        public MOP_SETMS(int mode, int global) {
            // `mode` and `global` are truncated into single words.
            bop=new ushort[]{0x040a,(ushort)mode,(ushort)global};
        }
    }

    public class MOP_SETCAP:MOP {
        public MOP_SETCAP() {}
        public MOP_SETCAP(int input, int edge, int gatenum, bool onoff) {
            // Input, edge and gate number each occupy one word, followed by the on/off flag as 0
            // or 1.
            bop=new ushort[]{0x040b,(ushort)input, (ushort)edge, (ushort)gatenum, (ushort)(onoff?1:0)};
        }
    }

    public class MOP_CALL:MOP {
        public MOP_CALL() { }
        public MOP_CALL(ushort n) {
            // Opcode 0x0000 followed by `n`.
            bop=new ushort[]{0x0000,n};
        }
    }
    
    public class MOP_LINE:MOP {
        public MOP_LINE() { }
        public MOP_LINE(ushort line) {
            // Opcode followed by the line number.
            bop = new ushort[] { 0x108, line };
        }
    }        

    public class MOP_ONRISE:MOP_MSBFIX {
        public MOP_ONRISE() { }
        /// <summary>
        /// Three words, with the block number at word 2, or 0xFFFF with no fixup when the name is
        /// null.
        /// </summary>
        public MOP_ONRISE(ushort inno, string name) {
            this.name=name;
            bop=new ushort[]{0x500,inno,0};
            if (name==null) { bop[2]=0xffff;
            } else { loc=2; }
        }
    }
    
    public class MOP_ONRISE1:MOP_OFFSETFIX { //on rise in component
        public MOP_ONRISE1() { }
        public MOP_ONRISE1(ushort inno, string name) {
            this.name=name;
            bop = new ushort[] { 0x505, 0, 0, 0, 1, inno };
            if (name==null) { bop[1]=0xffff;
            } else { loc=1; }
        }
    }

    public class MOP_ONRISE2:MOP_MSBFIX {
        public MOP_ONRISE2() { }
        /// <summary>
        /// Uses word 1 for the block number and word 5 for the input, and records `fg` in word 3 in
        /// both the named and null cases.
        /// </summary>
        public MOP_ONRISE2(ushort inno, string name, bool fg) {
            this.name=name;
            bop=new ushort[]{0x505,0,0,0,2,inno};
            if (name==null) { bop[1]=0xffff; 
            } else { loc=1; }
            bop[3]=(ushort)(fg?1:0);
        }
    }

    public class MOP_ONFALL:MOP_MSBFIX {
        public MOP_ONFALL() { }
        /// <summary>
        /// Same layout as `MOP_ONRISE`, with opcode 0x501.
        /// </summary>
        public MOP_ONFALL(ushort inno, string name) {
            this.name=name;
            bop=new ushort[]{0x501,inno,0};
            if (name==null) { bop[2]=0xffff;
            } else { loc=2; }
        }
    }
}
