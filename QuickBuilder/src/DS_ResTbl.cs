using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace QuickBuilder
{
    /// <summary>
    /// Typed DataSet holding the resource table of a PLC board
    /// </summary>
    [Serializable()]
    [DesignerCategory("code")]
    [ToolboxItem(true)]
    [XmlSchemaProvider("GetTypedDataSetSchema")]
    [XmlRoot("DS_ResTbl")]
    [System.ComponentModel.Design.HelpKeyword("vs.data.DataSet")]
    [System.CodeDom.Compiler.GeneratedCode("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
    public class DS_ResTbl : DataSet
    {
        private restblDataTable tablerestbl;

        private System.Data.SchemaSerializationMode _schemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;

        [DebuggerNonUserCode]
        public DS_ResTbl()
        {
            this.BeginInit();
            this.InitClass();
            CollectionChangeEventHandler schemaChangedHandler = new CollectionChangeEventHandler(this.SchemaChanged);
            base.Tables.CollectionChanged += schemaChangedHandler;
            base.Relations.CollectionChanged += schemaChangedHandler;
            this.EndInit();
        }

        [DebuggerNonUserCode]
        protected DS_ResTbl(SerializationInfo info, StreamingContext context)
            : base(info, context, false)
        {
            if (this.IsBinarySerialized(info, context))
            {
                this.InitVars(false);
                CollectionChangeEventHandler binaryHandler = new CollectionChangeEventHandler(this.SchemaChanged);
                this.Tables.CollectionChanged += binaryHandler;
                this.Relations.CollectionChanged += binaryHandler;
                return;
            }
            string schemaText = (string)info.GetValue("XmlSchema", typeof(string));
            if (this.DetermineSchemaSerializationMode(info, context) == System.Data.SchemaSerializationMode.IncludeSchema)
            {
                DataSet source = new DataSet();
                source.ReadXmlSchema(CreateSchemaReader(schemaText));
                if (source.Tables["restbl"] != null)
                {
                    base.Tables.Add(new restblDataTable(source.Tables["restbl"]));
                }
                this.DataSetName = source.DataSetName;
                this.Prefix = source.Prefix;
                this.Namespace = source.Namespace;
                this.Locale = source.Locale;
                this.CaseSensitive = source.CaseSensitive;
                this.EnforceConstraints = source.EnforceConstraints;
                this.Merge(source, false, MissingSchemaAction.Add);
                this.InitVars();
            }
            else
            {
                this.ReadXmlSchema(CreateSchemaReader(schemaText));
            }
            this.GetSerializationData(info, context);
            CollectionChangeEventHandler schemaChangedHandler = new CollectionChangeEventHandler(this.SchemaChanged);
            base.Tables.CollectionChanged += schemaChangedHandler;
            this.Relations.CollectionChanged += schemaChangedHandler;
        }

        [DebuggerNonUserCode]
        private static XmlTextReader CreateSchemaReader(string schemaText)
        {
            XmlTextReader reader = new XmlTextReader(new StringReader(schemaText));
            reader.XmlResolver = null;
            return reader;
        }

        [DebuggerNonUserCode]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public restblDataTable restbl
        {
            get
            {
                return this.tablerestbl;
            }
        }

        [DebuggerNonUserCode]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override System.Data.SchemaSerializationMode SchemaSerializationMode
        {
            get
            {
                return this._schemaSerializationMode;
            }
            set
            {
                this._schemaSerializationMode = value;
            }
        }

        [DebuggerNonUserCode]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new DataTableCollection Tables
        {
            get
            {
                return base.Tables;
            }
        }

        [DebuggerNonUserCode]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new DataRelationCollection Relations
        {
            get
            {
                return base.Relations;
            }
        }

        [DebuggerNonUserCode]
        protected override void InitializeDerivedDataSet()
        {
            this.BeginInit();
            this.InitClass();
            this.EndInit();
        }

        [DebuggerNonUserCode]
        public override DataSet Clone()
        {
            DS_ResTbl copy = (DS_ResTbl)base.Clone();
            copy.InitVars();
            copy.SchemaSerializationMode = this.SchemaSerializationMode;
            return copy;
        }

        [DebuggerNonUserCode]
        protected override bool ShouldSerializeTables()
        {
            return false;
        }

        [DebuggerNonUserCode]
        protected override bool ShouldSerializeRelations()
        {
            return false;
        }

        [DebuggerNonUserCode]
        protected override void ReadXmlSerializable(XmlReader reader)
        {
            if (this.DetermineSchemaSerializationMode(reader) == System.Data.SchemaSerializationMode.IncludeSchema)
            {
                this.Reset();
                DataSet source = new DataSet();
                source.ReadXml(reader);
                if (source.Tables["restbl"] != null)
                {
                    base.Tables.Add(new restblDataTable(source.Tables["restbl"]));
                }
                this.DataSetName = source.DataSetName;
                this.Prefix = source.Prefix;
                this.Namespace = source.Namespace;
                this.Locale = source.Locale;
                this.CaseSensitive = source.CaseSensitive;
                this.EnforceConstraints = source.EnforceConstraints;
                this.Merge(source, false, MissingSchemaAction.Add);
                this.InitVars();
            }
            else
            {
                this.ReadXml(reader);
                this.InitVars();
            }
        }

        [DebuggerNonUserCode]
        protected override XmlSchema GetSchemaSerializable()
        {
            MemoryStream buffer = new MemoryStream();
            this.WriteXmlSchema(new XmlTextWriter(buffer, null));
            buffer.Position = 0;
            return XmlSchema.Read(new XmlTextReader(buffer), null);
        }

        [DebuggerNonUserCode]
        internal void InitVars()
        {
            this.InitVars(true);
        }

        [DebuggerNonUserCode]
        internal void InitVars(bool initTable)
        {
            this.tablerestbl = (restblDataTable)base.Tables["restbl"];
            if (initTable && this.tablerestbl != null)
            {
                this.tablerestbl.InitVars();
            }
        }

        [DebuggerNonUserCode]
        private void InitClass()
        {
            this.DataSetName = "DS_ResTbl";
            this.Prefix = "";
            this.Namespace = "http://schemas.example/ds_restbl.xsd";
            this.EnforceConstraints = true;
            this.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;
            this.tablerestbl = new restblDataTable();
            base.Tables.Add(this.tablerestbl);
        }

        [DebuggerNonUserCode]
        private bool ShouldSerializerestbl()
        {
            return false;
        }

        [DebuggerNonUserCode]
        private void SchemaChanged(object sender, CollectionChangeEventArgs e)
        {
            if (e.Action == CollectionChangeAction.Remove)
            {
                this.InitVars();
            }
        }

        [DebuggerNonUserCode]
        public static XmlSchemaComplexType GetTypedDataSetSchema(XmlSchemaSet xs)
        {
            DS_ResTbl dataSet = new DS_ResTbl();
            XmlSchemaComplexType complexType = new XmlSchemaComplexType();
            XmlSchemaSequence sequence = new XmlSchemaSequence();
            XmlSchemaAny anyElement = new XmlSchemaAny();
            anyElement.Namespace = dataSet.Namespace;
            sequence.Items.Add(anyElement);
            complexType.Particle = sequence;
            XmlSchema ownSchema = dataSet.GetSchemaSerializable();
            if (xs.Contains(ownSchema.TargetNamespace))
            {
                MemoryStream ownStream = new MemoryStream();
                MemoryStream otherStream = new MemoryStream();
                try
                {
                    ownSchema.Write(ownStream);
                    IEnumerator schemas = xs.Schemas(ownSchema.TargetNamespace).GetEnumerator();
                    while (schemas.MoveNext())
                    {
                        XmlSchema existing = (XmlSchema)schemas.Current;
                        otherStream.SetLength(0);
                        existing.Write(otherStream);
                        if (ownStream.Length != otherStream.Length)
                            continue;
                        ownStream.Position = 0;
                        otherStream.Position = 0;
                        while (ownStream.Position != ownStream.Length && ownStream.ReadByte() == otherStream.ReadByte())
                        {
                        }
                        if (ownStream.Position == ownStream.Length)
                            return complexType;
                    }
                }
                finally
                {
                    if (ownStream != null)
                        ownStream.Close();
                    if (otherStream != null)
                        otherStream.Close();
                }
            }
            xs.Add(ownSchema);
            return complexType;
        }

        /// <summary>
        /// The table of the resources of a PLC board
        /// </summary>
        [Serializable()]
        [XmlSchemaProvider("GetTypedTableSchema")]
        [System.CodeDom.Compiler.GeneratedCode("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public class restblDataTable : DataTable, IEnumerable
        {
            private DataColumn columnain;
            private DataColumn columnainp;
            private DataColumn columnaltparent;
            private DataColumn columnaout;
            private DataColumn columnaoutp;
            private DataColumn columnaxes;
            private DataColumn columnaxesp;
            private DataColumn columndescr;
            private DataColumn columndin;
            private DataColumn columndinp;
            private DataColumn columndout;
            private DataColumn columndoutp;
            private DataColumn columnenc;
            private DataColumn columnencp;
            private DataColumn columnid;
            private DataColumn columnmaxallowed;
            private DataColumn columnparam;
            private DataColumn columnparent;
            private DataColumn columnresource;
            private DataColumn columnsensor;
            private DataColumn columnsensorp;
            private DataColumn columnslots;
            private DataColumn columntype;

            public event restblRowChangeEventHandler restblRowChanging;

            public event restblRowChangeEventHandler restblRowChanged;

            public event restblRowChangeEventHandler restblRowDeleting;

            public event restblRowChangeEventHandler restblRowDeleted;

            [DebuggerNonUserCode]
            public restblDataTable()
            {
                this.TableName = "restbl";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            [DebuggerNonUserCode]
            internal restblDataTable(DataTable table)
            {
                this.TableName = table.TableName;
                if (table.CaseSensitive != table.DataSet.CaseSensitive)
                {
                    this.CaseSensitive = table.CaseSensitive;
                }
                if (table.Locale.ToString() != table.DataSet.Locale.ToString())
                {
                    this.Locale = table.Locale;
                }
                if (table.Namespace != table.DataSet.Namespace)
                {
                    this.Namespace = table.Namespace;
                }
                this.Prefix = table.Prefix;
                this.MinimumCapacity = table.MinimumCapacity;
            }

            [DebuggerNonUserCode]
            protected restblDataTable(SerializationInfo info, StreamingContext context)
                : base(info, context)
            {
                this.InitVars();
            }

            [DebuggerNonUserCode]
            public DataColumn ainColumn
            {
                get { return this.columnain; }
            }

            [DebuggerNonUserCode]
            public DataColumn ainpColumn
            {
                get { return this.columnainp; }
            }

            [DebuggerNonUserCode]
            public DataColumn altparentColumn
            {
                get { return this.columnaltparent; }
            }

            [DebuggerNonUserCode]
            public DataColumn aoutColumn
            {
                get { return this.columnaout; }
            }

            [DebuggerNonUserCode]
            public DataColumn aoutpColumn
            {
                get { return this.columnaoutp; }
            }

            [DebuggerNonUserCode]
            public DataColumn axesColumn
            {
                get { return this.columnaxes; }
            }

            [DebuggerNonUserCode]
            public DataColumn axespColumn
            {
                get { return this.columnaxesp; }
            }

            [DebuggerNonUserCode]
            public DataColumn descrColumn
            {
                get { return this.columndescr; }
            }

            [DebuggerNonUserCode]
            public DataColumn dinColumn
            {
                get { return this.columndin; }
            }

            [DebuggerNonUserCode]
            public DataColumn dinpColumn
            {
                get { return this.columndinp; }
            }

            [DebuggerNonUserCode]
            public DataColumn doutColumn
            {
                get { return this.columndout; }
            }

            [DebuggerNonUserCode]
            public DataColumn doutpColumn
            {
                get { return this.columndoutp; }
            }

            [DebuggerNonUserCode]
            public DataColumn encColumn
            {
                get { return this.columnenc; }
            }

            [DebuggerNonUserCode]
            public DataColumn encpColumn
            {
                get { return this.columnencp; }
            }

            [DebuggerNonUserCode]
            public DataColumn idColumn
            {
                get { return this.columnid; }
            }

            [DebuggerNonUserCode]
            public DataColumn maxallowedColumn
            {
                get { return this.columnmaxallowed; }
            }

            [DebuggerNonUserCode]
            public DataColumn paramColumn
            {
                get { return this.columnparam; }
            }

            [DebuggerNonUserCode]
            public DataColumn parentColumn
            {
                get { return this.columnparent; }
            }

            [DebuggerNonUserCode]
            public DataColumn resourceColumn
            {
                get { return this.columnresource; }
            }

            [DebuggerNonUserCode]
            public DataColumn sensorColumn
            {
                get { return this.columnsensor; }
            }

            [DebuggerNonUserCode]
            public DataColumn sensorpColumn
            {
                get { return this.columnsensorp; }
            }

            [DebuggerNonUserCode]
            public DataColumn slotsColumn
            {
                get { return this.columnslots; }
            }

            [DebuggerNonUserCode]
            public DataColumn typeColumn
            {
                get { return this.columntype; }
            }

            [DebuggerNonUserCode]
            [Browsable(false)]
            public int Count
            {
                get { return this.Rows.Count; }
            }

            [DebuggerNonUserCode]
            public restblRow this[int index]
            {
                get { return (restblRow)this.Rows[index]; }
            }

            [DebuggerNonUserCode]
            public void AddrestblRow(restblRow row)
            {
                this.Rows.Add(row);
            }

            [DebuggerNonUserCode]
            public restblRow AddrestblRow(int ain, string ainp, int altparent, int aout, string aoutp, int axes, string axesp, string descr, int din, string dinp, int dout, string doutp, int enc, string encp, int maxallowed, string param, int parent, string resource, int sensor, string sensorp, int slots, int type)
            {
                restblRow newRow = (restblRow)this.NewRow();
                object[] values = new object[] {
                    ain,
                    ainp,
                    altparent,
                    aout,
                    aoutp,
                    axes,
                    axesp,
                    descr,
                    din,
                    dinp,
                    dout,
                    doutp,
                    enc,
                    encp,
                    null,
                    maxallowed,
                    param,
                    parent,
                    resource,
                    sensor,
                    sensorp,
                    slots,
                    type};
                newRow.ItemArray = values;
                this.Rows.Add(newRow);
                return newRow;
            }

            [DebuggerNonUserCode]
            public restblRow FindByid(int id)
            {
                return (restblRow)this.Rows.Find(new object[] { id });
            }

            [DebuggerNonUserCode]
            public virtual IEnumerator GetEnumerator()
            {
                return this.Rows.GetEnumerator();
            }

            [DebuggerNonUserCode]
            public override DataTable Clone()
            {
                restblDataTable copy = (restblDataTable)base.Clone();
                copy.InitVars();
                return copy;
            }

            [DebuggerNonUserCode]
            protected override DataTable CreateInstance()
            {
                return new restblDataTable();
            }

            [DebuggerNonUserCode]
            internal void InitVars()
            {
                this.columnain = this.Columns["ain"];
                this.columnainp = this.Columns["ainp"];
                this.columnaltparent = this.Columns["altparent"];
                this.columnaout = this.Columns["aout"];
                this.columnaoutp = this.Columns["aoutp"];
                this.columnaxes = this.Columns["axes"];
                this.columnaxesp = this.Columns["axesp"];
                this.columndescr = this.Columns["descr"];
                this.columndin = this.Columns["din"];
                this.columndinp = this.Columns["dinp"];
                this.columndout = this.Columns["dout"];
                this.columndoutp = this.Columns["doutp"];
                this.columnenc = this.Columns["enc"];
                this.columnencp = this.Columns["encp"];
                this.columnid = this.Columns["id"];
                this.columnmaxallowed = this.Columns["maxallowed"];
                this.columnparam = this.Columns["param"];
                this.columnparent = this.Columns["parent"];
                this.columnresource = this.Columns["resource"];
                this.columnsensor = this.Columns["sensor"];
                this.columnsensorp = this.Columns["sensorp"];
                this.columnslots = this.Columns["slots"];
                this.columntype = this.Columns["type"];
            }

            [DebuggerNonUserCode]
            private void InitClass()
            {
                this.columnain = new DataColumn("ain", typeof(int), null, MappingType.Element);
                this.Columns.Add(this.columnain);
                this.columnainp = new DataColumn("ainp", typeof(string), null, MappingType.Element);
                this.Columns.Add(this.columnainp);
                this.columnaltparent = new DataColumn("altparent", typeof(int), null, MappingType.Element);
                this.Columns.Add(this.columnaltparent);
                this.columnaout = new DataColumn("aout", typeof(int), null, MappingType.Element);
                this.Columns.Add(this.columnaout);
                this.columnaoutp = new DataColumn("aoutp", typeof(string), null, MappingType.Element);
                this.Columns.Add(this.columnaoutp);
                this.columnaxes = new DataColumn("axes", typeof(int), null, MappingType.Element);
                this.Columns.Add(this.columnaxes);
                this.columnaxesp = new DataColumn("axesp", typeof(string), null, MappingType.Element);
                this.Columns.Add(this.columnaxesp);
                this.columndescr = new DataColumn("descr", typeof(string), null, MappingType.Element);
                this.Columns.Add(this.columndescr);
                this.columndin = new DataColumn("din", typeof(int), null, MappingType.Element);
                this.Columns.Add(this.columndin);
                this.columndinp = new DataColumn("dinp", typeof(string), null, MappingType.Element);
                this.Columns.Add(this.columndinp);
                this.columndout = new DataColumn("dout", typeof(int), null, MappingType.Element);
                this.Columns.Add(this.columndout);
                this.columndoutp = new DataColumn("doutp", typeof(string), null, MappingType.Element);
                this.Columns.Add(this.columndoutp);
                this.columnenc = new DataColumn("enc", typeof(int), null, MappingType.Element);
                this.Columns.Add(this.columnenc);
                this.columnencp = new DataColumn("encp", typeof(string), null, MappingType.Element);
                this.Columns.Add(this.columnencp);
                this.columnid = new DataColumn("id", typeof(int), null, MappingType.Element);
                this.Columns.Add(this.columnid);
                this.columnmaxallowed = new DataColumn("maxallowed", typeof(int), null, MappingType.Element);
                this.Columns.Add(this.columnmaxallowed);
                this.columnparam = new DataColumn("param", typeof(string), null, MappingType.Element);
                this.Columns.Add(this.columnparam);
                this.columnparent = new DataColumn("parent", typeof(int), null, MappingType.Element);
                this.Columns.Add(this.columnparent);
                this.columnresource = new DataColumn("resource", typeof(string), null, MappingType.Element);
                this.Columns.Add(this.columnresource);
                this.columnsensor = new DataColumn("sensor", typeof(int), null, MappingType.Element);
                this.Columns.Add(this.columnsensor);
                this.columnsensorp = new DataColumn("sensorp", typeof(string), null, MappingType.Element);
                this.Columns.Add(this.columnsensorp);
                this.columnslots = new DataColumn("slots", typeof(int), null, MappingType.Element);
                this.Columns.Add(this.columnslots);
                this.columntype = new DataColumn("type", typeof(int), null, MappingType.Element);
                this.Columns.Add(this.columntype);
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] { this.columnid }, true));
                this.columnid.AutoIncrement = true;
                this.columnid.AllowDBNull = false;
                this.columnid.Unique = true;
            }

            [DebuggerNonUserCode]
            public restblRow NewrestblRow()
            {
                return (restblRow)this.NewRow();
            }

            [DebuggerNonUserCode]
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new restblRow(builder);
            }

            [DebuggerNonUserCode]
            protected override Type GetRowType()
            {
                return typeof(restblRow);
            }

            [DebuggerNonUserCode]
            protected override void OnRowChanged(DataRowChangeEventArgs e)
            {
                base.OnRowChanged(e);
                if (this.restblRowChanged != null)
                {
                    this.restblRowChanged(this, new restblRowChangeEvent((restblRow)e.Row, e.Action));
                }
            }

            [DebuggerNonUserCode]
            protected override void OnRowChanging(DataRowChangeEventArgs e)
            {
                base.OnRowChanging(e);
                if (this.restblRowChanging != null)
                {
                    this.restblRowChanging(this, new restblRowChangeEvent((restblRow)e.Row, e.Action));
                }
            }

            [DebuggerNonUserCode]
            protected override void OnRowDeleted(DataRowChangeEventArgs e)
            {
                base.OnRowDeleted(e);
                if (this.restblRowDeleted != null)
                {
                    this.restblRowDeleted(this, new restblRowChangeEvent((restblRow)e.Row, e.Action));
                }
            }

            [DebuggerNonUserCode]
            protected override void OnRowDeleting(DataRowChangeEventArgs e)
            {
                base.OnRowDeleting(e);
                if (this.restblRowDeleting != null)
                {
                    this.restblRowDeleting(this, new restblRowChangeEvent((restblRow)e.Row, e.Action));
                }
            }

            [DebuggerNonUserCode]
            public void RemoverestblRow(restblRow row)
            {
                this.Rows.Remove(row);
            }

            [DebuggerNonUserCode]
            public static XmlSchemaComplexType GetTypedTableSchema(XmlSchemaSet xs)
            {
                XmlSchemaComplexType complexType = new XmlSchemaComplexType();
                XmlSchemaSequence sequence = new XmlSchemaSequence();
                DS_ResTbl dataSet = new DS_ResTbl();

                XmlSchemaAny schemaElement = new XmlSchemaAny();
                schemaElement.Namespace = "http://www.w3.org/2001/XMLSchema";
                schemaElement.MinOccurs = 0;
                schemaElement.MaxOccurs = decimal.MaxValue;
                schemaElement.ProcessContents = XmlSchemaContentProcessing.Lax;
                sequence.Items.Add(schemaElement);

                XmlSchemaAny diffgramElement = new XmlSchemaAny();
                diffgramElement.Namespace = "urn:schemas-microsoft-com:xml-diffgram-v1";
                diffgramElement.MinOccurs = 1;
                diffgramElement.ProcessContents = XmlSchemaContentProcessing.Lax;
                sequence.Items.Add(diffgramElement);

                XmlSchemaAttribute namespaceAttribute = new XmlSchemaAttribute();
                namespaceAttribute.Name = "namespace";
                namespaceAttribute.FixedValue = dataSet.Namespace;
                complexType.Attributes.Add(namespaceAttribute);

                XmlSchemaAttribute tableTypeAttribute = new XmlSchemaAttribute();
                tableTypeAttribute.Name = "tableTypeName";
                tableTypeAttribute.FixedValue = "restblDataTable";
                complexType.Attributes.Add(tableTypeAttribute);

                complexType.Particle = sequence;
                XmlSchema ownSchema = dataSet.GetSchemaSerializable();
                if (xs.Contains(ownSchema.TargetNamespace))
                {
                    MemoryStream ownStream = new MemoryStream();
                    MemoryStream otherStream = new MemoryStream();
                    try
                    {
                        ownSchema.Write(ownStream);
                        IEnumerator schemas = xs.Schemas(ownSchema.TargetNamespace).GetEnumerator();
                        while (schemas.MoveNext())
                        {
                            XmlSchema existing = (XmlSchema)schemas.Current;
                            otherStream.SetLength(0);
                            existing.Write(otherStream);
                            if (ownStream.Length != otherStream.Length)
                                continue;
                            ownStream.Position = 0;
                            otherStream.Position = 0;
                            while (ownStream.Position != ownStream.Length && ownStream.ReadByte() == otherStream.ReadByte())
                            {
                            }
                            if (ownStream.Position == ownStream.Length)
                                return complexType;
                        }
                    }
                    finally
                    {
                        if (ownStream != null)
                            ownStream.Close();
                        if (otherStream != null)
                            otherStream.Close();
                    }
                }
                xs.Add(ownSchema);
                return complexType;
            }
        }

        /// <summary>
        /// A single resource of a PLC board
        /// </summary>
        [System.CodeDom.Compiler.GeneratedCode("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public class restblRow : DataRow
        {
            private restblDataTable tablerestbl;

            [DebuggerNonUserCode]
            internal restblRow(DataRowBuilder rb)
                : base(rb)
            {
                this.tablerestbl = (restblDataTable)this.Table;
            }

            [DebuggerNonUserCode]
            public int ain
            {
                get
                {
                    try
                    {
                        return (int)this[this.tablerestbl.ainColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("The value for column 'ain' in table 'restbl' is DBNull.", e);
                    }
                }
                set
                {
                    this[this.tablerestbl.ainColumn] = value;
                }
            }

            [DebuggerNonUserCode]
            public string ainp
            {
                get
                {
                    try
                    {
                        return (string)this[this.tablerestbl.ainpColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("The value for column 'ainp' in table 'restbl' is DBNull.", e);
                    }
                }
                set
                {
                    this[this.tablerestbl.ainpColumn] = value;
                }
            }

            [DebuggerNonUserCode]
            public int altparent
            {
                get
                {
                    try
                    {
                        return (int)this[this.tablerestbl.altparentColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("The value for column 'altparent' in table 'restbl' is DBNull.", e);
                    }
                }
                set
                {
                    this[this.tablerestbl.altparentColumn] = value;
                }
            }

            [DebuggerNonUserCode]
            public int aout
            {
                get
                {
                    try
                    {
                        return (int)this[this.tablerestbl.aoutColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("The value for column 'aout' in table 'restbl' is DBNull.", e);
                    }
                }
                set
                {
                    this[this.tablerestbl.aoutColumn] = value;
                }
            }

            [DebuggerNonUserCode]
            public string aoutp
            {
                get
                {
                    try
                    {
                        return (string)this[this.tablerestbl.aoutpColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("The value for column 'aoutp' in table 'restbl' is DBNull.", e);
                    }
                }
                set
                {
                    this[this.tablerestbl.aoutpColumn] = value;
                }
            }

            [DebuggerNonUserCode]
            public int axes
            {
                get
                {
                    try
                    {
                        return (int)this[this.tablerestbl.axesColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("The value for column 'axes' in table 'restbl' is DBNull.", e);
                    }
                }
                set
                {
                    this[this.tablerestbl.axesColumn] = value;
                }
            }

            [DebuggerNonUserCode]
            public string axesp
            {
                get
                {
                    try
                    {
                        return (string)this[this.tablerestbl.axespColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("The value for column 'axesp' in table 'restbl' is DBNull.", e);
                    }
                }
                set
                {
                    this[this.tablerestbl.axespColumn] = value;
                }
            }

            [DebuggerNonUserCode]
            public string descr
            {
                get
                {
                    try
                    {
                        return (string)this[this.tablerestbl.descrColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("The value for column 'descr' in table 'restbl' is DBNull.", e);
                    }
                }
                set
                {
                    this[this.tablerestbl.descrColumn] = value;
                }
            }

            [DebuggerNonUserCode]
            public int din
            {
                get
                {
                    try
                    {
                        return (int)this[this.tablerestbl.dinColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("The value for column 'din' in table 'restbl' is DBNull.", e);
                    }
                }
                set
                {
                    this[this.tablerestbl.dinColumn] = value;
                }
            }

            [DebuggerNonUserCode]
            public string dinp
            {
                get
                {
                    try
                    {
                        return (string)this[this.tablerestbl.dinpColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("The value for column 'dinp' in table 'restbl' is DBNull.", e);
                    }
                }
                set
                {
                    this[this.tablerestbl.dinpColumn] = value;
                }
            }

            [DebuggerNonUserCode]
            public int dout
            {
                get
                {
                    try
                    {
                        return (int)this[this.tablerestbl.doutColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("The value for column 'dout' in table 'restbl' is DBNull.", e);
                    }
                }
                set
                {
                    this[this.tablerestbl.doutColumn] = value;
                }
            }

            [DebuggerNonUserCode]
            public string doutp
            {
                get
                {
                    try
                    {
                        return (string)this[this.tablerestbl.doutpColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("The value for column 'doutp' in table 'restbl' is DBNull.", e);
                    }
                }
                set
                {
                    this[this.tablerestbl.doutpColumn] = value;
                }
            }

            [DebuggerNonUserCode]
            public int enc
            {
                get
                {
                    try
                    {
                        return (int)this[this.tablerestbl.encColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("The value for column 'enc' in table 'restbl' is DBNull.", e);
                    }
                }
                set
                {
                    this[this.tablerestbl.encColumn] = value;
                }
            }

            [DebuggerNonUserCode]
            public string encp
            {
                get
                {
                    try
                    {
                        return (string)this[this.tablerestbl.encpColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("The value for column 'encp' in table 'restbl' is DBNull.", e);
                    }
                }
                set
                {
                    this[this.tablerestbl.encpColumn] = value;
                }
            }

            [DebuggerNonUserCode]
            public int id
            {
                get
                {
                    return (int)this[this.tablerestbl.idColumn];
                }
                set
                {
                    this[this.tablerestbl.idColumn] = value;
                }
            }

            [DebuggerNonUserCode]
            public int maxallowed
            {
                get
                {
                    try
                    {
                        return (int)this[this.tablerestbl.maxallowedColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("The value for column 'maxallowed' in table 'restbl' is DBNull.", e);
                    }
                }
                set
                {
                    this[this.tablerestbl.maxallowedColumn] = value;
                }
            }

            [DebuggerNonUserCode]
            public string param
            {
                get
                {
                    try
                    {
                        return (string)this[this.tablerestbl.paramColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("The value for column 'param' in table 'restbl' is DBNull.", e);
                    }
                }
                set
                {
                    this[this.tablerestbl.paramColumn] = value;
                }
            }

            [DebuggerNonUserCode]
            public int parent
            {
                get
                {
                    try
                    {
                        return (int)this[this.tablerestbl.parentColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("The value for column 'parent' in table 'restbl' is DBNull.", e);
                    }
                }
                set
                {
                    this[this.tablerestbl.parentColumn] = value;
                }
            }

            [DebuggerNonUserCode]
            public string resource
            {
                get
                {
                    try
                    {
                        return (string)this[this.tablerestbl.resourceColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("The value for column 'resource' in table 'restbl' is DBNull.", e);
                    }
                }
                set
                {
                    this[this.tablerestbl.resourceColumn] = value;
                }
            }

            [DebuggerNonUserCode]
            public int sensor
            {
                get
                {
                    try
                    {
                        return (int)this[this.tablerestbl.sensorColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("The value for column 'sensor' in table 'restbl' is DBNull.", e);
                    }
                }
                set
                {
                    this[this.tablerestbl.sensorColumn] = value;
                }
            }

            [DebuggerNonUserCode]
            public string sensorp
            {
                get
                {
                    try
                    {
                        return (string)this[this.tablerestbl.sensorpColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("The value for column 'sensorp' in table 'restbl' is DBNull.", e);
                    }
                }
                set
                {
                    this[this.tablerestbl.sensorpColumn] = value;
                }
            }

            [DebuggerNonUserCode]
            public int slots
            {
                get
                {
                    try
                    {
                        return (int)this[this.tablerestbl.slotsColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("The value for column 'slots' in table 'restbl' is DBNull.", e);
                    }
                }
                set
                {
                    this[this.tablerestbl.slotsColumn] = value;
                }
            }

            [DebuggerNonUserCode]
            public int type
            {
                get
                {
                    try
                    {
                        return (int)this[this.tablerestbl.typeColumn];
                    }
                    catch (InvalidCastException e)
                    {
                        throw new StrongTypingException("The value for column 'type' in table 'restbl' is DBNull.", e);
                    }
                }
                set
                {
                    this[this.tablerestbl.typeColumn] = value;
                }
            }

            [DebuggerNonUserCode]
            public bool IsainNull()
            {
                return this.IsNull(this.tablerestbl.ainColumn);
            }

            [DebuggerNonUserCode]
            public void SetainNull()
            {
                this[this.tablerestbl.ainColumn] = Convert.DBNull;
            }

            [DebuggerNonUserCode]
            public bool IsainpNull()
            {
                return this.IsNull(this.tablerestbl.ainpColumn);
            }

            [DebuggerNonUserCode]
            public void SetainpNull()
            {
                this[this.tablerestbl.ainpColumn] = Convert.DBNull;
            }

            [DebuggerNonUserCode]
            public bool IsaltparentNull()
            {
                return this.IsNull(this.tablerestbl.altparentColumn);
            }

            [DebuggerNonUserCode]
            public void SetaltparentNull()
            {
                this[this.tablerestbl.altparentColumn] = Convert.DBNull;
            }

            [DebuggerNonUserCode]
            public bool IsaoutNull()
            {
                return this.IsNull(this.tablerestbl.aoutColumn);
            }

            [DebuggerNonUserCode]
            public void SetaoutNull()
            {
                this[this.tablerestbl.aoutColumn] = Convert.DBNull;
            }

            [DebuggerNonUserCode]
            public bool IsaoutpNull()
            {
                return this.IsNull(this.tablerestbl.aoutpColumn);
            }

            [DebuggerNonUserCode]
            public void SetaoutpNull()
            {
                this[this.tablerestbl.aoutpColumn] = Convert.DBNull;
            }

            [DebuggerNonUserCode]
            public bool IsaxesNull()
            {
                return this.IsNull(this.tablerestbl.axesColumn);
            }

            [DebuggerNonUserCode]
            public void SetaxesNull()
            {
                this[this.tablerestbl.axesColumn] = Convert.DBNull;
            }

            [DebuggerNonUserCode]
            public bool IsaxespNull()
            {
                return this.IsNull(this.tablerestbl.axespColumn);
            }

            [DebuggerNonUserCode]
            public void SetaxespNull()
            {
                this[this.tablerestbl.axespColumn] = Convert.DBNull;
            }

            [DebuggerNonUserCode]
            public bool IsdescrNull()
            {
                return this.IsNull(this.tablerestbl.descrColumn);
            }

            [DebuggerNonUserCode]
            public void SetdescrNull()
            {
                this[this.tablerestbl.descrColumn] = Convert.DBNull;
            }

            [DebuggerNonUserCode]
            public bool IsdinNull()
            {
                return this.IsNull(this.tablerestbl.dinColumn);
            }

            [DebuggerNonUserCode]
            public void SetdinNull()
            {
                this[this.tablerestbl.dinColumn] = Convert.DBNull;
            }

            [DebuggerNonUserCode]
            public bool IsdinpNull()
            {
                return this.IsNull(this.tablerestbl.dinpColumn);
            }

            [DebuggerNonUserCode]
            public void SetdinpNull()
            {
                this[this.tablerestbl.dinpColumn] = Convert.DBNull;
            }

            [DebuggerNonUserCode]
            public bool IsdoutNull()
            {
                return this.IsNull(this.tablerestbl.doutColumn);
            }

            [DebuggerNonUserCode]
            public void SetdoutNull()
            {
                this[this.tablerestbl.doutColumn] = Convert.DBNull;
            }

            [DebuggerNonUserCode]
            public bool IsdoutpNull()
            {
                return this.IsNull(this.tablerestbl.doutpColumn);
            }

            [DebuggerNonUserCode]
            public void SetdoutpNull()
            {
                this[this.tablerestbl.doutpColumn] = Convert.DBNull;
            }

            [DebuggerNonUserCode]
            public bool IsencNull()
            {
                return this.IsNull(this.tablerestbl.encColumn);
            }

            [DebuggerNonUserCode]
            public void SetencNull()
            {
                this[this.tablerestbl.encColumn] = Convert.DBNull;
            }

            [DebuggerNonUserCode]
            public bool IsencpNull()
            {
                return this.IsNull(this.tablerestbl.encpColumn);
            }

            [DebuggerNonUserCode]
            public void SetencpNull()
            {
                this[this.tablerestbl.encpColumn] = Convert.DBNull;
            }

            [DebuggerNonUserCode]
            public bool IsmaxallowedNull()
            {
                return this.IsNull(this.tablerestbl.maxallowedColumn);
            }

            [DebuggerNonUserCode]
            public void SetmaxallowedNull()
            {
                this[this.tablerestbl.maxallowedColumn] = Convert.DBNull;
            }

            [DebuggerNonUserCode]
            public bool IsparamNull()
            {
                return this.IsNull(this.tablerestbl.paramColumn);
            }

            [DebuggerNonUserCode]
            public void SetparamNull()
            {
                this[this.tablerestbl.paramColumn] = Convert.DBNull;
            }

            [DebuggerNonUserCode]
            public bool IsparentNull()
            {
                return this.IsNull(this.tablerestbl.parentColumn);
            }

            [DebuggerNonUserCode]
            public void SetparentNull()
            {
                this[this.tablerestbl.parentColumn] = Convert.DBNull;
            }

            [DebuggerNonUserCode]
            public bool IsresourceNull()
            {
                return this.IsNull(this.tablerestbl.resourceColumn);
            }

            [DebuggerNonUserCode]
            public void SetresourceNull()
            {
                this[this.tablerestbl.resourceColumn] = Convert.DBNull;
            }

            [DebuggerNonUserCode]
            public bool IssensorNull()
            {
                return this.IsNull(this.tablerestbl.sensorColumn);
            }

            [DebuggerNonUserCode]
            public void SetsensorNull()
            {
                this[this.tablerestbl.sensorColumn] = Convert.DBNull;
            }

            [DebuggerNonUserCode]
            public bool IssensorpNull()
            {
                return this.IsNull(this.tablerestbl.sensorpColumn);
            }

            [DebuggerNonUserCode]
            public void SetsensorpNull()
            {
                this[this.tablerestbl.sensorpColumn] = Convert.DBNull;
            }

            [DebuggerNonUserCode]
            public bool IsslotsNull()
            {
                return this.IsNull(this.tablerestbl.slotsColumn);
            }

            [DebuggerNonUserCode]
            public void SetslotsNull()
            {
                this[this.tablerestbl.slotsColumn] = Convert.DBNull;
            }

            [DebuggerNonUserCode]
            public bool IstypeNull()
            {
                return this.IsNull(this.tablerestbl.typeColumn);
            }

            [DebuggerNonUserCode]
            public void SettypeNull()
            {
                this[this.tablerestbl.typeColumn] = Convert.DBNull;
            }
        }

        /// <summary>
        /// Event arguments of a change of a resource row
        /// </summary>
        [System.CodeDom.Compiler.GeneratedCode("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public class restblRowChangeEvent : EventArgs
        {
            private restblRow eventRow;

            private DataRowAction eventAction;

            [DebuggerNonUserCode]
            public restblRowChangeEvent(restblRow row, DataRowAction action)
            {
                this.eventRow = row;
                this.eventAction = action;
            }

            [DebuggerNonUserCode]
            public restblRow Row
            {
                get { return this.eventRow; }
            }

            [DebuggerNonUserCode]
            public DataRowAction Action
            {
                get { return this.eventAction; }
            }
        }

        public delegate void restblRowChangeEventHandler(object sender, restblRowChangeEvent e);
    }
}
