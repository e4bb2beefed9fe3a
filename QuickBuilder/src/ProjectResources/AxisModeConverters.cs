using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace QuickBuilder.ProjectResources
{
	/// <summary>
	/// Grid drop-down for an axis' cmode (a double): each mode shows as "number - name"; another
	/// number can still be typed. The names are ours. 2 is step/direction, the mode a stepper axis
	/// is forced to.
	/// </summary>
	public class CMODEConverter : DoubleConverter
	{
		protected virtual string[] Modes
		{
			get { return new string[] { "0 - analog velocity", "1 - analog torque", "2 - step/direction" }; }
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			List<double> values = new List<double>();
			foreach (string m in Modes)
				values.Add(number(m));
			return new StandardValuesCollection(values);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && value is double)
			{
				foreach (string m in Modes)
					if (number(m) == (double)value)
						return m;
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
				return number((string)value);
			return base.ConvertFrom(context, culture, value);
		}

		static double number(string text)
		{
			return double.Parse(text.Trim().Split(' ')[0], CultureInfo.InvariantCulture);
		}
	}

	/// <summary>
	/// Encoder input modes of a local axis, shown like CMODEConverter.
	/// </summary>
	public class ENCODERConverter : CMODEConverter
	{
		protected override string[] Modes
		{
			get { return new string[] { "0 - quadrature", "1 - step/direction", "2 - up/down count" }; }
		}
	}

	/// <summary>
	/// Command modes of a network (EtherCAT) axis: the drive's cyclic synchronous modes (CiA 402
	/// numbers), plus 2, which a stepper network axis is forced to.
	/// </summary>
	public class ECAT_CMODEConverter : CMODEConverter
	{
		protected override string[] Modes
		{
			get { return new string[] { "2 - step/direction", "8 - cyclic synchronous position", "9 - cyclic synchronous velocity", "10 - cyclic synchronous torque" }; }
		}
	}

	/// <summary>
	/// Position feedback of a network axis: the drive's own encoder or an external one.
	/// </summary>
	public class ECAT_ENCODERConverter : CMODEConverter
	{
		protected override string[] Modes
		{
			get { return new string[] { "0 - drive encoder", "1 - external encoder" }; }
		}
	}
}
