/*
 * Carries the font and foreground color for drawing list view cells, along with an optional
 * appearance provider that can choose the color for each cell.
 */
#region

using System.Drawing;

#endregion


namespace Norsavex.Windows.Forms
{
	public 
		struct RenderListViewCellProps
	{
		private readonly Color                   foreColor;
				  /// <summary>
				  /// With no access modifier this field is private, like the others.
				  /// </summary>
				  readonly IListViewAppearanceProvider ap;
		private	readonly Font                    font;

		public RenderListViewCellProps(Font               font,
									   Color              foreColor,
									   IListViewAppearanceProvider                   listViewAppearanceProvider)
		{
			this.font = font;
			this.foreColor = foreColor;
			this.ap = listViewAppearanceProvider;
		} //:RenderListViewCellProps(..)

		public         Color ForeColor { get { return this.foreColor; } }
		public         Font  Font      { get { return this.font; } }

		public
			Color? GetItemCellForeColor(object obj, object cellValue)
		{
			// Falls back to ForeColor when there is no provider or it gives no color, so the
			// result always has a value.
			return this.ap?.GetItemCellForeColor(obj, cellValue) ?? ForeColor;
		}
	}
}
