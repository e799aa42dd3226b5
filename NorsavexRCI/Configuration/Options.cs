using System.IO;
using System.Text;

namespace Norsavex.RCI.Configuration
{
  /// <summary>
  /// The client's settings: the server it connects to, whether closing the connection window
  /// ends the program, and the reconnect countdowns. Read from the JSON beside the exe, or from
  /// the file given with the -c switch.
  /// </summary>
  public sealed class Options : RootSection
  {
    public string ServerAddress { get; set; }

    public int ServerPort { get; set; }

    public bool ExitOnFormClose { get; set; }

    /// <summary>
    /// Seconds to wait before each reconnect attempt; the last one repeats.
    /// </summary>
    public int[] Timeouts { get; set; } = { 5, 10, 30, 60 };

    protected override void InitCore()
    {
    }

    /// <summary>
    /// A missing default file gives the defaults; a missing file named with -c is an error.
    /// </summary>
    public static Options Load(CommandLineArguments cmd)
    {
      var path = cmd[CLINames.ConfigPath];
      if (string.IsNullOrEmpty(path))
      {
        path = Path.ChangeExtension(AppPath, ".json");
        if (!File.Exists(path))
          return Create<Options>(cmd, new MemoryStream(Encoding.UTF8.GetBytes("{}")));
      }
      return Create<Options>(cmd, File.OpenRead(path));
    }
  }
}
