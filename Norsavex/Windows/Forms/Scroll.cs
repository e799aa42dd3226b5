/*
 * Small drawing helpers. HorizontalScroll has no members, and Marlett supplies a Marlett font and
 * single-character glyph strings. BorderHelper shrinks or grows rectangles by the system 3D border
 * size, which is read once when the type initializes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Norsavex.Windows.Forms
{
	public class HorizontalScroll
	{
	}

	public static class Marlett
	{
		#region Properties

		public static readonly System.Drawing.Font Font	= CreateFont();
		public static readonly string Mark = new string('a', 1);
		public static readonly string Cross	= new string('r', 1);
		public static readonly string UpArrow = new string('t', 1);
		public static readonly string DownArrow = new string('u', 1);

		#endregion

		#region Methods

		/// <summary>
		/// Uses 9 points when no size is given, and FontStyle's default value (Regular) when no
		/// style is given.
		/// </summary>
		public static System.Drawing.Font CreateFont(float? size = null, FontStyle? style = null) { return new System.Drawing.Font("Marlett", size ?? 9.0f, style.GetValueOrDefault()); }

		#endregion
	}

	#region BorderHelper

	[CLSCompliant(false)]
	public static class BorderHelper
	{
		public static Size BorderSize { get { return BorderSizeValue; } }
		public static Padding BorderPadding { get { return BorderPaddingValue; } }

		/// <summary>
		/// Moves each edge inward by one border, so the width and height each lose twice the
		/// border. For example, with a 2x2 border, (0,0,100,50) becomes (2,2,96,46).
		/// </summary>
		public static void Exclude(ref Rectangle rect)
		{
			var borderSize	= BorderSize;
			rect.X		+= borderSize.Width;
			rect.Y		+= borderSize.Height;
			rect.Width	-= borderSize.Width << 1;
			rect.Height	-= borderSize.Height << 1;
		}

		/// <summary>
		/// Same as the ref overload, but works on a copy and returns it.
		/// </summary>
		public static Rectangle Exclude(Rectangle rect)
		{
			var borderSize	= BorderSize;
			rect.X		+= borderSize.Width;
			rect.Y		+= borderSize.Height;
			rect.Width	-= borderSize.Width << 1;
			rect.Height	-= borderSize.Height << 1;
			return rect;
		}

		/// <summary>
		/// Inverse of Exclude. With a 2x2 border, (2,2,96,46) becomes (0,0,100,50).
		/// </summary>
		public static void Inflate(ref Rectangle rect)
		{
			var borderSize	= BorderSize;
			rect.X		-= borderSize.Width;
			rect.Y		-= borderSize.Height;
			rect.Width	+= borderSize.Width << 1;
			rect.Height	+= borderSize.Height << 1;
		}

		public static Rectangle Inflate(Rectangle rect)
		{
			var borderSize	= BorderSize;
			rect.X		-= borderSize.Width;
			rect.Y		-= borderSize.Height;
			rect.Width	+= borderSize.Width << 1;
			rect.Height	+= borderSize.Height << 1;
			return rect;
		}

		/// <summary>
		/// The native rect stores edge coordinates, so right and bottom each move by one border
		/// instead of the size shrinking by two.
		/// </summary>
		internal static unsafe void Exclude(NativeMethods.Rect* rect)
		{
			var borderSize	= BorderSize;
			rect->left		+= borderSize.Width;
			rect->top		+= borderSize.Height;
			rect->right		-= borderSize.Width;
			rect->bottom	-= borderSize.Height;
		}

		#region Member

		/// <summary>
		/// Captured once, so a later change to the system setting is not reflected.
		/// </summary>
		private static readonly Size BorderSizeValue = SystemInformation.Border3DSize;
		private static readonly Padding BorderPaddingValue = CreateBorderPadding();

		/// <summary>
		/// Width goes to the left and right sides, height to the top and bottom.
		/// </summary>
		private static Padding CreateBorderPadding() { var size = BorderSizeValue; return new Padding(size.Width, size.Height, size.Width, size.Height); }
		#endregion
	}

	#endregion
}
