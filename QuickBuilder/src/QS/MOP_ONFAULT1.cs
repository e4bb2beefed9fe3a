/*
 * Builds a six-word instruction with opcode 1287, word 4 set to 1, and keeps name for the base
 * class.
 */
namespace QuickBuilder.QS
{
    public class MOP_ONFAULT1 : MOP_OFFSETFIX
    {
        public MOP_ONFAULT1() { }
        public MOP_ONFAULT1(string name) {
            this.name = name;
            bop = new ushort[] { 1287, 0,0,0,1,0 };
            // A null name stores 0xFFFF in word 1; otherwise loc records word 1 as the name's
            // slot.
            if(name == null)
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
