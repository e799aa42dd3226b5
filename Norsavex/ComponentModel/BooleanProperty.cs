using System;
using System.Xml;

namespace Norsavex.ComponentModel {
    public class BooleanProperty : PropertyBase<bool> {
        public BooleanProperty(Guid id, bool defaultValue) : base(id, defaultValue) {
        }

        protected sealed override string ElementName {
            get { return Names.Element.Boolean; }
        }

        protected override string ValueInternal {
            get { return XmlConvert.ToString(Value); }
            set { Value = XmlConvert.ToBoolean(value); }
        }
    }
}
