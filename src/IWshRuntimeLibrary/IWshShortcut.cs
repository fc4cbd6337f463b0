/*
 * COM interop declaration of the Windows Script Host shortcut interface. The runtime binds it to
 * the native interface by its GUID and calls each member through its DispId. Strings cross as
 * BSTR. Description and TargetPath can be read and set, and FullName can only be read. Changes
 * reach the shortcut file only when Save is called.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
    /// <summary>
    /// The GUID must match the native interface id; with TypeIdentifier it also lets this local
    /// declaration count as the same type as an interop assembly's copy.
    /// </summary>
    [System.Runtime.InteropServices.Guid("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B")]
    [System.Runtime.InteropServices.TypeIdentifier]
    [System.Runtime.InteropServices.ComImport]
    [System.Reflection.DefaultMember("FullName")]
    public interface IWshShortcut
    {
        [System.Runtime.InteropServices.DispId(1001)]
        string Description
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(1001)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1001)]
            [param: MarshalAs(UnmanagedType.BStr)]
            [param: In]
            set;
        }

        [System.Runtime.InteropServices.DispId(1005)]
        string TargetPath
        {
            [DispId(1005)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1005)]
            [param: MarshalAs(UnmanagedType.BStr)]
            [param: In]
            set;
        }

        /// <summary>
        /// DispId 0 makes this the default member, matching the DefaultMember attribute above. It
        /// has no setter.
        /// </summary>
        [System.Runtime.InteropServices.DispId(0)]
        string FullName
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(0)]
            get;
        }

        /// <summary>
        /// Writes the property values set so far to the shortcut file; until then, setting
        /// TargetPath or Description changes only the in-memory object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2001)]
        void Save();
    }
}
