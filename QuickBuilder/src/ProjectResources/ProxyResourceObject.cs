/*
 * Wraps one ResourceObjectNode and presents its data as flat properties, most of which forward
 * straight to the node's own members. The EtherCAT fields are read by testing the node's concrete
 * type, and node types without them fall back to "NA". Only Name, Group, Description and Overrides
 * write back to the node, and Overrides checks the register against the Variable or NVVariable
 * rules before storing it.
 */
using System;
using System.Xml.Serialization;

namespace QuickBuilder.ProjectResources
{
    [Serializable]
    public class ProxyResourceObject
    {
        /// <summary>
        /// The wrapped node. Most getters dereference it directly, so it must be set before they
        /// are read.
        /// </summary>
        public ResourceObjectNode obj;

        public ProxyResourceObject(ResourceObjectNode obj)
        {
            this.obj = obj;
        }

        /// <summary>
        /// The node's position within its parent collection, as the node reports it.
        /// </summary>
        public int N
        {
            get
            {
                return this.obj.IndexInParentCollection;
            }
        }

        /// <summary>
        /// Maps the node's TypeName string back to the enum through ResourceObject.ObjectType.
        /// </summary>
        public ResourceObject.ResourceObjectTypeEnum ObjectType
        {
            get
            {
                return ResourceObject.ObjectType(obj.TypeName);
            }
        }

        public string Name
        {
            get
            {
                return this.obj.FriendlyName;
            }
            set
            {
                this.obj.FriendlyName = value;
            }
        }

        public string Controller
        {
            get
            {
                return this.obj.ControllerName;
            }
        }

        public string Module
        {
            get
            {
                return this.obj.ModuleName;
            }
        }

        public string Channel
        {
            get
            {
                return this.obj.LogicalName;
            }
        }

        public string Group
        {
            get
            {
                return this.obj.Group;
            }
            set
            {
                this.obj.Group = value;
            }
        }

        /// <summary>
        /// Only Variable and NVVariable carry EtherCAT index strings. Every other node type reports
        /// "NA", and ECAT_WR_IDX below follows the same rule.
        /// </summary>
        public string ECAT_RD_IDX
        {
            get
            {
                if (obj is Variable)
                    return ((Variable)obj).ECAT_RD_IDX;
                if (obj is NVVariable)
                    return ((NVVariable)obj).ECAT_RD_IDX;
                return "NA";
            }
        }

        public string ECAT_WR_IDX
        {
            get
            {
                if (obj is Variable)
                    return ((Variable)obj).ECAT_WR_IDX;
                if (obj is NVVariable)
                    return ((NVVariable)obj).ECAT_WR_IDX;
                return "NA";
            }
        }

        /// <summary>
        /// The types are tested in order. Variable and NVVariable return the enum as it is, while
        /// the digital and analog I/O types have their value cast to
        /// ResourceObjectNode.EtherCAT_SlaveEnum. Any other type yields NA.
        /// </summary>
        public ResourceObjectNode.EtherCAT_SlaveEnum EtherCAT_Slave
        {
            get
            {
                if (obj is Variable)
                    return ((Variable)obj).EtherCAT_Slave;
                if (obj is NVVariable)
                    return ((NVVariable)obj).EtherCAT_Slave;
                if (obj is DigitalOutput)
                    return (ResourceObjectNode.EtherCAT_SlaveEnum)((DigitalOutput)obj).EtherCAT_Slave;
                if (obj is DigitalInput)
                    return (ResourceObjectNode.EtherCAT_SlaveEnum)((DigitalInput)obj).EtherCAT_Slave;
                if (obj is AnalogOutput)
                    return (ResourceObjectNode.EtherCAT_SlaveEnum)((AnalogOutput)obj).EtherCAT_Slave;
                if (obj is AnalogInput)
                    return (ResourceObjectNode.EtherCAT_SlaveEnum)((AnalogInput)obj).EtherCAT_Slave;
                 return ResourceObjectNode.EtherCAT_SlaveEnum.NA;
            }
        }

        public bool UnAssigned
        {
            get
            {
                return this.obj.IsInUnassigned;
            }
        }

        public bool UnDefined
        {
            get
            {
                return this.obj is UndefinedResource ;
            }
        }

        /// <summary>
        /// The getter returns the stored override for any node. The setter acts only on Variable
        /// and NVVariable, so assigning to any other node type is silently ignored.
        /// </summary>
        public int Overrides
        {
            get
            {
                return this.obj.QS2RegisterOverride;
            }
            set
            {
                if (this.obj is Variable || this.obj is NVVariable)
                {
                    // NVVariable is tested first, so an object that is both kinds is held to the
                    // non-volatile rules. A rejected register shows an info message and leaves the
                    // old override in place.
                    if (this.obj is NVVariable)
                    {
                        if (!NVVariable.isNVVariable(this.obj.ObjectType, value))
                        {
                            QBMain.Info("Invalid Non-volatile Register storage requested, possibly volatile or can not store type requested.");
                            return;
                        }
                    }
                    else if (this.obj is Variable)
                    {
                        // For example, a float32 Variable given 36050 passes because it lies in
                        // the local range 36001–36100. Given 500, it fails and nothing is stored.
                        if (!Variable.isVariable(this.obj.ObjectType, value))
                        {
                            QBMain.Info("Invalid Volatile Register storage requested, possibly non-volatile or can not store type requested.");
                            return;
                        }
                    }
                    this.obj.QS2RegisterOverride = value;
                }
            }
        }

        /// <summary>
        /// Reports 0 when the node has no Assignment, and otherwise the assigned register number.
        /// </summary>
        public int Assignments
        {
            get
            {
                if (this.obj.Assignment == null)
                    return 0;
                else
                    return this.obj.Assignment.QS2RegNum;
            }
        }

        public int Refs
        {
            get
            {
                return this.obj.References.Count;
            }
        }

        public string Description
        {
            get
            {
                return this.obj.Description;
            }
            set
            {
                this.obj.Description = value;
            }
        }

        /// <summary>
        /// Storage and DType return the enum names of the node's ObjectStorage and ObjectType,
        /// produced with ToString.
        /// </summary>
        public string Storage
        {
            get
            {
                return this.obj.ObjectStorage.ToString();
            }
        }

        public string DType
        {
            get
            {
                return this.obj.ObjectType.ToString();
            }
        }
    }
}
