using System;
using System.Collections.Generic;
using System.IO;
using Norsavex.ComponentModel;
using Norsavex.Windows.Forms;

namespace Norsavex.Example
{
    /// <summary>
    /// The option tree the example edits: one page with one switch, kept in files through the
    /// stable-object store.
    /// </summary>
    public sealed class ExampleOptions : Option
    {
        private static readonly Guid RootId = new Guid("5c3e4a61-2f0b-4d7e-9a18-6b2c0d9e7f31");
        private static readonly IStableObjectStore Store = StableObjectStoreImpl.Create(new FileStorage(
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Norsavex.Example")));

        public ExampleOptions() : base(new StableObject(RootId), "Options")
        {
            AddChild(new GeneralOption());
        }

        public GeneralOption General { get { return (GeneralOption)((IList<Option>)Children)[0]; } }

        public void Load() { Store.Load(StableObject); }
        public void Save() { Store.Save(StableObject); }

        protected override Option Create() { return new ExampleOptions(); }
        public override void Assign(object item) { General.Assign(((ExampleOptions)item).General); }

        private sealed class FileStorage : IStorage
        {
            private readonly string folder;
            public FileStorage(string folder) { this.folder = folder; }
            private string PathOf(Guid id) { return Path.Combine(folder, id.ToString("N") + ".xml"); }
            public byte[] Get(Guid id) { return File.Exists(PathOf(id)) ? File.ReadAllBytes(PathOf(id)) : null; }
            public void Put(Guid id, byte[] data)
            {
                Directory.CreateDirectory(folder);
                File.WriteAllBytes(PathOf(id), data);
            }
        }
    }

    public sealed class GeneralOption : Option
    {
        private static readonly Guid PageId = new Guid("a4d7c2e8-3b91-4f06-8e5a-1c2b3d4e5f60");
        private static readonly Guid ConfirmExitId = new Guid("e9b1f3a2-7c64-4d58-b0a9-8f7e6d5c4b3a");
        private readonly BooleanProperty confirmExit;

        public GeneralOption() : this(new StableObject(PageId)) { }
        private GeneralOption(StableObject store) : base(store, "General", storable: true, editorType: typeof(GeneralOptionEditor))
        {
            store.Properties.Add(confirmExit = new BooleanProperty(ConfirmExitId, false));
        }

        public bool ConfirmExit
        {
            get { return confirmExit.Value; }
            set
            {
                if (confirmExit.Value == value) { return; }
                confirmExit.Value = value;
                OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("ConfirmExit"));
            }
        }

        protected override Option Create() { return new GeneralOption(); }
        public override void Assign(object item) { ConfirmExit = ((GeneralOption)item).ConfirmExit; }
    }

    public sealed class GeneralOptionEditor : OptionEditor
    {
        public GeneralOptionEditor() : base(new LayoutDataProvider(typeof(GeneralOptionEditor))) { }
    }
}
