/*
 * Holds the name and comment edited in the folder dialog and keeps its Ok command ready only for
 * an acceptable change. Setters recompute readiness only when CompareExchange reports a changed
 * value, comparing against the snapshot taken in the constructor. Assign then copies both values
 * into a Folder.
 */
using System;
using Norsavex.ComponentModel;
using Norsavex.Windows.Forms;

namespace Norsavex.RCI.UI {
    internal class AddressFolderFormContext : NotifyPropertyChangedImpl {
        private readonly ICommandController ok;
        
        private readonly (string name, string comment) store;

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

        /// <summary>
        /// Add mode starts with a (null, null) snapshot, so entering Name "Work" makes Ok ready.
        /// </summary>
        public AddressFolderFormContext(IServiceProvider sp) : this(sp, null, null, true) {}
        public AddressFolderFormContext(IServiceProvider sp, string name, string comment) : this(sp, name, comment, false) { }

        private AddressFolderFormContext(IServiceProvider sp, string name, string comment, bool @new) {
            FormCaption = @new ? RESX.AddFolderFormCaption : RESX.EditFolderFormCaption;
            FormIcon = @new ? RESX.AddFormIcon : RESX.EditFormIcon;

            // Fields are set directly, so no readiness check runs until a setter sees a change.
            this.name = name;
            this.comment = comment;

            ICommandControllerManager ccm = ServiceProvider.GetService<ICommandControllerManager>(sp);
            ok = ccm.InitCommandController(DialogCommands.Ok);

            store = (name, comment);
        }

        public string FormCaption { get; }

        public System.Drawing.Icon FormIcon { get; }

        public void Assign(Folder folder) {
            folder.Name = Name;
            folder.Comment = Comment;
        }

        private void UpdateReady() {
            ok.IsReady = GetReadyCore();            
        }

        private bool GetReadyCore() {
            if (string.IsNullOrEmpty(Name)) {
                return false;
            }
            // Edit example: starting from ("Work", "x"), changing Comment to "y" enables Ok, and
            // changing it back to "x" disables it again. Null and empty strings count as
            // different.
            if (string.Equals(Name, store.name, StringComparison.CurrentCulture) && string.Equals(Comment, store.comment, StringComparison.CurrentCulture)) {
                return false;
            }
            return true;
        }
    }
}
