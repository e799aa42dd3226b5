namespace Norsavex.RCI
{
    /// <summary>
    /// Command line switch names. Each value must match the text parsed from the arguments, so
    /// renaming one breaks existing launch commands.
    /// </summary>
    static class CLINames
    {
        public const string Run = "r";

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
