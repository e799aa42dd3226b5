using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Norsavex.Windows.Forms;
using Norsavex.Xaml;
using Xunit;

namespace Norsavex.Tests
{
    // Built from LayoutTestForm.xml (embedded resource of this project).
    public sealed class LayoutTestForm : FormBase
    {
        public LayoutTestForm() : base(new LayoutDataProvider(typeof(LayoutTestForm))) { }
    }

    public sealed class LayoutContext
    {
        public string Caption { get; set; }
        public int TopHeight { get; set; }
    }

    public class LayoutTests
    {
        private static Control Find(FormBase form, string name) => (Control)form.FindChild(name);

        // Padding 10, groups 8 apart; table bands 5 apart; the button row has padding 2.
        private static void AssertArranged(FormBase form)
        {
            Size c = form.ClientSize;
            Assert.Equal(new Rectangle(10, 10, c.Width - 20, 40), Find(form, "top").Bounds);
            Assert.Equal(new Rectangle(10, 58, 60, 20), Find(form, "cell00").Bounds);
            Assert.Equal(new Rectangle(75, 83, c.Width - 85, c.Height - 128), Find(form, "cell11").Bounds);
            Assert.Equal(new Rectangle(c.Width - 87, c.Height - 35, 75, 23), Find(form, "ok").Bounds);
        }

        [Fact]
        public void FormLaysOutItsLayoutBindsAndResizes()
        {
            var form = new LayoutTestForm();
            form.Show();
            Application.DoEvents();
            var top = Find(form, "top");
            Assert.Equal(Color.Red, top.BackColor);
            var hints = typeof(FormBase).GetField("hintProvider", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
            var tip = (ToolTip)hints.GetType().GetField("toolTip", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(hints);
            Assert.Equal("Top hint", tip.GetToolTip(top));

            form.AssignContext(new LayoutContext { Caption = "Layout", TopHeight = 40 });
            Application.DoEvents();
            Assert.Equal("Layout", form.Text);
            AssertArranged(form);

            form.ClientSize += new Size(50, 40);
            Application.DoEvents();
            AssertArranged(form);

            form.Close();
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void MarkupValuesAndChildrenAreChecked()
        {
            var converter = TypeDescriptor.GetConverter(typeof(LayoutSizeStrategy));
            Assert.Equal(LayoutSizeStrategy.Auto, converter.ConvertFromInvariantString("Auto"));
            Assert.Equal(LayoutSizeStrategy.Star, converter.ConvertFromInvariantString("*"));
            Assert.Equal(new LayoutSizeStrategy(3), converter.ConvertFromInvariantString("3*"));
            Assert.Equal("3*", converter.ConvertToInvariantString(new LayoutSizeStrategy(3)));
            Assert.Throws<FormatException>(() => converter.ConvertFromInvariantString("wide"));
            Assert.Equal(new Padding(5), new Norsavex.Windows.Forms.PaddingConverter().ConvertFromString("5"));
            Assert.Throws<ArgumentOutOfRangeException>(() => ((IAddChild)new Stack()).AddChild(new System.Windows.Forms.Button()));
        }
    }
}
