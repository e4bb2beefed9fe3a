using System.Collections.Generic;
using System.ComponentModel;
using Util;

namespace QuickBuilder.ProjectResources
{
	/// <summary>
	/// Drop-down for a QS4 object property that names a resource (a PID's feedback or output):
	/// the named float64 resources of the object's controller that pass the property's
	/// ResourceObjectFilterAttribute, plus $PWM1/$PWM2 for writeable ones. Other text (an
	/// "axis.property" reference) can still be typed in.
	/// </summary>
	public class IQS4ResourceConverter : StringConverter
	{
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			List<string> names = new List<string>();
			PropertyBag bag = context == null ? null : context.Instance as PropertyBag;
			ResourceObjectNode obj = bag == null ? null : bag.ParentObject as ResourceObjectNode;
			if (obj == null || obj.RootController == null)
				return new StandardValuesCollection(names);
			ResourceObjectFilterAttribute filter = (ResourceObjectFilterAttribute)context.PropertyDescriptor.Attributes[typeof(ResourceObjectFilterAttribute)];
			bool writeable = filter != null && filter.Writeable;
			foreach (ResourceObjectNode n in obj.RootController.ResObjCollection)
			{
				if (n.IsNamed && !n.IsInUnassigned && n.ObjectType == ResourceObjectNode.oType.float64 && (!writeable || ResourceObject.IsWriteable(n)))
					names.Add(n.FriendlyName);
			}
			names.Sort();
			if (writeable)
			{
				names.Add(IQS4Object.PWM1.localName);
				names.Add(IQS4Object.PWM2.localName);
			}
			return new StandardValuesCollection(names);
		}
	}
}
