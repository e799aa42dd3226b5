using System;
using System.Collections.Generic;
using System.Text;

namespace Norsavex.RCI.Configuration
{
  /// <summary>
  /// Switches of the form "-key" or "-key value" (see CLINames). A word that does not start with
  /// '-' is the value of the switch before it. Keys ignore case; the order is kept for ToString.
  /// </summary>
  public sealed class CommandLineArguments
  {
    private readonly List<KeyValuePair<string, string>> items = new List<KeyValuePair<string, string>>();

    public CommandLineArguments(params string[] args)
    {
      foreach (var arg in args ?? Array.Empty<string>())
      {
        if (arg.Length > 1 && arg[0] == '-')
          items.Add(new KeyValuePair<string, string>(arg.TrimStart('-'), string.Empty));
        else if (items.Count > 0 && items[items.Count - 1].Value.Length == 0)
          items[items.Count - 1] = new KeyValuePair<string, string>(items[items.Count - 1].Key, arg);
        else
          throw new ArgumentException("The value '" + arg + "' has no switch before it.");
      }
    }

    /// <summary>
    /// The value of a switch, an empty string for a bare switch, or null when it is absent.
    /// </summary>
    public string this[string key]
    {
      get
      {
        var index = IndexOf(key);
        return index < 0 ? null : items[index].Value;
      }
    }

    public bool HasKey(string key) => IndexOf(key) >= 0;

    public override string ToString() => ToString(null);

    /// <summary>
    /// Rebuilds a command line from the switches that keep accepts, quoting values with spaces.
    /// </summary>
    public string ToString(Predicate<string> keep)
    {
      var result = new StringBuilder();
      foreach (var item in items)
      {
        if (keep != null && !keep(item.Key))
          continue;
        if (result.Length > 0)
          result.Append(' ');
        result.Append('-').Append(item.Key);
        if (item.Value.Length > 0)
          result.Append(' ').Append(item.Value.IndexOf(' ') >= 0 ? "\"" + item.Value + "\"" : item.Value);
      }
      return result.ToString();
    }

    private int IndexOf(string key)
    {
      return items.FindIndex(i => string.Equals(i.Key, key, StringComparison.OrdinalIgnoreCase));
    }
  }
}
