/*
 * Classifies resource objects and builds them by type. Reported type names map to an enum, node
 * instances map to folder kinds and folder display names, and nodes are created from a type name
 * through reflection. It also decides whether a node can be written, resolves a QS4 property
 * reference to a full variable path and its value type, and filters properties out of reports.
 * Every member is static, and the lookup arrays are the only shared data.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace QuickBuilder.ProjectResources
{
    /// <summary>
    /// Holds only nested enums and static members, and no instance state is read anywhere in it.
    /// </summary>
    public class ResourceObject
    {
        #region Static members

        // Folder types for qNodes and lstPos
        public enum FolderTypeEnum { NULL, undefined, variable, nvariable, cam, pls, seg, pid, xvar };

        // These are the "official" resource types reported by each qNode
        // (and our internal model - for MMC and C1000 resources that we use internally but aren't reported by the qNode) 
        public enum ResourceObjectTypeEnum { Unknown, DigitalInput, DigitalOutput, AnalogInput, AnalogOutput, Axis, Encoder, Registration, Variable, NVariable, CAM, PLS, SegMove, PID, XVar, IPM, Undefined };

        /// <summary>
        /// Matching is exact and case-sensitive on the display spelling. For example, "Segmented
        /// Move" needs the space, while "digital input" or a null string falls to the default and
        /// returns Unknown.
        /// </summary>
        public static ResourceObject.ResourceObjectTypeEnum ObjectType(string typename)
        {
            switch (typename)
            {
                case "Digital Input": return ResourceObjectTypeEnum.DigitalInput;
                case "Digital Output": return ResourceObjectTypeEnum.DigitalOutput;
                case "Analog Input": return ResourceObjectTypeEnum.AnalogInput;
                case "Analog Output": return ResourceObjectTypeEnum.AnalogOutput;
                case "Axis": return ResourceObjectTypeEnum.Axis;
                case "Encoder": return ResourceObjectTypeEnum.Encoder;
                case "Registration": return ResourceObjectTypeEnum.Registration;
                case "Variable": return ResourceObjectTypeEnum.Variable;
                case "NVariable": return ResourceObjectTypeEnum.NVariable;
                case "CAM": return ResourceObjectTypeEnum.CAM;
                case "PLS": return ResourceObjectTypeEnum.PLS;
                case "Segmented Move": return ResourceObjectTypeEnum.SegMove;
                case "PID": return ResourceObjectTypeEnum.PID;
                case "XVar": return ResourceObjectTypeEnum.XVar;
                case "IPM": return ResourceObjectTypeEnum.IPM;
                case "Undefined": return ResourceObjectTypeEnum.Undefined;
                default: return ResourceObjectTypeEnum.Unknown; // unknown type
            }
        }

        // Types of resource objects
        public static Type[] ResourceTypes = new Type[] {typeof(DigitalInput), typeof(DigitalOutput), 
                                                         typeof(AnalogInput), typeof(AnalogOutput), 
                                                         typeof(Axis), typeof(Encoder), typeof(Sensor),   
                                                         typeof(Variable), typeof(NVVariable),
                                                         typeof(CAM), typeof(PLS), typeof(SegmentedMove), 
                                                         typeof(PID),
                                                         typeof(XVar), typeof(IPM), typeof(ECAT_Axis)};

        /// <summary>
        /// Lines up by position with FolderTypes, seven entries each in the same order. For
        /// example, "Segmented Move" sits at index 4 beside SegmentedMove, so both arrays have to
        /// be edited together.
        /// </summary>
        public static string[] FolderNames = new string[] {"Variable", "NVariable", "CAM", "PLS",
                                                         "Segmented Move", "PID", 
                                                         "XVar"};

        public static Type[] FolderTypes = new Type[] {typeof(Variable), typeof(NVVariable), 
                                                         typeof(CAM), typeof(PLS), typeof(SegmentedMove),
                                                         typeof(PID),
                                                         typeof(XVar)};


        /// <summary>
        /// Lines up by position with ObjectsTypes, five entries each in the same order.
        /// </summary>
        public static string[] ObjectsNames = new string[] { "CAM", "PLS", "Segmented Move",
                                                         "PID", 
                                                         "XVar"};

        public static Type[] ObjectsTypes = new Type[] {typeof(CAM), typeof(PLS), typeof(SegmentedMove),typeof(PID),typeof(XVar)};

        public static ResourceObjectNode NewResourceObjectNodeByType(ResourceObjectNode obj)
        {
            // Uses the runtime type, so a subclass instance produces a new node of that subclass
            // rather than of the declared type.
            return NewResourceObjectNodeByType(obj.GetType().ToString());
        }

        public static ResourceObjectNode NewResourceObjectNodeByType(Type obj)
        {
            return NewResourceObjectNodeByType(obj.ToString());
        }
        /// <summary>
        /// Type.ToString gives the namespace-qualified name without an assembly. Type.GetType
        /// resolves such a name only in the calling assembly or the core library; otherwise it
        /// returns null.
        /// </summary>
        public static ResourceObjectNode NewResourceObjectNodeByType(String name)
        {
            Type t = Type.GetType(name);
            // An unresolvable name falls back to a plain ResourceObjectNode rather than returning
            // null.
            if (t == null)
                return new ResourceObjectNode();
            // The "as" cast yields null for a type that doesn't derive from ResourceObjectNode. A
            // type without a public parameterless constructor makes CreateInstance throw instead
            // of reaching the fallback.
            ResourceObjectNode ret = Activator.CreateInstance(t) as ResourceObjectNode;
            if (ret == null)
                return new ResourceObjectNode();
            return ret;
        }

        /// <summary>
        /// Returns plural folder captions, unlike the singular FolderNames array. NULL or any
        /// unlisted value gives "?".
        /// </summary>
        public static string FolderNameForFolderTypeEnum(ResourceObject.FolderTypeEnum type)
        {
            switch (type)
            {
                case ResourceObject.FolderTypeEnum.undefined: return "Undefined";
                case FolderTypeEnum.variable: return "Variables";
                case FolderTypeEnum.nvariable: return "NVariables";
                case FolderTypeEnum.cam: return "CAMs";
                case FolderTypeEnum.pls: return "PLSs";
                case FolderTypeEnum.seg: return "Segmented Moves";
                case FolderTypeEnum.pid: return "PIDs";
                case FolderTypeEnum.xvar: return "XVars";
                default: return "?";
            }
        }
        public static FolderTypeEnum FolderTypeEnumForResourceObject(ResourceObjectNode obj)
        {
            // Matches on the short class name, not an "is" test. A subclass of Variable with
            // another class name yields NULL, and a null obj throws here.
            String name = obj.GetType().Name;
            switch (name)
            {
                case "Variable": return ResourceObject.FolderTypeEnum.variable;
                case "NVVariable": return ResourceObject.FolderTypeEnum.nvariable;
                case "CAM": return ResourceObject.FolderTypeEnum.cam;
                case "PLS": return ResourceObject.FolderTypeEnum.pls;
                case "SegmentedMove": return ResourceObject.FolderTypeEnum.seg;
                case "PID": return ResourceObject.FolderTypeEnum.pid;
                case "XVar": return ResourceObject.FolderTypeEnum.xvar;
                case "UndefinedResource" : return ResourceObject.FolderTypeEnum.undefined;
                default: return ResourceObject.FolderTypeEnum.NULL;
            }
        }

        /// <summary>
        /// Uses "is" checks, so subclasses inherit their base's answer. Inputs are read-only,
        /// outputs and the three variable kinds are writeable, and everything else, including Axis
        /// or CAM, returns false.
        /// </summary>
        public static bool IsWriteable(ResourceObjectNode node)
        {
            if (node is DigitalInput) return false;
            if (node is DigitalOutput) return true;
            if (node is AnalogInput) return false;
            if (node is AnalogOutput) return true;

            if (node is Variable) return true;
            if (node is NVVariable) return true;
            if (node is XVar) return true;
            return false;

        }

        // obj is the resource we'll want to look to for mapping these properties. 
        // var is the controlled var; mvar receives it with the property it resolves to, type the property's type.

        internal static bool processQS4Resource(IQS4Object obj, Dictionary<string, QS4Property> QS4PropertyLookup, string defaultProperty, string var, out string mvar, out ResourceObjectNode.oType type)
        {
            // Only the first dot splits the reference. For example, "a.b.c" yields the property
            // "b.c", while mvar keeps the caller's text.
            int offset = var.IndexOf('.');
            //Add default property if it exists and there is no property specified
            mvar = var;
            type = ResourceObjectNode.oType.any;
            string prop;
            if (offset < 0)
            {
                // With no dot and no default there is nothing to look up, so the method fails with
                // mvar unchanged and type any.
                if (defaultProperty == null)
                {
                    type = ResourceObjectNode.oType.any;
                    return false;
                }
                else
                    prop = defaultProperty;
                // Completes the path so callers get a full reference. For example, var "x1" with
                // default "value" gives mvar "x1.value" and prop "value".
                mvar += "." + prop;

            }
            else
            {
                prop = var.Substring(offset + 1);
            }
            if(QS4PropertyLookup.ContainsKey(prop))
            {
                    // A null type in the table marks a property whose type depends on the object,
                    // so the object is asked for it. Otherwise the stored type is cast.
                    if (QS4PropertyLookup[prop].type == null)
                        type = obj.typeForFlexProperty(prop);
                    else
                        type = (ResourceObjectNode.oType)QS4PropertyLookup[prop].type;

                return true;
            }
            // Fallback for an XVar's "value" when the table has no entry for it. Its type always
            // comes from the object.
            if (obj is XVar && prop.Equals("value"))
            {
                type = obj.typeForFlexProperty(prop);
                return true;
            }
            return false;
        }

        public static bool ShouldSkipInReport(ResourceObjectNode n, string pname, string value)
        {
            // "type" and "storage" are always skipped. The other listed names are skipped only
            // when the value is exactly their literal, using case-sensitive ordinal Equals. For
            // example, override "0" is skipped but "0.0" is not, and activeState "true" is kept.
            switch (pname)
            {
                case "type":
                case "storage":
                    return true;
                case "override":
                    // A null value for any of these four names throws here.
                    return value.Equals("0");
                case "activeState":
                    return value.Equals("True");
                case "debounce":
                    return value.Equals("0");
            }
            return false;
        }

        #endregion // static members
    }
}
