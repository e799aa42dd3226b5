/*
 * A Windows Forms base form that owns a private service container, builds its content from layout
 * markup into a root ItemGroup, and sizes itself from that layout. The constructor registers
 * services first, then InitializeLayout gives the layout stream to XamlSerializer.Deserialize with
 * the form as target, and children reach the layout element through the AddChild overloads.
 * UpdateLayoutSize turns the layout size into DesiredSize and MinimumSize, and WndProc feeds
 * DesiredSize to the system as the minimum tracking size. Keys not handled by the base form are
 * matched to command controllers. Closing is refused while calls marshalled through the
 * ISynchronizeInvoke service are still counted, and the last of those calls closes the form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq.Expressions;
using System.Security.Permissions;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.Layout;
using Norsavex.ComponentModel;
using Norsavex.Windows.Forms.Diagnostics;
using Norsavex.Xaml;

using Control = System.Windows.Forms.Control;
using Message = System.Windows.Forms.Message;

namespace Norsavex.Windows.Forms
{
	public class FormBase : Form, IControl, ILayoutOwner, ISupportInitialize, IAddChild<Item>, IAddChild, IAddChild<ILayoutControl>, IFindChildService, IServiceProvider, IAppearanceChangeListener, IAppearancable
	{
		/// <summary>
		/// Window message id checked in WndProc, where the minimum tracking size is overwritten
		/// with DesiredSize.
		/// </summary>
		const int WM_GETMINMAXINFO = 0x24;

		readonly ServiceProviderImpl serviceProvider;
		readonly ResourceProviderImpl resourceProvider;
		readonly CommandControllerManager commandControllerManager;
		readonly HintProviderImpl hintProvider;
		/// <summary>
		/// Null when the protected constructor gets layoutOwner false, in which case the
		/// LayoutEngine property returns the base engine.
		/// </summary>
		readonly System.Windows.Forms.Layout.LayoutEngine layoutEngine;
		readonly AppearanceImpl appearanceImpl;

		/// <summary>
		/// Created lazily by ForceCreateLayoutElement, so it stays null until InitializeLayout or
		/// one of the public AddChild overloads runs; FindChild and the parameterless
		/// UpdateLayoutSize handle the null case.
		/// </summary>
		ItemGroup layoutElement;
		bool isSizeable;
		/// <summary>
		/// True between BeginInit and EndInit; while set, UpdateLayoutSize also resizes a sizeable
		/// form.
		/// </summary>
		bool initializing;

		/// <summary>
		/// The tooltip is created on the first SetHint call, so a form that never sets a hint never
		/// allocates one.
		/// </summary>
		private class HintProviderImpl : IHintProvider, IDisposable
		{
			System.Windows.Forms.ToolTip toolTip;

			public void Dispose()
			{
				GC.SuppressFinalize(this);
				DisposeImpl();
			}

			public void SetHint(Control control, string hint)
			{
				if (toolTip == null)
					toolTip = new System.Windows.Forms.ToolTip();

				toolTip.SetToolTip(control, hint);
			}

			void DisposeImpl()
			{
				// using accepts a null field; the tooltip is disposed at the end of the block
				// after the field is cleared, so a later SetHint builds a new one.
				using (toolTip)
				{
					toolTip = null;
				}
			}
		}

		/// <summary>
		/// Counts calls marshalled to the form so that closing can wait for them; both counters are
		/// changed with Interlocked, and closeRequest only ever grows.
		/// </summary>
		private class SynchronizeInvokeImpl : ISynchronizeInvoke
		{
			readonly Form form;

			int invokeCount;
			int closeRequest;

			public SynchronizeInvokeImpl(Form form)
			{
				this.form = form;
			}

			public IAsyncResult BeginInvoke(Delegate method, object[] args)
			{
				// Once a close has been requested, nothing is queued and null is returned;
				// EndInvoke treats that null as a call that never ran.
				if (closeRequest == 0)
				{
					Interlocked.Increment(ref invokeCount);
					return this.form.BeginInvoke(method, args);
				}

				return null;
			}
			
			/// <summary>
			/// The call begun by BeginInvoke is uncounted before waiting for its result. If a close
			/// was requested meanwhile and no counted call remains, the form is closed after the
			/// result is taken.
			/// </summary>
			public object EndInvoke(IAsyncResult result)
			{
				if (result != null)
				{
					Interlocked.Decrement(ref invokeCount);
					try
					{
						return this.form.EndInvoke(result);
					}
					finally
					{
						// Example: two BeginInvoke calls are pending when the user closes, so
						// RequestClose sees a count of 2 and the close is cancelled; the first
						// EndInvoke leaves the count at 1, and the second brings it to 0, which
						// triggers Close again, and this time RequestClose returns true.
						if (invokeCount == 0 && closeRequest != 0)
							this.form.Invoke(new Action(this.form.Close));
					}
			}

				return null;
			}

			public object Invoke(Delegate method, object[] args)
			{
				if (closeRequest == 0)
				{
					Interlocked.Increment(ref invokeCount);
					try
			{
						return this.form.Invoke(method, args);
					}
					finally
					{
						// The decrement sits in finally, so a call that throws is still uncounted
						// and cannot block closing forever.
						Interlocked.Decrement(ref invokeCount);
						if (invokeCount == 0 && closeRequest != 0)
							this.form.Invoke(new Action(this.form.Close));
					}
				}

				return null;
			}

			public bool InvokeRequired
			{
				get
				{
					return this.form.InvokeRequired;
				}
			}

			/// <summary>
			/// Raises the close flag before reading the count, and returns true only when no
			/// counted call is in flight. From then on, BeginInvoke and Invoke run nothing and
			/// return null.
			/// </summary>
			public bool RequestClose()
			{
				Interlocked.Increment(ref closeRequest);
				return invokeCount == 0;
			}
		}

		/// <summary>
		/// Tells a font set by the appearance provider apart from one set on the form directly.
		/// While Apply assigns owner.Font, locked is above zero, so the resulting OnFontChanged
		/// does not record it. A font assigned any other way is stored in font and wins over the
		/// provider's font on every later Apply.
		/// </summary>
		class AppearanceImpl
		{
			readonly FormBase owner;

			int locked;
			Font font;

			public AppearanceImpl(FormBase owner)
			{
				this.owner = owner;
			}

			public void Apply()
			{
				++locked;
				try
			{
					var appearance = AppearanceProvider.GetAppearance(owner);
					owner.Font = font ?? appearance.Font;
				}
				finally
				{
					--locked;
				}
			}

			public void OverrideFont(Font value)
			{
				if (locked == 0)
					font = value;
			}
		}

		public FormBase()
			: this(null)
		{
		}

		public FormBase(ILayoutDataProvider layoutDataProvider) : this(layoutDataProvider, true)
		{
		}

		/// <summary>
		/// Services are registered before the layout is read, because InitializeLayout and the
		/// markup reach them through GetService. isSizeable is set directly, so the border style is
		/// left as the Form default. When layoutOwner is false, the base layout engine is used.
		/// </summary>
		protected FormBase(ILayoutDataProvider layoutDataProvider, bool layoutOwner)
		{
			this.serviceProvider = new ServiceProviderImpl();

			// Both binding context providers start with no source; AssignContext and its two
			// halves supply one later.
			this.serviceProvider.AddService(new BindingContextProviderImpl(null), typeof(IBindingContextProvider));
			this.serviceProvider.AddService(new EventBindingContextProviderImpl(null), typeof(IEventBindingContextProvider));

			// The manager builds controllers through the virtual CreateCommandControllerInstance,
			// so derived forms can change which controller type a key gets.
			this.serviceProvider.AddService(this.commandControllerManager = new CommandControllerManager(this.CreateCommandControllerInstance), typeof(ICommandControllerManager));
			this.serviceProvider.AddService(this.resourceProvider = new ResourceProviderImpl(), typeof(IResourceProvider));
			this.serviceProvider.AddService(new WindowSiteImpl(this), typeof(IWindowSite));

			this.serviceProvider.AddService(new SynchronizeInvokeImpl(this), typeof(ISynchronizeInvoke));
			this.serviceProvider.AddService(this, typeof(IFindChildService));
			this.serviceProvider.AddService(this.hintProvider = new HintProviderImpl(), typeof(IHintProvider));

			if (layoutOwner)
				this.layoutEngine = new LayoutEngine(this);

			this.appearanceImpl = new AppearanceImpl(this);
			// The appearance font is applied before any markup is read, so the deserialized layout
			// is built with the final font.
			this.ApplyAppearance();

			// Set on the field rather than the property, so OnIsSizeableChanged does not run and
			// the border style and boxes keep their Form defaults.
			isSizeable = true;

			if (layoutDataProvider != null)
				this.InitializeLayout(layoutDataProvider);
		}

		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[TypeConverter(typeof(PaddingConverter))]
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

		[DefaultValue(true)]
		public bool IsSizeable
		{
			get
			{
				return isSizeable;
			}
			set
			{
				if (isSizeable != value)
				{
					isSizeable = value;
					OnIsSizeableChanged();
				}
			}
		}

		/// <summary>
		/// Passed together with DesiredHeight to LayoutTools.CoerceSize in UpdateLayoutSize; the
		/// default is 0.
		/// </summary>
		[DefaultValue(0)]
		public int DesiredWidth
		{
			get;
			set;
		}

		[DefaultValue(0)]
		public int DesiredHeight
		{
			get;
			set;
		}

		public ResourceCollection Resources
		{
			get { return resourceProvider.Resources; }
		}

		/// <summary>
		/// Last size computed by UpdateLayoutSize, frame included; WndProc uses it as the minimum
		/// tracking size.
		/// </summary>
		protected Size DesiredSize
		{
			get;
			private set;
		}

		public override System.Windows.Forms.Layout.LayoutEngine LayoutEngine
		{
			get { return layoutEngine ?? base.LayoutEngine; }
		}

		protected override Padding DefaultPadding
		{
			get
			{
				return RulesStorage.RootPadding;
			}
		}

		protected Norsavex.ComponentModel.BindingContext DataBindingContext
		{
			get
			{
				return this.GetService<IBindingContextProvider>().BindingContext;
			}
		}

		protected EventBindingContext EventBindingContext
		{
			get
			{
				return this.GetService<IEventBindingContextProvider>().EventBindingContext;
			}
		}
		
		/// <summary>
		/// Handles only the None, FixedDialog and Sizable border styles; any other style throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		Size BorderSize
		{
			get
			{
				switch (this.FormBorderStyle)
				{
					case FormBorderStyle.None:
						return Size.Empty;
					case FormBorderStyle.FixedDialog:
						return SystemInformation.FixedFrameBorderSize;
					case FormBorderStyle.Sizable:
						return SystemInformation.FrameBorderSize;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		public Rectangle LayoutBounds
		{
			get { return this.ClientRectangle; }
		}

		public ItemGroup LayoutElement
		{
			get
			{
				return layoutElement;
			}
		}

		/// <summary>
		/// Uses the same object both as the default data binding source and as the event binding
		/// source.
		/// </summary>
		public void AssignContext(object obj)
		{
			AssignDataContext(obj);
			AssignEventContext(obj);
		}

		public void AssignDataContext(object obj)
		{
			DataBindingContext.AssignDefaultSource(obj);
		}

		public void AssignEventContext(object obj)
		{
			EventBindingContext.AssignSource(obj);
		}

		public TService GetService<TService>()
		{
			return (TService)this.GetService(typeof(TService));
		}

		public void AddService<TService>(object service)
		{
			this.serviceProvider.AddService(service, typeof(TService));
		}

		public void RemoveService<TService>(object service)
		{
			this.serviceProvider.RemoveService(service, typeof(TService));
		}

		protected virtual ItemGroup CreateLayoutElementInstance()
		{
			return new Stack(this, LayoutSizeStrategy.Star, StackOrientation.Vertical, Padding);
		}

		/// <summary>
		/// A DialogCommandKey gets a DialogCommandController that is given the form; every other
		/// key gets a plain CommandController bound to the data context.
		/// </summary>
		protected virtual CommandController CreateCommandControllerInstance(CommandKey key)
		{
			DialogCommandKey dialogKey = key as DialogCommandKey;
			if (dialogKey == null)
				return new CommandController(key, this.DataBindingContext);

			return new DialogCommandController(dialogKey, this, DataBindingContext);
		}

		protected ICommandController GetCommandController(CommandKey key)
		{
			return this.GetService<ICommandControllerManager>()[key];
		}

		protected override void Dispose(bool disposing)
		{
			// Unbinding and releasing resources and the tooltip happen in try, so base.Dispose
			// still runs if one of them throws.
			try
			{
				if (disposing)
				{
					DataBindingContext.UnbindAll(null, false);
					EventBindingContext.UnbindAll(null);
					this.resourceProvider.Dispose();
					this.hintProvider.Dispose();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		protected override void OnPaddingChanged(EventArgs e)
		{
			base.OnPaddingChanged(e);

			// Keeps the root layout element's padding equal to the form's padding; before the
			// element exists, the padding is read when CreateLayoutElementInstance builds it.
			if (layoutElement != null)
				layoutElement.Padding = Padding;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// The appearance listener is registered on Load and removed in OnFormClosed.
			AppearanceProvider.AddChangeListener(this);
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);
			// An earlier cancel is kept and short-circuits the check, so RequestClose runs only
			// when nothing else cancelled; if counted calls are in flight, the close is cancelled
			// and the last call to finish closes the form.
			e.Cancel = e.Cancel || !((SynchronizeInvokeImpl)this.GetService<ISynchronizeInvoke>()).RequestClose();
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			AppearanceProvider.RemoveChangeListener(this);

			base.OnFormClosed(e);
		}

		protected override void OnFontChanged(EventArgs e)
		{
			// Font can change while the base constructor runs, before appearanceImpl is assigned,
			// hence the null check.
			if (appearanceImpl != null)
				appearanceImpl.OverrideFont(Font);

			base.OnFontChanged(e);
		}

		protected override void OnInputLanguageChanged(InputLanguageChangedEventArgs e)
		{
			base.OnInputLanguageChanged(e);

			// Looks up the application-wide Norsavex.ServiceProvider, not this form's own
			// container.
			Norsavex.Core.IInputLanguageService inputLanguageService = Norsavex.ServiceProvider.GetService<Norsavex.Core.IInputLanguageService>();
			if (inputLanguageService != null)
			{
				inputLanguageService.Current = e.InputLanguage;
			}
		}

		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// The base handling wins; only unhandled keys go to a command controller, and the
			// result is true only when a controller is found and Run returns true.
			if (base.ProcessCmdKey(ref msg, keyData))
				return true;

			ICommandController controller;
			return this.commandControllerManager.TryFind(keyData, out controller) && controller.Run(null);
		}

		protected override unsafe void WndProc(ref Message m)
		{
			if (m.Msg == WM_GETMINMAXINFO && NativeMethods.HasWin32Api)
			{
				// The base procedure fills the structure first; only the minimum tracking size is
				// then replaced, converted from DesiredSize through Point.
				base.WndProc(ref m);

				NativeMethods.MinMaxInfo* mmi = (NativeMethods.MinMaxInfo*)m.LParam;
				mmi->MinTrackSize = (NativeMethods.WinPoint)(Point)this.DesiredSize;
			}
			else
				base.WndProc(ref m);
		}

		protected override sealed object GetService(Type service)
		{
			// Services registered on the form take precedence over those of the component's site.
			return this.serviceProvider.GetService(service) ?? base.GetService(service);
		}

		/// <summary>
		/// An Item is preferred; otherwise an ILayoutControl is accepted, and any other object
		/// throws InvalidOperationException.
		/// </summary>
		protected virtual void AddChildImpl(object child)
		{
			Item elementChild = child as Item;
			if (elementChild == null)
			{
				ILayoutControl controlChild = child as ILayoutControl;
				if (controlChild == null)
					throw new InvalidOperationException();

				AddChildImpl(controlChild);
			}
			else
				AddChildImpl(elementChild);
		}

		protected virtual void AddChildImpl(Item child)
		{
			this.LayoutElement.Add(child);
		}

		protected virtual void AddChildImpl(ILayoutControl child)
		{
			this.LayoutElement.Add(child);
		}

		protected void AddEventHandler(EventKey key, Delegate value)
		{
			this.Events.AddHandler(key, value);
		}

		protected void RemoveEventHandler(EventKey key, Delegate value)
		{
			this.Events.RemoveHandler(key, value);
		}

		/// <summary>
		/// The stored delegate is cast to EventHandler, so a handler of another delegate type under
		/// the same key makes this cast throw.
		/// </summary>
		protected void RaiseEvent(EventKey key, EventArgs e)
		{
			((EventHandler)this.Events[key])?.Invoke(this, e);
		}

		protected void RaiseEvent<TEventArgs>(EventKey key, TEventArgs e) where TEventArgs : EventArgs
		{
			((EventHandler<TEventArgs>)this.Events[key])?.Invoke(this, e);
		}

		protected virtual void ApplyAppearance()
		{
			appearanceImpl.Apply();
		}

		void OnIsSizeableChanged()
		{
			if (IsSizeable)
			{
				this.FormBorderStyle = FormBorderStyle.Sizable;
				this.MinimizeBox = true;
				this.MaximizeBox = true;

				// Clearing MaximumSize lets a form that becomes sizeable grow without limit; the
				// fixed branch leaves MaximumSize as it is.
				this.MaximumSize = Size.Empty;
			}
			else
			{
				this.FormBorderStyle = FormBorderStyle.FixedDialog;
				this.MinimizeBox = false;
				this.MaximizeBox = false;
			}

			// Recomputes the size, which for a non-sizeable form also sets Size.
			UpdateLayoutSize();
		}

		void PerformRootLayout()
		{
			PerformLayout(this, "PerformLayout");
		}

		void ForceCreateLayoutElement()
		{
			if (layoutElement == null)
				layoutElement = CreateLayoutElementInstance();
		}

		/// <summary>
		/// With no layout element the content size is Size.Empty, so the result is only the frame
		/// size after coercion.
		/// </summary>
		void UpdateLayoutSize()
		{
			((ILayoutOwner)this).UpdateLayoutSize(layoutElement == null ? Size.Empty : layoutElement.LayoutSize);
		}

		protected void InitializeLayout(ILayoutDataProvider provider)
		{
			Stream layoutStream = null;
			// The provider is reachable through GetService only while deserialization runs, and is
			// removed in finally even when it fails.
			AddService<ILayoutDataProvider>(provider);

			try
			{
				layoutStream = provider.GetLayoutData();
				if (layoutStream == null)
					throw new InvalidOperationException();

				this.ForceCreateLayoutElement();

				using (TextReader reader = new StreamReader(layoutStream))
				{
					// The reader now owns the stream; clearing the local stops the finally block
					// from disposing it a second time.
					layoutStream = null;

					XamlSerializer.Deserialize(reader, this, null);
				}

			}
			finally
			{
				RemoveService<ILayoutDataProvider>(provider);

				if (layoutStream != null)
					layoutStream.Dispose();
			}
		}

		/// <summary>
		/// Layout stays suspended while every control reapplies its appearance, then one root
		/// layout pass runs.
		/// </summary>
		void AppearanceChanged()
		{
			this.SuspendLayout();

			try
			{
				UpdateControlAppearance(this);
			}
			finally
			{
				this.ResumeLayout(false);

				PerformRootLayout();
			}
		}

		/// <summary>
		/// Depth-first, children before their parent; for the form itself Apply goes to
		/// ApplyAppearance.
		/// </summary>
		static void UpdateControlAppearance(Control control)
		{
			if (control != null && Tools.IsControlContainer(control))
			{
				foreach (Control childControl in control.Controls)
					UpdateControlAppearance(childControl);
			}

			IAppearancable controlAppearancable = control as IAppearancable;
			if (controlAppearancable == null)
				return;

			controlAppearancable.Apply();
		}

		public void AddLayoutControl(ILayoutControl layoutControl)
		{
			Tools.AddLayoutControl(this, layoutControl);
		}

		public void RemoveLayoutControl(ILayoutControl layoutControl)
		{
			Tools.RemoveLayoutControl(this, layoutControl);
		}

		/// <summary>
		/// Example: a layout size of 300x200 with a frame of 16x39 gives 316x239, which then goes
		/// through CoerceSize with DesiredWidth and DesiredHeight before becoming DesiredSize and
		/// MinimumSize.
		/// </summary>
		public void UpdateLayoutSize(Size size)
		{
			Size borderSize = Tools.CalculateFrameSize(this.FormBorderStyle);
			size += borderSize;

			size = LayoutTools.CoerceSize(size, this.DesiredWidth, this.DesiredHeight);

			DesiredSize = size;

			MinimumSize = size;

			// A sizeable form keeps the size the user gave it, except during initialization.
			if (!IsSizeable || initializing)
				Size = size;

			Tools.PerformRootLayout(this);
		}

		public virtual void BeginInit()
		{
			SuspendLayout();
			this.initializing = true;
		}

		public virtual void EndInit()
		{
			// The flag is cleared before recomputing, so the size set here applies to a sizeable
			// form only if it was already set while initializing.
			this.initializing = false;

			UpdateLayoutSize();

			ResumeLayout(false);

			PerformRootLayout();
		}

		public void AddChild(Item child)
		{
			this.ForceCreateLayoutElement();
			AddChildImpl(child);
		}

		public void AddChild(ILayoutControl child)
		{
			this.ForceCreateLayoutElement();
			AddChildImpl(child);
		}

		public void AddChild(object child)
		{
			this.ForceCreateLayoutElement();
			AddChildImpl(child);
		}

		/// <summary>
		/// Controls are searched first, recursively, and the first match is returned; otherwise the
		/// layout element is asked, and null means no match or no layout element.
		/// </summary>
		public object FindChild(string name)
		{
			{
				Control[] controls = this.Controls.Find(name, true);
				if (controls.Length != 0)
					return controls[0];
			}

			{
				IFindChildService findChildService = this.LayoutElement;
				if (findChildService != null)
					return findChildService.FindChild(name);
			}

			return null;
		}

		#region Name hiding

		object IServiceProvider.GetService(Type serviceType)
		{
			return GetService(serviceType);
		}

		void IAppearancable.Apply()
		{
			ApplyAppearance();
		}

		void IAppearanceChangeListener.Changed()
		{
			// Appearance changes can arrive from another thread, so the update is marshalled to
			// the form's thread.
			if (this.InvokeRequired)
				this.Invoke(new Action(AppearanceChanged));
			else
				AppearanceChanged();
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

		bool IControl.IsContainer
		{
			get
			{
				// The form always reports itself as a container, so it is walked when controls are
				// updated recursively.
				return true;
			}
		}

		bool IControl.SupportTransparentBackColor
		{
			get
			{
				return false;
			}
		}

		#endregion
	}
}
