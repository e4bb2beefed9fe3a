/*
 * Base for IPO resource objects whose parameters come from GlobalData rows for the concrete type.
 * initObjProps turns the rows marked showpw into editable double properties, adds the subclass's
 * hidden properties and records each name's register number in regMapping. The get and put methods
 * read typed values from the local properties map, and for mapped, non-hidden names also read or
 * write the value on the controller through the root controller's connection.
 */
using System;
using System.Collections.Generic;
using QuickBuilder.QS;
using System.Data;
using QuickBuilder.SFC;
using LorriRio;

namespace QuickBuilder.ProjectResources
{
    #region IPO
    public abstract class IPO : ResourceObjectNode
    {
        #region Variables

        /// <summary>
        /// Name lists built once per type in IPOs by the static constructor.
        /// </summary>
        internal static Dictionary<Type, List<string>> _SystemVariables = new Dictionary<Type, List<string>>();
        /// <summary>
        /// Only these types get an entry in _SystemVariables.
        /// </summary>
        internal static Type[] IPOs = new Type[] { typeof(Axis), typeof(ECAT_Axis), typeof(IPM) };
        public  Dictionary<string, QS4ErrorInfo> varsUsedInQS4;
        public  Dictionary<string, int> SBnames;
        public  Dictionary<string, List<QMQCStatement>> compiledSBs;
        public  List<string> vars;
        public  List<SFCSB> sbs;


        #endregion


        //List of all IPOs
        static IPO() {

            // Runs once before IPO is first used; each listed type maps to the vname of every row
            // GlobalData has for it.
            foreach (Type ipo in IPOs)
            {
                List<string> ipolist = new List<string>();
                foreach (DataRow row in GlobalData.getRowsForType(ipo))
                {
                    ipolist.Add(Convert.ToString(row["vname"]));
                }
                _SystemVariables.Add(ipo, ipolist);

            }
        }

        #region QuickScope
        public DataRow[] DataRows
        {
            get
            {
                return GlobalData.getRowsForType(this.GetType());
            }
        }

        public List<string> SystemVariables
        {
            get
            {
                // Throws KeyNotFoundException for a subclass not listed in IPOs.
                return _SystemVariables[this.GetType()];
            }
        }
        #endregion

        #region IPO

        /// <summary>
        /// Zero-based number taken from the logical name after its first space: "Axis 3" gives 2.
        /// Null, empty or no space gives -1; a non-numeric tail makes int.Parse throw.
        /// </summary>
        public int IPONumber
        {
            get
            {
                string logName = LogicalName;
                if (logName == null) return -1;
                if (logName.Length == 0) return -1;
                int i = logName.IndexOf(' ');
                if (i < 0) return -1;
                return int.Parse(logName.Substring(i + 1)) - 1;
            }
        }


        /// <summary>
        /// Rebuilds objProps on each call, but fills regMapping only while it is empty, so the
        /// first call fixes the name-to-vnum map for this object.
        /// </summary>
        public override void initObjProps()
        {
            bool renewMap = regMapping.Count == 0;

            List<ResourceObjectProperties> props = new List<ResourceObjectProperties>();

            foreach (DataRow row in this.DataRows)
            {
                // only show those that have showpw == true
                if (row.IsNull("showpw")) continue;
                if (!Convert.ToBoolean(row["showpw"])) continue;
                ResourceObjectProperties prop = new ResourceObjectProperties(Convert.ToString(row["vname"]), Convert.ToString(row["descr"]), typeof(double), Convert.ToDouble(row["defval"]));
                prop.typeConverter = getTypeConverterName(Convert.ToString(row["vname"]));
                props.Add(prop);
                if (renewMap)
                {
                    regMapping[Convert.ToString(row["vname"])] = Convert.ToInt32(row["vnum"]);
                }
            }

            // hidden vars
            props.AddRange(this.HiddenProperties);

            // Shown rows come first, hidden properties after them, before base.initObjProps runs.
            objProps = props.ToArray();


            base.initObjProps();
        }

        public abstract int IPOType { get; }

        public abstract ResourceObjectProperties[] HiddenProperties { get; }

        public abstract List<string> HiddenNames { get; }

        public abstract List<string> QVVars { get; }

        public abstract bool isLegalSB(SFCSB sb);

        public virtual string getTypeConverterName(string name)
        {
            return null;
        }

        /// <summary>
        /// Returns a scalar float64 resource for the named row, packing the row's vnum with IPOType
        /// and IPONumber into one int: IPOType 2, IPONumber 1 and vnum 5 give 0x01020105. Null when
        /// no row matches.
        /// </summary>
        public QS2Resource FakeQS2Resource(string property)
        {
            foreach (DataRow row in DataRows)
            {
                string name = Convert.ToString(row["vname"]);
                if (name.Equals(property))
                {
                    int vnum = Convert.ToInt32(row["vnum"]);
                    int rootNum = 0x01000000 | (IPOType << 16) | (IPONumber << 8) | vnum;
                    return new QS2Resource(oType.float64, oArray.scalar, rootNum, this.FriendlyName + "." + property);
                }
            }
            return null;
        }

        /// <summary>
        /// Maps vnum to current value for shown rows whose name is in properties; the stored value
        /// is cast to double, so it must be one.
        /// </summary>
        public Dictionary<int, double> getParameterInitializations()
        {
            Dictionary<int, double> ret = new Dictionary<int, double>();
            foreach (DataRow row in DataRows)
            {
                // only show those that have showpw == true
                if (row.IsNull("showpw")) continue;
                if (!Convert.ToBoolean(row["showpw"])) continue;
                string name = Convert.ToString(row["vname"]);
                if (properties.ContainsKey(name))
                {
                    ret[Convert.ToInt32(row["vnum"])] = (double)properties[name];
                }
            }

            return ret;
        }

        #region Get/Put Methods

        /// <summary>
        /// Missing, null or non-double values give 0 rather than an error.
        /// </summary>
        public double getPropertyAsDouble(string name)
        {
            if (!properties.ContainsKey(name)) return 0;
            if (properties[name] == null) return 0;
            if (!(properties[name] is double)) return 0;
            return Convert.ToDouble(properties[name]);
        }

        public int getPropertyAsInteger(string name)
        {
            if (!properties.ContainsKey(name)) return 0;
            if (properties[name] == null) return 0;
            if (!(properties[name] is double)) return 0;
            // Convert.ToInt32 rounds to nearest with halves to even: 2.5 gives 2, 3.5 gives 4.
            return Convert.ToInt32(properties[name]);
        }

        public bool getPropertyAsBoolean(string name)
        {
            if (!properties.ContainsKey(name)) return false;
            if (properties[name] == null) return false;
            if (!(properties[name] is bool)) return false;
            return Convert.ToBoolean(properties[name]);
        }

        /// <summary>
        /// Reads a mapped, non-hidden property from the controller; on success it updates the local
        /// value, sets value and fires a change. A missing root controller or connection, a null
        /// reply or a DataError gives false and leaves value unchanged.
        /// </summary>
        public bool getRemotePropertyAsDouble(string name, ref double value)
        {
            if (!properties.ContainsKey(name)) return false;
            if (this.HiddenNames.Contains(name)) return false;
            if (regMapping.ContainsKey(name))
            {
                LorriRio.BinaryConnection connection = null;
                ControllerResource controller = this.RootController;
                if (controller == null) return false;
                connection = controller.Connection;
                if (connection == null) return false;
                int armBits = this.IPONumber | this.IPOType;

                try
                {
                    object obj = connection.get1vWithError(0x008FD6, 16, armBits, regMapping[name]);
                    if (obj == null) return false;

                    properties[name] = Convert.ToDouble(obj);
                    value = Convert.ToDouble(obj);
                    firePropertyChange();
                }
                catch (LorriRio.DataError)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// The local value is stored and a change fired before any remote write, so a false return
        /// means the local copy already holds the new value. Unknown names return true without
        /// change; hidden or unmapped names are stored locally only.
        /// </summary>
        public bool putProperty(string name, double value)
        {
            if (!properties.ContainsKey(name)) return true;

            properties[name] = value;
            firePropertyChange();

            if (this.HiddenNames.Contains(name)) return true;

            if (regMapping.ContainsKey(name))
            {
                LorriRio.BinaryConnection connection = null;
                ControllerResource controller = this.RootController;
                if (controller == null) return false;
                connection = controller.Connection;
                if (connection == null) return false;

                int armBits = this.IPONumber | this.IPOType;

                try
                {
                    connection.put1v(0x008FD6, 0x10, armBits, regMapping[name], value);
                }
                catch (LorriRio.DataError)
                {
                    return false;
                }
                return true;
            }
            return true;
        }

        /// <summary>
        /// Boolean values are kept locally only and never sent to the controller.
        /// </summary>
        public bool putProperty(string name, bool value)
        {
            if (!properties.ContainsKey(name)) return true;
            properties[name] = value;
            firePropertyChange();
            return true;
        }
        #endregion

        #endregion


        /// <summary>
        /// Property name to vnum, filled by the first initObjProps and used as the register number
        /// in remote reads and writes.
        /// </summary>
        internal Dictionary<string, int> regMapping = new Dictionary<string, int>();
    }
    #endregion

}
