using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Norsavex.Windows.Forms
{
	/// <summary>
	/// Helpers shared by the strips (ToolBar, Menu, ContextMenu, StatusBar) and their items. Members
	/// that reach WinForms internals look the internal member up once; where the running WinForms
	/// (for example Mono's) has no such member they fall back to public members or do nothing.
	/// </summary>
	internal static class StripHelper
	{
		private const BindingFlags Internal = BindingFlags.Instance | BindingFlags.NonPublic;

		/// <summary>
		/// Width of the grip drawn on the left of a strip.
		/// </summary>
		public const int GripThickness = 3;

		private static readonly MethodInfo SetBoundsMethod = typeof(ToolStripItem).GetMethod("SetBounds", Internal, null, new[] { typeof(Rectangle) }, null);
		private static readonly PropertyInfo GripProperty = typeof(ToolStrip).GetProperty("Grip", Internal);
		private static readonly PropertyInfo OverflowItemsProperty = typeof(ToolStrip).GetProperty("OverflowItems", Internal);
		private static readonly PropertyInfo HasKeyboardInputProperty = typeof(ToolStrip).GetProperty("HasKeyboardInput", Internal) ?? typeof(ToolStrip).GetProperty("KeyboardActive", Internal);
		private static readonly FieldInfo LargestDisplayedItemSizeField = typeof(ToolStrip).GetField("largestDisplayedItemSize", Internal);
		private static readonly PropertyInfo ParentProperty = typeof(ToolStripItem).GetProperty("ParentInternal", Internal) ?? typeof(ToolStripItem).GetProperty("Parent", Internal);
		private static readonly PropertyInfo RendererProperty = typeof(ToolStripItem).GetProperty("Renderer", Internal);
		private static readonly PropertyInfo InternalLayoutProperty = typeof(ToolStripItem).GetProperty("InternalLayout", Internal);
		private static readonly PropertyInfo CheckedImageProperty = typeof(ToolStripMenuItem).GetProperty("CheckedImage", Internal);
		/// <summary>
		/// Mono shows only items its own layout marked as placed on the strip, so items placed by the
		/// strips' layout engines are marked too; WinForms with a grip item needs no mark.
		/// </summary>
		private static readonly FieldInfo PlacementField = GripProperty == null ? typeof(ToolStripItem).GetField("placement", Internal) : null;
		private static readonly MethodInfo ShortcutToTextMethod = typeof(ToolStripManager).GetMethod("ShortcutToText", BindingFlags.Static | BindingFlags.NonPublic, null, new[] { typeof(Keys), typeof(string) }, null);

		/// <summary>
		/// Stand-in grips for strips whose WinForms has no grip item; the strip paints its grip itself.
		/// </summary>
		private static readonly ConditionalWeakTable<ToolStrip, ToolStripButton> Grips = new ConditionalWeakTable<ToolStrip, ToolStripButton>();

		/// <summary>
		/// The bounds last given to each item by a strip's layout, where Mono needs them again.
		/// </summary>
		private static readonly ConditionalWeakTable<ToolStripItem, StrongBox<Rectangle>> LaidOutBounds = new ConditionalWeakTable<ToolStripItem, StrongBox<Rectangle>>();

		/// <summary>
		/// The item type made for each built-in source type, with the function that makes it.
		/// </summary>
		private static readonly Dictionary<Type, KeyValuePair<Type, Func<ItemSource, ToolStripItem>>> Creators = new Dictionary<Type, KeyValuePair<Type, Func<ItemSource, ToolStripItem>>>
		{
			{ typeof(ButtonItemSource), Creator(typeof(ButtonItem), s => new ButtonItem((ButtonItemSource)s)) },
			{ typeof(DropButtonItemSource), Creator(typeof(DropButtonItem), s => new DropButtonItem((DropButtonItemSource)s)) },
			{ typeof(SplitButtonItemSource), Creator(typeof(SplitButtonItem), s => new SplitButtonItem((SplitButtonItemSource)s)) },
			{ typeof(MenuItemSource), Creator(typeof(MenuItem), s => new MenuItem((MenuItemSource)s)) },
			{ typeof(LabelItemSource), Creator(typeof(LabelItem), s => new LabelItem((LabelItemSource)s)) },
			{ typeof(SeparatorItemSource), Creator(typeof(SeparatorItem), s => new SeparatorItem((SeparatorItemSource)s)) },
			{ typeof(ComboBoxItemSource), Creator(typeof(ComboBoxItem), s => new ComboBoxItem((ComboBoxItemSource)s)) },
		};

		private static KeyValuePair<Type, Func<ItemSource, ToolStripItem>> Creator(Type itemType, Func<ItemSource, ToolStripItem> create)
		{
			return new KeyValuePair<Type, Func<ItemSource, ToolStripItem>>(itemType, create);
		}

		/// <summary>
		/// Makes the item for an item source, or returns null when the source has no item type or
		/// the strip does not accept that type. Sources registered on ToolBar are looked up after the
		/// built-in ones.
		/// </summary>
		public static ToolStripItem Create(object source, Func<Type, bool> acceptable)
		{
			var itemSource = source as ItemSource;
			if (itemSource == null)
			{
				return null;
			}

			KeyValuePair<Type, Func<ItemSource, ToolStripItem>> creator;
			Type itemType;
			if (Creators.TryGetValue(itemSource.GetType(), out creator))
			{
				return acceptable(creator.Key) ? creator.Value(itemSource) : null;
			}
			if (ToolBar.TryGetItemTypeFor(itemSource.GetType(), out itemType) && acceptable(itemType))
			{
				return ToolBar.CreateItemFor(itemSource);
			}
			return null;
		}

		/// <summary>
		/// A menu bar takes only menu items; drop-downs also take separators.
		/// </summary>
		public static bool MenuAcceptable(Type itemType, bool topLevel)
		{
			return typeof(ToolStripMenuItem).IsAssignableFrom(itemType) || (!topLevel && typeof(ToolStripSeparator).IsAssignableFrom(itemType));
		}

		public static bool ToolBarAcceptable(Type itemType)
		{
			return !typeof(ToolStripMenuItem).IsAssignableFrom(itemType);
		}

		public static bool StatusBarAcceptable(Type itemType)
		{
			return itemType == typeof(LabelItem) || itemType == typeof(SeparatorItem) || itemType == typeof(ButtonItem)
				|| itemType == typeof(DropButtonItem) || itemType == typeof(SplitButtonItem);
		}

		public static void NotifyHostPreferredSizeChanged(ToolStripItem item)
		{
			(item as IToolStripItem)?.Host?.NotifyPreferredSizeChanged();
		}

		public static void HostPerformLayout(ToolStripItem item)
		{
			(item as IToolStripItem)?.Host?.PerformLayout();
		}

		/// <summary>
		/// Offers the key to each item in turn; the first item that handles it stops the search.
		/// </summary>
		public static bool ProcessShortcut(ToolStripItemCollection items, Keys keyData)
		{
			foreach (ToolStripItem item in items)
			{
				var stripItem = item as IToolStripItem;
				if (stripItem != null && stripItem.ProcessShortcut(keyData))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// A display string given by the caller wins; otherwise the keys are written as "Ctrl+S".
		/// </summary>
		public static string ShortcutToText(Keys shortcutKeys, string shortcutString)
		{
			if (ShortcutToTextMethod != null)
			{
				return (string)ShortcutToTextMethod.Invoke(null, new object[] { shortcutKeys, shortcutString });
			}
			if (!string.IsNullOrEmpty(shortcutString))
			{
				return shortcutString;
			}
			return shortcutKeys == Keys.None ? string.Empty : TypeDescriptor.GetConverter(typeof(Keys)).ConvertToString(shortcutKeys);
		}

		public static void SetBounds(ToolStripItem item, int x, int y, int width, int height)
		{
			SetBoundsMethod.Invoke(item, new object[] { new Rectangle(x, y, width, height) });
			if (PlacementField != null)
			{
				PlacementField.SetValue(item, ToolStripItemPlacement.Main);
				LaidOutBounds.GetOrCreateValue(item).Value = new Rectangle(x, y, width, height);
			}
		}

		public static ToolStripButton GripInternal(ToolStrip strip)
		{
			if (GripProperty != null)
			{
				return (ToolStripButton)GripProperty.GetValue(strip, null);
			}
			return Grips.GetValue(strip, s => new ToolStripButton { Margin = s.GripMargin, Available = false });
		}

		/// <summary>
		/// Without an overflow list of its own the strip gets a detached list, so the items put into
		/// it stay where they are.
		/// </summary>
		public static ToolStripItemCollection GetOverflowItems(ToolStrip strip)
		{
			if (OverflowItemsProperty != null)
			{
				return (ToolStripItemCollection)OverflowItemsProperty.GetValue(strip, null);
			}
			return new ToolStripItemCollection(strip, new ToolStripItem[0]);
		}

		public static void SetParentInternal(ToolStripItem item, ToolStrip parent)
		{
			if (ParentProperty != null)
			{
				ParentProperty.SetValue(item, parent, null);
				// Mono sizes an item anew when it is added to the displayed items; the bounds the
				// strip's layout gave it are put back.
				StrongBox<Rectangle> bounds;
				if (PlacementField != null && LaidOutBounds.TryGetValue(item, out bounds) && item.Bounds != bounds.Value)
				{
					SetBoundsMethod.Invoke(item, new object[] { bounds.Value });
				}
			}
		}

		public static Size UnionSizes(Size size, Rectangle rectangle)
		{
			return new Size(Math.Max(size.Width, rectangle.Width), Math.Max(size.Height, rectangle.Height));
		}

		public static void SetLargestItemSize(ToolStrip strip, Size size)
		{
			if (LargestDisplayedItemSizeField != null)
			{
				LargestDisplayedItemSizeField.SetValue(strip, size);
			}
		}

		/// <summary>
		/// The items keep their own font (strips give each new item theirs), so they are updated
		/// with the strip.
		/// </summary>
		public static void AssignFont(ToolStrip strip, Font font)
		{
			strip.Font = font;
			foreach (ToolStripItem item in strip.Items)
			{
				item.Font = font;
			}
		}

		public static bool GetHasKeyboardInput(ToolStrip strip)
		{
			return HasKeyboardInputProperty != null ? (bool)HasKeyboardInputProperty.GetValue(strip, null) : strip.ContainsFocus;
		}

		public static ToolStripRenderer GetRenderer(ToolStripItem item)
		{
			if (RendererProperty != null)
			{
				return (ToolStripRenderer)RendererProperty.GetValue(item, null);
			}
			return (item.GetCurrentParent() ?? item.Owner)?.Renderer;
		}

		public static bool IsTopLevel(ToolStripItem item)
		{
			return !item.IsOnDropDown;
		}

		/// <summary>
		/// Returns null where WinForms keeps no layout for menu items; the item then paints itself
		/// the default way.
		/// </summary>
		public static MenuItemLayout GetInternalLayout(ToolStripMenuItem item)
		{
			if (InternalLayoutProperty == null)
			{
				return null;
			}
			object layout = InternalLayoutProperty.GetValue(item, null);
			return layout == null ? null : new MenuItemLayout(layout);
		}

		public static Image GetCheckedImage(ToolStripMenuItem item)
		{
			return CheckedImageProperty != null ? (Image)CheckedImageProperty.GetValue(item, null) : null;
		}

		public static ButtonState CalcButtonState(ToolStripItem item)
		{
			if (!item.Enabled)
			{
				return ButtonState.Disabled;
			}
			if (item.Pressed)
			{
				return ButtonState.MousePressed | ButtonState.Hot;
			}
			return item.Selected ? ButtonState.Hot : ButtonState.Normal;
		}

		/// <summary>
		/// The rectangles WinForms worked out for a menu item, read from its internal layout.
		/// </summary>
		internal sealed class MenuItemLayout
		{
			private readonly object layout;

			public MenuItemLayout(object layout)
			{
				this.layout = layout;
			}

			private T Get<T>(string name)
			{
				var property = layout.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				return property == null ? default(T) : (T)property.GetValue(layout, null);
			}

			public bool UseMenuLayout => Get<bool>(nameof(UseMenuLayout));

			public bool PaintCheck => Get<bool>(nameof(PaintCheck));

			public bool PaintImage => Get<bool>(nameof(PaintImage));

			public Rectangle CheckRectangle => Get<Rectangle>(nameof(CheckRectangle));

			public Rectangle TextRectangle => Get<Rectangle>(nameof(TextRectangle));

			public Rectangle ArrowRectangle => Get<Rectangle>(nameof(ArrowRectangle));

			public Rectangle ImageRectangle => Get<Rectangle>(nameof(ImageRectangle));

			public TextFormatFlags TextFormat => Get<TextFormatFlags>(nameof(TextFormat));
		}
	}
}
