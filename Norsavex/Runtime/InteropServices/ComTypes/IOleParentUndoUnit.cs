/*
 * Declares a COM interface, laid out as an IUnknown vtable and extending IOleUndoUnit, through
 * which a unit opens and closes nested parent units, adds child units and looks them up; those
 * four methods hand back raw HRESULTs instead of throwing.
 */
using System;
using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
	#region IOleParentUndoUnit

	[Guid("A1FAF330-EF97-11CE-9BC9-00AA00608E01")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IOleParentUndoUnit : IOleUndoUnit 
	{
		[PreserveSig]
		int Open ([In, MarshalAs(UnmanagedType.Interface)] IOleParentUndoUnit parentUnit);

		[PreserveSig]
		int Close (
				[In, MarshalAs(UnmanagedType.Interface)] IOleParentUndoUnit parentUnit, 
				[In, MarshalAs(UnmanagedType.Bool)] bool commit
			);

		[PreserveSig]
		int Add ([In, MarshalAs(UnmanagedType.Interface)] IOleUndoUnit undoUnit);

		[PreserveSig]
		int FindUnit ([In, MarshalAs(UnmanagedType.Interface)] IOleUndoUnit undoUnit);

		/// <summary>
		/// Not PreserveSig, so a failing HRESULT from the getter is raised as an exception and the
		/// 64-bit value comes from the return slot.
		/// </summary>
		long ParentState
		{
			[return: MarshalAs(UnmanagedType.I8)]
			get;
		}

	}

	#endregion
}
