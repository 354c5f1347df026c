/*
 * Declares an embedded COM interface, matched by its GUID, for enumerating a collection of Outlook
 * attachments and adding to it.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    [TypeIdentifier]
    [Guid("0006303C-0000-0000-C000-000000000046")]
    [DefaultMember("Item")]
    [ComImport]
    public interface Attachments : IEnumerable
    {
        /// <summary>
        /// Dispatched as ID 101; arguments marshal as VARIANTs, and omitted optional ones go as
        /// missing.
        /// </summary>
        [DispId(101)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Attachment Add([In][MarshalAs(UnmanagedType.Struct)] object Source, [In][MarshalAs(UnmanagedType.Struct), Optional] object Type, [In][MarshalAs(UnmanagedType.Struct), Optional] object Position, [In][MarshalAs(UnmanagedType.Struct), Optional] object DisplayName);
    }
}
