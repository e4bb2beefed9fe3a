/*
 * Describes a project resource node for a variable held in fixed register ranges, with optional
 * access from an EtherCAT master. The static isNVVariable check decides whether a type and
 * register pair belongs to this kind of node. initObjProps declares the editable properties and
 * their defaults. The EtherCAT_Slave setter keeps the two index properties in step with the access
 * mode.
 */
using System;
using System.Drawing;
using Northwoods.Go;
using System.Windows.Forms;
using QuickBuilder.Project;

namespace QuickBuilder.ProjectResources
{
    public class NVVariable : ResourceObjectNode, ILogical
    {
        public const int START_REGISTER = +36701;
        public const int END_REGISTER = 36800;
        public const int INT_EXTENDED_START_REGISTER = +32001;
        public const int INT_EXTENDED_END_REGISTER = +36000;
        public const int INT_START_REGISTER = 501;
        public const int INT_END_REGISTER = 1000;

        public NVVariable()
        {
            Override.NodeAppearance.Image = IconIndex;
        }
        /// <summary>
        /// Float and string types are accepted only in 36701..36800. Any other type is also
        /// accepted in 32001..36000 or 501..1000. For example, an int at 600 fails the first and
        /// second tests but falls in 501..1000, so it returns true. A float32 at 600 is rejected by
        /// the first branch and returns false.
        /// </summary>
        public static bool isNVVariable(ResourceObjectNode.oType type, int reg)
        {
            if (((type == ResourceObjectNode.oType.float64) || (type == ResourceObjectNode.oType.float32) || (type == ResourceObjectNode.oType.@string)) &&
                ((reg < START_REGISTER) || (reg > END_REGISTER)))
            {
                return false;
            }
            else if ((reg < START_REGISTER) || (reg > END_REGISTER))
            {
                if ((reg < INT_EXTENDED_START_REGISTER) || (reg > INT_EXTENDED_END_REGISTER))
                {
                    if ((reg < INT_START_REGISTER) || (reg > INT_END_REGISTER))
                        return false;
                }
            }
            return true;
        }
        public override void initObjProps()
        {
            // Defaults are int, scalar, NA, and "NA" for both indices. The array is assigned
            // before base.initObjProps runs.
            objProps = new ResourceObjectProperties[]
            {
                new ResourceObjectProperties("type","type",typeof(ResourceObjectNode.oType),oType.@int),
                new ResourceObjectProperties("storage", "storage", typeof(ResourceObjectNode.oArray), oArray.scalar),
                new ResourceObjectProperties("EtherCAT_Slave","Set to NA when not public, else read, write, or read_write depending on access desired from Master perspective.", typeof(EtherCAT_SlaveEnum), EtherCAT_SlaveEnum.NA),
                new ResourceObjectProperties("ECAT_RD_IDX", "Master 36840[slave#][index] index to read value.", typeof(String), "NA"),
                new ResourceObjectProperties("ECAT_WR_IDX", "Master 36841[slave#][index] index to write value", typeof(String), "NA")
            };
            base.initObjProps();
        }


        public override int IconIndex
        {
            get { return 29; }
        }

        public override string TypeName
        {
            get { return "NVariable"; }
        }
        #region ILogical Members
        /// <summary>
        /// Each write-only setter here is paired with a read-only getter below it, and both use the
        /// same properties key.
        /// </summary>
        public String ECAT_RD_IDX_W
        {
            set { properties["ECAT_RD_IDX"] = value; }
        }
        public String ECAT_RD_IDX
        {
            get { return (String)properties["ECAT_RD_IDX"]; }
        }
        public String ECAT_WR_IDX_W
        {
            set { properties["ECAT_WR_IDX"] = value; }
        }
        public String ECAT_WR_IDX
        {
            get { return (String)properties["ECAT_WR_IDX"]; }
        }

        public EtherCAT_SlaveEnum EtherCAT_Slave
        {
            get { return (EtherCAT_SlaveEnum)properties["EtherCAT_Slave"]; }
            set { properties["EtherCAT_Slave"] = value;
                // The chained assignment sets both indices to "NA" whenever public access is
                // switched off, so no stale index outlives the NA mode.
                if (value == EtherCAT_SlaveEnum.NA) { ECAT_RD_IDX_W = ECAT_WR_IDX_W = "NA"; }
            }
        }

        #endregion
    }
}
