/*
 * Checks ListItemWrap against an in-memory site with one web that holds a document library and a
 * task list. Each test builds a one-row DataTable naming the web, the list and the item ID, wraps
 * that row with the site, and reads the derived values: item type, URLs, icon, check-out and
 * moderation state, record flag and edit command. A row whose item does not exist is marked
 * deleted, and its wrap answers with empty or -1 values.
 */
using System.Data;
using DALNOTIX.SP.EVNEREL.EnhancedContentQueryWebPart.Wrappers;
using Microsoft.SharePoint;
using Xunit;

namespace DALNOTIX.SP.EVNEREL.EnhancedContentQueryWebPart.Tests
{
    public class ListItemWrapTests
    {
        private readonly SPList library = new SPList();
        private readonly SPList tasks = new SPList();
        private readonly SPWeb web;
        private readonly SPSite site;
        private DataRow row;

        public ListItemWrapTests()
        {
            // A checked-out, pending, declared-record Word document in a subfolder; the space in
            // its name shows the escaping that ItemUrl applies.
            SPListItem document = new SPListItem(1, "Docs/Sub/Q 1.docx");
            document.File = new SPFile("Q 1.docx")
            {
                IconUrl = "icdocx.gif",
                CheckOutStatus = SPFile.SPCheckOutStatus.ShortTerm,
                CheckedOutBy = new SPMember { ID = 7 }
            };
            document.ModerationInformation = new SPModerationInformation { Status = SPModerationStatusType.Pending };
            document.Properties["_vti_ItemDeclaredRecord"] = "1";
            library.Items.Add(document);
            library.Items.Add(new SPListItem(3, "Docs/notes.txt") { File = new SPFile("notes.txt") });
            // The folder sits in Folders only, under ID 2, so the wrap must look there as well as
            // in Items.
            library.Folders.Add(new SPListItem(2, "Docs/Sub"));
            // ID 1 again, but in the other list, so the wrap has to choose the list by ListId and
            // not by the ID alone.
            tasks.Items.Add(new SPListItem(1, "Lists/Tasks/1_.000"));
            web = new SPWeb("Team", "http://intranet/sites/a", library, tasks);
            site = new SPSite(web);
        }

        private ListItemWrap Wrap(SPList list, int id)
        {
            DataTable table = new DataTable();
            table.Columns.Add("WebId");
            table.Columns.Add("ListId");
            table.Columns.Add("ID");
            row = table.Rows.Add(web.ID.ToString(), list.ID.ToString(), id.ToString());
            // AcceptChanges makes the row Unchanged, so a later Delete leaves it in the table with
            // state Deleted, which the missing-item test checks; deleting a row still in the Added
            // state would detach it instead.
            table.AcceptChanges();
            return new ListItemWrap(row, site);
        }

        [Fact]
        public void DescribesACheckedOutDocument()
        {
            ListItemWrap wrap = Wrap(library, 1);

            Assert.Equal("Team", wrap.SiteTitle);
            Assert.Equal(SharePointItemType.Document, wrap.ItemType);
            // The web URL and the item's web-relative URL are joined with a slash, and the space
            // becomes %20.
            Assert.Equal("http://intranet/sites/a/Docs/Sub/Q%201.docx", wrap.ItemUrl);
            // The file name is dropped and the path has no leading slash: "/sites/a" plus
            // "Docs/Sub" gives "sites/a/Docs/Sub".
            Assert.Equal("sites/a/Docs/Sub", wrap.FolderUrl);
            Assert.Equal("docx", wrap.ItemExtension);
            Assert.Equal("icdocx.gif", wrap.ItemIconUrl);
            Assert.Equal(1, wrap.CheckedOut);
            Assert.Equal(7, wrap.CheckedOutUserID);
            // Pending is 2 in SPModerationStatusType, and the wrap returns it as a string.
            Assert.Equal("2", wrap.ModerationStatus);
            Assert.True(wrap.DeclaredRecord);
            Assert.Equal("Microsoft Office Word|SharePoint.OpenDocuments", wrap.DocEditCommand);
        }

        [Fact]
        public void DescribesListItemFolderAndMissingRows()
        {
            ListItemWrap item = Wrap(tasks, 1);
            Assert.Equal(SharePointItemType.ListItem, item.ItemType);
            Assert.Equal("blank.GIF", item.ItemIconUrl);
            Assert.Equal(0, item.CheckedOut);
            // This item has no file, so no user is checked out and -1 is returned.
            Assert.Equal(-1, item.CheckedOutUserID);
            Assert.Equal("0", item.ModerationStatus);
            Assert.False(item.DeclaredRecord);
            Assert.Equal("", item.DocEditCommand);

            ListItemWrap folder = Wrap(library, 2);
            Assert.Equal(SharePointItemType.Folder, folder.ItemType);
            Assert.Equal("FOLDER16.GIF", folder.ItemIconUrl);
            // For a folder, FolderUrl is its parent, one level above its own URL "Docs/Sub".
            Assert.Equal("sites/a/Docs", folder.FolderUrl);

            ListItemWrap missing = Wrap(library, 99);
            Assert.Null(missing.ListItem);
            Assert.Equal(DataRowState.Deleted, row.RowState);
            Assert.Equal("", missing.FolderUrl);
            Assert.Equal(-1, missing.CheckedOutUserID);
        }

        [Fact]
        public void DocEditCommandFallsBackForAnUnmappedExtension()
        {
            // notes.txt has an extension with no program mapped, so the generic application name
            // is used.
            Assert.Equal("Registered Application|SharePoint.OpenDocuments", Wrap(library, 3).DocEditCommand);
        }
    }
}
