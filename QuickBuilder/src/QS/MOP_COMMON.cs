/*
 * Builds a three-word instruction in bop: an opcode followed by two arguments.
 */
namespace QuickBuilder.QS
{
    public class MOP_COMMON:MOP
    {
        public MOP_COMMON() { }
        public MOP_COMMON(ushort op,ushort arg1,ushort arg2)
        {
            bop = new ushort[] { op, arg1, arg2 };
        }
    }
}
