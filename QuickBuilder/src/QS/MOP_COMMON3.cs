/*
 * Builds a four-word instruction in bop: an opcode followed by three arguments.
 */
namespace QuickBuilder.QS
{
    public class MOP_COMMON3 : MOP
    {
        public MOP_COMMON3() { }
        public MOP_COMMON3(ushort op, ushort arg1, ushort arg2, ushort arg3)
        {
            bop = new ushort[] { op, arg1, arg2, arg3 };
        }
    }
}
