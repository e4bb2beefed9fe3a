/*
 * Defines the ECAT axis resource. It supplies hidden property defaults, QV variable names and type
 * converters for the property grid, and chooses which properties show according to the parent
 * node's text. handleStepper relies on isStepper and isNetwork, which both read Parent.Text, so it
 * has an effect only once the axis has a parent.
 */
using Infragistics.Win.UltraWinTree;
using QuickBuilder.SFC;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using Util;


namespace QuickBuilder.ProjectResources
{
    public class ECAT_Axis : IPO
    {
        #region Attributes
        /// <summary>
        /// _HiddenProperties controls params you wish to hide in grid
        /// </summary>
        internal static ResourceObjectProperties[] _HiddenProperties = new ResourceObjectProperties[]
                    {
                    new ResourceObjectProperties("zeta", "", typeof(double), 1.0, true),
                    new ResourceObjectProperties("inertia", "", typeof(double), .000010, true),
                    new ResourceObjectProperties("wn", "", typeof(double), 191.63715186897738, true),
                    new ResourceObjectProperties("highBW", "", typeof(bool), false, true)
                    };
       
       /// <summary>
       /// The same four names as the hidden property array above, in the same order.
       /// </summary>
       internal static List<string> _HiddenNames = new List<string>(new string[]
            { "zeta", "inertia", "wn", "highBW" });

        internal static List<string> _QVVars = new List<string>(new string[]
            { "tpos", "fpos", "sfpos", "perr", "vcmd", "vel", "trqc", "faulted", "mposc", "mpgai", "spgai", "mpgfi",
                "spgfi", "tmc1", "tmc2", "tsc1", "tsc2", "sdc", "encoder3", "runv" });

        /// <summary>
        /// Hidden from the grid when handleStepper finds a stepper axis.
        /// </summary>
        internal static List<string> notInStepper = new List<string>(new string[]
            { "tlim", "jerk", "tmax", "vmax", "kvf", "kv", "ki", "kd", "aff", "vff", "ppg", "pff", "pdead", "kgain", "kfilt", "inposw", "invertcmd"});

        /// <summary>
        /// Hidden from the grid when handleStepper finds a network axis; the underscore-prefixed
        /// entries are matched exactly as written.
        /// </summary>
        internal static List<string> notLocal = new List<string>(new string[]
            { "driveenable", "kvf", "kv", "ki", "kd", "aff", "ppg", "pdead", "kgain", "kfilt", "running", "gtimebase", "nonvolatile", "_highBW", "_inertia", "_wn", "_zeta", "timebase", "invertcmd"});
        #endregion



        #region Constructors
        public ECAT_Axis()
            : base()
        {
            // IconIndex resolves to the override below, so the node shows image 27.
            Override.NodeAppearance.Image = IconIndex;
        }
        #endregion

        #region Properties

        public override int IPOType
        {
            get { return (int)IPOTypes.ECAT_Axis; }
        }

        /// <summary>
        /// An exact type comparison, so only SFCMSB itself is accepted and not a type derived from
        /// it.
        /// </summary>
        public override bool isLegalSB(SFCSB sb)
        {
            return (typeof(SFCMSB).Equals(sb.GetType()));
        }

        public ServoTune tuningWindow;
        public override ResourceObjectProperties[] HiddenProperties
        {
            get { return _HiddenProperties; }
        }
        public override List<string> HiddenNames
        {
            get { return _HiddenNames; }
        }

        public override List<string> QVVars
        {
            get { return _QVVars; }
        }


        #endregion
        #region Methods

        /// <summary>
        /// The tuning window is closed and the field cleared before base cleanup, so a later call
        /// skips it.
        /// </summary>
        public override void dispose()
        {
            if (tuningWindow != null)
            {
                tuningWindow.Close();
                tuningWindow = null;
            }
            base.dispose();
        }

        public void openTuningWindow()
        {
        }


        /// <summary>
        /// Returns the assembly-qualified converter name for cmode and encoder_mode; every other
        /// name is passed to the base class.
        /// </summary>
        public override string getTypeConverterName(string name)
        {
            if (name.Equals("cmode"))
            {
                return (typeof(ECAT_CMODEConverter).AssemblyQualifiedName);
            }
            else if (name.Equals("encoder_mode"))
            {
                return (typeof(ECAT_ENCODERConverter).AssemblyQualifiedName);
            }
            else return base.getTypeConverterName(name);
        }

        /// <summary>
        /// A parent whose text contains "40A" or "41A" is not a stepper, any other parent text
        /// counts as a stepper, and no parent gives false.
        /// </summary>
        public bool isStepper()
        {
            if (Parent == null) return false;
            if ((Parent.Text.Contains("40A"))) return false;
            if ((Parent.Text.Contains("41A"))) return false;
            return true;
        }

        /// <summary>
        /// For example, a parent text containing "41A" gives isStepper false and isNetwork true,
        /// while "40A" gives false for both.
        /// </summary>
        public bool isNetwork()
        {
            if (Parent == null) return false;
            if (Parent.Text.Contains("41A")) return true;
            else return false;
        }

        /// <summary>
        /// For a "40A" parent neither branch runs, so every property stays visible and cmode keeps
        /// its value. Each matched property has its attribute array replaced outright rather than
        /// extended.
        /// </summary>
        public void handleStepper()
        {
            //stepper axes have invalid cmode types so make cmode = 2 and force it read only
            if (isStepper())
            {
                foreach (PropertySpec ps in ptbl.Properties)
                {
                    if (ps.Name.Equals("cmode")) ps.Attributes = new Attribute[] { ReadOnlyAttribute.Yes };

                    else if (notInStepper.Contains(ps.Name)) {
                        ps.Attributes = new Attribute[] { BrowsableAttribute.No };
                    }
                }
                // The forced cmode is stored as a double.
                properties["cmode"] = (double)2;
        
            }
            else if (isNetwork())
            {
                foreach (PropertySpec ps in ptbl.Properties)
                {
                    if (notLocal.Contains(ps.Name))
                    {
                        ps.Attributes = new Attribute[] { BrowsableAttribute.No };
                    }
                }
            }
        }

        #endregion

        #region Overrides

        public override int IconIndex
        {
            get { return 27; }
        }

        public override string TypeName
        {
            get { return "Axis"; }
        }


        #endregion

    }
}
