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
    internal class ChangePasswordFormRESX {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ChangePasswordFormRESX() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Norsavex.RCI.UI.ChangePasswordForm.ChangePasswordFormRESX", typeof(ChangePasswordFormRESX).Assembly);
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
        ///   Looks up a localized string similar to Re-confirm password.
        /// </summary>
        internal static string ConfirmPasswordCaption {
            get {
                return ResourceManager.GetString("ConfirmPasswordCaption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        internal static System.Drawing.Icon Icon {
            get {
                object obj = ResourceManager.GetObject("Icon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to New password.
        /// </summary>
        internal static string NewPasswordCaption {
            get {
                return ResourceManager.GetString("NewPasswordCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The password must contain at least one uppercase latin letter.
        ///Example: A..Z.
        /// </summary>
        internal static string PasswordCapitalLetterRequirementCaption {
            get {
                return ResourceManager.GetString("PasswordCapitalLetterRequirementCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Password fields must match.
        /// </summary>
        internal static string PasswordEqualsRequirementCaption {
            get {
                return ResourceManager.GetString("PasswordEqualsRequirementCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The password must contain at least 6 characters.
        ///Example: 123456..
        /// </summary>
        internal static string PasswordLengthRequirementCaption {
            get {
                return ResourceManager.GetString("PasswordLengthRequirementCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The password must contain at least one numeric character.
        ///Example: 0..9.
        /// </summary>
        internal static string PasswordNumberRequirementCaption {
            get {
                return ResourceManager.GetString("PasswordNumberRequirementCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Special password requirements.
        /// </summary>
        internal static string PasswordRequirementCaption {
            get {
                return ResourceManager.GetString("PasswordRequirementCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The password must contain at least one lowercase latin letter.
        ///Example: a..z.
        /// </summary>
        internal static string PasswordSmallLetterRequirementCaption {
            get {
                return ResourceManager.GetString("PasswordSmallLetterRequirementCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The password contains characters not admissioned to use.
        ///Use only lower and upper latin letters, numeric, dash or underline symbols.
        /// </summary>
        internal static string PasswordSymbolRequirementCaption {
            get {
                return ResourceManager.GetString("PasswordSymbolRequirementCaption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Password changing.
        /// </summary>
        internal static string Title {
            get {
                return ResourceManager.GetString("Title", resourceCulture);
            }
        }
    }
}
