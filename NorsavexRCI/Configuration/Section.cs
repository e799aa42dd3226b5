using System.Globalization;

namespace Norsavex.RCI.Configuration
{
  public abstract class Section
  {
    public abstract bool HasKey(string key);
    public abstract string GetValue(string key);

    protected abstract void InitCore();

    /// <summary>
    /// A key given with no value counts as true, so a bare switch turns the option on.
    /// </summary>
    protected bool GetBool(string key, bool tacite) => Get<bool>(key, tacite, (string k, out bool v) =>
    {
      if (string.IsNullOrEmpty(k))
      {
        v = true;
        return true;
      }
      return bool.TryParse(k, out v);
    });

    /// <summary>
    /// Parsed with the current culture, unlike GetFloat.
    /// </summary>
    protected int GetInt(string key, int tacite) => Get<int>(key, tacite, int.TryParse);

    protected int? GetNullableInt(string key, int? tacite) => Get<int?>(key, tacite, TryParseNullableInt);

    /// <summary>
    /// Invariant culture, so "1.5" parses the same whatever the machine locale.
    /// </summary>
    protected float GetFloat(string key, float tacite) => Get<float>(key, tacite, (string k, out float v) => float.TryParse(k, NumberStyles.Float, CultureInfo.InvariantCulture, out v));

    /// <summary>
    /// An empty value falls back to the default rather than giving an empty string.
    /// </summary>
    protected string GetString(string key, string tacite) => Get<string>(key, tacite, (string k, out string v) => !string.IsNullOrEmpty(v = k));

    /// <summary>
    /// The default is returned both when the key is absent and when its value fails to parse.
    /// </summary>
    private TValue Get<TValue>(string key, TValue tacite, TryParse<TValue> tryParse) => HasKey(key) ? tryParse(GetValue(key), out var v) ? v : tacite : tacite;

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
