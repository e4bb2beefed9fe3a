/*
 * Builds a three-word instruction with opcode 1284 and keeps name for the base class.
 */
namespace QuickBuilder.QS
{
    public class MOP_ONFAULT : MOP_MSBFIX
    {
        public MOP_ONFAULT() { }
        public MOP_ONFAULT(string name)
        {
            this.name = name;
            bop = new ushort[] { 1284, 0, 0 };
            // The name slot here is word 2: null stores 0xFFFF there, otherwise loc is set to 2.
            if(name == null)
            {
                bop[2] = 0xFFFF;
            }
            else
            {
                loc = 2;
            }
        }
    }
}
