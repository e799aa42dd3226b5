/*
 * Immutable description of a list view column: the member it shows, its caption, width and style,
 * and optional sort, filter and render behavior.
 */
#region


#endregion


namespace Norsavex.Windows.Forms
{
	public sealed class ListViewColumnPrototype
	{		
		/// <summary>
		/// member comes before caption. A null width or style is replaced by the type's Default
		/// value, so Width and Style always hold a value, while sortable, filterable and renderer
		/// stay null when omitted.
		/// </summary>
		public ListViewColumnPrototype(string member,
									   string caption, 
									   ListViewColumnWidth? width = null,
									   ListViewColumnStyle? style = null,
									   ISortable sortable=null, 
									   IFilterable filterable=null, 
									   IListViewColumnRenderer renderer=null)
		{
			this.caption = caption;
			this.member = member;
			this.width = width ?? ListViewColumnWidth.Default;
			this.style = style ?? ListViewColumnStyle.Default;
			this.sortable = sortable;
			this.filterable = filterable;
			this.renderer = renderer;
		} //:ListViewColumnPrototype(..)

		private readonly string caption;
		private readonly string member;

		private readonly ListViewColumnWidth width;
		private readonly ListViewColumnStyle style;


		private readonly ISortable sortable;
		private readonly IFilterable filterable;

		private readonly IListViewColumnRenderer renderer;
		
		public string Caption { get { return this.caption; } }
		public string Member  { get { return this.member; } }
		
		public ListViewColumnWidth Width { get { return this.width; } }
		public ListViewColumnStyle Style { get { return this.style; } }

		public ISortable   Sortable   { get { return this.sortable; } }
		public IFilterable Filterable { get { return this.filterable; } }


		public IListViewColumnRenderer Renderer { get { return this.renderer; } }
	}
}
