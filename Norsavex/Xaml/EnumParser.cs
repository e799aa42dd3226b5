using System;

namespace Norsavex.Xaml
{
    /// <summary>
    /// Parses enum names from markup ignoring case, e.g. "twoway" gives BindingMode.TwoWay.
    /// </summary>
    public static class EnumParser
    {
        public static bool TryParse(Type enumType, string text, out object value)
        {
            value = null;
            if (enumType == null || !enumType.IsEnum || string.IsNullOrEmpty(text))
            {
                return false;
            }
            try
            {
                value = Enum.Parse(enumType, text.Trim(), true);
                return true;
            }
            catch (ArgumentException)
            {
                return false;
            }
            catch (OverflowException)
            {
                return false;
            }
        }
    }
}
