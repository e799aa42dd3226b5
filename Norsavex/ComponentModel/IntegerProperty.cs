using System;
using System.Xml;

namespace Norsavex.ComponentModel {
    public class IntegerProperty : PropertyBase<int> {
        public IntegerProperty(Guid id, ShouldSerializePropertyHandler shouldSerialize) : base(id, shouldSerialize) {
        }

        public IntegerProperty(Guid id, int defaultValue) : base(id, defaultValue) {
        }

        protected sealed override string ElementName {
            get { return Names.Element.Integer; }
        }

        protected override string ValueInternal {
            get { return XmlConvert.ToString(Value); }
            set { Value = XmlConvert.ToInt32(value); }
        }
    }
}
