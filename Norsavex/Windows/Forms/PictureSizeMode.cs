namespace Norsavex.Windows.Forms {
    /// <summary>
    /// None is 0, so a picture is not fitted unless asked.
    /// </summary>
    public enum PictureSizeMode {
        None,
        Fit
    }
}
