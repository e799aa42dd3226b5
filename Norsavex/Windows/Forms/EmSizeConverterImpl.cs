/*
 * Converts between em units and pixels, where em is a font size in points. ToPixel multiplies the
 * em count by that size and converts points to pixels through GraphicsResolution, and ToEm
 * reverses the steps. ListViewWidthTypeConverter reads widths as plain integers or as em counts
 * relative to the icon title font.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Norsavex.Drawing;
namespace Norsavex.Windows.Forms
{
	public sealed class EmSizeConverterImpl : IEmSizeConverter
	{
		readonly float em;
		public EmSizeConverterImpl(float em)
		{
			this.em = em;
		}
		#region IEmSizeConverter メンバー
		int IEmSizeConverter.ToPixel(float emSize)
		{
			return EmSizeConverterImpl.ToPixel(this.em, emSize);
		}
		float IEmSizeConverter.ToEm(int pixelSize)
		{
			return EmSizeConverterImpl.ToEm(this.em, pixelSize);
		}
		#endregion
		public static int ToPixel(float em, float emSize)
		{
			// With em 9 and emSize 2, this gives 18 points, which are converted to pixels and
			// truncated by the cast.
			return (int)GraphicsResolution.Convert(em * emSize, GraphicsUnit.Point, GraphicsUnit.Pixel);
		}
		public static int ToPixel(Font font, float emSize)
		{
			return ToPixel(font.SizeInPoints, emSize);
		}
		public static float ToEm(float em, int pixelSize)
		{
			return GraphicsResolution.Convert(pixelSize, GraphicsUnit.Pixel, GraphicsUnit.Point) / em;
		}
		public static float ToEm(Font font, int pixelSize)
		{
			return ToEm(font.SizeInPoints, pixelSize);
		}
	}
	public sealed class ListViewWidthTypeConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context,
			Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}
		public override object ConvertFrom(ITypeDescriptorContext context,
			CultureInfo culture, object value)
		{
			if (value != null && value.GetType() == typeof(string))
			{
				var s = (string)value;
				// Only "em" after at least one character counts as a suffix; "em" at the start
				// leaves n at 0, so the whole string is parsed and fails.
				int n = s.IndexOf("em");
				if (n > 0)
				{
					s = s.Substring(0, n);
				}
				int w;
				if (int.TryParse(s, NumberStyles.Any, culture, out w))
				{
					if (n > 0)
					{
						// "10em" becomes ToPixel of the icon title font's point size with 10 em.
						return EmSizeConverterImpl.ToPixel(SystemFonts.IconTitleFont, w);
					}
					else
					{
						return w;
					}
				}
			}
			// Values that are not strings, or strings that do not parse, go to the base converter.
			return base.ConvertFrom(context, culture, value);
		}
	}
}
