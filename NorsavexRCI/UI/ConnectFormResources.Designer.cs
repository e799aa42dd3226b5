namespace Norsavex.RCI.UI {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // Данный класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ConnectFormResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ConnectFormResources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Norsavex.RCI.UI.Connection.ConnectFormResources", typeof(ConnectFormResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save {0} in local address book.
        /// </summary>
        internal static string AddToContactsHint {
            get {
                return ResourceManager.GetString("AddToContactsHint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to After access locking.
        /// </summary>
        internal static string AtferCaption {
            get {
                return ResourceManager.GetString("AtferCaption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Clear {0}.
        /// </summary>
        internal static string ClearPermanentPasswordHint {
            get {
                return ResourceManager.GetString("ClearPermanentPasswordHint", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remote control with keyboard and mouse.
        /// </summary>
        internal static string ControlHint {
            get {
                return ResourceManager.GetString("ControlHint", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Service control.
        /// </summary>
        internal static string ControlServiceCaption {
            get {
                return ResourceManager.GetString("ControlServiceCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Copy {0} to clipboard.
        /// </summary>
        internal static string CopyLoginPasswordHint {
            get {
                return ResourceManager.GetString("CopyLoginPasswordHint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to To the expiration of the license.
        /// </summary>
        internal static string ExpireCaption {
            get {
                return ResourceManager.GetString("ExpireCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to License expiration.
        /// </summary>
        internal static string ExpiredCaption {
            get {
                return ResourceManager.GetString("ExpiredCaption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Connect via Windows File Transfer.
        /// </summary>
        internal static string FileTransferHint {
            get {
                return ResourceManager.GetString("FileTransferHint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New connection.
        /// </summary>
        internal static string FormTitle {
            get {
                return ResourceManager.GetString("FormTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ID.
        /// </summary>
        internal static string IdCaption {
            get {
                return ResourceManager.GetString("IdCaption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Password.
        /// </summary>
        internal static string PasswordCaption {
            get {
                return ResourceManager.GetString("PasswordCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Basic license.
        /// </summary>
        internal static string PermanentLicenseCaption {
            get {
                return ResourceManager.GetString("PermanentLicenseCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Permanent password is empty.
        /// </summary>
        internal static string PermanentPasswordIsEmpty {
            get {
                return ResourceManager.GetString("PermanentPasswordIsEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Set/change {0}.
        /// </summary>
        internal static string SetPermanentPasswordHint {
            get {
                return ResourceManager.GetString("SetPermanentPasswordHint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Preview license.
        /// </summary>
        internal static string TemporaryLicenseCaption {
            get {
                return ResourceManager.GetString("TemporaryLicenseCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Your {0}.
        /// </summary>
        internal static string YourIdCaption {
            get {
                return ResourceManager.GetString("YourIdCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Your {0}.
        /// </summary>
        internal static string YourPasswordCaption {
            get {
                return ResourceManager.GetString("YourPasswordCaption", resourceCulture);
            }
        }
    }
}
