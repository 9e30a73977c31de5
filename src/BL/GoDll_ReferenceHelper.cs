/*
 * Declares managed entry points into the native AxMRDLLWP.dll library through P/Invoke and adds no
 * logic of its own. There are two parallel sets: unprefixed functions, and m-prefixed counterparts
 * with the same signatures. All text goes in as byte arrays, so callers must encode strings
 * themselves. The Unicode char set affects only string and char parameters, so it has no effect on
 * these declarations.
 */
using System.Runtime.InteropServices;



namespace LiveLink.BL;


internal static class GoDll_ReferenceHelper
{
	/// <summary>
	/// Every declaration uses the Cdecl calling convention and sets SetLastError. After a call, the
	/// native error code can be read with Marshal.GetLastWin32Error, but only before another
	/// P/Invoke call overwrites it.
	/// </summary>
	[DllImport("AxMRDLLWP.dll", EntryPoint = "restoreSession", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public static extern int restoreSession(byte[] sessionPath);

	[DllImport("AxMRDLLWP.dll", EntryPoint = "login", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public static extern int login(byte[] qrFilename, byte[] sessionPath);

	/// <summary>
	/// Returns a raw native pointer rather than a managed string. The caller must turn it into data
	/// and decide whether its memory needs freeing.
	/// </summary>
	[DllImport("AxMRDLLWP.dll", EntryPoint = "sendWP", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public static extern nint sendWP(int msgType, byte[] mobileNo, byte[] tmsg);

	[DllImport("AxMRDLLWP.dll", EntryPoint = "IsConnected", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public static extern int IsConnected();

	/// <summary>
	/// Also returns an unmanaged pointer as nint, which the caller interprets.
	/// </summary>
	[DllImport("AxMRDLLWP.dll", EntryPoint = "GetError", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public static extern nint GetError();

	[DllImport("AxMRDLLWP.dll", EntryPoint = "DisconnectWP", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public static extern void DisconnectWP();

	[DllImport("AxMRDLLWP.dll", EntryPoint = "LogoutWP", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public static extern void LogoutWP();

	/// <summary>
	/// These m-prefixed declarations match the ones above one for one but bind to separate native
	/// exports.
	/// </summary>
	[DllImport("AxMRDLLWP.dll", EntryPoint = "mrestoreSession", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public static extern int mrestoreSession(byte[] sessionPath);

	[DllImport("AxMRDLLWP.dll", EntryPoint = "mlogin", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public static extern int mlogin(byte[] qrFilename, byte[] sessionPath);

	[DllImport("AxMRDLLWP.dll", EntryPoint = "msendWP", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public static extern nint msendWP(int msgType, byte[] mobileNo, byte[] tmsg);

	[DllImport("AxMRDLLWP.dll", EntryPoint = "mIsConnected", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public static extern int mIsConnected();

	[DllImport("AxMRDLLWP.dll", EntryPoint = "mDisconnectWP", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public static extern void mDisconnectWP();

	[DllImport("AxMRDLLWP.dll", EntryPoint = "mLogoutWP", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public static extern void mLogoutWP();
}
