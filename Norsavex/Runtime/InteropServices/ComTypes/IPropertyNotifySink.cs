/*
 * Declares, without ComImport, a COM-visible sink interface that managed classes can implement to
 * receive property-change and edit-request calls keyed by DispId.
 */
using System;
using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
	#region IPropertyNotifySink

	[ComVisible(true)]	
	[Guid("9BFBBC02-EFF1-101A-84ED-00AA00341D07")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IPropertyNotifySink
	{
		void OnChanged ([In] int dispId);
		void OnRequestEdit ([In] int dispId);
	}

	#endregion
}
