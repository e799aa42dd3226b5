/*
 * Provides commands identified by CommandKey. Each controller takes its text and image from its
 * key unless they are overridden, runs a handler with a default parameter, and runs only while
 * IsReady is true. Bind links properties of a target to the controller through a BindingContext.
 * Setters raise PropertyChanged through CompareExchange, so bound targets can follow changes.
 * CommandControllerManager creates one controller per key on first request, optionally through a
 * creator, and looks controllers up by shortcut.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
namespace Norsavex.Windows.Forms
{
	public class CommandController : ComponentModel.NotifyPropertyChangedImpl, ICommandController
	{
		static readonly System.ComponentModel.PropertyChangedEventArgs TextChangedEventArgs = new System.ComponentModel.PropertyChangedEventArgs("Text");
		static readonly System.ComponentModel.PropertyChangedEventArgs ImageChangedEventArgs = new System.ComponentModel.PropertyChangedEventArgs("Image");
		static readonly System.ComponentModel.PropertyChangedEventArgs IsReadyChangedEventArgs = new System.ComponentModel.PropertyChangedEventArgs("IsReady");
		/// <summary>
		/// The token returned by Bind lists only the target properties that Bind itself bound, so
		/// Unbind removes those and no others.
		/// </summary>
		sealed class Cookie
		{
			readonly string[] props;
			public Cookie(string[] props)
			{
				this.props = props;
			}
			public IEnumerable<string> Props { get { return this.props; } }
		}
		readonly CommandKey key;
		readonly ComponentModel.BindingContext context;
		bool isReady;
		object parameter;
		Action<object> execute;
		string text;
		Image image;
		public CommandController(CommandKey key, ComponentModel.BindingContext context)
		{
			this.key = key;
			this.context = context;
		}
		protected bool HasHandler { get { return execute != null; } }
		protected virtual bool RunCore(object param)
		{
			if (HasHandler)
			{
				// A parameter given to Run takes priority; null falls back to the value from
				// SetParameter.
				this.execute(param ?? this.parameter);
				return true;
			}
			return false;
		}
		public bool IsReady
		{
			get { return this.isReady; }
			set { this.CompareExchange(ref this.isReady, value, Comparand.Compare, CommandController.IsReadyChangedEventArgs); }
		}
		public Image Image
		{
			get { return image ?? this.key.Image; }
			set { this.CompareExchange(ref this.image, value, Comparand.Compare, CommandController.ImageChangedEventArgs); }
		}
		public Keys Shortcut
		{
			get { return this.key.Shortcut; }
		}
		public string Text
		{
			get { return text ?? this.key.Text; }
			set { this.CompareExchange(ref this.text, value, Comparand.Compare, CommandController.TextChangedEventArgs); }
		}
		public object Bind(object target, IEnumerable<PropertyLink> links)
		{
			var bs = this.context.GetBindings(target);
			var ls = new List<string>(8);
			// Skips target properties that already have a binding in the context, so existing
			// bindings are not replaced and are not listed in the cookie.
			foreach (var l in links.Where(l => !bs.Any(b => string.Equals(b.PropertyName, l.TargetPropertyName))))
			{
				this.context.Bind(target, new ComponentModel.BindingInformation(l.TargetPropertyName, ComponentModel.BindingMode.OneWay, ComponentModel.UpdateMode.Manual), new ComponentModel.BindingDataSource(this, l.SourcePropertyName));
				ls.Add(l.TargetPropertyName);
			}
			return new Cookie(ls.ToArray());
		}
		public bool Run(object param)
		{
			// When not ready, returns false and does not call RunCore.
			return IsReady && this.RunCore(param);
		}
		public void SetHandler(Action<object> handler)
		{
			this.execute = handler;
		}
		public void SetParameter(object param)
		{
			this.parameter = param;
		}
		public void Unbind(object target, object cookie)
		{
			// A cookie not made by Bind, including null, is ignored.
			var props = cookie as Cookie;
			if (props != null)
			{
				foreach (var p in props.Props)
				{
					context.Unbind(target, p);
				}
			}
		}
	}
}
namespace Norsavex.Windows.Forms
{
	public sealed class CommandControllerManager : ICommandControllerManager
	{
		readonly Dictionary<CommandKey, ICommandController> commandControllers;
		readonly Func<CommandKey, ICommandController> creator;
		ComponentModel.BindingContext context;
		public CommandControllerManager() : this(null) { }

		public CommandControllerManager(Func<CommandKey, ICommandController> creator)
		{
			this.creator = creator;
			this.commandControllers = new Dictionary<CommandKey, ICommandController>();
		}
		ICommandController GetCommandController(CommandKey key)
		{
			ICommandController cc;
			if (!this.commandControllers.TryGetValue(key, out cc))
			{
				// A missing creator, or a creator that returns null, falls back to default
				// creation. CommandKey does not override equality, so the cache matches key
				// instances.
				this.commandControllers.Add(key, cc = ((this.creator ?? this.CreateCommandController)(key) ?? this.CreateCommandController(key)));
			}
			return cc;
		}
		ICommandController CreateCommandController(CommandKey key)
		{
			// The BindingContext is made on the first default creation and shared by every
			// controller this manager creates afterwards.
			var context = this.context ?? (this.context = new ComponentModel.BindingContext());
			return new CommandController(key, context);
		}
		public ICommandController this[CommandKey key]
		{
			get { return this.GetCommandController(key); }
		}
		public ICommandController SetHandler(CommandKey key, Action<object> handler)
		{
			var cc = this.GetCommandController(key);
			cc.SetHandler(handler);
			return cc;
		}
		public bool TryFind(Keys shortcut, out ICommandController commandController)
		{
			// Searches only controllers already created; Ok and Close both use Return, so the one
			// found among several with the same shortcut is not fixed.
			commandController = this.commandControllers.Values.FirstOrDefault(cc => cc.Shortcut == shortcut);
			return commandController != null;
		}
	}
}
