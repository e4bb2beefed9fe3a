/*
 * Turns numeric fault reports for an axis into readable rows by matching the numbers against
 * private enums of fault codes, function identifiers and per-function opcode sets. interpretFault1
 * decodes one motion fault code. interpretFaultFunction first decodes which function reported the
 * fault, then reads the opcode with the table that belongs to that function: CMDS, VFC, MSBCODE,
 * or no table at all. Both methods are static and keep no state; the only thing they share is the
 * caller's collection, to which each call appends object arrays holding the one-based axis number
 * and a text. The calls can be made in any order, each adds at most one row, and only a
 * FUNCTION_NONE report adds nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorsaLia
{
    /// <summary>
    /// All members are static and every enum is private, so outside code never names a code
    /// constant. It passes raw Int32 values taken from a fault report and gets text back through
    /// the collection it supplies. The enums work only as lookup keys: each switch below casts a
    /// member to int and compares it with the incoming number. So the numeric value of every
    /// member, whether written out or implied by its position, is what ties a reported number to
    /// its name, and changing a value changes the decoding.
    /// </summary>
    public class QS4FaultDecode
    {
        ///<summary>
        ///CMDS = motion commands handled by process_motion_command
        ///</summary>
        private enum CMDS
        {
            /// <summary>
            /// CMDS values are written out as 0 through 13 and are compared with faultOpcode only
            /// when faultFunction is FUNCTION_process_motion_command, which is 4. Each
            /// absolute/incremental pair sits on an even/odd pair of numbers: MOVE_ABS_TRI 0 and
            /// MOVE_INC_TRI 1, MOVE_ABS_TRAP 2 and MOVE_INC_TRAP 3, and so on up to the time-trap
            /// pair at 6 and 7.
            /// </summary>
            MOVE_ABS_TRI = 0,
            MOVE_INC_TRI = 1,
            MOVE_ABS_TRAP = 2,
            MOVE_INC_TRAP = 3,
            MOVE_ABS_TRAP3 = 4,
            MOVE_INC_TRAP3 = 5,
            MOVE_ABS_TIME_TRAP = 6,
            MOVE_INC_TIME_TRAP = 7,
            /// <summary>
            /// The four SLEW members take 8 through 11 and lie between the time-trap pair and its
            /// _N variants, so the SLEW numbers do not follow the pairing pattern of the move
            /// commands around them.
            /// </summary>
            SLEW_BEGIN = 8,
            SLEW_END = 9,
            SLEW_ATIN = 10,
            SLEW_FOR = 11,
            /// <summary>
            /// The _N time-trap variants come after the SLEW members at 12 and 13 instead of beside
            /// 6 and 7. A new command added here must take 14 or above, because 14 currently
            /// decodes as UNKNOWN (14) and repeating any used number would give two equal case
            /// labels, which C# rejects at compile time.
            /// </summary>
            MOVE_ABS_TIME_TRAP_N = 12,
            MOVE_INC_TIME_TRAP_N = 13
        }

        ///<summary>
        ///FUNCTIONS = where this fault occured, generic indicates motion fault unrelated to any MSB command
        ///</summary>
        private enum FUNCTIONS
        {
            /// <summary>
            /// FUNCTIONS has no written values, so C# numbers its members by position from 0:
            /// FUNCTION_NONE 0, FGTick 1, runMSB 2, processMSB 3, process_motion_command 4,
            /// DP_MGRTask_Axis1 5, DP_MGRTask_Axis2 6, processVFC 7. Inserting or reordering a
            /// member renumbers every member after it and changes which table decodes the opcode
            /// for a given reported number.
            /// </summary>
            FUNCTION_NONE,
            FUNCTION_FGTick,
            FUNCTION_runMSB,
            FUNCTION_processMSB,
            FUNCTION_process_motion_command,
            /// <summary>
            /// The two DP_MGRTask members, 5 and 6, are the only functions whose opcode is shown as
            /// a raw decimal number inside a sentence instead of being looked up in one of the
            /// opcode enums.
            /// </summary>
            FUNCTION_DP_MGRTask_Axis1,
            FUNCTION_DP_MGRTask_Axis2,
            FUNCTION_processVFC
        }

        ///<summary>
        ///MSB ERROR CODES:
        ///this code defines the number passed when hardfault is called indicating a motion controller error has occured
        ///</summary>
        private enum MOTION_FAULTS
        {
            /// <summary>
            /// MOTION_FAULTS is also numbered by position from 0. Its 36 members cover 0 through
            /// 35, and interpretFault1 decodes exactly that range. Inserting a member anywhere but
            /// at the end shifts every later code by one, so a reported number would then print
            /// under a neighbouring name.
            /// </summary>
            MF_GENERICFAULT,
            MF_INVALIDTIME,        /* Negative or Zero 'time' specified in MOVE */
            MF_INVALIDVEL,        /* Negative or Zero 'velocity' specified in MOVE */
            MF_INVALIDACC,        /* Negative or Zero 'acc' specified in MOVE */
            MF_INVALIDDEC,        /* Negative or Zero 'dec' specified in MOVE */
            MF_INVALIDRATE,        /* Negative or Zero 'rate' specified in MOVE */
            MF_ONLYINBG,         /* QM command only allowed in BG MSB */
            MF_MOTIONACTIVE,     /* MOVE attempted while MOVE in progress */
            MF_UNIMPLEMENTED,    /* Unimplemented MSB statement */
            MF_WRONGMODE,        /* In wrong mode (positioning/tracking/slewing) */
            MF_FGMSBLIMIT,        /* FG MSB limit reached */
            MF_NOTINSLEW,        /* Not in SLEW mode */
            /// <summary>
            /// MF_FOLLOWERR is the thirteenth member, which gives it the value 12, and MF_NOTINSLEW
            /// just above it is 11; counting from MF_GENERICFAULT at 0 is the only way to find a
            /// code's number here.
            /// </summary>
            MF_FOLLOWERR,        /* Following error limit reached */
            MF_BADINPUTNO,        /* Invalid input number specified */
            MF_NOTENABLED,        /* Not enabled */
            MF_BADARGUMENT1,        /* Bad argument1/parameter */
            MF_INVALID_TBL_OP,    /* Invalid 'table' operation */
            MF_NOTINTRACK,        /* Not in 'tracking' mode */
            MF_CANTCONSUME,        /* Illegal state for 'consume' */
            MF_SESGMOVE_ERROR,    /* 'Segmented Move' error */
            MF_SESGMOVE_SIZE,        /* 'Segment size' error, too many */
            MF_NOCAMFILE,        /* Requested CAM file not found */
            MF_REMOTE_READ,        /* Read of controller register failed */
            MF_REMOTE_WRITE,        /* Write of controller register failed */
            MF_NOMSBFILE,        /* MSB file does not exist on flash disk */
            /// <summary>
            /// MF_BADARGUMENT2, 3 and 4 follow MF_NOMSBFILE, which is 24, so they are 25, 26 and
            /// 27. They are not numerically next to MF_BADARGUMENT1, which is 15.
            /// </summary>
            MF_BADARGUMENT2,        /* Bad argument2/parameter */
            MF_BADARGUMENT3,        /* Bad argument3/parameter */
            MF_BADARGUMENT4, /*          Bad argument4/parameter */
            MF_SDO_READ,        /* SDO EtherCAT read failed */
            MF_SDO_WRITE,        /* SDO EtherCAT write failed */
            MF_DRIVE_ERR_MSG,        /* Drive error caused fault, see log window */
            MF_ECAT_OFFLINE,        /* EtherCAT Master is offline */
            MF_DCSYNC,        /* DC Sync command failed */
            MF_INVALID_ECAT_MODE,    /* Attempted to execute MSB instruction while not in proper drive mode (cmode) */
            MF_STACK_ERROR,        /* MSB stack corrupted */
            /// <summary>
            /// MF_READONLY, the last member, is 35. A fault1 of 36 or more, or any negative value,
            /// matches no case in interpretFault1 and is reported as UNKNOWN with its number.
            /// </summary>
            MF_READONLY      /*              Attempted to write to a read only property or variable */
        }

        ///<summary>
        ///VFC_SETUP COMMANDS
        ///this is the code passed to the setup procedure when a VFC COMMAND is the "command"
        ///</summary>
        private enum VFC
        {

            /// <summary>
            /// VFC values are written out in three ranges: 1 to 29 in decimal, a block starting at
            /// 0x100 (256) for the VFC_TABLE_ names, and a block starting at 0x200 (512) for the
            /// VFC_GEAR_ and VFC_SM_ names along with a few others. No member is 0, so a
            /// faultOpcode of 0 under processVFC decodes as UNKNOWN (0).
            /// </summary>
            VFC_ABSTRI = 1,
            VFC_INCTRI = 2,
            VFC_ABSTRAP = 3,
            VFC_INCTRAP = 4,
            VFC_ABSTRAP3 = 5,
            VFC_INCTRAP3 = 6,
            VFC_ABSTIMETRAP = 7,
            VFC_INCTIMETRAP = 8,
            VFC_SLEWATIN = 9,
            VFC_SLEWFOR = 10,
            VFC_NEWENDPOSITION = 11,
            VFC_NEWENDPOSITION_RELATIVE = 12,
            VFC_RESET = 13,
            VFC_FUNCGEN = 14,
            VFC_SET_TPOS = 15,
            VFC_SET_FPOS = 16,
            VFC_OFFSET_POS = 17,
            VFC_DEFINE_PLS = 18,
            VFC_PLS_ON = 19,
            VFC_PLS_OFF = 20,

            /// <summary>
            /// The _N time-trap variants take 21 and 22, after VFC_PLS_OFF at 20. They are not
            /// beside VFC_ABSTIMETRAP at 7 and VFC_INCTIMETRAP at 8, so their order here, not their
            /// names, gives their numbers.
            /// </summary>
            VFC_ABSTIMETRAP_N = 21,
            VFC_INCTIMETRAP_N = 22,

            /// <summary>
            /// VFC_SET_SIMFBK through VFC_SET_LOOPPERIOD carry the run on to 29, so the range 1 to
            /// 29 has no gaps. The next free number in this block is 30, which currently decodes as
            /// UNKNOWN (30).
            /// </summary>
            VFC_SET_SIMFBK = 23,
            VFC_MOVE_MASTER = 24,
            VFC_SEEK_TPOS = 25,
            VFC_MOVE_MASTER_FOREVER = 26,
            VFC_MOVE_MASTER_RAMP = 27,
            VFC_MOVE_MASTER_FOREVER_RAMP = 28,
            VFC_SET_LOOPPERIOD = 29,

            /// <summary>
            /// The table block runs from 0x100 to 0x10A, which is 256 to 266 in decimal. Unknown
            /// opcodes are printed by concatenating the Int32, so they appear in decimal: 0x10B,
            /// the next value, would print as UNKNOWN (267), even though the members here are
            /// written in hex.
            /// </summary>
            VFC_TABLE_CLEAR = 0x100,
            VFC_TABLE_ADDPAIR = 0x101,
            VFC_TABLE_ADDSERIES = 0x102,
            VFC_TABLE_COMPUTE = 0x103,
            VFC_TABLE_START = 0x104,
            VFC_TABLE_START_CAM = 0x105,
            VFC_TABLE_STOP = 0x106,
            VFC_TABLE_LOADSERIES = 0x107,
            VFC_TABLE_LOADOFFSET = 0x108,
            VFC_TABLE_COPY = 0x109,
            VFC_TABLE_CONTINUE_CAM = 0x10A,

            /// <summary>
            /// The second block runs without gaps from 0x200 to 0x20E, which is 512 to 526.
            /// VFC_GEAR_AT must therefore arrive as faultOpcode 512 to match.
            /// </summary>
            VFC_GEAR_AT = 0x200,
            VFC_GEAR_AT_IN = 0x201,
            VFC_GEAR_FOR_IN = 0x202,
            VFC_GEAR_AT_IN_AFTER = 0x203,
            VFC_MOVESLAVE = 0x204,
            VFC_CON_MASTER = 0x205,
            VFC_CON_SLAVE = 0x206,
            VFC_DEFINE_PLS_EXTENDED = 0x207,

            /// <summary>
            /// VFC_SM_CLEAR at 0x208 (520) follows directly after VFC_DEFINE_PLS_EXTENDED at 0x207,
            /// so the VFC_SM_ names share the block with the gear members instead of starting a
            /// range of their own.
            /// </summary>
            VFC_SM_CLEAR = 0x208,
            VFC_SM_AD_USING = 0x209,
            VFC_SM_AD_FOR = 0x20A,
            VFC_SM_SLEW_UNTIL_POS = 0x20B,
            VFC_START_REL = 0x20C,

            /// <summary>
            /// VFC_GEAR_FOR_IN_AFTER (0x20D) and VFC_SM_STOP_AT_USING (0x20E) are declared after
            /// VFC_START_REL (0x20C), at the end of the block, so neither sits beside its related
            /// group; new members belong at 0x20F (527) or above.
            /// </summary>
            VFC_GEAR_FOR_IN_AFTER = 0x20D,
            VFC_SM_STOP_AT_USING = 0x20E,


        }


        ///<summary>
        ///MSB OP CODES:
        ///this defines where error occured, which function, and which MSB, and possibly the VFC or motion command being executed at the time
        ///</summary>
        private enum MSBCODE
        {
            /*
             * Push constant onto stack
             */
            _PUSHCI = 0x100,    /* constant integer */
            /// <summary>
            /// Together with _PUSHCI above it, this member opens MSBCODE, whose values are grouped
            /// by their high byte: 0x1xx for push, store and remote access, 0x2xx for compare,
            /// logic, arithmetic, table, common-bit and counter operations, 0x3xx for branches and
            /// waits, 0x4xx for commands, 0x5xx for most trap setup, and 0x6xx for the literal. A
            /// few members are declared away from their numeric group, so always read the hex
            /// value.
            /// </summary>
            _PUSHCL = 0x101,    /* constant long (32 bit) */
            _PUSHCF = 0x102,    /* constant float */
            _PUSHCD = 0x103,    /* constant double */
            _PUSHV = 0x104,     /* USER/COMMON/CONSTANT variable */
            _STORE = 0x105,     /* Store with implied cast*/
            _REM_READ = 0x106,  /* host read (previously DP_READ) */
            _REM_WRITE = 0x107, /* host write (previously DP_WRITE) */

            /*
             * Compare operations
             */
            _CMPEQ = 0x200,
            /// <summary>
            /// Together with _CMPEQ above, the comparison, logical and arithmetic members form one
            /// unbroken run from 0x200 to 0x211 (512 to 529), even though comment headings split
            /// them into three groups.
            /// </summary>
            _CMPNE = 0x201,
            _CMPLT = 0x202,
            _CMPGT = 0x203,
            _CMPLE = 0x204,

            _CMPGE = 0x205,

            /*
             * Logical operations
             */
            _LOR = 0x206,
            _LAND = 0x207,
            _LNOT = 0x208,
            _BOR = 0x209,
            _BAND = 0x20A,
            _BNOT = 0x20B,

            /*
             * Arithmetic operations
             */
            _ADD = 0x20C,
            _SUB = 0x20D,
            _MUL = 0x20E,
            _DIV = 0x20F,
            _NEG = 0x210,

            _MOD = 0x211,

            /*
             * Capture and Telemetry Operations
             */
            _TINPOS = 0x225,

            /*
             * Table Lookup Operations
             */
            _TBLN = 0x250,
            /// <summary>
            /// From _TBLX down to _WRITECTR_OFFSET no values are written, so each member is the
            /// previous one plus one: _TBLN 0x250, _TBLX 0x251, _TBLY 0x252, _CBIT 0x253, _CVAR
            /// 0x254, _STEPS 0x255, _ALTSTEP 0x256, _READCTR 0x257, _WRITECTR 0x258,
            /// _WRITECTR_OFFSET 0x259. Adding seven members to this chain would reach 0x260, the
            /// value of _SETCBIT, and the duplicate case label in interpretFaultFunction would not
            /// compile.
            /// </summary>
            _TBLX,
            _TBLY,

            /*
             * Common Bits/Variables
             */
            _CBIT,
            _CVAR,

            /*
             * Miscellanious things
             */
            _STEPS,
            _ALTSTEP,

            /*
             * Counter CTR
             */
            _READCTR,
            _WRITECTR,
            _WRITECTR_OFFSET,

            /*
             * commands
             */
            _SETCBIT = 0x260,
            /// <summary>
            /// _SETCBIT through _CHRATIO take 0x260 to 0x265. _CLRTRACKVARS then jumps to 0x280, so
            /// any opcode from 0x266 to 0x27F (614 to 639) falls to the UNKNOWN text.
            /// </summary>
            _SETCVAR = 0x261,

            _WAITCBIT = 0x262,
            _WAITCVAR_INRANGE = 0x263,
            _WAITCVAR_NOT_INRANGE = 0x264,

            _CHRATIO = 0x265,
            _CLRTRACKVARS = 0x280,



            /*
             * BRANCHING
             */
            _BR = 0x300,
            /// <summary>
            /// Branches take 0x300 to 0x302 and waits take 0x303 to 0x305 and 0x308. _ONTIM,
            /// declared further down under trap setup, is 0x307 and sits numerically among the
            /// waits. The value 0x306 belongs to no member and prints as UNKNOWN (774).
            /// </summary>
            _BRZ = 0x301,
            _BRNZ = 0x302,

            /*
             * Wait operations
             */
            _WAITRISE = 0x303,
            _WAITFALL = 0x304,
            _WAITIP = 0x305,

            _WAITCAP = 0x308,

            /*
             * COMMANDS
             */
            _START = 0x400,
            _END = 0x401,
            _ABORT = 0x402,
            /// <summary>
            /// _LOADMSB is 0x413 even though it is declared between _ABORT (0x402) and _STOP
            /// (0x403). Counting the members declared later, every value from 0x400 to 0x413 is
            /// taken, so a new command in this block needs 0x414 or above.
            /// </summary>
            _LOADMSB = 0x413,
            _STOP = 0x403,
            _DREN = 0x404,      /* Drive Enable */
            _DRDIS = 0x405,      /* Drive Disable */
            _SETM = 0x406,        /* Control Mode setup oper*/
            _DELAY = 0x407,        /* Delay */
            _ZERO = 0x408,        /* Set Following Error = 0 */
            _RELAX = 0x409,        /* Relax */

            _SETTIM = 0x411,
            _SETOUT = 0x40C,      /* Setout */
            _CLROUT = 0x40D,
            _PULSEOUT = 0x40E,     /* Pulseout <oper>, <oper> */

            /*
             * TRAP setup
             */
            _ONRISE1_2 = 0x505,
            /// <summary>
            /// The trap-setup members are spread over three blocks: _ONTIM at 0x307, _ONCAP and
            /// _ONPLS at 0x40F and 0x410, and the rest at 0x500, 0x501 and 0x504 to 0x507. The
            /// values 0x502 and 0x503 belong to no member.
            /// </summary>
            _ONFALL1_2 = 0x506,
            _ONFAULT1_2 = 0x507,
            _ONCAP = 0x40F,
            _ONPLS = 0x410,
            _ONTIM = 0x307,
            _ONRISE = 0x500,
            _ONFALL = 0x501,
            _ONFAULT = 0x504,


            /// <summary>
            /// _DLIT at 0x601 is the only member in the 0x6xx block; 0x600 prints as UNKNOWN
            /// (1536).
            /// </summary>
            _DLIT = 0x601,     /* Floating Point literal (double) constant */


            /// <summary>
            /// _SETCAPWIN (0x412), _SETMS (0x40A) and _SETCAP (0x40B) are declared last, but their
            /// values fill holes in the 0x4xx command block. Checking for a free number means
            /// scanning the whole enum, not only one group.
            /// </summary>
            _SETCAPWIN = 0x412,
            _SETMS = 0x40A,
            _SETCAP = 0x40B

        }


        ///<summary>
        ///SUBSTATES when running a MSB program many things can take time initiating a wait state during another substate begins to execute
        ///this value is logged when an error occurs to help you recall what commands may have been executing that caused / or at least may be relavent
        ///</summary>
        private enum MSBSUBSTATE
        {

            /*
             * WAIT substates
             */
            DEFAULT = 0,
            WAIT_INPOS = 1,
            WAITIRISE = 2,
            WAITIFALL = 3,
            WAITZERO = 4,
            WAITRELAX = 5,
            DELAY = 6,
            WAITENABLE = 7,
            WAITDISABLE = 8,
            WAITKILL = 9,
            WAITCOMPLETE = 10,
            WAITZERORUNV = 11,
            WAIT_SET_TPOS = 12,
            WAIT_SET_FPOS = 13,
            WAIT_OFFSET_POS = 14,

            WAIT_CBIT_TRUE = 15,
            WAIT_CBIT_FALSE = 16,

            WAIT_CVAR_INRANGE = 17,
            WAIT_CVAR_NOT_INRANGE = 18,

            WAIT_SIGNAL = 19,
            WAITRATIOADJUSTED = 20,    // for dual-loop

            WAITGEARAT = 21,

            WAIT_CAPTURE = 22,
            WAIT_CAMTABLELOAD = 23,         // load of cam table via ethercat
            WAIT_MSBFILELOAD = 24,         // load of msb file via ethercat

            WAIT_DP_READ = 25,          // wait for RPC to start
            WAIT_DP_READ_COMPLETED = 26,
            WAIT_DP_WRITE = 27,

            WAIT_SDO_READ = 28,         // wait for RPC to start
            WAIT_SDO_READ_COMPLETED = 29,
            WAIT_SDO_WRITE = 30,           // wait to do write

            WAIT_DCSYNC = 31,

            WAIT_SLEWING_BEGIN = 32,    // wait for state to become TRACKING_SLINIT, not running aux substate

            WAIT_PRESPLINE_BEGIN = 33,    // wait for state to become TRACKING_PRESPLINE, not running aux substate

            WAIT_PRECAM_BEGIN = 34,    // wait for state to become TRACKING_PRECAM, not running aux substate

            WAIT_SEGMENT_BEGIN = 35,   //wait for state to become TRACKING_SESGMOV, not running aux substate

            WAIT_DP_WRITE_COMPLETED = 36     // for dual-loop
        }



        ///<summary>
        ///interpretFault1
        ///adds the one-based axis number and a description of the motion fault code to faults
        ///</summary>
        public static void interpretFault1(Int32 fault1, Int32 axis, ICollection<object[]> faults)
        {
            // axis is a value parameter, so adding 1 here changes only the local copy and not the
            // caller's variable; the row therefore shows axis 0 as 1. Every path through the
            // switch adds exactly one two-element row, axis first and text second. For example,
            // axis 0 with fault1 31 adds [1, "MF_ECAT_OFFLINE (31) - EtherCAT Master is offline"].
            // A null faults collection makes the Add call throw a NullReferenceException.
            axis = axis + 1;
            // The case labels are MOTION_FAULTS members cast to int, which makes them compile-time
            // constants. Matching therefore depends entirely on the positional numbering of that
            // enum, and the order of the cases has no effect on the result.
            switch (fault1)
            {
                // Every case builds the same shape of text: the member name, fault1 in decimal
                // inside parentheses, a spaced dash, then a fixed description. The printed number
                // comes from fault1 itself, so it always equals the value that matched the case.
                case ((int)MOTION_FAULTS.MF_GENERICFAULT):
                    faults.Add(new object[] { axis, "MF_GENERICFAULT (" + fault1 + ") - Generic Motion Fault" });
                    break;
                case ((int)MOTION_FAULTS.MF_INVALIDTIME):        /* Negative or Zero 'time' specified in MOVE */
                    faults.Add(new object[] { axis, "MF_INVALIDTIME (" + fault1 + ") - Negative or Zero 'time' specified in MOVE" });
                    break;
                case ((int)MOTION_FAULTS.MF_INVALIDVEL):        /* Negative or Zero 'velocity' specified in MOVE */
                    faults.Add(new object[] { axis, "MF_INVALIDVEL (" + fault1 + ") - Negative or Zero 'velocity' specified in MOVE" });
                    break;
                case ((int)MOTION_FAULTS.MF_INVALIDACC):        /* Negative or Zero 'acc' specified in MOVE */
                    faults.Add(new object[] { axis, "MF_INVALIDACC (" + fault1 + ") - Negative or Zero 'acc' specified in MOVE" });
                    break;
                case ((int)MOTION_FAULTS.MF_INVALIDDEC):        /* Negative or Zero 'dec' specified in MOVE */
                    faults.Add(new object[] { axis, "MF_INVALIDDEC (" + fault1 + ") - Negative or Zero 'dec' specified in MOVE" });
                    break;
                case ((int)MOTION_FAULTS.MF_INVALIDRATE):        /* Negative or Zero 'rate' specified in MOVE */
                    faults.Add(new object[] { axis, "MF_INVALIDRATE (" + fault1 + ") - Negative or Zero 'rate' specified in MOVE" });
                    break;
                case ((int)MOTION_FAULTS.MF_ONLYINBG):         /* QM command only allowed in BG MSB */
                    faults.Add(new object[] { axis, "MF_ONLYINBG (" + fault1 + ") - QM command only allowed in BG MSB" });
                    break;
                case ((int)MOTION_FAULTS.MF_MOTIONACTIVE):     /* MOVE attempted while MOVE in progress */
                    faults.Add(new object[] { axis, "MF_MOTIONACTIVE (" + fault1 + ") - MOVE attempted while MOVE in progress" });
                    break;
                case ((int)MOTION_FAULTS.MF_UNIMPLEMENTED):    /* Unimplemented MSB statement */
                    faults.Add(new object[] { axis, "MF_UNIMPLEMENTED (" + fault1 + ") - Unimplemented MSB statement" });
                    break;
                case ((int)MOTION_FAULTS.MF_WRONGMODE):        /* In wrong mode (positioning/tracking/slewing) */
                    faults.Add(new object[] { axis, "MF_WRONGMODE (" + fault1 + ") - In wrong mode (positioning/tracking/slewing)" });
                    break;
                case ((int)MOTION_FAULTS.MF_FGMSBLIMIT):        /* FG MSB limit reached */
                    faults.Add(new object[] { axis, "MF_FGMSBLIMIT (" + fault1 + ") - FG MSB limit reached" });
                    break;
                case ((int)MOTION_FAULTS.MF_NOTINSLEW):        /* Not in SLEW mode */
                    faults.Add(new object[] { axis, "MF_NOTINSLEW (" + fault1 + ") - Not in SLEW mode" });
                    break;
                case ((int)MOTION_FAULTS.MF_FOLLOWERR):        /* Following error limit reached */
                    faults.Add(new object[] { axis, "MF_FOLLOWERR (" + fault1 + ") - Following error limit reached" });
                    break;
                case ((int)MOTION_FAULTS.MF_BADINPUTNO):        /* Invalid input number specified */
                    faults.Add(new object[] { axis, "MF_BADINPUTNO (" + fault1 + ") - Invalid input number specified" });
                    break;
                case ((int)MOTION_FAULTS.MF_NOTENABLED):        /* Not enabled */
                    faults.Add(new object[] { axis, "MF_NOTENABLED (" + fault1 + ") - Not enabled" });
                    break;
                case ((int)MOTION_FAULTS.MF_BADARGUMENT1):        /* Bad argument1/parameter */
                    faults.Add(new object[] { axis, "MF_BADARGUMENT1 (" + fault1 + ") - Bad argument1/parameter" });
                    break;
                case ((int)MOTION_FAULTS.MF_INVALID_TBL_OP):    /* Invalid 'table' operation */
                    faults.Add(new object[] { axis, "MF_INVALID_TBL_OP (" + fault1 + ") - Invalid 'table' operation" });
                    break;
                case ((int)MOTION_FAULTS.MF_NOTINTRACK):        /* Not in 'tracking' mode */
                    faults.Add(new object[] { axis, "MF_NOTINTRACK (" + fault1 + ") - Not in 'tracking' mode" });
                    break;
                case ((int)MOTION_FAULTS.MF_CANTCONSUME):        /* Illegal state for 'consume' */
                    faults.Add(new object[] { axis, "MF_CANTCONSUME (" + fault1 + ") - Illegal state for 'consume'" });
                    break;
                case ((int)MOTION_FAULTS.MF_SESGMOVE_ERROR):    /* 'Segmented Move' error */
                    faults.Add(new object[] { axis, "MF_SESGMOVE_ERROR (" + fault1 + ") - 'Segmented Move' error" });
                    break;
                case ((int)MOTION_FAULTS.MF_SESGMOVE_SIZE):        /* 'Segment size' error, too many */
                    faults.Add(new object[] { axis, "MF_SESGMOVE_SIZE (" + fault1 + ") - 'Segment size' error, too many" });
                    break;
                case ((int)MOTION_FAULTS.MF_NOCAMFILE):        /* Requested CAM file not found */
                    faults.Add(new object[] { axis, "MF_NOCAMFILE (" + fault1 + ") - Requested CAM file not found" });
                    break;
                case ((int)MOTION_FAULTS.MF_REMOTE_READ):        /* Read of controller register failed */
                    faults.Add(new object[] { axis, "MF_REMOTE_READ (" + fault1 + ") - Read of controller register failed" });
                    break;
                case ((int)MOTION_FAULTS.MF_REMOTE_WRITE):        /* Write of controller register failed */
                    faults.Add(new object[] { axis, "MF_REMOTE_WRITE (" + fault1 + ") - Write of controller register failed" });
                    break;
                case ((int)MOTION_FAULTS.MF_NOMSBFILE):        /* MSB file does not exist on flash disk */
                    faults.Add(new object[] { axis, "MF_NOMSBFILE (" + fault1 + ") - MSB file does not exist on flash disk" });
                    break;
                case ((int)MOTION_FAULTS.MF_BADARGUMENT2):        /* Bad argument2/parameter */
                    faults.Add(new object[] { axis, "MF_BADARGUMENT2 (" + fault1 + ") - Bad argument2/parameter" });
                    break;
                case ((int)MOTION_FAULTS.MF_BADARGUMENT3):        /* Bad argument3/parameter */
                    faults.Add(new object[] { axis, "MF_BADARGUMENT3 (" + fault1 + ") - Bad argument3/parameter" });
                    break;
                case ((int)MOTION_FAULTS.MF_BADARGUMENT4):        /* Bad argument4/parameter */
                    faults.Add(new object[] { axis, "MF_BADARGUMENT4 (" + fault1 + ") - Bad argument4/parameter" });
                    break;
                case ((int)MOTION_FAULTS.MF_SDO_READ):        /* SDO EtherCAT read failed */
                    faults.Add(new object[] { axis, "MF_SDO_READ (" + fault1 + ") - SDO EtherCAT read failed" });
                    break;
                case ((int)MOTION_FAULTS.MF_SDO_WRITE):        /* SDO EtherCAT write failed */
                    faults.Add(new object[] { axis, "MF_SDO_WRITE (" + fault1 + ") - SDO EtherCAT write failed" });
                    break;
                case ((int)MOTION_FAULTS.MF_DRIVE_ERR_MSG):        /* Drive error caused fault, see log window */
                    faults.Add(new object[] { axis, "MF_DRIVE_ERR_MSG (" + fault1 + ") - Drive error caused fault, see log window" });
                    break;
                // With fault1 31 and an incoming axis of 2, this branch adds [3, "MF_ECAT_OFFLINE
                // (31) - EtherCAT Master is offline"].
                case ((int)MOTION_FAULTS.MF_ECAT_OFFLINE):        /* EtherCAT Master is offline */
                    faults.Add(new object[] { axis, "MF_ECAT_OFFLINE (" + fault1 + ") - EtherCAT Master is offline" });
                    break;
                case ((int)MOTION_FAULTS.MF_DCSYNC):        /* DC Sync command failed */
                    faults.Add(new object[] { axis, "MF_DCSYNC (" + fault1 + ") - DC Sync command failed" });
                    break;
                case ((int)MOTION_FAULTS.MF_INVALID_ECAT_MODE):        /* Attempted to execute MSB instruction while not in proper drive mode (cmode) */
                    faults.Add(new object[] { axis, "MF_INVALID_ECAT_MODE (" + fault1 + ") - Attempted to execute MSB instruction while not in proper drive mode (cmode)" });
                    break;
                case ((int)MOTION_FAULTS.MF_STACK_ERROR):        /* MSB stack corrupted */
                    faults.Add(new object[] { axis, "MF_STACK_ERROR (" + fault1 + ") - MSB stack corrupted" });
                    break;
                case ((int)MOTION_FAULTS.MF_READONLY):              /* Attempted to write to a read only property or variable */
                    faults.Add(new object[] { axis, "MF_READONLY (" + fault1 + ") - Attempted to write to a read only property or variable" });
                    break;
                // Numbers outside 0 to 35 end here. They get only the word UNKNOWN and the number,
                // with no dash or description; fault1 -1 with axis 0 adds [1, "UNKNOWN (-1)"].
                default:
                    faults.Add(new object[] { axis, "UNKNOWN (" + fault1 + ")" });
                    break;
            }
        }

        ///<summary>
        ///interpretFaultFunction
        ///adds the one-based axis number and a description of the faulting function and opcode to faults
        ///</summary>
        public static void interpretFaultFunction(String resultMSB, Int32 faultFunction, Int32 faultOpcode, Int32 axis, ICollection<object[]> faults)
        {
            // The three parts start empty, and each branch below fills only the parts it knows.
            // The final Add joins all three no matter what, so an unfilled part appears as nothing
            // between its delimiters instead of causing an error.
            String msbFunction = "";
            String msbOpcode = "";
            String msbOpcodeHelp = "";
            // The function number decides how faultOpcode is read, so one opcode number has
            // different meanings. Opcode 2 is MOVE_ABS_TRAP under function 4 and VFC_INCTRI under
            // function 7, but it is UNKNOWN (2) under functions 2 and 3, because the lowest
            // MSBCODE value is 0x100.
            switch (faultFunction)
            {
                // FUNCTION_NONE (0) is the only value that returns without adding a row. Any other
                // number, including an unrecognized one, still produces a row, so after a 0 the
                // caller's collection is unchanged.
                case ((int)FUNCTIONS.FUNCTION_NONE):
                    return;
                // For FGTick only the function name is set. faultOpcode is not shown, so the row
                // contains "(), " in its INFO part.
                case ((int)FUNCTIONS.FUNCTION_FGTick):
                    msbFunction = "FGTick";
                    break;
                // Here faultOpcode is printed raw inside the sentence and no help text is set. A
                // code of -3 produces "failed with code - -3", because the sentence already ends
                // with a dash before the number is appended.
                case ((int)FUNCTIONS.FUNCTION_DP_MGRTask_Axis1):
                    msbFunction = "DP_MGRTask_Axis1";
                    msbOpcode = "Remote register access from module's first Axis failed with code - " + faultOpcode;
                    break;
                // The words "first" and "second" Axis come from which function member matched. The
                // axis number at the front of the row still comes from the axis argument, so the
                // two are not checked against each other.
                case ((int)FUNCTIONS.FUNCTION_DP_MGRTask_Axis2):
                    msbFunction = "DP_MGRTask_Axis2";
                    msbOpcode = "Remote register access from module's second Axis failed with code - " + faultOpcode;
                    break;
                case ((int)FUNCTIONS.FUNCTION_process_motion_command):
                    msbFunction = "process_motion_command";
                    // The opcode is looked up in CMDS, and each known command sets both its name
                    // and a usage pattern for the help text. Cases are listed by name, not by
                    // value, and their order does not affect the result.
                    switch (faultOpcode)
                    {
                        case ((int)CMDS.MOVE_ABS_TIME_TRAP):
                            msbOpcode = "MOVE_ABS_TIME_TRAP";
                            msbOpcodeHelp = "move in <time> to <position>";
                            break;
                        // MOVE_ABS_TIME_TRAP_N is 12, so faultFunction 4 with faultOpcode 12 gives
                        // the INFO part "(MOVE_ABS_TIME_TRAP_N), move in <time> to <position> mode
                        // <n>".
                        case ((int)CMDS.MOVE_ABS_TIME_TRAP_N):
                            msbOpcode = "MOVE_ABS_TIME_TRAP_N";
                            msbOpcodeHelp = "move in <time> to <position> mode <n>";
                            break;
                        case ((int)CMDS.MOVE_ABS_TRAP):
                            msbOpcode = "MOVE_ABS_TRAP";
                            msbOpcodeHelp = "move at <maxvelocity> to <position> [using <acc>, <dec>]";
                            break;
                        case ((int)CMDS.MOVE_ABS_TRAP3):
                            msbOpcode = "MOVE_ABS_TRAP3";
                            msbOpcodeHelp = "move trap to <position> using <rate>";
                            break;
                        case ((int)CMDS.MOVE_ABS_TRI):
                            msbOpcode = "MOVE_ABS_TRI";
                            msbOpcodeHelp = "move to <position> [using <acc>, <dec>]";
                            break;
                        case ((int)CMDS.MOVE_INC_TIME_TRAP):
                            msbOpcode = "MOVE_INC_TIME_TRAP";
                            msbOpcodeHelp = "move in <time> for <displacement>";
                            break;
                        case ((int)CMDS.MOVE_INC_TIME_TRAP_N):
                            msbOpcode = "MOVE_INC_TIME_TRAP_N";
                            msbOpcodeHelp = "move in <time> for <displacement> mode <n>";
                            break;
                        case ((int)CMDS.MOVE_INC_TRAP):
                            msbOpcode = "MOVE_INC_TRAP";
                            msbOpcodeHelp = "move at <maxvelocity> for <displacement> [using <acc>, <dec>]";
                            break;
                        case ((int)CMDS.MOVE_INC_TRAP3):
                            msbOpcode = "MOVE_INC_TRAP3";
                            msbOpcodeHelp = "move trap for <displacement> using <rate>";
                            break;
                        case ((int)CMDS.MOVE_INC_TRI):
                            msbOpcode = "MOVE_INC_TRI";
                            msbOpcodeHelp = "move for <displacement> [using <acc>, <dec>]";
                            break;
                        case ((int)CMDS.SLEW_ATIN):
                            msbOpcode = "SLEW_ATIN";
                            msbOpcodeHelp = "slew at <velocity> in <time>";
                            break;
                        case ((int)CMDS.SLEW_BEGIN):
                            msbOpcode = "SLEW_BEGIN";
                            msbOpcodeHelp = "slew begin";
                            break;
                        case ((int)CMDS.SLEW_END):
                            msbOpcode = "SLEW_END";
                            msbOpcodeHelp = "slew end";
                            break;
                        case ((int)CMDS.SLEW_FOR):
                            msbOpcode = "SLEW_FOR";
                            msbOpcodeHelp = "slew for <displacement>";
                            break;
                        // An opcode outside 0 to 13, such as 14, still keeps the function name
                        // process_motion_command but shows "UNKNOWN (14)" with empty help text.
                        default:
                            msbOpcode = "UNKNOWN (" + faultOpcode + ")";
                            break;
                    }
                    break;
                case ((int)FUNCTIONS.FUNCTION_processVFC):
                    msbFunction = "processVFC";
                    // Under processVFC the opcode is read as a VFC value. Because that enum has
                    // three separate ranges, an opcode between them, such as 30 or 255, reaches
                    // the default case below.
                    switch (faultOpcode)
                    {
                        case ((int)VFC.VFC_ABSTIMETRAP):
                            msbOpcode = "VFC_ABSTIMETRAP";
                            msbOpcodeHelp = "move in <time> to <position>";
                            break;
                        case ((int)VFC.VFC_ABSTIMETRAP_N):
                            msbOpcode = "VFC_ABSTIMETRAP_N";
                            msbOpcodeHelp = "move in <time> to <position> mode <n>";
                            break;
                        case ((int)VFC.VFC_ABSTRAP):
                            msbOpcode = "VFC_ABSTRAP";
                            msbOpcodeHelp = "move at <maxvelocity> to <position> [using <acc>, <dec>]";
                            break;
                        case ((int)VFC.VFC_ABSTRAP3):
                            msbOpcode = "VFC_ABSTRAP3";
                            msbOpcodeHelp = "move trap to <position> using <rate>";
                            break;
                        case ((int)VFC.VFC_ABSTRI):
                            msbOpcode = "VFC_ABSTRI";
                            msbOpcodeHelp = "move to <position> [using <acc>, <dec>]";
                            break;
                        case ((int)VFC.VFC_CON_MASTER):
                            msbOpcode = "VFC_CON_MASTER";
                            msbOpcodeHelp = "set master <source>";
                            break;
                        case ((int)VFC.VFC_CON_SLAVE):
                            msbOpcode = "VFC_CON_SLAVE";
                            msbOpcodeHelp = "set slave <source>";
                            break;
                        case ((int)VFC.VFC_DEFINE_PLS):
                            msbOpcode = "VFC_DEFINE_PLS";
                            msbOpcodeHelp = "pls <output> using <reference> <definitions>";
                            break;
                        case ((int)VFC.VFC_DEFINE_PLS_EXTENDED):
                            msbOpcode = "VFC_DEFINE_PLS_EXTENDED";
                            msbOpcodeHelp = "pls <output> using <reference> <definitions>";
                            break;
                        case ((int)VFC.VFC_FUNCGEN):
                            msbOpcode = "VFC_FUNCGEN";
                            msbOpcodeHelp = "generate output <output> rate <freq>";
                            break;
                        // VFC_GEAR_AT matches only when faultOpcode is 512, the decimal form of
                        // 0x200.
                        case ((int)VFC.VFC_GEAR_AT):
                            msbOpcode = "VFC_GEAR_AT";
                            msbOpcodeHelp = "gear at <num> : <denom>";
                            break;
                        case ((int)VFC.VFC_GEAR_AT_IN):
                            msbOpcode = "VFC_GEAR_AT_IN";
                            msbOpcodeHelp = "gear at <num> : <denom> in <counts>";
                            break;
                        case ((int)VFC.VFC_GEAR_AT_IN_AFTER):
                            msbOpcode = "VFC_GEAR_AT_IN_AFTER";
                            msbOpcodeHelp = "gear at <num> : <denom> in <counts> after <acounts>";
                            break;
                        case ((int)VFC.VFC_GEAR_FOR_IN):
                            msbOpcode = "VFC_GEAR_FOR_IN";
                            msbOpcodeHelp = "gear for <slavecounts> in <mastercounts>";
                            break;
                        case ((int)VFC.VFC_GEAR_FOR_IN_AFTER):
                            msbOpcode = "VFC_GEAR_FOR_IN_AFTER";
                            msbOpcodeHelp = "gear for <slavecounts> in <mastercounts> after <acounts>";
                            break;
                        case ((int)VFC.VFC_INCTIMETRAP):
                            msbOpcode = "VFC_INCTIMETRAP";
                            msbOpcodeHelp = "move in <time> for <displacement>";
                            break;
                        case ((int)VFC.VFC_INCTIMETRAP_N):
                            msbOpcode = "VFC_INCTIMETRAP_N";
                            msbOpcodeHelp = "move in <time> for <displacement> mode <n>";
                            break;
                        case ((int)VFC.VFC_INCTRAP):
                            msbOpcode = "VFC_INCTRAP";
                            msbOpcodeHelp = "move at <maxvelocity> for <displacement> [using <acc>, <dec>]";
                            break;
                        case ((int)VFC.VFC_INCTRAP3):
                            msbOpcode = "VFC_INCTRAP3";
                            msbOpcodeHelp = "move trap for <displacement> using <rate>";
                            break;
                        case ((int)VFC.VFC_INCTRI):
                            msbOpcode = "VFC_INCTRI";
                            msbOpcodeHelp = "move for <displacement> [using <acc>, <dec>]";
                            break;
                        case ((int)VFC.VFC_MOVE_MASTER):
                            msbOpcode = "VFC_MOVE_MASTER";
                            msbOpcodeHelp = "move master at <rate> for <limit>";
                            break;
                        case ((int)VFC.VFC_MOVE_MASTER_FOREVER):
                            msbOpcode = "VFC_MOVE_MASTER_FOREVER";
                            msbOpcodeHelp = "move master at <rate> forever";
                            break;
                        case ((int)VFC.VFC_MOVE_MASTER_FOREVER_RAMP):
                            msbOpcode = "VFC_MOVE_MASTER_FOREVER_RAMP";
                            msbOpcodeHelp = "move master at <rate> forever using <ramp>";
                            break;
                        case ((int)VFC.VFC_MOVE_MASTER_RAMP):
                            msbOpcode = "VFC_MOVE_MASTER_RAMP";
                            msbOpcodeHelp = "move master at <rate> for <limit> using <ramp>";
                            break;
                        case ((int)VFC.VFC_MOVESLAVE):
                            msbOpcode = "VFC_MOVESLAVE";
                            msbOpcodeHelp = "offset slave by <?> in <?>";
                            break;
                        case ((int)VFC.VFC_NEWENDPOSITION):
                            msbOpcode = "VFC_NEWENDPOSITION";
                            msbOpcodeHelp = "new endposition <position> using <rate>";
                            break;
                        case ((int)VFC.VFC_NEWENDPOSITION_RELATIVE):
                            msbOpcode = "VFC_NEWENDPOSITION_RELATIVE";
                            msbOpcodeHelp = "new endposition relative <displacement> using <rate>";
                            break;
                        case ((int)VFC.VFC_OFFSET_POS):
                            msbOpcode = "VFC_OFFSET_POS";
                            msbOpcodeHelp = "offset position [counts] <?>";
                            break;
                        case ((int)VFC.VFC_PLS_OFF):
                            msbOpcode = "VFC_PLS_OFF";
                            msbOpcodeHelp = "pls <?> off";
                            break;
                        case ((int)VFC.VFC_PLS_ON):
                            msbOpcode = "VFC_PLS_ON";
                            msbOpcodeHelp = "pls <?> on";
                            break;
                        case ((int)VFC.VFC_RESET):
                            msbOpcode = "VFC_RESET";
                            msbOpcodeHelp = "reset";
                            break;
                        // This case sets no help text, so msbOpcodeHelp stays empty and the INFO
                        // part ends in "(VFC_SEEK_TPOS), ]".
                        case ((int)VFC.VFC_SEEK_TPOS):
                            msbOpcode = "VFC_SEEK_TPOS";
                            break;
                        case ((int)VFC.VFC_SET_FPOS):
                            msbOpcode = "VFC_SET_FPOS";
                            msbOpcodeHelp = "set feedback position [counts] <?>";
                            break;
                        case ((int)VFC.VFC_SET_LOOPPERIOD):
                            msbOpcode = "VFC_SET_LOOPPERIOD";
                            msbOpcodeHelp = "set loopperiod <?>";
                            break;
                        case ((int)VFC.VFC_SET_SIMFBK):
                            msbOpcode = "VFC_SET_SIMFBK";
                            msbOpcodeHelp = "set simulated feedback <on/off>";
                            break;
                        case ((int)VFC.VFC_SET_TPOS):
                            msbOpcode = "VFC_SET_TPOS";
                            msbOpcodeHelp = "set target position [counts] <?>";
                            break;
                        case ((int)VFC.VFC_SLEWATIN):
                            msbOpcode = "VFC_SLEWATIN";
                            msbOpcodeHelp = "slew at <velocity> in <time>";
                            break;
                        case ((int)VFC.VFC_SLEWFOR):
                            msbOpcode = "VFC_SLEWFOR";
                            msbOpcodeHelp = "slew for <displacement>";
                            break;
                        case ((int)VFC.VFC_SM_AD_FOR):
                            msbOpcode = "VFC_SM_AD_FOR";
                            msbOpcodeHelp = "segmove <table> accdec to <vel> for <displacement>";
                            break;
                        case ((int)VFC.VFC_SM_AD_USING):
                            msbOpcode = "VFC_SM_AD_USING";
                            msbOpcodeHelp = "segmove <table> accdec to <vel> using <rate>";
                            break;
                        case ((int)VFC.VFC_SM_CLEAR):
                            msbOpcode = "VFC_SM_CLEAR";
                            msbOpcodeHelp = "segmove <table> clear";
                            break;
                        case ((int)VFC.VFC_SM_SLEW_UNTIL_POS):
                            msbOpcode = "VFC_SM_SLEW_UNTIL_POS";
                            msbOpcodeHelp = "segmove <table> slew until <position";
                            break;
                        case ((int)VFC.VFC_SM_STOP_AT_USING):
                            msbOpcode = "VFC_SM_STOP_AT_USING";
                            msbOpcodeHelp = "segmove <table> stop at <position> using <rate>";
                            break;
                        case ((int)VFC.VFC_START_REL):
                            msbOpcode = "VFC_START_REL";
                            msbOpcodeHelp = "segmove <table> start relative";
                            break;
                        case ((int)VFC.VFC_TABLE_ADDPAIR):
                            msbOpcode = "VFC_TABLE_ADDPAIR";
                            msbOpcodeHelp = "table <table> addpair <x>, <y>";
                            break;
                        case ((int)VFC.VFC_TABLE_ADDSERIES):
                            msbOpcode = "VFC_TABLE_ADDSERIES";
                            msbOpcodeHelp = "table <table> addseries <pairs>";
                            break;
                        // VFC_TABLE_CLEAR is 0x100, so this case needs faultOpcode 256; the other
                        // table cases follow at 257 to 266.
                        case ((int)VFC.VFC_TABLE_CLEAR):
                            msbOpcode = "VFC_TABLE_CLEAR";
                            msbOpcodeHelp = "table <table> clear";
                            break;
                        case ((int)VFC.VFC_TABLE_COMPUTE):
                            msbOpcode = "VFC_TABLE_COMPUTE";
                            msbOpcodeHelp = "table <table> precompute";
                            break;
                        case ((int)VFC.VFC_TABLE_CONTINUE_CAM):
                            msbOpcode = "VFC_TABLE_CONTINUE_CAM";
                            msbOpcodeHelp = "table <table> continue";
                            break;
                        case ((int)VFC.VFC_TABLE_COPY):
                            msbOpcode = "VFC_TABLE_COPY";
                            msbOpcodeHelp = "table <table> copy from <rowOffset1> to table <table> <rowOffset2> <numRows>";
                            break;
                        case ((int)VFC.VFC_TABLE_LOADOFFSET):
                            msbOpcode = "VFC_TABLE_LOADOFFSET";
                            msbOpcodeHelp = "table <table> loadoffset <rowOffsetFile>, <numPairs>, <rowOffsetTable>";
                            break;
                        case ((int)VFC.VFC_TABLE_LOADSERIES):
                            msbOpcode = "VFC_TABLE_LOADSERIES";
                            msbOpcodeHelp = "table <table> loadseries <source> <fileNumber>";
                            break;
                        case ((int)VFC.VFC_TABLE_START):
                            msbOpcode = "VFC_TABLE_START";
                            msbOpcodeHelp = "table <table> start <imethod> <tscale>, <rpsscale>, <repeatcount>";
                            break;
                        case ((int)VFC.VFC_TABLE_START_CAM):
                            msbOpcode = "VFC_TABLE_START_CAM";
                            msbOpcodeHelp = "table <table> start <imethod> cam <tscale>, <rpsscale>, <repeatcount>";
                            break;
                        case ((int)VFC.VFC_TABLE_STOP):
                            msbOpcode = "VFC_TABLE_STOP";
                            msbOpcodeHelp = "stop table";
                            break;
                        // Values such as 0, 30 or 267 land here and print in decimal, for example
                        // "UNKNOWN (267)", with empty help text.
                        default:
                            msbOpcode = "UNKNOWN (" + faultOpcode + ")";
                            break;
                    }
                    break;
                // runMSB (2) and processMSB (3) share one case body and one MSBCODE lookup. The
                // check below only chooses which function name to print, so a given opcode decodes
                // the same way for both.
                case ((int)FUNCTIONS.FUNCTION_runMSB):
                case ((int)FUNCTIONS.FUNCTION_processMSB):
                    if (faultFunction == ((int)FUNCTIONS.FUNCTION_processMSB))
                    {
                        msbFunction = "processMSB";
                    }
                    else
                    {
                        msbFunction = "runMSB";
                    }
                    // Many stack, compare, logical and arithmetic opcodes set only a name and no
                    // help text, which leaves msbOpcodeHelp empty. Those rows show, for example,
                    // "(_ADD), ]".
                    switch (faultOpcode)
                    {
                        case ((int)MSBCODE._ABORT):
                            msbOpcode = "_ABORT";
                            msbOpcodeHelp = "abort";
                            break;
                        case ((int)MSBCODE._ADD):
                            msbOpcode = "_ADD";
                            break;
                        case ((int)MSBCODE._ALTSTEP):
                            msbOpcode = "_ALTSTEP";
                            msbOpcodeHelp = "generate alternate <on/off>";
                            break;
                        case ((int)MSBCODE._BAND):
                            msbOpcode = "_BAND";
                            break;
                        case ((int)MSBCODE._BNOT):
                            msbOpcode = "_BNOT";
                            break;
                        case ((int)MSBCODE._BOR):
                            msbOpcode = "_BOR";
                            break;
                        case ((int)MSBCODE._BR):
                            msbOpcode = "_BR";
                            break;
                        case ((int)MSBCODE._BRNZ):
                            msbOpcode = "_BRNZ";
                            break;
                        case ((int)MSBCODE._BRZ):
                            msbOpcode = "_BRZ";
                            break;
                        case ((int)MSBCODE._CBIT):
                            msbOpcode = "_CBIT";
                            break;
                        case ((int)MSBCODE._CHRATIO):
                            msbOpcode = "_CHRATIO";
                            msbOpcodeHelp = "new ratio <?> in <?>";
                            break;
                        case ((int)MSBCODE._CLROUT):
                            msbOpcode = "_CLROUT";
                            msbOpcodeHelp = "clrout <?>, <?>";
                            break;
                        case ((int)MSBCODE._CLRTRACKVARS):
                            msbOpcode = "_CLRTRACKVARS";
                            msbOpcodeHelp = "zero <master/slave> counters";
                            break;
                        case ((int)MSBCODE._CMPEQ):
                            msbOpcode = "_CMPEQ";
                            break;
                        case ((int)MSBCODE._CMPGE):
                            msbOpcode = "_CMPGE";
                            break;
                        case ((int)MSBCODE._CMPGT):
                            msbOpcode = "_CMPGT";
                            break;
                        case ((int)MSBCODE._CMPLE):
                            msbOpcode = "_CMPLE";
                            break;
                        case ((int)MSBCODE._CMPLT):
                            msbOpcode = "_CMPLT";
                            break;
                        case ((int)MSBCODE._CMPNE):
                            msbOpcode = "_CMPNE";
                            break;
                        case ((int)MSBCODE._CVAR):
                            msbOpcode = "_CVAR";
                            break;
                        case ((int)MSBCODE._DELAY):
                            msbOpcode = "_DELAY";
                            msbOpcodeHelp = "delay <?> ms;";
                            break;
                        case ((int)MSBCODE._DIV):
                            msbOpcode = "_DIV";
                            break;
                        case ((int)MSBCODE._DLIT):
                            msbOpcode = "_DLIT";
                            break;
                        case ((int)MSBCODE._DRDIS):
                            msbOpcode = "_DRDIS";
                            msbOpcodeHelp = "drive disable";
                            break;
                        case ((int)MSBCODE._DREN):
                            msbOpcode = "_DREN";
                            msbOpcodeHelp = "drive enable";
                            break;
                        case ((int)MSBCODE._END):
                            msbOpcode = "_END";
                            msbOpcodeHelp = "end";
                            break;
                        case ((int)MSBCODE._LAND):
                            msbOpcode = "_LAND";
                            break;
                        case ((int)MSBCODE._LNOT):
                            msbOpcode = "_LNOT";
                            break;
                        // _LOADMSB is 0x413, so it arrives as faultOpcode 1043. Its help text
                        // names the three arguments separated by commas.
                        case ((int)MSBCODE._LOADMSB):
                            msbOpcode = "_LOADMSB";
                            msbOpcodeHelp = "loadmsb <msb>, <FG/BG>, <ram/flash>";
                            break;
                        case ((int)MSBCODE._LOR):
                            msbOpcode = "_LOR";
                            break;
                        case ((int)MSBCODE._MOD):
                            msbOpcode = "_MOD";
                            break;
                        case ((int)MSBCODE._MUL):
                            msbOpcode = "_MUL";
                            break;
                        case ((int)MSBCODE._NEG):
                            msbOpcode = "_NEG";
                            break;
                        case ((int)MSBCODE._ONCAP):
                            msbOpcode = "_ONCAP";
                            msbOpcodeHelp = "on capture <ignore/start/goto> ...";
                            break;
                        case ((int)MSBCODE._ONFALL):
                            msbOpcode = "_ONFALL";
                            msbOpcodeHelp = "on fallof <?> ignore";
                            break;
                        case ((int)MSBCODE._ONFALL1_2):
                            msbOpcode = "_ONFALL1_2";
                            msbOpcodeHelp = "on fallof <?> <start/goto> ...";
                            break;
                        case ((int)MSBCODE._ONFAULT):
                            msbOpcode = "_ONFAULT";
                            msbOpcodeHelp = "on hardfault ignore";
                            break;
                        case ((int)MSBCODE._ONFAULT1_2):
                            msbOpcode = "_ONFAULT1_2";
                            msbOpcodeHelp = "on hardfault <start/goto> ...";
                            break;
                        case ((int)MSBCODE._ONPLS):
                            msbOpcode = "_ONPLS";
                            msbOpcodeHelp = "on pls <ignore/start/goto> ...";
                            break;
                        case ((int)MSBCODE._ONRISE):
                            msbOpcode = "_ONRISE";
                            msbOpcodeHelp = "on riseof <?> ignore";
                            break;
                        case ((int)MSBCODE._ONRISE1_2):
                            msbOpcode = "_ONRISE1_2";
                            msbOpcodeHelp = "on riseof <?> <start/goto> ...";
                            break;
                        case ((int)MSBCODE._ONTIM):
                            msbOpcode = "_ONTIM";
                            msbOpcodeHelp = "on timeout <ignore/start/goto> ...";
                            break;
                        case ((int)MSBCODE._PULSEOUT):
                            msbOpcode = "_PULSEOUT";
                            msbOpcodeHelp = "pulse <?> for <?>";
                            break;
                        case ((int)MSBCODE._PUSHCD):
                            msbOpcode = "_PUSHCD";
                            break;
                        case ((int)MSBCODE._PUSHCF):
                            msbOpcode = "_PUSHCF";
                            break;
                        case ((int)MSBCODE._PUSHCI):
                            msbOpcode = "_PUSHCI";
                            break;
                        case ((int)MSBCODE._PUSHCL):
                            msbOpcode = "_PUSHCL";
                            break;
                        case ((int)MSBCODE._PUSHV):
                            msbOpcode = "_PUSHV";
                            break;
                        case ((int)MSBCODE._READCTR):
                            msbOpcode = "_READCTR";
                            break;
                        case ((int)MSBCODE._RELAX):
                            msbOpcode = "_RELAX";
                            msbOpcodeHelp = "zero following error";
                            break;
                        case ((int)MSBCODE._REM_READ):
                            msbOpcode = "_REM_READ";
                            msbOpcodeHelp = "host read <?>, <?>";
                            break;
                        case ((int)MSBCODE._REM_WRITE):
                            msbOpcode = "_REM_WRITE";
                            msbOpcodeHelp = "host write <?>, <?>";
                            break;
                        case ((int)MSBCODE._SETCAP):
                            msbOpcode = "_SETCAP";
                            msbOpcodeHelp = "set capture <rise/fall/edge> of input <?> [gate input <on/off>]";
                            break;
                        case ((int)MSBCODE._SETCAPWIN):
                            msbOpcode = "_SETCAPWIN";
                            msbOpcodeHelp = "set capwin range <?>, <?> using <?> [arm]";
                            break;
                        case ((int)MSBCODE._SETCBIT):
                            msbOpcode = "_SETCBIT";
                            msbOpcodeHelp = "set common bit <?> <true/false>";
                            break;
                        case ((int)MSBCODE._SETCVAR):
                            msbOpcode = "_SETCVAR";
                            msbOpcodeHelp = "set common var <?> <?>";
                            break;
                        case ((int)MSBCODE._SETM):
                            msbOpcode = "_SETM";
                            msbOpcodeHelp = "set mode <tracking/position> OR slew <begin/end>";
                            break;
                        case ((int)MSBCODE._SETMS):
                            msbOpcode = "_SETMS";
                            msbOpcodeHelp = "set master <?> [using global]";
                            break;
                        case ((int)MSBCODE._SETOUT):
                            msbOpcode = "_SETOUT";
                            msbOpcodeHelp = "setout <?>, <?>";
                            break;
                        case ((int)MSBCODE._SETTIM):
                            msbOpcode = "_SETTIM";
                            msbOpcodeHelp = "set timeout <?>";
                            break;
                        case ((int)MSBCODE._START):
                            msbOpcode = "_START";
                            msbOpcodeHelp = "start <msb> <FG/BG>";
                            break;
                        case ((int)MSBCODE._STEPS):
                            msbOpcode = "_STEPS";
                            msbOpcodeHelp = "generate <n> steps on <pair>";
                            break;
                        case ((int)MSBCODE._STOP):
                            msbOpcode = "_STOP";
                            msbOpcodeHelp = "stop [slewed using <?>]";
                            break;
                        case ((int)MSBCODE._STORE):
                            msbOpcode = "_STORE";
                            break;
                        case ((int)MSBCODE._SUB):
                            msbOpcode = "_SUB";
                            break;
                        // _TBLN, _TBLX and _TBLY match 0x250, 0x251 and 0x252, which is 592, 593
                        // and 594. The last two get those values only from the implicit numbering
                        // in MSBCODE.
                        case ((int)MSBCODE._TBLN):
                            msbOpcode = "_TBLN";
                            break;
                        case ((int)MSBCODE._TBLX):
                            msbOpcode = "_TBLX";
                            break;
                        case ((int)MSBCODE._TBLY):
                            msbOpcode = "_TBLY";
                            break;
                        case ((int)MSBCODE._TINPOS):
                            msbOpcode = "_TINPOS";
                            break;
                        case ((int)MSBCODE._WAITCAP):
                            msbOpcode = "_WAITCAP";
                            msbOpcodeHelp = "wait capture [if limit exceeds <?> goto <?>]";
                            break;
                        case ((int)MSBCODE._WAITCBIT):
                            msbOpcode = "_WAITCBIT";
                            msbOpcodeHelp = "wait common bit <?>";
                            break;
                        case ((int)MSBCODE._WAITCVAR_INRANGE):
                            msbOpcode = "_WAITCVAR_INRANGE";
                            msbOpcodeHelp = "wait common var <?> <range>";
                            break;
                        case ((int)MSBCODE._WAITCVAR_NOT_INRANGE):
                            msbOpcode = "_WAITCVAR_NOT_INRANGE";
                            msbOpcodeHelp = "wait common var <?> <range>";
                            break;
                        case ((int)MSBCODE._WAITFALL):
                            msbOpcode = "_WAITFALL";
                            msbOpcodeHelp = "wait for fall of <?>";
                            break;
                        case ((int)MSBCODE._WAITIP):
                            msbOpcode = "_WAITIP";
                            msbOpcodeHelp = "wait for in position";
                            break;
                        case ((int)MSBCODE._WAITRISE):
                            msbOpcode = "_WAITRISE";
                            msbOpcodeHelp = "wait for rise of <?>";
                            break;
                        case ((int)MSBCODE._WRITECTR):
                            msbOpcode = "_WRITECTR";
                            msbOpcodeHelp = "ctr = <?>";
                            break;
                        case ((int)MSBCODE._WRITECTR_OFFSET):
                            msbOpcode = "_WRITECTR_OFFSET";
                            msbOpcodeHelp = "ctr -= <?>";
                            break;
                        case ((int)MSBCODE._ZERO):
                            msbOpcode = "_ZERO";
                            msbOpcodeHelp = "zero feedback position";
                            break;
                        // Opcodes with no MSBCODE member fall here, for example 0x306, which
                        // prints "UNKNOWN (774)" with the runMSB or processMSB name still shown.
                        default:
                            msbOpcode = "UNKNOWN (" + faultOpcode + ")";
                            break;
                    }
                    break;
                // An unrecognized function number, such as 8, sets only msbFunction to "UNKNOWN
                // (8)". The opcode and help stay empty, and a row is still added.
                default:
                    msbFunction = "UNKNOWN (" + faultFunction + ")";
                    break;
            }
            // The one-based axis is computed inline here, because unlike interpretFault1 this
            // method does not reassign axis. The text uses bracketed sections with two spaces
            // after "INFO:" and "FUNCTION:" and two trailing spaces. A null resultMSB joins as
            // empty text under C# string concatenation, giving "[]". For example, resultMSB "A",
            // function 4, opcode 2, axis 0 adds [1, "[A] [INFO:  (MOVE_ABS_TRAP), move at
            // <maxvelocity> to <position> [using <acc>, <dec>]] [FUNCTION:
            // process_motion_command]  "].
            faults.Add(new object[] { axis + 1, "[" + resultMSB + "] [INFO:  (" + msbOpcode + "), " + msbOpcodeHelp + "] [FUNCTION:  " + msbFunction + "]  " });
        }
    }
}
