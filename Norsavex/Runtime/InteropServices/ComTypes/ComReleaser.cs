using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
namespace Norsavex.Runtime.InteropServices.ComTypes
{
	/// <summary>
	/// Owns one runtime callable wrapper. Dispose calls FinalReleaseComObject, which drops every
	/// reference the wrapper holds. Any other managed reference to the same wrapper is unusable
	/// afterwards.
	/// </summary>
	public class ComReleaser<TCom> : IDisposable where TCom : class
	{
		public ComReleaser(TCom comObject)
		{
			if (comObject == null)
			{
				throw new ArgumentNullException("comObject");
			}
			// FinalReleaseComObject accepts only COM objects, so anything else is rejected here.
			if (!comObject.GetType().IsCOMObject)
			{
				throw new ArgumentOutOfRangeException("comObject");
			}
			this.Item = comObject;
		}
		public TCom Item { get; private set; }
		public void Dispose()
		{
			if (this.Item != null)
			{
				Marshal.FinalReleaseComObject(this.Item);
				// Clearing the item makes a second Dispose do nothing.
				this.Item = null;
			}
		}
	}
}
