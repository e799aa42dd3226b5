using System;
using Norsavex.Text;
namespace Norsavex.Xaml.Extensions
{
	/// <summary>
	/// Resolves markup text of the form "prefix:Name" to a Type through the deserialization
	/// context. The result is cached in the field, so the lookup runs at most once per instance.
	/// </summary>
	public sealed class TypeExtension : MarkupExtension
	{
		const string KeyWord = nameof(Type);
		Type type;
		public TypeExtension() { }
		private TypeExtension(string value)
			: base(value) { }
		public string TypeName { get; set; }
		protected override void Parse(System.ComponentModel.PropertyDescriptor property, DeserializationContext context, string text)
		{
			this.TypeName = text;
		}
		protected override bool ShouldDelayCore(System.ComponentModel.PropertyDescriptor property, DeserializationContext context)
		{
			return false;
		}
		protected override bool CanProvideValueCore(System.ComponentModel.PropertyDescriptor property, DeserializationContext context)
		{
			// A true result only means the text could be split into prefix and name. The cached
			// type is whatever the context returned for it.
			return type != null || TypeInfo.TryResolve(context, this.TypeName, out type);
		}
		protected override bool ProvideValueCore(System.ComponentModel.PropertyDescriptor property, DeserializationContext context, out object value)
		{
			// This relies on CanProvideValueCore having run first, because that call is what fills
			// the cached type.
			if (type == null)
			{
				throw new InvalidOperationException();
			}
			value = type;
			return true;
		}

		public static void Register()
		{
			MarkupExtension.Register(KeyWord, s => new TypeExtension(s));
		}
		class TypeInfo
		{
			readonly string prefix;
			readonly string type;
			private TypeInfo(string prefix, string type)
			{
				this.prefix = prefix;
				this.type = type;
			}
			private Type Resolve(DeserializationContext context)
			{
				return context.ResolveType(this.prefix, this.type);
			}
			private static bool TryParse(string text, out TypeInfo ti)
			{
				ti = null;
				if (text == null)
				{
					return false;
				}
				text = text.Trim();
				if (string.IsNullOrEmpty(text))
				{
					return false;
				}
				// The rule is n > 0, not n >= 0, so a leading colon is not a prefix. "x:Button"
				// gives prefix "x" and name "Button". ":Button" and "Button" keep the whole text
				// as the name with an empty prefix.
				int n = text.IndexOf(':');
				string prefix = string.Empty, type;
				if (n > 0)
				{
					prefix = text.Substring(0, n);
					type = text.Substring(n + 1, text.Length - n - 1);
				}
				else
				{
					type = text;
				}
				ti = new TypeInfo(prefix, type);
				return true;
			}
			public static bool TryResolve(DeserializationContext context, string text, out Type type)
			{
				type = null;
				TypeInfo ti;
				if (TypeInfo.TryParse(text, out ti))
				{
					type = ti.Resolve(context);
					return true;
				}
				return false;
			}
		}
	}
}
