using System;

using Infragistics.Win.UltraWinTree;

namespace QuickBuilder.ProjectResources
{
    /// <summary>
    /// Resource node for one digital input. Its editable properties and their defaults are declared
    /// in initObjProps.
    /// </summary>
    public class DigitalInput : ResourceObjectNode
    {
        /// <summary>
        /// Register range for digital inputs. If both ends are inclusive, 2001 through 3024 spans
        /// 1024 registers.
        /// </summary>
        public const int START_REGISTER = 2001;
        public const int END_REGISTER = 3024;

        public enum EtherCAT_SlaveEnum { NA = 0, Read };
        
        public DigitalInput()
        {
            this.Override.NodeAppearance.Image = IconIndex;
        }

        public override void initObjProps()
        {
            // Defaults are activeState true, debounce 0 ms, EtherCAT_Slave NA and both module
            // indices "NA", which matches the state the EtherCAT_Slave setter produces for NA.
            objProps = new ResourceObjectProperties[]
			{
                new ResourceObjectProperties("activeState", "Active state of the input (set to false to invert logic)", typeof(bool), true),
                new ResourceObjectProperties("debounce", "Debounce time for the input (in milliseconds)", typeof(int), 0),
                new ResourceObjectProperties("EtherCAT_Slave", "Set to NA when not public, else read depending on access desired from Master perspective.", typeof(EtherCAT_SlaveEnum), EtherCAT_SlaveEnum.NA),
                new ResourceObjectProperties("ECAT_RD_IDX", "TwinCAT_QBMode - Index in virtual module for read.", typeof(string),"NA"),
                new ResourceObjectProperties("ECAT_WR_IDX", "TwinCAT_QBMode - Index in virtual module for write.", typeof(string), "NA")
			};

            base.initObjProps();
        }

        #region resourceobject
        public override int IconIndex
        {
            get { return 21; }
        }

        public override string TypeName
        {
            get { return "Digital Input"; }
        }
        #endregion resourceobject

        #region properties
        #region ECAT_RD_IDX
        /// <summary>
        /// Calls set directly without checking; use only when no Update effects should occur.
        /// </summary>
        public string ECAT_RD_IDX_W
        {
            set { properties["ECAT_RD_IDX"] = value; }
        }

        /// <summary>
        /// Retrieve the index in the virtual module for read.
        /// </summary>
        public string ECAT_RD_IDX
        {
            get { return (string)properties["ECAT_RD_IDX"]; }
        }
        #endregion ECAT_RD_IDX
        #region ECAT_WR_IDX
        /// <summary>
        /// Calls set directly without checking; use only when no Update effects should occur.
        /// </summary>
        public string ECAT_WR_IDX_W
        {
            set { properties["ECAT_WR_IDX"] = value; }
        }

        /// <summary>
        /// Retrieve the index in the virtual module for write.
        /// </summary>
        public string ECAT_WR_IDX
        {
            get { return (string)properties["ECAT_WR_IDX"]; }
        }
        #endregion ECAT_WR_IDX
        #region EtherCAT_ID
        /// <summary>
        /// Retrieve or set the EtherCAT slave access; setting NA resets both indices to NA.
        /// </summary>
        public EtherCAT_SlaveEnum EtherCAT_Slave
        {
            get { return (EtherCAT_SlaveEnum)properties["EtherCAT_Slave"]; }
            set 
            {
                properties["EtherCAT_Slave"] = value;
                // Only NA clears the indices. Switching to Read keeps whatever indices were
                // already stored.
                if (value == EtherCAT_SlaveEnum.NA)
                {
                    // The chained assignment works even though ECAT_WR_IDX_W has no getter,
                    // because an assignment expression yields the value assigned. Both writes
                    // bypass any checking.
                    this.ECAT_RD_IDX_W = ECAT_WR_IDX_W = "NA";
                }
            }
        }
        #endregion EtherCAT_ID
        #endregion properties
    }
}
