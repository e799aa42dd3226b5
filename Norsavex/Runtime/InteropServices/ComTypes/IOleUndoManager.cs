/*
 * Declares the COM interface of an undo manager. Callers open and close parent units around added
 * units, move through undo and redo history to a given unit, enumerate either side, and read the
 * latest descriptions. No member uses PreserveSig, so every failing HRESULT is raised as an
 * exception.
 */
using System;
using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
	#region IOleUndoManager

	[Guid("D001F200-EF97-11CE-9BC9-00AA00608E01")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IOleUndoManager
	{
		/// <summary>
		/// Marshaled as an interface pointer passed in to the callee.
		/// </summary>
		void Open ([In, MarshalAs(UnmanagedType.Interface)] IOleParentUndoUnit parentUndo);

		/// <summary>
		/// commit travels as a 4-byte Win32 BOOL, not a 2-byte VARIANT_BOOL.
		/// </summary>
		void Close ([In, MarshalAs(UnmanagedType.Interface)] IOleParentUndoUnit parentUndo, [In, MarshalAs(UnmanagedType.Bool)] bool commit);

		void Add ([In, MarshalAs(UnmanagedType.Interface)] IOleUndoUnit undoUnit);

		long OpenParentState
		{
			[return: MarshalAs(UnmanagedType.I8)]
			get;
		}

		void DiscardFrom ([In, MarshalAs(UnmanagedType.Interface)] IOleUndoUnit undoUnit);
 
		void UndoTo ([In, MarshalAs(UnmanagedType.Interface)] IOleUndoUnit undoUnit);

		void RedoTo ([In, MarshalAs(UnmanagedType.Interface)] IOleUndoUnit undoUnit);

		[return: MarshalAs(UnmanagedType.Interface)]
		IEnumOleUndoUnits EnumUndoable();

		[return: MarshalAs(UnmanagedType.Interface)]
		IEnumOleUndoUnits EnumRedoable();

		/// <summary>
		/// Returned as a BSTR, which the marshaler turns into a managed string and frees.
		/// </summary>
		string LastUndoDescription
		{
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}
		
		string LastRedoDescription
		{
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}
 
		/// <summary>
		/// Also a 4-byte BOOL.
		/// </summary>
		void Enable ([In, MarshalAs(UnmanagedType.Bool)] bool enable);
	}

	#endregion

}
