/*
 * Saves a QBProject to a stream as XML and loads it back. SaveToStream writes a "qbproject" root
 * holding three group elements named after OBJS values, and each group holds fixed child elements
 * whose content the project objects write through IXmlSerializable. LoadFromStream reads groups
 * until the root ends, lets deserializeGlobalObject turn each into a deserializedData, and assigns
 * the objects by index to a fresh project. deserializeObject picks a node type from an element
 * name, and mapClassName turns older class names into current ones so older files still load. The
 * Base64 helpers wrap BinaryFormatter, and a binder limits which types it may create.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using System.Xml;
using CTApplicationLogging;

namespace QuickBuilder {
    public class Persist {

        /// <summary>
        /// Any exception is shown to the user and then swallowed, so the caller gets no sign that
        /// the stream may hold only part of a project.
        /// </summary>
        public static void SaveToStream(System.IO.Stream stream, QBProject project) {
            // trying to be forgiving, should we allow some fields to fail?
            try {

                XmlTextWriter xml = new XmlTextWriter(stream, System.Text.Encoding.UTF8);
                // The indentation this adds is whitespace that LoadFromStream tells its reader to
                // skip, so both settings have to stay in step.
                xml.Formatting = Formatting.Indented;
                writeXMLHeader(xml);

                xml.WriteStartElement("qbproject");
                // The version attribute is written here but LoadFromStream never reads it.
                xml.WriteAttributeString("version", version);

                // Resources are written before pages, so on load Controllers is already set when
                // the pages group resolves its controller GUIDs.
                serializeGlobalObject(xml, OBJS.RESOURCES_V100, new object[]{
                    project.Controllers,
                    project.UnassignedResources,});

                // The five pages objects are read back by position, so their order here must match
                // the indices in LoadFromStream.
                serializeGlobalObject(xml, OBJS.PROJPAGES_V100, new object[]{
                    project.Pages,
                    project.UnassignedPages,
                    project.DocPages,
                    project.DebugPages,
                    project.Constants});

                serializeGlobalObject(xml, OBJS.OTHER_V101, new object[] {
                    project.QS2StepDictionary, 
                    project.Notes});

                xml.WriteEndElement();
                xml.Close();
            } catch (Exception e) {
                QBMain.ShowException(e);
            }
        }


        /// <summary>
        /// Returns null when the XML is malformed or does not follow the expected structure, such
        /// as an empty file. Exceptions of other types, for example a failed cast, are not caught
        /// and reach the caller.
        /// </summary>
        public static QBProject LoadFromStream(System.IO.Stream stream) {
            // trying to be forgiving, should we allow some fields to fail?

            try {
                // Groups the file does not contain keep whatever values NewInstance gave them.
                QBProject ret = QBProject.NewInstance();

                XmlTextReader xml = new XmlTextReader(stream);
                // Without this, the indentation whitespace would show up as nodes, and the
                // NodeType and LocalName checks below would land on whitespace instead of
                // elements.
                xml.WhitespaceHandling = WhitespaceHandling.Significant;
                // Skips the XML declaration that writeXMLHeader wrote, leaving the reader on the
                // root element.
                xml.MoveToContent();
                xml.ReadStartElement("qbproject");
                // Each pass consumes one whole group element, so the loop ends when the reader
                // reaches the root's end tag.
                while (xml.NodeType != XmlNodeType.EndElement) {
                    deserializedData data = deserializeGlobalObject(xml);

                    switch (data.type) {
                        case OBJS.RESOURCES_V100:
                            ret.Controllers = (QuickBuilder.ProjectResources.ResourceNode)data.objects[0];
                            ret.UnassignedResources = (QuickBuilder.ProjectResources.ResourceNode)data.objects[1];
                            // Clearing comes before adding, so the views end up with proxies for
                            // only the trees just loaded.
                            ProjectResources.ViewManager.clearAllNodesInViews();
                            ProjectResources.ViewManager.addProxyNodes(
                                ret.Controllers,
                                ret.UnassignedResources);
                            break;

                        case OBJS.PROJPAGES_V100:
                            ret.Pages = (QuickBuilder.Project.ProjectNode)data.objects[0];
                            ret.UnassignedPages = (QuickBuilder.Project.ProjectNode)data.objects[1];
                            // Files in the older format have no doc, debug or constants elements,
                            // and for them these three are null.
                            ret.DocPages = (QuickBuilder.Project.ProjectNode)data.objects[2];
                            ret.DebugPages = (QuickBuilder.Project.ProjectNode)data.objects[3];
                            ret.Constants = (QuickBuilder.Project.ProjectNode)data.objects[4];
                            // This runs straight after the pages are assigned and uses the
                            // Controllers set by the resources group earlier in the file.
                            ret.resolveProjectPageGUIDs();
                            break;

                        case OBJS.OTHER_V101:
                            ret.QS2StepDictionary = (SerializableDictionary<int, string>)
                                data.objects[0];
                            ret.Notes = (DataTable)data.objects[1];
                            break;

                        // deserializeGlobalObject returns NONE for any element name it does not
                        // recognise, so an unknown group stops the load with an XmlException,
                        // which the catch below handles.
                        case OBJS.NONE:
                            throw new XmlException("Unknown element '" + xml.LocalName + "'");
                    }
                    // Moves past whitespace to the next group's start tag or to the root's end
                    // tag, which the loop condition then checks.
                    xml.MoveToContent();
                }
                xml.ReadEndElement();

                return ret;
            } catch (XmlException e) {
                //this might happen when we tried to open a empty file
                QBMain.ShowException(e);
                return null;
            }
        }

        #region low-level sauces

        /// <summary>
        /// Writes the XML declaration and flushes it to the stream. It returns true unless an
        /// exception is rethrown.
        /// </summary>
        public static bool writeXMLHeader(XmlTextWriter xml) {
            try {
                xml.WriteStartDocument();
                xml.Flush();
            } catch (Exception e) {
                throw e;
            }
            return true;
        }

        public static void writeBase64(XmlWriter w, object obj, string element) {
            w.WriteStartElement(element);
            w.WriteAttributeString("value", toBase64(obj));
            w.WriteEndElement();
        }

        /// <summary>
        /// Serialises obj with BinaryFormatter into memory and encodes the stream's buffer as
        /// Base64 text.
        /// </summary>
        public static string toBase64(object obj) {
            BinaryFormatter f = new BinaryFormatter();
            MemoryStream ms = new MemoryStream();
            f.Serialize(ms, obj);
            ms.Flush();
            return System.Convert.ToBase64String(ms.GetBuffer());
        }

        /// <summary>
        /// Null or empty text gives null without running the formatter. Otherwise the binder is
        /// attached before Deserialize, so every type named in the data is checked before it is
        /// created.
        /// </summary>
        public static object fromBase64(string obj64) {
            if (obj64 == null) return null;
            if (obj64.Length == 0) return null;

            BinaryFormatter f = new BinaryFormatter();
            f.Binder = new SavedTypesBinder();
            MemoryStream ms = new MemoryStream(
                Convert.FromBase64String(obj64));
            return f.Deserialize(ms);
        }

        /// <summary>
        /// Binds only the types that are written as Base64: byte arrays (a watch page's grid
        /// layout) and the search history's value list with its items. Any other type named in
        /// the data is refused before it is created.
        /// </summary>
        class SavedTypesBinder : System.Runtime.Serialization.SerializationBinder {
            public override Type BindToType(string assemblyName, string typeName) {
                Type list = typeof(Infragistics.Win.ValueList);
                // Reduces a full assembly name to its simple name, so a name like "mscorlib,
                // Version=…, Culture=…" matches on "mscorlib" alone and different versions or keys
                // make no difference.
                string assembly = new System.Reflection.AssemblyName(assemblyName).Name;
                if (typeName == typeof(byte[]).FullName && assembly == typeof(byte[]).Assembly.GetName().Name)
                    return typeof(byte[]);
                // Accepts only non-generic types from the value list's assembly and namespace. A
                // backtick marks a generic type name, so such names are refused. GetType with true
                // throws if no type has that name.
                if (assembly == list.Assembly.GetName().Name && typeName.StartsWith(list.Namespace + ".") && typeName.IndexOf('`') < 0)
                    return list.Assembly.GetType(typeName, true);
                throw new System.Runtime.Serialization.SerializationException("Type '" + typeName + "' is not read from saved data.");
            }
        }

        /// <summary>
        /// ToString of each value is used as the group element name, so renaming a value would stop
        /// existing files from loading. NONE is the default, and unrecognised groups get it.
        /// </summary>
        public enum OBJS {
            NONE,
            RESOURCES_V100,
            PROJPAGES_V100,
            OTHER_V101,

        }

        public class deserializedData {
            public OBJS type;
            public System.Xml.Serialization.IXmlSerializable[] objects;
            /// <summary>
            /// n is the number of object slots for the group: 2, 5 or 0 for an unknown group.
            /// </summary>
            public deserializedData(int n) {
                this.objects = new System.Xml.Serialization.IXmlSerializable[n];
            }
        }



        static string version = "1.0.1";

        /// <summary>
        /// objects must hold IXmlSerializable instances in the order each case expects, otherwise
        /// the cast throws InvalidCastException. An ID without a case writes nothing and returns
        /// true.
        /// </summary>
        public static bool serializeGlobalObject(XmlTextWriter xml, OBJS ID, object[] objects) {
            switch (ID) {
                case OBJS.RESOURCES_V100: {
                        bool ok = true;
                        xml.WriteStartElement(ID.ToString());
                        // serializeObject either returns true or throws, so ok stays true whenever
                        // the method returns.
                        ok &= serializeObject(xml, "RES_CONTROLLER", (System.Xml.Serialization.IXmlSerializable)objects[0]);
                        ok &= serializeObject(xml, "RES_UNASSIGNED", (System.Xml.Serialization.IXmlSerializable)objects[1]);
                        xml.WriteEndElement();
                        return ok;
                    }

                case OBJS.PROJPAGES_V100: {
                        bool ok = true;
                        xml.WriteStartElement(ID.ToString());
                        ok &= serializeObject(xml, "PRJ_PAGES", (System.Xml.Serialization.IXmlSerializable)objects[0]);
                        ok &= serializeObject(xml, "PRJ_UPAGES", (System.Xml.Serialization.IXmlSerializable)objects[1]);
                        ok &= serializeObject(xml, "PRJ_DOC", (System.Xml.Serialization.IXmlSerializable)objects[2]);
                        ok &= serializeObject(xml, "PRJ_DBG", (System.Xml.Serialization.IXmlSerializable)objects[3]);
                        ok &= serializeObject(xml, "PRJ_CON", (System.Xml.Serialization.IXmlSerializable)objects[4]);
                        xml.WriteEndElement();
                        return ok;
                    }

                case OBJS.OTHER_V101: {
                        // Unlike the other two cases, this one writes no end element of its own.
                        xml.WriteStartElement(ID.ToString());
                        serializeObject(xml, "PRJ_QS2STEPDICT", (System.Xml.Serialization.IXmlSerializable)objects[0]);
                        serializeObject(xml, "PRJ_NOTES", (System.Xml.Serialization.IXmlSerializable)objects[1]);
                        return true;
                    }

                default: {

                        return true;

                    }
            }
        }

        /// <summary>
        /// Wraps the object's XML in an element with the given name and flushes after each object.
        /// </summary>
        public static bool serializeObject(XmlTextWriter xml, string element, System.Xml.Serialization.IXmlSerializable obj) {
            try {
                xml.WriteStartElement(element);
                // A DataTable is written without its schema, so only its rows are stored. On load,
                // QBProject.newNotesDataTable provides the columns before the rows are read.
                if (obj is System.Data.DataTable)
                    (obj as System.Data.DataTable).WriteXml(xml, System.Data.XmlWriteMode.IgnoreSchema);
                else
                    obj.WriteXml(xml);
                xml.WriteEndElement();
                xml.Flush();
            } catch (Exception e) {
                throw e;
            }
            return true;
        }

        /// <summary>
        /// Expects the reader to be on a group's start tag and returns with the group consumed,
        /// except for an unknown name. In that case nothing is read and the result has type NONE
        /// and no slots.
        /// </summary>
        public static deserializedData deserializeGlobalObject(XmlTextReader xml) {
            string type = xml.LocalName;

            if (type.Equals(OBJS.RESOURCES_V100.ToString())) {
                // Steps from the group tag onto its first child. This works only because
                // whitespace nodes are skipped.
                xml.Read();
                deserializedData ret = new deserializedData(2);
                ret.type = OBJS.RESOURCES_V100;

                // ReadStartElement throws XmlException if the next element has a different name,
                // so a group whose children are missing or out of order ends the load.
                xml.ReadStartElement("RES_CONTROLLER");
                // After ReadStartElement the reader is on the object's own element, such as
                // "controller_root", and deserializeObject chooses the type from that name.
                ret.objects[0] = deserializeObject(xml);
                xml.ReadEndElement();

                xml.ReadStartElement("RES_UNASSIGNED");
                ret.objects[1] = deserializeObject(xml);
                xml.ReadEndElement();

                xml.ReadEndElement();
                return ret;
            }
            //  0.9.8.8 vs 0.9.8.9 format change
            else if (type.Equals(OBJS.PROJPAGES_V100.ToString())) {
                xml.Read();
                deserializedData ret = new deserializedData(5);
                ret.type = OBJS.PROJPAGES_V100;

                xml.ReadStartElement("PRJ_PAGES");
                ret.objects[0] = deserializeObject(xml);
                xml.ReadEndElement();

                xml.ReadStartElement("PRJ_UPAGES");
                ret.objects[1] = deserializeObject(xml);
                xml.ReadEndElement();

                // Later elements are optional and nested, so each one is read only if the one
                // before it was present. For example, a file with PRJ_DOC but no PRJ_DBG gives
                // slots 3 and 4 as null.
                if (xml.LocalName.Equals("PRJ_DOC")) {
                    xml.ReadStartElement("PRJ_DOC");
                    ret.objects[2] = deserializeObject(xml);
                    xml.ReadEndElement();

                    if (xml.LocalName.Equals("PRJ_DBG")) {
                        xml.ReadStartElement("PRJ_DBG");
                        ret.objects[3] = deserializeObject(xml);
                        xml.ReadEndElement();

                        if (xml.LocalName.Equals("PRJ_CON")) {
                            xml.ReadStartElement("PRJ_CON");
                            ret.objects[4] = deserializeObject(xml);
                            xml.ReadEndElement();
                        } else {
                            ret.objects[4] = null;
                        }
                    } else {
                        ret.objects[3] = null;
                        ret.objects[4] = null;
                    }
                } else {
                    ret.objects[2] = null;
                    ret.objects[3] = null;
                    ret.objects[4] = null;
                }

                // Consumes the PRJ_PAGES group's end tag, leaving the reader after the whole
                // group.
                xml.ReadEndElement();

                return ret;
            }
            else if (type.Equals(OBJS.OTHER_V101.ToString())) {
                xml.Read();

                List<System.Xml.Serialization.IXmlSerializable> objs = new List<System.Xml.Serialization.IXmlSerializable>();

                // LoadFromStream reads two slots from this group, the step dictionary first and
                // then the notes.
                int storage = 2;

                // Both children are optional, and each one present is added to objs in the order
                // it was read.
                if (xml.LocalName.Equals("PRJ_QS2STEPDICT")) {
                    xml.ReadStartElement("PRJ_QS2STEPDICT");
                    SerializableDictionary<int, string> qs2StepDict = new SerializableDictionary<int, string>();
                    qs2StepDict.ReadXml(xml);
                    objs.Add(qs2StepDict);
                    xml.ReadEndElement();
                }
                if (xml.LocalName.Equals("PRJ_NOTES")) {
                    xml.ReadStartElement("PRJ_NOTES");
                    // The table starts with the notes columns, so the schema-less rows written by
                    // serializeObject can be read into it.
                    DataTable notes = QBProject.newNotesDataTable();
                    notes.ReadXml(xml);
                    objs.Add(notes);
                    xml.ReadEndElement();
                }

                deserializedData ret = new deserializedData(storage);
                // Slots are filled in the order the elements were found, and any slot beyond what
                // was found is set to null.
                for (int i = 0; i < storage; i++) {
                    if (i < objs.Count) {
                        ret.objects[i] = objs[i];
                    } else {
                        ret.objects[i] = null;
                    }
                }

                ret.type = OBJS.OTHER_V101;
                return ret;
            }

            return new deserializedData(0);
        }

        /// <summary>
        /// Chooses the type from the current element's local name, creates it empty and lets its
        /// ReadXml consume the element. An unknown name returns null, and the reader is left where
        /// it was.
        /// </summary>
        public static System.Xml.Serialization.IXmlSerializable deserializeObject(XmlTextReader xml) {
            string type = xml.LocalName;

            switch (type) {
                case "resnode":
                    ProjectResources.ResourceNode res_node = new ProjectResources.ResourceNode();
                    res_node.ReadXml(xml);
                    return res_node;

                case "controller_root":
                    ProjectResources.ResourceNode head_node = new ProjectResources.ResourceNode();
                    head_node.ReadXml(xml);
                    return head_node;

                case "unassigned_root":
                    ProjectResources.ResourceNode unid_node = new ProjectResources.ResourceNode();
                    unid_node.ReadXml(xml);
                    return unid_node;

                case "controller":
                    ProjectResources.ControllerResource res_controller = new ProjectResources.ControllerResource();
                    res_controller.ReadXml(xml);
                    return res_controller;

                case "module":
                    ProjectResources.ModuleResource res_module = new ProjectResources.ModuleResource();
                    res_module.ReadXml(xml);
                    return res_module;

                case "resobj":
                    ProjectResources.ResourceObjectNode res_obj = ProjectResources.ResourceObject.NewResourceObjectNodeByType(
                        Persist.mapClassName(xml.GetAttribute("class")));
                    res_obj.ReadXml(xml);
                    return res_obj;

                case "vfolder":
                    ProjectResources.Folder resv_folder = new ProjectResources.Folder();
                    resv_folder.ReadXml(xml);
                    return resv_folder;

                case "ufolder":
                    ProjectResources.UnassignedFolder resu_folder = new ProjectResources.UnassignedFolder();
                    resu_folder.ReadXml(xml);
                    return resu_folder;

                case "pnode":
                    // newByType calls Type.GetType with throwOnError set, so a class name that is
                    // still unknown after mapping throws instead of giving null.
                    QuickBuilder.Project.ProjectNode prj = QuickBuilder.Project.ProjectNode.newByType(
                        Persist.mapClassName(xml.GetAttribute("class")));
                    prj.ReadXml(xml);
                    return prj;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Creates an object of the type named in the element's class attribute and lets it read
        /// itself. It returns null when the attribute is missing.
        /// </summary>
        public static System.Xml.Serialization.IXmlSerializable deserializeClassedObject(XmlReader r) {
            string type_str = r.GetAttribute("class");
            if (type_str == null)
                return null;

            System.Xml.Serialization.IXmlSerializable ret =
                (System.Xml.Serialization.IXmlSerializable)
                Activator.CreateInstance(null, Persist.mapClassName(type_str)).Unwrap();
            if (ret == null)
                return null;

            ret.ReadXml(r);
            return ret;
        }

        #endregion

        #region Class Name Mapping from older project file version

        /// <summary>
        /// Turns a lowercase class name from an older file into the current type name. For example,
        /// "QuickBuilder.sfc.go2" becomes "QuickBuilder.SFC.SFCGoto".
        /// </summary>
        public static string mapClassName(string name) {
            switch (name) {
                // -----------------

                case "QuickBuilder.sfc.beginstep": return "QuickBuilder.SFC.SFCBegin";
                case "QuickBuilder.sfc.comment": return "QuickBuilder.SFC.SFCComment";
                case "QuickBuilder.sfc.cstep": return "QuickBuilder.SFC.SFCCStep";
                case "QuickBuilder.sfc.decision": return "QuickBuilder.SFC.SFCDecision";
                case "QuickBuilder.sfc.dostep": return "QuickBuilder.SFC.SFCDo";
                case "QuickBuilder.sfc.dobegin": return "QuickBuilder.SFC.SFCDoBegin";
                case "QuickBuilder.sfc.document": return "QuickBuilder.SFC.SFCDocument";
                case "QuickBuilder.sfc.done": return "QuickBuilder.SFC.SFCDone";
                case "QuickBuilder.sfc.evt": return "QuickBuilder.SFC.SFCEvent";
                case "QuickBuilder.sfc.function": return "QuickBuilder.SFC.SFCFunction";
                case "QuickBuilder.sfc.go2": return "QuickBuilder.SFC.SFCGoto";
                case "QuickBuilder.sfc.link": return "QuickBuilder.SFC.SFCLink";
				case "QuickBuilder.sfc.module": return "QuickBuilder.SFC.SFCModule";
                case "QuickBuilder.sfc.sfcgroup": return "QuickBuilder.SFC.SFCGroup";
                case "QuickBuilder.sfc.sfcport": return "QuickBuilder.SFC.SFCPort";
                case "QuickBuilder.sfc.step": return "QuickBuilder.SFC.SFCStep";
               
                // -----------------

                case "QuickBuilder.project_tree.dpage": return "QuickBuilder.Project.DocumentNode";
                case "QuickBuilder.project_tree.pcontroller": return "QuickBuilder.Project.ControllerNode";
                case "QuickBuilder.project_tree.pnode": return "QuickBuilder.Project.ProjectNode";
                case "QuickBuilder.project_tree.ppage": return "QuickBuilder.Project.SFCPageNode";
                case "QuickBuilder.project_tree.pres": return "QuickBuilder.Project.SFCResourceNode";

             
                // -----------------

                case "QuickBuilder.resource_tree.ain": return "QuickBuilder.ProjectResources.AnalogInput";
                case "QuickBuilder.resource_tree.aout": return "QuickBuilder.ProjectResources.AnalogOutput";
                case "QuickBuilder.resource_tree.axis" : return "QuickBuilder.ProjectResources.Axis";
                case "QuickBuilder.resource_tree.cam": return "QuickBuilder.ProjectResources.CAM";
                case "QuickBuilder.resource_tree.controller": return "QuickBuilder.ProjectResources.ControllerResource";
                case "QuickBuilder.resource_tree.din": return "QuickBuilder.ProjectResources.DigitalInput";
                case "QuickBuilder.resource_tree.dout": return "QuickBuilder.ProjectResources.DigitalOutput";
                case "QuickBuilder.resource_tree.encoder": return "QuickBuilder.ProjectResources.Encoder";
                case "QuickBuilder.resource_tree.module": return "QuickBuilder.ProjectResources.ModuleResource";
                case "QuickBuilder.resource_tree.nvar": return "QuickBuilder.ProjectResources.NVVariable";
                case "QuickBuilder.resource_tree.pls": return "QuickBuilder.ProjectResources.PLS";
                case "QuickBuilder.resource_tree.resnode": return "QuickBuilder.ProjectResources.ResourceNode";
                case "QuickBuilder.resource_tree.resobj": return "QuickBuilder.ProjectResources.ResourceObjectNode";
                case "QuickBuilder.resource_tree.segmove": return "QuickBuilder.ProjectResources.SegmentedMove";
                case "QuickBuilder.resource_tree.sensor" : return "QuickBuilder.ProjectResources.Sensor";
                case "QuickBuilder.resource_tree.undefined": return "QuickBuilder.ProjectResources.UndefinedResource";
                case "QuickBuilder.resource_tree.ufolder": return "QuickBuilder.ProjectResources.UnassignedFolder";
                case "QuickBuilder.resource_tree.var": return "QuickBuilder.ProjectResources.Variable";
                case "QuickBuilder.resource_tree.vfolder": return "QuickBuilder.ProjectResources.Folder";
            }
            // Names with no mapping come back unchanged, so current class names pass through
            // untouched.
            return name;
        }
        #endregion
    }
}
