/*
 * Turns one DataRow that names a web, a list and an item ID into a live SharePoint item, then
 * exposes display values read from it. The constructor opens the web through the caller's SPSite
 * and looks the ID up in the list's items. If that lookup throws, it tries the list's folders
 * instead, and it classifies the result as list item, document or folder. A row whose item cannot
 * be found is deleted from its DataTable. The properties cache nothing, so each read goes back to
 * ListItem, and DocEditCommand reloads the icon mapping XML every time.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using System.Xml;

namespace DALNOTIX.SP.EVNEREL.EnhancedContentQueryWebPart.Wrappers
{
    public class ListItemWrap
    {
        /// <summary>
        /// DocEditCommand appends this to the Program Files folder path; the leading backslash
        /// supplies the separator.
        /// </summary>
        const string docIconXmlPFRelativePath = "\\Common Files\\Microsoft Shared\\web server extensions\\12\\TEMPLATE\\XML\\DOCICON.XML";
                     
        public Guid WebID;
        public Guid ListID;
        /// <summary>
        /// The constructor sets this to Folder whenever the item lookup threw; otherwise it is
        /// Document when the item has a file and ListItem when it does not.
        /// </summary>
        public SharePointItemType ItemType;
        public string WebUrl;
        public int ItemID;
        /// <summary>
        /// This stays null when neither collection holds the ID. The getters that test it return an
        /// empty string, 0 or -1 in that case.
        /// </summary>
        public SPListItem ListItem;
        public string SiteTitle;

        /// <summary>
        /// The row must hold WebId and ListId as GUID text and ID as integer text. A parse failure
        /// lands in the outer catch, which leaves every field after the failing one at its default.
        /// </summary>
        public ListItemWrap(DataRow dr, SPSite site)
        {
            try
            {
                WebID = new Guid(dr["WebId"].ToString());
                ListID = new Guid(dr["ListId"].ToString());
                ItemID = int.Parse(dr["ID"].ToString());

                // Opening by ID reaches any web in the site collection, so one SPSite serves every
                // row. The web stays open for ListItem's later loads and closes with the SPSite.
                SPWeb web = site.OpenWeb(WebID);
                SiteTitle = web.Title;
                WebUrl = web.Url;

                SPList list = web.Lists[ListID];

                // If GetItemById throws here, control passes to the catch below, which retries the
                // same ID against the folder collection.
                try
                {
                    //check if the item is a file
                    ListItem = list.Items.GetItemById(ItemID);
                    if (ListItem == null)
                    {
                        //hide the removed items
                        dr.Delete(); // Removes non-existent list item from DataTable
                    }

                    if (ListItem.File == null)
                        ItemType = SharePointItemType.ListItem;
                    else
                        ItemType = SharePointItemType.Document;
                }
                catch //try if the item is referring to a folder
                {
                    try
                    {
                        // This is the second chance for an ID that the item lookup rejected.
                        ListItem = list.Folders.GetItemById(ItemID);
                    }
                    catch (ArgumentException) // the ID is in neither collection: the item is gone
                    {
                        ListItem = null;
                    }
                    if (ListItem == null)
                    {
                        //hide the removed items
                        dr.Delete(); // Removes non-existent list item from DataTable
                    }

                    // This is set even when ListItem ended up null, so a missing item is still
                    // typed Folder.
                    ItemType = SharePointItemType.Folder;
                }
            }
            //requested item may not always exist
            catch { ;}
        }

        public string ItemUrl
        {
            get
            {
                // The web's absolute URL and the item's web-relative URL are joined with one
                // slash, then encoded as a URL as a whole.
                return SPEncode.UrlEncodeAsUrl(ListItem.Web.Url + "/" + ListItem.Url);
            }
        }

        public string ItemContentType
        {
            get
            {
                // Only file-backed items report a content type here; folders and plain list items
                // give an empty string.
                if (ListItem == null || ListItem.File == null) return "";
                return ListItem.ContentType.Name;
            }
        }

        public string ItemContentTypeID
        {
            get
            {
                if (ListItem == null || ListItem.File == null) return "";
                return ListItem.ContentType.Id.ToString();
            }
        }

        public string ItemExtension
        {
            get
            {
                if (ListItem != null && ListItem.File != null)
                {
                    // This takes the text after the last dot, so "report.docx" gives "docx". A
                    // name with no dot gives LastIndexOf of -1 and start index 0, so "README" is
                    // returned whole.
                    return ListItem.File.Name.Substring(ListItem.File.Name.LastIndexOf(".") + 1);
                }
                return "";
            }
        }

        public string ItemIconUrl
        {
            get
            {
                // Folders always get the folder icon. List items and documents use the file's own
                // IconUrl when a file exists and blank.GIF otherwise.
                switch (ItemType)
                {
                    case SharePointItemType.ListItem:
                    case SharePointItemType.Document:
                        if (ListItem != null && ListItem.File != null)
                        {
                            return ListItem.File.IconUrl;
                        }
                        return "blank.GIF";
                    case SharePointItemType.Folder:
                        return "FOLDER16.GIF";
                    default:
                        return "blank.GIF";
                }
            }
        }

        public string ItemApplicationName
        {
            get
            {
                if (ListItem != null && ListItem.File != null)
                {
                    // A null ProgID falls through to the empty string, just as a missing file
                    // does.
                    if (ListItem.File.ProgID != null)
                        return ListItem.File.ProgID;
                }
                return "";
            }
        }

        public string ItemOpenMethod
        {
            get
            {
                if (ListItem != null && ListItem.File != null)
                {
                    if (ListItem.File.ProgID != null)
                        return ListItem.File.ProgID;
                }
                return "";
            }
        }

        public int CheckedOut
        {
            get
            {
                if (ListItem != null && ListItem.File != null)
                {
                    // Any status other than None counts as checked out and gives 1; items without
                    // a file give 0.
                    if (ListItem.File.CheckOutStatus == SPFile.SPCheckOutStatus.None)
                    {
                        return 0;
                    }
                    else
                    {
                        return 1;
                    }
                }
                return 0;
            }
        }

        public int CheckedOutUserID
        {
            get
            {
                if (ListItem == null || ListItem.File == null) return -1;
                // The ID of the member in CheckedOutBy is returned only while the file is checked
                // out; otherwise the result is -1.
                if (ListItem.File.CheckOutStatus != SPFile.SPCheckOutStatus.None) return ((SPMember)ListItem.File.CheckedOutBy).ID;
                return -1;
            }
        }

        public string SendToLocationName
        {
            get
            {
                if (ListItem == null || ListItem.File == null) return "";
                return ListItem.ParentList.SendToLocationName;
            }
        }

        public string FolderUrl
        {
            get
            {
                if (ListItem == null) return "";
                // A slash beyond index 1 means the item sits inside a folder path. For web
                // "/sites/x" and item "Shared Documents/Sub/a.docx", the result is "sites/x/Shared
                // Documents/Sub".
                if (ListItem.Url.IndexOf("/") > 1)
                {
                    string wurl = ListItem.Web.ServerRelativeUrl;
                    // The leading slash is dropped so the result is relative. A root web "/"
                    // becomes "", which yields "/Shared Documents/Sub".
                    if (wurl.StartsWith("/")) wurl = wurl.Substring(1);
                    return wurl + "/" + ListItem.Url.Substring(0, ListItem.Url.LastIndexOf("/"));
                }
                else return "";
            }
        }

        public string DocType
        {
            get
            {
                if (ListItem.File != null)
                {
                    return (ListItem.File.ProgID);
                }
                else
                {
                    return "";
                }
            }
        }

        public string CopySource
        {
            get
            {
                if (!string.IsNullOrEmpty(ListItem.CopySource)) return ListItem.CopySource;
                return "";
            }
        }

        public string ModerationStatus
        {
            get
            {
                if (ListItem.ModerationInformation != null)
                {
                    // This returns the status as its numeric value in text; "0" is returned when
                    // the item carries no moderation information.
                    return ((int)ListItem.ModerationInformation.Status).ToString();
                }
                return "0";
            }
        }

        public bool DeclaredRecord
        {
            get
            {
                // Only the key's presence counts; its value is never read.
                if (ListItem.Properties.Contains("_vti_ItemDeclaredRecord"))
                    return true;
                else
                    return false;
            }
        }

        public string DocEditCommand
        {
            get
            {
                // Items with no extension, including folders and plain list items, give an empty
                // string without touching the XML.
                if (ItemExtension.Length > 0)
                {
                    //going with the known good flow first to avoid any overhead in the general case
                    try
                    {
                        string xmlPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + docIconXmlPFRelativePath;

                        XmlDocument iconXml = new XmlDocument();
                        iconXml.Load(xmlPath);

                        // The Key attribute is matched exactly and is case-sensitive, as text, so
                        // that a file name never becomes part of the XPath.
                        string extension = ItemExtension;
                        XmlNode node = iconXml.DocumentElement.SelectNodes("//Mapping").Cast<XmlElement>().FirstOrDefault(m => m.GetAttribute("Key") == extension);
                        if (node != null)
                        {

                            // Missing attributes contribute nothing, so a mapping with neither
                            // attribute gives "|", and one with both gives "EditText|OpenControl".
                            string ret = "";
                            if (node.Attributes["EditText"] != null) ret = node.Attributes["EditText"].Value;
                            ret += "|";
                            if (node.Attributes["OpenControl"] != null) ret += node.Attributes["OpenControl"].Value;
                            return ret;
                        }
                    }
                    catch
                    {
                        ;
                    }

                    // This is reached when no Mapping matches or when loading or searching the XML
                    // throws.
                    return "Registered Application|SharePoint.OpenDocuments";
                }
                return "";
            }
        }
    }
}
