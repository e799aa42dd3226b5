/*
 * Exception for XAML deserialization failures that can carry the name of the type involved, shows
 * that name in Message, and keeps it when the exception is serialized and restored.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
namespace Norsavex.Xaml
{
	[Serializable]
	public sealed class XamlDeserializeException : Exception
	{
		public string TypeName
		{
			get;
			private set;
		}

		public override string Message
		{
			get
			{
				string message = base.Message;
				if (TypeName == null)
				{
					return message;
				}
				// When TypeName is set, Message gets a second line, so "Bad value" with TypeName
				// "Foo" reads "Bad value", then a newline, then "Type : Foo".
				return message + Environment.NewLine + "Type : " + TypeName;
			}
		}

		public XamlDeserializeException()
		{
		}

		public XamlDeserializeException(string message)
			: base(message)
		{
		}

		public XamlDeserializeException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		public XamlDeserializeException(string message, string typeName)
			: base(message)
		{
			TypeName = typeName;
		}

		public XamlDeserializeException(string message, string typeName, Exception innerException)
			: base(message, innerException)
		{
			TypeName = typeName;
		}

		private XamlDeserializeException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// Reads the "TypeName" key that GetObjectData writes, so both key strings must stay
			// identical.
			TypeName = info.GetString("TypeName");
		}

		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("TypeName", TypeName);
		}
	}
}
