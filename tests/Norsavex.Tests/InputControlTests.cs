using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using Norsavex.ComponentModel;
using Norsavex.Windows.Forms;
using Xunit;
using NButton = Norsavex.Windows.Forms.Button;
using NCheckBox = Norsavex.Windows.Forms.CheckBox;
using NComboBox = Norsavex.Windows.Forms.ComboBox;
using NTabControl = Norsavex.Windows.Forms.TabControl;
using NTextBox = Norsavex.Windows.Forms.TextBox;

namespace Norsavex.Tests
{
    // Built from InputTestForm.xml: one of each input control, bound to an InputContext.
    public sealed class InputTestForm : FormBase
    {
        public static CommandKey Go { get; } = new CommandKey("Go");
        public InputTestForm() : base(new LayoutDataProvider(typeof(InputTestForm))) { }
        public T Find<T>(string name) where T : class => (T)FindChild(name);
    }

    public sealed class InputContext : NotifyPropertyChangedImpl
    {
        private string name;
        public string Name { get => name; set { name = value; OnPropertyChanged(new PropertyChangedEventArgs("Name")); } }
        public string Password { get; set; }
        public bool Remember { get; set; }
        public object Item { get; set; } = "beta";
        public DateTime? Date { get; set; }
        public string[] Items => new[] { "alpha", "beta", "gamma" };
    }

    public class InputControlTests
    {
        [Fact]
        public void LayoutControlsEditTheirBoundValues()
        {
            using (var form = new InputTestForm())
            {
                var ctx = new InputContext();
                form.AssignContext(ctx);
                var command = RciClient.Command(form, InputTestForm.Go);
                string ran = null;
                command.SetHandler(p => ran = "ran");
                command.IsReady = true;
                command.IsReady = false;
                form.Show();
                Application.DoEvents();

                var name = form.Find<NTextBox>("name");
                name.Text = "abc";
                Assert.Equal("abc", ctx.Name);
                ctx.Name = "xyz";
                Assert.Equal("xyz", name.Text);
                name.SelectAll();
                Assert.Equal(3, name.Selection.Length);

                // Typed into the box's edit field.
                form.Find<PasswordBox>("password").Controls[0].Text = "secret";
                Assert.Equal("secret", ctx.Password);
                Assert.Null(form.Find<PasswordBox>("password").Text);

                var check = form.Find<NCheckBox>("check");
                RemoteViewTests.Raise(check, "OnClick", EventArgs.Empty);
                Assert.True(ctx.Remember);

                Assert.Equal("beta", form.Find<NComboBox>("combo").SelectedItem);
                form.Find<NComboBox>("combo").SelectedItem = "gamma";
                Assert.Equal("gamma", ctx.Item);

                form.Find<DateBox>("date").Text = new DateTime(2024, 3, 15).ToShortDateString();
                Assert.Equal(new DateTime(2024, 3, 15), ctx.Date);

                var go = form.Find<NButton>("go");
                Assert.False(go.Enabled);
                command.IsReady = true;
                Assert.True(go.Enabled);
                go.PerformClick();
                Assert.Equal("ran", ran);

                var tabs = form.Find<NTabControl>("tabs");
                Assert.Equal(0, tabs.SelectedIndex);
                tabs.SelectedIndex = 1;
                Assert.Equal("Two", tabs.SelectedTabPage.Text);

                var split = form.Find<SplitPanel>("split");
                Assert.Equal(100, split.RealDistance);
                split.Collapsed = SplitPanelContent.Content1;
                Application.DoEvents();
                Assert.Equal(0, split.RealDistance);
            }
        }

        [Fact]
        public void PasswordBoxShowsOnlyStarsAndAnEmptyValueClearsThem()
        {
            using (var form = new InputTestForm())
            {
                var ctx = new InputContext();
                form.AssignContext(ctx);
                form.Show();
                Application.DoEvents();
                var box = form.Find<PasswordBox>("password");
                // Typed into the edit field, then one letter typed over (same length).
                box.Controls[0].Text = "secret";
                box.Controls[0].Text = "secreT";
                Assert.Equal("secreT", ctx.Password);
                // The native window's text, which any X client can read.
                var args = new object[] { box.Handle, null };
                typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI").GetMethod("GetText", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, args);
                Assert.Equal("******", args[1]);

                box.Value = "other";
                box.Value = null;
                Assert.Equal("", box.Controls[0].Text);
            }
        }

        [Fact]
        public void NumberBoxParsesItsTypeAndRejectsOtherText()
        {
            Assert.Equal(12.5m, NumberBox.Parse(" 12.5 ", typeof(decimal)));
            Assert.Null(NumberBox.Parse("12.5", typeof(int)));
            Assert.Null(NumberBox.Parse("", typeof(decimal)));
            Assert.Null(NumberBox.Parse("99999999999", typeof(int)));

            using (var box = new NumberBox { ValueType = typeof(int) })
            {
                box.Text = "42";
                Assert.Equal(42, box.Value);
                box.Text = "4x";
                Assert.Null(box.Value);
                box.Value = 7L;
                Assert.Equal("7", box.Text);
            }
        }

        [Fact]
        public void MaskedTextBoxFillsItsPatternAndRejectsOtherValues()
        {
            using (var form = new Form())
            {
                var box = new Norsavex.Windows.Forms.MaskedTextBox { Pattern = "00/00" };
                form.Controls.Add(box);
                form.Show();
                Application.DoEvents();
                box.Value = "1234";
                Assert.Equal("12/34", box.Text);
                Assert.Equal("1234", box.Value);
                box.Value = "12a4";
                Assert.Equal("1234", box.Value);
                box.Value = "56";
                Assert.Equal("56/__", box.Text);
                Assert.True(string.IsNullOrEmpty(box.Value));
            }
        }

        private sealed class DropDownConsumer : IDropDownConsumer
        {
            public int Closed;
            public void NotifyClose(object cookie) => Closed++;
        }

        [Fact]
        public void DropDownOpensAgainAfterThePopUpClosedItself()
        {
            var consumer = new DropDownConsumer();
            using (var owner = new Form())
            using (var drop = DropDownService.Create(consumer))
            {
                owner.Show();
                var first = new System.Windows.Forms.ListBox();
                drop.Show(owner, first, DropDownHint.Empty);
                // An outside click or loss of activation closes the pop-up form itself.
                first.FindForm().Close();
                Assert.Equal(1, consumer.Closed);
                var second = new System.Windows.Forms.ListBox();
                drop.Show(owner, second, DropDownHint.Empty);
                Assert.True(second.FindForm()?.Visible);
            }
        }

        [Fact]
        public void DateBoxKeepsUnreadableTextWithoutValue()
        {
            using (var box = new DateBox())
            {
                box.Text = "not a date";
                Assert.Null(box.Value);
                box.Value = new DateTime(2020, 1, 2);
                Assert.Equal(new DateTime(2020, 1, 2).ToShortDateString(), box.Text);
            }
        }
    }
}
