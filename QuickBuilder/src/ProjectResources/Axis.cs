/*
 * Describes an axis resource with fixed shared lists of hidden properties and their defaults,
 * hidden names and QV variable names. It accepts only SFCMSB blocks and maps cmode and
 * encoder_mode to type converters. handleStepper changes the property table according to the
 * parent's text, hiding or locking entries, so ptbl and properties must already be filled. One
 * ServoTune window per axis is kept in tuningWindow, reused by openTuningWindow and closed in
 * dispose.
 */
using ActiproSoftware.SyntaxEditor;
using QuickBuilder.ProjectResources;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuickBuilder.ProjectResources {
    public class Axis : IPO {
        /// <summary>
        /// Four hidden properties with their defaults, static and so shared by every Axis through
        /// HiddenProperties.
        /// </summary>
        internal static ResourceObjectProperties[] _HiddenProperties = new ResourceObjectProperties[]{
            new ResourceObjectProperties("zeta","",typeof(double),1.0,true),
            new ResourceObjectProperties("inertia","",typeof(double),1.0e-5,true),
            new ResourceObjectProperties("wn","",typeof(double),191.63715186897738,true),
        	new ResourceObjectProperties("highBW","",typeof(Boolean),false,true)
            };

        /// <summary>
        /// Names of the same four entries as _HiddenProperties, returned by HiddenNames, so the two
        /// lists must stay in step.
        /// </summary>
        internal static List<string> _HiddenNames = new List<string>(new string[] {
            "zeta",
            "inertia",
            "wn",
        	"highBW"
        });

        /// <summary>
        /// Variable names returned by QVVars, shared by all axes because the list is static.
        /// </summary>
        internal static List<string> _QVVars = new List<string>(new string[] {
            "tpos","fpos","sfpos","perr","vcmd","vel","trqc","faulted","mposc","mpgai","spgai","mpgfi","spgfi","tmc1","tmc2","tsc1","tsc2","sdc","encoder3","runv"
        });

        public Axis() {
            this.Override.NodeAppearance.Image = IconIndex;
        }

        public override int IPOType {
            get { return 0; }
        }

        /// <summary>
        /// Compares exact types, so only SFCMSB itself passes and a subclass of SFCMSB is rejected.
        /// </summary>
        public override bool isLegalSB(SFC.SFCSB sb) {
            return sb.GetType().Equals(typeof(SFC.SFCMSB));
        }

        public override ResourceObjectProperties[] HiddenProperties {
            get { return _HiddenProperties; }
        }

        public override List<string> HiddenNames {
            get { return _HiddenNames; }
        }

        public override List<string> QVVars {
            get { return _QVVars; }
        }

        public ServoTune tuningWindow;

        /// <summary>
        /// Closes the window and clears the reference before the base cleanup, so a later
        /// openTuningWindow creates a new window instead of activating a closed one.
        /// </summary>
        public override void dispose() {
            if (tuningWindow != null) {
                tuningWindow.Close();
                tuningWindow = null;
            }
            base.dispose();
        }

        /// <summary>
        /// An existing window is brought forward; otherwise a new one bound to this axis is stored,
        /// so repeated calls open no duplicates.
        /// </summary>
        public void openTuningWindow() {
            if (tuningWindow != null) {
                tuningWindow.Activate();
                return;
            }
            tuningWindow = new ServoTune(this);
            tuningWindow.Show();
        }

        /// <summary>
        /// Any name other than cmode and encoder_mode falls back to the base lookup.
        /// </summary>
        public override string getTypeConverterName(string name) {
            if (name.Equals("cmode")) {
                return typeof(CMODEConverter).AssemblyQualifiedName;
            } else if (name.Equals("encoder_mode")) {
                return typeof(ENCODERConverter).AssemblyQualifiedName;
            }
            return base.getTypeConverterName(name);
        }

        /// <summary>
        /// Properties hidden from the grid when isStepper is true.
        /// </summary>
        internal static List<string> notInStepper = new List<string>(new string[] {
            "tlim", "jerk", "tmax", "vmax", "kvf",
            "kv", "ki", "kd", "aff", "vff", "ppg", "pff",
            "pdead", "kgain", "kfilt", "inposw", "invertcmd"
        });

        /// <summary>
        /// Properties hidden when isNetwork is true and the axis is not a stepper.
        /// </summary>
        internal static List<string> notLocal = new List<string>(new string[]{
            "driveenable",
            "kvf",
            "kv",
            "ki",
            "kd",
            "aff",
            "ppg",
            "pdead",
            "kgain",
            "kfilt",
            "running",
            "gtimebase",
            "nonvolatile",
            "_highBW",
            "_inertia",
            "_wn",
            "_zeta",
            "timebase",
        	"invertcmd"
        });

        /// <summary>
        /// Decided only by the parent's text: a null parent, or text containing 40A or 41, gives
        /// false, and any other text gives true; text containing 41 gives false here and true from
        /// isNetwork.
        /// </summary>
        public bool isStepper() {
            if (Parent == null) return false; // this is the case for status windows
            if (Parent.Text.Contains("40A"))
                return false;
            if (Parent.Text.Contains("41"))
                return false;
            return true;
        }

        /// <summary>
        /// True only when the parent's text contains 41, and such an axis is never a stepper, so
        /// handleStepper reaches its network branch.
        /// </summary>
        public bool isNetwork() {
            if (Parent == null) return false;
            if (Parent.Text.Contains("41"))
                return true;
            return false;
        }

        /// <summary>
        /// The stepper test comes first, so at most one branch runs; each matched property's
        /// Attributes array is replaced rather than extended, which drops the attributes it had.
        /// </summary>
        public void handleStepper() {
            if (isStepper()) {
                foreach (global::Util.PropertySpec ps in ptbl.Properties) {
                    if (ps.Name.Equals("cmode")) {
                        // cmode stays visible but read-only because its value is forced below.
                        ps.Attributes = new Attribute[] { System.ComponentModel.ReadOnlyAttribute.Yes };
                    } else if (notInStepper.Contains(ps.Name)) {
                        ps.Attributes = new Attribute[] { System.ComponentModel.BrowsableAttribute.No };
                    }
                }
                // Every stepper axis gets cmode 2.0, whatever was set before.
                this.properties["cmode"] = 2.0;
            } else if (isNetwork()) {
                foreach (global::Util.PropertySpec ps in ptbl.Properties) {
                    if (notLocal.Contains(ps.Name)) {
                        ps.Attributes = new Attribute[] { System.ComponentModel.BrowsableAttribute.No };
                    }
                }
            }
        }

        public override int IconIndex {
            get { return 27; }
        }

        public override string TypeName {
            get { return "Axis"; }
        }
    }
}
