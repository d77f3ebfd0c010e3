// Stands in for SharePoint's Publishing web controls (Microsoft.SharePoint.Publishing.WebControls):
// the Content Query Web Part's settings and the tool pane's collapsible sections.
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Microsoft.SharePoint.WebPartPages;

namespace Microsoft.SharePoint.Publishing.WebControls
{
    public class CmsDataFormWebPart : DataFormWebPart
    {
        public string ItemXslLink { get; set; }
        public string HeaderXslLink { get; set; }
        public string MainXslLink { get; set; }

        /// <summary>
        /// Adds a titled section that opens and closes to the owner's controls and returns the
        /// control that the caller fills. A closed section only hides its fields: they stay in the
        /// form and post. The callers pass null for helpUrl, and nothing is shown for it.
        /// </summary>
        public static HtmlGenericControl CreateToolPartToggleSwitch(Control owner, string expandToolTip,
            string collapseToolTip, string title, string id, string helpUrl, bool collapsed)
        {
            HtmlGenericControl section = new HtmlGenericControl("details");
            section.ID = id;
            if (!collapsed) section.Attributes["open"] = "open";
            HtmlGenericControl summary = new HtmlGenericControl("summary");
            summary.Attributes["title"] = collapsed ? expandToolTip : collapseToolTip;
            summary.InnerText = title;
            section.Controls.Add(summary);
            owner.Controls.Add(section);
            return section;
        }
    }

    public class ContentByQueryWebPart : CmsDataFormWebPart
    {
        public string QueryOverride { get; set; }
        public string ListsOverride { get; set; }
        public string CommonViewFields { get; set; }
        public string DataColumnRenames { get; set; }
    }

    public class ContentByQueryWebPartException : Exception
    {
        public ContentByQueryWebPartException(string message) : base(message)
        {
        }
    }
}
