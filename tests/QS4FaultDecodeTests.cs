/*
 * Checks the fault decoder's tables. interpretFault1 turns an axis fault code into one row, and
 * interpretFaultFunction turns a function number and an opcode into a descriptive row whose opcode
 * table depends on the function. Both append to a list the caller passes, and the helpers create a
 * fresh list for each call.
 */
using System.Collections.Generic;
using LorsaLia;
using Xunit;

namespace Tests
{
    public class QS4FaultDecodeTests
    {
        static List<object[]> Fault1(int code, int axis)
        {
            var rows = new List<object[]>();
            QS4FaultDecode.interpretFault1(code, axis, rows);
            return rows;
        }

        static string Function(int function, int opcode)
        {
            var rows = new List<object[]>();
            QS4FaultDecode.interpretFaultFunction("prog", function, opcode, 0, rows);
            Assert.Single(rows);
            // Function rows carry 1 in their first column and the text in their second.
            Assert.Equal(1, rows[0][0]);
            return (string)rows[0][1];
        }

        [Fact]
        public void Fault1DecodesKnownAndUnknownCodesOneRowEach()
        {
            var known = Fault1(12, 2);
            Assert.Single(known);
            // For code 12 on axis 2, the row's first column is 3.
            Assert.Equal(3, known[0][0]);
            Assert.Equal("MF_FOLLOWERR (12) - Following error limit reached", known[0][1]);
            // Unknown codes still give a row, with the number in parentheses.
            Assert.Equal("UNKNOWN (99)", Fault1(99, 0)[0][1]);
        }

        [Fact]
        public void FaultFunctionPicksTheOpcodeTableByFunction()
        {
            // Functions 2 and 3 use MSB opcode tables, 4 uses motion commands and 7 uses VFC; 6
            // reports the opcode as an access failure code; an unknown function gives empty info
            // and names its number. Opcode 0x212 prints in decimal as 530.
            Assert.Equal("[prog] [INFO:  (_ZERO), zero feedback position] [FUNCTION:  runMSB]  ", Function(2, 0x408));
            Assert.Equal("[prog] [INFO:  (_PUSHCI), ] [FUNCTION:  processMSB]  ", Function(3, 0x100));
            Assert.Equal("[prog] [INFO:  (UNKNOWN (530)), ] [FUNCTION:  processMSB]  ", Function(3, 0x212));
            Assert.Equal("[prog] [INFO:  (MOVE_ABS_TRAP), move at <maxvelocity> to <position> [using <acc>, <dec>]] [FUNCTION:  process_motion_command]  ", Function(4, 2));
            Assert.Equal("[prog] [INFO:  (VFC_RESET), reset] [FUNCTION:  processVFC]  ", Function(7, 13));
            Assert.Equal("[prog] [INFO:  (Remote register access from module's second Axis failed with code - 5), ] [FUNCTION:  DP_MGRTask_Axis2]  ", Function(6, 5));
            Assert.Equal("[prog] [INFO:  (), ] [FUNCTION:  UNKNOWN (42)]  ", Function(42, 1));
        }

        [Fact]
        public void NoFunctionAddsNothing()
        {
            var rows = new List<object[]>();
            // Function 0 appends nothing, whatever the opcode.
            QS4FaultDecode.interpretFaultFunction("prog", 0, 5, 0, rows);
            Assert.Empty(rows);
        }
    }
}
