/*
 * Builds an instruction carrying a list of doubles after a four-word header of opcode 0x601,
 * index, zero and count.
 */
using System.Collections.Generic;

namespace QuickBuilder.QS
{
    public class MOP_DLIT:MOP
    {
        public MOP_DLIT() { }
        public MOP_DLIT(IList<double> list,ushort index)
        {
            // Each double takes a four-word slot, so two values give 4 + 4 * 2 = 12 words.
            bop = new ushort[4 + 4 * list.Count];
            bop[0] = 0x601;
            bop[1] = index;
            bop[2] = 0;
            bop[3] = (ushort)list.Count;
            for(int i = 0; i < list.Count; i++)
            {
                loadbop(4 + 4 * i, list[i]);
            }
        }
    }
}
