/*
 * Builds a six-word instruction with opcode 1286, like MOP_ONFALL1, but with a flag and a
 * different base class.
 */
namespace QuickBuilder.QS
{
    public class MOP_ONFALL2 : MOP_MSBFIX
    {
        public MOP_ONFALL2() { }
        public MOP_ONFALL2(ushort inno, string name, bool fg)
        {
            this.name = name;
            // Word 3 holds fg as 1 or 0, and word 4 is 2 here instead of 1.
            bop = new ushort[] { 1286, 0, 0, (ushort)(fg ? 1 : 0), 2, inno };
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
