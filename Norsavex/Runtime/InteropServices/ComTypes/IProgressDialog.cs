/*
 * Imports the COM interface of a progress dialog. The CoClass attribute lets C# write new
 * IProgressDialog(), which creates a ProgressDialog. CLSCompliant(false) is needed because
 * unsigned types appear in the signatures.
 */
using System;
using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
	#region IProgressDialog

	[ComImport]
	[Guid("EBBC7C04-315E-11D2-B62F-006097DF5BD4")]
	[CLSCompliant(false)]
	[TypeLibType(TypeLibTypeFlags.FCanCreate)]
	[CoClass(typeof(Norsavex.Runtime.InteropServices.ComTypes.ProgressDialog))]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IProgressDialog
	{
		void StartProgressDialog ( 
				IntPtr parent,
				IntPtr enableModless,
				ProgressDialogOperations flags,
				IntPtr reserved);

		void StopProgressDialog();

		void SetTitle (string title);

		/// <summary>
		/// SetAnimation and HasUserCancelled return their results directly. The other methods throw
		/// on a failing HRESULT.
		/// </summary>
		[PreserveSig]
		int SetAnimation (SafeHandle module, ushort identifier);

		/// <summary>
		/// With PreserveSig, the bool return is marshaled as a 4-byte Win32 BOOL by default.
		/// </summary>
		[PreserveSig]
		bool HasUserCancelled();

		void SetProgressInt (uint completed, uint total);

		void SetProgressLong (ulong completed, ulong total);

		void SetMessage (uint line, string text, bool compactPath, IntPtr reserved);

		void SetCancelMessage (string text, IntPtr reserved);

		void Timer (ProgressDialogTimerAction action, IntPtr reserved);
	}

	#endregion

}
