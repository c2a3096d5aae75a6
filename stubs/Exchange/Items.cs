// Stand-in for the EWS Managed API (Microsoft.Exchange.WebServices.Data): the item types.
// An item is a bag of property values. The in-memory Exchange server in Store.cs keeps the master
// copies and hands callers snapshots; a snapshot's changes reach the store only through Save/Update.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum Sensitivity { Normal, Personal, Private, Confidential }
    public enum BodyType { HTML, Text }
    public enum ConflictResolutionMode { AutoResolve }
    /// <summary>
    /// Only MoveToDeletedItems exists here; the library also offers HardDelete and SoftDelete.
    /// </summary>
    public enum DeleteMode { MoveToDeletedItems }
    public enum TaskStatus { NotStarted = 0, InProgress = 1, Completed = 2, WaitingOnOthers = 3, Deferred = 4 }
    /// <summary>
    /// Only BusinessPhone exists here, while the library defines many more phone number keys.
    /// </summary>
    public enum PhoneNumberKey { BusinessPhone }
    /// <summary>
    /// Only EmailAddress1 exists here; the library also has EmailAddress2 and EmailAddress3.
    /// </summary>
    public enum EmailAddressKey { EmailAddress1 }

    /// <summary>Mutable property values are deep-copied between the store and the callers.</summary>
    internal interface ICopyable { object Copy(); }

    public abstract class Item
    {
        internal Dictionary<string, object> Props = new Dictionary<string, object>();
        internal HashSet<string> Unloaded = new HashSet<string>();
        internal HashSet<string> Dirty = new HashSet<string>();
        internal ExchangeService Service;
        internal int Seq;

        internal Item(ExchangeService service, string itemClass)
        {
            Service = service;
            Props["ItemClass"] = itemClass;
            Props["Body"] = new MessageBody();
        }

        public ItemId Id { get; internal set; }
        public string ItemClass => Get<string>("ItemClass");
        public string Subject { get => Get<string>("Subject"); set => Set("Subject", value); }
        public MessageBody Body { get => Get<MessageBody>("Body"); set => Set("Body", value); }
        public Sensitivity Sensitivity { get => Get<Sensitivity>("Sensitivity"); set => Set("Sensitivity", value); }
        public DateTime DateTimeReceived => Get<DateTime>("DateTimeReceived");
        public DateTime DateTimeCreated => Get<DateTime>("DateTimeCreated");
        public bool HasAttachments => Get<bool>("HasAttachments");
        public AttachmentCollection Attachments => Part("Attachments", () => new AttachmentCollection());

        public void Save(FolderId parentFolderId) => Store.Save(this, parentFolderId);
        /// <summary>
        /// The conflictResolutionMode argument is ignored; the library also honours NeverOverwrite
        /// and AlwaysOverwrite, which this enum lacks.
        /// </summary>
        public void Update(ConflictResolutionMode conflictResolutionMode) => Store.Update(this);
        public void Delete(DeleteMode deleteMode) => Store.Delete(this);

        internal T Get<T>(string key)
        {
            if (Unloaded.Contains(key))
                throw new ServiceLocalException("You must load or assign this property before you can read its value (" + key + ").");
            return Props.TryGetValue(key, out var v) && v != null ? (T)v : default(T);
        }

        internal T Part<T>(string key, Func<T> create) where T : class
        {
            var v = Get<T>(key);
            if (v == null) Props[key] = v = create();
            return v;
        }

        internal void Set(string key, object value)
        {
            Props[key] = value;
            Unloaded.Remove(key);
            Dirty.Add(key);
        }

        internal object Value(string key) => Props.TryGetValue(key, out var v) ? v : null;

        internal IEnumerable<string> Changed() => Props.Keys.Where(k => Dirty.Contains(k) || Props[k] is MessageBody b && b.Changed).ToList();

        /// <summary>Server-side checks run on the merged item before Save/Update commit it.</summary>
        internal virtual void Validate() { }

        internal Item Copy(ExchangeService service)
        {
            var c = (Item)MemberwiseClone();
            c.Props = Props.ToDictionary(p => p.Key, p => p.Value is ICopyable x ? x.Copy() : p.Value);
            c.Unloaded = new HashSet<string>();
            c.Dirty = new HashSet<string>();
            c.Service = service;
            return c;
        }
    }

    public class Appointment : Item
    {
        public Appointment(ExchangeService service) : base(service, "IPM.Appointment") { }

        public static Appointment Bind(ExchangeService service, ItemId id) => Store.Bind<Appointment>(service, id, null);
        public static Appointment Bind(ExchangeService service, ItemId id, PropertySet propertySet) => Store.Bind<Appointment>(service, id, propertySet);

        public DateTime Start { get => Get<DateTime>("Start"); set => Set("Start", value); }
        public DateTime End { get => Get<DateTime>("End"); set => Set("End", value); }
        public string Location { get => Get<string>("Location"); set => Set("Location", value); }
        /// <summary>
        /// Read-only here, whereas the library's Appointment lets IsAllDayEvent be set.
        /// </summary>
        public bool IsAllDayEvent => Get<bool>("IsAllDayEvent");

        internal override void Validate()
        {
            if (End < Start) throw new ServiceResponseException("The end date occurs before the start date.");
        }
    }

    public class Contact : Item
    {
        /// <summary>
        /// Unlike the library, which offers a public Contact(ExchangeService) constructor, this
        /// class cannot be created by callers, and new instances carry no service.
        /// </summary>
        internal Contact() : base(null, "IPM.Contact") { }

        public static Contact Bind(ExchangeService service, ItemId id) => Store.Bind<Contact>(service, id, null);
        public static Contact Bind(ExchangeService service, ItemId id, PropertySet propertySet) => Store.Bind<Contact>(service, id, propertySet);

        /// <summary>
        /// Surname, GivenName, CompanyName, Department and JobTitle are read-only here, whereas the
        /// library lets callers set them.
        /// </summary>
        public string Surname => Get<string>("Surname");
        public string GivenName => Get<string>("GivenName");
        public string CompanyName => Get<string>("CompanyName");
        public string Department => Get<string>("Department");
        public string JobTitle => Get<string>("JobTitle");
        public PhoneNumberDictionary PhoneNumbers => Part("PhoneNumbers", () => new PhoneNumberDictionary());
        public EmailAddressDictionary EmailAddresses => Part("EmailAddresses", () => new EmailAddressDictionary());
    }

    /// <summary>A contact group (distribution list) kept among the contacts.</summary>
    public class ContactGroup : Item
    {
        /// <summary>
        /// The library has a public ContactGroup(ExchangeService) constructor; this one is internal
        /// and takes no service.
        /// </summary>
        internal ContactGroup() : base(null, "IPM.DistList") { }
    }

    public class Task : Item
    {
        /// <summary>
        /// The library has a public Task(ExchangeService) constructor; this one is internal and
        /// takes no service.
        /// </summary>
        internal Task() : base(null, "IPM.Task") { }

        public static Task Bind(ExchangeService service, ItemId id) => Store.Bind<Task>(service, id, null);
        public static Task Bind(ExchangeService service, ItemId id, PropertySet propertySet) => Store.Bind<Task>(service, id, propertySet);

        /// <summary>
        /// StartDate and DueDate are read-only here, whereas the library lets callers set them.
        /// </summary>
        public DateTime? StartDate => Get<DateTime?>("StartDate");
        public DateTime? DueDate => Get<DateTime?>("DueDate");
        public double PercentComplete { get => Get<double>("PercentComplete"); set => Set("PercentComplete", value); }
        public TaskStatus Status { get => Get<TaskStatus>("Status"); set => Set("Status", value); }

        internal override void Validate()
        {
            var p = PercentComplete;
            if (double.IsNaN(p) || p < 0 || p > 100)
                throw new ServiceResponseException("The PercentComplete value must be between 0 and 100.");
        }
    }

    public class EmailMessage : Item
    {
        public EmailMessage(ExchangeService service) : base(service, "IPM.Note") { }
        internal EmailMessage(ExchangeService service, string itemClass) : base(service, itemClass) { }

        public static EmailMessage Bind(ExchangeService service, ItemId id) => Store.Bind<EmailMessage>(service, id, null);
        public static EmailMessage Bind(ExchangeService service, ItemId id, PropertySet propertySet) => Store.Bind<EmailMessage>(service, id, propertySet);

        /// <summary>
        /// Read-only here, whereas the library's EmailMessage lets From be set.
        /// </summary>
        public EmailAddress From => Get<EmailAddress>("From");
        public EmailAddressCollection ToRecipients => Part("ToRecipients", () => new EmailAddressCollection());
        public EmailAddressCollection CcRecipients => Part("CcRecipients", () => new EmailAddressCollection());
        public EmailAddressCollection BccRecipients => Part("BccRecipients", () => new EmailAddressCollection());
        public bool IsRead { get => Get<bool>("IsRead"); set => Set("IsRead", value); }

        public void SendAndSaveCopy() => Store.Send(this);
    }

    public class MeetingRequest : EmailMessage
    {
        internal MeetingRequest() : base(null, "IPM.Schedule.Meeting.Request") { }

        public static new MeetingRequest Bind(ExchangeService service, ItemId id) => Store.Bind<MeetingRequest>(service, id, null);
        public static new MeetingRequest Bind(ExchangeService service, ItemId id, PropertySet propertySet) => Store.Bind<MeetingRequest>(service, id, propertySet);

        public string Location => Get<string>("Location");
        public DateTime Start => Get<DateTime>("Start");
        public DateTime End => Get<DateTime>("End");
        public bool IsAllDayEvent => Get<bool>("IsAllDayEvent");

        public AcceptMeetingInvitationMessage CreateAcceptMessage(bool tentative) => new AcceptMeetingInvitationMessage(this, tentative);
        public DeclineMeetingInvitationMessage CreateDeclineMessage() => new DeclineMeetingInvitationMessage(this);
    }

    /// <summary>A reply to a meeting request; Send delivers it to the organizer (see Store.Respond).</summary>
    public abstract class CalendarResponseMessage
    {
        internal readonly MeetingRequest Request;
        internal CalendarResponseMessage(MeetingRequest request) { Request = request; }

        public MessageBody Body { get; set; }
        public Sensitivity Sensitivity { get; set; }
        /// <summary>Item class suffix of the reply: Pos, Tent or Neg.</summary>
        internal abstract string Reply { get; }

        public void Send() => Store.Respond(this);
    }

    public sealed class AcceptMeetingInvitationMessage : CalendarResponseMessage
    {
        internal AcceptMeetingInvitationMessage(MeetingRequest request, bool tentative) : base(request) { Tentative = tentative; }
        public bool Tentative { get; }
        internal override string Reply => Tentative ? "Tent" : "Pos";
    }

    public sealed class DeclineMeetingInvitationMessage : CalendarResponseMessage
    {
        internal DeclineMeetingInvitationMessage(MeetingRequest request) : base(request) { }
        internal override string Reply => "Neg";
    }

    public sealed class MessageBody : ICopyable
    {
        BodyType type;
        string text;
        internal bool Changed;

        public MessageBody() { }
        public MessageBody(BodyType type, string text) { this.type = type; this.text = text; }

        public BodyType BodyType { get => type; set { type = value; Changed = true; } }
        public string Text { get => text; set { text = value; Changed = true; } }

        /// <summary>A plain string becomes an HTML body, as in the real API.</summary>
        public static implicit operator MessageBody(string textBody) => new MessageBody(BodyType.HTML, textBody);

        object ICopyable.Copy() => new MessageBody(type, text);

        /// <summary>The body as the server returns it for RequestedBodyType (null: as stored).</summary>
        internal MessageBody As(BodyType? wanted)
        {
            if (wanted == null || wanted == type || text == null) return new MessageBody(wanted ?? type, text);
            if (wanted == BodyType.HTML)
                return new MessageBody(BodyType.HTML, "<html><body>" + WebUtility.HtmlEncode(text).Replace("\r\n", "\n").Replace("\n", "<br>") + "</body></html>");
            // HTML to text: source line breaks are only white space; <br>, </p> and </div> end lines.
            var s = Regex.Replace(text, @"\s+", " ");
            s = Regex.Replace(s, @"^.*?<body[^>]*>|</body>.*$", "", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"<br\s*/?>|</p>|</div>", "\r\n", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, "<[^>]*>", "");
            var lines = WebUtility.HtmlDecode(s).Replace("\r\n", "\n").Split('\n').Select(l => l.Trim());
            return new MessageBody(BodyType.Text, string.Join("\r\n", lines).Trim());
        }
    }

    public sealed class EmailAddress : ICopyable
    {
        internal EmailAddress(string name, string address) { Name = name; Address = address; }
        public string Name { get; set; }
        public string Address { get; set; }
        object ICopyable.Copy() => new EmailAddress(Name, Address);
    }

    public sealed class EmailAddressCollection : IEnumerable<EmailAddress>, ICopyable
    {
        internal readonly List<EmailAddress> List = new List<EmailAddress>();
        internal EmailAddressCollection() { }

        public int Count => List.Count;
        public EmailAddress Add(string smtpAddress)
        {
            var a = new EmailAddress(null, smtpAddress);
            List.Add(a);
            return a;
        }

        public IEnumerator<EmailAddress> GetEnumerator() => List.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        object ICopyable.Copy()
        {
            var c = new EmailAddressCollection();
            c.List.AddRange(List.Select(a => new EmailAddress(a.Name, a.Address)));
            return c;
        }
    }

    public sealed class Attachment
    {
        internal Attachment(string name, int size, string contentType) { Name = name; Size = size; ContentType = contentType; }
        public string Name { get; }
        public int Size { get; }
        public string ContentType { get; }
    }

    public sealed class AttachmentCollection : IEnumerable<Attachment>, ICopyable
    {
        internal readonly List<Attachment> List = new List<Attachment>();
        internal AttachmentCollection() { }

        public int Count => List.Count;
        public Attachment this[int index] => List[index];

        public IEnumerator<Attachment> GetEnumerator() => List.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        object ICopyable.Copy()
        {
            var c = new AttachmentCollection();
            c.List.AddRange(List);
            return c;
        }
    }

    public sealed class PhoneNumberDictionary : ICopyable
    {
        internal readonly Dictionary<PhoneNumberKey, string> Map = new Dictionary<PhoneNumberKey, string>();
        internal PhoneNumberDictionary() { }

        public bool Contains(PhoneNumberKey key) => Map.TryGetValue(key, out var v) && !string.IsNullOrEmpty(v);
        public string this[PhoneNumberKey key] => Map.TryGetValue(key, out var v) ? v : null;

        object ICopyable.Copy()
        {
            var c = new PhoneNumberDictionary();
            foreach (var p in Map) c.Map[p.Key] = p.Value;
            return c;
        }
    }

    public sealed class EmailAddressDictionary : ICopyable
    {
        internal readonly Dictionary<EmailAddressKey, EmailAddress> Map = new Dictionary<EmailAddressKey, EmailAddress>();
        internal EmailAddressDictionary() { }

        public bool Contains(EmailAddressKey key) => Map.TryGetValue(key, out var v) && !string.IsNullOrEmpty(v?.Address);
        public EmailAddress this[EmailAddressKey key] => Map.TryGetValue(key, out var v) ? v : null;

        object ICopyable.Copy()
        {
            var c = new EmailAddressDictionary();
            foreach (var p in Map) c.Map[p.Key] = new EmailAddress(p.Value.Name, p.Value.Address);
            return c;
        }
    }
}
