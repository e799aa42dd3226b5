/*
 * A markup extension registered under the keyword "Command". It resolves a CommandKey from a
 * static property named in the markup text and provides the manager's controller for that key,
 * after setting its parameter. The parameter may be a literal string or a nested markup extension,
 * and a nested one decides whether this extension is delayed. Register must be called before the
 * keyword is recognised.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using Norsavex.Xaml;
using Norsavex.Xaml.Extensions;
namespace Norsavex.Windows.Forms
{
	public sealed class CommandExtension : Norsavex.Xaml.Extensions.MarkupExtension
	{
		const string KeyWord = "Command";
		const string KeyProp = "Key";
		const string ParameterProp = "Parameter";
		static readonly PropertyDescriptor ParameterProperty = TypeDescriptor.GetProperties(typeof(CommandExtension)).Find(ParameterProp, true);
		bool shouldDelay;

		public CommandExtension() { }
		private CommandExtension(string value)
			: base(value) { }
		public CommandKey Key { get; set; }
		public object Parameter { get; set; }
		protected override void Parse(PropertyDescriptor property, DeserializationContext context, string text)
		{
			var p = new KeyValueParser();
			p.Parse(text);
			// The key may be given by name or as the unnamed default value.
			var key = p.GetString(KeyProp, p.Default);
			PropertyInfo pi;
			if (StaticPropertyDescriptor.TryResolve(context, key, out pi))
			{
				// A property whose value is not a CommandKey leaves Key null, so
				// CanProvideValueCore returns false.
				this.Key = pi.GetValue(null, null) as CommandKey;
			}
			var param = p.GetMarkupExtension(ParameterProp, null);
			if (param == null)
			{
				this.Parameter = p.GetString(ParameterProp, null);
			}
			else
			{
				// With a nested extension, Parameter is not set here; the delay follows whatever
				// the nested extension reports.
				this.shouldDelay = MarkupExtension.ShouldDelay(param, ParameterProperty, new DeserializationContext(this, context));
			}
		}
		protected override bool ShouldDelayCore(PropertyDescriptor property, DeserializationContext context)
		{
			return this.shouldDelay;
		}
		protected override bool CanProvideValueCore(PropertyDescriptor property, DeserializationContext context)
		{
			return this.Key != null && ServiceProvider.GetService<ICommandControllerManager>(context) != null;
		}
		protected override bool ProvideValueCore(PropertyDescriptor property, DeserializationContext context, out object value)
		{
			// Throws instead of returning false, so callers are expected to check
			// CanProvideValueCore first.
			if (this.Key == null)
			{
				throw new InvalidOperationException();
			}
			var commandControllerManager = ServiceProvider.GetService<ICommandControllerManager>(context);
			if (commandControllerManager == null)
			{
				value = null;
				return false;
			}
			var controller = commandControllerManager[this.Key];
			// The manager caches one controller per key, so every use of this key shares it, and
			// the last parameter set applies.
			controller.SetParameter(this.Parameter);
			value = controller;
			return true;
		}
		public static void Register()
		{
			MarkupExtension.Register(KeyWord, s => new CommandExtension(s));
		}
	}
}
