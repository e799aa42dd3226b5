/*
 * A tab page control that lives inside a TabControl and also supplies its own header data (text,
 * font, padding, state flags, image, foreground) to the renderer through ITabPageHeader. Header
 * state is a set of flags changed by ChangeHeaderState, which asks the renderer whether the
 * changed bits need a repaint before invalidating the header area on the owning TabControl. The
 * desired header width is measured by the renderer and cached; text, font and image changes
 * remeasure it and let the owner rearrange headers. Until the owner sets TabControl, the page uses
 * WindowsTabControlRenderer.Current and skips header invalidation and arranging.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Norsavex.ComponentModel;
using Norsavex.Drawing;

namespace Norsavex.Windows.Forms
{
  [Designer(typeof(TabPageDesigner))]
  [ToolboxItem(false)]
  [DebuggerDisplay("{Text}")]
  public class TabPage : ControlContainer, ITabPageHeader
  {
    public TabPage()
      : this(false)
    {
    }

    public TabPage(bool hasOwnedLayoutEngine)
      : base(hasOwnedLayoutEngine)
    {
      SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
      SetStyle(ControlStyles.ContainerControl, true);
      headerState = TabPageHeaderState.Normal;
      hidden = false;
      // The same font sets both the page font and the header text padding, so the two start in
      // step.
      Font headerFont = DefaultHeaderFont;
      Font = headerFont;
      textPadding = Tools.CalculateTabPagePadding(headerFont);
      TabStop = false;
      Initialize();
      UpdateLayoutSize(false);
    }

    [DefaultValue(true)]
    public bool Enabled
    {
      // Enabled tracks only the Disabled header flag; base.Enabled is driven separately by
      // Activate.
      get { return !headerState.IsDisabled; }

      set
      {
        if (Enabled == value)
          return;
        ChangeHeaderState(TabPageHeaderState.Disabled, !value);
        // Only disabling needs the owner's help: the page must stop being the hot or selected
        // header.
        if (value)
          return;
        TabControl tabControl = TabControl;
        if (tabControl == null)
          return;
        tabControl.CoerceHottedAndSelected(this, false);
      }
    }

    [DefaultValue(false)]
    public bool Hidden
    {
      get { return hidden; }
      set
      {
        if (hidden == value)
          return;
        hidden = value;
        TabControl tabControl = TabControl;
        if (tabControl == null)
          return;
        // Hiding moves hot and selected away from this page; showing it again goes through
        // CoerceSelected. Either way the visible header set has changed, so headers are
        // rearranged.
        if (value)
          tabControl.CoerceHottedAndSelected(this, false);
        else
          tabControl.CoerceSelected(this);
        tabControl.ArrangeHeaders(true);
      }
    }

    #region Ние искаме да скрием определени стойности за задаване в класа TabPage!
    #region Скриваме AllowDrop
    /// <summary>
    /// Each member in these regions only forwards to the base and is hidden from the designer,
    /// serialization and the editor.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public override bool AllowDrop
    {
      get { return base.AllowDrop; }
      set { base.AllowDrop = value; }
    }
    #endregion

    #region Скриваме Anchor
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public override AnchorStyles Anchor
    {
      get { return base.Anchor; }
      set { base.Anchor = value; }
    }
    #endregion

    #region Скриваме BackColor
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public override Color BackColor
    {
      get { return base.BackColor; }
      set { base.BackColor = value; }
    }
    #endregion

    #region Скриваме Dock
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public override DockStyle Dock
    {
      get { return base.Dock; }
      set { base.Dock = value; }
    }
    #endregion

    #region Скриваме Font
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public new Font Font
    {
      get { return base.Font; }
      set { base.Font = value; }
    }
    #endregion

    #region Скриваме ForeColor.Задава цвета
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public override Color ForeColor
    {
      get { return base.ForeColor; }
      set { base.ForeColor = value; }
    }
    #endregion

    #region Скриваме Location
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public new Point Location
    {
      get { return base.Location; }
      set { base.Location = value; }
    }
    #endregion

    #region Скриваме Size
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public new Size Size
    {
      get { return base.Size; }
      set { base.Size = value; }
    }
    #endregion

    #region Скриваме TabIndex
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public new int TabIndex
    {
      get { return base.TabIndex; }
      set { base.TabIndex = value; }
    }
    #endregion

    #region Скриваме TabStop
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public new bool TabStop
    {
      get { return base.TabStop; }
      set { base.TabStop = value; }
    }
    #endregion

    #region Скриваме UseWaitCursor
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public new bool UseWaitCursor
    {
      get { return base.UseWaitCursor; }
      set { base.UseWaitCursor = value; }
    }
    #endregion
    #endregion

    internal TabControl TabControl
    {
      // The getter is private: only this class reads its owner, while the owning code assigns it.
      private get; set;
    }

    internal bool IsTextEllipsis
    {
      // Compares the assigned width against the raw measured width, not the clamped one. Example:
      // bounds width 80, measured 95 gives -15, so the text is drawn with an ellipsis.
      get { return (HeaderBounds.Width - desiredHeaderWidth) < 0; }
    }

    internal int DesiredHeaderWidth
    {
      // Clamped to MinimumWidth: a measured 22 reports 30, a measured 95 reports 95.
      get { return Math.Max(desiredHeaderWidth, MinimumWidth); }
    }

    protected internal Rectangle HeaderBounds
    {
      get;
      internal set;
    }

    protected override IItem ParentInternal
    {
      get { return TabControl; }
      // The setter ignores its value, so the parent is always the TabControl.
      set { }
    }

    protected override Padding DefaultPadding
    {
      get { return DefaultPaddingValue; }
    }

    protected override bool IsContainer
    {
      get { return true; }
    }

    ITabControlRenderer RendererImpl
    {
      get
      {
        TabControl tabControl = TabControl;
        if (tabControl == null)
          return WindowsTabControlRenderer.Current;
        return tabControl.RendererImpl;
      }
    }

    internal void UpdateDesiredHeaderWidth(bool arrange)
    {
      // Returning early when the width is unchanged avoids a needless rearrange; arrange=false
      // only stores the new width.
      int calculateDesiredHeaderWidth = CalculateDesiredHeaderWidth();
      if (desiredHeaderWidth == calculateDesiredHeaderWidth)
        return;
      desiredHeaderWidth = calculateDesiredHeaderWidth;
      TabControl tabControl = TabControl;
      if (tabControl == null || !arrange)
        return;
      tabControl.ArrangeHeaders(true);
    }

    protected override void OnControlAdded(ControlEventArgs e)
    {
      base.OnControlAdded(e);
      IControl control = e.Control as IControl;
      // Children that declare support for a transparent back color get one, so the renderer-drawn
      // page background shows through them.
      if (control == null || !control.SupportTransparentBackColor)
        return;
      control.BackColor = Color.Transparent;
    }    

    protected override void OnPaint(PaintEventArgs e)
    {
      Graphics graphics = e.Graphics;
      Rectangle clientRectangle = ClientRectangle;
      Rectangle clipRectangle = e.ClipRectangle;
      RendererImpl.RenderTabPageBackground(new DrawingContext(graphics, clientRectangle, clipRectangle));
    }

    protected override void OnVisibleChanged(EventArgs e)
    {
      base.OnVisibleChanged(EventArgs.Empty);
    }

    protected override void OnEnabledChanged(EventArgs e)
    {
      base.OnEnabledChanged(EventArgs.Empty);
    }

    protected override void OnTextChanged(EventArgs e)
    {
      // New text can change the measured width, so it is remeasured before the header is
      // repainted.
      UpdateDesiredHeaderWidth(true);
      InvalidateHeader(headerState.IsSelected);
    }

    protected override void OnFontChanged(EventArgs e)
    {
      base.OnFontChanged(e);
      // Padding is recalculated before measuring, because the renderer receives this page and can
      // read the new padding through ITabPageHeader.
      textPadding = Tools.CalculateTabPagePadding(Font);
      UpdateDesiredHeaderWidth(true);
    }

    protected void InvalidateHeader(bool isSelected)
    {
      TabControl tabControl = TabControl;
      if (tabControl == null)
        return;
      Rectangle headerBounds = HeaderBounds;
      // A selected header's rectangle is inflated by BorderHelper.BorderSize, so the area around
      // its bounds is repainted too. The repaint goes to the TabControl, which draws the headers.
      if (isSelected)
        headerBounds.Inflate(BorderHelper.BorderSize);
      if (headerBounds.IsDegenerated())
        return;
      tabControl.Invalidate(headerBounds);
    }

    int CalculateDesiredHeaderWidth()
    {
      // A temporary Graphics serves only the measurement and is disposed right after it.
      using (Graphics graphics = CreateGraphics())
        return RendererImpl.CalculateDesiredTabPageHeaderWidth(new DrawingContext(graphics), this);
    }

    void ChangeHeaderState(TabPageHeaderState state, bool include)
    {
      // The old state is kept so that XOR can yield only the changed bits. Example: a Normal
      // header with Disabled added gives Disabled as the difference, and the renderer decides
      // whether that is visible.
      TabPageHeaderState state1 = headerState;
      if (include)
        headerState |= state;
      else
        headerState &= ~state;
      if (!RendererImpl.ShouldInvalidate(this, state1 ^ headerState))
        return;
      // Uses the flag being changed, not the resulting state, so changing Selected in either
      // direction inflates the repainted area.
      InvalidateHeader(state.IsSelected);
    }

    void Activate(bool activate)
    {
      if (activate)
        BringToFront();
      // base.Enabled is the real control enablement, distinct from the header-level Enabled above.
      // Inactive pages are turned off here, and the active page is brought to the front.
      base.Enabled = activate;
    }

    static Font DefaultHeaderFont
    {
      get { return SystemFonts.IconTitleFont; }
    }

    /// <summary>
    /// These static wrappers let the owner pass a page that may be null without checking it first.
    /// </summary>
    internal static void ChangeHeaderState(TabPage tabPage, TabPageHeaderState state, bool include)
    {
      if (tabPage == null)
        return;
      tabPage.ChangeHeaderState(state, include);
    }

    internal static void Activate(TabPage tabPage, bool activate)
    {
      if (tabPage == null)
        return;
      tabPage.Activate(activate);
    }

    /// <summary>
    /// These explicit interface members hand header data to the renderer without adding to the
    /// public surface.
    /// </summary>
    Font ITabPageHeader.Font
    {
      get { return Font; }
    }

    Color? foreground;

    #region Добавяме свойството Foreground
    /// <summary>
    /// A foreground color does not change the header width, so only a repaint follows, with no
    /// remeasure.
    /// </summary>
    [DefaultValue(null)]
    [BindingMode(BindingMode.OneWay)]
    [UpdateMode(UpdateMode.Always)]
    public Color? Foreground
    {
      get { return foreground; }
      set
      {
        if (foreground.CompareTo(value))
          return;
        foreground = value;
        InvalidateHeader(headerState.IsSelected);
      }
    }
    #endregion

    Padding ITabPageHeader.Padding
    {
      get { return textPadding; }
    }

    TabPageHeaderState ITabPageHeader.State
    {
      get { return headerState; }
    }

    string ITabPageHeader.Text
    {
      get { return Text; }
    }

    Image image;

    public Image Image
    {
      get
      { return image; }
      set
      {
        // An image can change the header width, so unlike Foreground it triggers a remeasure
        // before the repaint.
        if (object.Equals(image, value))
          return;
        image = value;
        UpdateDesiredHeaderWidth(true);
        InvalidateHeader(headerState.IsSelected);
      }
    }

    /// <summary>
    /// Floor applied by DesiredHeaderWidth; the two flags below match the DefaultValue attributes
    /// on Enabled and Hidden.
    /// </summary>
    const int MinimumWidth = 30;
    const bool EnabledValueDefault = true;
    const bool HiddenValueDefault = false;
    /// <summary>
    /// Default inner padding of 8 pixels on every side of the page content.
    /// </summary>
    static readonly Padding DefaultPaddingValue = new Padding(8);

    /// <summary>
    /// Header flags read by the renderer through ITabPageHeader.State.
    /// </summary>
    TabPageHeaderState headerState;
    int desiredHeaderWidth;
    bool hidden;
    Padding textPadding;
  }
}
