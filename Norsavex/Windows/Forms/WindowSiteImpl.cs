namespace Norsavex.Windows.Forms {
    /// <summary>
    /// Represents a window site that enables a Windows Forms control to communicate with its container.
    /// </summary>
    public sealed class WindowSiteImpl : IWindowSite {
        /// <summary>
        /// Holds the window.
        /// </summary>
        private readonly System.Windows.Forms.IWin32Window window;

        /// <summary>
        /// Holds the form.
        /// </summary>
        private readonly System.Windows.Forms.Form form;

        /// <summary>
        /// Initializes a new instance of the <see cref="WindowSiteImpl" /> class.
        /// </summary>
        /// <param name="window">The <see cref="System.Windows.Forms.IWin32Window" />.</param>
        public WindowSiteImpl(System.Windows.Forms.IWin32Window window) {
            this.window = window;
            // Null when the window is not a Form; then SetResult and Close do nothing.
            form = window as System.Windows.Forms.Form;
        }

        /// <summary>
        /// Gets the <see cref="System.Windows.Forms.IWin32Window" />.
        /// </summary>
        /// <value>The <see cref="System.Windows.Forms.IWin32Window" />.</value>
        public System.Windows.Forms.IWin32Window Window { get { return window; } }

        /// <summary>
        /// Sets the dialog result of the form.
        /// </summary>
        /// <param name="result">The dialog result.</param>
        void IWindowSite.SetResult(System.Windows.Forms.DialogResult result) {
            // On a modal form, setting a result other than None also closes it in Windows Forms.
            if (form != null) form.DialogResult = result;
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        void IWindowSite.Close() {
            if (form != null) form.Close();
        }
    }
}
