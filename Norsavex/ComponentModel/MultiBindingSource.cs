/*
 * Plain settings object naming one source and path for MultiBindingExtension.
 */
namespace Norsavex.ComponentModel {

    public sealed class MultiBindingSource  {
        public string Path { get; set; }

        public object Source { get; set; }


    }

}
