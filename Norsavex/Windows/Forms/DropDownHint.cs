/*
 * Immutable set of optional placement hints for a drop-down: bounds, location, padding, a minimum
 * width and whether a click on the owner leaves it open.
 */
#region

using System.Drawing;
using System.Windows.Forms;

#endregion


namespace Norsavex.Windows.Forms
{
	public struct
		DropDownHint
	{
		public
			DropDownHint(Rectangle? bounds = null, 
						 Point? location = null, 
						 Padding? padding = null, 
						 int minimumWidth = 0, 
						 bool noHideWhenClickOnOwner = false)
		{
			Bounds = bounds;
			Location = location;
			Padding = padding;
			MinimumWidth = minimumWidth;
			NoHideWhenClickOnOwner = noHideWhenClickOnOwner;
		} //:DropDownHint(..)


		public Point?   Location { get; }
		public Rectangle? Bounds { get; }
		public Padding? Padding { get; }
		public int      MinimumWidth { get; }
		public bool     NoHideWhenClickOnOwner { get; }

		/// <summary>
		/// All nullable members are null, MinimumWidth is 0 and NoHideWhenClickOnOwner is false.
		/// </summary>
		public static readonly
			DropDownHint
			Empty = new DropDownHint();
	}
}
