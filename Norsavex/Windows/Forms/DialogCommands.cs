/*
 * Dialog commands. DialogCommandKey adds a DialogResult to a key, and DialogCommandController
 * starts ready and, when it has no handler, sets that result on its form. DialogCommands exposes
 * one shared key for each standard dialog button.
 */
using System.Windows.Forms;
using Norsavex.ComponentModel;
namespace Norsavex.Windows.Forms
{
	public sealed class DialogCommandController : CommandController
	{
		readonly DialogResult result;
		readonly Form form;
		public DialogCommandController(DialogCommandKey key, Form form, ComponentModel.BindingContext context)
			: base(key, context)
		{
			this.result = key.Result;
			this.form = form;
			// Ready from construction, so Run works without anyone setting IsReady.
			this.IsReady = true;
		}
		/// <summary>
		/// Always reports success. With a handler the result is not set, and the handler must call
		/// SetResult itself if the dialog should close.
		/// </summary>
		protected override bool RunCore(object param)
		{
			if (this.HasHandler)
			{
				base.RunCore(param);
			}
			else
			{
				this.SetResult();
			}
			return true;
		}
		public void SetResult()
		{
			// Setting DialogResult on a form shown with ShowDialog closes that form.
			form.DialogResult = this.result;
		}
	}
	public sealed class DialogCommandKey : CommandKey
	{
		readonly DialogResult result;
		public DialogCommandKey(string text, Keys shortcut, DialogResult result)
			: base(text, shortcut)
		{
			this.result = result;
		}
		public DialogResult Result { get { return this.result; } }
	}
	public static class DialogCommands
	{
		static readonly CommandKey CancelKey = new DialogCommandKey(SR.CancelCommandCaption, Keys.Escape, DialogResult.Cancel);
		static readonly CommandKey OkKey = new DialogCommandKey(SR.OkCommandCaption, Keys.Return, DialogResult.OK);
		/// <summary>
		/// Close uses the same Return shortcut and OK result as Ok, so a shortcut lookup may return
		/// either of them.
		/// </summary>
		static readonly CommandKey CloseKey = new DialogCommandKey(SR.CloseCommandCaption, Keys.Return, DialogResult.OK);
		static readonly CommandKey AbortKey = new DialogCommandKey(SR.AbortCommandCaption, Keys.None, DialogResult.Abort);
		static readonly CommandKey RetryKey = new DialogCommandKey(SR.RetryCommandCaption, Keys.None, DialogResult.Retry);
		static readonly CommandKey IgnoreKey = new DialogCommandKey(SR.IgnoreCommandCaption, Keys.None, DialogResult.Ignore);
		static readonly CommandKey YesKey = new DialogCommandKey(SR.YesCommandCaption, Keys.None, DialogResult.Yes);
		static readonly CommandKey NoKey = new DialogCommandKey(SR.NoCommandCaption, Keys.None, DialogResult.No);

		public static CommandKey Cancel
		{
			get { return CancelKey; }
		}
		public static CommandKey Ok
		{
			get { return OkKey; }
		}
		public static CommandKey Close
		{
			get { return CloseKey; }
		}
		public static CommandKey Abort
		{
			get { return AbortKey; }
		}
		public static CommandKey Retry
		{
			get { return RetryKey; }
		}
		public static CommandKey Ignore
		{
			get { return IgnoreKey; }
		}
		public static CommandKey Yes
		{
			get { return YesKey; }
		}
		public static CommandKey No
		{
			get { return NoKey; }
		}
	}
}
