/*
 * Immutable pair of a source object and a path into it; BindingExtension and MultiBindingExtension
 * build one per source.
 */
namespace Norsavex.ComponentModel {

    public struct BindingDataSource {
        private readonly object source;
        private readonly string path;

        public BindingDataSource(object source, string path) {
            this.source = source;
            this.path = path;
        }

        public object Source => source;

        public string Path => path;

    }

}
