/*
 * Abstract container control that builds its content during construction by deserializing layout
 * data into itself. Children arriving through the IAddChild methods go into a vertical star-sized
 * stack, which is arranged over the client rectangle. The editor registers itself as the
 * binding-context, resource and command-controller provider for that content. Bindings therefore
 * resolve against the default source set by AssignSource, and command controllers share that same
 * binding context. Disposing unbinds every binding and disposes the resource provider.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Windows.Forms.Layout;
using Norsavex.Xaml;
using Norsavex.ComponentModel;
using BindingContext = Norsavex.ComponentModel.BindingContext;

namespace Norsavex.Windows.Forms
{
    public abstract class OptionEditor : ControlBase, IItem, ILayoutOwner, IAddChild<Item>, IAddChild, IAddChild<ILayoutControl>, IBindingContextProvider, IResourceProvider, ICommandControllerManager
    {
        protected OptionEditor(ILayoutDataProvider layoutDataProvider)
        {
            SetStyle(ControlStyles.Selectable, false);
            SetStyle(ControlStyles.ContainerControl, true);

            this.commandControllerManager = new CommandControllerManager(CreateCommandControllerInstance);
            this.itemGroup = new Stack(this, LayoutSizeStrategy.Star, StackOrientation.Vertical, Padding);
            this.Dock = DockStyle.Fill;
            // The layout's bindings, commands and resources find this editor through its services.
            AddService(this, typeof(IBindingContextProvider));
            AddService(this, typeof(IResourceProvider));
            AddService(this, typeof(ICommandControllerManager));
            // Runs last because children added during deserialization land in itemGroup and the
            // layout can reach the services registered above, so both must already exist.
            InitializeLayout(layoutDataProvider);
        }

        private readonly BindingContext bindingContext = new BindingContext();
        private readonly ResourceProviderImpl resourceProvider = new ResourceProviderImpl();
        private readonly CommandControllerManager commandControllerManager;
        private readonly ItemGroup itemGroup;
        private System.Windows.Forms.Layout.LayoutEngine layoutEngine;

        public ResourceCollection Resources { get { return resourceProvider.Resources; } }
        /// <summary>
        /// Created on first request and then reused; the field is typed as the WinForms base class
        /// that this override must return.
        /// </summary>
        public override System.Windows.Forms.Layout.LayoutEngine LayoutEngine { get { return layoutEngine ?? (layoutEngine = new LayoutEngine(this)); } }
        protected ILayoutOwner Owner { get { return this; } }
        protected ItemGroup LayoutElement { get { return itemGroup; } }
        protected sealed override LayoutItemType LayoutItemType { get { return LayoutItemType.Group; } }
        protected Rectangle LayoutBounds { get { return ClientRectangle; } }
        protected object Source { get { return bindingContext.DefaultSource; } }
        private IItem ParentInternal { get; set; }

        public void AssignSource(object source) { bindingContext.AssignDefaultSource(source); }

        /// <summary>
        /// Each controller the manager creates gets this editor's binding context, the same one
        /// that AssignSource updates.
        /// </summary>
        protected CommandController CreateCommandControllerInstance(CommandKey key) { return new CommandController(key, bindingContext); }

        protected sealed override void OnPaddingChanged(EventArgs e)
        {
            base.OnPaddingChanged(e);
            // Keeps the stack's padding equal to the control's own, which the constructor copies
            // in initially.
            itemGroup.Padding = Padding;
        }
        protected override void Dispose(bool disposing)
        {
            // The finally block makes sure base disposal still runs when unbinding or disposing
            // the resources throws.
            try
            {
                if (disposing)
                {
                    bindingContext.UnbindAll();
                    resourceProvider.Dispose();
                }
            }
            finally { base.Dispose(disposing); }
        }

        /// <summary>
        /// Throws InvalidOperationException when the provider returns no stream. Once the
        /// StreamReader exists it owns the stream, so the local is set to null to keep the finally
        /// block from disposing it a second time. If anything fails before that point, the finally
        /// block disposes the stream.
        /// </summary>
        private void InitializeLayout(ILayoutDataProvider provider)
        {
            Stream? stream = null;
            try
            {
                stream = provider.GetLayoutData();

                if (stream == null) { throw new InvalidOperationException(); }

                using (var reader = new StreamReader(stream))
                {
                    stream = null;

                    XamlSerializer.Deserialize(reader, this, null);
                }
            }
            finally { stream?.Dispose(); }
        }

        #region IItem
        ILayoutOwner IItem.Owner { get { return Owner; } }
        IItem IItem.Parent { get { return ParentInternal; } set { ParentInternal = value; } }
        /// <summary>
        /// Recomputes this editor's own layout size; Arrange then lays out the stack over
        /// LayoutBounds, the client rectangle, and does not use arrangeBounds.
        /// </summary>
        public void Measure()
        {
            this.UpdateLayoutSize(false);
        }
        public void Arrange(Rectangle arrangeBounds)
        {
            itemGroup.Arrange(LayoutBounds);
        }
        #endregion

        #region ILayoutOwner
        Rectangle ILayoutOwner.LayoutBounds => LayoutBounds;
        ItemGroup ILayoutOwner.LayoutElement => LayoutElement;
        /// <summary>
        /// Only Control instances are added to or removed from Controls; other layout controls are
        /// ignored. Layout is suspended around the change and resumed with false, so no layout pass
        /// is forced here.
        /// </summary>
        public void AddLayoutControl(ILayoutControl layoutControl)
        {
            if (layoutControl is Control control)
            {
                SuspendLayout();
                try
                {
                    Controls.Add(control);
                }
                finally { ResumeLayout(false); }
            }
        }
        public void RemoveLayoutControl(ILayoutControl layoutControl)
        {
            if (layoutControl is Control control)
            {
                SuspendLayout();
                try
                {
                    Controls.Remove(control);
                }
                finally { ResumeLayout(false); }
            }
        }
        /// <summary>
        /// The size argument is not used. The parent, if there is one, is asked to measure again;
        /// with no parent nothing happens.
        /// </summary>
        public void UpdateLayoutSize(Size size)
        {
            ParentInternal?.Measure();
        }
        #endregion

        #region IAddChild
        public void AddChild(ILayoutControl child)
        {
            if (child == null) { throw new ArgumentNullException(nameof(child)); }

            itemGroup.Add(child);
        }
        public void AddChild(Item child)
        {
            if (child == null) { throw new ArgumentNullException(nameof(child)); }

            itemGroup.Add(child);
        }
        #endregion
        /// <summary>
        /// Item is tested before ILayoutControl, so an object that is both is added as an Item. Any
        /// other type throws ArgumentOutOfRangeException.
        /// </summary>
        void IAddChild.AddChild(object child)
        {
            if (child == null) { throw new ArgumentNullException(nameof(child)); }

            if (child is Item item) { AddChild(item); }
            else if (child is ILayoutControl layoutControl) { AddChild(layoutControl); }
            else { throw new ArgumentOutOfRangeException(nameof(child)); }
        }

        #region IBindingContextProvider
        BindingContext IBindingContextProvider.BindingContext => bindingContext;
        #endregion
        public bool TryGetResource(object key, out Resource resource) { return resourceProvider.TryGetResource(key, out resource); }

        #region ICommandControllerManager
        /// <summary>
        /// These members forward to the manager, whose controllers come from
        /// CreateCommandControllerInstance.
        /// </summary>
        public ICommandController this[CommandKey key] => commandControllerManager[key];
        public ICommandController SetHandler(CommandKey key, Action<object?> handler) { return commandControllerManager.SetHandler(key, handler); }
        public bool TryFind(Keys shortcut, out ICommandController? commandController) { return commandControllerManager.TryFind(shortcut, out commandController); }
        #endregion
    }
}
