using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Globalization;
using System.Windows.Forms;
using Svg;

namespace Norsavex.RCI
{
	/// <summary>
	/// Helpers used by several windows of the application.
	/// </summary>
	internal static class Shared
	{
		/// <summary>
		/// A size in bytes as text in the largest fitting ByteUnit: 512 B, 1.5 KB, 2.3 MB.
		/// </summary>
		public static string Bytes2String(long bytes)
		{
			var unit = ByteUnit.Byte;
			double value = bytes;
			while (unit < ByteUnit.MByte && Math.Abs(value) >= 1024)
			{
				value /= 1024;
				unit++;
			}
			var suffix = unit == ByteUnit.Byte ? "B" : unit == ByteUnit.KByte ? "KB" : "MB";
			return unit == ByteUnit.Byte
				? string.Format(CultureInfo.CurrentCulture, "{0} {1}", bytes, suffix)
				: string.Format(CultureInfo.CurrentCulture, "{0:0.#} {1}", value, suffix);
		}

		/// <summary>
		/// True once the pointer has left the system drag rectangle centred on the press point.
		/// </summary>
		public static bool ShouldStartDrag(Point pressed, Point current)
		{
			var size = SystemInformation.DragSize;
			var rect = new Rectangle(pressed.X - size.Width / 2, pressed.Y - size.Height / 2, size.Width, size.Height);
			return !rect.Contains(current);
		}

		/// <summary>
		/// Renders the embedded SVG "resourceNamespace.fileName" into a bitmap of the given size.
		/// A missing resource is an error, because callers draw the image unchecked.
		/// </summary>
		public static Image CreateSvgImage(string resourceNamespace, string fileName, Size size)
		{
			var name = resourceNamespace + "." + fileName;
			using (var stream = typeof(Shared).Assembly.GetManifestResourceStream(name))
			{
				if (stream == null)
					throw new InvalidOperationException("Resource " + name + " was not found.");
				var document = SvgDocument.Open<SvgDocument>(stream);
				var image = new Bitmap(size.Width, size.Height);
				using (var g = Graphics.FromImage(image))
				{
					g.SmoothingMode = SmoothingMode.AntiAlias;
					g.InterpolationMode = InterpolationMode.HighQualityBicubic;
					g.TextRenderingHint = TextRenderingHint.AntiAlias;
					document.Draw(g, size);
				}
				return image;
			}
		}
	}
}
