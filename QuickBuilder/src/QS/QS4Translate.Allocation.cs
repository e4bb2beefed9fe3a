/*
 * Allocates a controller's resources to registers and, in TwinCAT_QBMode, builds EtherCAT PDO
 * entry XML and name-to-index mapping records for them. allocateResources walks the resource list
 * twice. The first pass allocates variables, non-volatile variables and physical I/O through
 * allocateVar, allocateNVar and allocatePhysical, registers IPOs and QS4 objects by name, and
 * stops on unknown types or bad names. The second pass appends read entries (#x6000) to
 * _e_slave_TxPDO and write entries (#x7000) to _e_slave_RxPDO, offsetting float variable indices
 * by the sizes of the e_slave_*_REG_INT and e_slave_*_REG_FLOAT lists. A final scan of rtable
 * reports any two resources that share a register number, and the method returns true unless the
 * first pass failed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Windows.Forms;
using TXTextControl;
using QuickBuilder.Project;
using QuickBuilder.ProjectResources;
using System.Text.RegularExpressions;
using QuickBuilder.SFC;

namespace QuickBuilder.QS
{
        #region QS4Translate Class - QS4 Project translation methods

        /// <summary>
        /// QS4Translate Class - QS4 Project translation methods
        /// </summary>
        public partial class QS4Translate
        {
            #region Register Allocation Methods
            /// <summary>
            /// Allocate resources to registers
            /// </summary>
            /// <param name="controller">Controller resource containing resources to allocate.</param>
            /// <returns>True if successful, false on failure.</returns>
            private bool allocateResources(ControllerNode controller)
            {
                // Both passes walk this same list in order, so its order decides the order in
                // which entries are appended to each PDO group and to the mapping lists.
                List<ResourceObjectNode> resList = controller.Controller.ResObjCollection;
                // The list goes to initAllocator before any allocation or registration below is
                // attempted.
                initAllocator(resList);
                // Holds digital inputs and outputs whose PDO entries the first pass already wrote,
                // so that the second pass does not write them again. A resource lands here only
                // when allocatePhysical rejected it in TwinCAT_QBMode, and analog resources are
                // never added.
                List<ResourceObjectNode> firstPassMapped = new List<ResourceObjectNode>();

                // First pass. In the else-if chain below, the first matching type test decides how
                // a resource is handled. For example, axes are handled inside the IPO branch and
                // never reach the IQS4Object test.
                foreach (ResourceObjectNode obj in resList)
                {
                    //if resource is in the Unassigned Group, skip it.
                    if (obj.IsInUnassigned)
                    {
                        //LNG:2028 - Unassigned object: \"object name\" will not be accessible in ladder programs.
                        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(controller, QS4ErrorType.warning, 2028, obj.ToString()+":  "));
                        // An unassigned resource only gets warning 2028 and is not allocated,
                        // registered or type-checked here, and translation carries on with the
                        // next resource.
                        continue;
                    }

                    if (obj is QuickBuilder.ProjectResources.Variable)
                    {
                        // A true result means the variable is allocated and needs nothing more in
                        // this pass; its PDO entries, if any, come from the second pass.
                        if (allocateVar(controller, obj))
                            continue;
                        if (obj.IsInUnassigned)
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(controller, QS4ErrorType.warning, 2028, obj.ToString()+":  "));
                            continue;
                        }
                        else
                        {
                            // Error 2007 ends the whole allocation. Anything earlier iterations
                            // added to ipos, QS4Objects or the PDO lists stays in place when false
                            // is returned.
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(controller, QS4ErrorType.error, 2007, obj.ToString()+":  "));
                            return false;
                        }
                    }
                    else if (obj is QuickBuilder.ProjectResources.NVVariable)
                    {
                        // Non-volatile variables follow the same protocol as Variables, using
                        // allocateNVar: success continues, and failure gives either a warning or
                        // error 2007 with false.
                        if (allocateNVar(controller, obj))
                            continue;
                        if (obj.IsInUnassigned)
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(controller, QS4ErrorType.warning, 2028, obj.ToString()+":  "));
                            continue;
                        }
                        else
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(controller, QS4ErrorType.error, 2007, obj.ToString()+":  "));
                            return false;
                        }
                    }
                    else if (obj is QuickBuilder.ProjectResources.DigitalInput
                        || obj is QuickBuilder.ProjectResources.DigitalOutput
                        || obj is QuickBuilder.ProjectResources.AnalogInput
                        || obj is QuickBuilder.ProjectResources.AnalogOutput)
                    {
                        // Only a failed allocatePhysical leads into the TwinCAT entry code. A
                        // successful allocation falls out of the chain with nothing else done,
                        // which leaves the resource's PDO entries to the second pass.
                        if (!allocatePhysical(controller, obj))
                        {
                            // Outside TwinCAT_QBMode a failed physical allocation adds no error
                            // and no entry; the continue below is reached directly.
                            if (controller.Controller.ECATMode == ControllerResource.ecatModeTypes.TwinCAT_QBMode)
                            {
                                // The resource is marked before its entries are built. Analog
                                // inputs and outputs are handled by neither inner branch, so in
                                // TwinCAT_QBMode their entries always come from the second pass.
                                if (obj is DigitalInput || obj is DigitalOutput)
                                    firstPassMapped.Add(obj);
                                if (obj is QuickBuilder.ProjectResources.DigitalInput)
                                {
                                    // An ECAT index string of "NA" or empty means there is no
                                    // entry in that direction; otherwise it is read as a 1-based
                                    // position number.
                                    DigitalInput dIn = obj as DigitalInput;
                                    //read entry
                                    if (dIn.ECAT_RD_IDX != "NA" && dIn.ECAT_RD_IDX.Length > 0)
                                    {
                                        // Convert.ToInt32 throws on text that is not a number, and
                                        // nothing in this method catches it.
                                        int rest_INT = Convert.ToInt32(dIn.ECAT_RD_IDX);
                                        // Each mapping record is one comma-separated line: name,
                                        // type name, assignment, object type, direction, and the
                                        // raw index string.
                                        _e_slave_mapping_R.Add(dIn.FriendlyName + ", " + dIn.TypeName + ", " + dIn.Assignment + ", " + dIn.ObjectType.ToString() + ", read, " +
                                                                dIn.ECAT_RD_IDX);
                                        //changed from 8 boundary to 16 boundary
                                        string e_slave = "          <Entry>\r\n            <Index DependOnSlot=\"1\">#x6000</Index>\r\n            <SubIndex>" + ((rest_INT - 1) % 16 + 1) + "</SubIndex>\r\n            <BitLen>32</BitLen>\r\n            <Name>" + dIn.FriendlyName + "</Name>\r\n            <DataType>DINT</DataType>\r\n          </Entry>";
                                        // Positions are grouped sixteen per PDO: (idx-1)/16 picks
                                        // the group list and (idx-1)%16+1 gives SubIndex 1..16.
                                        // For idx 16 that is group 0, SubIndex 16; idx 17 gives
                                        // group 1, SubIndex 1. Read entries use object index
                                        // #x6000 and go into _e_slave_TxPDO.
                                        _e_slave_TxPDO[(rest_INT - 1) / 16].Add(e_slave);
                                    }
                                    //write entry
                                    if (dIn.ECAT_WR_IDX != "NA" && dIn.ECAT_WR_IDX.Length > 0)
                                    {
                                        //idx number to slave name mapping
                                        int west_INT = Convert.ToInt32(dIn.ECAT_WR_IDX);
                                        // The write path mirrors the read path but uses
                                        // ECAT_WR_IDX, the "write" tag, object index #x7000 and
                                        // _e_slave_RxPDO.
                                        _e_slave_mapping_W.Add(dIn.FriendlyName + ", " + dIn.TypeName + ", " + dIn.Assignment + ", " + dIn.ObjectType.ToString() + ", write, " +
                                                                dIn.ECAT_WR_IDX);
                                        //changed from 8 boundary to 16 boundary
                                        string west = "          <Entry>\r\n            <Index DependOnSlot=\"1\">#x7000</Index>\r\n            <SubIndex>" + ((west_INT - 1) % 16 + 1) + "</SubIndex>\r\n            <BitLen>32</BitLen>\r\n            <Name>" + dIn.FriendlyName + "</Name>\r\n            <DataType>DINT</DataType>\r\n          </Entry>";
                                        // Example: ECAT_WR_IDX "35" gives group (35-1)/16 = 2 and
                                        // SubIndex 34%16+1 = 3.
                                        _e_slave_RxPDO[(west_INT - 1) / 16].Add(west);
                                    }
                                }
                                else if (obj is QuickBuilder.ProjectResources.DigitalOutput)
                                {
                                    // Digital outputs produce the same 32-bit DINT entries as
                                    // digital inputs; the type only selects which cast supplies
                                    // the fields.
                                    DigitalOutput dOut = obj as DigitalOutput;
                                    //read entry
                                    if (dOut.ECAT_RD_IDX != "NA" && dOut.ECAT_RD_IDX.Length > 0)
                                    {
                                        int rest_INT = Convert.ToInt32(dOut.ECAT_RD_IDX);
                                        _e_slave_mapping_R.Add(dOut.FriendlyName + ", " + dOut.TypeName + ", " + dOut.Assignment + ", " + dOut.ObjectType.ToString() + ", read, " +
                                                                dOut.ECAT_RD_IDX);
                                        //changed from 8 boundary to 16 boundary
                                        string e_slave = "          <Entry>\r\n            <Index DependOnSlot=\"1\">#x6000</Index>\r\n            <SubIndex>" + ((rest_INT - 1) % 16 + 1) + "</SubIndex>\r\n            <BitLen>32</BitLen>\r\n            <Name>" + dOut.FriendlyName + "</Name>\r\n            <DataType>DINT</DataType>\r\n          </Entry>";
                                        // A digital output that has a read index still gets a
                                        // TxPDO entry under #x6000, exactly as an input would.
                                        _e_slave_TxPDO[(rest_INT - 1) / 16].Add(e_slave);
                                    }
                                    //write entry
                                    if (dOut.ECAT_WR_IDX != "NA" && dOut.ECAT_WR_IDX.Length > 0)
                                    {
                                        //idx number to slave name mapping
                                        int west_INT = Convert.ToInt32(dOut.ECAT_WR_IDX);
                                        _e_slave_mapping_W.Add(dOut.FriendlyName + ", " + dOut.TypeName + ", " + dOut.Assignment + ", " + dOut.ObjectType.ToString() + ", write, " +
                                                                dOut.ECAT_WR_IDX);
                                        //changed from 8 boundary to 16 boundary
                                        string west = "          <Entry>\r\n            <Index DependOnSlot=\"1\">#x7000</Index>\r\n            <SubIndex>" + ((west_INT - 1) % 16 + 1) + "</SubIndex>\r\n            <BitLen>32</BitLen>\r\n            <Name>" + dOut.FriendlyName + "</Name>\r\n            <DataType>DINT</DataType>\r\n          </Entry>";
                                        _e_slave_RxPDO[(west_INT - 1) / 16].Add(west);
                                    }
                                }
                            }
                            // Every failed physical allocation reaches this continue, in any ECAT
                            // mode, so a rejected physical resource never produces an error in
                            // this method.
                            continue;
                        }
                    }
                    else if (obj is QuickBuilder.ProjectResources.IPO)
                    {
                        // An IPO that is unassigned only gets a warning. An axis with an empty
                        // name is let through without being registered. Any other IPO with an
                        // empty or already-registered name fails with 2024.
                        IPO anIPO = obj as IPO;
                        //if the resource is in the Unassigned Group, skip it.
                        if (anIPO.IsInUnassigned)
                        {
                            //LNG:2028 - Unassigned object: \"object name\" will not be accessible in ladder programs.
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(controller, QS4ErrorType.warning, 2028, obj.ToString()+":  "));
                        }
                        //This error check is not performed for Axises.
                        else if (((obj is QuickBuilder.ProjectResources.Axis) || (obj is QuickBuilder.ProjectResources.ECAT_Axis)) && anIPO.FriendlyName.Length == 0)
                        {
                            //This error check is not performed for Axises.
                        }
                        else if (ipos.ContainsKey(anIPO.FriendlyName) || anIPO.FriendlyName.Equals('?') || anIPO.FriendlyName.Length == 0)
                        {
                            //LNG:2024 - Unknown name: 'name'.
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(controller, QS4ErrorType.error, 2024, "Unknown name:  "));
                            // The first bad IPO name stops the pass, so resources after it in the
                            // list are not examined.
                            return false;
                        }
                        else
                        {
                            // IPOs are keyed by FriendlyName. Assigning a new sbs list and a new
                            // varsUsedInQS4 dictionary gives each registered IPO empty per-IPO
                            // collections for this translation.
                            ipos.Add(anIPO.FriendlyName, anIPO);
                            anIPO.sbs = new List<SFC.SFCSB>();
                            anIPO.varsUsedInQS4 = new Dictionary<string, QS4ErrorInfo>();
                        }
                    }
                    else if (obj is QuickBuilder.ProjectResources.IQS4Object)
                    {
                        // A QS4 object whose FriendlyName is already registered is reported like
                        // a duplicate IPO name and stops translation.
                        if (QS4Objects.ContainsKey(obj.FriendlyName))
                        {
                            //LNG:2024 - Unknown name: 'name'.
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(controller, QS4ErrorType.error, 2024, "Unknown name:  "));
                            return false;
                        }
                        // The ContainsKey test above guarantees that the name is new when Add
                        // runs.
                        QS4Objects.Add(obj.FriendlyName, obj as IQS4Object);
                    }
                    else if (obj is QuickBuilder.ProjectResources.SegmentedMove
                            || obj is QuickBuilder.ProjectResources.CAM
                            || obj is QuickBuilder.ProjectResources.Encoder
                            || obj is QuickBuilder.ProjectResources.PLS)
                    {
                    }
                    else
                    {
                        //LNG:2010 - An Object  \"copy path\", has invalid type: object type.
                        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(controller, QS4ErrorType.error, 2010, obj.ToString()+":  "));
                        // Any resource type not matched anywhere in this chain fails the whole
                        // allocation with error 2010.
                        return false;
                    }
                }

                // The second pass runs after every resource has been seen, so the int and float
                // register counts used for the offsets above are final. Physical resources not
                // already mapped by the first pass are mapped here in TwinCAT mode.
                foreach (ResourceObjectNode tempR in resList)
                {
                    //physical bits are allocated separately
                    if (tempR is QuickBuilder.ProjectResources.DigitalInput
                                || tempR is QuickBuilder.ProjectResources.DigitalOutput
                                || tempR is QuickBuilder.ProjectResources.AnalogInput
                                || tempR is QuickBuilder.ProjectResources.AnalogOutput)
                    {
                        // Digital resources already written by the first pass are skipped through
                        // firstPassMapped. Analog resources, and digital resources that
                        // allocatePhysical accepted, are written here. This branch has no
                        // unassigned test, so in TwinCAT_QBMode a physical resource that the first
                        // pass skipped as unassigned still gets entries.
                        if (controller.Controller.ECATMode == ControllerResource.ecatModeTypes.TwinCAT_QBMode && !firstPassMapped.Contains(tempR))
                        {
                            if (tempR is QuickBuilder.ProjectResources.DigitalInput)
                            {
                                // The digital input entries here follow the same rules as in the
                                // first pass, with 32-bit DINT entries grouped sixteen per PDO.
                                DigitalInput dIn = tempR as DigitalInput;
                                //read entry
                                if (dIn.ECAT_RD_IDX != "NA" && dIn.ECAT_RD_IDX.Length > 0)
                                {
                                    int rest_INT = Convert.ToInt32(dIn.ECAT_RD_IDX);
                                    _e_slave_mapping_R.Add(dIn.FriendlyName + ", " + dIn.TypeName + ", " + dIn.Assignment + ", " + dIn.ObjectType.ToString() + ", read, " +
                                                            dIn.ECAT_RD_IDX);
                                    //changed from 8 boundary to 16 boundary
                                    string e_slave = "          <Entry>\r\n            <Index DependOnSlot=\"1\">#x6000</Index>\r\n            <SubIndex>" + ((rest_INT - 1) % 16 + 1) + "</SubIndex>\r\n            <BitLen>32</BitLen>\r\n            <Name>" + dIn.FriendlyName + "</Name>\r\n            <DataType>DINT</DataType>\r\n          </Entry>";
                                    // Example: ECAT_RD_IDX "1" lands in TxPDO group 0 at SubIndex
                                    // 1.
                                    _e_slave_TxPDO[(rest_INT - 1) / 16].Add(e_slave);
                                }
                                //write entry
                                if (dIn.ECAT_WR_IDX != "NA" && dIn.ECAT_WR_IDX.Length > 0)
                                {
                                    //idx number to slave name mapping
                                    int west_INT = Convert.ToInt32(dIn.ECAT_WR_IDX);
                                    _e_slave_mapping_W.Add(dIn.FriendlyName + ", " + dIn.TypeName + ", " + dIn.Assignment + ", " + dIn.ObjectType.ToString() + ", write, " +
                                                            dIn.ECAT_WR_IDX);
                                    //changed from 8 boundary to 16 boundary
                                    string west = "          <Entry>\r\n            <Index DependOnSlot=\"1\">#x7000</Index>\r\n            <SubIndex>" + ((west_INT - 1) % 16 + 1) + "</SubIndex>\r\n            <BitLen>32</BitLen>\r\n            <Name>" + dIn.FriendlyName + "</Name>\r\n            <DataType>DINT</DataType>\r\n          </Entry>";
                                    _e_slave_RxPDO[(west_INT - 1) / 16].Add(west);
                                }
                            }
                            else if (tempR is QuickBuilder.ProjectResources.DigitalOutput)
                            {
                                // Digital outputs are handled here only when the first pass did
                                // not already map them.
                                DigitalOutput dOut = tempR as DigitalOutput;
                                //read entry
                                if (dOut.ECAT_RD_IDX != "NA" && dOut.ECAT_RD_IDX.Length > 0)
                                {
                                    int rest_INT = Convert.ToInt32(dOut.ECAT_RD_IDX);
                                    _e_slave_mapping_R.Add(dOut.FriendlyName + ", " + dOut.TypeName + ", " + dOut.Assignment + ", " + dOut.ObjectType.ToString() + ", read, " +
                                                            dOut.ECAT_RD_IDX);
                                    //changed from 8 boundary to 16 boundary
                                    string e_slave = "          <Entry>\r\n            <Index DependOnSlot=\"1\">#x6000</Index>\r\n            <SubIndex>" + ((rest_INT - 1) % 16 + 1) + "</SubIndex>\r\n            <BitLen>32</BitLen>\r\n            <Name>" + dOut.FriendlyName + "</Name>\r\n            <DataType>DINT</DataType>\r\n          </Entry>";
                                    _e_slave_TxPDO[(rest_INT - 1) / 16].Add(e_slave);
                                }
                                //write entry
                                if (dOut.ECAT_WR_IDX != "NA" && dOut.ECAT_WR_IDX.Length > 0)
                                {
                                    //idx number to slave name mapping
                                    int west_INT = Convert.ToInt32(dOut.ECAT_WR_IDX);
                                    _e_slave_mapping_W.Add(dOut.FriendlyName + ", " + dOut.TypeName + ", " + dOut.Assignment + ", " + dOut.ObjectType.ToString() + ", write, " +
                                                            dOut.ECAT_WR_IDX);
                                    //changed from 8 boundary to 16 boundary
                                    string west = "          <Entry>\r\n            <Index DependOnSlot=\"1\">#x7000</Index>\r\n            <SubIndex>" + ((west_INT - 1) % 16 + 1) + "</SubIndex>\r\n            <BitLen>32</BitLen>\r\n            <Name>" + dOut.FriendlyName + "</Name>\r\n            <DataType>DINT</DataType>\r\n          </Entry>";
                                    _e_slave_RxPDO[(west_INT - 1) / 16].Add(west);
                                }
                            }
                            else if (tempR is QuickBuilder.ProjectResources.AnalogInput)
                            {
                                // Analog inputs put the literal "int" in the mapping record
                                // instead of ObjectType.ToString(), but their XML entry is still a
                                // 32-bit DINT.
                                AnalogInput aIn = tempR as AnalogInput;
                                //read entry
                                if (aIn.ECAT_RD_IDX != "NA" && aIn.ECAT_RD_IDX.Length > 0)
                                {
                                    int rest_INT = Convert.ToInt32(aIn.ECAT_RD_IDX);
                                    _e_slave_mapping_R.Add(aIn.FriendlyName + ", " + aIn.TypeName + ", " + aIn.Assignment + ", int, read, " +
                                                            aIn.ECAT_RD_IDX);
                                    //changed from 8 boundary to 16 boundary
                                    string e_slave = "          <Entry>\r\n            <Index DependOnSlot=\"1\">#x6000</Index>\r\n            <SubIndex>" + ((rest_INT - 1) % 16 + 1) + "</SubIndex>\r\n            <BitLen>32</BitLen>\r\n            <Name>" + aIn.FriendlyName + "</Name>\r\n            <DataType>DINT</DataType>\r\n          </Entry>";
                                    // Analog read indices share the same TxPDO groups as digital
                                    // and variable read indices. Two resources with the same index
                                    // therefore get entries at the same group and SubIndex.
                                    _e_slave_TxPDO[(rest_INT - 1) / 16].Add(e_slave);
                                }
                                //write entry
                                if (aIn.ECAT_WR_IDX != "NA" && aIn.ECAT_WR_IDX.Length > 0)
                                {
                                    //idx number to slave name mapping
                                    int west_INT = Convert.ToInt32(aIn.ECAT_WR_IDX);
                                    _e_slave_mapping_W.Add(aIn.FriendlyName + ", " + aIn.TypeName + ", " + aIn.Assignment + ", int, write, " +
                                                            aIn.ECAT_WR_IDX);
                                    //changed from 8 boundary to 16 boundary
                                    string west = "          <Entry>\r\n            <Index DependOnSlot=\"1\">#x7000</Index>\r\n            <SubIndex>" + ((west_INT - 1) % 16 + 1) + "</SubIndex>\r\n            <BitLen>32</BitLen>\r\n            <Name>" + aIn.FriendlyName + "</Name>\r\n            <DataType>DINT</DataType>\r\n          </Entry>";
                                    _e_slave_RxPDO[(west_INT - 1) / 16].Add(west);
                                }
                            }
                            else if (tempR is QuickBuilder.ProjectResources.AnalogOutput)
                            {
                                // Analog outputs use the same literal "int" record and DINT entry
                                // as analog inputs.
                                AnalogOutput aOut = tempR as AnalogOutput;
                                //read entry
                                if (aOut.ECAT_RD_IDX != "NA" && aOut.ECAT_RD_IDX.Length > 0)
                                {
                                    int rest_INT = Convert.ToInt32(aOut.ECAT_RD_IDX);
                                    _e_slave_mapping_R.Add(aOut.FriendlyName + ", " + aOut.TypeName + ", " + aOut.Assignment + ", int, read, " +
                                                            aOut.ECAT_RD_IDX);
                                    //changed from 8 boundary to 16 boundary
                                    string e_slave = "          <Entry>\r\n            <Index DependOnSlot=\"1\">#x6000</Index>\r\n            <SubIndex>" + ((rest_INT - 1) % 16 + 1) + "</SubIndex>\r\n            <BitLen>32</BitLen>\r\n            <Name>" + aOut.FriendlyName + "</Name>\r\n            <DataType>DINT</DataType>\r\n          </Entry>";
                                    _e_slave_TxPDO[(rest_INT - 1) / 16].Add(e_slave);
                                }
                                //write entry
                                if (aOut.ECAT_WR_IDX != "NA" && aOut.ECAT_WR_IDX.Length > 0)
                                {
                                    //idx number to slave name mapping
                                    int west_INT = Convert.ToInt32(aOut.ECAT_WR_IDX);
                                    _e_slave_mapping_W.Add(aOut.FriendlyName + ", " + aOut.TypeName + ", " + aOut.Assignment + ", int, write, " +
                                                            aOut.ECAT_WR_IDX);
                                    //changed from 8 boundary to 16 boundary
                                    string west = "          <Entry>\r\n            <Index DependOnSlot=\"1\">#x7000</Index>\r\n            <SubIndex>" + ((west_INT - 1) % 16 + 1) + "</SubIndex>\r\n            <BitLen>32</BitLen>\r\n            <Name>" + aOut.FriendlyName + "</Name>\r\n            <DataType>DINT</DataType>\r\n          </Entry>";
                                    _e_slave_RxPDO[(west_INT - 1) / 16].Add(west);
                                }
                            }
                        }
                    }
                    else if (tempR is QuickBuilder.ProjectResources.Variable)
                    {
                        // Variables are filtered with IsUnassigned here rather than
                        // IsInUnassigned. No ECATMode test guards variable entries, so any
                        // variable with an index gets entries in every mode.
                        if (tempR.IsUnassigned)
                            continue;
                        // Only float64, float32 and int variables produce entries; any other
                        // ObjectType produces none.
                        if (tempR.ObjectType == QuickBuilder.ProjectResources.ResourceObjectNode.oType.float64)
                        {
                            //Read variable
                            if (((Variable)tempR).ECAT_RD_IDX != "NA" && ((Variable)tempR).ECAT_RD_IDX.Length > 0)
                            {
                                //idx number to slave name mapping
                                int rest_REAL = Convert.ToInt32(((Variable)tempR).ECAT_RD_IDX) + e_slave_read_REG_INT.Count + e_slave_read_REG_FLOAT.Count;
                                ((Variable)tempR).ECAT_RD_IDX_W = Convert.ToString(rest_REAL);
                                // ECAT_RD_IDX_W keeps the offset position (raw index + int read
                                // count + float read count), but rest_REAL is then reset to the
                                // raw index, so the XML entry is placed by the raw index. Example:
                                // raw "3" with 10 int and 5 float read registers gives
                                // ECAT_RD_IDX_W "18" and SubIndex 3 in group 0.
                                rest_REAL = Convert.ToInt32(((Variable)tempR).ECAT_RD_IDX);
                                _e_slave_mapping_R.Add(tempR.FriendlyName + ", " + tempR.TypeName + ", " + tempR.Assignment + ", " + tempR.ObjectType.ToString() + ", read, " +
                                                        ((Variable)tempR).ECAT_RD_IDX);
                                // float64 values become 64-bit LREAL entries.
                                string rest = "          <Entry>\r\n            <Index DependOnSlot=\"1\">#x6000</Index>\r\n            <SubIndex>" + ((rest_REAL - 1) % 16 + 1) + "</SubIndex>\r\n            <BitLen>64</BitLen>\r\n            <Name>" + tempR.FriendlyName + "</Name>\r\n            <DataType>LREAL</DataType>\r\n          </Entry>";
                                _e_slave_TxPDO[(rest_REAL - 1) / 16].Add(rest);
                            }
                            //Write variable
                            if (((Variable)tempR).ECAT_WR_IDX != "NA" && ((Variable)tempR).ECAT_WR_IDX.Length > 0)
                            {
                                // The write offset uses the write register lists,
                                // e_slave_write_REG_INT and e_slave_write_REG_FLOAT, not the read
                                // ones.
                                int west_REAL = Convert.ToInt32(((Variable)tempR).ECAT_WR_IDX) + e_slave_write_REG_INT.Count + e_slave_write_REG_FLOAT.Count;
                                ((Variable)tempR).ECAT_WR_IDX_W = Convert.ToString(west_REAL);
                                // As on the read side, the raw write index, not the offset one,
                                // places the RxPDO entry.
                                west_REAL = Convert.ToInt32(((Variable)tempR).ECAT_WR_IDX);
                                _e_slave_mapping_W.Add(tempR.FriendlyName + ", " + tempR.TypeName + ", " + tempR.Assignment + ", " + tempR.ObjectType.ToString() + ", write, " +
                                                        ((Variable)tempR).ECAT_WR_IDX); 

                                string west = "          <Entry>\r\n            <Index DependOnSlot=\"1\">#x7000</Index>\r\n            <SubIndex>" + ((west_REAL - 1) % 16 + 1) + "</SubIndex>\r\n            <BitLen>64</BitLen>\r\n            <Name>" + tempR.FriendlyName + "</Name>\r\n            <DataType>LREAL</DataType>\r\n          </Entry>";
                                _e_slave_RxPDO[(west_REAL - 1) / 16].Add(west);
                            }
                        }
                        else if (tempR.ObjectType == QuickBuilder.ProjectResources.ResourceObjectNode.oType.float32)
                        {
                            //Read variable
                            if (((Variable)tempR).ECAT_RD_IDX != "NA" && ((Variable)tempR).ECAT_RD_IDX.Length > 0)
                            {
                                //idx number to slave name mapping
                                int rest_REAL = Convert.ToInt32(((Variable)tempR).ECAT_RD_IDX) + e_slave_read_REG_INT.Count;
                                ((Variable)tempR).ECAT_RD_IDX_W = Convert.ToString(rest_REAL);

                                // Unlike float64, rest_REAL is not reset, so the XML entry is
                                // placed by the offset value. Example: raw "3" with 10 int read
                                // registers gives ECAT_RD_IDX_W "13" and SubIndex 13 in group 0;
                                // raw "10" gives 20, which is group 1, SubIndex 4.
                                _e_slave_mapping_R.Add(tempR.FriendlyName + ", " + tempR.TypeName + ", " + tempR.Assignment + ", " + tempR.ObjectType.ToString() + ", read, " +
                                                         ((Variable)tempR).ECAT_RD_IDX);

                                // float32 values become 32-bit REAL entries.
                                string rest = "          <Entry>\r\n            <Index DependOnSlot=\"1\">#x6000</Index>\r\n            <SubIndex>" + ((rest_REAL - 1) % 16 + 1) + "</SubIndex>\r\n            <BitLen>32</BitLen>\r\n            <Name>" + tempR.FriendlyName + "</Name>\r\n            <DataType>REAL</DataType>\r\n          </Entry>";
                                _e_slave_TxPDO[(rest_REAL - 1) / 16].Add(rest);
                            }
                            //Write variable
                            if (((Variable)tempR).ECAT_WR_IDX != "NA" && ((Variable)tempR).ECAT_WR_IDX.Length > 0)
                            {
                                //idx number to slave name mapping
                                int west_REAL = Convert.ToInt32(((Variable)tempR).ECAT_WR_IDX) + e_slave_write_REG_INT.Count;
                                ((Variable)tempR).ECAT_WR_IDX_W = Convert.ToString(west_REAL);

                                // The float32 write path offsets only by the int write count and
                                // keeps that offset for placing the entry.
                                _e_slave_mapping_W.Add(tempR.FriendlyName + ", " + tempR.TypeName + ", " + tempR.Assignment + ", " + tempR.ObjectType.ToString() + ", write, " +
                                                         ((Variable)tempR).ECAT_WR_IDX);

                                string west = "          <Entry>\r\n            <Index DependOnSlot=\"1\">#x7000</Index>\r\n            <SubIndex>" + ((west_REAL - 1) % 16 + 1) + "</SubIndex>\r\n            <BitLen>32</BitLen>\r\n            <Name>" + tempR.FriendlyName + "</Name>\r\n            <DataType>REAL</DataType>\r\n          </Entry>";
                                _e_slave_RxPDO[(west_REAL - 1) / 16].Add(west);
                            }
                        }
                        else if (tempR.ObjectType == QuickBuilder.ProjectResources.ResourceObjectNode.oType.@int)
                        {
                            //Read variable
                            if (((Variable)tempR).ECAT_RD_IDX != "NA" && ((Variable)tempR).ECAT_RD_IDX.Length > 0)
                            {
                                //idx number to slave name mapping
                                int rest_INT = Convert.ToInt32(((Variable)tempR).ECAT_RD_IDX);
                                // int variables are neither offset nor given an ECAT_*_IDX_W
                                // value; their raw index alone places a 32-bit DINT entry.
                                _e_slave_mapping_R.Add(tempR.FriendlyName + ", " + tempR.TypeName + ", " + tempR.Assignment + ", " + tempR.ObjectType.ToString() + ", read, " +
                                                         ((Variable)tempR).ECAT_RD_IDX);
                                string rest = "          <Entry>\r\n            <Index DependOnSlot=\"1\">#x6000</Index>\r\n            <SubIndex>" + ((rest_INT - 1) % 16 + 1) + "</SubIndex>\r\n            <BitLen>32</BitLen>\r\n            <Name>" + tempR.FriendlyName + "</Name>\r\n            <DataType>DINT</DataType>\r\n          </Entry>";
                                _e_slave_TxPDO[(rest_INT - 1) / 16].Add(rest);
                            }
                            //Write variable
                            if (((Variable)tempR).ECAT_WR_IDX != "NA" && ((Variable)tempR).ECAT_WR_IDX.Length > 0)
                            {
                                //idx number to slave name mapping
                                int west_INT = Convert.ToInt32(((Variable)tempR).ECAT_WR_IDX);
                                _e_slave_mapping_W.Add(tempR.FriendlyName + ", " + tempR.TypeName + ", " + tempR.Assignment + ", " + tempR.ObjectType.ToString() + ", write, " +
                                                         ((Variable)tempR).ECAT_WR_IDX);
                                string west = "          <Entry>\r\n            <Index DependOnSlot=\"1\">#x7000</Index>\r\n            <SubIndex>" + ((west_INT - 1) % 16 + 1) + "</SubIndex>\r\n            <BitLen>32</BitLen>\r\n            <Name>" + tempR.FriendlyName + "</Name>\r\n            <DataType>DINT</DataType>\r\n          </Entry>";
                                _e_slave_RxPDO[(west_INT - 1) / 16].Add(west);
                            }
                        }
                    }
                    // This is a separate if rather than part of the chain above, so it is tested
                    // for every resource whatever branch ran before it.
                    if (tempR is QuickBuilder.ProjectResources.NVVariable)
                    {

                        // Non-volatile variables are filtered with IsUnassigned and, like
                        // Variables, get entries without any ECATMode test.
                        if (!tempR.IsUnassigned)
                        {
                            if (tempR.ObjectType == QuickBuilder.ProjectResources.ResourceObjectNode.oType.float64)
                            {
                                //Read variable
                                if (((NVVariable)tempR).ECAT_RD_IDX != "NA" && ((NVVariable)tempR).ECAT_RD_IDX.Length > 0)
                                {
                                    //idx number to slave name mapping
                                    int rest_REAL = Convert.ToInt32(((NVVariable)tempR).ECAT_RD_IDX) + e_slave_read_REG_INT.Count + e_slave_read_REG_FLOAT.Count;
                                    ((NVVariable)tempR).ECAT_RD_IDX_W = Convert.ToString(rest_REAL);
                                    // As for float64 Variables, the _W value carries the offset
                                    // (ints + floats) while the entry uses the raw index.
                                    rest_REAL = Convert.ToInt32(((NVVariable)tempR).ECAT_RD_IDX);
                                    _e_slave_mapping_R.Add(tempR.FriendlyName + ", " + tempR.TypeName + ", " + tempR.Assignment + ", " + tempR.ObjectType.ToString() + ", read, " +
                                                            ((NVVariable)tempR).ECAT_RD_IDX);
                                    string rest = "          <Entry>\r\n            <Index DependOnSlot=\"1\">#x6000</Index>\r\n            <SubIndex>" + ((rest_REAL - 1) % 16 + 1) + "</SubIndex>\r\n            <BitLen>64</BitLen>\r\n            <Name>" + tempR.FriendlyName + "</Name>\r\n            <DataType>LREAL</DataType>\r\n          </Entry>";
                                    _e_slave_TxPDO[(rest_REAL - 1) / 16].Add(rest);
                                }
                                //Write variable
                                if (((NVVariable)tempR).ECAT_WR_IDX != "NA" && ((NVVariable)tempR).ECAT_WR_IDX.Length > 0)
                                {
                                    // The write offset adds the int and float write register
                                    // counts.
                                    int west_REAL = Convert.ToInt32(((NVVariable)tempR).ECAT_WR_IDX) + e_slave_write_REG_INT.Count + e_slave_write_REG_FLOAT.Count;
                                    ((NVVariable)tempR).ECAT_WR_IDX_W = Convert.ToString(west_REAL);
                                    west_REAL = Convert.ToInt32(((NVVariable)tempR).ECAT_WR_IDX);
                                    _e_slave_mapping_W.Add(tempR.FriendlyName + ", " + tempR.TypeName + ", " + tempR.Assignment + ", " + tempR.ObjectType.ToString() + ", write, " +
                                                            ((NVVariable)tempR).ECAT_WR_IDX);
                                    string west = "          <Entry>\r\n            <Index DependOnSlot=\"1\">#x7000</Index>\r\n            <SubIndex>" + ((west_REAL - 1) % 16 + 1) + "</SubIndex>\r\n            <BitLen>64</BitLen>\r\n            <Name>" + tempR.FriendlyName + "</Name>\r\n            <DataType>LREAL</DataType>\r\n          </Entry>";
                                    _e_slave_RxPDO[(west_REAL - 1) / 16].Add(west);
                                }
                            }
                            else if (tempR.ObjectType == QuickBuilder.ProjectResources.ResourceObjectNode.oType.float32)
                            {
                                //Read variable
                                if (((NVVariable)tempR).ECAT_RD_IDX != "NA" && ((NVVariable)tempR).ECAT_RD_IDX.Length > 0)
                                {
                                    //idx number to slave name mapping
                                    int rest_REAL = Convert.ToInt32(((NVVariable)tempR).ECAT_RD_IDX) + e_slave_read_REG_INT.Count;
                                    ((NVVariable)tempR).ECAT_RD_IDX_W = Convert.ToString(rest_REAL);
                                    // float32 NV read entries are placed by the offset index (raw
                                    // + int read count), as for Variables.
                                    _e_slave_mapping_R.Add(tempR.FriendlyName + ", " + tempR.TypeName + ", " + tempR.Assignment + ", " + tempR.ObjectType.ToString() + ", read, " +
                                                             ((NVVariable)tempR).ECAT_RD_IDX);
                                    string rest = "          <Entry>\r\n            <Index DependOnSlot=\"1\">#x6000</Index>\r\n            <SubIndex>" + ((rest_REAL - 1) % 16 + 1) + "</SubIndex>\r\n            <BitLen>32</BitLen>\r\n            <Name>" + tempR.FriendlyName + "</Name>\r\n            <DataType>REAL</DataType>\r\n          </Entry>";
                                    _e_slave_TxPDO[(rest_REAL - 1) / 16].Add(rest);
                                }
                                //Write variable
                                if (((NVVariable)tempR).ECAT_WR_IDX != "NA" && ((NVVariable)tempR).ECAT_WR_IDX.Length > 0)
                                {
                                    // float32 NV write entries are likewise offset by the int
                                    // write count only, and placed by that offset.
                                    int west_REAL = Convert.ToInt32(((NVVariable)tempR).ECAT_WR_IDX) + e_slave_write_REG_INT.Count;
                                    ((NVVariable)tempR).ECAT_WR_IDX_W = Convert.ToString(west_REAL);
                                    _e_slave_mapping_W.Add(tempR.FriendlyName + ", " + tempR.TypeName + ", " + tempR.Assignment + ", " + tempR.ObjectType.ToString() + ", write, " +
                                                             ((NVVariable)tempR).ECAT_WR_IDX);
                                    string west = "          <Entry>\r\n            <Index DependOnSlot=\"1\">#x7000</Index>\r\n            <SubIndex>" + ((west_REAL - 1) % 16 + 1) + "</SubIndex>\r\n            <BitLen>32</BitLen>\r\n            <Name>" + tempR.FriendlyName + "</Name>\r\n            <DataType>REAL</DataType>\r\n          </Entry>";
                                    _e_slave_RxPDO[(west_REAL - 1) / 16].Add(west);
                                }
                            }
                            else if (tempR.ObjectType == QuickBuilder.ProjectResources.ResourceObjectNode.oType.@int)
                            {
                                //Read variable
                                if (((NVVariable)tempR).ECAT_RD_IDX != "NA" && ((NVVariable)tempR).ECAT_RD_IDX.Length > 0)
                                {
                                    //idx number to slave name mapping
                                    int rest_INT = Convert.ToInt32(((NVVariable)tempR).ECAT_RD_IDX);
                                    // int NV variables use their raw index unchanged, with no _W
                                    // value set.
                                    _e_slave_mapping_R.Add(tempR.FriendlyName + ", " + tempR.TypeName + ", " + tempR.Assignment + ", " + tempR.ObjectType.ToString() + ", read, " +
                                                             ((NVVariable)tempR).ECAT_RD_IDX);
                                    string rest = "          <Entry>\r\n            <Index DependOnSlot=\"1\">#x6000</Index>\r\n            <SubIndex>" + ((rest_INT - 1) % 16 + 1) + "</SubIndex>\r\n            <BitLen>32</BitLen>\r\n            <Name>" + tempR.FriendlyName + "</Name>\r\n            <DataType>DINT</DataType>\r\n          </Entry>";
                                    _e_slave_TxPDO[(rest_INT - 1) / 16].Add(rest);
                                }
                                //Write variable
                                if (((NVVariable)tempR).ECAT_WR_IDX != "NA" && ((NVVariable)tempR).ECAT_WR_IDX.Length > 0)
                                {
                                    //idx number to slave name mapping
                                    int west_INT = Convert.ToInt32(((NVVariable)tempR).ECAT_WR_IDX);
                                    _e_slave_mapping_W.Add(tempR.FriendlyName + ", " + tempR.TypeName + ", " + tempR.Assignment + ", " + tempR.ObjectType.ToString() + ", write, " +
                                                             ((NVVariable)tempR).ECAT_WR_IDX);
                                    string west = "          <Entry>\r\n            <Index DependOnSlot=\"1\">#x7000</Index>\r\n            <SubIndex>" + ((west_INT - 1) % 16 + 1) + "</SubIndex>\r\n            <BitLen>32</BitLen>\r\n            <Name>" + tempR.FriendlyName + "</Name>\r\n            <DataType>DINT</DataType>\r\n          </Entry>";
                                    _e_slave_RxPDO[(west_INT - 1) / 16].Add(west);
                                }
                            }
                        }
                    }
                }




                //Try to find overlaps in register usage.
                ArrayList done = new ArrayList();
                // Every ordered pair of rtable keys is compared, so each pair is visited twice.
                // The done list prevents a pair from being reported again once both of its keys
                // have appeared in a report.
                foreach (String key in rtable.Keys)
                {
                    QS2Resource firstRes = (QS2Resource)rtable[key];
                    foreach (String key2 in rtable.Keys)
                    {
                        QS2Resource secondRes = (QS2Resource)rtable[key2];
                        if (!key.Equals(key2))
                        {
                            // A pair is reported unless both keys are already in done. Example: if
                            // A, B and C all use register 5, (A,B) is reported, then (A,C) because
                            // C is new, and every later pair is skipped: two errors for three
                            // keys. Which pairs get reported depends on rtable's key order.
                            if (firstRes.QS2RegNum == secondRes.QS2RegNum && (!done.Contains(key) || !done.Contains(key2)))
                            {
                                //This is given an error because this would be a bug in previous Quick Builder code.
                                //No overlap detection code is written into QS4, because there is no overlap.
                                //LNG:2030 - Warning: found that object of type '{0}', '{1}' name '{2}' and object of type '{3}', '{4}', name '{5}' have the same register assignment {6}.
                                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(controller, QS4ErrorType.error, 2030, firstRes.obj.TypeName + " " + firstRes.TypeAndStorage + " '" + key + "' and " + secondRes.obj.TypeName + " " + secondRes.TypeAndStorage + " '" + key2 + "' have the same register assignment: " + secondRes.QS2RegNum));
                                // Both keys are recorded so that the reverse pair (key2, key) is
                                // skipped later.
                                if (!done.Contains(key))
                                    done.Add(key);
                                if (!done.Contains(key2))
                                    done.Add(key2);
                            }
                        }
                    }
                }

                // Overlap reports are added with error severity but do not change the result; once
                // the first pass completes, true is returned.
                return true;
            }
            #endregion
        }
        #endregion
}
