/*
 * Event data for a reset of an items data provider, carrying the selection store that goes with
 * it.
 */
#region

using System;
using System.Diagnostics.Contracts;

#endregion


namespace Norsavex.Windows.Forms
{
	public sealed class ItemsDataProviderResetEventArgs: EventArgs
	{
		private readonly IItemsDataProviderSelectionStore selection;

		public ItemsDataProviderResetEventArgs(IItemsDataProviderSelectionStore selection)
		{
			// The precondition rejects a null selection store.
			Contract.Requires(null != selection);
			this.selection = selection;
		} //:ItemsDataProviderResetEventArgs(..)

		public IItemsDataProviderSelectionStore Selection { get { return this.selection; } }
	} //:class ItemsDataProviderResetEventArgs
}
