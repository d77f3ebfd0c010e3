// Stands in for SharePoint's encoding utilities (Microsoft.SharePoint.Utilities), handing on to
// System.Uri and System.Web.HttpUtility.
using System;
using System.Web;

namespace Microsoft.SharePoint.Utilities
{
    public static class SPEncode
    {
        /// <summary>Escapes a URL's spaces and other unsafe characters and keeps its "/" and ":".</summary>
        public static string UrlEncodeAsUrl(string url)
        {
            return Uri.EscapeUriString(url);
        }
    }

    public static class SPHttpUtility
    {
        public static string HtmlEncode(string value)
        {
            return HttpUtility.HtmlEncode(value);
        }

        public static string EcmaScriptStringLiteralEncode(string value)
        {
            return HttpUtility.JavaScriptStringEncode(value);
        }
    }
}
