/*
 * Builds and implements renderers that draw a small glyph for a list view item, either an image or
 * a stack of font-icon characters. Callers get one from the two Create overloads, which return
 * null when given no provider. From then on they use only IListViewItemGlyphRenderer, whose
 * GlyphSize and Render forward to the abstract Core members. Because the constructor is private,
 * only the nested classes can derive from the base. The font renderer caches one Font per scale
 * and owns those fonts until it is disposed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Norsavex.Drawing;

namespace Norsavex.Windows.Forms
{
    public abstract class ListViewItemGlyphRendererImpl: IListViewItemGlyphRenderer
    {
        protected abstract Size GlyphSizeCore { get; }

        protected abstract void RenderCore(DrawingContext drawingContext, IListViewItem item, Color foreColor, Rectangle rectangle);

        private ListViewItemGlyphRendererImpl()
        {
        }

        Size IListViewItemGlyphRenderer.GlyphSize => GlyphSizeCore;

        void IListViewItemGlyphRenderer.Render(DrawingContext drawingContext, IListViewItem item, Color foreColor, Rectangle rectangle)
        {
            RenderCore(drawingContext, item, foreColor, rectangle);
        }

        public static IListViewItemGlyphRenderer Create(IImageProvider imageProvider)
        {
            return imageProvider == null ? null : new ImageGlyphRenderer(imageProvider);
        }

        public static IListViewItemGlyphRenderer Create(IFontIconProvider fontIconProvider, Font font)
        {
            if (fontIconProvider != null)
            {
                // The glyph is square, with both sides set to the height of the icon font at the
                // item font's point size times the provider scale (1 when unset). For example, 10
                // pt with scale 1.2 measures a 12 pt icon font. The temporary font is disposed
                // after measuring. The renderer receives the unscaled point size, because
                // per-glyph scales are applied later in GetFont.
                var globalFontSizeInPoints = font.SizeInPoints;
                int globalFontHeight;
                using (var f = Awesome.CreateFont(globalFontSizeInPoints * (fontIconProvider.Scale ?? 1.0f), FontStyle.Regular))
                    globalFontHeight = f.Height;
                return new FontGlyphRenderer(fontIconProvider, new Size(globalFontHeight, globalFontHeight), globalFontSizeInPoints);
            }

            return null;
        }

        class ImageGlyphRenderer: ListViewItemGlyphRendererImpl
        {
            private readonly IImageProvider imageProvider;

            public ImageGlyphRenderer(IImageProvider imageProvider)
            {
                this.imageProvider = imageProvider;
            }

            protected override Size GlyphSizeCore => imageProvider.ImageSize;

            protected override void RenderCore(DrawingContext drawingContext, IListViewItem item, Color foreColor, Rectangle rectangle)
            {
                var image = imageProvider.GetImageFor(item.Obj);
                if (image != null)
                {
                    // The image keeps its own size and is centred in the cell rectangle. A null
                    // image draws nothing.
                    drawingContext.DrawImage(image, rectangle.Extract(image.Size, ContentAlignment.MiddleCenter, true));
                }
            }
        }

        class FontGlyphRenderer: ListViewItemGlyphRendererImpl, IDisposable
        {
            private readonly IFontIconProvider fontIconProvider;
            /// <summary>
            /// Set only when the provider also implements IListViewFontIconProvider; that provider
            /// then receives the whole item rather than item.Obj.
            /// </summary>
            private readonly IListViewFontIconProvider treeViewFontIconProvider;
            private readonly Size glyphSize;
            private readonly float fontSize;
            /// <summary>
            /// Keyed by scale. It gains one font for each distinct scale it sees and is emptied
            /// only by Dispose.
            /// </summary>
            private readonly IDictionary<float, Font> fontCache;

            public FontGlyphRenderer(IFontIconProvider fontIconProvider, Size glyphSize, float fontSize)
            {
                this.fontIconProvider = fontIconProvider;
                this.treeViewFontIconProvider = fontIconProvider as IListViewFontIconProvider;
                this.glyphSize = glyphSize;
                this.fontSize = fontSize;
                this.fontCache = new Dictionary<float, Font>(5);
            }

            ~FontGlyphRenderer()
            {
                Dispose(false);
            }

            protected override Size GlyphSizeCore => glyphSize;

            protected override void RenderCore(DrawingContext drawingContext, IListViewItem item, Color foreColor, Rectangle rectangle)
            {
                var fontIcon = GetFontIcon(item, foreColor);
                if (fontIcon != null)
                {
                    var previousHinting = drawingContext.SetTextRenderingHint(System.Drawing.Text.TextRenderingHint.AntiAlias);
                    var fontIconForeColor = fontIcon.ForeColor;
                    var fontIconScale = fontIcon.Scale;
                    // Starts as null so the first glyph always loads a font; after that, a font is
                    // loaded only when a glyph's scale differs from the previous glyph's.
                    float? scale = null;
                    var font = default(Font);
                    // Every glyph is drawn into the same rectangle, left-aligned and vertically
                    // centred, so the glyphs lay over each other to form one icon. A glyph without
                    // its own colour or scale uses the icon's.
                    foreach (var glyph in fontIcon)
                    {
                        var glyphScale = glyph.Scale ?? fontIconScale;
                        if (scale != glyphScale)
                        {
                            scale = glyphScale;
                            font = GetFont(glyphScale);
                        }

                        drawingContext.RenderText(
                            text: glyph.Value,
                            font: font,
                            alignment: ContentAlignment.MiddleLeft,
                            color: glyph.ForeColor ?? fontIconForeColor,
                            bounds: rectangle,
                            useClearType: true,
                            formatFlags: TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.TextBoxControl | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform | TextFormatFlags.NoPadding);
                    }
                    // Puts back the text rendering hint saved above, so later drawing on the
                    // context is not affected.
                    drawingContext.SetTextRenderingHint(previousHinting);
                }
            }

            private void Dispose(bool disposing)
            {
                if (disposing)
                {
                    // The fonts are copied out and the cache cleared before disposal, so the cache
                    // never holds disposed fonts. The finalizer path leaves the fonts alone.
                    var fontArray = new Font[fontCache.Count];
                    fontCache.Values.CopyTo(fontArray, 0);
                    fontCache.Clear();
                    Array.ForEach(fontArray, f => f.Dispose());
                }
            }

            private FontIcon GetFontIcon(IListViewItem item, Color color)
            {
                if (treeViewFontIconProvider == null)
                    return this.fontIconProvider.GetFontIconFor(item.Obj, color);
                return this.treeViewFontIconProvider.GetFontIconFor(item, color);
            }

            private Font GetFont(float scale)
            {
                Font font;
                if (!fontCache.TryGetValue(scale, out font))
                    fontCache.Add(scale, font = Awesome.CreateFont(fontSize * scale, FontStyle.Regular));
                return font;
            }

            public void  Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }
    }
}
