using System;
using System.Collections.Generic;
using Norsavex.ComponentModel;
using Norsavex.Windows.Forms;
using Xunit;

namespace Norsavex.Tests
{
    public class DialogTests
    {
        sealed class MemoryStorage : IStorage
        {
            readonly Dictionary<Guid, byte[]> blobs = new Dictionary<Guid, byte[]>();
            public byte[] Get(Guid id) { byte[] data; return blobs.TryGetValue(id, out data) ? data : null; }
            public void Put(Guid id, byte[] data) { blobs[id] = data; }
        }

        sealed class PageOption : Option
        {
            readonly BooleanProperty flag;
            public PageOption() : this(new StableObject(new Guid("0d5d0c1e-6a52-4d3e-9f55-2f3f6f0a7b11"))) { }
            PageOption(StableObject store) : base(store, "Page", storable: true)
            {
                store.Properties.Add(flag = new BooleanProperty(new Guid("8b0f5a44-1c0e-4f43-8d3c-54a1b7c2e901"), false));
            }
            public bool Flag { get { return flag.Value; } set { flag.Value = value; } }
            protected override Option Create() { return new PageOption(); }
            public override void Assign(object item) { Flag = ((PageOption)item).Flag; }
        }

        sealed class RootOption : Option
        {
            public RootOption() : base(new StableObject(new Guid("3f6a2b9e-0c1d-4e2f-8a3b-4c5d6e7f8091")), "Options") { AddChild(new PageOption()); }
            public PageOption Page { get { return (PageOption)((IList<Option>)Children)[0]; } }
            protected override Option Create() { return new RootOption(); }
            public override void Assign(object item) { Page.Assign(((RootOption)item).Page); }
        }

        [Fact]
        public void OptionRoundTripsThroughTheStore()
        {
            var storage = new MemoryStorage();
            var root = new RootOption();
            root.Page.Flag = true;
            StableObjectStoreImpl.Create(storage).Save(root.StableObject);

            var restored = new RootOption();
            Assert.False(restored.Page.Flag);
            StableObjectStoreImpl.Create(storage).Load(restored.StableObject);
            Assert.True(restored.Page.Flag);

            restored.Reset();
            Assert.False(restored.Page.Flag);
        }
    }
}
