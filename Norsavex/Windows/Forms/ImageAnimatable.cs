using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

namespace Norsavex.Windows.Forms
{
    /// <summary>
    /// The frames of an animation, all of one size, shown one after another.
    /// </summary>
    public class ImageAnimatable
    {
        private readonly List<Image> frames = new List<Image>();

        /// <summary>
        /// Takes every time frame of an animated image (a still image gives one frame).
        /// </summary>
        public ImageAnimatable(Image image)
        {
            if (image == null) {
                throw new ArgumentNullException("image");
            }
            int count = ImageAnimator.CanAnimate(image) ? image.GetFrameCount(FrameDimension.Time) : 1;
            for (int i = 0; i < count; i++) {
                if (count > 1) {
                    image.SelectActiveFrame(FrameDimension.Time, i);
                }
                frames.Add(new Bitmap(image));
            }
            Size = image.Size;
        }

        public Size Size { get; }

        public int Count => frames.Count;

        public Image this[int index] => frames[index];
    }
}
