/*
 * Formats and measures list items for a ListItemsControl. The Graphics, font and formatter are
 * each taken from the control on first use and then cached. Measure turns the object into text and
 * measures it as a single line with no padding. Dispose releases the Graphics only if it was
 * created.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Norsavex.ComponentModel;
using Norsavex.Drawing;

namespace Norsavex.Windows.Forms
{
    public class CreateListItemParams : IDisposable
    {
        private readonly ListItemsControl control;
        private Graphics graphics;
        private Font font;
        private IFormatter formatter;

        public CreateListItemParams(ListItemsControl control)
        {
            this.control = control;
        }

        ~CreateListItemParams()
        {
            this.Dispose(false);
        }
        /// <summary>
        /// Built on first access and reused for every later Measure call until this object is
        /// disposed.
        /// </summary>
        public Graphics Graphics => graphics ?? (graphics = control.CreateGraphics());
        public Font Font => font ?? (font = control.Font);
        /// <summary>
        /// Uses FormatterImpl.Default when the control has no formatter.
        /// </summary>
        private IFormatter Formatter => formatter ?? (formatter = control.FormatterImpl ?? FormatterImpl.Default);

        public Size Measure(object obj)
        {
            string text = this.Format(obj);

            return Graphics.MeasureText(
                text,
                Font,
                null,
                TextFormatFlags.SingleLine | TextFormatFlags.TextBoxControl | TextFormatFlags.NoPadding);
        }

        public string Format(object obj)
        {
            return this.Formatter.Format(obj);
        }

        #region Disposable code
        protected virtual void Dispose(bool disposing)
        {
            // The Graphics is disposed only on an explicit Dispose, never from the finalizer.
            if (disposing && graphics != null)
            {
                graphics.Dispose();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
