/*
 * Declares a two-field palette header struct, an enum of markup context kinds, and the imported
 * selection services interface. That interface sets the selection type along with a listener, adds
 * segments from pointer pairs or from elements, removes segments, and exposes its markup container
 * and listener.
 */
using System;
using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
	#region ISelectionServices

	/// <summary>
	/// Marked non-CLS-compliant because both fields are ushort.
	/// </summary>
	[CLSCompliant(false)]
	public struct LogPalette
	{
		public ushort Version;
		public ushort NumEntries;
	}

	/// <summary>
	/// Values run from 0 to 4 in declared order, so Text is 1 and NoScope is 4.
	/// </summary>
	public enum MarkupContextType
	{
		None = 0,
		Text,
		EnterScope,
		ExitScope,
		NoScope
	}

	[ComImport()]
	[Guid("3050f684-98b5-11cf-bb82-00aa00bdce0b")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[CLSCompliant(false)]
	public interface ISelectionServices
	{
		/// <summary>
		/// Returns the raw HRESULT instead of throwing.
		/// </summary>
		[PreserveSig]
		int SetSelectionType (
				[In] SelectionType type, 
				[In, MarshalAs(UnmanagedType.Interface)] ISelectionServicesListener listener);

		IMarkupContainer MarkupContainer
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[return: MarshalAs(UnmanagedType.Interface)]
		ISegment AddSegment (
				[In, MarshalAs(UnmanagedType.Interface)] IMarkupPointer start, 
				[In, MarshalAs(UnmanagedType.Interface)] IMarkupPointer end);

		[return: MarshalAs(UnmanagedType.Interface)]
		IElementSegment AddElementSegment (
				[In, MarshalAs(UnmanagedType.Interface)] IHTMLElement element);

		void RemoveSegment ([In, MarshalAs(UnmanagedType.Interface)] ISegment segment);

		ISelectionServicesListener SelectionServicesListener
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

	}

	#endregion

}
