/*
 * Assigns controller register numbers to volatile and non-volatile variable nodes, and records
 * which of those registers appear in the EtherCAT slave read and write tables. initAllocator must
 * run first. It resets the four next-free counters and fills usedRegisters with every register
 * already claimed by an assignment or override; allocateVar and allocateNVar check that list while
 * stepping their counters. Each allocator takes a positive override first, then an existing
 * assignment that lies in range, then the next free counter value for the node's type and storage,
 * and stores the result in the node and in rtable. addEtherCAT_RegReference appends a chosen
 * register to the matching per-type read or write list and stores on the node its one-based
 * position in that list.
 */
using System;
using System.Collections.Generic;
using QuickBuilder.Project;
using QuickBuilder.ProjectResources;
using EtherCAT_SlaveEnum = QuickBuilder.ProjectResources.ResourceObjectNode.EtherCAT_SlaveEnum;

namespace QuickBuilder.QS
{
    public partial class QS4Translate
    {
        /// <summary>
        /// Resets the allocation counters and rebuilds usedRegisters from the given nodes, so it
        /// has to run before any allocateVar or allocateNVar call. Nodes other than Variable and
        /// NVVariable add nothing. Calling it again discards the earlier list and restarts every
        /// counter.
        /// </summary>
        private void initAllocator(IEnumerable<ResourceObjectNode> nodes)
        {
            //these are starting numbers - beginning of the variable area / NV area of the controller
            //NOTE! that starting numbers can be greater than the starting hard values, as a starter
            //value has to be accounted for
            volVar = 36101;
            // volVar supplies volatile int/boolean arrays and every volatile float, string and any
            // variable, so these kinds share one sequence capped at 36700. nvVar is shared the
            // same way for non-volatile nodes and is capped at 36800.
            nvVar = 36701;
            // volInt supplies volatile scalar int/boolean registers from 9 up to 500, with
            // 126..132 skipped in allocateVar. nvInt supplies non-volatile scalar ones from 32001
            // up to 36000.
            volInt = 9;
            nvInt = 32001;

            //needs to be scanned through pre-assigned opertype ones and fill in used registers
            usedRegisters = new List<int>();
            // A node holds its register either through an Assignment or, when it has none, through
            // a positive QS2RegisterOverride. Either number goes into usedRegisters so that the
            // allocator loops step past it. Duplicates do no harm because the list is only queried
            // with Contains.
            foreach (ResourceObjectNode R in nodes)
            {
                if (R.Assignment == null)
                {
                    if (R.QS2RegisterOverride > 0 && (R is Variable || R is NVVariable))
                    {
                        //special case, this variable should be allocated as a register
                        usedRegisters.Add(R.QS2RegisterOverride);
                    }
                }
                else
                {
                    // Assigned numbers are recorded whether or not they lie in the range the
                    // allocators accept. An out-of-range assignment is later dropped in favour of
                    // a counter value, but its old number still makes the counter skip it.
                    if (R is Variable || R is NVVariable)
                    {
                        usedRegisters.Add(R.Assignment.QS2RegNum);
                    }
                }
            }
        }

        /// <summary>
        /// Appends register rn to the slave list that matches the node's kind, value type and
        /// EtherCAT_Slave setting, then writes that list's new Count as a string into ECAT_RD_IDX_W
        /// or ECAT_WR_IDX_W, so the stored index is one-based. For example, if e_slave_read_REG_INT
        /// already holds two registers, a Read node gets rn appended and ECAT_RD_IDX_W set to "3".
        /// A setting or node kind that matches no branch leaves every list untouched. Calling it
        /// twice for one node appends rn twice and overwrites the index.
        /// </summary>
        private void addEtherCAT_RegReference(ResourceObjectNode node, int rn)
        {
            // Checked before anything else, so in this mode no list grows and the index properties
            // keep whatever values they already had.
            if (activeController.Controller.ECATMode == ControllerResource.ecatModeTypes.CTC_Standalone)
            {
                // Special case, no etherCAT symbols allowed in standalone mode
                return;
            }

            // Digital inputs only register for Read; any other setting on them adds nothing.
            if (node is DigitalInput)
            {
                if (((DigitalInput)node).EtherCAT_Slave == DigitalInput.EtherCAT_SlaveEnum.Read)
                {
                    e_slave_read_REG_INT.Add(rn);
                    ((DigitalInput)node).ECAT_RD_IDX_W = e_slave_read_REG_INT.Count.ToString();
                }
            }
            else if (node is DigitalOutput)
            {
                // Digital outputs use the INT lists for every setting; the FLOAT and DOUBLE lists
                // are chosen only in the Variable and NVVariable branches.
                if (((DigitalOutput)node).EtherCAT_Slave == DigitalOutput.EtherCAT_SlaveEnum.Read)
                {
                    e_slave_read_REG_INT.Add(rn);
                    ((DigitalOutput)node).ECAT_RD_IDX_W = e_slave_read_REG_INT.Count.ToString();
                }
                else if (((DigitalOutput)node).EtherCAT_Slave == DigitalOutput.EtherCAT_SlaveEnum.Write)
                {
                    e_slave_write_REG_INT.Add(rn);
                    ((DigitalOutput)node).ECAT_WR_IDX_W = e_slave_write_REG_INT.Count.ToString();
                }
                else if (((DigitalOutput)node).EtherCAT_Slave == DigitalOutput.EtherCAT_SlaveEnum.Read_Write)
                {
                    // Read_Write puts rn in both lists, and each index comes from its own list's
                    // Count. The read and write indices of one node can therefore differ, e.g. 4
                    // in the read list and 2 in the write list.
                    e_slave_read_REG_INT.Add(rn);
                    e_slave_write_REG_INT.Add(rn);
                    ((DigitalOutput)node).ECAT_WR_IDX_W = e_slave_write_REG_INT.Count.ToString();
                    ((DigitalOutput)node).ECAT_RD_IDX_W = e_slave_read_REG_INT.Count.ToString();
                }

            }
            else if (node is AnalogInput)
            {
                // Analog inputs, like digital ones, only register for Read, and they use the INT
                // list.
                if (((AnalogInput)node).EtherCAT_Slave == AnalogInput.EtherCAT_SlaveEnum.Read)
                {
                    e_slave_read_REG_INT.Add(rn);
                    ((AnalogInput)node).ECAT_RD_IDX_W = e_slave_read_REG_INT.Count.ToString();
                }
            }
            else if (node is AnalogOutput)
            {
                // Analog outputs also go to the INT lists, for all three settings.
                if (((AnalogOutput)node).EtherCAT_Slave == AnalogOutput.EtherCAT_SlaveEnum.Read)
                {
                    e_slave_read_REG_INT.Add(rn);
                    ((AnalogOutput)node).ECAT_RD_IDX_W = e_slave_read_REG_INT.Count.ToString();
                }
                else if (((AnalogOutput)node).EtherCAT_Slave == AnalogOutput.EtherCAT_SlaveEnum.Write)
                {
                    e_slave_write_REG_INT.Add(rn);
                    ((AnalogOutput)node).ECAT_WR_IDX_W = e_slave_write_REG_INT.Count.ToString();

                }
                else if (((AnalogOutput)node).EtherCAT_Slave == AnalogOutput.EtherCAT_SlaveEnum.Read_Write)
                {
                    e_slave_read_REG_INT.Add(rn);
                    e_slave_write_REG_INT.Add(rn);
                    ((AnalogOutput)node).ECAT_WR_IDX_W = e_slave_write_REG_INT.Count.ToString();
                    ((AnalogOutput)node).ECAT_RD_IDX_W = e_slave_read_REG_INT.Count.ToString();
                }
            }
            else if (node is Variable)
            {
                // For variables, ObjectType picks the list family: int and boolean share the INT
                // lists, float32 uses FLOAT and float64 uses DOUBLE. String and any variables fall
                // through every branch and are never added.
                if (node.ObjectType == ResourceObjectNode.oType.@int ||
                    node.ObjectType == ResourceObjectNode.oType.boolean)
                {
                    if (((Variable)node).EtherCAT_Slave == EtherCAT_SlaveEnum.Read)
                    {
                        e_slave_read_REG_INT.Add(rn);
                        ((Variable)node).ECAT_RD_IDX_W = e_slave_read_REG_INT.Count.ToString();
                    }
                    else if (((Variable)node).EtherCAT_Slave == EtherCAT_SlaveEnum.Write)
                    {
                        e_slave_write_REG_INT.Add(rn);
                        ((Variable)node).ECAT_WR_IDX_W = e_slave_write_REG_INT.Count.ToString();
                    }
                    else if (((Variable)node).EtherCAT_Slave == EtherCAT_SlaveEnum.Read_Write)
                    {
                        // Here the read index is written before the write list grows. The result
                        // matches the output branches because each index reads only its own list.
                        e_slave_read_REG_INT.Add(rn);
                        ((Variable)node).ECAT_RD_IDX_W = e_slave_read_REG_INT.Count.ToString();
                        e_slave_write_REG_INT.Add(rn);
                        ((Variable)node).ECAT_WR_IDX_W = e_slave_write_REG_INT.Count.ToString();
                    }

                }


                else if (node.ObjectType == ResourceObjectNode.oType.float32)
                {

                    // Float32 variables get their own numbering, so their first entry is index "1"
                    // however many INT entries exist.
                    if (((Variable)node).EtherCAT_Slave == EtherCAT_SlaveEnum.Read)
                    {
                        e_slave_read_REG_FLOAT.Add(rn);
                        ((Variable)node).ECAT_RD_IDX_W = e_slave_read_REG_FLOAT.Count.ToString();
                    }
                    else if (((Variable)node).EtherCAT_Slave == EtherCAT_SlaveEnum.Write)
                    {
                        e_slave_write_REG_FLOAT.Add(rn);
                        ((Variable)node).ECAT_WR_IDX_W = e_slave_write_REG_FLOAT.Count.ToString();
                    }
                    else if (((Variable)node).EtherCAT_Slave == EtherCAT_SlaveEnum.Read_Write)
                    {
                        e_slave_read_REG_FLOAT.Add(rn);
                        ((Variable)node).ECAT_RD_IDX_W = e_slave_read_REG_FLOAT.Count.ToString();
                        e_slave_write_REG_FLOAT.Add(rn);
                        ((Variable)node).ECAT_WR_IDX_W = e_slave_write_REG_FLOAT.Count.ToString();
                    }

                }
                else if (node.ObjectType == ResourceObjectNode.oType.float64)
                {
                    // Float64 variables are numbered separately again, in the DOUBLE lists.
                    if (((Variable)node).EtherCAT_Slave == EtherCAT_SlaveEnum.Read)
                    {
                        e_slave_read_REG_DOUBLE.Add(rn);
                        ((Variable)node).ECAT_RD_IDX_W = e_slave_read_REG_DOUBLE.Count.ToString();
                    }
                    else if (((Variable)node).EtherCAT_Slave == EtherCAT_SlaveEnum.Write)
                    {
                        e_slave_write_REG_DOUBLE.Add(rn);
                        ((Variable)node).ECAT_WR_IDX_W = e_slave_write_REG_DOUBLE.Count.ToString();
                    }
                    else if (((Variable)node).EtherCAT_Slave == EtherCAT_SlaveEnum.Read_Write)
                    {
                        e_slave_read_REG_DOUBLE.Add(rn);
                        ((Variable)node).ECAT_RD_IDX_W = e_slave_read_REG_DOUBLE.Count.ToString();
                        e_slave_write_REG_DOUBLE.Add(rn);
                        ((Variable)node).ECAT_WR_IDX_W = e_slave_write_REG_DOUBLE.Count.ToString();
                    }
                }

            }
            else if (node is NVVariable)
            {
                // Non-volatile variables append to the same lists as volatile ones. The indices
                // therefore count across both kinds, in the order the allocators call this method.
                if (node.ObjectType == ResourceObjectNode.oType.@int ||
                    node.ObjectType == ResourceObjectNode.oType.boolean)
                {
                    if (((NVVariable)node).EtherCAT_Slave == EtherCAT_SlaveEnum.Read)
                    {
                        e_slave_read_REG_INT.Add(rn);
                        ((NVVariable)node).ECAT_RD_IDX_W = e_slave_read_REG_INT.Count.ToString();
                    }
                    else if (((NVVariable)node).EtherCAT_Slave == EtherCAT_SlaveEnum.Write)
                    {
                        e_slave_write_REG_INT.Add(rn);
                        ((NVVariable)node).ECAT_WR_IDX_W = e_slave_write_REG_INT.Count.ToString();
                    }
                    else if (((NVVariable)node).EtherCAT_Slave == EtherCAT_SlaveEnum.Read_Write)
                    {
                        e_slave_read_REG_INT.Add(rn);
                        ((NVVariable)node).ECAT_RD_IDX_W = e_slave_read_REG_INT.Count.ToString();
                        e_slave_write_REG_INT.Add(rn);
                        ((NVVariable)node).ECAT_WR_IDX_W = e_slave_write_REG_INT.Count.ToString();
                    }

                }


                else if (node.ObjectType == ResourceObjectNode.oType.float32)
                {

                    if (((NVVariable)node).EtherCAT_Slave == EtherCAT_SlaveEnum.Read)
                    {
                        e_slave_read_REG_FLOAT.Add(rn);
                        ((NVVariable)node).ECAT_RD_IDX_W = e_slave_read_REG_FLOAT.Count.ToString();
                    }
                    else if (((NVVariable)node).EtherCAT_Slave == EtherCAT_SlaveEnum.Write)
                    {
                        e_slave_write_REG_FLOAT.Add(rn);
                        ((NVVariable)node).ECAT_WR_IDX_W = e_slave_write_REG_FLOAT.Count.ToString();
                    }
                    else if (((NVVariable)node).EtherCAT_Slave == EtherCAT_SlaveEnum.Read_Write)
                    {
                        e_slave_read_REG_FLOAT.Add(rn);
                        ((NVVariable)node).ECAT_RD_IDX_W = e_slave_read_REG_FLOAT.Count.ToString();
                        e_slave_write_REG_FLOAT.Add(rn);
                        ((NVVariable)node).ECAT_WR_IDX_W = e_slave_write_REG_FLOAT.Count.ToString();
                    }

                }

                else if (node.ObjectType == ResourceObjectNode.oType.float64)
                {

                    if (((NVVariable)node).EtherCAT_Slave == EtherCAT_SlaveEnum.Read)
                    {

                        e_slave_read_REG_DOUBLE.Add(rn);
                        ((NVVariable)node).ECAT_RD_IDX_W = e_slave_read_REG_DOUBLE.Count.ToString();
                    }
                    else if (((NVVariable)node).EtherCAT_Slave == EtherCAT_SlaveEnum.Write)
                    {
                        e_slave_write_REG_DOUBLE.Add(rn);
                        ((NVVariable)node).ECAT_WR_IDX_W = e_slave_write_REG_DOUBLE.Count.ToString();

                    }
                    else if (((NVVariable)node).EtherCAT_Slave == EtherCAT_SlaveEnum.Read_Write)
                    {
                        e_slave_read_REG_DOUBLE.Add(rn);
                        ((NVVariable)node).ECAT_RD_IDX_W = e_slave_read_REG_DOUBLE.Count.ToString();
                        e_slave_write_REG_DOUBLE.Add(rn);
                        ((NVVariable)node).ECAT_WR_IDX_W = e_slave_write_REG_DOUBLE.Count.ToString();
                    }
                }

            }
            
        
        }

        /// <summary>
        /// Chooses a register for a volatile variable node. It returns false, after logging an
        /// error, when the type is unsupported or its counter runs past the range. The order is: a
        /// positive QS2RegisterOverride, taken as is with no range or usedRegisters check; then an
        /// existing Assignment whose number lies in the range for the node's kind; then the next
        /// counter value. The do-while repeats only for counter values found in usedRegisters, and
        /// each pass uses up one counter value.
        /// </summary>
        private bool allocateVar(ControllerNode controller, ResourceObjectNode node)
        {
            // chosen marks an override. It ends the loop on the first pass even when the override
            // number is also in usedRegisters, which is expected because initAllocator records
            // overrides there.
            bool chosen = false;
            int resNum;
            ResourceObjectNode.oType desiredType;
            QS2Resource res;

            //figure out registers given type
            
            //allocate register
            do
            {
                // Int and boolean nodes split by storage: scalars use the small volInt range,
                // while arrays share volVar with the float, string and any types.
                if (node.ObjectType == ResourceObjectNode.oType.@int ||
                    node.ObjectType == ResourceObjectNode.oType.boolean)
                {
                    if (node.ObjectStorage == ResourceObjectNode.oArray.scalar)
                    {
                        // A scalar override gets its EtherCAT reference here, which is why the
                        // call after the loop is skipped when the override is positive.
                        if (node.QS2RegisterOverride > 0)
                        {
                            chosen = true;
                            resNum = (int)node.QS2RegisterOverride;
                            addEtherCAT_RegReference(node, resNum);
                        }
                        else
                        {
                            //if user assigned a value, we use the value, but we still make sure it is in the right range
                            if (node.Assignment != null)
                            {
                                // An accepted assignment returns at once, reusing the node's
                                // existing resource with its type and storage refreshed. It is not
                                // checked against usedRegisters, where its own number already
                                // sits.
                                if (node.Assignment.QS2RegNum >= 9 && node.Assignment.QS2RegNum <= 500)
                                {
                                    node.Assignment.type = node.ObjectType;
                                    node.Assignment.storage = node.ObjectStorage;
                                    rtable[node.FriendlyName] = node.Assignment;
                                    addEtherCAT_RegReference(node, node.Assignment.QS2RegNum);
                                    return true;
                                }
                                //else ignore assignment!
                            }

                            // The post-increment hands out the current value. After 125 is issued
                            // the counter jumps to 133, so 126 through 132 never come from the
                            // counter, although the range test above still accepts assignments in
                            // that span.
                            resNum = volInt++;
                            if (volInt == 126) volInt = 133;
                            // The test is on the issued number, so 500 is still valid and the
                            // first failure comes at 501. The counter has already advanced, so
                            // later counter-based scalar requests fail as well.
                            if (resNum > 500)
                            {
                                //ran out of registers!!! ERROR!
                                QS4ErrorDS.Instance.addError(
                                    new QS4ErrorInfo(controller, QS4ErrorType.error, 2013));
                                return false;
                            }
                        }
                    }
                    else
                    {
                        // An array override makes no EtherCAT reference: none is made here, and
                        // the call after the loop runs only when the override is zero.
                        if (node.QS2RegisterOverride > 0)
                        {
                            chosen = true;
                            resNum = (int)node.QS2RegisterOverride;
                        }
                        else
                        {
                            //if user assigned a value, we use the value, but we still make sure it is in the right range
                            if (node.Assignment != null)
                            {
                                // An accepted array assignment in the volatile range also returns
                                // without an EtherCAT reference, unlike a scalar one.
                                if (node.Assignment.QS2RegNum >= 36101 && node.Assignment.QS2RegNum <= 36700)
                                {
                                    node.Assignment.type = node.ObjectType;
                                    node.Assignment.storage = node.ObjectStorage;
                                    rtable[node.FriendlyName] = node.Assignment;
                                    return true;
                                }
                                //else ignore assignment!
                            }

                            // volVar is shared with the float, string and any branch below, so
                            // arrays and those types interleave in one sequence. 36700 is the last
                            // number it can issue.
                            resNum = volVar++;
                            if (resNum > 36700)
                            {
                                //ran out of registers!!! ERROR!
                                QS4ErrorDS.Instance.addError(
                                    new QS4ErrorInfo(controller, QS4ErrorType.error, 2015));
                                return false;
                            }
                        }
                    }
                    desiredType = node.ObjectType;
                }
                else if (node.ObjectType == ResourceObjectNode.oType.float64 || node.ObjectType == ResourceObjectNode.oType.float32 ||
                    node.ObjectType == ResourceObjectNode.oType.@string || node.ObjectType == ResourceObjectNode.oType.any)
                {
                    // An override for these types is referenced for EtherCAT immediately. For
                    // string and any, addEtherCAT_RegReference finds no matching branch and adds
                    // nothing.
                    if (node.QS2RegisterOverride > 0)
                    {
                        chosen = true;
                        resNum = (int)node.QS2RegisterOverride;

                        addEtherCAT_RegReference(node, resNum);

                    }
                    else
                    {
                        //if user assigned a value, we use the value, but we still make sure it is in the right range
                        if (node.Assignment != null)
                        {
                            if (node.Assignment.QS2RegNum >= 36101 && node.Assignment.QS2RegNum <= 36700)
                            {
                                node.Assignment.type = node.ObjectType;
                                node.Assignment.storage = node.ObjectStorage;
                                rtable[node.FriendlyName] = node.Assignment;

                                // Only float types are passed on, and both branches make the same
                                // call. String and any assignments are kept without an EtherCAT
                                // reference.
                                if (node.ObjectType == ResourceObjectNode.oType.float32)
                                {
                                    addEtherCAT_RegReference(node, node.Assignment.QS2RegNum);
                                }
                                else if (node.ObjectType == ResourceObjectNode.oType.float64)
                                {
                                    addEtherCAT_RegReference(node, node.Assignment.QS2RegNum);
                                }
                                return true;
                            }
                            //else ignore assignment!
                        }

                        // For example, with volVar at 36101 and 36101 in usedRegisters, the first
                        // pass issues 36101 and the loop repeats. The node then gets 36102 and
                        // volVar moves on to 36103.
                        resNum = volVar++;
                        if (resNum > 36700)
                        {
                            //ran out of registers!!! ERROR!
                            QS4ErrorDS.Instance.addError(
                                new QS4ErrorInfo(controller, QS4ErrorType.error, 2015));
                            return false;
                        }
                    }
                    desiredType = node.ObjectType;
                }
                else
                {
                    // An unsupported type logs error 100 with the type in the message and no
                    // controller, and leaves the node's Assignment unchanged.
                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.error, "Cannot handle data type: " + node.ObjectType, 100));
                    return false;
                }

            } while (!chosen && usedRegisters.Contains(resNum));

            // Reached only through an override or a counter value not in usedRegisters. A new
            // resource replaces any previous Assignment, including one dropped for being out of
            // range, and the rtable entry under FriendlyName is replaced as well.
            res = new QS2Resource(desiredType, node.ObjectStorage, resNum, node);
            node.Assignment = res;
            rtable[node.FriendlyName] = res; //add to new style hashtable

            // Override paths already made their reference inside the loop, or made none for
            // volatile arrays, so only counter-issued registers are referenced here.
            if (node.QS2RegisterOverride == 0) addEtherCAT_RegReference(node, resNum);

            return true;
        }

        /// <summary>
        /// Uses the same search order and loop as allocateVar, but for non-volatile variables.
        /// Scalar int and boolean nodes use nvInt over 32001..36000; arrays plus float, string and
        /// any share nvVar over 36701..36800. Unlike allocateVar, an override on an int or boolean
        /// array does get an EtherCAT reference. An unsupported type logs error 2016 against the
        /// controller, the same code used when nvVar runs out.
        /// </summary>
        private bool allocateNVar(ControllerNode controller, ResourceObjectNode node)
        {
            //figure out registers given type
            bool chosen = false;
            int resNum;
            ResourceObjectNode.oType desiredType;
            QS2Resource res;

            //allocate register
            do
            {
                if (node.ObjectType == ResourceObjectNode.oType.@int ||
                    node.ObjectType == ResourceObjectNode.oType.boolean)
                {
                    if (node.ObjectStorage == ResourceObjectNode.oArray.scalar)
                    {
                        if (node.QS2RegisterOverride > 0)
                        {
                            chosen = true;
                            resNum = (int)node.QS2RegisterOverride;
                            addEtherCAT_RegReference(node, resNum);
                        }
                        else
                        {
                            //if user assigned a value, we use the value, but we still make sure it is in the right range
                            if (node.Assignment != null)
                            {
                                // A scalar assignment within the non-volatile integer range is
                                // reused as is and referenced for EtherCAT, just as in the
                                // volatile scalar case.
                                if (node.Assignment.QS2RegNum >= 32001 && node.Assignment.QS2RegNum <= 36000)
                                {
                                    node.Assignment.type = node.ObjectType;
                                    node.Assignment.storage = node.ObjectStorage;
                                    rtable[node.FriendlyName] = node.Assignment;
                                    addEtherCAT_RegReference(node, node.Assignment.QS2RegNum);
                                    return true;
                                }
                                //else ignore assignment!
                            }

                            resNum = nvInt++;
                            // The test ">= 36001" makes 36000 the last number issued. As in
                            // allocateVar, the counter has already moved, so later counter-based
                            // requests also fail.
                            if (resNum >= 36001)
                            {
                                //ran out of registers!!! ERROR!
                                QS4ErrorDS.Instance.addError(
                                    new QS4ErrorInfo(controller, QS4ErrorType.error, 2014));
                                return false;
                            }
                        }
                    }
                    else
                    {
                        if (node.QS2RegisterOverride > 0)
                        {
                            chosen = true;
                            resNum = (int)node.QS2RegisterOverride;
                            // Unlike the volatile array path, an override here is referenced right
                            // away.
                            addEtherCAT_RegReference(node, resNum);
                        }
                        else
                        {
                            //if user assigned a value, we use the value, but we still make sure it is in the right range
                            if (node.Assignment != null)
                            {
                                // Non-ram integer assignments are kept only inside the retained
                                // 36701..36800 area.
                                if (node.Assignment.QS2RegNum >= 36701 && node.Assignment.QS2RegNum <= 36800)
                                {
                                    // A reused array assignment returns without any EtherCAT
                                    // reference.
                                    node.Assignment.type = node.ObjectType;
                                    node.Assignment.storage = node.ObjectStorage;
                                    rtable[node.FriendlyName] = node.Assignment;
                                    return true;
                                }
                                //else ignore assignment!
                            }

                            // nvVar is shared with the float, string and any branch below, and
                            // 36800 is its last valid number. From the 36701 start this leaves at
                            // most one hundred registers for all of these nodes together, fewer
                            // when some numbers are in usedRegisters.
                            resNum = nvVar++;
                            if (resNum > 36800)
                            {
                                //ran out of registers!!! ERROR!
                                QS4ErrorDS.Instance.addError(
                                    new QS4ErrorInfo(controller, QS4ErrorType.error, 2016));
                                return false;
                            }
                        }
                    }
                    desiredType = node.ObjectType;
                }
                else if (node.ObjectType == ResourceObjectNode.oType.float64 || node.ObjectType == ResourceObjectNode.oType.float32 ||
                    node.ObjectType == ResourceObjectNode.oType.@string || node.ObjectType == ResourceObjectNode.oType.any)
                {
                    // An override for non-volatile float, string or any nodes is referenced at
                    // once; string and any add nothing there.
                    if (node.QS2RegisterOverride > 0)
                    {
                        chosen = true;
                        resNum = (int)node.QS2RegisterOverride;
                        addEtherCAT_RegReference(node, resNum);
                    }
                    else
                    {
                        //if user assigned a value, we use the value, but we still make sure it is in the right range
                        if (node.Assignment != null)
                        {
                            if (node.Assignment.QS2RegNum >= 36701 && node.Assignment.QS2RegNum <= 36800)
                            {
                                node.Assignment.type = node.ObjectType;
                                node.Assignment.storage = node.ObjectStorage;
                                rtable[node.FriendlyName] = node.Assignment;

                                // As in allocateVar, only float32 and float64 assignments are
                                // referenced.
                                if (node.ObjectType == ResourceObjectNode.oType.float32)
                                {
                                    addEtherCAT_RegReference(node, node.Assignment.QS2RegNum);
                                }
                                else if (node.ObjectType == ResourceObjectNode.oType.float64)
                                {
                                    addEtherCAT_RegReference(node, node.Assignment.QS2RegNum);
                                }
                                return true;
                            }
                            //else ignore assignment!
                        }

                        resNum = nvVar++;
                        if (resNum > 36800)
                        {
                            //ran out of registers!!! ERROR!
                            QS4ErrorDS.Instance.addError(
                                new QS4ErrorInfo(controller, QS4ErrorType.error, 2016));
                            return false;
                        }
                    }
                    desiredType = node.ObjectType;
                }
                else
                {
                    //not understood!   ERROR!
                    QS4ErrorDS.Instance.addError(
                        new QS4ErrorInfo(controller, QS4ErrorType.error, 2016));
                    return false;

                }
            } while (!chosen && usedRegisters.Contains(resNum));

            // Stores the result the same way as allocateVar, so callers can read the register from
            // node.Assignment or from rtable.
            res = new QS2Resource(desiredType, node.ObjectStorage, resNum, node);
            node.Assignment = res;
            rtable[node.FriendlyName] = res; //add to new style hashtable

            // Every override path in this method has already referenced its register, so this call
            // is limited to numbers issued by the counters.
            if (node.QS2RegisterOverride == 0) addEtherCAT_RegReference(node, resNum);

            return true;
        }

    }
}
