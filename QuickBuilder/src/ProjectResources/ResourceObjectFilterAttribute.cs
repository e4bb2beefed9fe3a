using System;

namespace QuickBuilder.ProjectResources
{
	/// <summary>
	/// Put on a property that names another resource: says which resources IQS4ResourceConverter
	/// offers for it.
	/// </summary>
	public class ResourceObjectFilterAttribute : Attribute
	{
		public static readonly ResourceObjectFilterAttribute AnyFloat = new ResourceObjectFilterAttribute(false);
		public static readonly ResourceObjectFilterAttribute WriteableFloat = new ResourceObjectFilterAttribute(true);

		/// <summary>
		/// Only resources the program can write to (outputs, variables) qualify.
		/// </summary>
		public readonly bool Writeable;

		public ResourceObjectFilterAttribute(bool writeable)
		{
			Writeable = writeable;
		}
	}
}
