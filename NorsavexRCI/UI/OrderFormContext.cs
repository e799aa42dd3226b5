using System;
using Norsavex.ComponentModel;
using Norsavex.RCI.Licensing;
using Norsavex.RCI.Protocol;
using Norsavex.Windows.Forms;

namespace Norsavex.RCI.UI
{
	/// <summary>
	/// The licence kind (permanent unless temporary is chosen), the name the licence is for and a
	/// comment. OK is ready once a name is entered.
	/// </summary>
	internal sealed class OrderFormContext : NotifyPropertyChangedImpl
	{
		private readonly ICommandController ok;
		private string name;

		public OrderFormContext(IServiceProvider sp)
		{
			ok = ServiceProvider.GetService<ICommandControllerManager>(sp).InitCommandController(DialogCommands.Ok);
		}

		public bool Permanent { get; set; } = true;

		public bool Temporary { get; set; }

		public string Name
		{
			get => name;
			set
			{
				if (CompareExchange(ref name, value, Comparand.CompareString))
					ok.IsReady = !string.IsNullOrWhiteSpace(name);
			}
		}

		public string Comment { get; set; }

		public OrderLicense CreateOrder()
			=> new OrderLicense(Temporary ? LicenseKind.Temporary : LicenseKind.Permanent, Name.Trim(), Comment);
	}
}
