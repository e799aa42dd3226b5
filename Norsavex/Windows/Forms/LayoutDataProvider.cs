/*
 * Finds layout XML embedded as a manifest resource in the assembly that defines a given type.
 */
#region

using System;
using System.IO;
using System.Reflection;

#endregion


namespace Norsavex.Windows.Forms
{
	public class
		LayoutDataProvider : ILayoutDataProvider
	{
		private readonly string name;
		private readonly Type type;

		public
			LayoutDataProvider(Type type, string name = null)
		{
			this.type = type;
			this.name = name;
		}

		public
			Stream GetLayoutData()
		{
			var
				asm =  this.type.Assembly;
			// Given type Foo and no name, the search target is Foo.xml.
			var
				rn =  "{0}.xml".Fmt(this.name ?? this.type.Name);

			foreach (var n in asm.GetManifestResourceNames())
			{
				// Case-insensitive suffix match: My.App.Foo.xml matches Foo.xml, and so would
				// BarFoo.xml; the first match wins, and null is returned when none matches.
				if (n.EndsWith(rn, StringComparison.CurrentCultureIgnoreCase))
				{
					return  asm.GetManifestResourceStream(n);
				}
			} //:foreach

			return  null;
		} //:Stream GetLayoutData
	} //:class LayoutDataProvider
}
