/*
 * Describes a toolbar or menu button as data: text, image, shortcut, width, display and check
 * state, plus a click handler and an optional mouse handler. Each observable setter goes through
 * the base AssignPropertyValue with a shared key from ItemSourcePropertyKeys, and the matching
 * ...Changed event subscribes under that same key, so a listener hears only the property it chose.
 * Run calls the click handler behind an Enabled check, and ProcessMouseEvents passes mouse input
 * to the mouse handler when one was given. Both constructors write the backing fields directly, so
 * no change event fires while an instance is being built.
 */
#region

using System;
using System.Drawing;
using System.Windows.Forms;

#endregion


namespace Norsavex.Windows.Forms
{
	public sealed class
		ButtonItemSource
		:ItemSource
	{
		/// <summary>
		/// Click action that Run calls with this instance; it may be null, and then Run returns
		/// false.
		/// </summary>
		private readonly Func<ItemSource,bool>
			 handler;
		/// <summary>
		/// Means no fixed width was requested; it is also the starting value of desiredWidth.
		/// </summary>
		public const int  DesiredWidthAuto = -1;
		/// <summary>
		/// Only the text/image constructor sets this; the CommandKey constructor leaves it null, so
		/// ProcessMouseEvents does nothing for buttons built from a command key.
		/// </summary>
		private readonly Action<ButtonItemSource, MouseEventType, MouseEventArgs> mouseHandler;

		private int desiredWidth                = DesiredWidthAuto;
		private ToolStripItemDisplayStyle displayStyle = ToolStripItemDisplayStyle.Image;
		private bool enabled                    = true;
		private bool isChecked                  = false;
		private Image image;
		private ToolStripItemOverflow       overflow     = ToolStripItemOverflow.AsNeeded;
		private        Keys                 shortcut     = Keys.None;
		private string text;
		private TextImageRelation           textImageRelation = TextImageRelation.ImageBeforeText;

		/// <summary>
		/// Takes the image, shortcut, shortcut display string and text from the command key, but no
		/// mouse handler.
		/// </summary>
		public ButtonItemSource(CommandKey commandKey, Func<ItemSource,bool>  handler, IButtonItemRenderer renderer = null)
		{
			this.handler = handler;
			this.image = commandKey.Image;
			this.shortcut = commandKey.Shortcut;
			this.ShortcutString = commandKey.ShortcutString;
			this.text = commandKey.Text;
			this.CustomRenderer = renderer;
		}

		/// <summary>
		/// ShortcutString is not set here and stays null, even when shortcut is not Keys.None.
		/// </summary>
		public ButtonItemSource(string text,
								Image image,
								Keys shortcut,
								Func<ItemSource,bool> handler, 
								Action<ButtonItemSource, MouseEventType, MouseEventArgs> mouseHandler=null, 
								IButtonItemRenderer renderer = null)
		{
			this.handler = handler;
			this.image = image;
			this.shortcut = shortcut;
			this.text = text;
			this.mouseHandler = mouseHandler;
			this.CustomRenderer = renderer;
		}

		/// <summary>
		/// Fixed at construction; null when no renderer was passed.
		/// </summary>
		public IButtonItemRenderer   CustomRenderer { get; private set; }
		
		public int   DesiredWidth
		{
			get { return desiredWidth; }
			// Like every setter below, this raises the handlers stored under its key only when the
			// base CompareExchange reports the assignment as a change.
			set { AssignPropertyValue(ref desiredWidth, value, Comparand.Compare, ItemSourcePropertyKeys.DesiredWidth); }
		}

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
			get { return this.image; }
			set { AssignPropertyValue(ref image, value, Comparand.Compare, ItemSourcePropertyKeys.Image); }
		} //Image Image

		public bool IsChecked
		{
			get { return this.isChecked; }
			set { AssignPropertyValue(ref isChecked, value, Comparand.Compare, ItemSourcePropertyKeys.IsChecked); }
		} //bool IsChecked


		public ToolStripItemOverflow Overflow
		{
			get { return this.overflow; }
			set { AssignPropertyValue(ref overflow, value, (o1, o2) => o1 == o2, ItemSourcePropertyKeys.Overflow); }
		} //ToolStripItemOverflow Overflow


		public Keys Shortcut
		{
			get { return this.shortcut; }
			set { AssignPropertyValue(ref shortcut, value, (k1, k2) => k1 == k2, ItemSourcePropertyKeys.Shortcut); }
		} //Keys Shortcut


		/// <summary>
		/// Plain auto property that bypasses AssignPropertyValue, so changing it raises no event
		/// and it has no ...Changed counterpart.
		/// </summary>
		public string ShortcutString { get; set; }

		public string Text
		{
			get { return text; }
			set { AssignPropertyValue(ref text, value, Comparand.Compare, ItemSourcePropertyKeys.Text); }
		} //string Text

		public TextImageRelation TextImageRelation
		{
			get { return this.textImageRelation; }
			set { AssignPropertyValue(ref textImageRelation, value, (tir1, tir2) => tir1 == tir2, ItemSourcePropertyKeys.TextImageRelation); }
		} //TextImageRelation TextImageRelation

		/// <summary>
		/// Short-circuits left to right: a disabled button or a missing handler yields false
		/// without calling anything, otherwise the handler's own result is returned. Example:
		/// Enabled true with a handler returning true gives true; with Enabled false the handler is
		/// never reached.
		/// </summary>
		public
			bool Run()
		{
			return  Enabled
				 && null != this.handler
				 && this.handler(this);
		} //:Boolean Run

		/// <summary>
		/// With no mouse handler the null-conditional call does nothing.
		/// </summary>
		public void ProcessMouseEvents(MouseEventType type, MouseEventArgs mea) 
		{
			this.mouseHandler?.Invoke(this, type, mea);
		} //:void ProcessMouseEvents

		#region events
		/// <summary>
		/// Registers under the same key the DesiredWidth setter raises; each event below pairs with
		/// its setter the same way.
		/// </summary>
		public event EventHandler DesiredWidthChanged
		{
			add    { AddHandler(ItemSourcePropertyKeys.DesiredWidth, value); }
			remove { RemoveHandler(ItemSourcePropertyKeys.DesiredWidth, value); }
		} //:event EventHandler DesiredWidthChanged
		
		public event EventHandler DisplayStyleChanged
		{
			add { AddHandler(ItemSourcePropertyKeys.DisplayStyle, value); }
			remove { RemoveHandler(ItemSourcePropertyKeys.DisplayStyle, value); }
		} //:event EventHandler DisplayStyleChanged
		
		public event EventHandler EnabledChanged
		{
			add    { AddHandler(ItemSourcePropertyKeys.Enabled, value); }
			remove { RemoveHandler(ItemSourcePropertyKeys.Enabled, value); }
		} //:event EventHandler EnabledChanged
		
		public event EventHandler ImageChanged
		{
			add { AddHandler(ItemSourcePropertyKeys.Image, value); }
			remove { RemoveHandler(ItemSourcePropertyKeys.Image, value); }
		} //:event EventHandler ImageChanged
		
		public event EventHandler IsCheckedChanged
		{
			add    { AddHandler(ItemSourcePropertyKeys.IsChecked, value); }
			remove { RemoveHandler(ItemSourcePropertyKeys.IsChecked, value); }
		} //:event EventHandler IsCheckedChanged
		
		public event EventHandler OverflowChanged
		{
			add    { AddHandler(ItemSourcePropertyKeys.Overflow, value); }
			remove { RemoveHandler(ItemSourcePropertyKeys.Overflow, value); }
		} //:event EventHandler OverflowChanged
		
		public event EventHandler ShortcutChanged
		{
			add    { AddHandler(ItemSourcePropertyKeys.Shortcut, value); }
			remove { RemoveHandler(ItemSourcePropertyKeys.Shortcut, value); }
		}//:event EventHandler ShortcutChanged
		
		public event EventHandler TextChanged
		{
			add    { AddHandler(ItemSourcePropertyKeys.Text, value); }
			remove { RemoveHandler(ItemSourcePropertyKeys.Text, value); }
		}//:event EventHandler TextChanged
		
		public event EventHandler TextImageRelationChanged
		{
			add    { AddHandler(ItemSourcePropertyKeys.TextImageRelation, value); }
			remove { RemoveHandler(ItemSourcePropertyKeys.TextImageRelation, value); }
		} //:event EventHandler TextImageRelationChanged
		#endregion
	}
}
