/*
 * Tree node for a register-backed variable resource, with a static rule for which register numbers
 * it may use and typed accessors over its property bag. initObjProps defines the editable
 * properties and their defaults, then calls the base class. The EtherCAT slave setting and its two
 * index strings live in that bag, and setting the slave to a zero value resets both indexes.
 */
using System;
using System.Drawing;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinTree;
using QuickBuilder.Project;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace QuickBuilder.ProjectResources
{
    public class Variable : ResourceObjectNode, ILogical
    {
        /// <summary>
        /// All ranges are inclusive. Float and string values may only use START..END or
        /// LOCAL_START..LOCAL_END.
        /// </summary>
        public const int LOCAL_START_REGISTER = 36001;
        public const int LOCAL_END_REGISTER = 36100;
        public const int START_REGISTER = 36101;
        public const int END_REGISTER = 36700;
        public const int INT_START_REGISTER = 9;
        public const int INT_END_REGISTER = 500;
        public const int SPECIAL_START_REGISTER = 36804;
        public const int SPECIAL_END_REGISTER = 36811;

        public const int FLAG_START_REGISTER = 13201;
        public const int FLAG_END_REGISTER = 13328;

        /// <summary>
        /// Float and string types must fall inside one of the two allowed ranges. Every other type
        /// is accepted unless the register lies in one of three blocked ranges. Examples: int at
        /// 36050 gives true, int at 700 gives false (501–1000), float64 at 36200 gives true, and
        /// string at 100 gives false.
        /// </summary>
        public static bool isVariable(oType type,  int reg)
        {
            if (type == oType.float64 || type == oType.float32 || type == oType.@string)
            {
                if ((reg < START_REGISTER || reg > END_REGISTER) &&
                   (reg < LOCAL_START_REGISTER || reg > LOCAL_END_REGISTER))
                    return false;
            }
            else
            {
                if (reg >= 36701 && reg <= 36800) return false;
                if (reg >= 32001 && reg <= 36000) return false;
                if (reg >= 501 && reg <= 1000) return false;
            }
            return true;
        }
		

        public Variable() : base()
        {
            this.Override.NodeAppearance.Image = IconIndex;
        }

		public override void initObjProps()
		{
			// These keys must match the string keys the accessors below use, because those
			// accessors cast the stored values without checks. The defaults are type int, storage
			// scalar, EtherCAT NA and both indexes "NA".
			objProps = new ResourceObjectProperties[]
			{
				new ResourceObjectProperties("initialValue", "initial value (reset/power-up)", typeof(string), ""),
				new ResourceObjectProperties("type", "type", typeof(ResourceObjectNode.oType), ResourceObjectNode.oType.@int),
				new ResourceObjectProperties("storage", "storage", typeof(ResourceObjectNode.oArray), ResourceObjectNode.oArray.scalar),
				new ResourceObjectProperties("EtherCAT_Slave", "Set to NA when not public, else read, write, or read_write depending on access desired from Master perspective.", typeof(EtherCAT_SlaveEnum), EtherCAT_SlaveEnum.NA),
                                new ResourceObjectProperties("ECAT_RD_IDX", "TELBEZO_QBMode - Master 36840[slave#][index] index to read value."+
                                        "\nTwinCAT_QBMode - Index in virtual module for read.", typeof(String), "NA"),
                                new ResourceObjectProperties("ECAT_WR_IDX", "TELBEZO_QBMode - Master 36841[slave#][index] index to write value"+
                                        "\nTwinCAT_QBMode - Index in virtual module for write.", typeof(String), "NA")
			};
			base.initObjProps();
		}


        /// <summary>
        /// Write-only counterpart of ECAT_RD_IDX. The getter has no setter, so writes go through
        /// this name, and ECAT_WR_IDX_W does the same for the write index.
        /// </summary>
        public string ECAT_RD_IDX_W
        {
            set { properties["ECAT_RD_IDX"] = value; }
        }
        public string ECAT_RD_IDX
        {
            get
            {
                return (String)properties["ECAT_RD_IDX"];
            }
        }


        public string ECAT_WR_IDX_W
        {
            set { properties["ECAT_WR_IDX"] = value; }
        }

        public string ECAT_WR_IDX
        {
            get
            {
                return (String)properties["ECAT_WR_IDX"];
            }
        }

        public EtherCAT_SlaveEnum EtherCAT_Slave
        {
            get
            {
                return (EtherCAT_SlaveEnum)properties["EtherCAT_Slave"];
            }

            set
            {
                properties["EtherCAT_Slave"] = value;
                // When the new value's underlying number is zero, both index strings are reset to
                // "NA". Any other value leaves the indexes as they were.
                if ((UInt32)value == 0)
                    ECAT_RD_IDX_W = ECAT_WR_IDX_W = "NA";
            }
        }

        public string InitialValue
        {
            get
            {
                // Yields null if the stored value is not a string, because it uses as rather than
                // a cast.
                return properties["initialValue"] as string;
            }
            set
            {
                properties["initialValue"] = value;
            }
        }

        #region ResourceObjectNode Implementation
        

        public override int IconIndex
        {
            get { return 28; }
        }

        public override string TypeName
        {
            get { return "Variable"; }
        }
        #endregion
    }
}
