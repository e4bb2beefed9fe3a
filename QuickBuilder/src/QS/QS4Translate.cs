/*
 * Checks an SFC controller chart and turns its steps into QS4 statement lists and C code
 * fragments, with errors sent to QS4ErrorDS. initializeTranslator must run first: it resets all
 * per-run tables and counters, allocates resources, verifies object properties and validates step
 * names, links and sub-block references. translateQS4Step then parses one step's text and records
 * the result in all. The helper methods add C snippets to ctable or atable and return the index as
 * a string, which generated store instructions carry. postTranslateIPOs builds each IPO's
 * compiledSBs, which the two lookup methods read back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Windows.Forms;

using QuickBuilder;
using QuickBuilder.Project;
using QuickBuilder.ProjectResources;
using QuickBuilder.SFC;

using Northwoods.Go;
using Xceed.FileSystem;

namespace QuickBuilder.QS
{
	public partial class QS4Translate
	{

		#region QS4Interface extern definition
		/// <summary>
		/// Native compiler entry point, called with the cdecl convention; it takes a source file
		/// path, a configuration string and a log file path, and returns an int.
		/// </summary>
		[DllImport("Qs2Native.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int qscompiler(string srcfile, string config, string logfile);
		#endregion
        private const bool dumpCodeToDebug = false;

        /// <summary>
        /// Maps each translated chart object to its parsed statement list. translateQS4Step adds an
        /// entry only for objects with non-empty code, and translating the same object again
        /// replaces its entry.
        /// </summary>
        private Dictionary<SFCBase, QS4Statement> all;
        private Dictionary<string, int> QS2Labels;
        private List<string> stepnumbers;
        /// <summary>
        /// C condition snippets; conditional and inlineConditional return a position in this list
        /// as a string.
        /// </summary>
        private List<string> ctable;
        /// <summary>
        /// Assignment, inline and function-call snippets, indexed the same way; assign may merge a
        /// new store into an existing entry.
        /// </summary>
        private List<string> atable;
        private List<string> itable;
        /// <summary>
        /// C source of C-steps, appended in translation order by translateQS4Step.
        /// </summary>
        private List<string> ccode;
        /// <summary>
        /// Every object here has verifyProperties run on it during initializeTranslator.
        /// </summary>
        private Dictionary<string, IQS4Object> QS4Objects;
        private Stack<QS2> breakStack;
        private Stack<QS2> continueStack;
        private List<int> usedRegisters;
        private Dictionary<string, QS2Resource> rtable;
        /// <summary>
        /// Step/MSB name to object, keyed by exact QS2StepName; names that differ only in case are
        /// caught afterwards in initializeTranslator.
        /// </summary>
        private Dictionary<string, SFCBase> otable;
        /// <summary>
        /// Sorted by key, so its enumeration order is the axis position that
        /// getLastTranslationMSBNameCrossReference counts.
        /// </summary>
        public SortedList<string, IPO> ipos;
        /// <summary>
        /// Sub-blocks keyed by ID, rebuilt by ValidateAndTranslateSBs and indexed directly by
        /// findRelatedSBs.
        /// </summary>
        private Dictionary<string, SFCSB> sbs;
        /// <summary>
        /// Counters for generated names and inline markers, all reset to 0 by initializeTranslator
        /// so names restart with each translation: unique feeds uniqueSN, cunique feeds newFunc,
        /// cdunique feeds inline and inlineInst, and cdcunique feeds inlineConditional.
        /// </summary>
        private int unique;
        private int cunique;
        private int cdunique;
        private int cdcunique;
        /// <summary>
        /// Next event id to hand out, shared across all pages of the controller and capped by
        /// MAX_EVENTS.
        /// </summary>
        private int base_evtID;
        private int volVar;
        private int nvVar;
        private int volInt;
        private int nvInt;
        /// <summary>
        /// Backing value for SSI; translateQS4Step resets it to 0 for each step.
        /// </summary>
        private int _SSI;
        private string controllerName;
        private ControllerNode activeController;
        private ProcessResult pr;
        public TFE parentTFE;
        public SFCModule startStep;
        /// <summary>
        /// Object and statement named in the error that SSI reports when it overflows.
        /// </summary>
        private SFCBase translatingObject;
        private QS4Statement translatingStatement;
        public MemoryFile translatedArchive;
        private int PDO_READ_TOTAL_SIZE;
        private int PDO_READ_HEADER_SIZE;
        private int PDO_WRITE_TOTAL_SIZE;
        private int PDO_WRITE_HEADER_SIZE;
        private int start_of_step_timeout_flag;
        private bool checkedRegistry;
        private bool generateELF;
        private bool keep_C_files;
        private bool keep_PreArchive_files;

        #region Public Methods

        #region New Ones:  getMSBLine and lastTranslations' cross reference

        // Return a string instead...
        // Description of parameters:
        //	axis = axis number (0 based index)
        //	msb_number = msb number (0 based index)
        //	line = Line number from MOP's currently activeLine var
        //  name - Out:  NAme of "sb" that included it.
        //  startpos - out: start of source
        //  endpos - out: end of source
        //	Return value is string with line details.
        public string getMSBLine(int axis, int msb_number, int line, ref string name, ref int startpos, ref int endpos)
        {
            string retVal = null;

            // Outputs are cleared first, so the line-0 return and an unmatched search leave them
            // empty; a missing sub-block after a name match still leaves name set.
            name = null;
            startpos = endpos = 0;

            if (line == 0)
                return null;

            // Do the work here
            try
            {

                // iterate thru ipos to find the entry with axis
                int posIndex = 0;	// 0-based index

                // The IPO is matched by its IPONumber, not by its position in ipos, unlike
                // getLastTranslationMSBNameCrossReference.
                foreach (KeyValuePair<string, IPO> kvpIPO_Entry in this.ipos)
                {
                    IPO ipoEntry = kvpIPO_Entry.Value;

                    // check for match
                    if (ipoEntry.IPONumber == axis)
                    {
                        // Found

                        // iterate over msbs to find the msb we'r interested in
                        int msb_index = 0;	// 0-based index
                        // msb_number is a position in compiledSBs enumeration order. Once it is
                        // reached the method returns inside this loop; if the IPO has fewer
                        // entries, the search moves on to any later IPO with the same number.
                        foreach (KeyValuePair<string, List<QMQCStatement>> msb_entry in ipoEntry.compiledSBs)
                        {
                            if (msb_index != msb_number)
                            {
                                // get the next msb...
                                ++msb_index;
                                continue;
                            }

                            name = msb_entry.Key;
                            SFCSB sb = null;
                            // Finds the sub-block whose FullName equals the compiled key, because
                            // the source text is read from that sub-block's document.
                            foreach (SFCSB x in ipoEntry.sbs)
                            {
                                if (x.FullName.Equals(name))
                                {
                                    sb = x;
                                    break;
                                }
                            }

                            if (sb == null)
                                return null;

                            // Match!  Return the text...  Lookup line & substring text...
                            foreach (QMQCStatement stmt in msb_entry.Value)
                            {
                                // The first statement on the requested line wins. Its text runs
                                // from pos up to endpos, so pos 10 and endpos 25 return the 15
                                // characters that start at offset 10.
                                if (line == stmt.line)
                                {
                                    startpos = stmt.pos;
                                    endpos = stmt.endpos;
                                    retVal = sb.Code.Lines.Document.GetSubstring(startpos, endpos - startpos);
                                    return retVal;
                                }
                            }

                            // Otherwise, there is no such line number...
                            return null;
                        }
                    }
                    ++posIndex;
                }
            }
            catch (Exception)
            {
                // do nothing, for now...
            }


            // Reached when no IPO matches, or when an exception was swallowed, for example when
            // compiledSBs has not been built yet; retVal is still null then.
            return retVal;
        }

        // Description of parameters:
        //	axis = axis number (0 based)
        //	msb_number = msb number (0 based)
        //
        // Returns: name of the step or msb that is in the cross reference table.
        public string getLastTranslationMSBNameCrossReference(int axis, int msb_number)
        {
            string retVal = null;

            try
            {
                // Without a translation there are no IPOs, so there is nothing to cross-reference.
                if (ipos == null)
                {
                    return null;
                }

                int axIndex = 0;
                foreach (KeyValuePair<string, IPO> kvpIPO_Entry in ipos)
                {
                    // Here axis counts positions in ipos key order. Entries before it are skipped,
                    // and an axis past the end leaves retVal null.
                    if (axIndex != axis)
                    {
                        ++axIndex;
                        continue;
                    }

                    IPO ipo = kvpIPO_Entry.Value;

                    int msb_index = 0;
                    foreach (KeyValuePair<string, List<QMQCStatement>> kvpMSB in ipo.compiledSBs)
                    {
                        if (msb_index != msb_number)
                        {
                            ++msb_index;
                            continue;
                        }

                        // break leaves only the inner loop. The outer loop keeps running, but
                        // later entries no longer equal axis, so retVal is not overwritten.
                        retVal = kvpMSB.Key;
                        break;
                    }
                    ++axIndex;
                }
            }
            catch (Exception)
            {
                // do nothing for now...
            }

            return retVal;
        }

        #endregion


        /// <summary>
        /// Returns true only when resource allocation, property verification and every name, link
        /// and sub-block check pass. All the reset steps must come first, because the validators
        /// fill otable and hand out event ids from base_evtID.
        /// </summary>
        public bool initializeTranslator(ControllerNode controller)
        {
            // Spaces become underscores, so "Main Controller" becomes "Main_Controller".
            this.controllerName = controller.Controller.FriendlyName.Replace(' ', '_');
            this.activeController = controller;
            // This is a static setting, so it applies to every QS2 instance, not only to this
            // translator.
            QS2.optimization = this.activeController.Controller.Optimization;
            translatedArchive = null;
            currentLineArray.Clear();
            this.pr = new ProcessResult();

            this.unique = 0;
            this.cunique = 0;
            this.cdunique = 0;
            this.cdcunique = 0;
            this.base_evtID = 0;
            this.startStep = null;
            this.all = new Dictionary<SFCBase, QS4Statement>();
            this.QS2Labels = new Dictionary<string, int>();
            this.stepnumbers = new List<string>();
            this.ctable = new List<string>();
            this.atable = new List<string>();
            this.itable = new List<string>();
            this.rtable = new Dictionary<string, QS2Resource>();
            this.otable = new Dictionary<string, SFCBase>();
            this.ccode = new List<string>();
            this.breakStack = new Stack<QS2>();
            this.continueStack = new Stack<QS2>();
            this.QS4Objects = new Dictionary<string, IQS4Object>();
            this.ipos = new SortedList<string, IPO>();
            this.parentTFE = null;
            // Every entry of the four channel tables is set to -1 before allocateResources runs.
            for (int i = 0; i < this.aiCT.Length; i++)
            {
                this.aiCT[i] = -1;
            }
            for (int j = 0; j < this.aoCM.Length; j++)
            {
                this.aoCM[j] = -1;
            }
            for (int k = 0; k < this.aiEtherCAT.Length; k++)
            {
                this.aiEtherCAT[k] = -1;
            }
            for (int l = 0; l < this.aoEtherCAT.Length; l++)
            {
                this.aoEtherCAT[l] = -1;
            }

            //  Ethercat start of each step information reset.
            this.stepStartEntries.Clear();

            //  Ethercat READ PDO reset.
            this.e_slave_read_DIN.Clear();	//  Bit
            this.e_slave_read_DOUT.Clear();	//  Bit
            this.e_slave_read_AIN.Clear();
            this.e_slave_read_AOUT.Clear();
            this.e_slave_read_REG_INT.Clear();
            this.e_slave_read_REG_FLOAT.Clear();
            this.e_slave_read_REG_DOUBLE.Clear();

            //  Ethercat WRITE PDO reset.
            this.e_slave_write_DOUT.Clear();	//  Bit
            this.e_slave_write_AOUT.Clear();
            this.e_slave_write_REG_INT.Clear();
            this.e_slave_write_REG_FLOAT.Clear();
            this.e_slave_write_REG_DOUBLE.Clear();

            this._e_slave_mapping_R.Clear();
            this._e_slave_mapping_W.Clear();
            // Exactly eight TxPDO and RxPDO lists are cleared, so both arrays must hold at least
            // eight entries.
            for (int m = 0; m != 8; m++)
            {
                this._e_slave_TxPDO[m].Clear();
                this._e_slave_RxPDO[m].Clear();
            }

            PDO_READ_TOTAL_SIZE = 0;
            PDO_READ_HEADER_SIZE = 0;
            PDO_WRITE_TOTAL_SIZE = 0;
            PDO_WRITE_HEADER_SIZE = 0;

            // If allocation fails, property checks and validation are skipped entirely.
            if (! allocateResources(controller))
            {
                return false;
            }

            // result means "errors found", so the method returns its negation.
            bool result = false;

            bool verified = true;

            // &= keeps calling verifyProperties after a failure, so every object reports its own
            // problems.
            foreach (KeyValuePair<string, IQS4Object> kvp in this.QS4Objects)
            {
                verified &= kvp.Value.verifyProperties();
            }

            if (!verified)
                return false;

            ////////
            // Parse the names
            {
                // iterate over the pages of the controller
                foreach (SFCPageNode page in controller.Nodes)
                {
                    IVDocument doc = page.getDocument();
                    // Pages without a document are skipped rather than treated as errors.
                    if (doc == null)
                        continue;
                    GoDocument godoc = doc.Document;
                    // |= makes both validations run on every page even after earlier errors, so
                    // all problems are reported at once.
                    result |= ValidateDocumentForStepNames(godoc, controller);
                    result |= ValidateDocumentForValidLinks(godoc, controller);
                }

                // Keys are copied to an array so every pair can be compared ignoring case, with i
                // < j so each pair is reported once: "Step1" and "STEP1" are both stored in otable
                // but produce one error.
                string[] keys = new string[otable.Count];
                otable.Keys.CopyTo(keys, 0);
                for (int i = 0; i < keys.Length; i++)
                {
                    for (int j = i + 1; j < keys.Length; j++)
                    {
                        if (keys[i].ToUpper().Equals(keys[j].ToUpper()))
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(otable[keys[i]], QS4ErrorType.error, "Duplicate Step/MSB Name (case is ignored): '" + keys[i] + "' and '" + keys[j] + "'"));
                            result = true;
                        }
                    }
                }

                // Runs even when earlier checks failed, so sub-block errors are reported in the
                // same pass.
                result |= this.ValidateAndTranslateSBs(controller);

                return !result;
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Walks a collection recursively and returns true on any error. Valid objects are
        /// registered in otable by step name, and events receive sequential ids. Done and Goto
        /// objects are numbered from 0 by the local ev counter, so numbering restarts at 0 in each
        /// nested collection.
        /// </summary>
        internal bool ValidateDocumentForStepNames(IGoCollection collection, ControllerNode controller)
        {
            bool hasErrors = false;
            int ev = 0;
            foreach (GoObject obj in collection)
            {
                if (obj is SFCBase)
                {
                    SFCBase sfc = obj as SFCBase;
                    if (obj is SFCDone || obj is SFCGoto)
                        sfc.uniqueID = ev++;

                    // An empty name and an exact duplicate name both give error 2003. Neither is
                    // added to otable, so only the first holder of a name is registered.
                    if (sfc.QS2StepName.Length == 0)        // empty steps are an error
                    {
                        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, QS4ErrorType.error, 2003));
                        hasErrors = true;
                    }
                    else if (otable.ContainsKey(sfc.QS2StepName))
                    {
                        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, QS4ErrorType.error, 2003));
                        hasErrors = true;
                    }
                    else if (sfc.ParentTFE != null && sfc.ID.ToLower().Equals(sfc.ParentName.ToLower()))
                    {
                        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, QS4ErrorType.error, 2011));
                        hasErrors = true;
                    }
                    else
                    {
                        otable[sfc.QS2StepName] = sfc;
                        if (obj is SFCEvent)
                        {
                            // Once base_evtID reaches MAX_EVENTS, further events get error 2027
                            // and keep their old evtID.
                            if (this.base_evtID >= this.MAX_EVENTS)
                            {
                                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, QS4ErrorType.error, 2027));
                                hasErrors = true;
                            }
                            else
                                ((SFCEvent)sfc).evtID = this.base_evtID++;
                        }
                    }
                }
                else if (obj is IGoCollection)
                    hasErrors |= this.ValidateDocumentForStepNames(obj as IGoCollection, controller);
            }
            return hasErrors;
        }

        /// <summary>
        /// Static recursive check that every non-sub-block object sits inside a TFE, links only to
        /// objects in the same TFE, and, for decisions, has both a true and a false destination. It
        /// returns true if any error was added.
        /// </summary>
        internal static bool ValidateDocumentForValidLinks(IGoCollection collection, ControllerNode controller)
        {
            bool hasErrors = false;
            foreach (GoObject obj in collection)
            {
                if (obj is SFCBase)
                {
                    SFCBase sfc = obj as SFCBase;
                    if (sfc is SFCSB)
                        continue;
                    // An object outside any TFE gets error 2004 and its links are not checked.
                    if (sfc.ParentTFEorSelf == null)
                    {
                        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, QS4ErrorType.error, 2004));
                        hasErrors = true;
                        continue;
                    }
                    else
                    {
                        // Each destination is checked on its own; continue only moves to the next
                        // destination, so one object can collect several 2005/2006 errors.
                        GoNodeNodeEnumerator dests = ((GoNode)sfc).Destinations;

                        GoNodeNodeEnumerator destinations = (GoNodeNodeEnumerator)dests.GetEnumerator();
                        while (destinations.MoveNext())
                        {
                            IGoNode obj2 = destinations.Current;
                            SFCBase dest = obj2 as SFCBase;
                            if (dest != null)
                            {
                                if (dest.ParentTFEorSelf == null)
                                {
                                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, QS4ErrorType.error, 2005));
                                    hasErrors = true;
                                    continue;
                                }
                                else if (!dest.ParentTFEorSelf.Equals(sfc.ParentTFEorSelf))
                                {
                                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, QS4ErrorType.error, 2006));
                                    hasErrors = true;
                                    continue;
                                }
                            }
                        }

                        // A decision needs both branches; a missing one gives 2012.
                        if (sfc is SFCDecision)
                        {
                            SFCDecision decision = sfc as SFCDecision;
                            IVObject trueDest = decision.getTrueDestObject();
                            IVObject falseDest = decision.getFalseDestObject();
                            if (trueDest == null || falseDest == null)
                            {
                                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, QS4ErrorType.error, 2012));
                                hasErrors = true;
                                continue;
                            }
                        }
                    }
                }
                // This is not else-if, so an SFCBase that is also a collection is recursed into as
                // well, unless a continue above skipped it: sub-blocks, objects without a TFE, and
                // decisions missing a branch.
                if (obj is IGoCollection)
                    hasErrors |= ValidateDocumentForValidLinks(obj as IGoCollection, controller);
            }
            return hasErrors;
        }

        /// <summary>
        /// Returns true on errors. It first checks that every sub-block named in a parse exists,
        /// and only then walks the call graph, because findRelatedSBs indexes sbs directly and
        /// would throw on a missing name.
        /// </summary>
        internal bool ValidateAndTranslateSBs(ControllerNode controller)
        {
            // Rebuilt from otable on every call, keyed by ID rather than by the step name used as
            // otable's key.
            this.sbs = new Dictionary<string, SFCSB>();

            foreach (KeyValuePair<string, SFCBase> kvp in this.otable)
                if (kvp.Value is SFCSB)
                {
                    SFCSB sb = kvp.Value as SFCSB;
                    sbs.Add(sb.ID, sb);
                }

            {
                bool error = false;
                foreach (KeyValuePair<string, SFCSB> sb in sbs)
                {
                    QMQCParse parseResult = (sb.Value.Code as QS4Document).QMQCParseResults;
                    // Each reference to an unknown sub-block gives error 2023 against the
                    // sub-block that calls it.
                    foreach (string sbName in parseResult.parser.SBs)
                        if (!sbs.ContainsKey(sbName))
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sb.Value, QS4ErrorType.error, 2023));
                            error = true;
                        }
                }

                if (error)
                    return true;

                foreach (KeyValuePair<string, SFCSB> sb in sbs)
                {
                    // Every sub-block reached directly or indirectly must have the same runtime
                    // type as the caller, otherwise error 2026.
                    sb.Value.related = findRelatedSBs(sb.Value, new List<SFCSB>());
                    foreach (SFCSB related in sb.Value.related)
                        if (!sb.Value.GetType().Equals(related.GetType()))
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sb.Value, QS4ErrorType.error, 2026));
                            error = true;
                        }
                }

                if (error)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Depth-first walk sharing one visited list, so cycles end. A revisited block returns an
        /// empty list but is still added by its caller: if A calls B and B calls A,
        /// findRelatedSBs(A) returns [B, A]. The result can contain repeats.
        /// </summary>
        internal List<SFCSB> findRelatedSBs(SFCSB sb, List<SFCSB> visited)
        {
            if (visited.Contains(sb))
                return new List<SFCSB>();
            visited.Add(sb);

            List<SFCSB> related = new List<SFCSB>();
            QMQCParse parseResult = (sb.Code as QS4Document).QMQCParseResults;
            foreach (string sbName in parseResult.parser.SBs)
            {
                related.Add(sbs[sbName]);
                related.AddRange(findRelatedSBs(sbs[sbName], visited));
            }
            return related;
        }

        /// <summary>
        /// For each IPO it rebuilds compiledSBs, vars and SBnames from its sub-blocks' parse
        /// results, runs the MSB and variable fixups, checks the variables used in QS4, and
        /// refreshes the resource tree.
        /// </summary>
        public void postTranslateIPOs()
        {
            foreach (KeyValuePair<string, IPO> kvp in ipos)
            {
                kvp.Value.compiledSBs = new Dictionary<string, List<QMQCStatement>>();
                kvp.Value.vars = new List<string>();
                kvp.Value.SBnames = new Dictionary<string, int>();

                int SBCount = 0;
                foreach (SFCSB sb in kvp.Value.sbs)
                {
                    // Sub-blocks are numbered 0, 1, 2 in the order of the IPO's sbs list.
                    kvp.Value.SBnames[sb.ID] = SBCount++;
                    List<QMQCStatement> parseResult = (sb.Code as QS4Document).QMQCParseResults.stmts;
                    foreach (string varName in ((sb.Code as QS4Document).QMQCParseResults.parser.Vars))
                    {
                        // System variables are left out, and each other variable is listed once,
                        // in order of first appearance.
                        if (kvp.Value.SystemVariables.Contains(varName))
                            continue;

                        if (!kvp.Value.vars.Contains(varName))
                            kvp.Value.vars.Add(varName);
                    }
                    List<QMQCStatement> newstmts = new List<QMQCStatement>();
                    foreach (QMQCStatement stmt in parseResult)
                        newstmts.Add((QMQCStatement)stmt.Clone());
                    kvp.Value.compiledSBs.Add(sb.ID, newstmts);
                }

                // All MSB fixups run before any variable fixup, and only after every sub-block of
                // the IPO is in compiledSBs, SBnames and vars, so each fixup sees the complete
                // tables.
                foreach (KeyValuePair<string, List<QMQCStatement>> sbp in kvp.Value.compiledSBs)
                {
                    foreach (QMQCStatement stmt in sbp.Value)
                    {
                        foreach (MOP mop in stmt.ilist.ilist)
                        {
                            if (mop is MOP_MSBFIX)
                                (mop as MOP_MSBFIX).fixupMSB(kvp.Value);
                        }
                    }
                }
                foreach (KeyValuePair<string, List<QMQCStatement>> sbp in kvp.Value.compiledSBs)
                {
                    foreach (QMQCStatement stmt in sbp.Value)
                    {
                        foreach (MOP mop in stmt.ilist.ilist)
                        {
                            if (mop is MOP_VARFIX)
                                (mop as MOP_VARFIX).fixupVar(kvp.Value);
                        }
                    }
                }
            }

            bool errors = false;
            foreach (KeyValuePair<string, IPO> ipo in ipos)
            {
                IPO ipoattr = ipo.Value;
                // A variable used in QS4 code but not declared in any of that IPO's sub-blocks
                // reports its stored error.
                foreach (KeyValuePair<string, QS4ErrorInfo> qei in ipoattr.varsUsedInQS4)
                    if (!ipoattr.vars.Contains(qei.Key))
                    {
                        QS4ErrorDS.Instance.addError(qei.Value);
                        errors = true;
                    }
            }

            // The tree is rebuilt on resTree's UI thread. One error in any IPO leaves every IPO's
            // node list cleared and empty.
            MethodInvoker Invoker = delegate()
            {
                foreach (KeyValuePair<string, IPO> ipo in ipos)
                {
                    ipo.Value.Nodes.Clear();
                    ipo.Value.Nodes.Override.Sort = Infragistics.Win.UltraWinTree.SortType.None;
                    if (!errors)
                        foreach (String var in ipo.Value.vars)
                            ipo.Value.Nodes.Add(null, var);
                }
            };
            // Invoke failures, such as a tree whose window handle does not exist yet, are ignored.
            try
            {
                QBMain.MainForm.resTree.Invoke(Invoker);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Each read returns the current value and then increments it. From 8 on, a read still
        /// returns the value but reports error 2022, so the ninth read in a step returns 8 with an
        /// error.
        /// </summary>
        public int SSI
        {
            get
            {
                if (this._SSI >= 8)
                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(this.translatingObject, this.translatingStatement, 2022));
                return this._SSI++;
            }
            set
            {
                this._SSI = value;
            }
        }

        private string uniqueSN
        {
            get
            {
                // Zero-padded to four digits: "__0000", "__0001"; past 9999 the number simply
                // grows longer.
                const string format = "__{0:0000}";
                return string.Format(format, unique++);
            }
        }

        private string newFunc
        {
            get
            {
                // Gives "__F_0", "__F_1" and so on.
                return "__F_" + cunique++;
            }
        }

        /// <summary>
        /// Appends the condition, lets rewriteCTable transform it in place, and returns its index
        /// as a string, for example "0" for the first entry.
        /// </summary>
        private string conditional(string condition)
        {
            this.ctable.Add(condition);
            this.rewriteCTable(this.ctable.Count - 1);
            return (this.ctable.Count - 1).ToString();
        }

        private string inlineConditional(string code)
        {
            // The numbered marker keeps identical inline conditions as separate entries.
            string condition = "/* INLINE_" + this.cdcunique++ + " */ " + code;
            this.ctable.Add(condition);
            this.rewriteCTable(this.ctable.Count - 1);
            return (this.ctable.Count - 1).ToString();
        }

        private string assign(string variable, string @operator, string expression)
        {
            // Parts are joined with no spaces: ("x", "=", "1") gives "x=1".
            string code = variable + @operator + expression;
            this.atable.Add(code);
            this.rewriteATable(this.atable.Count - 1);
            return (this.atable.Count - 1).ToString();
        }

        /// <summary>
        /// If the last instruction in code is a store pointing at a valid atable entry, the new
        /// assignment is merged into that entry instead of adding a new instruction, so one store
        /// performs both.
        /// </summary>
        private void assign(IList<GCode> code, string variable, string @operator, string expression)
        {
            string store = variable + @operator + expression;
            if (code.Count > 0)
            {
                QS2_Store36990 assignInst = code[code.Count - 1] as QS2_Store36990;
                if (assignInst != null)
                {
                    int atableIndex = int.Parse(assignInst.Value);
                    // Negative indexes, such as the "-1" store added for the start step, are never
                    // merged into.
                    if (atableIndex >= 0)
                    {
                        // The old text is saved because rewriteATable works on the entry at an
                        // index. The new store is rewritten there alone, then the old text is put
                        // back in front: "a=1" becomes "a=1;" plus a line break and tabs, then the
                        // rewritten "b=2".
                        string atableStore = this.atable[atableIndex];
                        this.atable[atableIndex] = store;
                        this.rewriteATable(atableIndex);
                        this.atable[atableIndex] = atableStore + ";\r\n\t\t\t\t\t\t" + this.atable[atableIndex];
                        return;
                    }
                }
            }
            this.atable.Add(store);
            this.rewriteATable(this.atable.Count - 1);
            code.Add(new QS2_Store36990((this.atable.Count - 1).ToString()));
        }

        private string inline(string code)
        {
            // Shares the cdunique counter with inlineInst, so markers stay distinct across both
            // methods.
            code = "/* INLINE_" + this.cdunique++ + " */ " + code;    // for safety
            this.atable.Add(code);
            this.rewriteATable(this.atable.Count - 1);
            return (this.atable.Count - 1).ToString();
        }

        private string inlineInst(string code, string command)
        {
            // Like inline, but the marker also names the command that produced the code.
            code = "/* INLINE_" + this.cdunique++ + ": " + command + " */ " + code;    // for safety
            this.atable.Add(code);
            this.rewriteATable(this.atable.Count - 1);
            return (this.atable.Count - 1).ToString();
        }

        private string addFunction(string name)
        {
            // Produces a call that passes task, such as "__F_0(task)".
            string code = name + "(task)";
            this.atable.Add(code);
            this.rewriteATable(this.atable.Count - 1);
            return (this.atable.Count - 1).ToString();
        }

        /// <summary>
        /// The yield index is the last entry in currentLineArray, so a debugHeaderUpdate call that
        /// adds an entry must come first. With an optimization level of 3 or more on the first
        /// pass, the yield happens only on the task's first pass.
        /// </summary>
        private string debugTrailer(bool firstPass)
        {
            if (firstPass && (int)activeController.Controller.Optimization >= 3)
            {
                return " if ((Q4T(task))->firstPass) lineYield(task," + (this.currentLineArray.Count - 1) + ");";
            }
            return " lineYield(task," + (this.currentLineArray.Count - 1) + ");";
        }

        private string debugHeaderEmbedded(TFE parentTFE, SFCBase sfc, QS4Statement stmt, string ins)
        {
            string parent_type = sfc.ToString();
            string child_type= "";

            // Skips the last dot and three more characters: "QuickBuilder.SFC.SFCStep" becomes
            // "Step", then "STEP(S1)".
            parent_type = parent_type.Substring(parent_type.LastIndexOf('.') + 4);
            parent_type = parent_type.ToUpper() + "(" + sfc.ID + ")";
            
            if (parent_type.StartsWith("STEP"))
            {
                child_type = parentTFE.ToString();
                child_type = child_type.Substring(child_type.LastIndexOf('.') + 4);
                child_type = child_type.ToUpper() + "(" + parentTFE.ID + "):";
            }
            else if (parent_type.StartsWith("DONE"))
            {
                child_type = parentTFE.ToString();
                child_type = child_type.Substring(child_type.LastIndexOf('.') + 4);
                child_type = child_type.ToUpper() + "(" + parentTFE.ID + "):";
                // A Done is labelled as a step with the same ID: "DONE(D1)" becomes "STEP(D1)".
                parent_type = "STEP" + parent_type.Substring(4, parent_type.Length - 4);
            }
            


            string newInfo = child_type + parent_type + ":LINE " + stmt.line + "->" + ins;
            return newInfo;
        }

        private string debugHeaderUpdate(string newInfo, bool firstPass)
        {
            int offset = 1;
            string line = newInfo;
            string firstPassReload = "";

            if (firstPass && this.activeController.Controller.Optimization == QuickBuilder.ProjectResources.ControllerResource.optimizeTypes.optimized_Quickstep_debug)
                firstPassReload = "if ((Q4T(task))->firstPass) ";

            // Text from the first '@' on is dropped, unless '@' is the first character.
            int p = newInfo.IndexOf('@');
            if (p > 0)
                line = line.Substring(0, p);

            // Already-escaped quotes become '?' first, so the next line does not escape them
            // twice. Then say "hi" becomes say \"hi\", which fits in a C string literal.
            line = line.Replace("\\\"", "?");
            line = line.Replace("\"", "\\\"");
            OPTIMIZED_LINE_ENTRY le = new OPTIMIZED_LINE_ENTRY(offset, line);

            // Only the two debug modes record a line entry and point currentStep at it; other
            // modes emit just a C comment.
            if (this.activeController.Controller.Optimization == QuickBuilder.ProjectResources.ControllerResource.optimizeTypes.optimized_debug || this.activeController.Controller.Optimization == QuickBuilder.ProjectResources.ControllerResource.optimizeTypes.optimized_Quickstep_debug)
            {
                this.currentLineArray.Add(le);
                return "// " + line + "\r\n\t\t" + firstPassReload + "Q4T(task)->currentStep = (void *)&currentLine["+(this.currentLineArray.Count-1)+"];";
            }
            else
                return "// " + line + "\r\n\t\t";
        }
        private string debugHeaderUpdate(string newInfo, int type)
        {
            // A negative type marks an exception line, which is always recorded, whatever the
            // optimization mode.
            bool exceptionLine = type < 0;
            string line = newInfo;
            int p = newInfo.IndexOf('@');
            if (p > 0)
                line = line.Substring(0, p);
            line = line.Replace("\\\"", "?");
            line = line.Replace("\"", "\\\"");
            OPTIMIZED_LINE_ENTRY le = new OPTIMIZED_LINE_ENTRY(type, line);
            if (!exceptionLine && (this.activeController.Controller.Optimization != QuickBuilder.ProjectResources.ControllerResource.optimizeTypes.optimized_debug && this.activeController.Controller.Optimization != QuickBuilder.ProjectResources.ControllerResource.optimizeTypes.optimized_Quickstep_debug))
            {
                return "// " + line + "\r\n\t\t";
            }
            this.currentLineArray.Add(le);
            return "// " + line + "\r\n\t\tQ4T(task)->currentStep = (void *)&currentLine["+(this.currentLineArray.Count-1)+"];";
        }

        public void translateQS4Step(SFCBase sfc, ControllerNode controller)
        {
            // SSI numbering restarts for each step.
            this.SSI = 0;
            this.translatingObject = sfc;

            // Initialization for the start step runs before the empty-code check, so it happens
            // even when the start step has no code.
            if (sfc.Equals(this.startStep))
                handleInitialization(controller);

            string code = sfc.getCodeAsText(true);
            if (code == null)
                return;
            if (code.Length == 0)
                return;

            // Stays null when the object's parent or the object itself is not a TFE.
            this.parentTFE = sfc.ParentTFEorSelf as TFE;
            QS4Document qs4Code = new QS4Document("step", code);
            qs4Code.Parse();
            qs4Code.QS4ParseResults.stmts.stepname = sfc.QS2StepName;

            if (sfc.Equals(this.startStep))
            {
                // A "-1" store marks the start step; its negative index also keeps assign from
                // merging later stores into it.
                qs4Code.QS4ParseResults.stmts.code.Add(new QS2_Store36990("-1"));
            }

            if (sfc is SFCCStep)
            {
                // A C-step's C text goes to ccode under a new function name, and a store calling
                // that function is appended to the step's code.
                string codeAsC = sfc.CodeAsC;
                this.ccode.Add(codeAsC);
                string func = this.addFunction(this.newFunc);
                qs4Code.QS4ParseResults.stmts.code.Add(new QS2_Store36990(func));
            }

            // Translation runs on the step's own parsed code list, then the statements are
            // recorded in all.
            this.translate(sfc, qs4Code.QS4ParseResults.stmts, qs4Code.QS4ParseResults.stmts.code, false);
            this.all[sfc] = qs4Code.QS4ParseResults.stmts;
        }
        #endregion
    }
}
