namespace Norsavex.Windows.Forms {
    /// <summary>
    /// The returned information drives collapsing and minimum size.
    /// </summary>
    public interface IContentPanelInformationProvider {
        /// <summary>
        /// Queries the information.
        /// </summary>
        /// <returns>An ContentPanelInformation object.</returns>
        IContentPanelInformation QueryInformation();
    }
}
