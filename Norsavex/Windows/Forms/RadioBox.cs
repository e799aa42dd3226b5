/*
 * A radio-style toggle control painted through an IRadioBoxRenderer, which falls back to
 * WindowsRadioBoxRenderer.Current when Renderer is null. A click, or focus gained while
 * CheckOnFocus is set, checks it and unchecks every other RadioBox with the same Parent and
 * GroupNumber, then raises the base Click. Spacing is recomputed from the font on each font change
 * unless the PropertyStore reports it as overridden. ApplyAppearance looks up the font through the
 * same store, with the appearance font as the fallback. The layout size adds glyph, text, padding
 * and spacing, and is then raised to MinimumWidth and MinimumHeight when those are larger.
 */
using Norsavex.Drawing;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ComponentModelBindingMode = Norsavex.ComponentModel.BindingModeAttribute;
using ComponentModelBindingModeType = Norsavex.ComponentModel.BindingMode;
using ComponentModelUpdateMode = Norsavex.ComponentModel.UpdateModeAttribute;
using ComponentModelUpdateModeType = Norsavex.ComponentModel.UpdateMode;

namespace Norsavex.Windows.Forms
{
    [DefaultProperty("IsChecked")]
    [DefaultEvent("IsCheckedChanged")]
    [ToolboxItem(true)]
    [ToolboxBitmap(typeof(RadioBox), "Images.RadioBox.bmp")]
    public class RadioBox : ButtonBase, IRadioBox, IAppearancable
    {
        /// <summary>
        /// Indicates whether the check box should be checked when it gets
        /// focused.  This behavior mimics the standard windows render.
        /// </summary>
        private const bool CheckOnFocusDefault = true;

        private const bool IsCheckedDefault = false;
        /// <summary>
        /// -1 is below any real size, so the clamps in CalculateLayoutSize never apply until a
        /// minimum is set.
        /// </summary>
        private const int MinimumWidthDefault = -1;
        private const int MinimumHeightDefault = -1;

        /// <summary>
        /// Key under which IsCheckedChanged handlers are added, removed and raised.
        /// </summary>
        private static readonly EventKey IsCheckedChangedEventKey = new EventKey("IsCheckedChanged");

        /// <summary>
        /// Store key that OnFontChanged checks before replacing Spacing with a font-based value.
        /// </summary>
        private static readonly AppearanceKey SpacingKey = new AppearanceKey("Spacing");

        private readonly PropertyStore store;

        private bool isChecked;
        private IRadioBoxRenderer renderer;
        private int spacing;
        private int minimumWidth;
        private int minimumHeight;

        // Constructor        
        public RadioBox()
        {
            // Allows a BackColor with alpha below 255, so the parent can show through.
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);

            CheckOnFocus = CheckOnFocusDefault;
            isChecked = IsCheckedDefault;

            store = new PropertyStore();

            minimumWidth = MinimumWidthDefault;
            minimumHeight = MinimumHeightDefault;
            
            // Runs last because it reads and locks store, which must already be assigned.
            ApplyAppearance();
        }

        [DefaultValue(CheckOnFocusDefault)]
        public bool CheckOnFocus { get; set; }

        [DefaultValue(null)]
        public IRadioBoxRenderer Renderer
        {
            get { return renderer; }
            set
            {
                // Equal renderers are ignored; otherwise the layout size is refreshed and the
                // control repainted.
                if(Equals(renderer, value)) {
                    return;}

                // property changed
                renderer = value;
                UpdateLayoutSize(false);
                Invalidate();
            }
        }

        [DefaultValue(MinimumWidthDefault)]
        public int MinimumWidth 
        {
            get { return minimumWidth; }
            set 
            {
                // Values below 10 are dropped, as is the current value, so this setter can't bring
                // back the -1 default.
                if(minimumWidth == value ||
                    value < 10) {
                    return;}

                minimumWidth = value;
                UpdateLayoutSize(true);
            }
        }

        [DefaultValue(MinimumHeightDefault)]
        public int MinimumHeight 
        {
            get { return minimumHeight; }
            set 
            { 
                // Same rule as MinimumWidth: values under 10 are ignored.
                if(minimumHeight == value ||
                    value < 10) {
                    return;}

                minimumHeight = value;
                UpdateLayoutSize(true);
            }
        }

        /// <summary>
        /// Only RadioBoxes with the same Parent and an equal GroupNumber uncheck one another in
        /// OnClick; the default 0 puts all such siblings in one group.
        /// </summary>
        public int GroupNumber { get; set; }

        private IRadioBoxRenderer CurrentRenderer
        {
            // Used for painting and for the invalidation decision in StateChanged.
            get { return Renderer ?? WindowsRadioBoxRenderer.Current; }
        }

        // Overrides
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);

            // Focus that comes with a held Tab leaves the button as it is; any other focus change
            // checks it. Without Win32 the Tab state can't be read, so focus alone never checks it.
            bool tab = NativeMethods.HasWin32Api && NativeMethods.GetKeyState((int)Keys.Tab) >= 0;
            if(tab && CheckOnFocus)
            {
                // Goes through OnClick so that the disabled check, the group unchecking and the
                // Click event apply just as for a mouse click.
                OnClick(EventArgs.Empty);
            }
        }

        protected override void OnClick(EventArgs e)
        { 
            // A disabled box ignores the click completely, including the Click event.
            if(!State.IsDisabled)
            {
                // The IsChecked setter raises IsCheckedChanged only if the box was not already
                // checked.
                IsChecked = true;
                
                var parent = Parent;
                if(parent != null)
                {
                    // Only direct siblings are scanned; RadioBoxes in other containers keep their
                    // state even when their GroupNumber matches.
                    foreach(var obj in parent.Controls)
                    {
                        var radioBox = obj as RadioBox;
                        if(radioBox != null &&
                            !Equals(radioBox, this) && 
                            GroupNumber == radioBox.GroupNumber)
                        {
                            radioBox.IsChecked = false;
                        }
                    }
                }

                // Raised last, so Click handlers see the whole group already updated.
                base.OnClick(e);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // A new DrawingContext is built for each paint, carrying the Graphics, the full client
            // rectangle and the clip rectangle.
            CurrentRenderer.Render(new DrawingContext(e.Graphics, 
                ClientRectangle, e.ClipRectangle), this);
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            
            Font font = Font;
            // The font is recorded in the store only while FontChanging is set; ApplyAppearance
            // later reads the font through this store.
            if(FontChanging)
            {
                PropertyStore.OverrideProperty(store, AppearanceKey.Font, font);
            }

            #region Use default values

            // Unlock sits in finally, so it runs even if assigning Spacing throws.
            PropertyStore.Lock(store);

            try
            {
                // The font-based Spacing is applied only while SpacingKey is not overridden; the
                // assignment itself passes through OnSpacingChanged.
                if(!PropertyStore.IsOverriddenProperty(store, SpacingKey)) {
                    Spacing = Tools
                        .CalculateStateButtonSpacing(font);}
            }
            finally
            {
                PropertyStore.Unlock(store);
            }

            #endregion
        }

        protected override void OnPaddingChanged(EventArgs e)
        {
            base.OnPaddingChanged(e);
            
            UpdateLayoutSize(false);
            Invalidate();
        }

        protected override void StateChanged(ButtonState old, ButtonState @new)
        {
            // old ^ @new holds what differs between the two states, and the renderer decides
            // whether that difference needs a repaint.
            if(CurrentRenderer.ShouldInvalidate(old ^ @new)) {
                Invalidate();}
        }
        
        protected override Size CalculateLayoutSize()
        {    
            // Example: text 40x13, glyph 13x13, no padding, Spacing 3 and non-empty Text give
            // width 40+13+6 = 59 and height max(13,13)+3 = 16; a MinimumWidth of 80 widens it to
            // 80.
            IRadioBoxRenderer renderer = WindowsRadioBoxRenderer.Current;

            int spacing = Spacing;
            
            Size glyphSize = renderer.GlyphSize;
            Size textSize = TextSize;
            Padding padding = Padding;

            int layoutWidth = textSize.Width + glyphSize.Width + padding.Horizontal;
            // Spacing counts twice in the width only when there is text, so an empty box is glyph
            // plus padding wide.
            if(!string.IsNullOrEmpty(Text))
            {
                layoutWidth += spacing * 2;
            }
            
            // Height adds Spacing once, with or without text.
            int layoutHeight = Math.Max(textSize.Height, glyphSize.Height) + spacing + padding.Vertical;

            if(layoutWidth < MinimumWidth) {layoutWidth = MinimumWidth;}
            if(layoutHeight < MinimumHeight) {layoutHeight = MinimumHeight;}

            return new Size(layoutWidth, layoutHeight);
        }

        protected void OnIsCheckedChanged(EventArgs e)
        {
            // The repaint is queued before handlers run, so it is requested even if a handler
            // throws.
            Invalidate();
            RaiseEvent(IsCheckedChangedEventKey, e);
        }

        private void OnSpacingChanged()
        {
            // Records the value under SpacingKey, the key OnFontChanged checks before applying a
            // font-based spacing.
            PropertyStore.OverrideProperty(store, SpacingKey, Spacing);
            UpdateLayoutSize(false);
            Invalidate();
        }

        private void ApplyAppearance()
        {
            // Layout updates are held while the font is applied and released in finally.
            LockUpdateLayoutSize();
            try
            {
                Appearance appearance = AppearanceProvider.GetAppearance(this);
                
                #region Use appearance values

                // The appearance font is passed as the fallback for the store lookup.
                Font font = store.GetProperty(AppearanceKey.Font, appearance.Font);

                store.Lock();
                try
                {
                    UpdateFont(font);
                }
                finally
                {
                    store.Unlock();
                }

                #endregion
            }
            finally
            {
                UnlockUpdateLayoutSize(true);
            }
        }
        
        // Events
        public event EventHandler IsCheckedChanged
        {
            add { AddEventHandler(IsCheckedChangedEventKey, value); }
            remove { RemoveEventHandler(IsCheckedChangedEventKey, value); }
        }

        // Interface
        #region IButton

        ButtonState IButton.State 
        {
            get { return State; }
        }

        Size IButton.TextSize
        {
            get { return TextSize; }
        }

        Image IButton.Image
        {
            // RadioBox exposes no image to IButton consumers.
            get { return null; }
        }

        #endregion

        // Public properties
        #region IRadioBox

        [ComponentModelBindingMode(ComponentModelBindingModeType.OneWayToSource)]
        [ComponentModelUpdateMode(ComponentModelUpdateModeType.LostFocus)]
        public int Spacing
        {
            get { return spacing; }
            set
            {
                // No DefaultValue here: the value normally comes from the font in OnFontChanged,
                // and each change is recorded, relaid out and repainted by OnSpacingChanged.
                if(spacing == value) 
                    return;
                
                spacing = value;
                OnSpacingChanged();
            }
        }

        [ComponentModelBindingMode(ComponentModelBindingModeType.OneWayToSource)]
        [DefaultValue(IsCheckedDefault)]
        [ComponentModelUpdateMode(ComponentModelUpdateModeType.LostFocus)]
        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                // Equal values return early, so IsCheckedChanged fires only on a real change, even
                // when OnClick clears siblings that are already unchecked.
                if(isChecked == value) {
                    return;}

                isChecked = value;
                OnIsCheckedChanged(EventArgs.Empty);
            }
        }

        #endregion

        #region IAppearancable

        void IAppearancable.Apply()
        {
            // Lets the appearance system rerun ApplyAppearance from outside the control.
            ApplyAppearance();
        }
        
        #endregion
   }
}
