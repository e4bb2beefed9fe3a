/*
 * Defines tree nodes for project resources that are not modules: a catch-all undefined resource, a
 * sensor registration, a proxy node that mirrors another resource node, and an analog input. The
 * analog input keeps its settings in a keyed property table set up by initObjProps. It works out
 * its module type by looking up its parent module's description in the global resource table. From
 * that module type it decides its units, which properties the grid may edit (beforeSelect), and
 * the range and conversion codes that ScaleValue and other callers use. The EtherCAT_Based flag
 * overrides most of that logic: it gives raw units, range 0 and NA thermocouple settings.
 */
using System;
using System.ComponentModel;
using Infragistics.Win.UltraWinTree;
using System.Windows.Forms;

namespace QuickBuilder.ProjectResources
{
    /// <summary>
    /// These are undefined resources. Any item that is not
    /// an input, output, or module goes here.
    /// </summary>
    public class UndefinedResource : ResourceObjectNode, ILogical
    {
        /// <summary>
        /// The base constructor runs first, and then the tree image is taken from IconIndex, which
        /// resolves to this class's override even during construction.
        /// </summary>
        public UndefinedResource()
            : base()
        {
            Override.NodeAppearance.Image = IconIndex; ;
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the image is already set when FriendlyName
        /// is assigned.
        /// </summary>
        public UndefinedResource(string name)
            : this()
        {
            FriendlyName = name;
        }

        public override int IconIndex
        {
            get { return 33; }
        }
        override public string TypeName
        {
            get { return "Undefined"; }
        }
    }

    /// <summary>
    /// This is a sensor on the I/O that can register events.
    /// Not a full blooded module in its own right.
    /// </summary>
    public class Sensor : ResourceObjectNode
    {

        /// <summary>
        /// Unlike UndefinedResource, this node does not implement ILogical.
        /// </summary>
        public Sensor()
            : base()
        {
            Override.NodeAppearance.Image = IconIndex;
        }

        public override int IconIndex
        {
            get { return 26; }
        }

        public override string TypeName
        {
            get { return "Registration"; }
        }
    }

    /// <summary>
    /// A separate tree node that stands for an existing ResourceNode: it copies that node's image
    /// and text and keeps the text in step afterwards.
    /// </summary>
    public class ProxyResouceNode : UltraTreeNode
    {
        /// <summary>
        /// The wrapped node. Both the change handler and Equals read it.
        /// </summary>
        public ResourceNode node;

        public ProxyResouceNode(ResourceNode node)
        {
            this.node = node;
            // The image is copied only here. The change handler updates Text only, so later image
            // changes on the wrapped node are not reflected.
            Override.NodeAppearance.Image = node.Override.NodeAppearance.Image;
            this.Text = node.Text;
            // Subscribing here lets the proxy's caption follow renames of the wrapped node.
            node.SubObjectPropChanged += new Infragistics.Shared.SubObjectPropChangeEventHandler(node_SubObjectPropChanged);

        }

        /// <summary>
        /// Any property change on the wrapped node recopies its Text, whatever property actually
        /// changed.
        /// </summary>
        private void node_SubObjectPropChanged(Infragistics.Shared.PropChangeInfo propChange)
        {
            this.Text = node.Text;
        }

        /// <summary>
        /// This is an overload taking a proxy, not an override of object.Equals, so code that calls
        /// object.Equals still compares references.
        /// </summary>
        public bool Equals(ProxyResouceNode anode)
        {
            return anode.node.Equals(node);
        }
    }

    public class AnalogInput : ResourceObjectNode
    {
        public const int START_REGISTER = 8501;
        public const int END_REGISTER = 8756;
        /// <summary>
        /// A plain field, not an entry in the property table. When it is true, Units gives "RAW",
        /// RangeSelect gives 0, and the thermocouple and temperature settings are forced to NA.
        /// </summary>
        public bool EtherCAT_Based;
        public AnalogInput()
            : base()
        {
            Override.NodeAppearance.Image = IconIndex;
        }

        public override void initObjProps()
        {
            // Each entry is a key, a grid description, a value type and a default. The accessors
            // below index properties by these same keys, so renaming a key means changing both
            // places.
            objProps = new ResourceObjectProperties[] { 
            new ResourceObjectProperties("scale","scale (pre-offset)",typeof(double),1d),
            new ResourceObjectProperties("offset","offset (post-scale)", typeof(double),0d),
            new ResourceObjectProperties("thermocouple type",
                "thermocouple type  (Set to NA for EtherCAT)",
                typeof(AnalogInputThermocoupleEnum),AnalogInputThermocoupleEnum.NA),
            new ResourceObjectProperties("temperature format",
                "thermocouple format (Set to NA for EtherCAT)",
                typeof(AnalogInputTemperatureEnum),AnalogInputTemperatureEnum.NA),
             new ResourceObjectProperties("EtherCAT_Slave","Set to NA when not public, else read depending on access desired from Master perspective.",typeof(EtherCAT_SlaveEnum),EtherCAT_SlaveEnum.NA),
             new ResourceObjectProperties("ECAT_RD_IDX","TwinCAT_QBMode - Index in virtual module for read.",typeof(string),"NA"),
             new ResourceObjectProperties("ECAT_WR_IDX","TwinCAT_QBMode - Index in virtual module for write.",typeof(string),"NA")

            };
            base.initObjProps();
        }

        public double Scale
        {
            // The stored value is boxed, so it is converted rather than cast. The default here is
            // 1, which leaves values unscaled.
            get { return Convert.ToDouble(properties["scale"]); }
        }
        public double Offset
        {
            get { return Convert.ToDouble(properties["offset"]); }
        }

        public override string Units
        {
            get
            {
                // Units the user set always win. Only when they are empty does the derived unit
                // apply.
                string userunits = base.Units;
                if (userunits.Length > 0) return userunits;
                if( IsEtherCAT ) return "RAW";
                // Because IsTemperature is true whenever ModuleType is empty, an input with no
                // identifiable module also takes its unit from TemperatureFormat.
                if (IsTemperature)
                {
                    switch (TemperatureFormat)
                    {
                        case AnalogInputTemperatureEnum.NA:
                            return "";
                        case AnalogInputTemperatureEnum.Celsius:
                            return "C";
                        case AnalogInputTemperatureEnum.Fahrenheit:
                            return "F";
                        case AnalogInputTemperatureEnum.Kelvin:
                            return "K";
                        default:
                            return "";
                    }
                }
                else  if (IsCurrent)
                {
                    // 4-20mA current inputs get no unit string.
                    return "";
                }
                else
                {
                    // Reached only for "10V" and "20mV" modules, because every other module type
                    // counts as temperature or current.
                    return "V";
                }
            }
            set
            {
                base.Units = value;
            }
        }
        /// <summary>
        /// Return a string representing the type of module (like RTD, 10V, etc.) that
        /// this registration is attached to. Return empty string if we can't determine
        /// the module type.
        /// </summary>
        public string ModuleType
        {
            get
            {
                // Not under any parent, so the module type is unknown.
                if (base.Parent == null) return "";
                if (this.Parent is ModuleResource)
                {
                    string name = (this.Parent as ModuleResource).Text;
                    // Single quotes in the module name are doubled so that a name containing an
                    // apostrophe still forms a valid filter expression.
                    DS_ResTbl.restblRow[] ra = GlobalData.getRowsbyFilter("[resource] = '" + (name ?? "").Replace("'", "''") + "'",
                        "[resource] asc");
                    // Exactly one matching row is required. Zero rows or duplicate rows both leave
                    // the type unknown ("").
                    if (ra.Length == 1)
                    {
                        string desc = ra[0].descr;

                        // Checks run in this order and the first substring match wins. Unipolar
                        // and +/- variants fold into the same type string.
                        if (desc.Contains("AI 10V")) return "10V";
                        if (desc.Contains("AI +/-10V")) return "10V";
                        if (desc.Contains("AI 4-20mA")) return "4-20mA";
                        if (desc.Contains("AI 20mV")) return "20mV";
                        if (desc.Contains("AI +/-20mV")) return "20mV";
                        if (desc.Contains("AI Thermocouple 100mV")) return "Thermocouple";
                        if (desc.Contains("AI Thermocouple +/-100mV")) return "Thermocouple";
                        if (desc.Contains("AI RTD")) return "RTD";
                        if (desc.Contains("AI Thermistor")) return "Thermistor";
                    }
                }
                return "";
            }
        }

        /// <summary>
        /// true if this module measures temperature
        /// </summary>
        public bool IsTemperature
        {
            get
            {
                // Anything other than 10V, 4-20mA or 20mV counts as temperature. That includes
                // Thermocouple, RTD, Thermistor and the empty string for an unknown module.
                switch (ModuleType)
                {
                    case "10V":
                    case "4-20mA":
                    case "20mV":
                        return false;
                    default:
                        return true;
                }
            }
        }

        public bool IsCurrent
        {
            get
            {
                switch (ModuleType)
                {
                    case "4-20mA":
                        return true;
                    default:
                        return false;
                }
            }
        }

        public bool IsThermocouple
        {
            get
            {
                switch (ModuleType)
                {
                    case "Thermocouple":
                        return true;
                    default:
                        return false;
                }
            }
        }
        public bool IsEtherCAT
        {
            get { return EtherCAT_Based; }
        }
        public string ECAT_RD_IDX_W
        {
            // Write-only setters are paired with separate read-only getters under different names.
            // Both sides use the same property key.
            set { properties["ECAT_RD_IDX"] = value; }
        }
        public string ECAT_RD_IDX
        {
            // The stored value is cast directly, so the entry must hold a string; its default is
            // "NA".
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
        public enum EtherCAT_SlaveEnum { NA, Read };
        public EtherCAT_SlaveEnum EtherCAT_Slave
        {
            get { return (EtherCAT_SlaveEnum)properties["EtherCAT_Slave"]; }
            // Setting NA also resets both EtherCAT index strings to "NA". The chained assignment
            // writes the write index first and then the read index.
            set { properties["EtherCAT_Slave"] = value;
                if( value == EtherCAT_SlaveEnum.NA )
                {
                    this.ECAT_RD_IDX_W = ECAT_WR_IDX_W = "NA";
                }
            }
        }
        /// <summary>
        /// Gives a nonzero code only for thermocouple modules whose type is set. For example, type
        /// K returns 10 and type J returns 11. Every other module type returns 0.
        /// </summary>
        public int ConversionType
        {
            get
            {
                if (IsThermocouple)
                {
                    switch (ThermocoupleType)
                    {
                        case AnalogInputThermocoupleEnum.NA:
                            return 0;       // no conversion
                        case AnalogInputThermocoupleEnum.E:
                            return 13;
                        case AnalogInputThermocoupleEnum.J:
                            return 11;
                        case AnalogInputThermocoupleEnum.K:
                            return 10;
                        case AnalogInputThermocoupleEnum.R:
                            return 14;
                        case AnalogInputThermocoupleEnum.S:
                            return 15;
                        case AnalogInputThermocoupleEnum.T:
                            return 12;
                        default:
                            return 0;
                    }
                }
                return 0;
            }
        }
        /// <summary>
        /// type of thermocouple
        /// </summary>
        public AnalogInputThermocoupleEnum ThermocoupleType
        {
            get
            {
                return (AnalogInputThermocoupleEnum)properties["thermocouple type"];
            }
            set
            {
                // EtherCAT inputs always store NA, whatever value was assigned.
                if( this.EtherCAT_Based )
                {
                    properties["thermocouple type"] = AnalogInputThermocoupleEnum.NA;
                    return;
                }
                // With no identifiable module, any value is accepted.
                if (ModuleType.Length == 0)
                {
                    properties["thermocouple type"] = value;
                    return;
                }
                // On a known module that is not a thermocouple, the assignment is silently ignored
                // and the old value stays.
                if (IsThermocouple)
                {
                    properties["thermocouple type"] = value;
                }
            }
        }

        /// <summary>
        /// format for temperature
        /// </summary>
        public AnalogInputTemperatureEnum TemperatureFormat
        {
            get
            {
                return (AnalogInputTemperatureEnum)properties["temperature format"];
            }
            set
            {
                if (this.EtherCAT_Based)
                {
                    properties["temperature format"] = AnalogInputThermocoupleEnum.NA;
                    return;
                }
                // The same rule as ThermocoupleType: unknown modules accept any value, and known
                // modules accept it only if they are temperature modules.
                if (ModuleType.Length == 0)
                {
                    properties["temperature format"] = value;
                    return;
                }
                if (IsTemperature)
                {
                    properties["temperature format"] = value;
                }
            }
        }

        /// <summary>
        /// Runs before the node's properties are shown. It sets which of the two module-dependent
        /// properties the grid presents as read-only.
        /// </summary>
        public override void beforeSelect()
        {
            if( EtherCAT_Based )
            {
                properties["temperature format"] = AnalogInputThermocoupleEnum.NA;
                properties["thermocouple type"] = AnalogInputThermocoupleEnum.NA;
            }
            // The module is unknown, so both properties stay editable.
            if (ModuleType.Length == 0)
            {
                enableThermocoupleTypeProperty(true);
                enableTemperatureFormatProperty(true);
                return;
            }
            enableThermocoupleTypeProperty(IsThermocouple);
            enableTemperatureFormatProperty(IsTemperature);
        }

        internal void enableThermocoupleTypeProperty(bool enable)
        {
            // The property may be absent from the table; if so, nothing is changed.
            if (!ptbl.Properties.Contains("thermocouple type")) return;
            int idx = ptbl.Properties.IndexOf("thermocouple type");
            if (enable)
            {
                // Editable: only RefreshPropertiesAttribute.All is set, which makes the grid
                // requery all properties after this one changes.
                ptbl.Properties[idx].Attributes = new Attribute[] {
                    RefreshPropertiesAttribute.All };
            }
            else
            {
                // Read-only: ReadOnlyAttribute.Yes is added alongside the refresh attribute.
                ptbl.Properties[idx].Attributes = new Attribute[] {
                    ReadOnlyAttribute.Yes,
                    RefreshPropertiesAttribute.All };
            }

        }
        internal void enableTemperatureFormatProperty(bool enable)
        {
            if (!ptbl.Properties.Contains("temperature format")) return;
            int idx = ptbl.Properties.IndexOf("temperature format");
            if (enable)
            {
                ptbl.Properties[idx].Attributes = new Attribute[] {
                    RefreshPropertiesAttribute.All };
            }
            else
            {
                ptbl.Properties[idx].Attributes = new Attribute[] {
                    ReadOnlyAttribute.Yes,
                    RefreshPropertiesAttribute.All };
            }

        }


        /// <summary>
        /// range selection used when converting the analog value
        /// </summary>
        public int RangeSelect
        {
            get
            {
                // EtherCAT is checked first, so it overrides any temperature or current setting.
                if (this.EtherCAT_Based)
                {
                    return 0;
                }
                if (IsTemperature)
                {
                    switch (TemperatureFormat)
                    {
                        case AnalogInputTemperatureEnum.NA:
                            // Temperature modules without a format fall back to 1, the same code
                            // used for voltage inputs.
                            return 1;       // whatever, defaults to volts
                        case AnalogInputTemperatureEnum.Celsius:
                            return 11;
                        case AnalogInputTemperatureEnum.Fahrenheit:
                            return 12;     
                        case AnalogInputTemperatureEnum.Kelvin:
                            return 13;    
                        default:
                            return 1;      
                    }
                }
                if (IsCurrent)
                {
                    return 6;
                }
                return 1;       // 10V
            }
        }
        /// <summary>
        /// apply scaling and offset
        /// </summary>
        public double ScaleValue(double value)
        {
            // The range code chosen by RangeSelect fixes the factor applied before Scale and
            // Offset.
            switch (RangeSelect)
            {
                case 0:
                        return value * Scale + Offset;
                case 1:
                        // For example, 2,500,000 × Scale 1 × 1e-06 + Offset 0 gives 2.5.
                        return value * Scale * 1e-06 + Offset;
                case 6:
                        // 4000 is subtracted before scaling. For example, 12000 becomes 8000, and
                        // 8000 × 6.25e-05 = 0.5 with Scale 1 and Offset 0.
                        value = value - 4000;
                        return value * Scale * 6.25e-05 + Offset;
                case 11:
                case 12:
                case 13:
                        // For example, a raw value of 235 × 0.1 gives 23.5 with Scale 1 and Offset
                        // 0.
                        return value * Scale * 0.1 + Offset;
                default:
                    return 0;
            }
        }
        public override int IconIndex
        {
            get { return 23; }
        }

        override public string TypeName
        {
            get { return "Analog Input"; }
        }
    }
}
