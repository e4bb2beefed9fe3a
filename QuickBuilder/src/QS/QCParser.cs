using System.IO;

namespace QuickBuilder.QS.QC
{
    /// <summary>
    /// Parser of the control script language (CSB) of the IPM modules: the motion script language
    /// without the axis commands (moves, slew, gear, tables, drive, capture, pls and the like).
    /// </summary>
    public class Parser : QM.Parser
    {
        public Parser(Stream stream, ParserCallBack cb)
            : base(stream, cb)
        {
            motion = false;
        }
    }
}
