/*
 * Pages items from an IItemsDataProvider into fixed-size frames, so a virtual list can ask for any
 * index without loading everything. GetItemCore finds the frame covering an index, or adds one to
 * a bounded circular buffer (three by default) and cleans up any frame evicted. It returns a
 * container from that frame and can start an asynchronous fetch. Results come back through
 * GetItemsCompleted, which fills the frame or, when the reported total differs from the known
 * count, rebuilds all frames around the returned page. Frames subscribe to PropertyChanged on
 * loaded objects and forward changes as absolute indexes; a provider reset rebuilds from offset
 * zero.
 */
namespace Norsavex.Windows.Forms {
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading;
    using Norsavex.Collections.Generic;
    using Norsavex.ComponentModel;

    public abstract class VirtualItemsProvider<TItemContainer> where TItemContainer : class, IVirtualItem {
        /// <summary>
        /// Default capacity of the frame buffer, which bounds how many frames stay cached.
        /// </summary>
        private const int LoadedFrameCount = 3;

        protected const int Indefinite = -1;
        private readonly IItemsDataProvider itemsDataProvider;
        private readonly CircularBuffer<Frame> frames;
        private int? frameSize;
        /// <summary>
        /// Stays Indefinite (-1) until a fetch reports a total; Count reports 0 meanwhile.
        /// </summary>
        private int count = Indefinite;

        protected VirtualItemsProvider(IItemsDataProvider provider, int frameCount = LoadedFrameCount) {
            this.itemsDataProvider = provider;
            this.frames = new CircularBuffer<Frame>(frameCount);
            // Cleanup removes this subscription, so it must run to stop reset handling.
            this.itemsDataProvider.Reset += this.ItemsDataProviderReset;
        }

        public int Count {
            get { return this.IsCountIndefinite ? 0 : this.count; }
        }

        public bool IsCountIndefinite {
            get { return this.count == Indefinite; }
        }

        protected IItemsDataProvider ItemsDataProvider {
            get { return this.itemsDataProvider; }
        }

        protected int FrameSize {
            // Computed lazily on first use and cached until ResetFrameSize; frames created earlier
            // keep their old range.
            get { return (this.frameSize ?? (this.frameSize = this.CalculateFrameSize())).Value; }
        }

        public virtual void Cleanup() {
            foreach (var frame in frames) {
                frame.Cleanup();
            }

            this.frames.Clear();
            this.itemsDataProvider.Reset -= this.ItemsDataProviderReset;
        }

        protected TItemContainer GetItemCore(int index, bool needLoad) {
            Frame frame = this.GetFrame(index, needLoad);

            if (frame == null) {
                return null;
            }

            // Returns null when needLoad is false and no frame covers the index; otherwise index %
            // FrameSize is the slot, e.g. with FrameSize 50, index 123 is slot 23 of the frame
            // starting at 100.
            return frame.GetItem(index % this.FrameSize, needLoad);
        }

        protected void ResetFrameSize() {
            this.frameSize = null;
        }

        protected virtual Cookie CreateGetItemsAsyncCookie(Frame frame) {
            return new Cookie(frame);
        }

        protected virtual void BeginGetItemsAsync(Cookie cookie) {
            // Requests FrameSize items starting at the frame's first index; the cookie travels as
            // user state so the completion can find the frame.
            this.itemsDataProvider.GetItemsAsync(cookie.Offset, this.FrameSize, this.GetItemsCompleted, cookie);
        }

        protected virtual void GetItemsAsyncCompleted(OperationCompletedEventArgs<GetItemsResult> e) {
            var frame = ((Cookie)e.UserState).Frame;

            // A cancelled or failed fetch returns the frame to not-loaded, so a later GetItem with
            // needLoad retries it.
            if (e.Cancelled || e.Error != null) {
                frame.EndLoad(null, true);
                return;
            }

            GetItemsResult r = e.Result;

            // A total that differs from the known count, including the first result while count is
            // Indefinite, discards every frame and keeps one built from this page.
            if (r.Total != this.count) {
                this.RecreateFramesCore(r.Offset, r.Total, this.CreateItemContainers(r.Items));
                return;
            }

            frame.EndLoad(r.Items, false);
        }

        protected virtual void EndGetItemsAsync(Cookie cookie) {
        }

        protected virtual void NotifyItemPropertyChanged(int index) {
        }

        /// <summary>
        /// Cleans up and drops all frames and stores the new total, then seeds one frame at offset;
        /// without items, that frame starts loading at once.
        /// </summary>
        protected virtual void RecreateFramesCore(int offset, int total, TItemContainer[] items = null) {
            foreach (Frame frame in this.frames) {
                frame.Cleanup();
            }

            this.frames.Clear();
            this.count = total;

            Frame newFrame = new Frame(offset, this, items);

            this.frames.Add(newFrame);

            if (items == null) {
                newFrame.BeginLoad();
            }
        }

        protected virtual void ProcessProviderReset(ItemsDataProviderResetEventArgs e) {
            // A positive count is kept; zero or Indefinite becomes Indefinite, so the next
            // result's total triggers a rebuild.
            this.RecreateFramesCore(0, this.count > 0 ? this.count : Indefinite, null);
        }

        protected Frame GetFrame(int index, bool create = true) {
            Frame frame = this.frames.FirstOrDefault(obj => obj.Contains(index));

            if (frame == null && create) {
                int size = this.FrameSize;
                // New frames start at the multiple of FrameSize at or below index, e.g. size 50
                // and index 123 give offset 100 and range 100–149.
                Frame evicted = this.frames.Add(frame = new Frame(index / size * size, this, null));

                if (evicted != null) {
                    evicted.Cleanup();
                }
            }

            return frame;
        }

        protected void Load(Frame frame) {
            if (frame == null) {
                return;
            }

            frame.BeginLoad();
        }

        /// <summary>
        /// Sets each frame's length and the number of items requested per fetch; GetFrame divides
        /// by it, so it must not be zero.
        /// </summary>
        protected abstract int CalculateFrameSize();

        protected abstract TItemContainer CreateItemContainer(object obj = null);

        private TItemContainer[] CreateItemContainers(object[] items) {
            if (items == null) {
                // A null page becomes an empty array, which the Frame constructor pads with null
                // slots and marks as loaded.
                return new TItemContainer[0];
            }

            int i = items.Length;
            TItemContainer[] listViewItems = new TItemContainer[i];

            for (int j = 0; j < i; j++) {
                listViewItems[j] = this.CreateItemContainer(items[j]);
            }

            return listViewItems;
        }

        private void GetItemsCompleted(OperationCompletedEventArgs<GetItemsResult> e) {
            Cookie c = (Cookie)e.UserState;

            // Subclass completion handling runs before EndGetItemsAsync, the hook for work after a
            // fetch.
            this.GetItemsAsyncCompleted(e);
            this.EndGetItemsAsync(c);
        }

        private void ItemsDataProviderReset(object sender, ItemsDataProviderResetEventArgs e) {
            this.ProcessProviderReset(e);
        }


        /// <summary>
        /// Ties a fetch to the frame it was started for; a null frame is rejected.
        /// </summary>
        protected class Cookie {
            private readonly Frame frame;

            public Cookie(Frame frame) {
                this.frame = frame ?? throw new InvalidOperationException();
            }

            public Frame Frame {
                get { return this.frame; }
            }

            public int Offset {
                get { return this.Range.From; }
            }

            public Range Range {
                get { return this.frame.Range; }
            }

            public override string ToString() {
                return this.Range.ToString();
            }
        }

        protected class Frame {
            /// <summary>
            /// State moves from NotLoaded to Loading in BeginLoad, then to Loaded or back to
            /// NotLoaded in EndLoad; a frame built with items starts Loaded.
            /// </summary>
            private const int NotLoadedValue = 0;
            private const int LoadedValue = 1;
            private const int LoadingValue = 2;
            private readonly Range range;
            private readonly TItemContainer[] items;
            /// <summary>
            /// Cleanup sets this to null, after which GetItem, BeginLoad and EndLoad stop using the
            /// provider.
            /// </summary>
            private VirtualItemsProvider<TItemContainer> provider;
            private int loaded = NotLoadedValue;

            public Frame(int offset, VirtualItemsProvider<TItemContainer> provider, TItemContainer[] items) {
                // Covers FrameSize indexes from offset, inclusive at both ends.
                this.range = new Range(offset, offset + provider.FrameSize - 1);
                this.provider = provider;
                this.loaded = items != null ? LoadedValue : NotLoadedValue;
                this.items = this.CreateListViewItemArrayCore(items);

                if (this.loaded == LoadedValue) {
                    for (int i = 0; i < this.items.Length; i++) {
                        TItemContainer container = this.items[i];
                        this.WireEvents(container);
                    }
                }
            }

            public Range Range {
                get { return this.range; }
            }

            public bool Loaded {
                get { return this.loaded == LoadedValue; }
            }

            private bool Loading {
                get { return this.loaded == LoadingValue; }
            }

            internal TItemContainer GetItem(int index, bool needLoad) {
                if (needLoad) {
                    this.BeginLoad();
                }

                var provider = this.provider;

                TItemContainer container;

                // Uses the same lock as EndLoad, so a placeholder created here is later filled in
                // place by EndLoad rather than replaced.
                lock (this.items) {
                    container = this.items[index];
                    if (container == null && provider != null) {
                        // An empty slot gets a placeholder container, so callers receive an object
                        // while the frame still has its provider.
                        this.items[index] = container = provider.CreateItemContainer();
                    }
                }

                return container;
            }

            internal bool Contains(int index) {
                return this.Range.Contains(index);
            }

            internal void BeginLoad() {
                var provider = this.provider;

                // Skips frames that are loaded or already loading, so repeated GetItem calls issue
                // a single fetch.
                if (!this.Loaded && !this.Loading && provider != null) {
                    Interlocked.Exchange(ref this.loaded, LoadingValue);
                    provider.BeginGetItemsAsync(provider.CreateGetItemsAsyncCookie(this));
                }
            }

            internal void EndLoad(object[] array, bool cancel) {
                // Cancellation returns the frame to NotLoaded so BeginLoad can try again.
                Interlocked.Exchange(ref this.loaded, cancel ? NotLoadedValue : LoadedValue);

                if (!cancel) {
                    var provider = this.provider;

                    if (provider != null && array != null) {
                        lock (this.items) {
                            // Only array.Length slots are touched, so a short final page leaves
                            // the trailing slots as they were.
                            for (int i = 0, j = array.Length; i < j; i++) {
                                object obj = array[i];

                                this.WireEvents(obj);

                                if (this.items[i] == null) {
                                    this.items[i] = provider.CreateItemContainer(obj);
                                } else {
                                    this.items[i].Obj = obj;
                                }
                            }
                        }
                    }
                }
            }

            internal void Cleanup() {
                // Only loaded frames were subscribed, so only they are unsubscribed.
                if (this.loaded == LoadedValue) {
                    foreach (TItemContainer container in this.items) {
                        this.WireEvents(container, false);
                    }
                }

                Interlocked.Exchange(ref this.provider, null);
            }

            private void WireEvents(object obj, bool wire = true) {
                if (obj == null) {
                    return;
                }

                object underlying = obj;

                // A container is unwrapped to its object, so events attach to the data item
                // whether a raw object or a container is passed.
                if (obj is IVirtualItem v) {
                    underlying = v.Obj;
                }

                if (underlying is INotifyPropertyChanged) {
                    if (wire) {
                        (underlying as INotifyPropertyChanged).PropertyChanged += this.ItemPropertyChanged;
                    } else {
                        (underlying as INotifyPropertyChanged).PropertyChanged -= this.ItemPropertyChanged;
                    }
                }
            }

            private bool TryGetIndexOf(object item, out int index) {
                if (this.items != null) {
                    for (int i = 0, j = this.items.Length; i < j; i++) {
                        TItemContainer container = this.items[i];

                        if (container != null && object.Equals(container.Obj, item)) {
                            // Converts the slot to an absolute index, e.g. slot 23 of a frame
                            // starting at 100 gives 123.
                            index = this.Range.From + i;
                            return true;
                        }
                    }
                }

                index = -1;
                return false;
            }

            private TItemContainer[] CreateListViewItemArrayCore(TItemContainer[] source) {
                // The length follows the inclusive range, which is FrameSize.
                int length = this.Range.To - this.Range.From + 1;

                // Validate source.
                if (source != null && source.Length == length) {
                    return source; // Nothing to do.
                }

                // Create new array.
                TItemContainer[] items = new TItemContainer[length];

                // Copy existing items.
                if (source != null) {
                    // A shorter source is padded with nulls, and a longer one is cut to the frame
                    // length.
                    Array.Copy(source, items, Math.Min(length, source.Length));
                }
                return items;
            }

            private void ItemPropertyChanged(object sender, PropertyChangedEventArgs e) {
                // The sender is matched against each container's Obj with object.Equals, and the
                // first match wins.
                if (this.TryGetIndexOf(sender, out int index)) {
                    this.provider.NotifyItemPropertyChanged(index);
                }
            }
        }
    }
}
