using System.Collections.Generic;
using System.Web.UI.WebControls.WebParts;
using Microsoft.SharePoint.WebPartPages;
using Microsoft.SharePoint.Publishing.WebControls;

namespace DALNOTIX.SP.EVNEREL.EnhancedContentQueryWebPart
{
    /// <summary>
    /// The Content Query Web Part with the extra settings that EnhancedContentQueryToolPart edits.
    /// SharePoint keeps each setting with the web part.
    /// </summary>
    public class EnhancedContentQueryWebPart : ContentByQueryWebPart
    {
        [Personalizable(PersonalizationScope.Shared)]
        [WebBrowsable(false)]
        public int CustomPageSize { get; set; }

        /// <summary>
        /// The query string parameter that carries the page number; "p" until set.
        /// </summary>
        [Personalizable(PersonalizationScope.Shared)]
        [WebBrowsable(false)]
        public string PagingParameterName { get; set; } = "p";

        [Personalizable(PersonalizationScope.Shared)]
        [WebBrowsable(false)]
        public bool ShowContextMenus { get; set; }

        [Personalizable(PersonalizationScope.Shared)]
        [WebBrowsable(false)]
        public bool ShowToolbar { get; set; }

        [Personalizable(PersonalizationScope.Shared)]
        [WebBrowsable(false)]
        public bool ShowErrors { get; set; }

        [Personalizable(PersonalizationScope.Shared)]
        [WebBrowsable(false)]
        public bool ForceCheckout { get; set; }

        /// <summary>
        /// Hands the host the tool parts of the base web part followed by the one that edits the
        /// settings above.
        /// </summary>
        public override ToolPart[] GetToolParts()
        {
            List<ToolPart> toolParts = new List<ToolPart>(base.GetToolParts());
            toolParts.Add(new EnhancedContentQueryToolPart());
            return toolParts.ToArray();
        }
    }
}
