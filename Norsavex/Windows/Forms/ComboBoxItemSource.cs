/*
 * Holds the state behind a combo box item: an enabled flag, the item list and the selected value,
 * each with its own change event, plus width and drop-down style settings. Items and Selected use
 * private keys local to this class, while Enabled reuses the shared key from
 * ItemSourcePropertyKeys.
 */
#region

using System;
using System.ComponentModel;
using System.Windows.Forms;
using Norsavex.ComponentModel;

#endregion


namespace Norsavex.Windows.Forms
{
	public
		class ComboBoxItemSource: ItemSource
	{
		/// <summary>
		/// Keys named after their properties; handlers added through ItemsChanged and
		/// SelectedChanged are stored and raised under them.
		/// </summary>
		private readonly static PropertyKey ItemsKey    = new PropertyKey(nameof(ComboBoxItemSource.Items), true);
		private readonly static PropertyKey SelectedKey = new PropertyKey(nameof(ComboBoxItemSource.Selected), true);

		/// <summary>
		/// These constants feed the DefaultValue attributes, and the constructor sets the same
		/// values, so a new instance matches its declared defaults.
		/// </summary>
		private const int                        DesiredWidthDefault = 100;
		private const ComboBoxStyle              DropDownStyleDefault = ComboBoxStyle.DropDownList;
		private const bool                       EnabledDefault = true;
		private		   bool                      enabled;
		private		   object                    items;
		private		   object                    selected;

		public ComboBoxItemSource()
		{
			// The enabled field is written directly, so construction raises no EnabledChanged.
			this.DesiredWidth = ComboBoxItemSource.DesiredWidthDefault;
			this.DropDownStyle = ComboBoxStyle.DropDownList;
			this.enabled = true;
		} //:ComboBoxItemSource()


		[DefaultValue(EnabledDefault)]
		[BindingMode(BindingMode.TwoWay)]
		[UpdateMode(UpdateMode.Auto)]
		public bool Enabled
		{
			get { return enabled; }
			set { AssignPropertyValue(ref enabled, value, Comparand.Compare, ItemSourcePropertyKeys.Enabled); }
		} //:bool Enabled


		public object Selected
		{
			get { return this.selected; }
			set { AssignPropertyValue(ref this.selected, value, Comparand.Compare, ComboBoxItemSource.SelectedKey); }
		} //:object Selected

		/// <summary>
		/// Typed as object, so any value is accepted here.
		/// </summary>
		public object Items
		{
			get { return items; }
			set { AssignPropertyValue(ref items, value, Comparand.Compare, ComboBoxItemSource.ItemsKey); }
		} //:object Items

		[DefaultValue(ComboBoxItemSource.DesiredWidthDefault)]
		public int DesiredWidth { get; set; }

		[DefaultValue(ComboBoxItemSource.DropDownStyleDefault)]
		public ComboBoxStyle DropDownStyle { get; set; }

		#region events
		
		public event EventHandler EnabledChanged
		{
			add    { AddHandler(ItemSourcePropertyKeys.Enabled, value); }
			remove { RemoveHandler(ItemSourcePropertyKeys.Enabled, value); }
		}
		
		public event EventHandler      SelectedChanged
		{
			add    { AddHandler(ComboBoxItemSource.SelectedKey, value); }
			remove { RemoveHandler(ComboBoxItemSource.SelectedKey, value); }
		}
		
		public event EventHandler      ItemsChanged
		{
			add    { AddHandler(ComboBoxItemSource.ItemsKey, value); }
			remove { RemoveHandler(ComboBoxItemSource.ItemsKey, value); }
		}
		#endregion
	}
}
