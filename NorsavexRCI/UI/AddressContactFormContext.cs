/*
 * Holds the editable state of the add/edit contact dialog and decides when its Ok command may be
 * used. Each property setter stores a new value through CompareExchange. Only when the value
 * actually changed does it recompute Ok readiness, using the current values and the snapshot taken
 * in the constructor. After the dialog, Assign copies the values into a Contact.
 */
using System;
using Norsavex.ComponentModel;
using Norsavex.Windows.Forms;

namespace Norsavex.RCI.UI {
    internal class AddressContactFormContext : NotifyPropertyChangedImpl {
        
        /// <summary>
        /// Snapshot of the starting values. Ok stays disabled while all four current values still
        /// equal it, so an unchanged edit cannot be confirmed.
        /// </summary>
        private readonly (int? id, string password, string name, string comment) store;

        private int? id;
        public int? Id {
            get => id;
            set {
                if (CompareExchange(ref id, value, Comparand.Compare)) {
                    UpdateReady();
                }
            }
        }

        /// <summary>
        /// One converter instance is shared by every context and exposed statically for binding Id.
        /// </summary>
        public static IValueConverter IdConverter { get; } = new Int2StringConverter();

        private string password;
        public string Password {
            get => password;
            set {
                if (CompareExchange(ref password, value, Comparand.Compare)) {
                    UpdateReady();
                }
            }
        }

        private string name;
        public string Name {
            get => name;
            set {
                if (CompareExchange(ref name, value, Comparand.Compare)) {
                    UpdateReady();
                }
            }
        }

        private string comment;
        public string Comment {
            get => comment;
            set {
                if (CompareExchange(ref comment, value, Comparand.Compare)) {
                    UpdateReady();
                }
            }
        }

        private readonly ICommandController ok;

        /// <summary>
        /// In add mode, name and comment start null, so typing any non-empty Name makes Ok ready
        /// once an Id is set. For example, with id 123 and a password, the snapshot is (123,
        /// password, null, null).
        /// </summary>
        public AddressContactFormContext(IServiceProvider sp, int? id, string password) : this(sp, id, password, null, null, true) { }
        public AddressContactFormContext(IServiceProvider sp, int id, string password, string name, string comment) : this(sp, id, password, name, comment, false) { }

        private AddressContactFormContext(IServiceProvider sp, int? id, string password, string name, string comment, bool @new) {
            FormCaption = @new ? RESX.AddContactFormCaption : RESX.EditContactFormCaption;
            FormIcon = @new ? RESX.AddFormIcon : RESX.EditFormIcon;

            // Fields are set directly, bypassing the setters, so no change notification or
            // readiness check runs here. Ok keeps the state InitCommandController gave it until
            // the first real change.
            this.id = id;
            this.password = password;
            this.name = name;
            this.comment = comment;

            ICommandControllerManager ccm = ServiceProvider.GetService<ICommandControllerManager>(sp);
            ok = ccm.InitCommandController(DialogCommands.Ok);

            store = (id, password, name, comment);
        }

        public string FormCaption { get; }

        public System.Drawing.Icon FormIcon { get; }

        public void Assign(Contact contact) {
            // Id.Value throws InvalidOperationException when Id is null; GetReadyCore keeps Ok not
            // ready in that case.
            contact.Id = Id.Value;
            contact.Password = Password;
            contact.Name = Name;
            contact.Comment = Comment;            
        }

        private void UpdateReady() {
            ok.IsReady = GetReadyCore();
        }

        private bool GetReadyCore() {
            
            if (Id == null) {
                return false;
            }

            if (string.IsNullOrEmpty(Name)) {
                return false;
            }

            // Culture-sensitive equality treats null and empty as different, so clearing a comment
            // that started null to an empty string counts as a change.
            if (Id == store.id && string.Equals(Password, store.password, StringComparison.CurrentCulture) && string.Equals(Name, store.name, StringComparison.CurrentCulture) && string.Equals(Comment, store.comment, StringComparison.CurrentCulture)) {
                return false;
            }

            return true;
        }
    }
}
