namespace Norsavex.Windows.Forms {
    /// <summary>
    /// Run returns whether a match was found.
    /// </summary>
    public interface ITreeViewSearchEngine {
        /// <summary>
        /// Searches the name that starts with the specified text.
        /// </summary>
        /// <param name="text">The text.</param>
        bool Run(string text);
    }
}
