/*
 * Declares the COM interface of a single undo unit. The unit is performed against an undo manager,
 * described by a BSTR, identified by a class id and a number, and told when the next unit is
 * added.
 */
using System;
using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
	#region IOleUndoUnit

	[Guid("894AD3B0-EF97-11CE-9BC9-00AA00608E01")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IOleUndoUnit
	{
		void Do ([In, MarshalAs(UnmanagedType.Interface)] IOleUndoManager undoManager);

		string Description
		{
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}
 
		/// <summary>
		/// The HRESULT comes back as an int, so clsid and plId should be read only after checking
		/// it.
		/// </summary>
		[PreserveSig]
		int GetUnitType(
					out Guid clsid,            
					[MarshalAs(UnmanagedType.I4)] out int plId
					);

		void OnNextAdd();
	}

	#endregion

}
