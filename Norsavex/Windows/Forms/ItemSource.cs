/*
 * Base for item sources: it adds Tag and SizeStrategy to the change-notification base and provides
 * AssignPropertyValue, the path that every setter in the subclasses shown uses.
 * ItemSourcePropertyKeys holds keys shared across subclasses, so one key serves Enabled on
 * buttons, drop buttons and combo boxes alike.
 */
#region

using System;
using Norsavex.ComponentModel;

#endregion


namespace Norsavex.Windows.Forms
{
	public 
		abstract class ItemSource: NotifyPropertyChangedImpl
	{
		private ToolStripItemSizeStrategy sizeStrategy;

		/// <summary>
		/// Plain auto property with no change event.
		/// </summary>
		public object                   Tag { get; set; }

		public ToolStripItemSizeStrategy SizeStrategy
		{
			get { return sizeStrategy; }
			set { AssignPropertyValue(ref sizeStrategy, value, Comparand.Compare, ItemSourcePropertyKeys.SizeStrategy); }
		} //:ToolStripItemSizeStrategy SizeStrategy


		/// <summary>
		/// Passes the field, new value and comparer to the base CompareExchange, and only when that
		/// returns true raises the handlers stored under key with EventArgs.Empty.
		/// </summary>
		protected 
			void AssignPropertyValue<TValue>(ref TValue field, TValue value, Func<TValue,TValue,bool> comparand, PropertyKey key)
		{
			if (CompareExchange(ref field, value, comparand, key))
			{
				Invoke(key, EventArgs.Empty);
			}
		} //TValue AssignPropertyValue

		#region events
		public event EventHandler SizeStrategyChanged
		{
			add { AddHandler(ItemSourcePropertyKeys.SizeStrategy, value); }
			remove { RemoveHandler(ItemSourcePropertyKeys.SizeStrategy, value); }
		}
		#endregion
	}

	public static class
	  ItemSourcePropertyKeys
	{
		/// <summary>
		/// Each key takes its property's name through nameof, so renaming the property renames the
		/// key.
		/// </summary>
		public readonly static PropertyKey SizeStrategy      = new PropertyKey(nameof(ItemSource.SizeStrategy),true);
		public readonly static PropertyKey DesiredWidth      = new PropertyKey(nameof(ButtonItemSource.DesiredWidth),true);
		public readonly static PropertyKey DisplayStyle      = new PropertyKey(nameof(ButtonItemSource.DisplayStyle), true);
		public readonly static PropertyKey Enabled           = new PropertyKey(nameof(ButtonItemSource.Enabled), true);
		public readonly static PropertyKey Image             = new PropertyKey(nameof(ButtonItemSource.Image), true);
		public readonly static PropertyKey IsChecked         = new PropertyKey(nameof(ButtonItemSource.IsChecked), true);
		public readonly static PropertyKey Overflow          = new PropertyKey(nameof(ButtonItemSource.Overflow), true);
		public readonly static PropertyKey Shortcut          = new PropertyKey(nameof(ButtonItemSource.Shortcut), true);
		public readonly static PropertyKey Text              = new PropertyKey(nameof(ButtonItemSource.Text), true);
		public readonly static PropertyKey TextImageRelation = new PropertyKey(nameof(ButtonItemSource.TextImageRelation), true);
	}
}
