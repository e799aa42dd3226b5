using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace Norsavex.RCI.Configuration
{
  /// <summary>
  /// Window state that is kept between runs: which panels of the connection window are
  /// collapsed. Every change is written to the file it was loaded from.
  /// </summary>
  public sealed class UIOptions
  {
    private string path;
    private bool leftPanelCollapsed;
    private bool rightPanelCollapsed;

    public bool LeftPanelCollapsed
    {
      get => leftPanelCollapsed;
      set
      {
        leftPanelCollapsed = value;
        Save();
      }
    }

    public bool RightPanelCollapsed
    {
      get => rightPanelCollapsed;
      set
      {
        rightPanelCollapsed = value;
        Save();
      }
    }

    /// <summary>
    /// A missing or unreadable file gives the defaults.
    /// </summary>
    public static UIOptions Load(string path)
    {
      UIOptions result = null;
      if (File.Exists(path))
      {
        try
        {
          result = JsonConvert.DeserializeObject<UIOptions>(File.ReadAllText(path, Encoding.UTF8));
        }
        catch (JsonException)
        {
        }
      }
      result = result ?? new UIOptions();
      result.path = path;
      return result;
    }

    private void Save()
    {
      if (path != null)
      {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, JsonConvert.SerializeObject(this), Encoding.UTF8);
      }
    }
  }
}
