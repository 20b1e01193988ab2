/*
 * COM interop declaration of a Windows Script Host shortcut object, with get/set properties for
 * its target, description, working directory and window style, plus a Save call. It is embedded as
 * a type-equivalent interface, and its members are reached by dispatch ID.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
    /// <summary>
    /// The GUID must match the COM interface identity; a different value breaks the cast from the
    /// COM object.
    /// </summary>
    [ComImport]
    [DefaultMember("FullName")]
    [Guid("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B")]
    [TypeIdentifier]
    public interface IWshShortcut
    {
        [DispId(0)]
        string FullName
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        [DispId(1001)]
        string Description
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1001)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1001)]
            [param: MarshalAs(UnmanagedType.BStr), In]
            set;
        }

        [DispId(1005)]
        string TargetPath
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1005)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1005)]
            [param: MarshalAs(UnmanagedType.BStr), In]
            set;
        }

        [DispId(1006)]
        int WindowStyle
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1006)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1006)]
            [param: In]
            set;
        }

        [DispId(1007)]
        string WorkingDirectory
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1007)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1007)]
            [param: MarshalAs(UnmanagedType.BStr), In]
            set;
        }

        /// <summary>
        /// Persists the shortcut; the setters above only change the in-memory object until this
        /// runs.
        /// </summary>
        [DispId(2001)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Save();
    }
}
