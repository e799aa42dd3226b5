/*
 * Holds an immutable pair of property names, one for the target side and one for the source side.
 * The one-argument constructor uses the same name for both.
 */
namespace Norsavex.Windows.Forms {
    public sealed class PropertyLink {
        private readonly string targetPropertyName;
        private readonly string sourcePropertyName;

        public PropertyLink(string propertyName) {
            targetPropertyName = propertyName;
            sourcePropertyName = propertyName;
        }

        public PropertyLink(string targetPropertyName, string sourcePropertyName) {
            this.targetPropertyName = targetPropertyName;
            this.sourcePropertyName = sourcePropertyName;
        }

        public string TargetPropertyName { get { return targetPropertyName; } }

        public string SourcePropertyName { get { return sourcePropertyName; } }
    }
}
