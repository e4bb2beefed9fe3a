/*
 * Fixes the integer ids that tag each parsed step statement, grouped in numeric bands: plain and
 * motion commands below 100, steps with a form from 100 up, and block statements from 210. The ids
 * are compared and offset as plain numbers, as the counter note shows, so renumbering one changes
 * the statement it stands for and a new id belongs in the band of its kind.
 */
namespace QuickBuilder.QS
{
    /// <summary>
    /// Statement ids of the step language, as the parser puts them in SData.id and the translator
    /// switches on them. Ids of 100 and up have a form in QS4Steps.xml (qs4step/@id); 210-215 own
    /// nested statements. QSCRIPT and SFC4_CALLR must stay below SFC4_CALL, SFC4_CALLSR above it.
    /// </summary>
    public static class Q4
    {
        public const int SFC4_SEP = 1;
        public const int SFC4_CSEP = 2;
        public const int SFC_BYPASS = 3;
        /// <summary>
        /// The four Galil command ids run 4 to 7: MC adds 1 to the base 4 and BC adds 2, so BC_MC,
        /// at 7, carries both.
        /// </summary>
        public const int SFC4_START_GALIL_COMMAND = 4;
        public const int SFC4_START_GALIL_MC_COMMAND = 5;
        public const int SFC4_START_GALIL_BC_COMMAND = 6;
        public const int SFC4_START_GALIL_BC_MC_COMMAND = 7;
        public const int SFC4_ROTATE = 10;
        public const int SFC4_SHIFT = 11;
        // up to reset in this order: the parser adds the word's index to SFC4_COUNTERUP
        public const int SFC4_COUNTERUP = 20;
        public const int SFC4_COUNTERDOWN = 21;
        public const int SFC4_COUNTERENABLE = 22;
        public const int SFC4_COUNTERDISABLE = 23;
        public const int SFC4_COUNTERRESET = 24;
        public const int SFC4_COUNTERSTART = 25;
        /// <summary>
        /// The motion ids 30 to 37 sit below 100, so none of them has a form; 160 to 162 are the
        /// motion ids that do.
        /// </summary>
        public const int SFC4_START_MOTION = 30;
        public const int SFC4_RTURN_MOTION = 31;
        public const int SFC4_PROFILE_SERVO_POSITION = 32;
        public const int SFC4_PROFILE_OFF_POSITION = 33;
        public const int SFC4_PROFILE_DEADBAND_POSITION = 34;
        public const int SFC4_PROFILE_TENSION_POSITION = 35;
        public const int SFC4_MOTION_WAIT = 36;
        public const int SFC4_START_IPM_SB = 37;

        /// <summary>
        /// The band from 100 has gaps at 110-119 free of none, 124-129, 139 and 145-159, which keep
        /// the 130s group and the 140s group apart from their neighbours.
        /// </summary>
        public const int SFC4_ASSIGN = 100;
        public const int SFC4_ADD_ASSIGN = 101;
        public const int SFC4_SUB_ASSIGN = 102;
        public const int SFC4_ASSIGN_INDIRECT = 103;
        public const int SFC4_STORE = 104;
        public const int SFC4_SET = 105;
        public const int SFC4_SETBIT = 106;
        public const int SFC4_CLRBIT = 107;
        public const int SFC4_SETEBIT = 108;
        public const int SFC4_CLREBIT = 109;
        public const int SFC4_GOTO = 110;
        public const int SFC4_IF_GOTO = 111;
        public const int SFC4_WHEN_GOTO = 112;
        public const int SFC4_DELAY = 113;
        public const int SFC4_TIMEOUT = 114;
        public const int SFC4_BREAK = 115;
        public const int SFC4_CONTINUE = 116;
        public const int SFC4_DONE = 117;
        public const int SFC4_SCRIPT = 118;
        public const int SFC4_SCRIPT_VAR = 119;
        public const int QSCRIPT = 120;
        /// <summary>
        /// CALLR, CALL and CALLSR are consecutive, so an id put between them would land on one side
        /// of SFC4_CALL or the other.
        /// </summary>
        public const int SFC4_CALLR = 121;
        public const int SFC4_CALL = 122;
        public const int SFC4_CALLSR = 123;
        public const int SFC4_DO = 130;
        public const int SFC4_STARTR = 131;
        public const int SFC4_CALLW = 132;
        public const int SFC4_CALLS = 133;
        public const int SFC4_DOPUL = 134;
        public const int SFC4_DOPULS = 135;
        public const int SFC4_DOJOIN = 136;
        public const int SFC4_START = 137;
        public const int SFC4_JOIN = 138;
        public const int SFC4_CANCEL = 140;
        public const int SFC4_CANCELALL = 141;
        public const int SFC4_CANCELOTHERTASKS = 142;
        public const int SFC4_ENABLE = 143;
        public const int SFC4_DISABLE = 144;
        public const int SFC4_SEARCH_AND_HOME_MOTION = 160;
        public const int SFC4_ZERO_MOTION = 161;
        public const int SFC4_TURN_MOTION = 162;

        /// <summary>
        /// REPEAT_UNTIL (212) and REPEAT (215) are separate ids, as are FOR (213) and FORBY (214),
        /// so each block form is told apart by id alone.
        /// </summary>
        public const int SFC4_IF_THEN = 210;
        public const int SFC4_IF_THEN_ELSE = 211;
        public const int SFC4_REPEAT_UNTIL = 212;
        public const int SFC4_FOR = 213;
        public const int SFC4_FORBY = 214;
        public const int SFC4_REPEAT = 215;
    }
}
