/*
 * Models one resource object in the project tree: its names, register assignment, referrer set and
 * per-type object properties. It can be saved to and loaded from XML, edited through a property
 * grid, and read or written live over the root controller's connection. ReadXml and WriteXml
 * handle a fixed run of elements, then a list of object properties that objProps declares and the
 * properties hashtable stores by name. init and initObjProps build the grid specs and seed that
 * hashtable, so they must run before getValue and setValue. Renames pass through FriendlyName,
 * nameOK and updateFN, which can also rewrite the old name in pages. Static helpers move, swap,
 * redefine, unassign and delete nodes, keeping proxy lists and logical numbering in step.
 */
using System;
using System.Drawing;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Data;

using LorriRio;

using Infragistics.Win.UltraWinTree;
using Infragistics.Shared;

using Util;

using QuickScope;
using QuickBuilder;
using QuickBuilder.QS;
using QuickBuilder.Util;
using QuickBuilder.Project;

namespace QuickBuilder.ProjectResources
{
    /// <summary>
    /// Base class for legacy-style resource objects. <p>
    /// 
    /// All resource object nodes have
    /// 
    /// 1. a unique string identifier which is the same as the resource name in Compass,
    /// 2. a logical name, unique amongst resource objects of the same enclosing collection and type, 
    /// 
    /// example logical name: "DI.10.15", where
    /// "DI" is the Compass particle-code representing the type of resource (digital input),
    /// "10" is the logical node address of the container, and
    /// "15" is the channel number within the container.
    /// 3. a user definable description string.
    /// </summary>
    /// 
    [Serializable]
    public class ResourceObjectNode : ResourceNode, IXmlSerializable, ICloneable
    {
        #region PropertyVariables

        public enum oAccessTypes {variable=0,constant=1}
        /// <summary>
        /// ObjectStorage reports scalar for every type except Variable and NVVariable. Only scalar
        /// storage is read with get1vWithError or written by the Value setter; any other shape is
        /// read as a two-dimensional array.
        /// </summary>
        public enum oArray {scalar=0, vector=1, table=2}
        /// <summary>
        /// ReadXml and readObjProps turn text into these members with Enum.Parse, after first
        /// rewriting other spellings (such as "float") to a member name. Renaming a member
        /// therefore stops saved files that use the old name from loading.
        /// </summary>
        public enum oType {@int, float32, float64, @string, boolean, any }
        /// <summary>
        /// setValue compares incoming EtherCAT_Slave values against NA and forces NA when a
        /// variable cannot be bound. It also casts the same boxed value to the subtypes' own enums,
        /// so their underlying values must line up with these.
        /// </summary>
        public enum EtherCAT_SlaveEnum {NA, Read, Write, Read_Write}

        /// <summary>
        /// Register number passed to every get1vWithError and put1v call in getQS4PropertyValue and
        /// setQS4PropertyValue, except for the "ipo" type, which uses a separate literal register.
        /// The allocation ID and the offset select the item within it.
        /// </summary>
        const int    QS4_OBJECT_REGISTER = 36820;

        /// <summary>
        /// An empty string means unnamed: updateFN then shows "?" and IsNamed returns false.
        /// Setters change it only through updateFN(string), so that reference renaming can run when
        /// a name changes.
        /// </summary>
        private string               friendlyName="";
        private string               logicalName="";
        private string               groupName="";
        /// <summary>
        /// Register used by Value, getValueWithProgress and QS2RegisterNumber. When it is null
        /// those return null or an empty string. Changing the override through setValue or
        /// QS2RegisterOverride sets it back to null.
        /// </summary>
        private QS.QS2Resource        assignment;
        /// <summary>
        /// Holds the register override for ordinary objects and the allocation ID for IQS4Object
        /// subtypes. getValue and setValue map both the "override" and "allocationID" property
        /// names onto this one field.
        /// </summary>
        private int                   @override;
        private string                units = "";
        /// <summary>
        /// Keys are the IVObject referrers, and addObjectReference stores 1 as each value, so Count
        /// is the number of distinct referrers. The grid shows that count as "references", and it
        /// decides the node colour.
        /// </summary>
        protected Hashtable             references = new Hashtable();
        public ProxyResourceObject      proxy;
        /// <summary>
        /// Declares the per-type object properties. Its array order matters: getValue and setValue
        /// index objProps[0] and objProps[1] directly for digital I/O and XVar. It is empty by
        /// default, so the base class adds no object properties until it is replaced, for example
        /// by initObjProps(QS4Property[]).
        /// </summary>
        public ResourceObjectProperties[] objProps = new ResourceObjectProperties[0];

        /// <summary>
        /// Current object-property values keyed by name. initObjProps rebuilds it from the objProps
        /// defaults, readObjProps overwrites entries from XML, and writeObjProps saves the entries
        /// that are not null.
        /// </summary>
        protected Hashtable             properties = new Hashtable();

        #endregion

        /// <summary>
        /// This c'tor is called from the codegen (which dynamically instantiates node types).
        /// </summary>
        public ResourceObjectNode() : base("")
        {
            // Both names start empty, so the node text becomes "?". updateFN also fires the change
            // events.
            updateFN();
            // Red marks a node with no references. colorByReferences switches it to black once
            // addObjectReference records a referrer, and back to red when the last one is removed.
            this.Override.NodeAppearance.ForeColor = Color.Red;
            proxy = new ProxyResourceObject(this);

            ptbl.ParentObject = this;
        }
        /// <summary>
        /// Prepare resource for destruction.
        /// </summary>
        /// <remarks> We do not remove node from parent collection since this is usually the only reference to this and this would effectively destroy this.</remarks>
        public override void dispose()
        {
            // Once the tables are null, HasReferences returns false because it checks for null.
            // getValue and setValue must not be called afterwards, since they read these tables.
            references = null;
            properties = null;
            
            base.dispose();
        }

        /// <summary>
        /// Builds a fresh node of the same concrete type, then copies each grid property by reading
        /// it through this node's getValue and writing it through the copy's setValue. The copy
        /// therefore goes through the same setter rules as a user edit, including name validation
        /// and the EtherCAT resets.
        /// </summary>
        public object Clone()
        {
            ResourceObjectNode t = ResourceObject.NewResourceObjectNodeByType(this);

            foreach (PropertySpec p in this.ptbl.Properties)
            {
                // One args object carries each value from getValue into setValue. The original
                // node is passed as sender to both calls.
                PropertySpecEventArgs a = new PropertySpecEventArgs(p, null);
                this.getValue(this, a);
                t.setValue(this, a);
            }

            // The copy never shares the original's register; it starts unassigned. Setting
            // Assignment also fires a property change on the copy.
            t.Assignment = null;
            return t;
        }

        /// <summary>
        /// Linear, case-sensitive search of objProps by name. It returns the position of the first
        /// match, or -1 when there is none. ActiveState, XValue, XType and Access_As fall back to
        /// their defaults on -1.
        /// </summary>
        public int propIndex(string key)
        {
            int index = -1;
            int count = 0;
            foreach (ResourceObjectProperties p in this.objProps)
            {
                if (p.name.Equals(key))
                {
                    index = count;
                    break;
                }

                count++;
            }

            return index;
        }

        /// <summary>
        /// Deserialize a base ResourceObject (ex AnalogInput) from the passed xml stream.
        /// </summary>
        /// <param name="r">The xml stream to read from.</param>

        public override void ReadXml(System.Xml.XmlReader r)
        {
            // Steps past the resobj start tag that WriteXml writes. From here the elements must be
            // read in the same order WriteXml writes them.
            r.Read();
            readBaseElements(r);

            // fname and logical are required and read in a fixed order. The FriendlyName setter
            // validates the name: one that fails isValidResourceName, or is already used in the
            // collection parent, is not applied, and the previous name stays.
            FriendlyName = r.ReadElementString("fname");
            LogicalName  = r.ReadElementString("logical");

            // group, override, assignment and units are optional. Each is read only when the
            // reader is positioned on that element, so files without them still load with the
            // field defaults.
            if (r.LocalName.Equals("group"))
                Group = r.ReadElementString("group");

            // read override if exist
            if (r.LocalName.Equals("override"))
            {
                this.@override = XmlConvert.ToInt32(r.ReadElementString("override"));
            }
            if (r.LocalName.Equals("assignment")) 
            {
                // Moves inside the assignment wrapper so QS2Resource.ReadXml can read the nested
                // resource.
                r.Read();

                QS2Resource r2 = QS2Resource.ReadXml(r, null);

                // Only a positive register number becomes the assignment; otherwise the node stays
                // unassigned. In both cases the wrapper's end tag is consumed below, which keeps
                // the reader aligned for units.
                if (r2.QS2RegNum > 0) 
                {
                    assignment = r2;
                    // Links the resource back to this node, which owns it.
                    assignment.obj = this;
                }
                r.ReadEndElement();
            }

            if (r.LocalName.Equals("units"))
                Units = r.ReadElementString("units");
            
            // Must run after units and before nodes. readObjProps keeps consuming elements for as
            // long as the reader sits on an oprop.
            readObjProps(r);

            // For XVar, the values just loaded into the properties hashtable are copied into the
            // objProps defaults through Access_As, XValue and XType, because getValue answers
            // XVar's value and access from those defaults.
            string type = this.GetType().ToString();

            if (type.Equals("QuickBuilder.ProjectResources.XVar"))
            {
                String sValue;
                // Requires "access as", "value" and "type" entries in properties; calling ToString
                // on a missing entry throws. initObjProps seeds them from objProps.
                sValue = this.properties["access as"].ToString();
                // Only the text "constant" changes the access; any other text leaves the current
                // setting.
                if (sValue.Equals("constant"))
                    Access_As = accessTypes.constant;
                this.XValue = this.properties["value"];
                sValue = this.properties["type"].ToString();
                // Normalises the stored type text to an oType member name; for example "float"
                // becomes "float64". Text not listed passes through unchanged and must already
                // name an oType member, or Enum.Parse throws.
                switch (sValue)
                {
                    case "int":
                        sValue = "int";
                        break;
                    case "float":
                        sValue = "float64";
                        break;
                    case "float64":
                        sValue = "float64";
                        break;
                    case "float32":
                        sValue = "float32";
                        break;
                    case "string":
                        sValue = "string";
                        break;
                    default:
                        break;
                }
                // The parsed oType value is cast to XVarTypes, so the two enums must share
                // underlying values.
                this.XType = (XVarTypes)Enum.Parse(typeof(ResourceObjectNode.oType), sValue);
            }

            // Existing children are discarded and replaced by the nodes serialized under the nodes
            // element.
            this.Nodes.Clear();
            this.Nodes.AddRange(readNodes("nodes", r));

            // Consumes the resobj end tag. updateFN then refreshes the text once all names have
            // been read.
            r.ReadEndElement();

            updateFN();
        }

        /// <summary>
        /// Read the object's properties.  This virtual allows specialization in subtypes.
        /// </summary>
        /// <param name="r"></param>
        public virtual void readObjProps(XmlReader r)
        {
            // Each oprop holds a name, a value and an optional enumtype. The value is converted by
            // the declared type of the objProps entry with that name. An oprop whose name has no
            // entry is consumed and ignored.
            while (r.LocalName.Equals("oprop"))
            {
                // Steps inside the oprop element.
                r.Read();

                string name = r.ReadElementString("name");
                string value = r.ReadElementString("value");
                string enumTypeName = null;

                if (r.LocalName.Equals("enumtype"))
                    enumTypeName = r.ReadElementString("enumtype");

                // The end tag is consumed before matching, so the reader moves on whether or not a
                // match is found.
                r.ReadEndElement();

                foreach(ResourceObjectProperties p in objProps)
                {
                    if (p.name.Equals(name))
                    {
                        // The switch is on the full type name; nested enums appear with a '+'
                        // separator. Both listed spellings of each nested enum use the same
                        // parsing.
                        switch (p.type.FullName)
                        {
                            case "System.String"  : properties[name] = value; break;
                            // Conversion errors for Int32 and Boolean propagate out of ReadXml,
                            // whereas Double and Single failures below are caught and leave the
                            // entry at its current value.
                            case "System.Int32"   : properties[name] = XmlConvert.ToInt32(value); break;
                            case "System.Double"  : 
                                try{
                                    properties[name] = XmlConvert.ToDouble(value); 
                                }
                                //throw away exception for now
                                catch(Exception ex)
                                {
                                }
                                break;
                            case "System.Single"  : 
                                try{
                                    properties[name] = XmlConvert.ToSingle(value);
                                }
                                //throw away exception for now
                                catch(Exception ex)
                                {
                                }
                                break;
                            // XmlConvert.ToBoolean accepts only lowercase "true" and "false" (or
                            // "1" and "0"). Boolean.ToString writes "True" or "False", so the text
                            // is lowercased first.
                            case "System.Boolean" : properties[name] = XmlConvert.ToBoolean(value.ToLower()); break;
                            case "QuickBuilder.resource_tree.objEnums+oType"                   :
                            case "QuickBuilder.ProjectResources.ResourceObjectNode+oType" :
                                // Maps other spellings to oType member names: "integer" becomes
                                // "int", "float" and "floatingpoint" become "float64", and
                                // "characterstring" becomes "string". Any other text must already
                                // be a member name.
                                switch(value)
                                {
                                    case "integer" : value = "int"; break;
                                    case "float"   : value = "float64"; break;
                                    case "floatingpoint": value = "float64"; break;
                                    case "characterstring": value = "string"; break;
                                }
                                properties[name] = (oType)Enum.Parse(typeof(oType), value);
                                break;
                            case "QuickBuilder.resource_tree.objEnums+oArray"                    : 
                            case "QuickBuilder.ProjectResources.ResourceObjectNode+oArray"  :
                                // "xarray" becomes vector and "xyarray" becomes table. Other text
                                // is parsed as given.
                                switch(value)
                                {
                                    case "xarray" : value = "vector"; break;
                                    case "xyarray": value = "table" ; break;
                                }
                                properties[name] = (oArray)Enum.Parse(typeof(oArray), value);
                                break;
                            case "QuickBuilder.ProjectResources.UICodeEditorCode":
                                // The text is wrapped in a new UICodeEditorCode, matching
                                // writeObjProps, which saves that object's Code.
                                properties[name] = new UICodeEditorCode( value);
                                break;
                            default:
                                // enumtype holds the full type name that writeObjProps wrote.
                                // Type.GetType resolves a name without an assembly only from the
                                // calling assembly or mscorlib. Any failure, including a null
                                // type, is caught, and the entry keeps its current value.
                                if (enumTypeName != null) 
                                {
                                    try
                                    {
                                        properties[name] = Enum.Parse(Type.GetType(enumTypeName), value);
                                    }
                                    // throw away exception for now
                                    catch
                                    {
                                    }
                                }
                                break;
                        }
                        // Stops at the first objProps entry with that name.
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Write this resource object to the passed xml stream.
        /// </summary>
        /// <param name="w">The xml stream to write to.</param>
        /// 
        public override void WriteXml(XmlWriter w)
        {
            w.WriteStartElement("resobj");
            // The attribute records the concrete runtime type name of the node, not the base
            // class.
            w.WriteAttributeString("class", GetType().ToString());
            writeBaseElements(w);
            w.WriteElementString("fname", FriendlyName);
            w.WriteElementString("logical", LogicalName);
            // group and override are always written, although ReadXml treats them as optional.
            w.WriteElementString("group", Group);
            w.WriteElementString("override", @override.ToString());
            
            // assignment is always written. A null assignment writes QS2Resource.nullResource in
            // its place; on reading, only a positive register number is restored as an assignment.
            w.WriteStartElement("assignment");
            if (assignment == null)
            {
                QS2Resource r = QS2Resource.nullResource;
                r.WriteXml(w);
            }
            else
            {
                assignment.WriteXml(w);
            }
            w.WriteEndElement();

            w.WriteElementString("units", Units);

            // Object properties come after units and before nodes, the order ReadXml expects.
            writeObjProps(w);
            
            writeNodes(this, "nodes", w);

            w.WriteEndElement(); //eof this node
        }
        /// <summary>
        /// Write the resource object's properties.  This virtual allows specialization in subtypes.
        /// </summary>
        /// <param name="w"></param>
        public virtual void writeObjProps(XmlWriter w)
        {
            // Walks objProps rather than the hashtable, so only declared properties are saved, in
            // declaration order. Entries whose value is null produce no oprop element.
            foreach(ResourceObjectProperties p in objProps)
            {
                object o = properties[p.name];

                if (o != null)
                {
                    w.WriteStartElement("oprop");
                    w.WriteElementString("name", p.name);
                    if (o is UICodeEditorCode)
                    {
                        w.WriteElementString("value", (o as UICodeEditorCode).Code);
                    }
                    else
                    {
                        // ToString gives enum member names such as "float64" or "vector", which
                        // readObjProps parses back.
                        w.WriteElementString("value", o.ToString());
                    }
                    // enumtype lets readObjProps rebuild enums whose type its switch does not
                    // list.
                    if (o is Enum)
                    {
                        w.WriteElementString("enumtype", o.GetType().ToString());
                    }
                    w.WriteEndElement(); //eof node
                }
            }
        }
        /// <summary>
        /// Adds a reference to the this resource object's reference count.
        /// </summary>
        /// <param name="reference"></param>
        public void addObjectReference(IVObject reference)
        {
            // dont count twice
            if (references.Contains(reference))
                return;

            // The duplicate check above keeps Count equal to the number of distinct referrers, so
            // a referrer added twice is counted once.
            references.Add(reference, 1);
            // Recolours the node and then notifies, since the grid's "references" value is derived
            // from this table.
            colorByReferences();
            firePropertyChange();
        }
        /// <summary>
        /// Removes a reference from the this resource object's reference count.
        /// </summary>
        /// <param name="reference"></param>
        public void removeObjectReference(IVObject reference)
        {
            // Removing a referrer that is not in the table does nothing and fires no event.
            if (!references.Contains(reference))
                return;

            references.Remove(reference);
            colorByReferences();
            firePropertyChange();
        }
        /// <summary>
        /// Update tree and details controls after adding/removing reference to missing/referenced objects
        /// </summary>
        private void colorByReferences() 
        {
            // might be done in threaded exec engine parsing
            if (QBMain.MainForm.InvokeRequired) 
            {
                // Invoke runs this method again on the main form's UI thread and blocks until it
                // finishes. WinForms control state must be changed on the thread that owns the
                // control.
                QBMain.MainForm.Invoke(new MethodInvoker(colorByReferences));
                return;
            }
            if (this.HasReferences) 
            {
                     Override.NodeAppearance.ForeColor = Color.Black;
            }
            else
            {
                Override.NodeAppearance.ForeColor = Color.Red;
            }
        }

        /// <summary>
        /// Only Variable and NVVariable store a type, in properties["type"]. Analog inputs and
        /// outputs report float64, and every other type reports int. The setter ignores other
        /// subtypes, and the getter's unboxing throws if the stored value is not an oType.
        /// </summary>
        public oType ObjectType
        {
            get
            {
                if (this is Variable || this is NVVariable)
                    return (oType)this.properties["type"];

                if (this is AnalogInput || this is AnalogOutput)
                    return oType.float64;

                return oType.@int;
            }
            set 
            {
                if (this is Variable || this is NVVariable)
                    this.properties["type"] = value;
            }
        }

        /// <summary>
        /// Variables read their storage shape from properties["storage"]; all other types are
        /// scalar. The setter is ignored for non-variables.
        /// </summary>
        public oArray ObjectStorage
        {
            get
            {
                if (this is Variable || this is NVVariable)
                    return (oArray)this.properties["storage"];

                return oArray.scalar;
            }
            set 
            {
                if (this is Variable || this is NVVariable)
                    this.properties["storage"] = value;
            }
        }

        /// <summary>
        /// QS4 objects show their TypeName. Others combine type and storage member names; for
        /// example, a scalar integer variable gives "int scalar".
        /// </summary>
        public string TypeAndStorageAsString
        {
            get
            {
                if(this is IQS4Object)
                    return TypeName;

                else
                    return ObjectType + " " + ObjectStorage;
            }
        }

        /// <summary>
        /// If this node has no register assignment, returns empty string else returns message descriptor field. 
        /// </summary>
        public string QS2RegisterNumber
        {
            get
            {
                if (assignment == null)
                    return "";

                return assignment.ToString();
            }
        }

        /// <summary>
        /// Index into the main form's resource image list, used by IconImage. Subtypes override it;
        /// the base value is 0.
        /// </summary>
        public virtual int IconIndex
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Empty in the base class. TypeAndStorageAsString shows it for IQS4Object nodes.
        /// </summary>
        public virtual string TypeName
        {
            get
            {
                return "";
            }
        }

        public Image IconImage
        {
            get
            {
                return QBMain.MainForm.resIL.Images[IconIndex];
            }
        }

        public override string FriendlyName
        {
            get
            {
                return friendlyName;
            }
            set
            {
                // Null and empty names skip validation and leave the node unnamed. "?" counts as
                // empty because updateFN shows unnamed nodes as "?", so that placeholder never
                // becomes a real name.
                if(value == null)
                {
                    updateFN(value);
                    return;
                }

                if(value.Equals("?"))
                    value = "";

                if (value.Length == 0)
                {
                    updateFN(value);
                    return;
                }

                // A name that fails nameOK is dropped without notice: the old name stays, no event
                // fires, and the error text is discarded.
                string err;
                if (!nameOK(value, out err))
                    return;

                updateFN(value);
            }
        }

        public string LogicalName
        {
            get
            {
                return logicalName;
            }
            set
            {
                // Not validated. updateFN re-renders the text; for example, "Pump" with "DI.10.15"
                // shows "Pump (DI.10.15)".
                logicalName = value;
                updateFN();
            }
        }

        public string Group
        {
            get
            {
                return groupName;
            }
            set
            {
                groupName = value;
                firePropertyChange();
            }
        }

        public Hashtable References
        {
            get
            {
                return references;
            }
            set
            {
                // coerce uses this to hand all referrers to a replacement node. It recolours the
                // node but fires no property change.
                references = value;
                colorByReferences();
            }
        }

        /// <summary>
        /// Used to display this resource's controller parent in the details pane.
        /// </summary>
        public string ControllerName
        {
            // Builds the location text from the parent chain. A root controller gives its own
            // text, and an expansion gives "Root : Expansion (n)", where n is getIndex plus 1. A
            // module looks one level higher, a folder uses its grandparent controller, and any
            // other parent, or none, gives an empty string.
            get
            {
                // might be a root controller or expansion (check expansion first)
                if (this.Parent is ControllerResource) 
                {
                    ControllerResource controller = this.Parent as ControllerResource;
                    if (controller == null) return "";

                    // should be an expansion
                    if (controller.isExpansion)
                    {
                        // For example, an expansion "Exp" at index 2 under "Main" yields "Main :
                        // Exp (3)".
                        return this.Parent.Parent.Text + " : " + this.Parent.Text + " (" + (controller.getIndex() + 1) + ")"; 
                    }
                    // must be a root controller
                    else return this.Parent.Text;
                }

                // might be a module
                else if (this.Parent is ModuleResource) 
                {
                    ControllerResource controller = this.Parent.Parent as ControllerResource;
                    if (controller == null) return "";

                    string s = controller.Text;
                    // should be an expansion
                    if (controller.isExpansion)
                    {
                        // This is the same controller as above; its parent supplies the root text.
                        ControllerResource expansion = this.Parent.Parent as ControllerResource;
                        s = expansion.Parent.Text + " : " + s + " (" + (expansion.getIndex() + 1) + ")"; 
                    }

                    return s;
                }

                // might be a folder
                else if (this.Parent is Folder || this.Parent is UnassignedFolder) 
                {
                    ControllerResource controller = this.Parent.Parent as ControllerResource;
                    if (controller == null)
                    {
                        controller = this.Parent.Parent as ControllerResource;
                        if (controller == null) return "";

                        return controller.Text;
                    }
                    else return controller.Text;

                }

                else return "";
            }
        }

        /// <summary>
        /// Used to display this resource's module parent in the details pane.
        /// </summary>
        public string ModuleName
        {
            get
            {
                if (this.Parent is ModuleResource) 
                {
                    // The index is shown 1-based; for example, module "M" at index 0 yields "M
                    // (1)".
                    return this.Parent.Text + " (" + (((ModuleResource)this.Parent).getIndex() + 1)+")";
                }
                else return "";
            }
        }

        /// <summary>
        /// Used in Available Input/Output Subset Selection dialog
        /// </summary>
        public string FullName
        {
            get
            {
                // For example, "Temp" in module "M" (index 0) of controller "Main" gives "Temp in
                // Main (M (1))". Placement in UnassignedResources replaces the controller part
                // with " in 'Scratchpad'". This getter assumes the node has a parent.
                string controllerName = ControllerName;
                if (controllerName.Length > 0)
                    controllerName = " in " + controllerName;

                if (this.Parent.Equals(QBProject.Instance.UnassignedResources))
                    controllerName = " in 'Scratchpad'";

                string moduleName = ModuleName;
                if (moduleName.Length > 0) 
                {
                    moduleName = " ("+ moduleName + ")";
                }
                return FriendlyName + controllerName + moduleName;
            }
        }
        

        /// <summary>
        /// Does *not* set name into node, but returns whether name is valid.
        /// </summary>
        public bool nameOK(string name, out string err)
        {
            // Two checks: the syntax rule of isValidResourceName, then uniqueness among the
            // objects of CollectionParent through getObjectInResObjs. With no collection parent,
            // any name with valid syntax passes. err keeps the generic text for syntax failures.
            err = "Invalid resource name.";
            if (!isValidResourceName(name))
                return false;

            ResourceNode p = CollectionParent;
            if (p == null)
                return true;

            if (p.getObjectInResObjs(name) != null)
            {
                err = "The name '" + name + "' is in use.";
                return false;
            }

            return true;
        }
        /// <summary>
        /// updates when name set to new name.
        /// </summary>
        /// <param name="name"></param>
        private void updateFN(string name)
        {
            // Stores the new name. Only when both the old and the new name are non-empty and
            // differ does it rewrite uses of the old name in pages before re-rendering. Naming an
            // unnamed node, or clearing a name, renames nothing.
            String originalName = friendlyName;
            friendlyName = name;

            if (!originalName.Equals(friendlyName) && originalName != null 
                && friendlyName != null && originalName.Length>0 && friendlyName.Length>0)
            {
                updateReferences(originalName, friendlyName);
                updateFN();
            }
            else
                updateFN();
        }

        /// <summary>
        /// after name change, update all non-script references.
        /// name may not yet be changed, hmmmm.
        /// </summary>
        /// <param name="oldname"></param>
        /// <param name="newname"></param>
        private void updateReferences(String oldname, String newname) 
        {
            // The search starts at the root controller's pages, or at the unassigned pages when
            // the node has no root controller.
            ControllerResource cr = this.RootController;
            ProjectNode root = QBProject.Instance.UnassignedPages;
            if (cr != null) root = cr.pages;

            System.Data.DataTable dt = new System.Data.DataTable();
            QBFind.initTable(dt);
            // A plain-text, whole-word name match that also includes unassigned pages, so renaming
            // "X" leaves "X2" untouched. Hits fill dt, and replaceAll rewrites every row found
            // with the new name.
            QBFind.find(oldname, dt, true,  // name match
                                      false, // parse sw writes
                                      null, // no replacement text
                                      true,  // include unassigned
                                      root, // page node to start from
                                      ActiproSoftware.SyntaxEditor.FindReplaceSearchType.Normal, // plain text
                                      false,// ignore comments
                                      true);// whole word search

            // No matches means nothing to replace.
            if (dt.Rows.Count == 0)
                return;

            QBFind.replaceAll(dt, newname);
        }

        public void updateFN() 
        {
            // An unnamed node shows "?", and the logical name is appended in parentheses only when
            // set; for example, "" with "DI.10.15" gives "? (DI.10.15)". Each call fires both the
            // property-change and update events.
            string name = (friendlyName.Length == 0 ? "?" : friendlyName);
            this.Text = name + (logicalName.Length > 0? " (" + logicalName + ")" : "");
            firePropertyChange();
            fireUpdateFNCalled();
        }

        public override void init()
        {
            // Adds the common specs after the base ones, in display order, and ends with
            // initObjProps. That call replaces the properties hashtable with defaults, so values
            // stored before init are lost.
            base.init();
            // The name entry is read-only in the grid, but setValue still accepts "name", which is
            // how Clone copies it.
            ptbl.Properties.Add(new PropertySpec(ReadOnlyAttribute.Yes,
                "name",
                "System.String",
                "General",
                "A friendly name for this object"));
            ptbl.Properties.Add(new PropertySpec(
                "group",
                "System.String",
                "General",
                "A user-defined group for this object"));
            ptbl.Properties.Add(new PropertySpec(ReadOnlyAttribute.Yes,
                "controller",
                "System.String",
                "Location",
                "Parent controller"));
            ptbl.Properties.Add(new PropertySpec(ReadOnlyAttribute.Yes,
                "module",
                "System.String",
                "Location",
                "Parent module"));
            ptbl.Properties.Add(new PropertySpec(ReadOnlyAttribute.Yes,
                "channel",
                "System.String",
                "Location",
                "Number"));
            // Shows references.Count, the number of distinct referrers.
            ptbl.Properties.Add(new PropertySpec(ReadOnlyAttribute.Yes,
                 "references",
                 "System.Int32",
                 "Info",
                 "# of step references"));
            ptbl.Properties.Add(new PropertySpec(ReadOnlyAttribute.Yes,
                 "assignment",
                 "System.String",
                 "Info",
                 "Register Assignment"));

            // Both analog types get a read-only "analog type" entry, which getValue fills from
            // ModuleType.
            if (this is AnalogInput)
                ptbl.Properties.Add(new PropertySpec(ReadOnlyAttribute.Yes,
                 "analog type",
                 "System.String",
                 "Info",
                 "Analog Type"));

            if (this is AnalogOutput)
                ptbl.Properties.Add(new PropertySpec(ReadOnlyAttribute.Yes,
                    "analog type",
                    "System.String",
                    "Info",
                    "Analog Type"));

            // QS4 objects show the shared @override field read-only as allocationID. Other types
            // can edit it as override, where 0 means no override.
            if (this is IQS4Object)
                ptbl.Properties.Add(new PropertySpec(ReadOnlyAttribute.Yes,
                     "allocationID",
                     "System.Int32",
                     "Info",
                     "QS4 Object Allocation ID"));
            else
                ptbl.Properties.Add(new PropertySpec(
                    "override",
                    "System.Int32",
                    "Info",
                    "Auto Register Assignment Override (0=none)"));

            ptbl.Properties.Add(new PropertySpec(
                "units",
                "System.String",
                "General",
                "User-units (suffix for display)"));

            initObjProps();

        }
        /// <summary>
        /// In this base initialization override.  Creates the object property property type hash and table entries and populates it with defaults.
        /// </summary>
        public virtual void initObjProps()
        {
            // Starts a new table, so only declared properties exist and each begins at its dvalue
            // default.
            properties = new Hashtable();

            foreach (ResourceObjectProperties p in objProps)
            {              
                PropertySpec prop = new PropertySpec(
                    p.name,
                    p.type,
                    "Object Properties",
                    p.descr);

                var attribs = new List<Attribute>();

                // Axis and ECAT_Axis specs carry RefreshProperties.Repaint, so the grid repaints
                // the whole property list after any of these values changes.
                if ((this is Axis) || (this is ECAT_Axis))
                {
                    attribs.Add(RefreshPropertiesAttribute.Repaint);
                }

                // A hidden property is kept out of the grid but is still stored, returned by
                // getValue and saved by writeObjProps.
                if (p.hidden)
                {
                    attribs.Add(BrowsableAttribute.No);    
                }

                prop.Attributes = attribs.ToArray();
                // Copies the declared converter type name onto the spec.
                prop.ConverterTypeName = p.typeConverter;
                ptbl.Properties.Add(prop);
                properties[p.name] = p.dvalue;
            }
        }
        /// <summary>
        /// In this base init override creates memory for and fills in the property variables.
        /// </summary>
        /// <param name="QS4Properties">Array of QS4 Properties from device.</param>
        public virtual void initObjProps(QS4Property[] QS4Properties)
        {
            // Two passes. The first counts the writable device properties, so the array is sized
            // exactly; the second fills it in device order. For example, four properties with one
            // read-only give three entries. Type int maps to typeof(int), and every other oType
            // maps to typeof(double). Only objProps is replaced; the hashtable and grid specs are
            // left as they are.
            int count=0;
            for (int i=0; i< QS4Properties.Length; i++)
            {
                if (!QS4Properties[i].isReadOnly)
                    count++;
            }

            this.objProps = new ResourceObjectProperties[count];
            count = 0;
            for (int i=0; i< QS4Properties.Length; i++)
            {
                if (!QS4Properties[i].isReadOnly)
                {
                    objProps[count++] = 
                        new ResourceObjectProperties(QS4Properties[i].name, 
                                                     QS4Properties[i].description, 
                                                     (QS4Properties[i].type==ResourceObjectNode.oType.@int)?typeof(int):typeof(double), 
                                                     QS4Properties[i].InitialValue);
                }
            }
        }
        /// <summary>
        /// called from PropertyTable widget when a new value is to be displayed.
        /// </summary>
        /// <param name="sender">Sender(who asks for value from PropertyTable).</param>
        /// <param name="e">PropertySpec for the property in question.</param>
        public override void getValue(object sender, PropertySpecEventArgs e)
        {
            // Fixed names are answered from fields and computed properties first. Only after them
            // is the properties hashtable consulted, and names found in neither go to the base
            // class, so an object property sharing a fixed name is never read from the hashtable.
            if (e.Property.Name.Equals("name"))
                e.Value = FriendlyName;
            else if (e.Property.Name.Equals("group"))
                e.Value = Group;
            else if (e.Property.Name.Equals("controller"))
                e.Value = ControllerName;
            else if (e.Property.Name.Equals("module"))
                e.Value = ModuleName;
            else if (e.Property.Name.Equals("channel"))
                e.Value = LogicalName;
            else if (e.Property.Name.Equals("references"))
                e.Value = references.Count;
            else if (e.Property.Name.Equals("assignment"))
                e.Value = QS2RegisterNumber;
            else if (e.Property.Name.Equals("override") || e.Property.Name.Equals("allocationID"))
                e.Value = this.@override;
            else if (e.Property.Name.Equals("units"))
                e.Value = Units;
            else if (e.Property.Name.Equals("analog type"))
            {
                // Only analog types have a module type; others show an empty string.
                if (this is AnalogInput)
                    e.Value = (this as AnalogInput).ModuleType;
                else if (this is AnalogOutput)
                    e.Value = (this as AnalogOutput).ModuleType;
                else 
                    e.Value = "";
            }
            else if (e.Property.Name.Equals("thermocouple type"))
            {
                // For anything other than AnalogInput, thermocouple type and temperature format
                // leave e.Value as the caller passed it.
                if (this is AnalogInput)
                    e.Value = (this as AnalogInput).ThermocoupleType;
            }
            else if (e.Property.Name.Equals("temperature format"))
            {
                if (this is AnalogInput)
                    e.Value = (this as AnalogInput).TemperatureFormat;
            }
            // is this property in hash table?
            else if (properties.ContainsKey(e.Property.Name))
            {
                // Starts from the hashtable value, which the subtype cases below may replace.
                e.Value = properties[e.Property.Name];

                // For digital I/O, activeState is read from objProps[0].dvalue, so activeState
                // must be their first declared property. The ActiveState setter writes that same
                // dvalue.
                if (this is DigitalInput || this is DigitalOutput)
                {
                    if (e.Property.Name.Equals("activeState"))
                    {
                        e.Value = objProps[0].dvalue;
                    }
                }

                // XVar answers value and access as from objProps[0] and objProps[1]. XValue and
                // Access_As write those slots, so the declaration order must stay value first,
                // access as second.
                if (this is XVar)
                {
                    if (e.Property.Name.Equals("value"))
                    {
                        e.Value = this.objProps[0].dvalue;
                    }
                    else if (e.Property.Name.Equals("access as"))
                    {
                        e.Value = this.objProps[1].dvalue;
                    }
                }
            }
            else base.getValue(sender, e);
        }
        /// <summary>
        /// Does not check if the input value is legit. The PropertyManager assumes that responsibility.
        /// </summary>
        /// <param name="sender">Imbeded sender usually a source certificate.</param>
        /// <param name="e"> Value holds the new value to be set </param>
        public override void setValue(object sender, PropertySpecEventArgs e)
        {
            // The early checks can rewrite e.Value before the final else-if chain stores it. For
            // example, setting type to string on a Variable bound to a slave rewrites e.Value to
            // the current type, so the hashtable keeps the old type. The type, storage, index and
            // EtherCAT_Slave blocks never return early.
            if (e.Property.Name.Equals("name"))
            {
                FriendlyName = (string)e.Value;
                return;
            }
            if (e.Property.Name.Equals("group"))
            {
                Group = (string)e.Value;
                return;
            }
            // While an EtherCAT slave is set, a change of the type to string or any is undone:
            // the current type is written back into e.Value.
            if (e.Property.Name.Equals("type") && ((oType)e.Value == oType.@string || (oType)e.Value == oType.any))
            {
                if (this is Variable || this is NVVariable)
                {
                    if (this is NVVariable)
                    {
                        if ((this as NVVariable).EtherCAT_Slave != NVVariable.EtherCAT_SlaveEnum.NA)
                        {
                            e.Value = this.ObjectType;
                        }
                    }
                    else if ((this as Variable).EtherCAT_Slave != Variable.EtherCAT_SlaveEnum.NA)
                    {
                        e.Value = this.ObjectType;
                    }
                }
            }
            // Non-scalar storage is refused for a variable bound to a slave: e.Value is reset to
            // the current storage before it is stored.
            if (e.Property.Name.Equals("storage"))
            {
                if (this is Variable || this is NVVariable)
                {
                    if ((oArray)e.Value != ResourceObjectNode.oArray.scalar)
                    {
                        if (this is NVVariable)
                        {
                            if ((this as NVVariable).EtherCAT_Slave != NVVariable.EtherCAT_SlaveEnum.NA)
                            {
                                e.Value = this.ObjectStorage;
                            }
                        }
                        else if ((this as Variable).EtherCAT_Slave != Variable.EtherCAT_SlaveEnum.NA)
                        {
                            e.Value = this.ObjectStorage;
                        }
                    }
                }
            }
            
            // The EtherCAT index values cannot be set from the grid: for variables, e.Value is
            // replaced by the subtype's current index before the hashtable store.
            if (e.Property.Name.Equals("ECAT_WR_IDX"))
            {
                if (this is Variable)
                {
                    e.Value = (this as Variable).ECAT_WR_IDX;
                }
                else if (this is NVVariable)
                {
                    e.Value = (this as NVVariable).ECAT_WR_IDX;
                }
            }
            
            if (e.Property.Name.Equals("ECAT_RD_IDX"))
            {
                if (this is Variable)
                {
                    e.Value = (this as Variable).ECAT_RD_IDX;
                }
                else if (this is NVVariable)
                {
                    e.Value = (this as NVVariable).ECAT_RD_IDX;
                }
            }
             
            // Only scalar variables whose type is neither string nor any may bind to a slave. For
            // them, any change resets both index strings to "NA", and choosing NA also clears the
            // slave. Otherwise e.Value is forced to NA and the slave cleared. A non-NA choice is
            // kept only by the hashtable store at the end.
            if (e.Property.Name.Equals("EtherCAT_Slave"))
            {
                if ((this is Variable || this is NVVariable) && this.ObjectStorage == oArray.scalar && this.ObjectType != ResourceObjectNode.oType.@string 
                    && this.ObjectType != ResourceObjectNode.oType.any)
                {
                    if ((EtherCAT_SlaveEnum)e.Value == EtherCAT_SlaveEnum.NA)
                    {
                        if (this is Variable)
                        {
                            (this as Variable).EtherCAT_Slave = EtherCAT_SlaveEnum.NA;
                            (this as Variable).ECAT_RD_IDX_W = (this as Variable).ECAT_WR_IDX_W = "NA";
                        }
                        else if (this is NVVariable)
                        {
                            (this as NVVariable).EtherCAT_Slave = EtherCAT_SlaveEnum.NA;
                            (this as NVVariable).ECAT_RD_IDX_W = (this as NVVariable).ECAT_WR_IDX_W = "NA";
                        }
                    }
                    else if (this is Variable)
                    {
                        (this as Variable).ECAT_RD_IDX_W = (this as Variable).ECAT_WR_IDX_W = "NA";
                    }
                    else if (this is NVVariable)
                    {
                        (this as NVVariable).ECAT_RD_IDX_W = (this as NVVariable).ECAT_WR_IDX_W = "NA";
                    }
                }
                else
                {
                    if (this is Variable)
                    {
                        e.Value = EtherCAT_SlaveEnum.NA;
                        (this as Variable).EtherCAT_Slave = EtherCAT_SlaveEnum.NA;
                        (this as Variable).ECAT_RD_IDX_W = (this as Variable).ECAT_WR_IDX_W = "NA";
                    }
                    else if (this is NVVariable)
                    {
                        e.Value = EtherCAT_SlaveEnum.NA;
                        (this as NVVariable).EtherCAT_Slave = EtherCAT_SlaveEnum.NA;
                        (this as NVVariable).ECAT_RD_IDX_W = (this as NVVariable).ECAT_WR_IDX_W = "NA";
                    }
                }
                // Digital and analog I/O always reset both index strings to "NA" and clear their
                // slave only when NA is chosen. Their value is cast to each subtype's own enum.
                if (this is DigitalInput)
                {
                    (this as DigitalInput).ECAT_RD_IDX_W = (this as DigitalInput).ECAT_WR_IDX_W = "NA";
                    if ((DigitalInput.EtherCAT_SlaveEnum)e.Value == DigitalInput.EtherCAT_SlaveEnum.NA)
                    {
                        (this as DigitalInput).EtherCAT_Slave = DigitalInput.EtherCAT_SlaveEnum.NA;
                    }
                }
                else if (this is DigitalOutput)
                {
                    (this as DigitalOutput).ECAT_RD_IDX_W = (this as DigitalOutput).ECAT_WR_IDX_W = "NA";
                    if ((DigitalOutput.EtherCAT_SlaveEnum)e.Value == DigitalOutput.EtherCAT_SlaveEnum.NA)
                    {
                        (this as DigitalOutput).EtherCAT_Slave = DigitalOutput.EtherCAT_SlaveEnum.NA;
                    }
                }
                else if (this is AnalogInput)
                {
                    (this as AnalogInput).ECAT_RD_IDX_W = (this as AnalogInput).ECAT_WR_IDX_W = "NA";
                    if ((AnalogInput.EtherCAT_SlaveEnum)e.Value == AnalogInput.EtherCAT_SlaveEnum.NA)
                    {
                        (this as AnalogInput).EtherCAT_Slave = AnalogInput.EtherCAT_SlaveEnum.NA;
                    }
                }
                else if (this is AnalogOutput)
                {
                    (this as AnalogOutput).ECAT_RD_IDX_W = (this as AnalogOutput).ECAT_WR_IDX_W = "NA";
                    if ((AnalogOutput.EtherCAT_SlaveEnum)e.Value == AnalogOutput.EtherCAT_SlaveEnum.NA)
                    {
                        (this as AnalogOutput).EtherCAT_Slave = AnalogOutput.EtherCAT_SlaveEnum.NA;
                    }
                }

            }
            // Only variables act on this name: the current assignment is dropped and the new
            // override stored. For other types the name still matches here, so the value is
            // neither stored nor passed to the base class.
            if (e.Property.Name.Equals("override"))
            {
                if (this is Variable || this is NVVariable)
                {
                    // dispose old allocation
                    this.assignment = null;

                    // assign new override
                    this.@override = (int)e.Value;

                    firePropertyChange();
                } 
            }
            else if (e.Property.Name.Equals("allocationID"))
            {
                // The allocation ID shares the override field and fires no change event.
                this.@override = (int)e.Value;
            }
            else if (e.Property.Name.Equals("units"))
            {
                // The Units setter fires nothing itself, so the change is announced here.
                Units = (string)e.Value;
                firePropertyChange();
            }
            else if (e.Property.Name.Equals("thermocouple type"))
            {
                if (this is AnalogInput)
                {
                    (this as AnalogInput).ThermocoupleType = (AnalogInputThermocoupleEnum)e.Value;
                    firePropertyChange();
                }
            }
            else if (e.Property.Name.Equals("temperature format"))
            {
                if (this is AnalogInput)
                {
                    (this as AnalogInput).TemperatureFormat = (AnalogInputTemperatureEnum)e.Value;
                    firePropertyChange();
                }
            }

            else if (e.Property.Name.Equals("access as") && this is XVar)
            {
                // XVar keeps the hashtable entry and objProps[1].dvalue in step, because getValue
                // reads the latter.
                if (properties.ContainsKey(e.Property.Name))
                {
                    properties[e.Property.Name] = e.Value;
                }
                this.objProps[1].dvalue = e.Value;
                firePropertyChange();
            }
            else if (e.Property.Name.Equals("value") && this is XVar)
            {
                    // Same syncing for value, through objProps[0], which getValue reads for XVar.
                    if (properties.ContainsKey(e.Property.Name))
                    {
                        properties[e.Property.Name] = e.Value;
                    }
                    this.objProps[0].dvalue = e.Value;
                    firePropertyChange();
            }
            // is the property a property of the specific object type?
            else if (properties.ContainsKey(e.Property.Name))
            {
                // Generic store for any declared object property, followed by a change
                // notification.
                properties[e.Property.Name] = e.Value;

                if (this is DigitalInput || this is DigitalOutput)
                {
                    // Mirrors activeState into objProps[0].dvalue, the slot getValue and
                    // ActiveState read.
                    if (e.Property.Name.Equals("activeState"))
                    {
                        this.objProps[0].dvalue = e.Value;
                    }
                }
                firePropertyChange();
            }
            else
                base.setValue(sender, e);
        }

        [Browsable(false)]
        public int IndexInParentCollection
        {
            get
            {
                // Position within the collection parent's ResObjCollection rather than the tree.
                // It is -1 when there is no collection parent or no collection.
                ResourceNode p = CollectionParent;
                if (p == null)
                    return -1;

                if (p.ResObjCollection == null)
                    return -1; 

                return p.ResObjCollection.IndexOf(this);
            }
        }

        [Browsable(false)]
        public bool IsNamed
        {
            get
            {
                // A name counts as set only when it is non-empty.
                return FriendlyName.Length > 0;
            }
        }

        [Browsable(false)]
        public bool IsInUnassigned
        {
            get
            {
                // A detached node counts as unassigned. Otherwise the parent must be the
                // unassigned root, or a node whose text is exactly "Unassigned".
                if (Parent == null)
                    return true;

                return ((ResourceNode)Parent).nodetype == NodeTypeEnum.unassigned_root
                    || this.Parent.Text.Equals("Unassigned") ;
            }
        }

        [Browsable(false)]
        public bool IsUnassigned
        {
            get
            {
                // True for an unnamed node that still sits in a regular slot, unlike
                // IsInUnassigned, which looks only at where the node sits.
                return !IsNamed && !IsInUnassigned;
            }
        }

        [Browsable(false)]
        public bool HasReferences
        {
            get
            {
                // Null after dispose, which gives false.
                return (references != null) && (references.Count > 0);
            }
        }
        /// <summary>
        /// Gets the index within the parent collection of friends only.
        /// </summary>
        [Browsable(false)]
        public int IndexInParentCollectionByType
        {
            get
            {
                // Counts only siblings of exactly the same runtime type (subclasses are not
                // counted) that come before this node. For example, in [DI, DO, DI(this)] the
                // result is 1. It returns -1 if the node is not found.
                if (Parent == null)
                    return -1;

                Type t = GetType();
                TreeNodesCollection coll = Parent.Nodes;

                int indAll = 0,
                    indFriend = 0;

                for (; indAll < coll.Count; indAll++)
                {
                    if (coll[indAll].GetType().Equals(t))
                    {
                        if (coll[indAll].Equals(this))
                            return indFriend;

                        indFriend++;
                    }
                }

                return -1;
            }
        }

        [Browsable(false)]
        public int ParentCountOfThisType
        {
            get
            {
                if (Parent == null)
                    return 0;

                // A detached node has no peers, so the count is 0.
                return NodeUtils.getCount(Parent, GetType());
            }
        }

        [Browsable(false)]
        public ControllerResource RootController
        {
            get
            {
                // might be a root child
                if (this.Parent is ControllerResource) 
                {
                    ControllerResource c = (ControllerResource)Parent;
                    if (c.isExpansion)
                    {
                        return c.Parent as ControllerResource;
                    }
                    return c;
                }
                
                // might be a module child
                if (this.Parent is ModuleResource) 
                {
                    ModuleResource m = this.Parent as ModuleResource;

                    // recursive to find controller parent
                    return m.getRootController();
                }

                else if (this.Parent is Folder) 
                {
                    ControllerResource c = (ControllerResource)(this.Parent.Parent);

                    return c;
                }
                 else if (this.Parent is UnassignedFolder)
                {
                    ControllerResource c = (ControllerResource)(this.Parent.Parent);

                    return c;
                }

                return null;
            }
        }

        public override object Value
        {
            get
            {
                // Up to three reads are tried: a null from the connection is retried, while a
                // DataError ends the attempt with null. A missing assignment, root controller or
                // connection also gives null.
                int retry = 3;
                QS2Resource r = this.assignment;

                if (r == null)
                    return null;

                ControllerResource cr = RootController;
                if (cr == null)
                    return null;

                BinaryConnection bc = cr.Connection;
                if(bc == null)
                    return null;

                try
                {
                    // Scalars are read from the assigned register with its variant type, using 0
                    // for both the ID and the offset.
                    if (r.storage == oArray.scalar)
                    {
                        object o = null;
                        
                        while (retry-- != 0)
                        {
                            o = bc.get1vWithError(r.QS2RegNum, r.BinaryConnectionVariantType, 0, 0);
                            if (o != null)
                                break;
                        }
                        
                        if (o == null) 
                            return o;

                        // Analog inputs and outputs return the scaled value from ScaleValue. A
                        // reading that does not convert to double gives null.
                        if (this is AnalogInput)
                        {
                            double d;
                            try
                            {
                                d = Convert.ToDouble(o);
                            }
                            catch (Exception)
                            {
                                return null;
                            }
                            return (this as AnalogInput).ScaleValue(d);
                        }

                        if (this is AnalogOutput)
                        {
                            double d;
                            try
                            {
                                d = Convert.ToDouble(o);
                            }
                            catch (Exception)
                            {
                                return null;
                            }
                            return (this as AnalogOutput).ScaleValue(d);
                        }

                        return o;
                    }
                    else
                    {
                        Array a = null;

                        while (retry-- != 0)
                        {
                            // Array storage reads the whole register. The cast requires a
                            // two-dimensional object array, and only DataError is caught below.
                            a = (object[,])bc.getvarray(r.QS2RegNum, r.BinaryConnectionVariantType);
                            if (a != null)
                                break;
                        }
                        return a;
                    }
                }
                catch (DataError de)
                {
                   // must be a disconnect
                }

                return null;
            }
            set
            {
                // Writes only to scalar registers. Array storage, or a missing assignment,
                // controller or connection, is ignored without notice, and so is a DataError.
                QS2Resource r = this.assignment;

                if (r == null)
                    return;

                ControllerResource cr = RootController;
                if (cr == null)
                    return;

                BinaryConnection bc = cr.Connection;
                if (bc == null)
                    return;

                try
                {
                        if (r.storage == oArray.scalar)
                        {
                            // Analog outputs convert the value back to raw units with UnscaleValue
                            // before writing. A value that does not convert to double is dropped.
                            if (this is AnalogOutput)
                            {
                                double dValue;
                                try
                                {
                                    dValue = Convert.ToDouble(value);
                                }
                                catch (Exception)
                                {
                                    return;
                                }

                                bc.put1v(r.QS2RegNum, r.BinaryConnectionVariantType, 
                                          0, 0, (this as AnalogOutput).UnscaleValue(dValue));
                            }
                            else
                            {
                                bc.put1v(r.QS2RegNum, r.BinaryConnectionVariantType, 
                                          0, 0, value);
                            }
                        }
                }
                catch (DataError de)
                {
                    // must be a disconnect
                }
            }
        }

        /// <summary>
        /// read a value using a register sub instead of an actual register
        /// </summary>
        /// <param name="aID"></param>
        /// <param name="offset"></param>
        /// <param name="_type"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public object getQS4PropertyValue(int aID, int offset, string _type, ref int result)
        {
            // Reads one item by allocation ID and offset rather than from a register of its own.
            // result is 0 once a read is issued, 12 for that DataError code, and -1 for other
            // errors or before any read. Up to three attempts stop at the first non-null value.
            int retry = 3;
            object o = null;

            ControllerResource cr = RootController;
            result = -1;

            if (cr == null)
                return null;

            BinaryConnection bc = cr.Connection;
            if(bc == null)
                return null;

            while (retry-- != 0)
            {
                o = null;
                try
                {
                    // Each type name picks the numeric type code passed to the connection: "float"
                    // and "float64" share one, as do "int" and "boolean", and "ipo" uses a
                    // different register. An unknown name makes no call, so result stays -1 and
                    // null is returned.
                    switch (_type)
                    {
                        case "int":
                            result = 0;
                            //type, aid, offset
                            o = bc.get1vWithError(QS4_OBJECT_REGISTER,  1, aID, offset);
                            break;

                        case "float":
                            result = 0;
                            o = bc.get1vWithError(QS4_OBJECT_REGISTER, 16, aID, offset);
                            break;

                        case "float64":
                            result = 0;
                            o = bc.get1vWithError(QS4_OBJECT_REGISTER, 16, aID, offset);
                            break;

                        case "float32":
                            result = 0;
                            o = bc.get1vWithError(QS4_OBJECT_REGISTER, 8 , aID, offset);
                            break;

                        case "string":
                            result = 0;
                            o = bc.get1vWithError(QS4_OBJECT_REGISTER, 4 , aID, offset);
                            break;

                        case "boolean":
                            result = 0;
                            o = bc.get1vWithError(QS4_OBJECT_REGISTER, 1, aID, offset);
                            break;
                        case "any":
                            result = 0;
                            o = bc.get1vWithError(QS4_OBJECT_REGISTER, -1, aID, offset);
                            break;
                        case "ipo":
                            result = 0;
                            o = bc.get1vWithError(36822, 16, aID, offset);
                            break;
                    }
                }
                catch (DataError de)
                {
                    if (de.error == 12)// read fail because rdback == 0x83
                        result = 12;
                    else
                        result = -1;

                    o = null;
                }

                if (o != null)
                    break;
            }
            return o;
        }


        public void setQS4PropertyValue(int aID, int offset, string _type, object value)
        {
            // Uses the same mapping of type names to register and type code as
            // getQS4PropertyValue, but with one attempt. Unknown types write nothing, and a
            // DataError is ignored, so the caller gets no status.
            ControllerResource cr = RootController;
            
            if (cr == null)
                return ;

            BinaryConnection bc = cr.Connection;
            if(bc == null)
                return ;

            try
            {
                switch (_type)
                {
                    case "int":
                        bc.put1v(QS4_OBJECT_REGISTER,  1, aID, offset, value);
                        break;

                    case "float":
                        bc.put1v(QS4_OBJECT_REGISTER, 16, aID, offset, value);
                        break;

                    case "float64":
                        bc.put1v(QS4_OBJECT_REGISTER, 16, aID, offset, value);
                        break;

                    case "float32":
                        bc.put1v(QS4_OBJECT_REGISTER, 8 , aID, offset, value);
                        break;

                    case "string":
                        bc.put1v(QS4_OBJECT_REGISTER, 4 , aID, offset, value);
                        break;

                    case "boolean":
                        bc.put1v(QS4_OBJECT_REGISTER, 1, aID, offset, value);
                        break;

                    case "any":
                        bc.put1v(QS4_OBJECT_REGISTER, -1, aID, offset, value);
                        break;

                    case "ipo":
                        bc.put1v(36822, 16, aID, offset, value);
                        break;

                }
            }
            catch (DataError de)
            {
            }
        }

        public object getValueWithProgress(ProgressBar pbar)
        {
            // A single-attempt form of the Value getter. It passes the progress bar to the array
            // read and returns the raw reading without analog scaling.
            QS2Resource r = this.assignment;

            if (r == null)
                return null;

            ControllerResource cr = RootController;
            if (cr == null)
                return null;

            BinaryConnection bc = cr.Connection;
            if(bc == null)
                return null;

            try
            {
                if (r.storage == oArray.scalar)
                {
                    return bc.get1vWithError(r.QS2RegNum, r.BinaryConnectionVariantType, 0, 0);
                }
                else
                {
                    return (object [,])bc.getvarray(r.QS2RegNum, r.BinaryConnectionVariantType, pbar);
                }
            }
            catch (DataError de)
            {
                // must be a disconnect
            }

            return null;
        }
       
        [Browsable(false)]
        public ResourceNode CollectionParent
        {
            get
            {
                // The scope for name uniqueness and IndexInParentCollection: the unassigned root
                // when the node sits directly in it, otherwise RootController, which may be null.
                if (Parent == null)
                    return null;

                if (((ResourceNode)Parent).nodetype == NodeTypeEnum.unassigned_root)
                   return (ResourceNode)Parent;

                // side effects due to Scratchpad node in all parents
                return RootController;
            }
        }

        [Browsable(false)]
        public QS2Resource Assignment
        {
            get
            {
                return assignment;
            }
            set
            {
                // Unlike the private field writes in ReadXml, this setter notifies the collection
                // parent and listeners.
                assignment = value;
                firePropertyChange();
            }
        }

        [Browsable(false)]
        public int QS2RegisterOverride
        {
            get
            {
                return this.@override;
            }
            set
            {
                // Changing the override discards the assignment, as setValue does for variables,
                // so the node stays unassigned until a new Assignment is set.
                this.@override   = value;
                this.assignment = null;
                firePropertyChange();
            }
        }

        [Browsable(false)]
        public bool ActiveState
        {
            get
            {
                // Reads the objProps default rather than the hashtable. A type that declares no
                // activeState reports false, and setting it does nothing.
                int i = this.propIndex("activeState");
                if (i < 0) 
                    return false;

                return (bool)this.objProps[i].dvalue;
            }
            set 
            {
                int i = this.propIndex("activeState");
                if (i < 0) 
                    return;

                this.objProps[i].dvalue = value;

                firePropertyChange();
            }
        }
        [Browsable(false)]
        public Object XValue
        {
            get
            {
                // Keeps objProps dvalue and properties["value"] in step, which getValue for XVar
                // depends on. A type with no "value" property returns null and ignores writes.
                int i = this.propIndex("value");
                if (i < 0)
                    return null;

                return this.objProps[i].dvalue;
            }
            set
            {
                int i = this.propIndex("value");
                if (i < 0)
                    return;

                this.objProps[i].dvalue = value;

                this.properties["value"] = value;

                firePropertyChange();
            }
        }

        [Browsable(false)]
        public XVarTypes XType
        {
            get
            {
                // A type with no "type" property reports int. The stored dvalue is unboxed as
                // XVarTypes.
                int i = this.propIndex("type");
                if (i < 0)
                    return XVarTypes.@int;

                return (XVarTypes)this.objProps[i].dvalue;
            }
            set
            {
                int i = this.propIndex("type");
                if (i < 0)
                    return;

                this.objProps[i].dvalue = value;
                this.properties["type"] = value;
                firePropertyChange();
            }
        }
        [Browsable(false)]
        public accessTypes Access_As
        {
            get
            {
                // A type with no "access as" property reports variable. The setter syncs objProps
                // and the hashtable, as XValue does.
                int i = this.propIndex("access as");
                if (i < 0)
                    return accessTypes.variable;

                return (accessTypes)this.objProps[i].dvalue;
            }
            set
            {
                int i = this.propIndex("access as");
                if (i < 0)
                    return;

                this.objProps[i].dvalue = value;
                this.properties["access as"] = value;
                firePropertyChange();
            }
        }
        [Browsable(false)]
        public virtual string Units
        {
            get
            {
                return units;
            }
            // Fires no change event; setValue notifies after using it.
            set
            {
                this.units = value;
            }
        }

        private void notifyCollectionParent()
        {
            // Only controller parents are told about the change; nothing is sent to the unassigned
            // root.
            ResourceNode parent = CollectionParent;
            if (parent == null)
                return;
            
            // tell the collection parent that something changed
            if (parent is ControllerResource)
            {
                (parent as ControllerResource).resobjCollectionItemChanged(this);
            }
        }


        public override void firePropertyChange()
        {
            // Every notification reaches the collection parent before the base event, so
            // controller-level state is refreshed by each setter that fires.
            notifyCollectionParent();
            base.firePropertyChange();
        }

        public static ResourceObjectNode coerce(ResourceObjectNode src, Type destType)
        {
            // we assume that the routine that calls this method has checked the resource's references
            // and we try to maintain those references.  We return a new resource object node that for
            // for the most point is an exact clone of the passed object except that:
            // 1. the friendly name of the new object is ""
            // 2. the parent of the new object is null (to be set by the caller after removing old object from its parent)

            ResourceObjectNode destRes = ResourceObject.NewResourceObjectNodeByType(destType);
            
            //friendlyName, logicalName, description and references
            destRes.FriendlyName = src.FriendlyName;
            // FriendlyName goes through the validating setter on a new node that has no parent, so
            // CollectionParent is null and the name's syntax is the only check.
            destRes.LogicalName = src.LogicalName;
            destRes.Description = src.Description;
            // Referrers move to the new node, and the source gets an empty table. Both setters
            // recolour, so the source turns red.
            destRes.References = src.References;
            destRes.Group = src.Group;
            src.References = new Hashtable();

            return destRes;
        }

        /// <summary>
        /// Objects are swapped.  Destination replaces object.  Object is moved to Unassigned.
        /// </summary>
        /// <param name="src"></param>
        /// <param name="dest"></param>
        /// <returns></returns>
        public static ResourceObjectNode objDefineAndMove(ResourceObjectNode src, ResourceObjectNode dest)
        {
            // The destination's parent and index are captured before anything is removed, so the
            // replacement can be inserted in the same slot.
            ResourceNode destParent = (ResourceNode) dest.Parent;
            int destLoc = dest.Index;
            // The replacement takes the destination's type but the source's names, group,
            // description and referrers.
            ResourceObjectNode destRes = coerce(src, dest.GetType());   // dest node gets replaced
            src.Parent.Nodes.Remove(src);            //        source node gets moved to unassigned area
            // A named or referenced destination is kept in the unassigned area. Otherwise its
            // logical name passes to the replacement, and it is deleted and disposed.
            if (dest.HasReferences || dest.IsNamed)  
                objMoveToUnassigned(dest);              //--> move if it has references or names
            else
            { 
                destRes.LogicalName = dest.LogicalName; //--> kill if it nought
                objDelete(dest, true);
            }
            destParent.Nodes.Insert(destLoc, destRes);
            
            //proxy list maintenance
            ViewManager.addProxyNode(destRes);
            // Renumbers the logical names of the destination parent after the insert.
            renumberParentCollection(destParent);
            return destRes;
        }

        /// <summary>
        /// Source object moves to the destination and must keep its logical name.
        /// Both objects keep their names && references (references may be wrong!)
        /// </summary>
        /// <param name="src"></param>
        /// <param name="dest"></param>
        public static void objMoveAndReplace(ResourceObjectNode src, ResourceObjectNode dest)
        {
            ResourceNode destParent = (ResourceNode)dest.Parent;
            ResourceNode srcParent = (ResourceNode)src.Parent;
            int destLoc = dest.Index;

            //user tries to move/swap Axis and ECAT_Axis objects
            // - the proper way to do this is to
            // - swap out the ECAT_Axis with an Axis and THEN have the user drop the
            // - techincally normal axis in the collection
            // - but I dont see why we have to make them do it the hard way, just allow it
            if ((dest.GetType() == typeof(ECAT_Axis)) && (src.GetType() == typeof(Axis)))
            {
                // For an Axis/ECAT_Axis pair, the destination stays in place and takes over the
                // source's property table and name, while the source leaves the tree. Both nodes
                // then hold the same hashtable object.
                src.Parent.Nodes.Remove(src);

                // proxy list maintenance
                ViewManager.delProxyNode(src);

                dest.properties = src.properties;
                dest.FriendlyName = src.FriendlyName;
                
                renumberParentCollection(destParent);
                destParent.Text = destParent.Text; //update display
                srcParent.Text = srcParent.Text;      //

                return;
            }
            if ((src.GetType() == typeof(ECAT_Axis)) && (dest.GetType() == typeof(Axis)))
            {
                src.Parent.Nodes.Remove(src);

                // proxy list maintenance
                ViewManager.delProxyNode(src);

                dest.properties = src.properties;
                dest.FriendlyName = src.FriendlyName;
                
                renumberParentCollection(destParent);
                destParent.Text = destParent.Text; //update display
                srcParent.Text = srcParent.Text;      //

                return;
            }

            // General case: both nodes leave the tree, and the source takes the destination's
            // slot. The destination is left detached and is not reinserted.
            src.Parent.Nodes.Remove(src);
            dest.Parent.Nodes.Remove(dest);

            // proxy list maintenance
            ViewManager.delProxyNode(src);
            ViewManager.delProxyNode(dest);

            destParent.Nodes.Insert(destLoc, src);

            // proxy list maintenance
            ViewManager.addProxyNode(src);

            //src gets the dest logical name    
            if (dest is DigitalInput || dest is DigitalOutput)
                src.LogicalName = dest.LogicalName; //--> digital input

            // now renumber both parent collections (overkill)
            renumberParentCollection(destParent);

            // Both parents rebuild their sub collections, since each lost or gained a member.
            srcParent.buildSubCollection();
            destParent.buildSubCollection();
        }

        /// <summary>
        /// Src and Dest latch (), and exchange places.
        /// Name and references stay put.
        /// </summary>
        /// <param name="src"></param>
        /// <param name="dest"></param>
        public static void objExchange(ResourceObjectNode src, ResourceObjectNode dest)
        {
            // Both positions are captured before either node is removed.
            ResourceNode srcParent = (ResourceNode) src.Parent;
            int srcLoc = src.Index;

            ResourceNode destParent = (ResourceNode) dest.Parent;
            int destLoc = dest.Index;

            //user tries to swap a normal Axis with an ECAT_Axis (or vice versa)
            if ((dest.GetType() == typeof(ECAT_Axis)) && (src.GetType() == typeof(Axis)))
            {
                // Swaps between Axis and ECAT_Axis are refused, and nothing changes.
                return;
            }
            if ((src.GetType() == typeof(ECAT_Axis)) && (dest.GetType() == typeof(Axis)))
            {
                return;
            }
            
            srcParent.Nodes.Remove(src);
            destParent.Nodes.Remove(dest);

            // proxy list maintenance
            ViewManager.delProxyNode(src);
            ViewManager.delProxyNode(dest);

            // In the same parent, removing the source shifts the destination's slot down by one.
            // Example: src at 2, dest at 5. src is inserted at 4, then inserting dest at 2 pushes
            // src to 5, which gives an exact swap. When dest comes first, no adjustment is needed.
            if (srcParent == destParent && destLoc > srcLoc)
                destLoc--; // needed for same parent (replace)

            destParent.Nodes.Insert(destLoc, src);
            srcParent.Nodes.Insert(srcLoc, dest);

            // proxy list maintenance
            ViewManager.addProxyNode(src);
            ViewManager.addProxyNode(dest);

            //src gets logical name /* vice versa */
            if (src is DigitalInput || src is DigitalOutput)
            {
                // swap their logical names.
                String tmp = src.LogicalName;
                // Digital sources swap logical names so that each slot keeps its channel label.
                src.LogicalName = dest.LogicalName; 
                dest.LogicalName = tmp;
            }

            renumberParentCollection(destParent);
            // Both parents are renumbered, since each lost and gained a node.
            renumberParentCollection(srcParent);

            // now handle the source becoming unassigned
            if (src.IsInUnassigned)
                src.LogicalName = "";

            // handle the destination becoming Unassigned
            if (dest.IsInUnassigned)
            {
                // A destination that ended up in the unassigned area loses its logical name, and
                // it is deleted and disposed if it is neither named nor referenced.
                dest.LogicalName = ""; // rename

                if (dest.IsNamed) 
                    return; 

                if (dest.HasReferences) 
                    return; 

                objDelete(dest, true);
            }
        }

        public static ResourceObjectNode objRedefine(ResourceObjectNode src, Type destType)
        {
            // Order matters. The root controller is looked up before unassigning detaches the
            // node. The source is unassigned to free its slot. coerce copies names and referrers
            // before objDelete disposes the source. The controller then picks the folder for the
            // new node.
            ControllerResource cr = src.RootController;

            objUnassign(src); //free up register

            /* now create dest Obj, before the node is disposed and loses its references */    
            ResourceObjectNode destRes = coerce(src, destType);

            objDelete(src, true);  //now get rid of node

            // add the node
            ResourceNode p = cr.getFolderForNewlyDefined(destRes);
            p.Nodes.Add(destRes);

            // proxy list maintenance
            ViewManager.addProxyNode(destRes);

            return destRes;
        }
        
        public static ResourceObjectNode objUnassign(ResourceObjectNode src)
        {
            // Three cases. An ILogical node is detached without disposal and moved to unassigned.
            // Without an unassigned folder, only the name is cleared. Otherwise a fresh node of
            // the same type replaces it in place, and the original, keeping its name and
            // referrers, moves to unassigned.
            ControllerResource cr = src.RootController;
                        
            // special case for physical names
            if (src is ILogical)
            {
                //force unassignment of physical names
                objDelete(src, false);
                cr.unassigned.Nodes.Add(src);

                // proxy list maintenance
                ViewManager.addProxyNode(src);
            }
            else if (cr.unassigned == null)
            {
                src.FriendlyName = "";
            }
            else 
            { 
                /* normal resources */
                ResourceNode src_parent = src.Parent as ResourceNode;
                TreeNodesCollection coll = src_parent.Nodes;

                int src_index = src.Index;
                // A new node of the same type takes over the slot, so the parent keeps one object
                // of that type at that position. Digital types keep the slot's logical name.
                ResourceObjectNode unassigned = ResourceObject.NewResourceObjectNodeByType(src);

                if (src is DigitalInput || src is DigitalOutput)
                {
                    unassigned.LogicalName = src.LogicalName;
                }

                //replace system.object[] to get subs and messageids right
                coll[src_index] = unassigned;

                // cleanup the moved node
                src.LogicalName = "";

                // The original is added to the controller's unassigned folder with an empty
                // logical name.
                cr.unassigned.Nodes.Add(src);

                // proxy list maintenance
                ViewManager.addProxyNode((ResourceObjectNode)coll[src_index]);
                renumberParentCollection(src_parent);
            }

            // The original node is returned, not the replacement.
            return src;
        }

        /// <summary>
        /// Does *not* dispose of the node, since the node may be salvaged for its resources/references.
        /// </summary>
        /// <param name="src"></param>
        public static ResourceObjectNode objMoveToUnassigned(ResourceObjectNode src)
        {
            // The controller must be captured before objDelete detaches the node, because
            // RootController is derived from Parent.
            ControllerResource cr = src.RootController;

            objDelete(src, false);

            // Without an unassigned folder, the detached node simply loses its name.
            if (cr.unassigned == null)
            {
                src.FriendlyName = "";
            }
            else
            {
                cr.unassigned.Nodes.Add(src);
                
                // proxy list maintenance
                ViewManager.addProxyNode(src);
                src.LogicalName = "";
            }

            return src;
        }

        public static void objDelete(ResourceObjectNode src, bool shouldDispose)
        {
            // A detached node, or one its Parent's collection does not list, is left alone.
            // Otherwise it is removed and its proxy dropped, and it is disposed only when asked,
            // so movers can reuse it.
            if (src.Parent == null)
            {
                return;
            }

            // dont delete someone elses child
            if (!(src.Parent.Nodes.Contains(src)))
            {
                return;
            }

            src.Parent.Nodes.Remove(src);
            
            // proxy list maintenance
            ViewManager.delProxyNode(src);

            if (shouldDispose) 
                src.dispose();
        }

        public static void objFirePropertyChange(ResourceObjectNode src)
        {
            src.firePropertyChange();
        }

        public static void renumberParentCollection(ResourceNode p)
        {
            // The short form does not update digitals.
            renumberParentCollection(p, false);
        }
        
        /// <summary>
        /// A controller renumbers its own base logical names, and any node whose parent is a
        /// controller makes that controller renumber its logical names. A controller under another
        /// controller gets both.
        /// </summary>
        public static void renumberParentCollection(ResourceNode p, bool updateDigitals)
        {
            // if parent is controller, renumber base logical names 
            if (p is ControllerResource)
            {
                // this update the logical names of peer resObjs
                (p as ControllerResource).updateBaseLogicalNames();
            }

            // parent is module of controller, update module nodes renumber logicals    
            if (p.Parent is ControllerResource)
            {
                (p.Parent as ControllerResource).updateLogicalNames(updateDigitals, null);
            }
        }

        public static bool isValidResourceName(string name)
        {
            // Identifier rule: the first character must be a letter or underscore, and the rest
            // letters, digits or underscores, using Unicode letter categories. For example, "_In2"
            // passes, while "2In" and "In-2" fail. An empty string returns true, since the loop
            // never runs.
            bool first = true;

            foreach (char c in name)
            {
                if (first)
                {
                    first = false;

                    if (char.IsLetter(c))
                        continue;

                    if (c.Equals('_'))
                        continue;

                    return false;
                }

                if ((!char.IsLetterOrDigit(c)) && (!c.Equals('_')))
                {
                    return false;
                }
            }

            return true;
        }
     }
}
