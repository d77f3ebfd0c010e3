// Stands in for SharePoint's server object model (Microsoft.SharePoint): an in-memory site that a
// caller builds from webs, lists, items and files. Only what the web part calls is here.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.SharePoint
{
    public class SPSite
    {
        private readonly List<SPWeb> webs;

        public SPSite(params SPWeb[] webs)
        {
            this.webs = new List<SPWeb>(webs);
        }

        public SPWeb OpenWeb(Guid id)
        {
            SPWeb web = webs.Find(w => w.ID == id);
            if (web == null) throw new ArgumentException("No web has the ID " + id);
            return web;
        }
    }

    public class SPWeb : IDisposable
    {
        private readonly string url;
        private bool disposed;

        public SPWeb(string title, string url, params SPList[] lists)
        {
            ID = Guid.NewGuid();
            Title = title;
            this.url = url;
            Lists = new Dictionary<Guid, SPList>();
            foreach (SPList list in lists)
            {
                list.ParentWeb = this;
                Lists.Add(list.ID, list);
            }
        }

        public Guid ID { get; private set; }
        public string Title { get; private set; }
        /// <summary>
        /// The absolute URL, such as "http://host/sites/a". As in SharePoint, a disposed web no
        /// longer serves it.
        /// </summary>
        public string Url
        {
            get
            {
                if (disposed) throw new InvalidOperationException("The web has been disposed");
                return url;
            }
        }
        public string ServerRelativeUrl { get { return new Uri(Url).AbsolutePath; } }
        public IDictionary<Guid, SPList> Lists { get; private set; }

        public void Dispose()
        {
            disposed = true;
        }
    }

    public class SPList
    {
        public SPList()
        {
            ID = Guid.NewGuid();
            // Items and Folders are each one fixed collection in this stub, whereas SharePoint's
            // SPList.Items runs a new query and returns a new collection on every access.
            Items = new SPListItemCollection(this);
            Folders = new SPListItemCollection(this);
        }

        public Guid ID { get; private set; }
        public SPWeb ParentWeb { get; internal set; }
        /// <summary>The list items and documents; folders are in Folders only.</summary>
        public SPListItemCollection Items { get; private set; }
        public SPListItemCollection Folders { get; private set; }
        public string SendToLocationName { get; set; }
    }

    public class SPListItemCollection
    {
        private readonly SPList list;
        private readonly List<SPListItem> items = new List<SPListItem>();

        public SPListItemCollection(SPList list)
        {
            this.list = list;
        }

        /// <summary>
        /// Takes a ready-made item and sets its ParentList. SharePoint's SPListItemCollection.Add
        /// takes no argument and returns a new item, which is stored only once its Update is
        /// called.
        /// </summary>
        public void Add(SPListItem item)
        {
            item.ParentList = list;
            items.Add(item);
        }

        /// <summary>Throws ArgumentException when no item in this collection has the ID.</summary>
        public SPListItem GetItemById(int id)
        {
            SPListItem item = items.Find(i => i.ID == id);
            if (item == null) throw new ArgumentException("Item does not exist", "id");
            return item;
        }
    }

    public class SPListItem
    {
        public SPListItem(int id, string url)
        {
            ID = id;
            Url = url;
            Properties = new Hashtable();
        }

        public int ID { get; private set; }
        /// <summary>The URL relative to the web, such as "Docs/Sub/Q 1.docx".</summary>
        public string Url { get; private set; }
        public SPList ParentList { get; internal set; }
        public SPWeb Web { get { return ParentList.ParentWeb; } }
        public SPFile File { get; set; }
        public SPContentType ContentType { get; set; }
        public string CopySource { get; set; }
        public SPModerationInformation ModerationInformation { get; set; }
        public Hashtable Properties { get; private set; }
    }

    public class SPContentType
    {
        public string Name { get; set; }
        /// <summary>
        /// Id is a string here, whereas SharePoint's SPContentType.Id is an SPContentTypeId.
        /// </summary>
        public string Id { get; set; }
    }

    public class SPModerationInformation
    {
        public SPModerationStatusType Status { get; set; }
    }

    public enum SPModerationStatusType
    {
        Approved = 0,
        Denied = 1,
        Pending = 2,
        Draft = 3,
        Scheduled = 4
    }

    public class SPMember
    {
        public int ID { get; set; }
    }

    public class SPFile
    {
        public enum SPCheckOutStatus
        {
            None,
            ShortTerm,
            LongTerm,
            LongTermOffline
        }

        public SPFile(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
        public string IconUrl { get; set; }
        public string ProgID { get; set; }
        public SPCheckOutStatus CheckOutStatus { get; set; }
        public SPMember CheckedOutBy { get; set; }
    }
}
