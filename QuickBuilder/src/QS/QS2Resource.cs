using System.Xml;
using LorriRio;
using QuickBuilder.ProjectResources;
using QuickBuilder.SFC;

namespace QuickBuilder.QS
{
	/// <summary>
	/// A controller register as the translator sees it: its number, value type and storage, and
	/// where it comes from (a resource object, a task's parameter or local, a system variable, or
	/// a constant whose value stands in QS2RegNum). Saved as
	/// &lt;qs2res&gt;&lt;type/&gt;&lt;storage/&gt;&lt;reg/&gt;[&lt;name/&gt;]&lt;indirect/&gt;&lt;access/&gt;&lt;/qs2res&gt;.
	/// </summary>
	public class QS2Resource
	{
		/// <summary>
		/// Written for a resource object that has no register yet; reads back as no assignment.
		/// </summary>
		public static readonly QS2Resource nullResource = new QS2Resource(ResourceObjectNode.oType.any, 0);

		public ResourceObjectNode.oType type;
		public ResourceObjectNode.oArray storage;
		public int QS2RegNum;
		public ResourceObjectNode.oAccessTypes accessType = ResourceObjectNode.oAccessTypes.variable;
		/// <summary>
		/// The name of a task parameter or local, a system variable or an imported symbol; null for
		/// a resource object's register.
		/// </summary>
		public string localName;
		public ResourceObjectNode obj;
		/// <summary>
		/// A parameter or local that holds the number of another register.
		/// </summary>
		public bool indirect;
		public TFE localTFE;

		public QS2Resource(ResourceObjectNode.oType type, ResourceObjectNode.oArray storage, int reg, string localName)
		{
			this.type = type;
			this.storage = storage;
			QS2RegNum = reg;
			this.localName = localName;
		}

		public QS2Resource(ResourceObjectNode.oType type, ResourceObjectNode.oArray storage, int reg, ResourceObjectNode obj)
			: this(type, storage, reg, (string)null)
		{
			this.obj = obj;
		}

		public QS2Resource(ResourceObjectNode.oType type, ResourceObjectNode.oArray storage, int reg)
			: this(type, storage, reg, (string)null)
		{
		}

		public QS2Resource(ResourceObjectNode.oType type, int reg, string localName)
			: this(type, ResourceObjectNode.oArray.scalar, reg, localName)
		{
		}

		public QS2Resource(ResourceObjectNode.oType type, int reg)
			: this(type, ResourceObjectNode.oArray.scalar, reg, (string)null)
		{
		}

		/// <summary>
		/// A named constant: value is the constant itself.
		/// </summary>
		public QS2Resource(ResourceObjectNode.oType type, ResourceObjectNode.oAccessTypes access, int value)
			: this(type, ResourceObjectNode.oArray.scalar, value, (string)null)
		{
			accessType = access;
		}

		/// <summary>
		/// A new parameter of tfe, numbered after its last one; the name is given later.
		/// </summary>
		public static QS2Resource CreateParam(ResourceObjectNode.oType type, ResourceObjectNode.oArray storage, string name, TFE tfe, bool indirect)
		{
			QS2Resource r = new QS2Resource(type, storage, tfe.NextParam, name);
			r.indirect = indirect;
			r.localTFE = tfe;
			return r;
		}

		public static QS2Resource CreateLocal(ResourceObjectNode.oType type, ResourceObjectNode.oArray storage, string name, TFE tfe, bool indirect)
		{
			QS2Resource r = new QS2Resource(type, storage, tfe.NextLocal, name);
			r.indirect = indirect;
			r.localTFE = tfe;
			return r;
		}

		public static QS2Resource Clone(QS2Resource r)
		{
			return (QS2Resource)r.MemberwiseClone();
		}

		public bool isParameter
		{
			get { return TFE.isParameter(this); }
		}

		public bool isLocal
		{
			get { return TFE.isLocal(this); }
		}

		/// <summary>
		/// Flag registers are 13201 on, in banks of 32; 1024 of them.
		/// </summary>
		public bool isFlag
		{
			get { return QS2RegNum > 13200 && QS2RegNum <= 14224; }
		}

		public string TypeAndStorage
		{
			get { return type + " " + storage; }
		}

		/// <summary>
		/// The value type code BinaryConnection reads and writes this register with.
		/// </summary>
		public int BinaryConnectionVariantType
		{
			get
			{
				switch (type)
				{
				case ResourceObjectNode.oType.@int:
				case ResourceObjectNode.oType.boolean:
					return BinaryConnection.VARIANT_INTEGER;
				case ResourceObjectNode.oType.float32:
					return BinaryConnection.VARIANT_FLOAT;
				case ResourceObjectNode.oType.float64:
					return BinaryConnection.VARIANT_DOUBLE;
				case ResourceObjectNode.oType.@string:
					return BinaryConnection.VARIANT_STRING;
				default:
					return BinaryConnection.VARIANT_ANY;
				}
			}
		}

		public override string ToString()
		{
			return QS2RegNum.ToString();
		}

		public void WriteXml(XmlWriter w)
		{
			w.WriteStartElement("qs2res");
			w.WriteElementString("type", type.ToString());
			w.WriteElementString("storage", storage.ToString());
			w.WriteElementString("reg", XmlConvert.ToString(QS2RegNum));
			if (localName != null)
				w.WriteElementString("name", localName);
			w.WriteElementString("indirect", XmlConvert.ToString(indirect));
			w.WriteElementString("access", accessType.ToString());
			w.WriteEndElement();
		}

		/// <summary>
		/// Reads one qs2res element; tfe becomes the owner of a parameter or local.
		/// </summary>
		public static QS2Resource ReadXml(XmlReader r, TFE tfe)
		{
			r.ReadStartElement("qs2res");
			ResourceObjectNode.oType type = (ResourceObjectNode.oType)System.Enum.Parse(typeof(ResourceObjectNode.oType), r.ReadElementString("type"));
			ResourceObjectNode.oArray storage = (ResourceObjectNode.oArray)System.Enum.Parse(typeof(ResourceObjectNode.oArray), r.ReadElementString("storage"));
			QS2Resource res = new QS2Resource(type, storage, XmlConvert.ToInt32(r.ReadElementString("reg")));
			if (r.LocalName == "name")
				res.localName = r.ReadElementString("name");
			res.indirect = XmlConvert.ToBoolean(r.ReadElementString("indirect"));
			res.accessType = (ResourceObjectNode.oAccessTypes)System.Enum.Parse(typeof(ResourceObjectNode.oAccessTypes), r.ReadElementString("access"));
			r.ReadEndElement();
			res.localTFE = tfe;
			return res;
		}
	}
}
