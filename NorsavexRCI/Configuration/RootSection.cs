/*
 * Top-level configuration section. Create deserializes it from JSON and then binds the parsed
 * command-line arguments, so that lookups from this section and its children resolve against them
 * when InitCore runs. Save serializes the section back to a JSON file.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace Norsavex.RCI.Configuration
{
  public abstract class RootSection : Section
  {
    /// <summary>
    /// Path of the entry executable (of this assembly where a host has none); Save writes its JSON
    /// beside it with the same base name.
    /// </summary>
    public static string AppPath => (Assembly.GetEntryAssembly() ?? typeof(RootSection).Assembly).Location;
    public static string AppFolder { get; } = Path.GetDirectoryName(AppPath);

    private CommandLineArguments arguments;

    /// <summary>
    /// Rebuilds the argument text from the bound arguments. It keeps only the keys the optional
    /// predicate accepts and always drops the delete-old-files switch. It returns an empty string
    /// when no arguments are bound.
    /// </summary>
    public string GetArguments(Predicate<string> predicate = null)
    {
      return arguments != null
        ? arguments.ToString((key) =>
        {
          if (predicate != null && !predicate(key))
            return false;
          return !string.Equals(key, CLINames.DeleteOldFiles);
        })
        : string.Empty;
    }

    public override string GetValue(string key)
    {
      return arguments?[key];
    }

    public override bool HasKey(string key)
    {
      return arguments?.HasKey(key) ?? false;
    }

    public void Save()
    {
      // Passing false overwrites any existing file instead of appending to it.
      using (var sw = new StreamWriter(Path.ChangeExtension(AppPath, ".json"), false, Encoding.UTF8))
      {
        var js = new JsonSerializer();
        using (var jw = new JsonTextWriter(sw))
          js.Serialize(jw, this);
      }
    }

    private void Init(CommandLineArguments arguments)
    {
      this.arguments = arguments;
      InitCore();
    }

    public static TConfig Create<TConfig>(CommandLineArguments arguments, Stream stream) where TConfig : RootSection
    {
      using (var reader = new StreamReader(stream))
      {
        var js = new JsonSerializer();
        var cfg = (TConfig)js.Deserialize(reader, typeof(TConfig));
        // Arguments are bound after deserialization, so InitCore can already read command-line
        // keys.
        cfg.Init(arguments);
        return cfg;
      }
    }
  }
}
