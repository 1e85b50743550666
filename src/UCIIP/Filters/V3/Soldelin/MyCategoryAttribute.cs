/*
 * A CategoryAttribute whose Equals matches any CategoryAttribute whose category text occurs within
 * its own.
 */
using System;
using System.ComponentModel;

namespace UCIIP.Filters.V3.Soldelin
{
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
	public class MyCategoryAttribute : CategoryAttribute
	{
		public MyCategoryAttribute(string cat)
			: base(cat)
		{
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;

			CategoryAttribute attr = obj as CategoryAttribute;

			if (attr == null)
				return false;

			// For example, "Properties Response" equals a plain "Response" attribute.
			return (this.Category.IndexOf(attr.Category) >= 0);
		}
	}
}
