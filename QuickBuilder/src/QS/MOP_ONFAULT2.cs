/*
 * Builds a six-word instruction with opcode 1287 that carries the flag fg, with word 4 set to 2.
 */
namespace QuickBuilder.QS
{
    public class MOP_ONFAULT2 : MOP_MSBFIX
    {
        public MOP_ONFAULT2() { }
        public MOP_ONFAULT2(string name,bool fg)
        {
            this.name = name;
            // Word 3 holds fg as 1 or 0; word 1 is left for the name slot or 0xFFFF.
            bop = new ushort[] { 1287, 0,0,(ushort)(fg?1:0), 2,0 };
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
