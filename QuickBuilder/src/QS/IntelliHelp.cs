/*
 * Drives code completion in a syntax editor for two script dialects: a task language and a
 * motion-block language ("MSB"), with isMSB choosing between them. The class holds fixed tables of
 * commands with their descriptions. handleIntelliPrompt is called once per keystroke and walks the
 * editor's tokens backwards from the caret, keeping state in the intelli_* fields from one call to
 * the next. An identifier typed on one keystroke becomes the base token, and a later "." uses it
 * to fill the shared member list with commands, project tasks, steps, functions, events, resources
 * or properties. The other public methods refill that same member list for sub-commands and axis
 * property groups, and clearInteliState resets the shared state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using ActiproSoftware.SyntaxEditor;
using QuickBuilder.ProjectResources;
using QuickBuilder.Project;
using Northwoods.Go;
using QuickBuilder.SFC;

namespace QuickBuilder.QS
{
    // IntelliPrompt
    public class IntelliHelp
    {
        /// <summary>
        /// Set once in the constructor. Inside handleIntelliPrompt, the loop variable p at the PID
        /// branch is a QS4Property and hides this field there.
        /// </summary>
        readonly PopupInfo p;

        /// <summary>
        /// True after a "." has opened a member list. While it is set, later identifiers, constants
        /// and reserved words count as the partial text typed after the dot, not as a new base
        /// token.
        /// </summary>
        public Boolean  intelli_puncActive;
        /// <summary>
        /// Partial text typed after the dot. Its length sets where the popup starts and how many
        /// characters the chosen item replaces: with the caret at 20 and "Ax" typed, the list is
        /// shown at 18 with length 2.
        /// </summary>
        public string   intelli_extToken;
        /// <summary>
        /// Word before the dot, or "?" when a question mark was typed. It is kept between
        /// keystrokes, so the "." keystroke reads the value stored by an earlier one.
        /// </summary>
        public string   intelli_baseToken;
        /// <summary>
        /// Set to true whenever a dot list opens. It is set to false only when the list holds the
        /// members of one named PID or axis, or by addMotionGroupMenu outside MSB mode. The field
        /// is public so the caller can read it.
        /// </summary>
        public bool     intelli_eraseBase;
        /// <summary>
        /// Set by addMotionPropertyMenu and cleared by addMotionGroupMenu and clearInteliState. It
        /// marks that the group list is showing and the property list has not been opened yet.
        /// </summary>
        public bool     intelli_propertyActive;
        /// <summary>
        /// Makes sure the first space inside a multi-word command clears intelli_extToken only
        /// once. Later spaces leave the text alone until addSubCommandMenu or clearInteliState
        /// reset this flag.
        /// </summary>
        Boolean intelli_subCommandStarted;
        /// <summary>
        /// Only ever reset to "" within this class.
        /// </summary>
        public string intelli_baseSubCommand;
        /// <summary>
        /// Caret start offset minus the base token's length, so it points at the first character of
        /// the base token or of "?".
        /// </summary>
        public int intelli_baseTokenStartOffset;
        /// <summary>
        /// True after "?." has opened the command list. isCommand exposes it, and the whitespace
        /// case needs it to keep multi-word commands open.
        /// </summary>
        Boolean intelli_command;
        /// <summary>
        /// Items built once in the constructor from the commandsQS table and copied into the member
        /// list on each "?." in the task language.
        /// </summary>
        ArrayList IntelliPrompt_CommandsQS;
        /// <summary>
        /// Items built once from commandsQM, used the same way when isMSB is true.
        /// </summary>
        ArrayList IntelliPrompt_CommandsQM;
        /// <summary>
        /// Editor whose member list, document and selection every method here reads or changes.
        /// </summary>
        SyntaxEditor editor;

       
        //command list QS section
        string[,] commandsQS = {
            {"begin task." , "Start another task in parallel"},
            {"break;" , "Exit loop"},                       
            {"call func." , "Invoke a subroutine"},   
            {"cancel all tasks;" , "Cancel all tasks"},    
            {"cancel other tasks;" , "Cancel all tasks but this one"},   
            {"cancel var." , "Cancel the task whose handle is in a variable"},    
            {"clrbit <#> var." , "Clear the designated bit in the variable"},
            {"continue;" , "Branch back to the top of the loop and increment itinerator"},   
            {"delay <#> ms;" , "Delay desired milliseconds"},                               
            {"disable event event." , "Disable the desired event"},                          
            {"do task." , "Start one or more tasks and wait until completed before continue execution"},
            {"done;" , "Done with task, stop execution, allow 'do' parent task to continue"},
            {"enable event event." , "Enable an event to monitor condition"},
            {"for var. = <#> to <#> repeat { };" , "Loop the desired number of itinerations, yielding after each cycle"},                  
            {"goto step." , "Branch to the desired step"},  
            {"if " , "if commands"},  
            {"repeat { } until expression;" , "Repeat statements until an expression is false, always does first pass"},  
            {"return;" , "Return from subroutine"},  
            {"set dout." , "Set an output ON or OFF"},  
            {"setbit <#> var." , "Set the designated bit in the variable"},   
            {"start axis. msb. <FG/BG>;" , "Start an MSB on the specified axis"}, 
            {"stop axis. slewed;" , "Stop the axis slewed"},
            {"stop axis." , "Stop the specified axis"},
            {"store var. to var." , "Store a variable to another variable"},
            {"store <expression> to var." , "Store result of an expression to another variable"},
            {"when <expression> goto step." , "When expression is true branch to a step"},
            {"while <expression> repeat { };" , "While an expression is true repeat the statements, yielding after each cycle"}
        };

        //command list QS section for "if" only
        string[,] commandsQS_IF = {
            {"<expression> goto step." , "Test expression and if true branch to step"}, 
            {"<expression> then <statement>;" , "Test expression and if true execute statement"},  
            {"<expression> then { };" , "Test expression and if true execute statements"},  
            {"<expression> then { } else { };" , "Test expression and if true execute statements else alternate statements"},  
            {"<expression> then { } else if <expression> then { } else { };" , "Test expression and if true execute statements else test alternate expressions"}  
        };

        //command list QM section
        string[,] commandsQM = {
                {"clrout <outputlist>;" , "Sets one or more outputs to the 'off' state"},  
                {"delay <#> ms;" , "Delay desired milliseconds"},  
                {"drive disable;" , "Disables the drive associated with this MSB, thereby inhibiting motion from occuring"},  
                {"drive enable;" , "Enables the drive associated with this MSB, thereby allowing motion to occur"},  
                {"end;" , "Ends the current MSB"},  
                {"end and start msb. <FG/BG>;" , "Ends the current MSB and starts another"},  
                {"if <expression> then var. = <expression>;" , "If true, the expression is evaluated and variable is set to the resulting value. \nIf false, MSB program flow continues at the next MSB statement."},  
                {"gear " , "Gear commands"},  
                {"generate" , "Generate commands"},  
                {"goto <label>;" , "Branch to the desired label, [labelname]"},  
                {"host " , "Host commands"},  
                {"move " , "Move commands"},  
                {"new endposition <position> using <rate>;" , "Modifies the end position for the active move command, absolute.  If there is no active move, then this statement is effectively ignored"},  
                {"new endposition relative <displacement> using <rate>;" , "Modifies the end position for the active move command, relative.  If there is no active move, then this statement is effectively ignored"},  
                {"offset " , "Offset commands"},  
                {"on <asyncevent> <asynchandler>;" , "When event occurs (riseof, fallof, hardfault, capture, pls, or timeout) invoke the handler (ignore, start, goto)"},  
                {"pls " , "PLS commands"},  
                {"pulse <output> for <n>;" , "Causes the specified output to pulse on for the specified duration"},
                {"reset;" , "Reset axis faults"}, 
                {"segmove " , "Segment Move commands"}, 
                {"slew " , "Slew commands"},
                {"set " , "Set commands"},
                {"setout <ouputlist>;" , "Sets one or more outputs to the 'on' state"},
                {"start msb. <FG/BG>;" , "Start an MSB"},
                {"stop;" , "Stop the axis immediately"},
                {"stop slewed;" , "Stop the axis slewed"},
                {"stop table;" , "Stop spline or CAM motion, not slewed"},
                {"table " , "Table commands"},
                {"virtual rate <#> limit <#>;" , "Moves the virtual encoder by changing its position at the specified rate for a certain number of generated pulses (specified by limit)."},
                {"wait " , "Wait commands"},
                {"zero " , "Zero commands"}
        };

        //command list QM "wait" section
        string[,] commandsQM_WAIT = {
            {"capture if limit of <masterlimit> goto [label];" , "waits for the capture and arms the capture input"},  
            {"common bit <number> <state>;" , "waits until the specified “common bit” is at the desired state"},  
            {"common var <number> <range>;" , "waits until the specified “common state variable” is within/outside the given range"},  
            {"for in position;" , "temporarily stops the execution of the active MSB until the target generator has reached its final value and the position error, perr is within the programmed in-position window"},  
            {"for <transition> of <input/condition>;" , "MSB will not continue execution until the transition occurs – unless there was a condition specified and the condition evaluated to true"},  
            {"master <counts>;" , "waits until the specified number of master encoder counts has been consumed"},  
            {"slave <counts>;" , "waits until the specified number of axis (slave, target-position) counts has been generated"},  
            {"until <condition>;" , "waits for until the specified condition is true"}  
        };

        //command list QM "table" section
        string[,] commandsQM_TABLE = {
            {"<n> addpair <xexp>, <yexp>;" , "Adds a point pair to a table"},  
            {"<n> addseries <x1>, <y1> : <x2>, y2> ...;" , "Adds constant point pairs to a table"},  
            {"<n> clear;" , "Clears a table of all its rows/points"},  
            {"<n> continue;" , "Continues a cam table that was stopped by the ‘stop table’ command"},              
            {"<n> copy from <rowOffset1> to table <m>, <rowOffset2>, <numRows>;" , "Allows one table to be copy or appended to another table"},  
            {"<n> loadoffset <rowOffsetFile>, <numPairs>, <rowOffsetTable>;" , "Sets the offsets to be used by a ‘loadseries' table command, defaults are 0"},              
            {"<n> loadseries <source>, <fileNumber>;" , "Requests a cam file be transferred from the controllers file system"},  
            {"<n> precompute;" , "Prepares a table for use by a spline/CAM motion"},  
            {"<n> start <imethod> <tscale>, <rpscale>, <repeatcount>;" , "Starts spline motion using the specified table"},  
            {"<n> start <imethod> cam <tscale>, <rpscale>, <repeatcount>;" , "Starts CAM motion using the specified table"}          
        };

        //command list QM "zero" section
        string[,] commandsQM_ZERO = {
            {"feedback position;" , "Zeros the feedback position, but maintains following error"},  
            {"following error;" , "Zeros the feedback position and target position, thereby removing any following error"},    
            {"target position;" , "Zeros the target position, but maintains following error.  Operates the same as zero feedback position, but is more readable in stepper mode."},
            {"<masslv> counters;" , "Atomically zeros the temporary master or slave counters."}
        };

        //command list QM "host" section
        string[,] commandsQM_HOST = {
            {"read <var>, <reg>;" , "Read a register in the controller and copy to a local variable."},             
            {"read <var>, <reg>, <row>, <col>;" , "Read a variant register in the controller and copy to a local variable."},             
            {"write <var>, <reg>;" , "Write a register in the controller and copy to a local variable."},             
            {"write <var>, <reg>, <row>, <col>;" , "Write a variant register in the controller and copy to a local variable."}                         
        };

        //command list QM "offset" section
        string[,] commandsQM_OFFSET = {
            {"slave by <slavecounts> in <time>;" , "Offsets the position (and therefore phase) of the axis such that a slavecounts correction (the offset) occurs over a period of time."},  
            {"position <value>;" , "Modifies the target and feedback positions simultaneously by adding the specified offset, in user units, to both."},  
            {"position counts <vcounts>;" , "Modifies the target and feedback positions simultaneously by adding the specified offset, in feedback counts, to both."}  
        };

        //command list QM "set" section
        string[,] commandsQM_SET = {
            {"capture <transition> of input <input> gate input <gateinput> <gatestate>;" , "Initializes the parameters to be used for all captures on this axis.  Gate input parameters are optional"},  
            {"capwin range <start>, <end> using <reference> arm;" , "Initializes a window to be monitored for valid captures to occur, anything outside this window is considered invalid and ignored. Arm is optional."}, 
            {"common bit <number> <state>;" , "Sets the specified 'common bit' to the given state."},              
            {"common var <number> <value>;" , "Sets the specified 'common state variable' to the given value."},              
            {"target position <value>;" , "Sets the target position to a specific absolute <value>, in user units."},  
            {"feedback position <value>;" , "Sets the feedback position to a specific absolute <value>, in user units."},  
            {"feedback position counts <vcounts>;" , "Sets the feedback position to a specific absolute <vcounts>, in counts."},  
            {"target position counts <vcounts>;" , "Sets the feedback position to a specific absolute <vcounts>, in counts."},              
            {"loopperiod <value>;" , "Sets motion interrupt loop period."},              
            {"master <source> using global;" , "Sets the source of the axis master encoder. 'using global' is optional and makes public"},  
            {"mode positioning;" , "Sets the operating mode of the axis to positioning."}, 
            {"mode tracking;" , "Sets the operating mode of the axis to tracking."}, 
            {"timeout <ticks>;" , "Initializes a private msb timer which is decremented on every tick if the ‘on timeout’ command is active. To disable execute an ‘on timeout ignore’ command."}             
        };

        //command list QM "slew" section
        string[,] commandsQM_SLEW = {
            {"at <velocity> in <time>;" , "Alters the current slew velocity.  The velocity is changed smoothly over the specified time."},  
            {"begin;" , "Changes the operating mode of the axis to slewing."}, 
            {"end;" , "Changes the operating mode of the axis to positioning."}, 
            {"for <displacement>;" , "Alters the current slew velocity over time (to a slew velocity of 0.0) such that some displacement is consumed."}             
        };

        //command list QM "generate" section
        string[,] commandsQM_GENERATE = {
            {"alternate <on/off>;",  "Some cards allow a third-axis to be controlled by temporarily outputting step and direction pulses on TB1 pin 22 (step) and TB2 pin 22 (direction)."}, 
            {"output <output> rate <freq>;",  "Begins or ends generation of pulses using a specific output."}, 
            {"<n> steps on <pair>;",  "Generates step and direction pulses on the specified step and direction pair."}             
        };

        //command list QM "pls" section
        string[,] commandsQM_PLS = {
            {"<output> <on/off>;",  "Enables/disables the pls functionality initialized for a particular output with the PLS Define statement."}, 
            {"<output> using <reference> <definitions>;",  "Defines or redefines a PLS (software-based programmable limit switch) associated with a given output."}         
        };

        //command list QM "segmove" section
        string[,] commandsQM_SEGMOVE = {
            {"<table> clear;",  "Clears segmented table."}, 
            {"<table> accdec to <vel> using <rate>;",  "Add an acc/dec segment from the current velocity to the new <vel> at the specified <rate>."}, 
            {"<table> accdec to <vel> for <displacement>;",  "Add an acc/dec segment from the current velocity to the new <vel> over some <displacement>."}, 
            {"<table> slew until <position>;",  "Add a constant velocity segment until  reaching some specified <position>."}, 
            {"<table> start relative;",  "Starts a relative segmented move – a “zero feedback position” occurs automatically upon executing this command."}, 
            {"<table> stop at <position> using <rate>;",  "Stops segmented motion at absolute position using rate."}             
        };

        //command list QM "gear" section
        string[,] commandsQM_GEAR = {
            {"at <numerator> : <denominator>;",  "Instantaneously changes the gear ratio of the slaved axis to the specified values."}, 
            {"at <numerator> : <denominator> in <counts>;",  "Changes the gear ratio of the slaved axis to the specified values over some number of master counts."}, 
            {"at <numerator> : <denominator> in <counts> after <acounts>;",  "Changes the gear ratio of the slaved axis to the specified values over some number of master counts, delays <acounts>."}, 
            {"for <slavecounts> in <mastercounts>;",  "Temporarily modifies the gear ratio of the slave axis such that a slavecounts correction (offset) occurs over a master-feedback displacement of mastercounts."}, 
            {"for <slavecounts> in <mastercounts> after <acounts>;",  "Temporarily modifies the gear ratio of the slave axis such that a slavecounts correction (offset) occurs over a master-feedback displacement of mastercounts, delays <acounts>."}             
        };

        //command list QM "Move" section
        string[,] commandsQM_MOVE = {
            {"at <maxvelocity> for <displacement> using <acc>, <dec>;",  @"Generates a trapezoidal move for a specified displacement. Using optional"}, 
            {"at <maxvelocity> to <position> using <acc>, <dec>;",  @"Generates a trapezoidal move to the specified end position. Using optional"}, 
            {"for <displacement> using <acc>, <dec>;",  @"Generates a triangular move for a specified displacement. Using optional"}, 
            {"in <time> for <displacement> mode <n>;",  @"Generates a 1/3-1/3-1/3 trapezoidal move for a specified displacement in the specified time."}, 
            {"in <time> to <position> mode <n>;",  @"Generates a 1/3-1/3-1/3 trapezoidal move to the specified end position in the specified time."}, 
            {"master at <rate> for <limit> using <ramp>;",  @"Virtually “moves” the master encoder by changing its “position” at the specified <rate> for a <limit> number of generated pulses. Ramp optional"}, 
            {"master at <rate> forever using <ramp>;",  @"Virtually “moves” the master encoder by changing its “position” at the specified <rate> forever. Ramp Optional"}, 
            {"to <position> using <acc>, <dec>;",  @"Generates a triangular move to the specified end position. Using optional"}, 
            {"trap to <position> using <rate>;",  @"Generates a 1/3-1/3-1/3 trapezoidal move (1/3 of the time accelerating, 1/3 constant velocity, 1/3 decelerating) to the specified end position."}, 
            {"trap for <displacement> using <rate>;",  @"Generates a 1/3-1/3-1/3 trapezoidal move (1/3 of the time accelerating, 1/3 constant velocity, 1/3 decelerating) for a specified displacement."}             
         };



        /// <summary>
        /// Expects a non-null editor. Each method dereferences it, and handleIntelliPrompt checks
        /// only editor.Document for null.
        /// </summary>
        public IntelliHelp(SyntaxEditor editor)
        {
            // Created here only. It is not passed to or read by any other member of this class.
            p = new PopupInfo();

            // These strings start as "" rather than null, because handleIntelliPrompt calls Equals
            // on intelli_baseToken and takes intelli_extToken.Length on the very first keystroke.
            intelli_extToken = "";
            intelli_baseToken = "";
            // Starts as true, the same value clearInteliState and every dot list give it.
            intelli_eraseBase = true;
            intelli_baseSubCommand = "";

            // Both lists must exist before the two init calls below, since those calls clear them
            // and then add to them.
            IntelliPrompt_CommandsQS = new ArrayList();
            IntelliPrompt_CommandsQM = new ArrayList();

            // The two init methods do not use the editor, so the order of this assignment and
            // those calls does not matter.
            this.editor = editor;

            // Builds the completion items once, so later "?." keystrokes only copy ready-made
            // items into the member list.
            initIntelliPromptCommandsQS();
            initIntelliPromptCommandsQM();
        }
        
        #region Properties
        /// <summary>
        /// Read-only view of intelli_command, used in the whitespace case to tell a command entry
        /// from a member entry.
        /// </summary>
        public bool isCommand
        {
            get { return intelli_command; }
        }
        #endregion Properties

        /// <summary>
        /// Maps a motion-block keyword to its table of continuations and returns it through list.
        /// Each of the twelve commandsQM entries that is only a keyword ("gear ", "generate", "host
        /// ", "move ", "offset ", "pls ", "segmove ", "slew ", "set ", "table ", "wait ", "zero ")
        /// has a case here.
        /// </summary>
        public bool checkMSBCommand(String token, ref string[,]list)
        {
            // Starts as true, so only the default case has to clear it.
            bool found = true;

            // The match is exact and case-sensitive. The token must be the bare word, with no
            // trailing space.
            switch (token)
            {
                case "wait":     list = commandsQM_WAIT;      break;
                case "host":     list = commandsQM_HOST;      break;
                case "zero":     list = commandsQM_ZERO;      break;
                case "set":      list = commandsQM_SET;       break;
                case "table":    list = commandsQM_TABLE;     break;
                case "slew":     list = commandsQM_SLEW;      break;
                case "segmove":  list = commandsQM_SEGMOVE;   break;
                case "move":     list = commandsQM_MOVE;      break;
                case "generate": list = commandsQM_GENERATE;  break;
                case "offset":   list = commandsQM_OFFSET;    break;
                case "pls":      list = commandsQM_PLS;       break;
                case "gear":     list = commandsQM_GEAR;      break;
                // When nothing matches, list is not assigned, so the caller still holds the array
                // it passed in. The false return tells it not to use that array.
                default:  
                    found = false;             
                    break;
            }
            // A true result means list now refers to one of this class's own arrays, not to a
            // copy.
            return found;
        }

        /// <summary>
        /// Same contract as checkMSBCommand, for the task language. Its only keyword is "if", which
        /// matches the "if " placeholder in commandsQS.
        /// </summary>
        public bool checkQSCommand(String token, ref string[,] list)
        {
            bool found = true;

            switch (token)
            {
                // The if table lists only what follows "if", so choosing an entry completes the
                // statement after the keyword.
                case "if":  list = commandsQS_IF;    break;
                default:    found = false;             break;
            }
            return found;
        }
        /// <summary>
        /// Refills the editor's shared member list from a two-column table and shows it at the
        /// caret. Usually the table comes from checkMSBCommand or checkQSCommand.
        /// </summary>
        public void addSubCommandMenu(ref string[,] list)
        {
            // This is the same member list object that handleIntelliPrompt fills as idList2, so
            // whatever that method put there is replaced.
            ActiproSoftware.SyntaxEditor.IntelliPromptMemberList l1 = this.editor.IntelliPrompt.MemberList;

            // Clearing first keeps items from the previous popup out of the new one.
            l1.Clear();

            // Length of a two-dimensional array counts every cell, so dividing by two gives the
            // number of rows. commandsQS_IF has 10 cells, which gives 5 rows and 5 items.
            for (int i = 0; i != list.Length / 2; i++)
            {
                // Column 0 is the item text inserted into the document, and column 1 is its
                // description. Every sub-command uses the QM commands icon, even in the task
                // language.
                IntelliPromptMemberListItem ml = new IntelliPromptMemberListItem(list[i, 0],
                         (int)QuickBuilder.IntelliImageIndex.ID_QMCOMMANDS, list[i, 1]);

                l1.Add(ml);
            }

            // Length 0 means the popup replaces no typed text; it just inserts at the caret.
            l1.Show(editor.SelectedView.Selection.EndOffset, 0);

            // Clearing both fields makes the next keystroke treat the sub-command as freshly
            // started. The whitespace case will then accept a space again as the start of a new
            // word.
            intelli_extToken = "";
            intelli_subCommandStarted = false;
        }

        /// <summary>
        /// Setup intelliprompt serach for QS/MSB syntax commands
        /// </summary>
        private void initIntelliPromptCommandsQS()
        {
            // Clearing first means calling this again would not duplicate items; the constructor
            // calls it once.
            IntelliPrompt_CommandsQS.Clear();

            // Uses the same cell-count-over-two row count as addSubCommandMenu: 27 rows in
            // commandsQS give 27 items.
            for (int i = 0; i != commandsQS.Length / 2; i++ )
            {
                IntelliPromptMemberListItem ml = new IntelliPromptMemberListItem(commandsQS[i, 0],
                         (int)QuickBuilder.IntelliImageIndex.ID_QMCOMMANDS, commandsQS[i, 1]);

                IntelliPrompt_CommandsQS.Add(ml);
            }
        }

        /// <summary>
        /// Setup intelliprompt serach for QM syntax commands
        /// </summary>
        private void initIntelliPromptCommandsQM()
        {
            // Same construction as the task list, from the commandsQM table.
            IntelliPrompt_CommandsQM.Clear();

            // 31 rows in commandsQM give 31 items, including the keyword-only placeholders that
            // checkMSBCommand expands.
            for (int i = 0; i != commandsQM.Length / 2; i++)
            {
                IntelliPromptMemberListItem ml = new IntelliPromptMemberListItem(commandsQM[i, 0],
                         (int)QuickBuilder.IntelliImageIndex.ID_QMCOMMANDS, commandsQM[i, 1]);

                IntelliPrompt_CommandsQM.Add(ml);
            }
        }

        /// <summary>
        /// Clears all state associated with QS/QM IntelliPrompt
        /// </summary>
        public void clearInteliState()
        {
            // Leaves intelli_extToken and intelli_baseTokenStartOffset unchanged. Callers that
            // need those cleared must do it themselves.
            intelli_puncActive      = false;
            intelli_command         = false;
            intelli_baseToken       = "";
            intelli_eraseBase       = true;
            intelli_propertyActive  = false;
            intelli_subCommandStarted = false ;
            intelli_baseSubCommand  = "";
        }

        
       /// <summary>
       /// Receives events from d.TheDocument2_onKeypress. 
       /// Parses the trace of tokens in Intelliprompt and builds the available appropriate command menu for the token position.</summary>
        public Boolean handleIntelliPrompt(QS4Document doc,QBProject.editorTask currentEditor, bool isMSB)
        {
            // The return value is true only when a ";" or a line end was met while isMSB is true.
            // It tells the caller that the motion-block text is ready for a full parse.
            Boolean doFinalParse = false;

            // With no document there are no tokens to walk, so the method returns false and
            // changes no state.
            if (editor.Document == null)
                return doFinalParse;

            // Shared member list. Dot handling fills it, and the block after the loop shows it.
            IntelliPromptMemberList idList2 = this.editor.IntelliPrompt.MemberList;
            // The stream starts at the token that holds the caret's end offset, so ReadReverse
            // visits the tokens just before the caret.
            TokenStream tokStream = this.editor.Document.GetTokenStream(editor.Document.Tokens.IndexOf(editor.SelectedView.Selection.EndOffset));

            // Most cases set Position to 0, which ends the loop after one token. The identifier
            // case with no open dot and the dot case with an open dot let the walk go on to
            // earlier tokens.
            while (tokStream.Position > 0)
            {
                // Token keys come from the editor's language definition. Any key not named below
                // goes to the default case.
                IToken tok = tokStream.ReadReverse();
                switch (tok.Key)
                {
                    // A plain token closes any open dot list. A "?" records itself as the base
                    // token, so that a following "." opens the command list.
                    case "DefaultToken":
                        // Aborting only when a list was open keeps this keystroke from closing a
                        // popup that some other feature opened.
                        if (intelli_puncActive)
                        {
                            intelli_extToken = "";
                            editor.IntelliPrompt.MemberList.Abort();
                        }
                        this.intelli_puncActive = false;

                        var dt = editor.Document.GetTokenText(tok);

                        // Only "?" is recorded. Any other plain token still closes the dot list
                        // but leaves the old base token in place.
                        if (dt.Equals("?"))
                        {
                            this.intelli_baseToken = "?";
                            this.intelli_baseTokenStartOffset =
                                editor.SelectedView.Selection.StartOffset -
                                this.intelli_baseToken.Length;
                        }
                        // Stops the backward walk, so only the token nearest the caret is looked
                        // at.
                        tokStream.Position = 0;
                        break;
                    // A reserved word typed after a dot counts as partial member text. Otherwise
                    // it is passed to the wizard window of the main form, but only when an editor
                    // task was given.
                    case "ReservedWordToken":
                        // A keyword typed after "." (for example the start of an item name)
                        // replaces intelli_extToken. That way the list keeps filtering instead of
                        // closing.
                        if (intelli_puncActive)
                        {
                            this.intelli_extToken = editor.Document.GetTokenText(tok);
                            tokStream.Position = 0;
                        }
                        else
                        {
                            // This branch runs only when the flag is already false. It does not
                            // clear anything; it leaves the dot state unchanged.
                            this.intelli_puncActive = false;
                            tokStream.Position = 0;

                            // currentEditor being non-null is the condition for the wizard window
                            // calls throughout this method.
                            if (currentEditor != null)
                                QBMain.MainForm.wizardWindowDisplayType(editor.Document.GetTokenText(tok));
                        }
                        break;
                    // Constants follow the reserved-word rule: after a dot they become the partial
                    // member text; otherwise they end the walk and do nothing more.
                    case "ConstantToken":
                        if (intelli_puncActive)
                        {
                            intelli_extToken = editor.Document.GetTokenText(tok);
                            tokStream.Position = 0;
                        }
                        else
                        {
                            this.intelli_puncActive = false;
                            tokStream.Position = 0;
                        }
                        break;
                    // Identifiers either extend an open dot entry or become the new base token. In
                    // both cases the walk goes on to the previous token.
                    case "IdentifierToken":
                        // Position is left as it is, so the walk reaches the "." before the
                        // identifier. That dot, with the flag already set, stops the loop without
                        // reopening the list.
                        if (intelli_puncActive) // to parse multi-part commands like: start Axis1. MSB1
                        {
                            intelli_extToken = editor.Document.GetTokenText(tok);
                        }
                        else
                        {
                            // Stored for the next keystroke. When the user then types ".", the
                            // punctuation case reads this value to decide what the list holds.
                            this.intelli_baseToken = editor.Document.GetTokenText(tok);
                            // Example: caret start at 25 and identifier "axis" give offset 21, the
                            // first letter of the word.
                            this.intelli_baseTokenStartOffset = 
                                editor.SelectedView.Selection.StartOffset - 
                                this.intelli_baseToken.Length;

                            // The wizard window is told only when the identifier ends exactly at
                            // the end of the document, that is, while typing at the very end.
                            if (editor.Document.Length == tok.EndOffset)
                            {
                                if (currentEditor != null)
                                    QBMain.MainForm.wizardWindowDisplayType(editor.Document.GetTokenText(tok));
                            }
                        }
                        break;
                    // A line end closes any dot list. In motion-block mode it also asks the caller
                    // for a full parse.
                    case "LineTerminatorToken":
                        // Set only here and for ";", so the task language never returns true.
                        if (isMSB)
                        {
                            doFinalParse = true;
                        }

                        // Same close-and-abort step as the other ending tokens, so a popup left
                        // open from the previous line is dismissed.
                        if (intelli_puncActive)
                        {
                            intelli_extToken = "";
                            editor.IntelliPrompt.MemberList.Abort();
                        }
                        this.intelli_puncActive = false;
                        tokStream.Position = 0;

                        // A "$" under this key is passed to the wizard window to show tag
                        // resources, provided an editor task exists.
                        var s = editor.Document.GetTokenText(tok);

                        //display $tag in resource window
                        if( s.Equals("$") )
                        {
                            if (currentEditor != null)
                                QBMain.MainForm.wizardWindowDisplayType(s);
                        }
                        break;
                    // A space either separates the words of a command opened by "?." or ends the
                    // current entry.
                    case "WhitespaceToken":
                        // Both flags must hold. A space after a member name such as "axis.Axis1"
                        // closes the list, but one inside a chosen command such as "end and start"
                        // keeps it open.
                        if (intelli_puncActive && (isCommand))  // for multi-word QM commands (look for subtoken next) 
                        {
                            // The first space clears the partial text so that the next word starts
                            // a new filter. Later spaces keep it.
                            if (intelli_subCommandStarted == false)
                            {
                                intelli_extToken = "";
                                intelli_subCommandStarted = true;
                            }
                            tokStream.Position = 0;
                        }
                        else
                        {
                            // This is the same ending path as the other token kinds, including the
                            // "$" check for the wizard window.
                            if (intelli_puncActive)
                            {
                                intelli_extToken = "";
                                editor.IntelliPrompt.MemberList.Abort();
                            }
                            this.intelli_puncActive = false;
                            tokStream.Position = 0;


                            var s2 = editor.Document.GetTokenText(tok);

                            if (s2.Equals("$") && currentEditor != null)
                            {
                                 QBMain.MainForm.wizardWindowDisplayType(s2);
                            }
                        }

                        break;

                    // Punctuation covers three things: a ";" that asks for a final parse, the "."
                    // that opens the member lists, and anything else, which resets the dot state.
                    case "PunctuationToken":
                        var toke = editor.Document.GetTokenText(tok);

                        // The ";" check comes before the dot handling. So in motion-block mode a
                        // semicolon sets the result even though the else branch below resets the
                        // dot state.
                        if (toke.Equals(";"))
                        {
                            if (isMSB)
                            {
                                doFinalParse = true;
                            }
                        }

                        // With a list already open, a dot reached while walking back is the one
                        // that opened it. Stopping here keeps that list and lets the final block
                        // show it filtered by intelli_extToken.
                        if (this.intelli_puncActive == true && toke.Equals("."))
                        {
                            tokStream.Position = 0;
                            continue;
                        }


                        // A fresh dot: its list depends on intelli_baseToken, which an earlier
                        // keystroke recorded. The chain below is checked in order, and the first
                        // match decides.
                        if (toke.Equals("."))
                        {
                            /*
                             * Got punctuation that is relevant to us, .period
                             * evaluate the base text to discover
                             */
                            this.intelli_puncActive = true;
                            // Each new dot starts by assuming the base word will be erased. Only
                            // the specific PID or axis branch turns this off.
                            this.intelli_eraseBase = true;
                            this.intelli_extToken = "";
                            tokStream.Position = 0;
                            // Items use icon indexes, so the image list of the main form must be
                            // set before they are added.
                            idList2.ImageList = QBMain.MainForm.resIL;
                            // Clear removes the previous items and Abort hides any popup still
                            // visible, so the new list is built from empty.
                            idList2.Clear();
                            idList2.Abort();

                            // "?." lists the commands of the active language and marks the entry
                            // as a command, so spaces inside it keep the list open.
                            if (intelli_baseToken.Equals("?"))
                            {
                                if (isMSB)
                                {
                                    foreach (IntelliPromptMemberListItem a in IntelliPrompt_CommandsQM)
                                        idList2.Add(a);
                                }
                                else
                                {
                                    foreach (IntelliPromptMemberListItem a in IntelliPrompt_CommandsQS)
                                        idList2.Add(a);
                                }
                                // Only set here. The whitespace case reads it through isCommand,
                                // and the reset paths below clear it.
                                intelli_command = true;

                            }
                            else if (intelli_baseToken.Equals("msb"))
                            {
                                // Lists the name of each motion block in the project, with the MSB
                                // icon and no description. The "msb" check comes before the isMSB
                                // branch, so it works in both languages.
                                var mList = QBProject.Instance.getAllTasks(new SFCMSB(), null);

                                if (mList.Count > 0)
                                {
                                    foreach (string msb in mList)
                                    {
                                        IntelliPromptMemberListItem ml = new IntelliPromptMemberListItem(msb,
                                            (int)QuickBuilder.IntelliImageIndex.ID_MSB);

                                        idList2.Add(ml);
                                    }
                                }
                            }
                            else if (isMSB)
                            {
                                // In motion-block mode every base token other than "?" and "msb"
                                // ends the chain here, so the branches below apply only to the
                                // task language. Only "var" adds items in this branch.
                                if (intelli_baseToken.Equals("var"))
                                {
                                    IntelliPromptMemberListItem ml = new IntelliPromptMemberListItem("Property-Motion",
                                        (int)QuickBuilder.IntelliImageIndex.ID_PROPERTY, "General Axis Properties");

                                    idList2.Add(ml);

                                    // Variables come from the results of the document's last
                                    // motion-block parse, so they show what was present when it
                                    // was last parsed.
                                    foreach (string v in doc.QMQCParseResults.parser.Vars)
                                    {
                                        ml = new IntelliPromptMemberListItem(v, (int)QuickBuilder.IntelliImageIndex.ID_VARIABLE);
                                        idList2.Add(ml);
                                    }
                                }
                            }
                            else if (intelli_baseToken.Equals("task"))
                            {
                                // Lists each task of the project with the task icon, using the
                                // same getAllTasks lookup as msb, func and evt, with a different
                                // node type.
                                var mList = QBProject.Instance.getAllTasks(new SFCModule(), null);

                                if (mList.Count > 0)
                                {
                                    foreach (string task in mList)
                                    {
                                        IntelliPromptMemberListItem ml = new IntelliPromptMemberListItem(task,
                                            (int)QuickBuilder.IntelliImageIndex.ID_TASK);

                                        idList2.Add(ml);
                                    }
                                }
                            }
                            else if (intelli_baseToken.Equals("step"))
                            {
                                // Steps are listed only for one task, so the task name has to be
                                // worked out first. If none is found, the list stays empty and is
                                // closed further down.
                                var taskName = "";

                                // With an editor task, the task name is read from a header comment
                                // on the first line of the document.
                                if (currentEditor != null) // we are in an MSB edit, skip first line
                                {
                                    DocumentLine lin = this.editor.Document.Lines[0];
                                    var st = lin.Text;
                                    
                                    // The header must begin with "// !!" and contain a colon.
                                    // Otherwise taskName stays "" and no steps are listed.
                                    if (st.StartsWith("// !!") && st.Contains(":"))
                                    {
                                        // The task name is taken to run from just after the "//
                                        // !!" prefix up to the first colon.
                                        var index = st.IndexOf(':');
                                       
                                        // Cutting at the colon keeps only the prefix and the name,
                                        // so LastIndexOf below finds the last "!" before the
                                        // colon.
                                        st = st.Substring(0, index);
                                       
                                        // For a header starting "// !!", the last "!" is at offset
                                        // 4 unless the name itself contains one.
                                        var first = st.LastIndexOf('!');

                                        // Example: "// !!Task1:x" has its colon at 10, so st
                                        // becomes "// !!Task1" and first is 4. Substring(5, 5)
                                        // then gives "Task1", the text between the prefix and the
                                        // colon.
                                        taskName = st.Substring(first + 1, index - 5);
                                    }
                                }
                                else if(!isMSB) // we are in a TASK edit
                                {
                                    // Without an editor task, the name comes from the diagram
                                    // object linked to the document. The cast to SFCBase assumes
                                    // that object is an SFC node.
                                    var node = (GoObject)doc.visualObject;

                                    if( node != null )
                                    {
                                        var node_name = (SFCBase)node;
                                        // The task is the part of the full name before the first
                                        // dot: "Main.Step3" gives "Main", and a name with no dot
                                        // is used whole.
                                        var index = node_name.FullName.IndexOf('.');

                                        if (index < 0)
                                        {
                                            taskName = node_name.FullName;
                                        }
                                        else                                        
                                        {
                                            taskName = node_name.FullName.Substring(0, index);
                                        }                                       
                                    }
                                }

                                // An empty name skips the lookup, so a document with no header and
                                // no linked node shows no steps.
                                if (taskName.Length > 0)
                                {
                                    // The task name filters the lookup so that only steps of that
                                    // task come back, each with the step icon.
                                    var mList = QBProject.Instance.getAllTasks(new SFCStep(), taskName);

                                    if (mList.Count > 0)
                                    {
                                        foreach (string step in mList)
                                        {
                                            IntelliPromptMemberListItem ml = new IntelliPromptMemberListItem(step,
                                                (int)QuickBuilder.IntelliImageIndex.ID_STEP);

                                            idList2.Add(ml);
                                        }
                                    }
                                }
                            }

                            else if (intelli_baseToken.Equals("func"))
                            {
                                // Lists each function in the project with the function icon.
                                var mList = QBProject.Instance.getAllTasks(new SFCFunction(), null);

                                if (mList.Count > 0)
                                {
                                    foreach (string func in mList)
                                    {
                                        IntelliPromptMemberListItem ml = new IntelliPromptMemberListItem(func,
                                            (int)QuickBuilder.IntelliImageIndex.ID_FUNCTION);

                                        idList2.Add(ml);
                                    }
                                }
                            }
                            else if (intelli_baseToken.Equals("evt"))
                            {
                                // Lists each event in the project with the event icon.
                                var mList = QBProject.Instance.getAllTasks(new SFCEvent(), null);

                                if (mList.Count > 0)
                                {
                                    foreach (string evt in mList)
                                    {
                                        IntelliPromptMemberListItem ml = new IntelliPromptMemberListItem(evt,
                                            (int)QuickBuilder.IntelliImageIndex.ID_EVENT);

                                        idList2.Add(ml);
                                    }
                                }
                            }
                            else if (intelli_baseToken.Equals("motion") || intelli_baseToken.Equals("pid") || intelli_baseToken.Equals("var")
                                || intelli_baseToken.Equals("nvar") || intelli_baseToken.Equals("din") || intelli_baseToken.Equals("dout")
                                || intelli_baseToken.Equals("ain") || intelli_baseToken.Equals("aout") || intelli_baseToken.Equals("axis")
                                 || intelli_baseToken.Equals("enc") || intelli_baseToken.Equals("xvar"))
                            {

                                // Resource keywords list matching resources from every controller
                                // page. Names on different controllers all go into the same list.
                                for (int i = 0; i != QBProject.Instance.Pages.Nodes.Count; i++)
                                {
                                    // The cast assumes that each node under the project pages is a
                                    // ControllerNode.
                                    ControllerNode cp = (ControllerNode)QBProject.Instance.Pages.Nodes[i];
                                    List<ResourceObjectNode> obj = cp.Controller.ResObjCollection;

                                    // A controller with no resource collection ends the whole
                                    // call. The final show block is skipped, so items already
                                    // added from earlier controllers are not shown either.
                                    if (obj == null)
                                    {
                                        intelli_puncActive = false;
                                        return doFinalParse;
                                    }

                                    // For each resource this builds a display name and a
                                    // description, then adds it only when its type matches the
                                    // base keyword.
                                    foreach (ResourceObjectNode node in obj)
                                    {
                                        // Resources whose text starts with "?" are never offered.
                                        if (node.ToString().StartsWith("?")) // PLS Reserved word - DO not add to intelliprompt
                                            continue;

                                        // desc stays "" only on paths that skip the node, so each
                                        // item added carries some description.
                                        var desc = "";
                                        var name = node.ToString();

                                        // The position of the first space decides the format. A
                                        // name with no space uses the register assignment; one
                                        // with a space takes its description from the controller
                                        // name.
                                        var index = name.IndexOf(" ");

                                        // No space and no assignment: a PID or an XVar still gets
                                        // a fixed description, and any other resource is skipped
                                        // entirely.
                                        if (index < 0)
                                        {
                                            if (node.Assignment == null)
                                            {
                                                if (node is PID)
                                                {
                                                    desc = "PID Loop";
                                                }
                                                else if (node is XVar)
                                                {
                                                    // Drops the first character of the suffix and puts
                                                    // "scalar." in front of what is left.
                                                    var fx = ((XVar)node).Suffix.Substring(1);

                                                    desc = "scalar." + fx + ", internal variable";  
                                                }
                                                else
                                                {
                                                    continue;
                                                }
                                            }
                                            else
                                            {
                                                // Example: storage "global", type "int32" and
                                                // assignment text "R5" give "global.int32, Register
                                                // - R5".
                                                desc = node.Assignment.storage + "." + node.Assignment.type + ", Register - " + node.Assignment;
                                            }
                                        }
                                        else
                                        {
                                            // Example: "Axis1 (main)" is listed as "Axis1". The
                                            // rest after the space is left out of the item text.
                                            name = name.Substring(0, index); // get rid of most verbose description in brackets
                                            // If the controller name has no colon, IndexOf gives
                                            // -1, so Substring(0) keeps the whole name as the
                                            // description.
                                            index = node.ControllerName.IndexOf(":");
                                            desc = node.ControllerName.Substring(index + 1);
                                        }

                                        // Each type below has its own keyword, except that "axis"
                                        // and "motion" both list Axis and ECAT_Axis nodes. I/O,
                                        // encoder and axis items add the module name, logical name
                                        // and assignment to the description.
                                        if ((node is Variable) && (intelli_baseToken.Equals("var")))
                                        {
                                            IntelliPromptMemberListItem ml = new IntelliPromptMemberListItem(name, node.IconIndex, desc);
                                            idList2.Add(ml);
                                        }
                                        else if ( (node is NVVariable) && (intelli_baseToken.Equals("nvar")))
                                        {
                                            IntelliPromptMemberListItem ml = new IntelliPromptMemberListItem(name, node.IconIndex, desc);
                                            idList2.Add(ml);
                                        }
                                        else if ((node is XVar) && (intelli_baseToken.Equals("xvar")))
                                        {
                                            IntelliPromptMemberListItem ml = new IntelliPromptMemberListItem(name, node.IconIndex, desc);
                                            idList2.Add(ml);
                                        }
                                        else if ((node is DigitalInput) && (intelli_baseToken.Equals("din")))
                                        {
                                            IntelliPromptMemberListItem ml = new IntelliPromptMemberListItem(name, node.IconIndex, desc + "." + node.ModuleName + "." + node.LogicalName + ", Register - " + node.Assignment);
                                            idList2.Add(ml);
                                        }
                                        else if ((node is DigitalOutput) && (intelli_baseToken.Equals("dout")))
                                        {
                                            IntelliPromptMemberListItem ml = new IntelliPromptMemberListItem(name, node.IconIndex, desc + "." + node.ModuleName + "." + node.LogicalName + ", Register - " + node.Assignment);
                                            idList2.Add(ml);
                                        }
                                        else if ((node is AnalogInput) && (intelli_baseToken.Equals("ain")))
                                        {
                                            IntelliPromptMemberListItem ml = new IntelliPromptMemberListItem(name, node.IconIndex, desc + "." + node.ModuleName + "." + node.LogicalName + ", Register - " + node.Assignment);
                                            idList2.Add(ml);
                                        }
                                        else if ((node is AnalogOutput) && (intelli_baseToken.Equals("aout")))
                                        {
                                            IntelliPromptMemberListItem ml = new IntelliPromptMemberListItem(name, node.IconIndex, desc + "." + node.ModuleName + "." + node.LogicalName + ", Register - " + node.Assignment);
                                            idList2.Add(ml);
                                        }
                                        else if ((node is Encoder) && (intelli_baseToken.Equals("enc")))
                                        {
                                            IntelliPromptMemberListItem ml = new IntelliPromptMemberListItem(name, node.IconIndex, desc + "." + node.ModuleName + "." + node.LogicalName + ", Register - " + node.Assignment);
                                            idList2.Add(ml);
                                        }
                                        else if( ((node is Axis) || (node is ECAT_Axis)) && (intelli_baseToken.Equals("axis") || intelli_baseToken.Equals("motion")) )
                                        {
                                            // This is the only branch here that accepts two
                                            // keywords, so "motion." and "axis." show the same
                                            // axes.
                                            IntelliPromptMemberListItem ml = new IntelliPromptMemberListItem(name, node.IconIndex, desc + "." + node.ModuleName + "." + node.LogicalName + ", Register - " + node.Assignment);
                                            idList2.Add(ml);
                                        }
                                        else if ((node is PID) && (intelli_baseToken.Equals("pid")))
                                        {
                                            IntelliPromptMemberListItem ml = new IntelliPromptMemberListItem(name, node.IconIndex, desc);
                                            idList2.Add(ml);
                                        }
                                    }
                                }
                            }

                            else // IntelliPrompt a specific MotionGroup-Axis begnning with base-token name
                            {
                                // Any other base token is treated as the name of one PID or axis,
                                // and the list then holds that object's members.
                                for (int i = 0; i != QBProject.Instance.Pages.Nodes.Count; i++)
                                {
                                    ControllerNode cp = (ControllerNode)QBProject.Instance.Pages.Nodes[i];
                                    List<ResourceObjectNode> obj = cp.Controller.ResObjCollection;

                                    if (obj == null)
                                    {
                                        intelli_puncActive = false;
                                        return doFinalParse;
                                    }

                                    foreach (ResourceObjectNode node in obj)
                                    {
                                        // Resources starting with "?" are left out here as well,
                                        // the same as in the keyword branch.
                                        if (node.ToString().StartsWith("?")) // PLS Reserved word - DO not add to intelliprompt
                                            continue;

                                        // The PID name is compared as a whole, exact and
                                        // case-sensitive, with the base token.
                                        if (node is PID)
                                        {
                                            var pid = node.ToString();

                                            // If several controllers have a PID with this name,
                                            // the properties of each one are added.
                                            if (pid.Equals(intelli_baseToken))
                                            {
                                                foreach (QS4Property p in ((PID)node).QS4Properties)
                                                {
                                                    IntelliPromptMemberListItem ml = new IntelliPromptMemberListItem(p.name, node.IconIndex, p.description);
                                                    idList2.Add(ml);
                                                }
                                                // Member entries keep the object name before the
                                                // dot, unlike keyword lists, where the base word is
                                                // erased.
                                                this.intelli_eraseBase = false;
                                            }
                                        }
                                        else if ((node is Axis) || (node is ECAT_Axis))
                                        {
                                            // An axis name is compared only up to its first space.
                                            // An axis whose text has no space can never match.
                                            var axs = node.ToString();
                                            var index = axs.IndexOf(" ");

                                            // Example: "Axis1 (main)" becomes "Axis1", which
                                            // matches a base token of "Axis1".
                                            if (index >= 0)
                                            {
                                                axs = axs.Substring(0, index);

                                                // The axis entry lists one general property item and
                                                // the variables used by the motion blocks. It does
                                                // not list the properties of the motion groups.
                                                if (axs.Equals(intelli_baseToken))
                                                {
                                                    //display ONLY general properties - NOT add motion group properties (since this would be confusing)

                                                    IntelliPromptMemberListItem ml = new IntelliPromptMemberListItem("Property-Motion", (int)QuickBuilder.IntelliImageIndex.ID_PROPERTY, "General Axis Properties");

                                                    idList2.Add(ml);

                                                    // The variable list is the same for every axis. It
                                                    // does not depend on which axis matched.
                                                    ArrayList list = QBProject.Instance.getAllMSBVars();

                                                    foreach (String v in list)
                                                    {
                                                        IntelliPromptMemberListItem ml2 = new IntelliPromptMemberListItem(v, (int)QuickBuilder.IntelliImageIndex.ID_VARIABLE, "MSB referenced variable");
                                                       
                                                        // A failing Add skips just that variable, and the
                                                        // others are still listed.
                                                        try
                                                        {
                                                            idList2.Add(ml2);
                                                        }
                                                        catch (Exception)
                                                        {
 
                                                        }
                                                    }
                                                    // The same rule as for PIDs: the axis name stays in
                                                    // front of the chosen member.
                                                    this.intelli_eraseBase = false;
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // No matching items: all dot state is reset and the popup is aborted.
                            // The continue just ends the loop, because Position is already 0.
                            if (idList2.Count == 0)
                            {
                                intelli_puncActive = false;
                                intelli_command = false;
                                intelli_extToken = "";
                                intelli_baseToken = "";
                                tokStream.Position = 0;
                                editor.IntelliPrompt.MemberList.Abort();
                                continue;
                            }
                        }
                        else
                        {
                            // Any other punctuation (such as ";" or an operator) ends the entry:
                            // dot and command state are cleared, the popup is aborted, and "$" is
                            // passed to the wizard window.
                            intelli_puncActive = false;
                            intelli_command = false;
                            intelli_extToken = "";
                            intelli_baseToken = "";
                            tokStream.Position = 0;
                            editor.IntelliPrompt.MemberList.Abort();

                            // The "$" check happens after the reset, so the wizard window sees it
                            // with the dot state already clear.
                            var s3 = editor.Document.GetTokenText(tok);

                            if (s3.Equals("$") && currentEditor != null)
                            {
                                QBMain.MainForm.wizardWindowDisplayType(s3);
                            }

                            continue;
                        }
                        break;
                    // Unknown token keys follow the same ending path as plain tokens, without the
                    // "?" handling.
                    default:
                        if (intelli_puncActive)
                        {
                            intelli_extToken = "";
                            editor.IntelliPrompt.MemberList.Abort();
                        }

                        // Cleared in every case, so the next keystroke starts with no open dot
                        // entry.
                        this.intelli_puncActive = false;
                        tokStream.Position = 0;

                        var chr = editor.Document.GetTokenText(tok);

                        if (chr.Equals("$") && currentEditor != null)
                        {
                            QBMain.MainForm.wizardWindowDisplayType(chr);
                        }

                        break;
                }
            }
            // Showing happens only after the walk, so the list opens once, at its final filtered
            // position.
            if (intelli_puncActive)
            {
                // An empty list is never shown. The empty-list path above has already cleared the
                // flag anyway.
                if (idList2.Count > 0)
                {
                    // Read only for the single-item check below.
                    IntelliPromptMemberListItem m = idList2[0];

                    // With one item, the popup is skipped when the typed text already equals that
                    // item's name. Typing "axis1" for the only item "Axis1" shows nothing.
                    if( idList2.Count == 1)
                    {
                        // Only the item text is lowercased, so typed text containing capitals
                        // never counts as equal and the popup stays.
                        if( !m.Text.ToLower().Equals(intelli_extToken))
                        {
                          // The start offset is moved back by the length of the partial text, so
                          // choosing an item replaces what was typed after the dot.
                          idList2.Show(editor.SelectedView.Selection.EndOffset - this.intelli_extToken.Length, this.intelli_extToken.Length);
                        }
                        
                    }
                    else
                    {
                        // With two or more items the list is always shown, again replacing the
                        // partial text after the dot.
                        idList2.Show(editor.SelectedView.Selection.EndOffset - this.intelli_extToken.Length, this.intelli_extToken.Length);
                    }
                }
            }

            // The result depends only on whether ";" or a line end was seen in motion-block mode.
            // It does not depend on whether a list was shown.
            return doFinalParse;
        }

        
        /// <summary>
        /// Constructs the intelliprompt menu. Invoked by getPropertyMenu
        /// </summary>
        public void addMotionPropertyMenu()
        {
            // Fills the same shared member list as handleIntelliPrompt, replacing its items, with
            // one entry for each property group of the Axis type.
            var l = this.editor.IntelliPrompt.MemberList;
            l.Clear();

            // Groups are read from the global type data at call time, so the list follows the
            // loaded definitions.
            var groups = GlobalData.getGroupsForType(typeof(Axis));

            foreach (String group in groups)
            {
                var ml = new IntelliPromptMemberListItem(group,
                         (int)QuickBuilder.IntelliImageIndex.ID_PROPERTY, "Motion group property");
                l.Add(ml);
            }

            // Shown at the caret with length 0, so choosing a group inserts its name without
            // replacing typed text.
            l.Show(editor.SelectedView.Selection.EndOffset, 0);

            intelli_extToken = "";
            // Marks that the next step is choosing a group. addMotionGroupMenu clears this flag
            // once it lists that group's properties.
            intelli_propertyActive = true;
        }

        /// <summary>
        /// Constructs the IntelliPrompt menu, invoked by getPropertyMenu when QS only
        /// </summary>
        /// <param name="group">String group, the motion group set by the intelliprompt request</param>
        public void addMotionGroupMenu(String group, bool isMSB)
        {
            // Lists the properties of one motion group, read from the Axis rows of the global type
            // data. It then shows them at the caret.
            var l = this.editor.IntelliPrompt.MemberList;
            l.Clear();

            // Each row is expected to have group, vacc and vtype columns. Only descr and vname are
            // read inside try blocks.
            var rows = GlobalData.getRowsForType(typeof(Axis));

            foreach (DataRow row in rows)
            {
                // Rows of other groups are skipped. The match is exact and case-sensitive.
                if (row["group"] != null)
                {
                    if (((String)row["group"]).Equals(group))
                    {
                        String name = null;

                        // Access is shown as ReadOnly only for "readtc". Any other value is shown
                        // as ReadWrite.
                        String access = (String)row["vacc"];

                        if (access.Equals("readtc"))
                            access = "ReadOnly";
                        else
                            access = "ReadWrite";

                        // The type is shown as stored, except that "status" is shown as int8.
                        string type = (string)row["vtype"];

                        if (type.Equals("status"))
                            type = "int8";

                        String descr;

                        // If descr cannot be read as a string (for example a database null), the
                        // description falls back to "".
                        try
                        {
                            descr = (String)row["descr"];
                        }
                        catch (Exception )
                        {
                            descr = "";
                        }

                        try
                        {
                            // If the name cannot be read, name stays null and the row is skipped
                            // below.
                            name = (String)row["vname"];
                        }
                        catch (Exception) { }

                        if (name != null)
                        {

                            // Example: vname "vel", descr "Velocity", vacc "readtc" and vtype
                            // "status" give the item "vel" with the description "Velocity
                            // [Access: ReadOnly, Type : int8]".
                            var ml = new IntelliPromptMemberListItem((String)row["vname"],
                                (int)QuickBuilder.IntelliImageIndex.ID_VARIABLE, descr + "  " + "[Access: " + access + ", Type : " + type + "]");
                            l.Add(ml);
                        }
                    }
                }
            }

            // Shown with length 0, so the chosen property is inserted at the caret.
            l.Show(editor.SelectedView.Selection.EndOffset, 0);

            intelli_extToken = "";
            // Clearing this flag ends the property selection begun by addMotionPropertyMenu.
            intelli_propertyActive = false;

            // In motion-block mode the base word is marked for erasure; in the task language it is
            // kept in front of the chosen property.
            if (isMSB)
                intelli_eraseBase = true;
            else
                intelli_eraseBase = false;
        }
    }
}
