/*
 * Backs an options dialog: it exposes a caption, an icon, a tree source over an Option hierarchy,
 * the selected node and the editor shown for it. Setting Current, or calling Loaded, restarts a
 * one-shot 200 ms timer. When the timer fires, the callback moves onto the UI thread taken from
 * the service provider and picks an editor for the selected Option's EditorType from a cache that
 * creates one instance per type. Assigning Editor passes the current node to it through
 * AssignSource, and disposing stops further switches and disposes the timer and the cached
 * editors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Reflection;
using Norsavex.Collections.Generic;
using Norsavex.ComponentModel;

namespace Norsavex.Windows.Forms
{
	internal sealed class OptionFormContext : NotifyPropertyChangedImpl, IDisposable
	{
		private static readonly PropertyChangedEventArgs EditorChangedEventArgs =
			new PropertyChangedEventArgs("Editor");

		private readonly string caption;
		private readonly Icon icon;

		private readonly IHierarchicalSource hierarchicalSource;

		private readonly IServiceProvider serviceProvider;

		private object current;
		private object editor;

		private readonly Timer timer;
		private readonly EditorCache editorCache;
		private volatile bool disposed;

		public OptionFormContext(string caption, Icon icon, Option root, IServiceProvider serviceProvider)
		{
			this.caption = caption ?? SR.OptionFormCaption;
			this.icon = icon ?? SR.OptionForm;

			this.hierarchicalSource = new HierarchicalSourceImpl(root);

			// A null root has already thrown in HierarchicalSourceImpl on the line above, before
			// Children is read; a root with no children leaves current null.
			this.current = root.Children.FirstOrDefault();

			this.serviceProvider = serviceProvider;

			// The timer starts stopped, with an infinite due time and period, and is armed only by
			// OnCurrentChanged.
			this.timer = new Timer(Callback, null, Timeout.Infinite, Timeout.Infinite);
			this.editorCache = new EditorCache();
		}

		~OptionFormContext()
		{
			this.Dispose(false);
		}

		public string Caption
		{
			get { return this.caption; }
		}

		public Icon Icon
		{
			get { return this.icon; }
		}

		public IHierarchicalSource Source
		{
			get { return this.hierarchicalSource; }
		}

		public object Current
		{
			get { return this.current; }
			set
			{
				if (Object.Equals(this.current, value)) { return; }
				this.current = value;
				this.OnCurrentChanged();
			}
		}

		public object Editor
		{
			get { return this.editor; }
			set
			{
				base.CompareExchange
				(
					ref this.editor,
					value,
					Comparand.Compare,
					OptionFormContext.EditorChangedEventArgs
				);
				// This reads the stored field after the exchange rather than value, and it runs on
				// every assignment.
				var target = this.editor as OptionEditor;
				if (target != null)
				{
					target.AssignSource(this.current);
				}
			}
		}

		public void Loaded(Object sender, EventArgs e)
		{
			this.OnCurrentChanged();
		}

		private void OnCurrentChanged()
		{
			// Each call resets the due time to 200 ms with no period, so quick selection changes
			// collapse into one editor switch 200 ms after the last change.
			this.timer.Change(200, Timeout.Infinite);
		}

		private void ChangedEditor()
		{
			if (this.disposed) { return; }
			var option = this.current as Option;
			if (option == null)
			{
				this.Editor = null;
				return;
			}

			var editorType = option.EditorType;
			// An EditorType that does not derive from OptionEditor makes the cache throw
			// InvalidOperationException.
			this.Editor = (editorType != null) ? this.editorCache[editorType] : null;
		}

		private void Callback(Object state)
		{
			if (this.disposed) { return; }
			// Invoke blocks the timer thread until ChangedEditor has finished on the UI thread.
			var context = ServiceProvider.GetService<ISynchronizeInvoke>(this.serviceProvider);
			if (context.InvokeRequired)
			{
				context.Invoke(new Action(this.ChangedEditor), null);
				return;
			}
			this.ChangedEditor();
		}

		private void Dispose(Boolean disposing)
		{
			// The finalizer path does nothing; only an explicit Dispose sets the flag and releases
			// the timer and cache.
			if (!disposing)
				return;
			this.disposed = true;
			this.timer.Dispose();
			this.editorCache.Dispose();
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		#region InnerClass
		private sealed class HierarchicalSourceImpl : IHierarchicalSource
		{
			private readonly Option root;

			public HierarchicalSourceImpl(Option root)
			{
				if (root == null) { throw new ArgumentNullException("root"); }
				this.root = root;
			}

			public bool LazyLoad
			{
				get { return false; }
			}

			public bool AutoExpand
			{
				get { return false; }
			}

			public bool CanHasChildrenQuery
			{
				get { return false; }
			}

			/// <summary>
			/// Climbs Parent links from node, combining each Option with the path built so far, and
			/// stops at root without adding it; root itself or a non-Option node yields null.
			/// </summary>
			public Node<Object> GetPath(Object node)
			{
				var op = node as Option;
				Node<Object> path = null;
				while (op != null && !Object.Equals(op, this.root))
				{
					path = new Node<Object>(op) + path;
					op = op.Parent;
				}
				return path;
			}

			public bool ShouldGetChildrenAsync(Object parent)
			{
				return false;
			}

			public Object[] GetChildren(Object parent)
			{
				// A null or non-Option parent yields the root's top-level children.
				return ((parent as Option) ?? this.root).Children.Cast<Object>().ToArray<Object>();
			}

			public void GetChildrenAsync(Object parent, OperationCompletedHandler<Object[]> completed, Object userData)
			{
				throw new NotSupportedException();
			}

			public Boolean HasChildren(Object parent)
			{
				throw new NotSupportedException();
			}

			public event EventHandler<HierarchicalSourceChangedEventArgs> Changed
			{
				// Handlers are discarded, so this source never raises Changed.
				add { }
				remove { }
			}
		}

		private sealed class EditorCache : IDisposable
		{
			private Dictionary<Type, OptionEditor> cache;

			public EditorCache()
			{
				this.cache = new Dictionary<Type,OptionEditor>();
			}

			~EditorCache()
			{
				this.Dispose(false);
			}

			/// <summary>
			/// A null type gives null. A type not assignable to OptionEditor throws. Otherwise the
			/// first request builds the editor with its parameterless constructor, and later
			/// requests get that same instance.
			/// </summary>
			public OptionEditor this[Type type]
			{
				get
				{
					if (type == null) { return null; }
					if (typeof(OptionEditor).IsAssignableFrom(type))
					{
						OptionEditor editor;
						if (this.cache.TryGetValue(type, out editor))
							return editor;
						editor = (OptionEditor)Activator.CreateInstance(type);
						this.cache.Add(type, editor);
						return editor;
					}
					throw new InvalidOperationException();
				}
			}

			private void Dispose(Boolean disposing)
			{
				if (!disposing)
					return;
				// Copies the editors out before dropping the dictionary, then disposes each
				// non-null one.
				OptionEditor[] o = new OptionEditor[cache.Values.Count];
				cache.Values.CopyTo(o, 0);
				cache = null;
				foreach (var editor in o)
					if (editor != null)
						editor.Dispose();
			}

			public void Dispose()
			{
				GC.SuppressFinalize(this);
				this.Dispose(true);
			}
		}
		#endregion InnerClass
	}
}
