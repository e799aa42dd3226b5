namespace Norsavex.Windows.Forms {
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Resources;

    [GeneratedCode ("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), DebuggerNonUserCode]
    internal partial class SR {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal SR() { }

        [EditorBrowsable (EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager {
            get {
                if (resourceMan == null)
                    resourceMan = new ResourceManager ("Norsavex.Windows.Forms.SR", typeof (SR).Assembly);

                return resourceMan;
            }
        }

        [EditorBrowsable (EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture {
            get { return resourceCulture; }

            set { resourceCulture = value; }
        }

        internal static string AbortCommandCaption { get { return ResourceManager.GetString ("AbortCommandCaption", resourceCulture); } }

        internal static string CancelCommandCaption { get { return ResourceManager.GetString ("CancelCommandCaption", resourceCulture); } }

        internal static string CloseCommandCaption { get { return ResourceManager.GetString ("CloseCommandCaption", resourceCulture); } }

        internal static string IgnoreCommandCaption { get { return ResourceManager.GetString ("IgnoreCommandCaption", resourceCulture); } }

        internal static string NoCommandCaption { get { return ResourceManager.GetString ("NoCommandCaption", resourceCulture); } }

        internal static string OkCommandCaption { get { return ResourceManager.GetString ("OkCommandCaption", resourceCulture); } }

        internal static string RetryCommandCaption { get { return ResourceManager.GetString ("RetryCommandCaption", resourceCulture); } }

        internal static string YesCommandCaption { get { return ResourceManager.GetString ("YesCommandCaption", resourceCulture); } }
    }
}
