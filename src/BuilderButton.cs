namespace DALNOTIX.SP.EVNEREL.EnhancedContentQueryWebPart
{
    using System;
    using System.Web;
    using Microsoft.SharePoint.Utilities;
    using System.Threading;

    /// <summary>
    /// Code to generate output for the builder button
    /// </summary>
    internal static class BuilderButton
    {
        /// <summary>
        /// Determines if the user's browser is running FF
        /// </summary>
        /// <param name="browser">string with browser information</param>
        /// <returns>true if the user's browser is FF</returns>
        private static bool BrowserIsFF(
            HttpBrowserCapabilities browser)
        {
            // Upper-cased with the invariant culture so "Firefox" matches regardless of casing and
            // of the server's culture.
            return browser.Browser.ToUpperInvariant() == "FIREFOX";
        }

        /// <summary>
        /// Determines if the user's browser is near equivalent to FF 2.0
        /// </summary>
        /// <param name="browser">string with browser information</param>
        /// <returns>true if the user's browser is at least FF 2.0, 
        /// false otherwise</returns>
        private static bool BrowserIsFF20OrAbove(
            HttpBrowserCapabilities browser)
        {
            return BrowserIsFF(browser) && browser.MajorVersion >= 2;
        }

        /// <summary>
        /// Determines if the user's browser is IE
        /// </summary>
        /// <param name="browser">string with browser information</param>
        /// <returns>true if the user's browser is IE, false otherwise</returns>
        private static bool BrowserIsIE(
            HttpBrowserCapabilities browser)
        {
            // Mac PPC is excluded before the name check, so IE on that platform never counts as IE
            // here. The name comparison is case-sensitive, unlike the Firefox check.
            return !PlatformIsMac(browser) && browser.Browser == "IE";
        }

        /// <summary>
        /// Determines if the user's browser is near-equivalent to IE 6.0
        /// </summary>
        /// <param name="browser">string with browser information</param>
        /// <returns>true if the user's browser is at least IE 6.0, 
        /// false otherwise</returns>
        private static bool BrowserIsIE60OrAbove(
            HttpBrowserCapabilities browser)
        {
            return BrowserIsIE(browser) && browser.MajorVersion >= 6;
        }

        /// <summary>
        /// Determines if the current browser supports dynamically building 
        /// button.
        /// </summary>
        /// <param name="browser">string with browser information</param>
        /// <returns>true if the user's browser supports dynamic buttons,
        /// false otherwise</returns>
        internal static bool DynamicBuilderButtons(
            HttpBrowserCapabilities browser)
        {
            // Only these two browser families get buttons that hide themselves; all others get a
            // permanently visible button.
            return BrowserIsIE60OrAbove(browser) || 
                BrowserIsFF20OrAbove(browser);
        }

        /// <summary>
        /// Given a control ID, returns the id of the builder button
        /// associated with that control
        /// </summary>
        /// <param name="wpClientId">a control ID</param>
        /// <param name="controlId">a control ID</param>
        /// <returns>a string containing the markup for the builder 
        /// button</returns>
        public static string GetBuilderButtonMarkup(
            bool dynamic, 
            string wpClientId, 
            string controlId,
            HttpContext context)
        {
            // All the builders in VIP use the same URL; we'll hardcode it, to 
            // avoid the expense of constructing it later
            string builderUrl = "/_layouts/zoombldr.aspx";

            // the window features
            string winFeat = 
                "dialogHeight:570px;dialogWidth:430px;help:no;status:no;" +
                "resizable:yes";

            string eventType = String.Empty;

            // Dynamic buttons hide themselves when focus leaves; a non-dynamic button stays
            // visible inline at all times.
            if (dynamic)
            {
                // IE 6 and above gets the focusout handler so the button hides only when focus is
                // actually cancelled, not on every blur inside the tool pane.
                if (BrowserIsIE60OrAbove(context.Request.Browser))
                {
                    // Manually focused in an MSToolpane, IE fires "blur" when 
                    // focus is moved away from a textbox. It fires "focusout" 
                    // when it is canceling focus for a textbox.
                    eventType = "onfocusout=\"this.style.display='none';\"";
                }
                else
                {
                    // Every other dynamic browser, in practice Firefox 2 and above given
                    // DynamicBuilderButtons, hides the button on blur.
                    eventType = "onblur=\"this.style.display='none';\"";
                }
            }
            else
            {
                eventType = "style=\"display: inline\"";
            }

            // Slots: {0} button id, {1} builder page URL, {2} UI culture, {3} dialog features, {4}
            // id of the target text box, {5} the hide or show attribute chosen above. {1} and {4}
            // are inserted inside single-quoted script strings, so they are encoded as script
            // literals; {3} is not quoted at all.
            string builderButtonMarkup =
                    "&nbsp;<input type=\"button\" class=\"" +
                        "ms-PropGridBuilderButton\" " +
                        "value=\"...\" id=\"" +
                        "{0}" +
                        "\" title=\"Click to use builder\" tabindex=\"0\" " +
                        "onclick=\"MSOPGrid_doBuilder('" +
                        "{1}" +
                        "?culture=" +
                        "{2}" +
                        "', " +
                        "{3}" +
                        ", '" +
                        "{4}" +
                        "');\" " +
                        "{5}" +
                        " />";

            // With wpClientId "WP1" and controlId "Xsl" the button id is "WP1_Xsl_Builder" and the
            // target is "WP1_Xsl". The culture is rendered through its ToString, so en-US gives
            // "?culture=en-US".
            return String.Format(
                builderButtonMarkup,
                GetBuilderId(wpClientId, controlId),
                SPHttpUtility.EcmaScriptStringLiteralEncode(builderUrl),
                Thread.CurrentThread.CurrentUICulture,
                SPHttpUtility.EcmaScriptStringLiteralEncode(
                    GetBuilderEditorId(wpClientId, controlId)),
                    winFeat,
                    eventType);
        }

        /// <summary>
        /// Given a control ID, returns the id of the control for the builder 
        /// target builderId
        /// </summary>
        /// <param name="wpClientId">a control ID</param>
        /// <param name="controlId">a control ID</param>
        /// <returns>a string containing the builder target's control ID
        /// </returns>
        public static string GetBuilderEditorId(
            string wpClientId,
            string controlId)
        {
            // Target id is the part client id, an underscore, then the control id; the button id
            // and the script calls below all derive from this value, so changing the separator
            // changes every one of them.
            return wpClientId + '_' + controlId;
        }

        /// <summary>
        /// Given a control ID, returns the id of the builder button
        /// associated with that control
        /// </summary>
        /// <param name="wpClientId">a control ID</param>
        /// <param name="controlId">a control ID</param>
        /// <returns>a string containing the ID of the builder button
        /// associated with the control ID</returns>
        public static string GetBuilderId(string wpClientId, string controlId)
        {
            return string.Format(
                "{0}_Builder",
                GetBuilderEditorId(wpClientId, controlId));
        }

        /// <summary>
        /// Given a control id, returns a JavaScript function call that
        /// evaluates to a Boolean value indicating whether the builder button
        /// is visible.
        /// </summary>
        /// <param name="wpClientId">a control ID</param>
        /// <param name="controlId">a control ID</param>
        /// <returns>a string containing a JavaScript function call</returns>
        internal static string GetBuilderVisibilityFunctionCall(
            string wpClientId,
            string controlId)
        {
            // The id is emitted unquoted, so the script receives the element reference of that
            // name rather than a string.
            return string.Format(
                "MSOPGrid_BuilderVisible({0})",
                GetBuilderId(wpClientId, controlId));
        }

        /// <summary>
        /// Given a control id, returns a JavaScript function call that
        /// deactivates the builder.
        /// </summary>
        /// <param name="wpClientId">a control ID</param>
        /// <param name="controlId">a control ID</param>
        /// <returns>a string containing JavaScript</returns>
        internal static string GetDeactivateBuilderFunctionCall(
            string wpClientId,
            string controlId)
        {
            // Also unquoted: assigns the button element itself to MSOTlPn_prevBuilder.
            return string.Format(
                "MSOTlPn_prevBuilder={0};", 
                GetBuilderId(wpClientId, controlId));
        }

        /// <summary>
        /// Determines if the user's browser is running on a Mac platform
        /// </summary>
        /// <param name="browser">string with browser information</param>
        /// <returns>true if the user's browser is running on Mac, 
        /// false otherwise</returns>
        private static bool PlatformIsMac(
            HttpBrowserCapabilities browser)
        {
            // Only the exact value "MacPPC" counts as Mac; other Mac platform strings do not
            // match.
            return browser.Platform == "MacPPC";
        }
    }
}
