using System;
using System.IO;
using Norsavex.ComponentModel;
using Norsavex.Windows.Forms;

namespace Norsavex.RCI.UI
{
    /// <summary>
    /// OK is ready while the name is not blank and holds no character a file name may not have.
    /// </summary>
    internal sealed class ItemNameFormContext : NotifyPropertyChangedImpl
    {
        readonly ICommandController ok;
        string name;

        public ItemNameFormContext(IServiceProvider sp, string caption, string name)
        {
            Caption = caption;
            this.name = name;
            ok = ServiceProvider.GetService<ICommandControllerManager>(sp).InitCommandController(DialogCommands.Ok, null, IsValid(name));
        }

        public string Caption { get; }

        public string Name
        {
            get { return name; }
            set
            {
                if (CompareExchange(ref name, value, Comparand.CompareString))
                    ok.IsReady = IsValid(value);
            }
        }

        static bool IsValid(string value)
            => !string.IsNullOrWhiteSpace(value) && value.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && value.IndexOfAny(new[] { '/', '\\' }) < 0 && value.Trim() != "." && value.Trim() != "..";
    }
}
