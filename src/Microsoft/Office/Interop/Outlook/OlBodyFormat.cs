/*
 * Lists Outlook body formats, numbered by position: olFormatUnspecified is 0, olFormatPlain 1,
 * olFormatHTML 2, olFormatRichText 3.
 */
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlBodyFormat")]
    public enum OlBodyFormat
    {
        olFormatUnspecified,
        olFormatPlain,
        olFormatHTML,
        olFormatRichText
    }
}
