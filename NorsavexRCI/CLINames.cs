namespace Norsavex.RCI
{
  /// <summary>
  /// Command-line switch names shared between the service and application modes.
  /// Each value must match the text parsed from the arguments, so renaming one breaks existing
  /// launch commands.
  /// </summary>
  static class CLINames
  {
    public const string Run = "r";

    /// <summary>
    /// Never passed on by RootSection.GetArguments.
    /// </summary>
    public const string DeleteOldFiles = "d";

    public const string ConfigPath = "c";

    public const string RunAsService = "service";

    public const string ServiceForControl = "control";

    public const string ServiceForStream = "stream";

    public const string RunAsApplication = "app";

    public const string AppInWinlogon = "winlogon";

    public const string AppInDefault = "default";
  }
}
