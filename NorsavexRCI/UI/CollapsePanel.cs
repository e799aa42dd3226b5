using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Norsavex.ComponentModel;
using Norsavex.Windows.Forms;

namespace Norsavex.RCI.UI
{
	/// <summary>
	/// A panel with a caption header and a collapse button on the ButtonSide of that header.
	/// Collapsed, it shrinks to a strip as wide as the header is high and hides its children;
	/// its expanded size strategy comes back when it is expanded. CollapseVisible hides the
	/// button, so a form can stop two panels from being collapsed at once.
	/// </summary>
	public class CollapsePanel : ContentPanel
	{
		private static readonly EventKey CollapsedChangedEventKey = new EventKey("CollapsedChanged");

		private bool collapsed;
		private bool collapseVisible = true;
		private CollapseButtonSide buttonSide = CollapseButtonSide.Right;
		private LayoutSizeStrategy expandedStrategy;

		public CollapsePanel()
		{
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
		}

		[DefaultValue(CollapseButtonSide.Right)]
		public CollapseButtonSide ButtonSide
		{
			get => buttonSide;
			set
			{
				buttonSide = value;
				Invalidate();
			}
		}

		[DefaultValue(false)]
		[BindingMode(BindingMode.TwoWay)]
		[UpdateMode(UpdateMode.PropertyChanged)]
		public bool Collapsed
		{
			get => collapsed;
			set
			{
				if (collapsed == value)
					return;
				collapsed = value;
				if (value)
				{
					expandedStrategy = LayoutSizeStrategy;
					LayoutSizeStrategy = LayoutSizeStrategy.Auto;
				}
				else
				{
					LayoutSizeStrategy = expandedStrategy;
				}
				// The layout item that holds the panel copied the strategy when it was added.
				if (ParentInternal is Item item)
					item.LayoutSizeStrategy = LayoutSizeStrategy;
				foreach (Control child in Controls)
				{
					if (child is ControlBase control)
						control.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
					else
						child.Visible = !value;
				}
				UpdateLayoutSize(true);
				PerformRootLayout();
				RaiseEvent(CollapsedChangedEventKey, EventArgs.Empty);
			}
		}

		public event EventHandler CollapsedChanged
		{
			add => AddEventHandler(CollapsedChangedEventKey, value);
			remove => RemoveEventHandler(CollapsedChangedEventKey, value);
		}

		/// <summary>
		/// Whether the collapse button is shown; a hidden button leaves the panel as it is.
		/// </summary>
		[DefaultValue(true)]
		public bool CollapseVisible
		{
			get => collapseVisible;
			set
			{
				if (collapseVisible == value)
					return;
				collapseVisible = value;
				Invalidate();
			}
		}

		public override string Text
		{
			get => base.Text;
			set
			{
				base.Text = value;
				Invalidate();
			}
		}

		private int HeaderHeight => Font.Height + 8;

		/// <summary>
		/// The button square at the ButtonSide of the header; collapsed, the strip's top square.
		/// </summary>
		internal Rectangle ButtonBounds
		{
			get
			{
				var size = HeaderHeight;
				var x = collapsed || buttonSide == CollapseButtonSide.Left ? 0 : Math.Max(0, ClientSize.Width - size);
				return new Rectangle(x, 0, size, size);
			}
		}

		protected override Rectangle LayoutBounds
		{
			get
			{
				var rect = ClientRectangle;
				var header = HeaderHeight;
				return new Rectangle(rect.X, rect.Y + header, rect.Width, Math.Max(0, rect.Height - header));
			}
		}

		protected override Size CalculateLayoutSizeCore()
		{
			var size = base.CalculateLayoutSizeCore();
			return collapsed ? new Size(HeaderHeight, HeaderHeight) : new Size(size.Width, size.Height + HeaderHeight);
		}

		protected override void OnMouseClickImpl(MouseEventArgs e)
		{
			base.OnMouseClickImpl(e);
			if (collapseVisible && e.Button == MouseButtons.Left && ButtonBounds.Contains(e.Location))
				Collapsed = !Collapsed;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			var header = collapsed ? new Rectangle(0, 0, HeaderHeight, ClientSize.Height) : new Rectangle(0, 0, ClientSize.Width, HeaderHeight);
			e.Graphics.FillRectangle(SystemBrushes.ControlLight, header);
			var button = ButtonBounds;
			if (!collapsed)
			{
				var text = Rectangle.FromLTRB(buttonSide == CollapseButtonSide.Left ? button.Right : 4, 0, buttonSide == CollapseButtonSide.Left ? header.Right - 4 : button.Left, HeaderHeight);
				TextRenderer.DrawText(e.Graphics, Text, Font, text, ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
			}
			if (collapseVisible)
			{
				// The arrow points where the panel's edge goes: away from the button side to
				// collapse, towards it to expand.
				var towardsLeft = (buttonSide == CollapseButtonSide.Right) != collapsed;
				TextRenderer.DrawText(e.Graphics, towardsLeft ? "\u00AB" : "\u00BB", Font, button, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix);
			}
		}
	}
}
