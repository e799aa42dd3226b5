/*
 * Describes a drop-down button as data: text, image, display style, overflow and enabled state,
 * plus an observable list of child item sources shown under it. Its observable setters use the
 * base AssignPropertyValue with the shared ItemSourcePropertyKeys, and each ...Changed event
 * subscribes under the key its setter raises. Unlike ButtonItemSource it has no click handler,
 * shortcut, checked state or desired width.
 */
#region

using System;
using System.Drawing;
using System.Windows.Forms;

#endregion


namespace Norsavex.Windows.Forms
{
	public sealed class
		DropButtonItemSource
		:ItemSource
	{
		/// <summary>
		/// Built once in the constructor from the children argument and never replaced; the
		/// children are changed through this list rather than through a setter.
		/// </summary>
		private readonly Norsavex.Collections.Generic.ObservableList<ItemSource> items;
		
		private ToolStripItemDisplayStyle  displayStyle     = ToolStripItemDisplayStyle.Image;
		private bool                       enabled          = true;
		private Image                      image;
		private ToolStripItemOverflow      overflow         = ToolStripItemOverflow.AsNeeded;
		private string text;
		private TextImageRelation          textImageRelation = TextImageRelation.ImageBeforeText;

		/// <summary>
		/// children is a params array, so leaving it out passes an empty array. Fields are written
		/// directly, so no change events fire during construction.
		/// </summary>
		public DropButtonItemSource(string text, Image image, IButtonItemRenderer renderer, params ItemSource[] children)
		{
			this.items = new Norsavex.Collections.Generic.ObservableList<ItemSource>(children);
			this.image = image;
			this.text = text;
			CustomRenderer = renderer;
		} //:DropButtonItemSource(..)

		/// <summary>
		/// Only the image and text come from the command key; its shortcut is not used by this
		/// type.
		/// </summary>
		public DropButtonItemSource(CommandKey key, IButtonItemRenderer renderer, params ItemSource[] children)
		{
			this.items = new Norsavex.Collections.Generic.ObservableList<ItemSource>(children);
			this.image = key.Image;
			this.text  = key.Text;
			CustomRenderer = renderer;
		} //:DropButtonItemSource(..)

		/// <summary>
		/// Fixed at construction; may be null.
		/// </summary>
		public IButtonItemRenderer CustomRenderer { get; private set; }
		public ToolStripItemDisplayStyle DisplayStyle
		{
			get { return displayStyle; }
			set { AssignPropertyValue(ref displayStyle, value, (ds1, ds2) => ds1 == ds2, ItemSourcePropertyKeys.DisplayStyle); }
		} //ToolStripItemDisplayStyle DisplayStyle


		public bool Enabled
		{
			get { return enabled; }
			set { AssignPropertyValue(ref enabled, value, Comparand.Compare, ItemSourcePropertyKeys.Enabled); }
		} //bool Enabled


		public Image Image
		{
			get { return image; }
			set { AssignPropertyValue(ref image, value, Comparand.Compare, ItemSourcePropertyKeys.Image); }
		} //Image Image

		/// <summary>
		/// Always returns the list made by the constructor, which is why no change event is
		/// declared for it here.
		/// </summary>
		public Norsavex.Collections.Generic.ObservableList<ItemSource> Items{ get { return this.items; } }

		public ToolStripItemOverflow Overflow
		{
			get { return overflow; }
			set { AssignPropertyValue(ref overflow, value, (o1, o2) => o1 == o2, ItemSourcePropertyKeys.Overflow); }
		} //ToolStripItemOverflow Overflow

		public string Text
		{
			get { return text; }
			set { AssignPropertyValue(ref text, value, Comparand.Compare, ItemSourcePropertyKeys.Text); }
		} //string Text

		public TextImageRelation TextImageRelation
		{
			get { return textImageRelation; }
			set { AssignPropertyValue(ref textImageRelation, value, (tir1, tir2) => tir1 == tir2, ItemSourcePropertyKeys.TextImageRelation); }
		} //TextImageRelation TextImageRelation

		#region events
		/// <summary>
		/// Each event registers under the same key its setter passes to Invoke.
		/// </summary>
		public event EventHandler DisplayStyleChanged
		{
			add    { AddHandler(ItemSourcePropertyKeys.DisplayStyle, value); }
			remove { RemoveHandler(ItemSourcePropertyKeys.DisplayStyle, value); }
		} //:event EventHandler DisplayStyleChanged

		public event EventHandler EnabledChanged
		{
			add    { AddHandler(ItemSourcePropertyKeys.Enabled, value); }
			remove { RemoveHandler(ItemSourcePropertyKeys.Enabled, value); }
		}
		
		public event EventHandler ImageChanged
		{
			add    { AddHandler(ItemSourcePropertyKeys.Image, value); }
			remove { RemoveHandler(ItemSourcePropertyKeys.Image, value); }
		}
		
		public event EventHandler OverflowChanged
		{
			add    { AddHandler(ItemSourcePropertyKeys.Overflow, value); }
			remove { RemoveHandler(ItemSourcePropertyKeys.Overflow, value); }
		}
		
		public event EventHandler TextChanged
		{
			add    { AddHandler(ItemSourcePropertyKeys.Text, value); }
			remove { RemoveHandler(ItemSourcePropertyKeys.Text, value); }
		}
		
		public event EventHandler TextImageRelationChanged
		{
			add    { AddHandler(ItemSourcePropertyKeys.TextImageRelation, value); }
			remove { RemoveHandler(ItemSourcePropertyKeys.TextImageRelation, value); }
		} //:event EventHandler TextImageRelationChanged
		#endregion
	}
}
