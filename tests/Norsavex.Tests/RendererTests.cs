using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Norsavex.ComponentModel;
using Norsavex.Drawing;
using Norsavex.Windows.Forms;
using Xunit;
using ButtonState = Norsavex.Windows.Forms.ButtonState;
using ComboBoxStyle = Norsavex.Windows.Forms.ComboBoxStyle;
using ContentAlignment = System.Drawing.ContentAlignment;

namespace Norsavex.Tests
{
    public class RendererTests
    {
        /// <summary>One drawable part for every renderer interface.</summary>
        class Part : ICheckBox, IRadioBox, IComboBox, IDateBox, IGroupBox, ILabel, ILinkLabel, ITextBox, IProgressBar, ISeparator, ITabPageHeader, IListViewHeader, IFormatter
        {
            public ButtonState State { get; set; } = ButtonState.Normal;
            public ThreeState CheckState { get; set; } = ThreeState.Second;
            public LabelState LabelState = LabelState.Normal;
            public Padding Padding => new Padding(4);
            public Font Font => SystemFonts.MessageBoxFont;
            public Color ForeColor => Color.Black;
            public Color ActiveColor => Color.Blue;
            public Color? ForegroundColor => null;
            public Color? Foreground => null;
            public Image Image => null;
            public string Text => "Text";
            public Size TextSize => new Size(30, 13);
            public int Spacing => 3;
            public bool IsChecked => CheckState == ThreeState.First;
            public ContentAlignment Alignment => ContentAlignment.MiddleLeft;
            public bool WordWrap => false;
            public bool? UseGdiPlus => null;
            public ComboBoxStyle Style => ComboBoxStyle.DropDownList;
            public int HeaderHeight => 14;
            public int Min => 0;
            public int Max => 100;
            public int Value => 40;
            public int AnimateProgress => 0;
            public bool Filterable => true;
            public bool Sortable => true;
            ContentAlignment? IListViewHeader.Alignment => null;
            ListViewHeaderState IListViewHeader.State => ListViewHeaderState.SortedUp;
            ComboBoxState IComboBox.State => ComboBoxState.Focused;
            DateBoxState IDateBox.State => DateBoxState.Normal;
            TextBoxState ITextBox.State => TextBoxState.Normal;
            TabPageHeaderState ITabPageHeader.State => TabPageHeaderState.Selected;
            LabelState ILabel.State => LabelState;
            public string Format(object obj) => obj.ToString();
        }

        static T Renderer<T>(string name)
        {
            var type = typeof(DrawingContext).Assembly.GetType("Norsavex.Windows.Forms." + name, true);
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static;
            var property = type.GetProperty("Classic", flags) ?? type.GetProperty("Current", flags) ?? type.GetProperty("Renderer", flags);
            return (T) property.GetValue(null);
        }

        static Bitmap Draw(Action<DrawingContext> draw, Rectangle? rect = null)
        {
            var bitmap = new Bitmap(120, 40);
            using (var g = Graphics.FromImage(bitmap)) {
                g.Clear(Color.White);
                draw(new DrawingContext(g, rect ?? new Rectangle(0, 0, 120, 40), new Rectangle(0, 0, 120, 40)));
            }
            return bitmap;
        }

        static bool Same(Bitmap a, Bitmap b)
        {
            for (int x = 0; x < a.Width; x++)
                for (int y = 0; y < a.Height; y++)
                    if (a.GetPixel(x, y) != b.GetPixel(x, y)) return false;
            return true;
        }

        static readonly Dictionary<string, Action<DrawingContext, Part>> Renderers = new Dictionary<string, Action<DrawingContext, Part>> {
            ["WindowsButtonRenderer"] = (dc, p) => Renderer<IButtonRenderer>("WindowsButtonRenderer").Render(dc, p),
            ["WindowsCheckBoxRenderer"] = (dc, p) => Renderer<ICheckBoxRenderer>("WindowsCheckBoxRenderer").Render(dc, p),
            ["WindowsCheckBoxButtonRenderer"] = (dc, p) => Renderer<ICheckBoxRenderer>("WindowsCheckBoxButtonRenderer").Render(dc, p),
            ["WindowsRadioBoxRenderer"] = (dc, p) => Renderer<IRadioBoxRenderer>("WindowsRadioBoxRenderer").Render(dc, p),
            ["WindowsComboBoxRenderer"] = (dc, p) => Renderer<IComboBoxRenderer>("WindowsComboBoxRenderer").Render(dc, p),
            ["WindowsDateBoxRenderer"] = (dc, p) => Renderer<IDateBoxRenderer>("WindowsDateBoxRenderer").Render(dc, p),
            ["WindowsGroupBoxRenderer"] = (dc, p) => Renderer<IGroupBoxRenderer>("WindowsGroupBoxRenderer").Render(dc, p),
            ["WindowsLabelRenderer"] = (dc, p) => Renderer<ILabelRenderer>("WindowsLabelRenderer").Render(dc, p),
            ["WindowsLinkLabelRenderer"] = (dc, p) => Renderer<ILinkLabelRenderer>("WindowsLinkLabelRenderer").Render(dc, p),
            ["WindowsListBoxRenderer"] = (dc, p) => Renderer<IListBoxRenderer>("WindowsListBoxRenderer")
                .RenderItem(dc, new ListBoxItem("Item", 40), new ListBoxItemRenderProps(true, true, p, null, 4, null, null)),
            ["WindowsListViewRenderer"] = (dc, p) => {
                var r = Renderer<IListViewRenderer>("WindowsListViewRenderer");
                r.RenderHeader(dc, p);
                r.RenderItemBackground(dc, ListViewItemState.Selected, true, false);
            },
            ["WindowsProgressBarRenderer"] = (dc, p) => Renderer<IProgressBarRenderer>("WindowsProgressBarRenderer").Render(dc, p),
            ["WindowsSeparatorRenderer"] = (dc, p) => Renderer<ISeparatorRenderer>("WindowsSeparatorRenderer").Render(dc, p),
            ["WindowsTabControlRenderer"] = (dc, p) => Renderer<ITabControlRenderer>("WindowsTabControlRenderer").RenderTabPageHeader(dc, p),
            ["WindowsTextBoxRenderer"] = (dc, p) => Renderer<ITextBoxRenderer>("WindowsTextBoxRenderer").RenderBackground(dc, p),
            ["WindowsToolbarRenderer"] = (dc, p) => typeof(DrawingContext).Assembly.GetType("Norsavex.Windows.Forms.WindowsToolbarRenderer", true)
                .GetMethod("RenderButtonBackground").Invoke(null, new object[] { dc, p }),
            ["WindowsTreeViewRenderer"] = (dc, p) => Renderer<ITreeViewRenderer>("WindowsTreeViewRenderer").RenderTreeViewNodeGlyph(dc, TreeViewNodeState.Normal),
        };

        public static IEnumerable<object[]> RendererNames()
        {
            foreach (var name in Renderers.Keys) yield return new object[] { name };
        }

        [Theory]
        [MemberData(nameof(RendererNames))]
        public void ClassicRendererDrawsIntoBitmap(string name)
        {
            Assert.False(Application.RenderWithVisualStyles);
            var part = new Part { State = ButtonState.Focused | ButtonState.Hot };
            using (var blank = Draw(dc => { }))
            using (var drawn = Draw(dc => Renderers[name](dc, part)))
                Assert.False(Same(blank, drawn));
        }

        [Fact]
        public void StatesDrawDifferently()
        {
            var button = Renderer<IButtonRenderer>("WindowsButtonRenderer");
            using (var normal = Draw(dc => button.Render(dc, new Part())))
            using (var pressed = Draw(dc => button.Render(dc, new Part { State = ButtonState.Hot | ButtonState.MousePressed })))
                Assert.False(Same(normal, pressed));

            var checkBox = Renderer<ICheckBoxRenderer>("WindowsCheckBoxRenderer");
            using (var unchecked_ = Draw(dc => checkBox.RenderGlyph(dc, new Part())))
            using (var checked_ = Draw(dc => checkBox.RenderGlyph(dc, new Part { CheckState = ThreeState.First })))
                Assert.False(Same(unchecked_, checked_));
        }

        [Fact]
        public void TextAndFocusStayInsideBounds()
        {
            var bounds = new Rectangle(20, 8, 80, 24);
            var label = Renderer<ILabelRenderer>("WindowsLabelRenderer");
            using (var bitmap = Draw(dc => label.Render(dc, new Part { LabelState = LabelState.Focused }), bounds)) {
                bool inside = false;
                for (int x = 0; x < bitmap.Width; x++)
                    for (int y = 0; y < bitmap.Height; y++)
                        if (bitmap.GetPixel(x, y).ToArgb() != Color.White.ToArgb()) {
                            Assert.True(bounds.Contains(x, y), $"pixel ({x},{y}) outside {bounds}");
                            inside = true;
                        }
                Assert.True(inside);
                // The focus frame runs 2 pixels outside the text area (bounds less padding 4).
                Assert.NotEqual(Color.White.ToArgb(), bitmap.GetPixel(30, 10).ToArgb() & bitmap.GetPixel(31, 10).ToArgb());
            }
        }

        [Fact]
        public void ContextClipsWithoutLeaking()
        {
            using (var bitmap = new Bitmap(60, 60))
            using (var g = Graphics.FromImage(bitmap)) {
                g.Clear(Color.White);
                var dc = new DrawingContext(g, new Rectangle(0, 0, 40, 40), new Rectangle(0, 0, 40, 40));
                var child = dc.Create(new Rectangle(30, 30, 20, 20));
                Assert.Equal(new Rectangle(30, 30, 10, 10), child.Clip);
                child.FillRectangle(Brushes.Red);
                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(35, 35).ToArgb());
                Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(45, 45).ToArgb());

                dc.ExcludeClip(new Rectangle(0, 0, 10, 10));
                dc.FillRectangle(Brushes.Blue);
                Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(5, 5).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), bitmap.GetPixel(15, 15).ToArgb());
                Assert.True(g.IsClipEmpty == false && g.Clip.IsInfinite(g));
                g.FillRectangle(Brushes.Green, 0, 0, 10, 10);
                Assert.Equal(Color.Green.ToArgb(), bitmap.GetPixel(5, 5).ToArgb());
            }
        }
    }
}
