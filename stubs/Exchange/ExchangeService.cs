// Stand-in for the EWS Managed API (Microsoft.Exchange.WebServices.Data): the service object, ids,
// folders, views, results and errors. Every call is answered by the in-memory Exchange server in
// Store.cs instead of a remote Exchange 2010; Url is kept but never contacted.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using SortDirection = System.DirectoryServices.SortDirection;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum ExchangeVersion { Exchange2010 }
    public enum WellKnownFolderName { MsgFolderRoot, Inbox, SentItems, DeletedItems, Calendar, Contacts, Tasks, Notes }
    public enum OofState { Disabled, Enabled }

    public class ExchangeService
    {
        public ExchangeService(ExchangeVersion requestedServerVersion) { }

        /// <summary>UserName names the caller's mailbox by logon name; the password is not checked here.</summary>
        public NetworkCredential Credentials { get; set; }
        public Uri Url { get; set; }

        public FindItemsResults<Item> FindItems(FolderId parentFolderId, ItemView view) =>
            Store.FindItems(this, parentFolderId, null, view);
        public FindItemsResults<Item> FindItems(FolderId parentFolderId, SearchFilter searchFilter, ItemView view) =>
            Store.FindItems(this, parentFolderId, searchFilter, view);
        public void LoadPropertiesForItems(IEnumerable<Item> items, PropertySet propertySet) =>
            Store.LoadProperties(this, items, propertySet);
        public OofSettings GetUserOofSettings(string smtpAddress) => Store.GetOof(this, smtpAddress);
        public void SetUserOofSettings(string smtpAddress, OofSettings oofSettings) => Store.SetOof(this, smtpAddress, oofSettings);
    }

    public abstract class ServiceId
    {
        internal ServiceId(string uniqueId) { UniqueId = uniqueId; }
        public string UniqueId { get; }
    }

    public sealed class ItemId : ServiceId
    {
        public ItemId(string uniqueId) : base(uniqueId) { }
    }

    /// <summary>A folder by unique id, or a well-known folder of the caller's (or the given) mailbox.</summary>
    public sealed class FolderId : ServiceId
    {
        public FolderId(string uniqueId) : base(uniqueId) { }
        public FolderId(WellKnownFolderName folderName) : base(null) { FolderName = folderName; }
        public FolderId(WellKnownFolderName folderName, Mailbox mailbox) : this(folderName) { Mailbox = mailbox; }

        public WellKnownFolderName? FolderName { get; }
        public Mailbox Mailbox { get; }

        public static implicit operator FolderId(WellKnownFolderName folderName) => new FolderId(folderName);
    }

    public sealed class Mailbox
    {
        public Mailbox(string smtpAddress) { Address = smtpAddress; }
        public string Address { get; }
    }

    /// <summary>A snapshot of a folder; the counts are those at bind time.</summary>
    public class Folder
    {
        readonly ExchangeService service;
        internal Folder(ExchangeService service) { this.service = service; }

        public FolderId Id { get; internal set; }
        public FolderId ParentFolderId { get; internal set; }
        public string DisplayName { get; internal set; }
        public string FolderClass { get; internal set; }
        public int TotalCount { get; internal set; }
        public int UnreadCount { get; internal set; }

        public static Folder Bind(ExchangeService service, FolderId id) => Store.BindFolder(service, id);
        public FindFoldersResults FindFolders(FolderView view) => Store.FindFolders(service, Id, view);
    }

    public sealed class ItemView
    {
        public ItemView(int pageSize)
        {
            if (pageSize <= 0) throw new ArgumentException("The page size must be greater than zero.", nameof(pageSize));
            PageSize = pageSize;
        }
        public int PageSize { get; set; }
        public int Offset { get; set; }
        public OrderByCollection OrderBy { get; } = new OrderByCollection();
    }

    public sealed class FolderView
    {
        public FolderView(int pageSize)
        {
            if (pageSize <= 0) throw new ArgumentException("The page size must be greater than zero.", nameof(pageSize));
            PageSize = pageSize;
        }
        public int PageSize { get; set; }
        public int Offset { get; set; }
    }

    /// <summary>
    /// Sort order of a FindItems call. The direction is System.DirectoryServices.SortDirection: callers
    /// import both namespaces, so a SortDirection of this namespace would be ambiguous for them.
    /// </summary>
    public sealed class OrderByCollection
    {
        internal readonly List<KeyValuePair<PropertyDefinitionBase, SortDirection>> List = new List<KeyValuePair<PropertyDefinitionBase, SortDirection>>();
        internal OrderByCollection() { }
        public void Add(PropertyDefinitionBase propertyDefinition, SortDirection sortDirection) =>
            List.Add(new KeyValuePair<PropertyDefinitionBase, SortDirection>(propertyDefinition, sortDirection));
    }

    public sealed class FindItemsResults<TItem> : IEnumerable<TItem> where TItem : Item
    {
        internal FindItemsResults(IList<TItem> items, bool moreAvailable)
        {
            Items = new Collection<TItem>(items);
            MoreAvailable = moreAvailable;
        }
        public Collection<TItem> Items { get; }
        public bool MoreAvailable { get; }
        public IEnumerator<TItem> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class FindFoldersResults : IEnumerable<Folder>
    {
        internal FindFoldersResults(IList<Folder> folders, bool moreAvailable)
        {
            Folders = new Collection<Folder>(folders);
            MoreAvailable = moreAvailable;
        }
        public Collection<Folder> Folders { get; }
        public bool MoreAvailable { get; }
        public IEnumerator<Folder> GetEnumerator() => Folders.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class OofSettings
    {
        public OofState State { get; set; }
    }

    /// <summary>The request was refused before it reached a mailbox (e.g. unknown logon name).</summary>
    public class ServiceRequestException : Exception
    {
        public ServiceRequestException(string message) : base(message) { }
    }

    /// <summary>The server answered with an error (not found, access denied, invalid value).</summary>
    public class ServiceResponseException : Exception
    {
        public ServiceResponseException(string message) : base(message) { }
    }

    /// <summary>The API refused the call locally (property not loaded, wrong item type, missing id).</summary>
    public class ServiceLocalException : Exception
    {
        public ServiceLocalException(string message) : base(message) { }
    }
}
