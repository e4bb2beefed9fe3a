/*
 * Builds a six-word instruction with opcode 1286, word 4 set to 1 and inno last, keeping name for
 * the base class.
 */
namespace QuickBuilder.QS
{
    public class MOP_ONFALL1 : MOP_OFFSETFIX
    {
        public MOP_ONFALL1() { }

        public MOP_ONFALL1(ushort inno, string name)
        {
            this.name = name;
            bop = new ushort[] { 1286, 0, 0, 0, 1, inno };
            // A null name stores 0xFFFF in word 1; otherwise loc records that word 1 holds the
            // name's slot.
            if(name ==null)
            {
                bop[1] = 0xFFFF;
            }
            else
            {
                loc = 1;
            }
        }
    }
}
