// Stands in for SharePoint's web part pages (Microsoft.SharePoint.WebPartPages): the web part base,
// the tool pane that shows a selected web part's tool parts with an Apply button, and the tool part.
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Microsoft.SharePoint.WebPartPages
{
    public class WebPart : System.Web.UI.WebControls.WebParts.WebPart
    {
        /// <summary>The tool parts that the tool pane shows for this web part.</summary>
        public virtual ToolPart[] GetToolParts()
        {
            return new ToolPart[0];
        }
    }

    public class DataFormWebPart : WebPart
    {
        public string DataSourcesString { get; set; }
        public string DataSourceID { get; set; }
    }

    public class ToolPart : Control, INamingContainer
    {
        public string Title { get; set; }
        public ToolPane ParentToolPane { get; set; }

        /// <summary>Saves the posted values onto the selected web part.</summary>
        public virtual void ApplyChanges()
        {
        }
    }

    public class ToolPane : Control, INamingContainer
    {
        private readonly List<ToolPart> parts = new List<ToolPart>();
        private readonly Button apply = new Button();

        public WebPart SelectedWebPart { get; set; }

        /// <summary>
        /// Adds the tool parts while the pane initialises, so that each part's OnInit runs at once,
        /// before its child controls are built and before posted values load.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            foreach (ToolPart part in SelectedWebPart.GetToolParts())
            {
                part.ParentToolPane = this;
                parts.Add(part);
                Controls.Add(part);
            }
            apply.ID = "Apply";
            apply.Text = "Apply";
            // A click event is raised after all posted values are loaded.
            apply.Click += delegate
            {
                foreach (ToolPart part in parts) part.ApplyChanges();
            };
            Controls.Add(apply);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            foreach (ToolPart part in parts)
            {
                writer.Write("<h3 class=\"ms-TPHeader\">" + HttpUtility.HtmlEncode(part.Title) + "</h3>");
                part.RenderControl(writer);
            }
            apply.RenderControl(writer);
        }
    }
}
