/*
 * Wraps one command controller given at construction and exposes it, unchanged, through the site
 * interface's property.
 */
using System.Windows.Forms;
using Norsavex.Windows.Forms.Design;

namespace Norsavex.Windows.Forms
{
	public sealed class CommandControllerSiteImpl : ICommandControllerSite
	{
		readonly ICommandController controller;

		public CommandControllerSiteImpl(ICommandController controller)
		{
			// The argument is stored as passed, with no null check.
			this.controller = controller;
		}

		public ICommandController CommandController
		{
			get { return controller; }
		}
	}
}
