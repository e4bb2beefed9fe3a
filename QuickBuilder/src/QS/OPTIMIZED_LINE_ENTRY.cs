/*
 * Holds a line of text paired with an integer type code.
 */
using Microsoft.Win32;

namespace QuickBuilder.QS
{
    public class OPTIMIZED_LINE_ENTRY
    {
        public int type;
        public string line;

        public OPTIMIZED_LINE_ENTRY(int type, string line)
        {
            // Negative types are clamped, so -3 is stored as 0.
            if (type < 0)
            {
                type = 0;
            }
            this.type = type;
            this.line = line;
        }
    }
}
