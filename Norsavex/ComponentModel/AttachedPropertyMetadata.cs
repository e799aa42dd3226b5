/*
 * Holds an attached property's default value and an optional change callback; RaisePropertyChanged
 * passes the change arguments to the callback and does nothing when none was given.
 */
namespace Norsavex.ComponentModel
{
	public sealed class AttachedPropertyMetadata
	{
		private readonly object defaultValue;
		private readonly AttachedPropertyChangedCallback propertyChanged;

		public AttachedPropertyMetadata(object defaultValue, AttachedPropertyChangedCallback propertyChanged = null)
		{
			this.defaultValue = defaultValue;
			this.propertyChanged = propertyChanged;
		}

		public object DefaultValue
		{
			get { return defaultValue; }
		}

		internal void RaisePropertyChanged(AttachedPropertyChangedEventArgs e)
		{
			if (propertyChanged != null) propertyChanged(e);
		}
	}
}
