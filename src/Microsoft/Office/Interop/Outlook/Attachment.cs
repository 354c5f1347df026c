using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// TypeIdentifier lets this local interface stand in for the COM type by its GUID, so its GUID
    /// must stay identical to the one the COM type uses. No member is called, so none is declared.
    /// </summary>
    [TypeIdentifier]
    [Guid("00063007-0000-0000-C000-000000000046")]
    [ComImport]
    public interface Attachment
    {
    }
}
