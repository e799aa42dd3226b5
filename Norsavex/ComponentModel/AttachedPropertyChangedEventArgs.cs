namespace Norsavex.ComponentModel
{
    using System;

    /// <summary>
    /// Event args which hold changes regarding attached properties
    /// </summary>
    public class AttachedPropertyChangedEventArgs : EventArgs
    {
        /// <summary>
        /// All fields are readonly, so one instance can go to several handlers in turn, as
        /// OnChanged does. No handler can alter what the next one sees.
        /// </summary>
        private readonly IAttachableObject sender;
        private readonly AttachedProperty property;
        private readonly object oldValue;
        private readonly object newValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="AttachedPropertyChangedEventArgs"/> class.
        /// </summary>
        /// <param name="sender">sender the current property</param>
        /// <param name="property">identifier of the property</param>
        /// <param name="oldValue">old value of the avalue property</param>
        /// <param name="newValue">new value of the attached property</param>
        public AttachedPropertyChangedEventArgs(IAttachableObject sender, AttachedProperty property, object oldValue, object newValue)
        {
            // No argument is checked. Either value may be null when the property type allows null.
            this.sender = sender;
            this.property = property;
            this.oldValue = oldValue;
            this.newValue = newValue;
        }

        #region Properties

        /// <summary>
        /// Gets sender the current property
        /// </summary>
        public IAttachableObject Sender => this.sender;

        /// <summary>
        /// Gets the identifier of the property
        /// </summary>
        public AttachedProperty Property => this.property;

        /// <summary>
        /// Gets the old value of the avalue property
        /// </summary>
        public object OldValue => this.oldValue;

        /// <summary>
        /// Gets the neew value of the attached property
        /// </summary>
        public object NewValue => this.newValue;

        #endregion
    }
}
