// Stand-in for the Exchange 2010 server behind the EWS Managed API: an in-memory set of mailboxes,
// loaded once per process from seed.xml beside this assembly and kept for the life of the process.
// All requests are served here under one lock.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using SortDirection = System.DirectoryServices.SortDirection;

namespace Microsoft.Exchange.WebServices.Data
{
    /// <summary>The mailboxes of the in-memory Exchange server.</summary>
    public static class Store
    {
        static readonly object Sync = new object();
        static List<MailboxData> mailboxes;
        static int lastId;

        static readonly (WellKnownFolderName Name, string Display, string Class)[] Standard =
        {
            (WellKnownFolderName.Inbox, "受信トレイ", "IPF.Note"),
            (WellKnownFolderName.SentItems, "送信済みアイテム", "IPF.Note"),
            (WellKnownFolderName.DeletedItems, "削除済みアイテム", "IPF.Note"),
            (WellKnownFolderName.Calendar, "予定表", "IPF.Appointment"),
            (WellKnownFolderName.Contacts, "連絡先", "IPF.Contact"),
            (WellKnownFolderName.Tasks, "タスク", "IPF.Task"),
            (WellKnownFolderName.Notes, "メモ", "IPF.StickyNote"),
        };

        /// <summary>FindItems does not return these; they need Bind or LoadPropertiesForItems.</summary>
        static readonly string[] NotInFind = { "Body", "Attachments", "ToRecipients", "CcRecipients", "BccRecipients" };

        static readonly Guid AddressSet = new Guid("{00062004-0000-0000-C000-000000000046}");
        static readonly string YomiFirst = new ExtendedPropertyDefinition(AddressSet, 0x802C, MapiPropertyType.String).Key;
        static readonly string YomiLast = new ExtendedPropertyDefinition(AddressSet, 0x802D, MapiPropertyType.String).Key;

        // ---- requests (called by the API types) ----

        internal static Folder BindFolder(ExchangeService s, FolderId id)
        {
            lock (Sync) return ToFolder(s, Resolve(Caller(s), id, false));
        }

        internal static FindFoldersResults FindFolders(ExchangeService s, FolderId parent, FolderView view)
        {
            lock (Sync)
            {
                var p = Resolve(Caller(s), parent, false);
                var all = p.Owner.Folders.Where(f => f.Parent == p).ToList();
                var page = all.Skip(view.Offset).Take(view.PageSize).Select(f => ToFolder(s, f)).ToList();
                return new FindFoldersResults(page, view.Offset + page.Count < all.Count);
            }
        }

        internal static FindItemsResults<Item> FindItems(ExchangeService s, FolderId folder, SearchFilter filter, ItemView view)
        {
            lock (Sync)
            {
                var f = Resolve(Caller(s), folder, false);
                var order = Comparer<Item>.Create((a, b) => Order(a, b, view.OrderBy.List));
                var all = f.Items.Where(i => filter == null || filter.Matches(i)).OrderBy(i => i, order).ToList();
                var page = all.Skip(view.Offset).Take(view.PageSize).Select(i => Snapshot(i, s, null, true)).ToList();
                return new FindItemsResults<Item>(page, view.Offset + page.Count < all.Count);
            }
        }

        internal static void LoadProperties(ExchangeService s, IEnumerable<Item> items, PropertySet ps)
        {
            lock (Sync)
            {
                var me = Caller(s);
                foreach (var item in items)
                    foreach (var p in Snapshot(Locate(me, item.Id, false).Item, s, ps, false).Props)
                    {
                        item.Props[p.Key] = p.Value;
                        item.Unloaded.Remove(p.Key);
                    }
            }
        }

        internal static T Bind<T>(ExchangeService s, ItemId id, PropertySet ps) where T : Item
        {
            lock (Sync)
            {
                var master = Locate(Caller(s), id, false).Item;
                if (!(master is T))
                    throw new ServiceLocalException("The item type returned by the service (" + master.GetType().Name +
                        ") isn't compatible with the requested item type (" + typeof(T).Name + ").");
                return (T)Snapshot(master, s, ps, false);
            }
        }

        internal static void Save(Item item, FolderId folder)
        {
            lock (Sync)
            {
                if (item.Id != null) throw new ServiceLocalException("This item already has an Id; use Update instead of Save.");
                var f = Resolve(Caller(item.Service), folder, true);
                var master = item.Copy(null);
                master.Validate();
                master.Props["DateTimeCreated"] = master.Props["DateTimeReceived"] = DateTime.Now;
                Add(f, master);
                item.Id = master.Id;
                item.Props["DateTimeCreated"] = item.Props["DateTimeReceived"] = master.Props["DateTimeCreated"];
                Committed(item);
            }
        }

        internal static void Update(Item item)
        {
            lock (Sync)
            {
                if (item.Id == null) throw new ServiceLocalException("This item has no Id; use Save before Update.");
                var master = Locate(Caller(item.Service), item.Id, true).Item;
                var merged = master.Copy(null);
                foreach (var k in item.Changed())
                    merged.Props[k] = item.Props[k] is ICopyable c ? c.Copy() : item.Props[k];
                merged.Validate();
                master.Props = merged.Props;
                Committed(item);
            }
        }

        /// <summary>Moves the item to its mailbox's Deleted Items; like Exchange, the moved item gets a new id.</summary>
        internal static void Delete(Item item)
        {
            lock (Sync)
            {
                var (f, master) = Locate(Caller(item.Service), item.Id, true);
                var trash = f.Owner[WellKnownFolderName.DeletedItems];
                if (f == trash) return;
                f.Items.Remove(master);
                Add(trash, master);
            }
        }

        internal static void Send(EmailMessage message)
        {
            lock (Sync)
            {
                var me = Caller(message.Service);
                var all = message.ToRecipients.Concat(message.CcRecipients).Concat(message.BccRecipients).ToList();
                if (all.Count == 0) throw new ServiceResponseException("At least one recipient is required but none were found.");
                if (all.Any(a => a.Address == null || !a.Address.Contains("@")))
                    throw new ServiceResponseException("At least one recipient isn't valid.");
                Deliver(me, (EmailMessage)message.Copy(null));
            }
        }

        /// <summary>
        /// Sends a meeting reply to the organizer; accept/tentative put the meeting into the responder's
        /// calendar, decline removes it. As Exchange does, the request then moves to Deleted Items.
        /// </summary>
        internal static void Respond(CalendarResponseMessage r)
        {
            lock (Sync)
            {
                var me = Caller(r.Request.Service);
                var (f, master) = Locate(me, r.Request.Id, true);
                var request = (MeetingRequest)master;
                var reply = new EmailMessage(null, "IPM.Schedule.Meeting.Resp." + r.Reply);
                var prefix = r.Reply == "Pos" ? "承諾: " : r.Reply == "Tent" ? "仮承諾: " : "辞退: ";
                reply.Props["Subject"] = prefix + request.Subject;
                reply.Props["Body"] = r.Body == null ? new MessageBody(BodyType.Text, "") : new MessageBody(r.Body.BodyType, r.Body.Text);
                reply.Props["Sensitivity"] = r.Sensitivity;
                reply.ToRecipients.Add(request.From.Address);
                Deliver(me, reply);

                var calendar = me[WellKnownFolderName.Calendar];
                var uid = request.Value("MeetingUid");
                var appointment = uid == null ? null : calendar.Items.FirstOrDefault(i => Equals(i.Value("MeetingUid"), uid));
                if (r.Reply == "Neg")
                {
                    if (appointment != null) Move(calendar, appointment, me[WellKnownFolderName.DeletedItems]);
                }
                else
                {
                    if (appointment == null)
                    {
                        appointment = new Appointment(null);
                        appointment.Props["DateTimeCreated"] = appointment.Props["DateTimeReceived"] = DateTime.Now;
                        appointment.Props["Body"] = new MessageBody(request.Body.BodyType, request.Body.Text);
                        Add(calendar, appointment);
                    }
                    foreach (var k in new[] { "Subject", "Start", "End", "Location", "IsAllDayEvent", "MeetingUid" })
                        appointment.Props[k] = request.Value(k);
                }
                if (f != me[WellKnownFolderName.DeletedItems]) Move(f, request, me[WellKnownFolderName.DeletedItems]);
            }
        }

        internal static OofSettings GetOof(ExchangeService s, string smtp)
        {
            // Only the OOF state is kept and returned in this stub, whereas a real server also
            // stores and returns the internal and external reply messages, the scheduled duration
            // and the external audience.
            lock (Sync) return new OofSettings { State = Own(s, smtp).Oof };
        }

        internal static void SetOof(ExchangeService s, string smtp, OofSettings settings)
        {
            if (settings == null) throw new ArgumentNullException(nameof(settings));
            // Any reply texts, duration or audience set on settings are dropped here, and only
            // State is stored.
            lock (Sync) Own(s, smtp).Oof = settings.State;
        }

        // ---- helpers ----

        static List<MailboxData> Mailboxes
        {
            get
            {
                if (mailboxes == null) mailboxes = Parse(XDocument.Load(SeedPath()));
                return mailboxes;
            }
        }

        /// <summary>seed.xml beside the assembly (or its original location when ASP.NET shadow-copies it, or the site's bin).</summary>
        static string SeedPath()
        {
            var asm = typeof(Store).Assembly;
            var dirs = new List<string> { Path.GetDirectoryName(asm.Location) };
            try { dirs.Add(Path.GetDirectoryName(new Uri(asm.CodeBase).LocalPath)); } catch (Exception) { }
            var baseDir = AppDomain.CurrentDomain.BaseDirectory;
            dirs.Add(Path.Combine(baseDir, "bin"));
            dirs.Add(baseDir);
            return dirs.Where(d => !string.IsNullOrEmpty(d)).Select(d => Path.Combine(d, "seed.xml")).FirstOrDefault(File.Exists)
                ?? throw new ServiceRequestException("Exchange stand-in: seed.xml not found beside Microsoft.Exchange.WebServices.dll.");
        }

        static MailboxData Caller(ExchangeService s)
        {
            // Only the user name picks the mailbox, compared case-insensitively with each seeded
            // logon; no password is checked in this stub, whereas a real Exchange server
            // authenticates the credentials before it serves a request.
            var logon = s?.Credentials?.UserName;
            return Mailboxes.FirstOrDefault(m => string.Equals(m.Logon, logon, StringComparison.OrdinalIgnoreCase))
                ?? throw new ServiceRequestException("The request failed. The remote server returned an error: (401) Unauthorized.");
        }

        static MailboxData BySmtp(IEnumerable<MailboxData> all, string smtp) =>
            all.FirstOrDefault(m => string.Equals(m.Smtp, smtp, StringComparison.OrdinalIgnoreCase));

        static MailboxData Own(ExchangeService s, string smtp)
        {
            var me = Caller(s);
            var m = BySmtp(Mailboxes, smtp) ?? throw new ServiceResponseException("The SMTP address has no mailbox associated with it.");
            if (m != me) throw Denied();
            return m;
        }

        static Exception Denied() => new ServiceResponseException("Access is denied. Check credentials and try again.");
        static Exception NotFound() => new ServiceResponseException("The specified object was not found in the store.");

        /// <summary>Owners may do anything; calendar readers of a mailbox may read its calendar.</summary>
        static void Check(MailboxData me, FolderData f, bool write)
        {
            // Access here comes only from ownership or the seeded calendar readers list; folder
            // permissions and delegate grants, which a real Exchange server honours, don't exist
            // in this stub.
            if (f.Owner == me) return;
            if (!write && f.WellKnown == WellKnownFolderName.Calendar && f.Owner.CalendarReaders.Contains(me.Logon)) return;
            throw Denied();
        }

        static FolderData Resolve(MailboxData me, FolderId id, bool write)
        {
            if (id == null) throw new ArgumentNullException(nameof(id));
            FolderData f;
            if (id.FolderName is WellKnownFolderName name)
            {
                var owner = id.Mailbox == null ? me : BySmtp(Mailboxes, id.Mailbox.Address)
                    ?? throw new ServiceResponseException("The SMTP address has no mailbox associated with it.");
                f = owner.Folders.First(x => x.WellKnown == name);
            }
            else f = Mailboxes.SelectMany(m => m.Folders).FirstOrDefault(x => x.Id == id.UniqueId) ?? throw NotFound();
            Check(me, f, write);
            return f;
        }

        static (FolderData Folder, Item Item) Locate(MailboxData me, ItemId id, bool write)
        {
            foreach (var f in Mailboxes.SelectMany(m => m.Folders))
                foreach (var i in f.Items)
                    if (i.Id.UniqueId == id?.UniqueId)
                    {
                        Check(me, f, write);
                        return (f, i);
                    }
            throw NotFound();
        }

        static Folder ToFolder(ExchangeService s, FolderData f) => new Folder(s)
        {
            Id = new FolderId(f.Id),
            ParentFolderId = f.Parent == null ? null : new FolderId(f.Parent.Id),
            DisplayName = f.Name,
            FolderClass = f.Class,
            TotalCount = f.Items.Count,
            UnreadCount = f.Items.Count(i => i is EmailMessage m && !m.IsRead),
        };

        /// <summary>
        /// A caller's copy of a stored item: FindItems leaves out NotInFind, an IdOnly property set
        /// loads only the listed properties, and the body comes in the requested type.
        /// </summary>
        static Item Snapshot(Item master, ExchangeService s, PropertySet ps, bool find)
        {
            var c = master.Copy(s);
            c.Props["HasAttachments"] = master.Attachments.Count > 0;
            Func<string, bool> keep = find ? k => !NotInFind.Contains(k)
                : ps == null || ps.BaseSet == BasePropertySet.FirstClassProperties ? (Func<string, bool>)(k => true)
                : k => ps.Keys.Contains(k);
            foreach (var k in c.Props.Keys.Where(k => !keep(k)).ToList())
            {
                c.Props.Remove(k);
                c.Unloaded.Add(k);
            }
            if (c.Props.TryGetValue("Body", out var b) && b is MessageBody body) c.Props["Body"] = body.As(ps?.RequestedBodyType);
            return c;
        }

        static void Committed(Item item)
        {
            item.Dirty.Clear();
            if (item.Value("Body") is MessageBody b) b.Changed = false;
        }

        static int Order(Item a, Item b, List<KeyValuePair<PropertyDefinitionBase, SortDirection>> by)
        {
            foreach (var o in by)
            {
                var c = Compare(a.Value(o.Key.Key), b.Value(o.Key.Key));
                if (c != 0) return o.Value == SortDirection.Ascending ? c : -c;
            }
            var d = Compare(b.Value("DateTimeReceived"), a.Value("DateTimeReceived"));
            return d != 0 ? d : a.Seq.CompareTo(b.Seq);
        }

        /// <summary>Orders two property values as the server does; a missing value sorts first.</summary>
        internal static int Compare(object a, object b)
        {
            a = Norm(a);
            b = Norm(b);
            if (a == null || b == null) return a == null ? (b == null ? 0 : -1) : 1;
            if (a is double x && b is double y) return x.CompareTo(y);
            if (a is DateTime t && b is DateTime u) return t.CompareTo(u);
            if (a is bool p && b is bool q) return p.CompareTo(q);
            return string.Compare(a.ToString(), b.ToString(), StringComparison.OrdinalIgnoreCase);
        }

        static object Norm(object v)
        {
            switch (v)
            {
                case null: return null;
                case string s: return s;
                case bool b: return b;
                case DateTime d: return d.Kind == DateTimeKind.Utc ? d.ToLocalTime() : d;
                case Enum e: return (double)Convert.ToInt64(e);
                case MessageBody m: return m.Text;
                case EmailAddress a: return a.Address;
                case IConvertible c: return Convert.ToDouble(c, CultureInfo.InvariantCulture);
                default: return v.ToString();
            }
        }

        static Item Add(FolderData f, Item master)
        {
            master.Id = new ItemId(NewId('I'));
            master.Seq = lastId;
            master.Service = null;
            f.Items.Add(master);
            return master;
        }

        static void Move(FolderData from, Item master, FolderData to)
        {
            from.Items.Remove(master);
            Add(to, master);
        }

        /// <summary>Base64 ids with '/', '+' and '=' in them, as real EWS ids have.</summary>
        static string NewId(char kind)
        {
            var n = ++lastId;
            return Convert.ToBase64String(new byte[] { (byte)kind, 0xFF, 0xFB, 0xFB, 0xEF, 0xBE, (byte)(n >> 24), (byte)(n >> 16), (byte)(n >> 8), (byte)n });
        }

        /// <summary>Delivers to every recipient that has a mailbox (unread) and keeps a read copy in Sent Items.</summary>
        static void Deliver(MailboxData me, EmailMessage sent)
        {
            var now = DateTime.Now;
            var all = sent.ToRecipients.Concat(sent.CcRecipients).Concat(sent.BccRecipients).ToList();
            foreach (var a in all) a.Name = BySmtp(Mailboxes, a.Address)?.Name ?? a.Name ?? a.Address;
            sent.Props["From"] = new EmailAddress(me.Name, me.Smtp);
            sent.Props["IsRead"] = true;
            sent.Props["DateTimeCreated"] = sent.Props["DateTimeReceived"] = now;
            // Recipients with no seeded mailbox get no copy at all in this stub, whereas a real
            // server routes mail for such addresses onward.
            foreach (var m in all.Select(a => BySmtp(Mailboxes, a.Address)).Where(m => m != null).Distinct())
            {
                var copy = (EmailMessage)sent.Copy(null);
                copy.BccRecipients.List.Clear();
                copy.Props["IsRead"] = false;
                Add(m[WellKnownFolderName.Inbox], copy);
            }
            Add(me[WellKnownFolderName.SentItems], sent);
        }

        // ---- seed ----

        static List<MailboxData> Parse(XDocument doc)
        {
            var saved = lastId;
            lastId = 0;
            try { return ParseMailboxes(doc); }
            catch (Exception) { lastId = saved; throw; }
        }

        static List<MailboxData> ParseMailboxes(XDocument doc)
        {
            var boxes = doc.Root.Elements("mailbox").ToList();
            var all = boxes.Select(e => new MailboxData
            {
                Logon = (string)e.Attribute("logon"),
                Smtp = (string)e.Attribute("smtp"),
                Name = (string)e.Attribute("name"),
                Oof = (string)e.Attribute("oof") == "Enabled" ? OofState.Enabled : OofState.Disabled,
            }).ToList();
            for (var n = 0; n < all.Count; n++)
            {
                var m = all[n];
                foreach (var r in Split((string)boxes[n].Attribute("calendarReaders"))) m.CalendarReaders.Add(r);
                var root = NewFolder(m, null, "情報ストアのトップ", null, WellKnownFolderName.MsgFolderRoot);
                foreach (var s in Standard) NewFolder(m, root, s.Display, s.Class, s.Name);
                foreach (var fe in boxes[n].Elements())
                    Fill(all, m[(WellKnownFolderName)Enum.Parse(typeof(WellKnownFolderName), fe.Name.LocalName)], fe);
            }
            return all;
        }

        static FolderData NewFolder(MailboxData m, FolderData parent, string name, string cls, WellKnownFolderName? wk)
        {
            var f = new FolderData { Id = NewId('F'), Name = name, Class = cls, Parent = parent, Owner = m, WellKnown = wk };
            m.Folders.Add(f);
            return f;
        }

        static void Fill(List<MailboxData> all, FolderData f, XElement fe)
        {
            foreach (var e in fe.Elements())
                if (e.Name == "folder") Fill(all, NewFolder(f.Owner, f, (string)e.Attribute("name"), f.Class, null), e);
                else Add(f, ParseItem(all, f.Owner, e));
        }

        static Item ParseItem(List<MailboxData> all, MailboxData owner, XElement e)
        {
            string A(string name) => (string)e.Attribute(name);
            var kind = e.Name.LocalName;
            Item item;
            switch (kind)
            {
                case "mail": item = new EmailMessage(null, A("class") ?? "IPM.Note"); break;
                case "meeting": item = new MeetingRequest(); break;
                case "note": item = new EmailMessage(null, "IPM.StickyNote"); break;
                case "appointment": item = new Appointment(null); break;
                case "contact": item = new Contact(); break;
                case "group": item = new ContactGroup(); break;
                case "task": item = new Task(); break;
                default: throw new FormatException("seed: unknown element <" + kind + ">");
            }
            var p = item.Props;
            var body = Text(e);
            p["Subject"] = A("subject") ?? (kind == "note" ? body.Split('\r')[0] : null);
            p["Body"] = new MessageBody(A("html") == "1" ? BodyType.HTML : BodyType.Text, body);
            p["Sensitivity"] = A("private") == "1" ? Sensitivity.Private : Sensitivity.Normal;
            p["DateTimeCreated"] = p["DateTimeReceived"] = When(A("at") ?? "-30");
            if (A("uid") != null) p["MeetingUid"] = A("uid");
            if (A("start") != null)
            {
                p["Start"] = When(A("start"));
                p["End"] = When(A("end"));
                p["IsAllDayEvent"] = A("allDay") == "1";
                p["Location"] = A("location") ?? "";
            }
            if (item is EmailMessage m)
            {
                p["From"] = Address(all, A("from") ?? owner.Smtp, A("fromName"));
                foreach (var a in Split(A("to") ?? (kind == "note" ? null : owner.Smtp))) m.ToRecipients.List.Add(Address(all, a, null));
                foreach (var a in Split(A("cc"))) m.CcRecipients.List.Add(Address(all, a, null));
                p["IsRead"] = A("read") != "0";
                foreach (var x in e.Elements("attachment"))
                    m.Attachments.List.Add(new Attachment((string)x.Attribute("name"), (int)x.Attribute("size"), (string)x.Attribute("type")));
            }
            else if (item is Contact c)
            {
                p["Surname"] = A("surname");
                p["GivenName"] = A("given");
                p["Subject"] = (A("surname") + " " + A("given")).Trim();
                p["CompanyName"] = A("company");
                p["Department"] = A("department");
                p["JobTitle"] = A("title");
                p[YomiLast] = A("surnameYomi");
                p[YomiFirst] = A("givenYomi");
                if (A("phone") != null) c.PhoneNumbers.Map[PhoneNumberKey.BusinessPhone] = A("phone");
                if (A("email") != null) c.EmailAddresses.Map[EmailAddressKey.EmailAddress1] = new EmailAddress((string)p["Subject"], A("email"));
            }
            else if (item is Task)
            {
                if (A("startDate") != null) p["StartDate"] = (DateTime?)When(A("startDate"));
                if (A("due") != null) p["DueDate"] = (DateTime?)When(A("due"));
                p["PercentComplete"] = double.Parse(A("percent") ?? "0", CultureInfo.InvariantCulture);
                p["Status"] = (TaskStatus)Enum.Parse(typeof(TaskStatus), A("status") ?? "NotStarted");
            }
            return item;
        }

        static EmailAddress Address(List<MailboxData> all, string smtp, string name) =>
            new EmailAddress(name ?? BySmtp(all, smtp)?.Name ?? smtp, smtp);

        static IEnumerable<string> Split(string list) =>
            (list ?? "").Split(';').Select(x => x.Trim()).Where(x => x.Length > 0);

        /// <summary>"d" or "d h:mm": today plus d days, at h:mm local time.</summary>
        static DateTime When(string s)
        {
            var parts = s.Split(' ');
            var day = DateTime.Today.AddDays(int.Parse(parts[0], CultureInfo.InvariantCulture));
            return parts.Length > 1 ? day + TimeSpan.Parse(parts[1], CultureInfo.InvariantCulture) : day;
        }

        /// <summary>Element text with each line trimmed, lines joined by CRLF.</summary>
        static string Text(XElement e) =>
            string.Join("\r\n", string.Concat(e.Nodes().OfType<XText>().Select(t => t.Value)).Split('\n').Select(l => l.Trim())).Trim();
    }

    internal sealed class MailboxData
    {
        public string Logon, Smtp, Name;
        public OofState Oof;
        public readonly HashSet<string> CalendarReaders = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        public readonly List<FolderData> Folders = new List<FolderData>();
        public FolderData this[WellKnownFolderName name] => Folders.First(f => f.WellKnown == name);
    }

    internal sealed class FolderData
    {
        public string Id, Name, Class;
        public FolderData Parent;
        public MailboxData Owner;
        public WellKnownFolderName? WellKnown;
        public readonly List<Item> Items = new List<Item>();
    }
}
