/*
 * Declares native entry points that fill a ServiceBuilderInterface passed by reference, with one
 * pair per library bitness and each pair offered with or without a logging callback.
 */
using System.Runtime.InteropServices;

namespace FENROREX.AppAuth
{
	internal static class Wrapper
	{
		/// <summary>
		/// LogCallback is marshaled as a function pointer, so if the native side keeps it, the
		/// delegate must stay referenced to avoid garbage collection.
		/// </summary>
		[DllImport("app_auth_x64.dll", EntryPoint = "create_service_builder_with_logging", CallingConvention = CallingConvention.Cdecl)]
		internal static extern void CreateInterface_x64(ref ServiceBuilderInterface sb, [MarshalAs(UnmanagedType.FunctionPtr)] LogCallback logCallback);

		[DllImport("app_auth_x64.dll", EntryPoint = "create_service_builder", CallingConvention = CallingConvention.Cdecl)]
		internal static extern void CreateInterface_x64(ref ServiceBuilderInterface sb);

		/// <summary>
		/// Same entry points in the 32-bit library; the caller must pick the set matching the
		/// process.
		/// </summary>
		[DllImport("app_auth_x32.dll", EntryPoint = "create_service_builder_with_logging", CallingConvention = CallingConvention.Cdecl)]
		internal static extern void CreateInterface_x32(ref ServiceBuilderInterface sb, [MarshalAs(UnmanagedType.FunctionPtr)] LogCallback logCallback);
		
		[DllImport("app_auth_x32.dll", EntryPoint = "create_service_builder", CallingConvention = CallingConvention.Cdecl)]
		internal static extern void CreateInterface_x32(ref ServiceBuilderInterface sb);
	}
}
