namespace DALNOTIX.SP.EVNEREL.EnhancedContentQueryWebPart.Wrappers
{
    using Microsoft.SharePoint;

    /// <summary>
    /// The type of the item in SharePoint.
    /// </summary>
    public enum SharePointItemType : int
    {
        /// <summary>
        /// Item is a list item.
        /// </summary>
        ListItem = 0,

        /// <summary>
        /// Item is a document.
        /// </summary>
        Document = 1,

        /// <summary>
        /// Item is a folder.
        /// </summary>
        Folder = 2,

        /// <summary>
        /// Item is a library.
        /// </summary>
        Library = 3,

        /// <summary>
        /// Item is a list.
        /// </summary>
        List = 4,

        /// <summary>
        /// Item is a site.
        /// </summary>
        Site = 5
    }
}
