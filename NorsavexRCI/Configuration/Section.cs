/*
 * Base for configuration sections. Each typed getter checks the key through the abstract HasKey,
 * parses the text from GetValue, and falls back to the caller's default when the key is absent or
 * parsing fails.
 */
using System.Globalization;

namespace Norsavex.RCI.Configuration
{
  public abstract class Section
  {
    public abstract bool HasKey(string key);
    public abstract string GetValue(string key);

    protected abstract void InitCore();

    protected bool GetBool(string key, bool defaultValue) => Get<bool>(key, defaultValue, (string text, out bool value) =>
    {
      // A key present with no value counts as true, so a bare switch turns its option on.
      if (string.IsNullOrEmpty(text))
      {
        value = true;
        return true;
      }
      return bool.TryParse(text, out value);
    });

    protected int GetInt(string key, int defaultValue) => Get<int>(key, defaultValue, int.TryParse);

    protected int? GetNullableInt(string key, int? defaultValue) => Get<int?>(key, defaultValue, TryParseNullableInt);

    /// <summary>
    /// The invariant culture makes "1.5" parse the same way whatever the machine's locale is.
    /// </summary>
    protected float GetFloat(string key, float defaultValue) => Get<float>(key, defaultValue, (string text, out float value) => float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value));

    /// <summary>
    /// Empty text falls back to the default, just as a missing key does.
    /// </summary>
    protected string GetString(string key, string defaultValue) => Get<string>(key, defaultValue, (string text, out string value) => !string.IsNullOrEmpty(value = text));

    private TValue Get<TValue>(string key, TValue defaultValue, TryParse<TValue> tryParse) => HasKey(key) ? tryParse(GetValue(key), out var parsed) ? parsed : defaultValue : defaultValue;

    private static bool TryParseNullableInt(string text, out int? value)
    {
      value = null;
      if (int.TryParse(text, out var intValue))
      {
        value = intValue;
        return true;
      }
      return false;
    }

    private delegate bool TryParse<TValue>(string s, out TValue value);
  }
}
