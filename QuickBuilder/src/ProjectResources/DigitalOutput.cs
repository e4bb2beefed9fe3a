/*
 * Describes a digital output resource with a fixed icon, a type name and a property table holding
 * an active flag, an EtherCAT slave access mode and read and write indices. All values live in the
 * shared properties dictionary. Each index is read through a get-only property and written through
 * a separate write-only "_W" property under the same key. Setting the access mode to NA also
 * resets both indices.
 */
using System;
using QuickScope;

namespace QuickBuilder.ProjectResources
{
    public class DigitalOutput : ResourceObjectNode
    {
        public const int START_REGISTER = 1001;
        public const int END_REGISTER = 1999; 

        public enum EtherCAT_SlaveEnum { NA, Read, Write, Read_Write };
        public DigitalOutput()
        {
            Override.NodeAppearance.Image = IconIndex;
        }
        public override void initObjProps()
        {
            // Defaults are activeState true, access mode NA and the string "NA" for both indices;
            // the table is assigned before the base version is called.
            objProps = new ResourceObjectProperties[] {
                new ResourceObjectProperties("activeState",                          "Not currently implemented, always True.",                typeof( Boolean ), true),
                new ResourceObjectProperties("EtherCAT_Slave",                       "Set to NA when not public, else read, write, or read_write depending on access desired from Master perspective.",                      typeof( EtherCAT_SlaveEnum ), EtherCAT_SlaveEnum.NA),
                new ResourceObjectProperties("ECAT_RD_IDX",                      "TwinCAT_QBMode - Index in virtual module for read.",                      typeof( String), "NA"),
                new ResourceObjectProperties("ECAT_WR_IDX",                      "TwinCAT_QBMode - Index in virtual module for write.",                      typeof( String ), "NA")
            };

            base.initObjProps();
        }
        public override int IconIndex
        {
            get { return 22; }
        }

        public override string TypeName
        {
            get { return "Digital Output"; }
        }

        /// <summary>
        /// Write-only counterpart of ECAT_RD_IDX; it stores into the same dictionary key that the
        /// getter reads.
        /// </summary>
        public string ECAT_RD_IDX_W
        {
            set
            {
                properties["ECAT_RD_IDX"] = value;
            }

        }
        public string ECAT_RD_IDX
        {
            get
            {
                return (string)properties["ECAT_RD_IDX"];
            }
        }

        public string ECAT_WR_IDX_W
        {
            set
            {
                properties["ECAT_WR_IDX"] = value;
            }

        }
        public string ECAT_WR_IDX
        {
            get
            {
                return (string)properties["ECAT_WR_IDX"];
            }
        }

        public EtherCAT_SlaveEnum EtherCAT_Slave
        {
            // The stored value is cast back to the enum, so anything of another type under this
            // key throws InvalidCastException.
            get { return (EtherCAT_SlaveEnum)properties["EtherCAT_Slave"]; }
            set
            {
                properties["EtherCAT_Slave"] = value;
                // The chained assignment writes "NA" to the write index and then to the read
                // index; any other mode leaves both indices as they were.
                if (value == EtherCAT_SlaveEnum.NA) { ECAT_RD_IDX_W = ECAT_WR_IDX_W = "NA"; }
              

            }
        }
    }
}
