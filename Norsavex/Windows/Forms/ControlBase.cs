/*
 * Abstract WinForms control base that adds a cached layout size, separate font family, size and
 * style overrides, a tracking tooltip, a local service container, attached-property storage and
 * bindings on top of Control. The font overrides are stored apart from the inherited Font and
 * merged by UpdateFont, which owns any derived Font it creates. Subclasses compute their layout
 * size in CalculateLayoutSize; the result is cached, reported as empty while collapsed, and pushed
 * to LayoutSizeChanged listeners and to the content panel information. Mouse overrides are sealed
 * so the tooltip can be hidden first; they then forward to virtual Impl methods, which are what
 * subclasses override. BeginInit and EndInit bracket batched setup by suspending layout and
 * recomputing the layout size at the end.
 */
namespace Norsavex.Windows.Forms
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Security.Permissions;
	using System.Windows.Forms;
	using Norsavex.ComponentModel;
	using Norsavex.Drawing;
	using static Norsavex.NativeMethods;

	public abstract class ControlBase : Control, IServiceProvider, ILayoutControl, ISupportInitialize, IContentPanelInformationProvider, IControl, IAttachableObject, IToolTipWindowOwner
	{
		/// <summary>
		/// Placement request for a tooltip. With both parts null (Auto) the tip follows the mouse,
		/// a point is in client coordinates, and a rectangle plus Over places the tip below the
		/// client rectangle, or above it. The accessors throw InvalidOperationException when the
		/// matching part was not supplied, so callers test IsAuto and HasPoint first.
		/// </summary>
		private readonly struct ShowHint
		{
			/// <summary>
			/// The default value has every field null, which is exactly the state IsAuto tests for.
			/// </summary>
			public static readonly ShowHint Auto;

			private readonly Point? point;
			private readonly Rectangle? rectangle;
			private readonly bool? over;

			public ShowHint(Point point)
			{
				this.point = point;
				rectangle = null;
				over = null;
			}

			public ShowHint(Rectangle rectangle, bool over)
			{
				point = null;
				this.rectangle = rectangle;
				this.over = over;
			}

			/// <summary>
			/// A rectangle hint leaves point null, so the rectangle alone decides that the hint is
			/// not Auto.
			/// </summary>
			public Boolean IsAuto
			{
				get
				{
					return !point.HasValue && !rectangle.HasValue;
				}
			}

			public Boolean HasPoint
			{
				get
				{
					return point.HasValue;
				}
			}

			public Point Point
			{
				get
				{
					if (!point.HasValue)
						throw new InvalidOperationException();
					return point.Value;
				}
			}

			public Rectangle Rectangle
			{
				get
				{
					if (!rectangle.HasValue)
						throw new InvalidOperationException();
					return rectangle.Value;
				}
			}

			public Boolean Over
			{
				get
				{
					if (!over.HasValue)
						throw new InvalidOperationException();
					return over.Value;
				}
			}
		}

		private const Visibility VisibilityDefault = Visibility.Visible;

		/// <summary>
		/// Keys into the Control.Events handler list; add, remove and raise must all use the same
		/// key object for a given event.
		/// </summary>
		private static readonly EventKey VisibilityChangedKey = new EventKey(nameof(VisibilityChanged));
		private static readonly EventKey FontFamilyChangedKey = new EventKey(nameof(FontFamilyChanged));
		private static readonly EventKey FontSizeChangedKey = new EventKey(nameof(FontSizeChanged));
		private static readonly EventKey FontStyleChangedKey = new EventKey(nameof(FontStyleChanged));

		/// <summary>
		/// Created once in the constructor through the virtual CreateBindingCollection and also
		/// registered as the IBindingCollection service.
		/// </summary>
		private readonly IBindingCollection bindings;

		/// <summary>
		/// Last result of CalculateLayoutSize; LayoutSize reports it only while the control is not
		/// collapsed.
		/// </summary>
		private Size layoutSize;

		private Boolean initializing;

		/// <summary>
		/// Explicit font overrides, where null means the part is taken from the inherited Font;
		/// together with that Font they decide what UpdateFont builds.
		/// </summary>
		private FontFamily fontFamily;
		private FontStyle? fontStyle;
		private Single? fontSize;
		/// <summary>
		/// Font created by TransformFont and owned by this control; it is disposed when UpdateFont
		/// replaces it or in Dispose.
		/// </summary>
		private Font font;

		/// <summary>
		/// Nesting counter for LockUpdateLayoutSize; UpdateLayoutSize does nothing while it is
		/// above zero.
		/// </summary>
		private Int32 layoutSizeLocked;
		/// <summary>
		/// True only while the Font setter runs, so subclasses can tell a direct Font assignment
		/// from one made through the separate font properties.
		/// </summary>
		private Boolean fontChanging;
		/// <summary>
		/// Set while SetCaptureValue changes Capture for the tooltip, so the resulting
		/// capture-changed notification does not hide the tip it is serving.
		/// </summary>
		private Boolean lockMouseCapture;

		private Visibility visibility;

		private readonly ServiceProviderImpl serviceProvider;
		private readonly AttachedPropertyStore store;

		/// <summary>
		/// Created lazily by QueryInformation; once it exists, its MinimumSize follows every layout
		/// size change.
		/// </summary>
		private ContentPanelInformation contentPanelInformation;
		/// <summary>
		/// Created lazily through the ToolTip property on the first show; HideToolTip and the
		/// handle events test it for null, so they never create it.
		/// </summary>
		private ToolTipWindow toolTip;

		protected abstract LayoutItemType LayoutItemType
		{ get; }

		public static Color DisabledColor
		{
			get
			{
				return Colors.Disabled;
			}
		}

		public static Color DefaultColor
		{
			get
			{
				return Colors.Default;
			}
		}

		public static Brush DisabledBrushes
		{
			get
			{
				return ControlBrushes.Disabled;
			}
		}

		public static Brush DefaultBrushes
		{
			get
			{
				return ControlBrushes.Default;
			}
		}

		/// <summary>
		/// Services are registered here so GetService finds the binding collection and this
		/// provider from the start; the virtual CreateBindingCollection therefore runs before any
		/// derived constructor body.
		/// </summary>
		protected ControlBase()
			: base()
		{
			serviceProvider = new ServiceProviderImpl();
			store = new AttachedPropertyStore(this);

			visibility = Visibility.Visible;

			ColumnSpan = 1;
			RowSpan = 1;

			LayoutSizeStrategy = LayoutSizeStrategy.Auto;

			AddService(bindings = CreateBindingCollection(), typeof(IBindingCollection));
			AddService(this, typeof(IContentPanelInformationProvider));
		}

		[DefaultValue(Visibility.Visible)]
		public Visibility Visibility
		{
			get
			{
				return visibility;
			}
			set
			{
				// Undefined enum values are rejected before any state changes.
				if (!Enum.IsDefined(typeof(Visibility), value))
					throw new InvalidEnumArgumentException();
				if (visibility != value)
				{
					Visibility oldVisibility = visibility;
					visibility = value;
					// Only Visible keeps the window shown; Hidden and Collapsed both hide it.
					Visible = Visibility.Visible == value;
					OnVisibilityChanged(EventArgs.Empty);
					// Only Collapsed changes what LayoutSize reports, so Visible to Hidden raises
					// no layout event, while Hidden to Collapsed or Collapsed to Visible does.
					if (Visibility.Collapsed == oldVisibility
						|| Visibility.Collapsed == value)
						OnLayoutSizeChanged(EventArgs.Empty);
				}
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(null)]
		public IKeyboardConsumer KeyboardConsumer
		{ get; set; }

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(null)]
		public Object KeyboardConsumerParameter
		{ get; set; }

		[TypeConverter(typeof(FontFamilyConverter))]
		public FontFamily FontFamily
		{
			get
			{
				// With no stored family the current Font decides, so the setter compares against
				// the effective value, and assigning the family already in use stores nothing and
				// raises no event.
				return fontFamily ?? Font.FontFamily;
			}
			set
			{
				if (Object.Equals(FontFamily, value))
					return;
				fontFamily = value;
				UpdateFont();
				OnFontFamilyChanged(EventArgs.Empty);
			}
		}

		public FontStyle FontStyle
		{
			get
			{
				return fontStyle ?? Font.Style;
			}
			set
			{
				if (FontStyle == value)
					return;
				fontStyle = value;
				UpdateFont();
				OnFontStyleChanged(EventArgs.Empty);
			}
		}

		public Single FontSize
		{
			get
			{
				return fontSize ?? Font.SizeInPoints;
			}
			set
			{
				// Comparing against Single.Epsilon skips only an exact match; an explicit zero is
				// stored, but GetFontSize later replaces it with the template size.
				if (Math.Abs(FontSize - value) < Single.Epsilon)
					return;
				fontSize = value;
				UpdateFont();
				OnFontSizeChanged(EventArgs.Empty);
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public sealed override Size MaximumSize
		{
			get
			{
				return base.MaximumSize;
			}
			set
			{
				base.MaximumSize = value;
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public sealed override Size MinimumSize
		{
			get
			{
				return base.MinimumSize;
			}
			set
			{
				base.MinimumSize = value;
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new Padding Margin
		{
			get
			{
				return base.Margin;
			}
			set
			{
				base.Margin = value;
			}
		}

		[Browsable(true)]
		[TypeConverter(typeof(PaddingConverter))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public new Padding Padding
		{
			get
			{
				return base.Padding;
			}
			set
			{
				base.Padding = value;
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new String AccessibleDescription
		{
			get
			{
				return base.AccessibleDescription;
			}
			set
			{
				base.AccessibleDescription = value;
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new String AccessibleName
		{
			get
			{
				return base.AccessibleName;
			}
			set
			{
				base.AccessibleName = value;
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new AccessibleRole AccessibleRole
		{
			get
			{
				return base.AccessibleRole;
			}
			set
			{
				base.AccessibleRole = value;
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Image BackgroundImage
		{
			get
			{
				return base.BackgroundImage;
			}
			set
			{
				base.BackgroundImage = value;
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override ImageLayout BackgroundImageLayout
		{
			get
			{
				return base.BackgroundImageLayout;
			}
			set
			{
				base.BackgroundImageLayout = value;
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new ImeMode ImeMode
		{
			get
			{
				return base.ImeMode;
			}
			set
			{
				base.ImeMode = value;
			}
		}

		/// <summary>
		/// Setting Font does not assign base.Font directly: the value becomes the template that
		/// UpdateFont lays the stored family, size and style overrides over. For example, with
		/// fontSize 12 stored, assigning a 9-point font still yields a 12-point font.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public sealed override Font Font
		{
			get
			{
				return base.Font;
			}
			set
			{
				// The flag is cleared in finally, so a failing UpdateFont cannot leave
				// FontChanging stuck at true.
				fontChanging = true;
				try
				{
					UpdateFont(value);
				}
				finally
				{
					fontChanging = false;
				}
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override RightToLeft RightToLeft
		{
			get
			{
				return base.RightToLeft;
			}
			set
			{
				base.RightToLeft = value;
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new Object Tag
		{
			get
			{
				return base.Tag;
			}
			set
			{
				base.Tag = value;
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new Boolean Visible
		{
			get
			{
				return base.Visible;
			}
			set
			{
				base.Visible = value;
			}
		}

		protected Boolean Initializing
		{
			get
			{
				return initializing;
			}
		}

		protected override Padding DefaultMargin
		{
			get
			{
				return Padding.Empty;
			}
		}

		protected override Padding DefaultPadding
		{
			get
			{
				return Padding.Empty;
			}
		}

		protected virtual Boolean IsContainer
		{
			get
			{
				return false;
			}
		}

		protected Boolean FontChanging
		{
			get
			{
				return fontChanging;
			}
		}

		protected Boolean HasToolTipMessage
		{
			get
			{
				// True only when the tooltip window exists and has a tool registered, which is the
				// state ShowToolTip leaves and HideToolTip clears.
				return null != toolTip && toolTip.HasCurrentTool;
			}
		}

		protected virtual Boolean ShouldCheckFormActive
		{
			get
			{
				// Subclasses may return false to show tooltips even when the containing form is
				// not the active form.
				return true;
			}
		}

		private ToolTipWindow ToolTip
		{
			get
			{
				// Lazily creates the tooltip window on first use; only ShowToolTip reads this
				// property.
				return toolTip ?? (toolTip = CreateToolTipWindow());
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public Boolean ShouldSerializeFont()
		{
			// Compares the current Font with the name, size and style the message box font would
			// have once the stored overrides replace its parts, and returns the negation of that
			// comparison.
			Font systemFont = SystemFonts.MessageBoxFont;
			Font font = Font;
			return !font.CompareTo((fontFamily ?? systemFont.FontFamily).Name,
				fontSize ?? systemFont.SizeInPoints,
				fontStyle ?? systemFont.Style);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetFont()
		{
			// Goes through the Font setter, so the stored overrides are applied again on top of
			// the system message box font.
			Font = SystemFonts.MessageBoxFont;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public Boolean ShouldSerializeFontFamily()
		{
			return null != fontFamily;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetFontFamily()
		{
			// The override is cleared before ResetFont, so the rebuilt font takes its family from
			// the message box font; the size and style resets below work the same way.
			fontFamily = null;
			ResetFont();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public Boolean ShouldSerializeFontStyle()
		{
			return fontStyle.HasValue;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetFontStyle()
		{
			fontStyle = null;
			ResetFont();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public Boolean ShouldSerializeFontSize()
		{
			return fontSize.HasValue;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetFontSize()
		{
			fontSize = null;
			ResetFont();
		}

		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
		[SecurityPermission(SecurityAction.InheritanceDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
		protected override Boolean ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Keys that the base processing does not handle are offered to the KeyboardConsumer,
			// so the consumer sees only keys that nothing earlier in the chain used.
			if (base.ProcessCmdKey(ref msg, keyData))
				return true;
			return TranslateAccelerator(keyData);
		}

		private Boolean TranslateAccelerator(Keys keyData)
		{
			IKeyboardConsumer consumer = KeyboardConsumer;
			// The consumer is read once into a local so the check and the call use the same
			// instance; subclasses can veto the call through CanTranslateAccelerator.
			return CanTranslateAccelerator(consumer) && consumer.TranslateAccelerator(keyData, KeyboardConsumerParameter);
		}

		protected void AddService(Object service, Type type)
		{
			serviceProvider.AddService(service, type);
		}

		protected void RemoveService(Object service, Type type)
		{
			serviceProvider.RemoveService(service, type);
		}

		protected override void Dispose(Boolean disposing)
		{
			// Base disposal sits in finally, so it runs even if freeing the font or hiding the
			// tooltip throws.
			try
			{
				if (disposing)
				{
					// Only the font this control created in UpdateFont is disposed here; a
					// template font assigned from outside is not held in this field.
					if (null != font)
					{
						font.Dispose();
						font = null;
					}
					HideToolTip();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		protected TService GetService<TService>()
		{
			// The lookup result is cast directly, so a missing service yields null for a reference
			// type but throws for a value-type TService.
			return (TService)GetService(typeof(TService));
		}

		Object IServiceProvider.GetService(Type serviceType)
		{
			return GetService(serviceType);
		}

		protected override Object GetService(Type service)
		{
			// Services registered through AddService take precedence; only types not found there
			// fall through to the Control lookup.
			return serviceProvider.GetService(service) ?? base.GetService(service);
		}

		protected virtual IBindingCollection CreateBindingCollection()
		{
			return new BindingCollection();
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			// A tooltip created before this handle existed, or one surviving a handle recreation,
			// gets its own handle once this control's handle is ready.
			if (null != toolTip)
				toolTip.CreateHandle();
		}

		protected override void OnHandleDestroyed(EventArgs e)
		{
			// The tooltip handle is destroyed before the base handle goes.
			if (null != toolTip)
				toolTip.DestroyHandle();
			base.OnHandleDestroyed(e);
		}

		protected override void OnLeave(EventArgs e)
		{
			base.OnLeave(e);
			// Sync runs on the binding collection each time focus leaves the control.
			bindings.Sync();
		}

		/// <summary>
		/// Each mouse handler is sealed; subclasses override the matching Impl method, and each
		/// base Impl calls the Control handler so the public events still fire.
		/// </summary>
		protected sealed override void OnMouseEnter(EventArgs e)
		{
			OnMouseEnterImpl(e);
		}

		protected virtual void OnMouseEnterImpl(EventArgs e)
		{
			base.OnMouseEnter(e);
		}

		protected sealed override void OnMouseMove(MouseEventArgs e)
		{
			// While a tip is shown the control holds mouse capture, so moves can arrive from
			// outside the client area; those are treated as a leave, which hides the tip.
			if (HasToolTipMessage)
			{
				Rectangle rectangle = new Rectangle(Point.Empty, ClientSize);
				if (rectangle.Contains(e.Location))
					OnMouseMoveImpl(e);
				else
					OnMouseLeave(e);
			}
			else
				OnMouseMoveImpl(e);
		}

		protected virtual void OnMouseMoveImpl(MouseEventArgs e)
		{
			base.OnMouseMove(e);
		}

		protected sealed override void OnMouseHover(EventArgs e)
		{
			OnMouseHoverImpl(e);
		}

		protected virtual void OnMouseHoverImpl(EventArgs e)
		{
			base.OnMouseHover(e);
		}

		protected sealed override void OnMouseDown(MouseEventArgs e)
		{
			// Hiding the tooltip goes first, and capture is then set again if it is not held
			// before the press is handled.
			if (HasToolTipMessage)
			{
				HideToolTip();
				if (!Capture)
					Capture = true;
			}
			OnMouseDownImpl(e);
		}

		protected virtual void OnMouseDownImpl(MouseEventArgs e)
		{
			base.OnMouseDown(e);
		}

		protected sealed override void OnMouseWheel(MouseEventArgs e)
		{
			HideToolTip();
			OnMouseWheelImpl(e);
		}

		protected virtual void OnMouseWheelImpl(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
		}

		protected sealed override void OnMouseUp(MouseEventArgs e)
		{
			HideToolTip();
			OnMouseUpImpl(e);
		}

		protected virtual void OnMouseUpImpl(MouseEventArgs e)
		{
			base.OnMouseUp(e);
		}

		protected sealed override void OnMouseLeave(EventArgs e)
		{
			HideToolTip();
			OnMouseLeaveImpl(e);
		}

		protected virtual void OnMouseLeaveImpl(EventArgs e)
		{
			base.OnMouseLeave(e);
		}

		protected sealed override void OnMouseCaptureChanged(EventArgs e)
		{
			// Capture changes made by SetCaptureValue for the tooltip are ignored; any other
			// capture change hides the tip.
			if (!lockMouseCapture)
				HideToolTip();
			OnMouseCaptureChangedImpl(e);
		}

		protected virtual void OnMouseCaptureChangedImpl(EventArgs e)
		{
			base.OnMouseCaptureChanged(e);
		}

		protected sealed override void OnMouseClick(MouseEventArgs e)
		{
			HideToolTip();
			OnMouseClickImpl(e);
		}

		protected virtual void OnMouseClickImpl(MouseEventArgs e)
		{
			base.OnMouseClick(e);
		}

		protected sealed override void OnMouseDoubleClick(MouseEventArgs e)
		{
			HideToolTip();
			OnMouseDoubleClickImpl(e);
		}

		protected virtual void OnMouseDoubleClickImpl(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
		}

		protected virtual Size CalculateLayoutSize()
		{
			// Subclasses return their desired size here and UpdateLayoutSize caches it; the base
			// contributes an empty size.
			return Size.Empty;
		}

		/// <summary>
		/// Show and pop callbacks from the tooltip window: capture is taken when the tip shows and
		/// released when it pops, each through SetCaptureValue.
		/// </summary>
		void IToolTipWindowOwner.ProcessShow()
		{
			SetCaptureValue(true);
		}

		void IToolTipWindowOwner.ProcessPop()
		{
			SetCaptureValue(false);
		}

		protected virtual void BeginInitCore()
		{
			SuspendLayout();
		}

		protected virtual void EndInitCore()
		{
			// The layout size is recomputed before ResumeLayout(true), so the pending layout pass
			// sees the final size.
			UpdateLayoutSize();
			ResumeLayout(true);
		}

		protected Boolean IsBound(String name)
		{
			return null != bindings.Get(name);
		}

		protected Norsavex.ComponentModel.Binding GetBinding(String name)
		{
			return bindings.Get(name);
		}

		protected void LockUpdateLayoutSize()
		{
			// Locks nest, and each call needs one UnlockUpdateLayoutSize. For example, after two
			// locks, unlock(true) followed by unlock(false) brings the count to 0 without
			// recalculating, because only the last unlock's flag counts.
			layoutSizeLocked++;
		}

		protected void UnlockUpdateLayoutSize(Boolean updateLayoutSize)
		{
			// Unlocks past zero are ignored rather than driving the count negative.
			if (layoutSizeLocked > 0)
			{
				--layoutSizeLocked;
				if (0 == layoutSizeLocked && updateLayoutSize)
					UpdateLayoutSize();
			}
		}

		protected void UpdateLayoutSize(Boolean invalidate = false)
		{
			// Does nothing while locked; otherwise LayoutSizeChanged is raised only through the
			// setter, and only when the new size differs. The invalidate flag additionally
			// repaints.
			if (0 == layoutSizeLocked)
			{
				LayoutSize = CalculateLayoutSize();
				if (invalidate)
					Invalidate();
			}
		}

		protected virtual Boolean CanTranslateAccelerator(IKeyboardConsumer keyboardConsumer)
		{
			return null != keyboardConsumer;
		}

		public void UpdateControlBounds(Int32 x, Int32 y, Int32 width, Int32 height)
		{
			// Only the coordinates that differ go into the mask, and SetBounds is skipped entirely
			// when nothing changed. For example, bounds (0,0,100,20) with a call of (0,0,120,20)
			// passes only Width.
			BoundsSpecified specified = BoundsSpecified.None;
			Rectangle bounds = Bounds;
			if (bounds.X != x)
				specified |= BoundsSpecified.X;
			if (bounds.Y != y)
				specified |= BoundsSpecified.Y;
			if (bounds.Width != width)
				specified |= BoundsSpecified.Width;
			if (bounds.Height != height)
				specified |= BoundsSpecified.Height;
			if (BoundsSpecified.None == specified)
				return;
			SetBounds(x, y, width, height, specified);
		}

		LayoutItemType ILayoutControl.LayoutItemType
		{
			get
			{
				return LayoutItemType;
			}
		}

		public Size LayoutSize
		{
			get
			{
				// A collapsed control reports Size.Empty but keeps the stored size, so leaving
				// Collapsed restores the previous size without a recalculation.
				if (Visibility.Collapsed == Visibility)
					return Size.Empty;
				return layoutSize;
			}
			private set
			{
				if (layoutSize == value)
					return;
				layoutSize = value;
				// While collapsed the reported size stays empty, so a change to the stored size
				// raises no event.
				if (Visibility.Collapsed != Visibility)
					OnLayoutSizeChanged(EventArgs.Empty);
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public LayoutRule LayoutRule
		{ get; set; }

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public LayoutSizeStrategy LayoutSizeStrategy
		{ get; set; }

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Int32 Column
		{ get; set; }

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Int32 Row
		{ get; set; }

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Int32 ColumnSpan
		{ get; set; }

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Int32 RowSpan
		{ get; set; }

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public VerticalAlignment VerticalAlignment
		{ get; set; }

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public HorizontalAlignment HorizontalAlignment
		{ get; set; }

		public event EventHandler VisibilityChanged
		{
			add
			{
				AddEventHandler(VisibilityChangedKey, value);
			}
			remove
			{
				RemoveEventHandler(VisibilityChangedKey, value);
			}
		}

		/// <summary>
		/// Stored under the shared LayoutEventKeys key rather than a key owned by this class.
		/// </summary>
		public event EventHandler LayoutSizeChanged
		{
			add
			{
				AddEventHandler(LayoutEventKeys.LayoutSizeChanged, value);
			}
			remove
			{
				RemoveEventHandler(LayoutEventKeys.LayoutSizeChanged, value);
			}
		}

		public event EventHandler FontFamilyChanged
		{
			add
			{
				AddEventHandler(FontFamilyChangedKey, value);
			}
			remove
			{
				RemoveEventHandler(FontFamilyChangedKey, value);
			}
		}

		public event EventHandler FontSizeChanged
		{
			add
			{
				AddEventHandler(FontSizeChangedKey, value);
			}
			remove
			{
				RemoveEventHandler(FontSizeChangedKey, value);
			}
		}

		public event EventHandler FontStyleChanged
		{
			add
			{
				AddEventHandler(FontStyleChangedKey, value);
			}
			remove
			{
				RemoveEventHandler(FontStyleChangedKey, value);
			}
		}

		protected virtual void OnLayoutSizeChanged(EventArgs e)
		{
			// The event is raised first; the reported size, which is empty when collapsed, is then
			// copied into the content panel information's MinimumSize, but only after
			// QueryInformation has created it.
			RaiseEvent(LayoutEventKeys.LayoutSizeChanged, e);
			Size size = LayoutSize;
			if (null != contentPanelInformation)
				contentPanelInformation.MinimumSize = size;
		}

		protected void AddEventHandler(EventKey key, Delegate value)
		{
			Events.AddHandler(key, value);
		}

		protected void RemoveEventHandler(EventKey key, Delegate value)
		{
			Events.RemoveHandler(key, value);
		}

		/// <summary>
		/// Does nothing when no handler is stored; handlers under the key must be plain
		/// EventHandler delegates, since this is the type the stored delegate is cast to.
		/// </summary>
		protected void RaiseEvent(EventKey key, EventArgs e)
		{
			((EventHandler)Events[key])?.Invoke(this, e);
		}

		/// <summary>
		/// Same lookup, with the stored delegate cast to EventHandler of the given argument type.
		/// </summary>
		protected void RaiseEvent<TEventArgs>(EventKey key, TEventArgs e)
			where TEventArgs : EventArgs
		{
			((EventHandler<TEventArgs>)Events[key])?.Invoke(this, e);
		}

		/// <summary>
		/// Raises the change under the property's own EventKey; being virtual, it lets subclasses
		/// intercept attached property changes.
		/// </summary>
		protected virtual void RaiseAttachedEvent(AttachedPropertyChangedEventArgs e)
		{
			RaiseEvent(e.Property.EventKey, e);
		}

		protected void UpdateFont(Font baseFont = null)
		{
			// The template is the given font or else the current Font. When TransformFont finds
			// nothing to change it returns null, and the template itself is assigned.
			Font @base = baseFont ?? Font;
			Font transform = TransformFont(@base);
			Font final = transform ?? @base;
			try
			{
				base.Font = final;
			}
			finally
			{
				// Ownership bookkeeping runs even if the assignment throws: a transform equal to
				// the font already held is disposed and the held one kept; otherwise the old owned
				// font is released and the new transform, which may be null, is kept.
				if (Object.Equals(transform, font))
				{
					if (null != transform)
						transform.Dispose();
				}
				else
				{
					// The using block disposes the previously owned font once the field has
					// switched to the new transform.
					using (font)
					{
						font = transform;
					}
				}
			}
		}

		private Font TransformFont(Font template)
		{
			// Returns null when every stored override is absent or already matches the template;
			// otherwise it builds a new point-sized Font that mixes overrides with template parts.
			// For example, a 9-point regular template with only fontSize 12 stored gives a new
			// 12-point regular font in the template's family.
			if (null == fontFamily
				|| fontFamily.Equals(template.FontFamily))
			{
				if (null == fontSize || fontSize == template.SizeInPoints)
				{
					if (null == fontStyle || fontStyle == template.Style)
						return null;
				}
			}
			return new Font(fontFamily ?? template.FontFamily, GetFontSize(fontSize, template.SizeInPoints), fontStyle ?? template.Style, GraphicsUnit.Point);
		}

		private static Single GetFontSize(Single? size, Single templateSize)
		{
			Single result = size ?? templateSize;
			// A zero size falls back to the template size; for example, fontSize 0 with a 9-point
			// template yields 9.
			if (Math.Abs(result) < Single.Epsilon)
				return templateSize;
			return result;
		}

		protected void ShowToolTip(String tip)
		{
			ShowToolTip(tip, ShowHint.Auto);
		}

		protected void ShowToolTip(String tip, Point point)
		{
			ShowToolTip(tip, new ShowHint(point));
		}

		protected void ShowToolTip(String tip, Rectangle rectangle, Boolean over = false)
		{
			ShowToolTip(tip, new ShowHint(rectangle, over));
		}

		private void ShowToolTip(String tip, ShowHint hint)
		{
			// Any tip already shown is hidden first, and nothing is shown while a mouse button is
			// down or, when ShouldCheckFormActive holds, while the containing form is not active.
			HideToolTip();
			if (MouseButtons.None != MouseButtons)
				return;
			if (ShouldCheckFormActive && !CheckFormActive())
				return;
			ToolTipWindow window = ToolTip;
			window.Add(CreateToolInfo(tip));
			// A text-less ToolInfo for the same handle identifies the tool just added, for the
			// measuring and tracking calls.
			ToolInfo info = CreateToolInfo();
			Size preferredSize = window.GetWindowRect().Size;
			// The bubble size is used when OsHelper.IsVistaOrLater holds, otherwise the window
			// rectangle size.
			Size size = OsHelper.IsVistaOrLater ? window.GetBubbleSize(info) : preferredSize;
			window.TrackPosition = CalculateToolTipPoint(hint, size);
			window.TrackActivate(true, info);
			// After activation the tip is measured again and repositioned with the new size, so
			// the final placement uses the size reported once tracking is active.
			size = OsHelper.IsVistaOrLater ? window.GetBubbleSize(info) : window.GetWindowRect().Size;
			window.TrackPosition = CalculateToolTipPoint(hint, size);
		}

		private Boolean CheckFormActive()
		{
			Form form = FindForm();
			return null != form && Object.Equals(Form.ActiveForm, form);
		}

		private Point CalculateToolTipPoint(ShowHint hint, Size tipSize)
		{
			// Auto uses the screen mouse position and a point hint is converted from client to
			// screen; both are then only clamped to the working area.
			if (hint.IsAuto || hint.HasPoint)
				return CoerceToolTipPoint(hint.IsAuto ? MousePosition : PointToScreen(hint.Point), tipSize);
			// A rectangle hint anchors the tip at the rectangle's left edge, below it, or above it
			// when Over is set.
			Rectangle rect = RectangleToScreen(hint.Rectangle);
			Point point = CoerceToolTipPoint(new Point(rect.X, hint.Over ? rect.Top - tipSize.Height : rect.Bottom), tipSize);
			// If clamping pushed the tip back onto the rectangle's rows it is moved above instead.
			// Example: a rectangle spanning y 1000 to 1020 with a working-area bottom of 1040 and
			// a 30-high tip: placing it below gives 1020, which is clamped to 1010 inside the
			// rectangle, so the tip goes to 1000 - 30 = 970.
			if (rect.Y <= point.Y && point.Y < rect.Bottom)
				point = CoerceToolTipPoint(new Point(rect.X, rect.Y - tipSize.Height), tipSize);
			return point;
		}

		private static Point CoerceToolTipPoint(Point point, Size tipSize)
		{
			// Only the right and bottom edges are clamped, against the working area of the screen
			// containing the point; a point left of or above that area comes back unchanged.
			Rectangle rect = Screen.FromPoint(point).WorkingArea;
			if (point.X + tipSize.Width > rect.Right)
				point.X = rect.Right - tipSize.Width;
			if (point.Y + tipSize.Height > rect.Bottom)
				point.Y = rect.Bottom - tipSize.Height;
			return point;
		}

		protected void HideToolTip()
		{
			// Does nothing when no tool is registered, so callers invoke it unconditionally;
			// otherwise tracking is stopped before the tool is deleted.
			if (HasToolTipMessage)
			{
				ToolInfo current = CreateToolInfo();
				toolTip.TrackActivate(false, current);
				toolTip.Delete(current);
			}
		}

		/// <summary>
		/// Read only when the tooltip window is first created, so overriding it affects only that
		/// creation.
		/// </summary>
		protected virtual ToolTipWindowStyle CreateToolTipWindowStyle()
		{
			return new ToolTipWindowStyle
			{
				AlwaysTip = true,
				NoAnimate = true,
				NoFade = true,
				NoPrefix = true
			};
		}

		protected virtual void OnVisibilityChanged(EventArgs e)
		{
			RaiseEvent(VisibilityChangedKey, e);
		}

		protected virtual void OnFontFamilyChanged(EventArgs e)
		{
			RaiseEvent(FontFamilyChangedKey, e);
		}

		protected virtual void OnFontSizeChanged(EventArgs e)
		{
			RaiseEvent(FontSizeChangedKey, e);
		}

		protected virtual void OnFontStyleChanged(EventArgs e)
		{
			RaiseEvent(FontStyleChangedKey, e);
		}

		Boolean IControl.IsContainer
		{
			get
			{
				return IsContainer;
			}
		}

		/// <summary>
		/// Should not be used outside this class. It is the same as SupportsTransparentBackColor proptected property at the Control level.
		/// </summary>
		Boolean IControl.SupportTransparentBackColor
		{
			get
			{
				return GetStyle(ControlStyles.SupportsTransparentBackColor);
			}
		}

		Color IControl.BackColor
		{
			get
			{
				return base.BackColor;
			}
			set
			{
				base.BackColor = value;
			}
		}

		private ToolTipWindow CreateToolTipWindow()
		{
			// The window is created with this control as owner and activated at once.
			ToolTipWindow window = ToolTipWindow.Create(this, CreateToolTipWindowStyle());
			window.Active = true;
			return window;
		}

		private ToolInfo CreateToolInfo(String tip = null)
		{
			// The tool uses this control's handle as both window and id, so reading Handle here
			// creates the handle if it does not exist yet; a null or empty tip gives the text-less
			// form used to identify the tool.
			IntPtr handle = Handle;
			return String.IsNullOrEmpty(tip)
				? new ToolInfo(
					handle,
					handle,
					ToolTipFlags.IdIsHwnd
					| ToolTipFlags.Subclass
					| ToolTipFlags.Track
					| ToolTipFlags.Absolute
					| ToolTipFlags.Transparent,
					null)
				: new ToolInfo(
					handle,
					handle,
					ToolTipFlags.IdIsHwnd
					| ToolTipFlags.Subclass
					| ToolTipFlags.Track
					| ToolTipFlags.Absolute
					| ToolTipFlags.Transparent,
					tip);
		}

		private void SetCaptureValue(Boolean value)
		{
			// The flag stays set during the Capture assignment so that OnMouseCaptureChanged,
			// raised during it, leaves the tooltip alone; finally clears it even on failure.
			lockMouseCapture = true;
			try
			{
				Capture = value;
			}
			finally
			{
				lockMouseCapture = false;
			}
		}

		/// <summary>
		/// Values live in the per-control store, while change listeners share Control.Events under
		/// the property's EventKey.
		/// </summary>
		Object IAttachableObject.GetValue(AttachedProperty property)
		{
			return store.GetValue(property);
		}

		void IAttachableObject.SetValue(AttachedProperty property, Object value)
		{
			store.SetValue(property, value);
		}

		void IAttachableObject.ResetValue(AttachedProperty property)
		{
			store.ResetValue(property);
		}

		Boolean IAttachableObject.IsDefaultValue(AttachedProperty property)
		{
			return store.IsDefaultValue(property);
		}

		void IAttachableObject.AddAttachedEventListener(AttachedProperty property, EventHandler handler)
		{
			AddEventHandler(property.EventKey, handler);
		}

		void IAttachableObject.RemoveAttachedEventListener(AttachedProperty property, EventHandler handler)
		{
			RemoveEventHandler(property.EventKey, handler);
		}

		void IAttachableObject.RaiseAttachedEvent(AttachedPropertyChangedEventArgs e)
		{
			RaiseAttachedEvent(e);
		}

		IWin32Window IToolTipWindowOwner.Window
		{
			get
			{
				return this;
			}
		}

		IContentPanelInformation IContentPanelInformationProvider.QueryInformation()
		{
			// Created on the first query with the current layout size; later changes reach it
			// through OnLayoutSizeChanged.
			return contentPanelInformation ?? (contentPanelInformation = new ContentPanelInformation(LayoutSize));
		}

		/// <summary>
		/// Initializing is set before BeginInitCore and cleared only after EndInitCore, so subclass
		/// hooks see it as true throughout. Calls are not counted, so nested pairs end
		/// initialization at the first EndInit.
		/// </summary>
		public void BeginInit()
		{
			initializing = true;
			BeginInitCore();
		}

		public void EndInit()
		{
			EndInitCore();
			initializing = false;
		}
	}
}
