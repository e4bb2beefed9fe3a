/*
 * Provides the base for resource objects that are emitted as C structs, plus XVar, a variable
 * object built on it. A subclass passes its struct property list and extra editor property specs
 * to the constructor, and initObjProps merges both into the editable property set.
 * emitDeclarations and emitDeclaration write each type's typedef with its offset, type and name
 * tables. writeObjectDeclaration writes one instance whose initializer follows the same property
 * order. lookupExpression resolves a plain name or a block.property string against the PWM
 * resources and the root controller's objects, and verifyExpression and lookupInitialization build
 * on it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using QuickBuilder.QS;

namespace QuickBuilder.ProjectResources
{
	public abstract class IQS4Object : ResourceObjectNode, ILogical
	{
		private readonly QS4Property[]						_QS4Properties;
		private readonly global::Util.PropertySpec[]				_QS4InternalProperties;
		private readonly Dictionary<string, QS4Property>	_QS4PropertyLookup;

		public IQS4Object(QS4Property[] properties, global::Util.PropertySpec[] internalpropertyspecs)
		{
			_QS4Properties = properties;
			_QS4InternalProperties = internalpropertyspecs;
			_QS4PropertyLookup = new Dictionary<string, QS4Property>();
			// A repeated property name keeps its last entry in the lookup.
			for (int i = 0; i < properties.Length; i++)
				_QS4PropertyLookup[properties[i].name] = properties[i];

			this.Override.NodeAppearance.Image = this.IconIndex;
			// The init override below is empty, so a virtual init() call does nothing. The base
			// initialization runs here instead, after both property arrays are assigned.
			base.init();
		}

		public override void init()
		{
		}

		public override void initObjProps()
		{
			initObjProps(this.QS4Properties);
			base.initObjProps();

			// The base result is copied into a list so the internal specs can be appended and the
			// array replaced.
			ArrayList	newObjProps = new ArrayList(objProps);

			foreach (global::Util.PropertySpec pspec in _QS4InternalProperties)
			{
				ptbl.Properties.Add(pspec);

				properties[pspec.Name] = pspec.DefaultValue;
				// Each internal spec is added to the property table, to the properties store with
				// its default, and to objProps. Type.GetType resolves the type from its name and
				// yields null if the name is not found.
				newObjProps.Add(new ResourceObjectProperties(pspec.Name, pspec.Description, Type.GetType(pspec.TypeName), pspec.DefaultValue));
			}

			base.objProps = (ResourceObjectProperties[])newObjProps.ToArray(typeof(ResourceObjectProperties));
		}

		/// <summary>
		/// For example, TypeName XVar, FriendlyName x and Suffix _int give "extern XVar_int_Struct
		/// x;".
		/// </summary>
		const string eformat = "extern {0}{2}_Struct {1};";
		/// <summary>
		/// Doubled braces are literal braces. Offsets and Names start at index 1 to skip the count
		/// and the prefix entry that emitDeclaration writes first. Types has neither and starts at
		/// 0. Then come the object name, readOnly 0 and the values in {2}.
		/// </summary>
		const string format = "{0}{3}_Struct {1} = {{ &{0}{3}_Offsets[1], &{0}{3}_Types[0], &{0}{3}_Names[1], \"{1}\", 0{2}}};";
		/// <summary>
		/// This is a flag and pointer pair: flag 0 with a register number, flag 1 with the address
		/// of a struct field, or 0 with a zero pointer when nothing resolves.
		/// </summary>
		const string nullInitialization = ", 0, (void*)0";

		/// <summary>
		/// Both PWM resources share the same type and register number and differ only in local
		/// name, which is what the lookups compare.
		/// </summary>
		public static QS2Resource	PWM1 = new QS2Resource(oType.float64, oArray.scalar, 5903, "$PWM1");
		public static QS2Resource	PWM2 = new QS2Resource(oType.float64, oArray.scalar, 5903, "$PWM2");

		public QS4Property[] QS4Properties { get { return _QS4Properties; } }
		public virtual string DefaultProperty { get { return null; } }
		public virtual string Suffix { get { return ""; } }
		public virtual void emitSpecialProperties(List<string> code, oType flex) { }
		public virtual string SpecialPropertiesInitialization { get { return ""; } }
		public virtual bool isReadOnly() { return false; }
		public virtual bool verifyProperties() { return true; }
		public virtual string[] getPropertiesWhichReferenceResource(string name) { return new string[0]; }
		public abstract oType typeForFlexProperty(string prop);

		public bool processQS4Resource(string var, out string mvar, out oType type)
		{
			return ResourceObject.processQS4Resource(this, _QS4PropertyLookup, DefaultProperty, var, out mvar, out type);
		}
		
		public void writeObjectDeclaration(int allocationID, List<string> code)
		{
			// A negative allocation ID emits only an extern declaration. Otherwise the ID becomes
			// the object's register, and a full initialized definition is written.
			if (allocationID < 0)
			{
				code.Add(string.Format(eformat, TypeName, FriendlyName, Suffix));
			}
			else
			{
				QS2RegisterOverride = allocationID;

				string	constructor = "";
				// Values are appended in QS4Properties order, the same order emitDeclaration uses
				// for the struct fields, so the initializer lines up with them. Read-only
				// properties start at 0.
				foreach (var qs4prop in QS4Properties)
				{
					if (qs4prop.isReadOnly)
						constructor += ", 0";
					else
						constructor += ", " + properties[qs4prop.name];
				}
				
				// Non-string XVar variants append their value after the properties; the string
				// variant gets none here.
				if (TypeName.Equals("XVar") && !Suffix.Equals("_string"))
					constructor += ", " + XValue;

				constructor += SpecialPropertiesInitialization;

				code.Add(string.Format(format, TypeName, FriendlyName, constructor, Suffix));
			}
		}

		public string get_xVarValue()
		{
			return properties["value"].ToString();
		}

		public string lookupInitialization(string expr)
		{
			// An empty or unresolved expression gives the null pair. For example, $PWM1 gives flag
			// 0 and its register number, and pid1.kp resolving to a struct property gives flag 1
			// and &pid1.kp.
			if (expr.Length == 0)
				return nullInitialization;

			ResourceObjectNode	ron;
			object				obj = lookupExpression(expr, out ron);
		
			if (obj == null)
				return nullInitialization;

			if (obj is QS2Resource)
				return ", 0, (void*)" + (obj as QS2Resource).QS2RegNum;

			if (obj is QS4Property)
				return ", 1, (void*)&" + expr;

			return nullInitialization;
		}

		public bool verifyExpression(string expr, oType t, bool allowPWM)
		{
			// PWM names are accepted only from a PID with allowPWM set; in every other case they
			// are rejected before any lookup.
			if (allowPWM)
			{
				if ((this is PID) && expr.Equals(PWM1.localName))
					return true;

				if ((this is PID) && expr.Equals(PWM2.localName))
					return true;
			}

			if (expr.Equals(PWM1.localName) || expr.Equals(PWM2.localName))
				return false;

			if (expr.Length == 0)
				return false;

			ResourceObjectNode	ron;
			object				obj = lookupExpression(expr, out ron);

			if (obj == null)
				return false;
			
			if (obj is QS2Resource)
				return (obj as QS2Resource).type == t;

			if (obj is QS4Property)
				return (((obj as QS4Property).type == null) ? (ron as IQS4Object).typeForFlexProperty((obj as QS4Property).name) : (obj as QS4Property).type) == t;

			return false;
		}

		public object lookupExpression(string expr, out ResourceObjectNode ron)
		{
			ron = null;

			if (expr.Equals(PWM1.localName))
				return PWM1;

			if (expr.Equals(PWM2.localName))
				return PWM2;

			if (RootController == null)
				return null;

			// Only the first dot splits the expression: pid1.kp gives block pid1 and property kp.
			// A name without a dot resolves to that object's Assignment.
			int	idx = expr.IndexOf(".");

			if (idx < 0)
			{
				if ((ron = RootController.getObjectInResObjs(expr)) == null)
					return null;

				return ron.Assignment;
			}

			string	blockName = expr.Substring(0, idx);
			string	exprName = expr.Substring(idx + 1);

			if ((ron = RootController.getObjectInResObjs(blockName)) == null)
				return null;

			// ron keeps pointing at the block even when no property matches and null is returned.
			if (ron is IPO)
				return (ron as IPO).FakeQS2Resource(exprName);

			if (ron is IQS4Object)
			{
				foreach (QS4Property prop in (ron as IQS4Object).QS4Properties)
					if (prop.name.Equals(exprName))
						return prop;
			}
 
			return null;
		}

		public string[] checkPropertiesForResourceUse(string name, string[] p)
		{
			List<string>	props = new List<string>();
			
			foreach (string prop in p)
			{
				// Each listed property must hold a non-null string. It counts as a reference when
				// the text before its first dot, or the whole text if there is no dot, equals name
				// exactly.
				string	propertyValue = properties[prop] as string;
				int		idx = propertyValue.IndexOf('.');

				if (idx < 0)
				{
					if (name.Equals(propertyValue))
						props.Add(prop);
				}
				else
				{
					if (name.Equals(propertyValue.Substring(0, idx)))
						props.Add(prop);
				}
			}

			return props.ToArray();
		}

		public void renameResourcePropertyReference(string property, string name)
		{
			string	oldname = properties[property] as string;
			int		idx = oldname.IndexOf('.');

			// The part from the first dot on is kept, so renaming pid1.kp to pid2 stores pid2.kp.
			if (idx < 0)
				properties[property] = name;
			else
				properties[property] = name + oldname.Substring(idx);
		}

		public static void emitDeclarations(List<string> code)
		{
			// objectIndex counts across all types, so each emitted variant gets a distinct index
			// in the order ResourceTypes lists them.
			int	objectIndex = 0;
			IQS4Object	obj;
			
			foreach (Type rt in ResourceObject.ResourceTypes)
			{
				if (typeof(IQS4Object).IsAssignableFrom(rt))
				{
					// Each matching type is created through its parameterless constructor to read
					// its TypeName and properties; only PID and XVar produce output.
					if ((obj = Activator.CreateInstance(rt) as IQS4Object) != null)
					{
						if (obj is PID)
						{
							code.Add("#define __QS4OBJ_" + obj.TypeName + " (" + objectIndex++ + ")"); 
							emitDeclaration(obj.TypeName, obj, code, oType.any);
						}
						else if (obj is XVar)
						{
							// XVar is emitted once per value type, with prefixes XVar_int,
							// XVar_float64, XVar_string and XVar_float32, matching the Suffix an
							// XVar instance reports for its type.
							code.Add("#define __QS4OBJ_" + obj.TypeName + "_int (" + objectIndex++ + ")"); 
							emitDeclaration(obj.TypeName + "_int", obj, code, oType.@int);
							code.Add("#define __QS4OBJ_" + obj.TypeName + "_float64 (" + objectIndex++ + ")"); 
							emitDeclaration(obj.TypeName + "_float64", obj, code, oType.float64);
							code.Add("#define __QS4OBJ_" + obj.TypeName + "_string (" + objectIndex++ + ")"); 
							emitDeclaration(obj.TypeName + "_string", obj, code, oType.@string);
							code.Add("#define __QS4OBJ_" + obj.TypeName + "_float32 (" + objectIndex++ + ")"); 
							emitDeclaration(obj.TypeName + "_float32", obj, code, oType.float32);
						}
					}
				}
			}
		}

		static internal string typeToC(QS4Property prop, oType flex)
		{
			// A property with no fixed type falls back to flex. PID is emitted with flex any, so
			// an untyped PID property reaches the default case and logs an error.
			switch (prop.type ?? flex)
			{
			case oType.@int:
				return "int";
			case oType.float64:
				return "double";
			case oType.float32:
				return "float";
			case oType.@string:
				return "string";
			default:
				QuickBuilder.QS.QS4Translate.Translator.logTranslationError("Cannot convert property: " + prop.name);
				return "";
			}
		}
		static internal string typeToVariantType(QS4Property prop, oType flex)
		{
			switch ((prop == null) ? flex : (prop.type ?? flex))
			{
			case oType.@int:
				return "VARIANT_INTEGER";
			case oType.float64:
				return "VARIANT_DOUBLE";
			case oType.float32:
				return "VARIANT_FLOAT";
			case oType.@string:
				return "VARIANT_STRING";
			default:
				QuickBuilder.QS.QS4Translate.Translator.logTranslationError("Cannot convert property: " + prop.name);
				return "";
			}

		}
		static internal void emitDeclaration(string prefix, IQS4Object obj, List<string> code, oType flex)
		{
			QS4Property[]	properties = obj.QS4Properties;
			// size is the last index; it drops the comma after the final array entry.
			int				size = properties.Length - 1;
			
			code.Add("// --------------------------------------- QS4 " + prefix);
			code.Add("");
			code.Add("typedef struct " + prefix + "_TD {");
			code.Add("\tconst int* offsets;");
			code.Add("\tconst int* types;");
			code.Add("\tconst char** names;");
			code.Add("\tconst char* name;");
			code.Add("\tint readOnly;");
			code.Add("\t//");
			for (int i = 0; i < properties.Length; i++)
				code.Add("\t" + typeToC(properties[i], flex) + " " + properties[i].name + ";");

			obj.emitSpecialProperties(code, flex);

			code.Add("} " + prefix + "_Struct;");
			code.Add("");

			code.Add("const int " + prefix + "_Offsets[] = {");

			// XVar has no struct properties, so its tables describe only the value field that
			// emitSpecialProperties adds, typed by flex.
			if (obj.TypeName.Equals("XVar"))
			{
				code.Add("\t" + 1 + ",");
				code.Add("\toffsetof(" + prefix + "_Struct, value)");
				code.Add("};");
				code.Add("");

				code.Add("const int " + prefix + "_Types[] = {");
				code.Add("\t" + typeToVariantType(null, flex));
				code.Add("};");
				code.Add("");

				code.Add("const char* " + prefix + "_Names[] = {");
				code.Add("\t\"" + prefix + "\",");
				// XVar's single name entry is its value field.
				code.Add("\t\"value\"");
				code.Add("};");
				code.Add("");

				return;
			}

			// Offsets begins with the property count. For example, properties a and b give 2,
			// offsetof(P_Struct, a), offsetof(P_Struct, b). Names begins with the prefix itself.
			code.Add("\t" + properties.Length + ",");
			for (int i = 0; i < properties.Length; i++)
				code.Add("\toffsetof(" + prefix + "_Struct, " + properties[i].name + ")" + ((i == size) ? "" : ","));
			code.Add("};");
			code.Add("");

			code.Add("const int " + prefix + "_Types[] = {");
			for (int i = 0; i < properties.Length; i++)
				code.Add("\t" + typeToVariantType(properties[i], flex) + ((i == size) ? "" : ","));
			code.Add("};");
			code.Add("");

			code.Add("const char* " + prefix + "_Names[] = {");
			code.Add("\t\"" + prefix + "\",");
			for (int i = 0; i < properties.Length; i++)
				code.Add("\t\"" + properties[i].name + ((i == size) ? "\"" : "\","));
			code.Add("};");
			code.Add("");
		}
	}

	public class XVar : IQS4Object
	{
		static readonly QS4Property[] _QS4Properties = new QS4Property[0];

		static readonly global::Util.PropertySpec[] _QS4InternalProperties = new global::Util.PropertySpec[]
		{
			new global::Util.PropertySpec("value", typeof(String), "Object Properties", "value", 0),
			new global::Util.PropertySpec("access as", typeof(accessTypes), "Object Properties", "access", accessTypes.variable),
			new global::Util.PropertySpec("type", typeof(XVarTypes), "Object Properties", "type", XVarTypes.@int),
			new global::Util.PropertySpec(System.ComponentModel.RefreshPropertiesAttribute.Repaint, "filter (read)", typeof(UICodeEditorCode), "Object Properties", "read filter", new UICodeEditorCode(""), typeof(UICodeEditor), typeof(UICodeEditorConverter)),
			new global::Util.PropertySpec(System.ComponentModel.RefreshPropertiesAttribute.Repaint, "filter (write)", typeof(UICodeEditorCode), "Object Properties", "write filter", new UICodeEditorCode(""), typeof(UICodeEditor), typeof(UICodeEditorConverter)),
		};

		public XVar() : base(_QS4Properties, _QS4InternalProperties)
		{
		}

		public override int IconIndex { get { return 56; } }
		public override string TypeName { get { return "XVar"; } }
		public override string DefaultProperty { get { return "value"; } }
		#region compiler entry
		public override string Suffix
		{
			get
			{
				// The type setting's name becomes the suffix; for example, float64 gives _float64,
				// which selects one of the struct variants that emitDeclarations writes.
				return @"_" + (properties["type"]);
			}
		}
		public override void emitSpecialProperties(List<string> code, oType flex)
		{
			switch (flex)
			{
			case oType.@string:
				// The extra byte beyond VARIANT_MAX_STRING leaves room for the terminating null.
				code.Add("\tchar value[VARIANT_MAX_STRING+1];");
				break;
			case oType.float64:
				code.Add("\tdouble value;");
				break;
			case oType.float32:
				code.Add("\tfloat value;");
				break;
			default:
				code.Add("\tint value;");
				break;
			}
		}

		public override oType typeForFlexProperty(string prop)
		{
			// Only value has a flexible type, which follows the type setting; any other name gives
			// any.
			switch (prop)
			{
			case "value":
				switch ((XVarTypes)properties["type"])
				{
				case XVarTypes.@int:
					return oType.@int;
				case XVarTypes.float64:
					return oType.float64;
				case XVarTypes.float32:
					return oType.float32;
				case XVarTypes.@string:
					return oType.@string;
				default:
					return oType.@int;
				}
			}

			return oType.any;
		}
		#endregion
		public override bool isReadOnly()
		{
			// Reads the dvalue of the access as entry in objProps: constant means read-only, while
			// variable, any other value or a missing entry means writable.
			int idx = propIndex("access as");
			if (idx < 0)
				return false;

			accessTypes at = (accessTypes)objProps[idx].dvalue;
			switch (at)
			{
			case accessTypes.variable:
				return false;
			case accessTypes.constant:
				return true;
			default:
				return false;
			}
		}
	}
}
