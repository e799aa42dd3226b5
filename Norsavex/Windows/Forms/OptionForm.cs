/*
 * Builds its layout from data that LayoutDataProvider finds by the OptionForm type and the
 * resource name below.
 */
using Norsavex.ComponentModel;

namespace Norsavex.Windows.Forms
{
    internal sealed class OptionForm : FormBase
    {
        private const string ResourceName = "OptionForm.norsavex";
        public OptionForm()
            : base(new LayoutDataProvider(typeof(OptionForm), ResourceName))
        {
        }
    }
}
