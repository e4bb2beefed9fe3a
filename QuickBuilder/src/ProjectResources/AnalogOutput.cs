/*
 * Models an analog output channel as a resource node with scale, offset and EtherCAT access
 * properties, and converts values with ScaleValue and UnscaleValue. ModuleType looks up the parent
 * module's resource row and maps its description to a range; IsCurrent reads ModuleType, and Units
 * reads IsCurrent. The EtherCAT_Slave setter resets the read and write indices to "NA" whenever
 * access is set to NA.
 */
using System;
using QuickBuilder;
using QuickBuilder.QS;

namespace QuickBuilder.ProjectResources
{
	public class AnalogOutput : ResourceObjectNode
	{
		public enum EtherCAT_SlaveEnum 
		{ 
			NA, 
			Read,
			Write,
			Read_Write
		};
		/// <summary>
		/// The inclusive range 8001 to 8256 spans 256 registers.
		/// </summary>
		public const int	START_REGISTER = 8001;
		public const int	END_REGISTER = 8256;	// inclusive

		/// <summary>
		/// IsEtherCAT reads only this field, which is independent of the EtherCAT_Slave property.
		/// </summary>
		public bool EtherCAT_Based = false;

		public AnalogOutput()
		{
			this.Override.NodeAppearance.Image = this.IconIndex;
		}

		public override void initObjProps()
		{
			// The defaults, scale 1.0 and offset 0.0, make ScaleValue and UnscaleValue return
			// their input unchanged.
			objProps = new ResourceObjectProperties[]
			{ 
				new ResourceObjectProperties("scale", "scale (post-offset scalar on write)", typeof(double), 1.0), 
				new ResourceObjectProperties("offset", "offset (subtracted pre-scale on write)", typeof(double), 0.0), 
				new ResourceObjectProperties("EtherCAT_Slave", "Set to NA when not public, else read, write, or read_write depending on access desired from Master perspective.", typeof(EtherCAT_SlaveEnum), EtherCAT_SlaveEnum.NA),
				new ResourceObjectProperties("ECAT_RD_IDX", "TwinCAT_QBMode - Index in virtual module for read.", typeof(string), "NA"),
				new ResourceObjectProperties("ECAT_WR_IDX", "TwinCAT_QBMode - Index in virtual module for write.", typeof(string), "NA")
			};

			base.initObjProps();
		}

		public double Scale { get { return Convert.ToDouble(properties["scale"]); } }
		public double Offset { get { return Convert.ToDouble(properties["offset"]); } }

		public override string Units
		{
			get
			{
				// An explicitly set unit wins. Otherwise EtherCAT outputs report RAW, current
				// modules report no unit, and all others report volts.
				string	units = base.Units;
				if (units.Length > 0)
					return units;
				if (IsEtherCAT)
					return "RAW";
				return IsCurrent ? "" : "V";
			}
			set
			{
				base.Units = value;
			}
		}
		public string ModuleType
		{
			get
			{
				if (this.Parent == null)
					return "";

				if (this.Parent as ModuleResource != null)
				{
					string resource_name= (this.Parent as ModuleResource).Text;

					// Get the module, and based on the module description, get the output range
					DS_ResTbl.restblRow[] found_rows = GlobalData.getRowsbyFilter("[resource] = '" + (resource_name ?? "").Replace("'", "''") + "'","[resource] asc");
					string module_name;

					if(found_rows.Length != 1)
					{
						return "";
					}
					else
					{
						module_name = found_rows[0].descr;
						// The unipolar and bipolar 10V descriptions both map to "10V". An
						// unmatched description gives an empty string, which IsCurrent treats as
						// not current.
						if (module_name.Contains("AO 10V"))
						{
							return "10V";
						}
						else if (module_name.Contains("AO +/-10V"))
						{
							return "10V";
						}
						else if (module_name.Contains("AO 4-20mA"))
						{
							return "4-20mA";
						}
						else
							return "";

					}
				}

				return "";
			}
		}
		public bool IsCurrent
		{
			get
			{
				switch (this.ModuleType)
				{
				case "4-20mA":
					return true;
				}

				return false;
			}
		}
		public bool IsEtherCAT
		{
			get
			{
				return EtherCAT_Based;
			}
		}
        public string ECAT_RD_IDX_W
        {
            set { properties["ECAT_RD_IDX"] = value; }
        }
		public string ECAT_RD_IDX
		{
			get { return (string)properties["ECAT_RD_IDX"]; }
		}
        public string ECAT_WR_IDX_W
        {
            set { properties["ECAT_WR_IDX"] = value; }
        } 
		public string ECAT_WR_IDX
		{
			get { return (string)properties["ECAT_WR_IDX"]; }
		}
		public EtherCAT_SlaveEnum EtherCAT_Slave
		{
			get { return (EtherCAT_SlaveEnum)properties["EtherCAT_Slave"]; }
			set
			{
				properties["EtherCAT_Slave"] = value;
				// Only NA resets the indices; other access values leave them as they were.
				if (value == EtherCAT_SlaveEnum.NA)
				{
					this.ECAT_RD_IDX_W = this.ECAT_WR_IDX_W = "NA";
				}

			}
		}

		/// <summary>
		/// With scale 2 and offset 1, ScaleValue(5) = 5 * 0.5 + 1 = 3.5, and UnscaleValue(3.5) =
		/// (3.5 - 1) * 2 = 5, so each method undoes the other.
		/// </summary>
		public double ScaleValue(double value)
		{
			return (value * (1 / Scale)) + Offset;
		}
		public double UnscaleValue(double value)
		{
			value -= Offset;
			value *= Scale;

			return value;
		}

		public override int IconIndex { get { return 24; } }
		public override string TypeName { get { return "Analog Output"; } }
	}
}
