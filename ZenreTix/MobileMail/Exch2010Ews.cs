/*
 * Wraps one user's Exchange Web Services session and Active Directory lookups. Its methods turn
 * calendar, contact, task, note and mail items into the application's own item objects. The
 * constructor stores the domain, directory server and credentials and builds the ExchangeService
 * and the logger. EWS calls then run through the shared _service, while directory searches bind
 * over LDAP with the same stored credentials. Initialize must run before the out-of-office
 * methods, since it fills the mailbox address they use. The item list methods page through
 * FindItems 50 items at a time by advancing view.Offset, and count positions themselves where a
 * start position is taken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Security;
using System.Xml;
using System.DirectoryServices;
using System.Web;

using Microsoft.Exchange.WebServices.Data;
using System.Security.Cryptography.X509Certificates;

namespace ZenreTix.MobileMail
{
    /// <summary>
    /// All methods share _service and the stored credentials, so one instance acts for one
    /// signed-in user.
    /// </summary>
    public class Exch2010Ews
    {
        /// <summary>
        /// Created in the constructor with the folder named by the LogFolder app setting; most
        /// catch blocks write the exception message here, prefixed with a user name.
        /// </summary>
        protected Logger _logger;

        /// <summary>
        /// Exchange 2010 service bound to the stored credentials; the EWS calls in the class go
        /// through it. The constructor sets no Url, so the caller must set Url before any EWS call.
        /// </summary>
        private ExchangeService	_service;
        /// <summary>
        /// Accepts a server certificate only when the TLS handshake reported no policy errors, so a
        /// name mismatch or an untrusted chain makes the request fail.
        /// </summary>
        private bool OnRemoteCertificateValidationCallback(
            object sender,
            X509Certificate certificate,
            X509Chain chain,
            SslPolicyErrors sslPolicyErrors) {
            return sslPolicyErrors == SslPolicyErrors.None;
        }
        /// <summary>
        /// Exposes the EWS endpoint. Setting it parses the value with new Uri, so a malformed
        /// string throws UriFormatException; an empty string comes back only when _service is null.
        /// </summary>
        public string Url
        {
            get
            {
                if (_service != null)
                {
                    return _service.Url.AbsoluteUri;
                }
                return "";
            }
            set
            {
                if (_service != null)
                {
                    _service.Url = new Uri(value);
                }
            }
        }
        /// <summary>
        /// _domain is used three ways: as the credential domain, as the prefix of _domainUserName,
        /// and split on dots by GetLdapDomain to build the LDAP search base.
        /// </summary>
        private string _domain = "";
        private string _dcserver = "";
        /// <summary>
        /// _userName and _password are both the EWS NetworkCredential and the bind account for
        /// every LDAP search; most log lines are prefixed with _userName.
        /// </summary>
        private string _userName = "";
        private string _password = "";
        private string _domainUserName="";
        /// <summary>
        /// Primary SMTP address filled by Initialize. It stays empty until then, and the
        /// out-of-office methods pass it to EWS as the mailbox to read or change.
        /// </summary>
        private string _mailboxAddress = "";

        /// <summary>
        /// Replaces the process-wide ServicePointManager certificate callback with this instance's
        /// method, so creating another instance swaps the callback for every HTTPS request in the
        /// application domain.
        /// </summary>
        public Exch2010Ews(string domain, string dcserver, string userName, string password)
        {
            //証明書関係
            ServicePointManager.ServerCertificateValidationCallback =
                new System.Net.Security.RemoteCertificateValidationCallback(
                    OnRemoteCertificateValidationCallback);

            //ldap認証用のユーザー名
            _domain = domain;
            _dcserver = dcserver;
            _userName = userName;
            _password = password;

            _domainUserName = _domain + "\\" + _userName;

            //ExchangeService接続
            _service = new ExchangeService(ExchangeVersion.Exchange2010);
            // NetworkCredential takes user, password and domain separately, so the plain _userName
            // is passed here rather than _domainUserName.
            _service.Credentials = new System.Net.NetworkCredential(_userName, _password, _domain);

            // The log folder comes from the LogFolder app setting; when that setting is missing,
            // GetConfigString supplies an empty string.
            _logger = new Logger("PocketEx",GetConfigLogFolder());
        }

        
        //ユーザー情報の準備
        public bool Initialize(string userName)
        {
            // GetLdapAccountInfo returns null both when no user matches and when the directory
            // call fails. Both cases log, return false and leave _mailboxAddress as it was.
            LDAPAccountInfo ldapAccount = GetLdapAccountInfo(userName);
            if (ldapAccount == null)
            {
                _logger.LogError(_userName+":LDAPアカウント情報が取得できませんでした。");
                return false;
            }
            _mailboxAddress = ldapAccount.EmailAddress;
            return true;
        }

        /// <summary>
        /// Checks that the stored credentials work: the account must be found in the directory and
        /// the inbox must bind over EWS. A failed bind, such as rejected credentials, is logged
        /// with the domain-qualified name and returns false.
        /// </summary>
        public bool EnableLogin()
        {
            LDAPAccountInfo ldapAccount = GetLdapAccountInfo(_userName);
            if (ldapAccount == null)
            {
                _logger.LogError(_userName + ":LDAPアカウント情報が取得できませんでした。");
                return false;
            }
            try
            {
                // Only the success of the call matters; the folder it returns is discarded.
                Folder.Bind(_service, WellKnownFolderName.Inbox);

            }
            catch (Exception ex)
            {
                _logger.LogError(_domainUserName+":" + ex.Message);
                return false;
            }

            return true;

        }
        
        //---------------------------------------------------------
        //予定
        //---------------------------------------------------------


        public List<AppointmentItem> GetAppointmentList(DateTime startDate, DateTime endDate, bool bPast, int startPos, int readCount, ref bool hasNext)
        {
            // Pages of 50 are requested in turn, and pos counts every matching item across pages
            // so that items before startPos are skipped. readCount is tested only between pages,
            // so once pos reaches startPos the rest of the current page is kept as well. For
            // startPos 60, the first page (pos 0–49) adds nothing, view.Offset becomes 50, and the
            // second page adds the items from pos 60 on.
            hasNext = false;
            List<AppointmentItem> appointments = new List<AppointmentItem>();

            //ソートはスタート時間のみ

            ItemView view = new ItemView(50);

            // bPast lists the latest start first, so paging walks back in time; otherwise the
            // earliest start comes first.
            if (bPast)
            {
                view.OrderBy.Add(AppointmentSchema.Start, SortDirection.Descending);
            }
            else
            {
                view.OrderBy.Add(AppointmentSchema.Start, SortDirection.Ascending);
            }


            //抽出条件は以下のとおり
            // SEARCHED_DATE_START ≦ イベントの開始時刻 < SEARCHED_DATE_END
            // SEARCHED_DATE_START < イベントの終了時刻 ≦ SEARCHED_DATE_END
            // イベントの開始時刻 < SEARCHED_DATE_START かつ SEARCHED_DATE_END < イベントの終了時刻
            
            SearchFilter.SearchFilterCollection startsInRange = new SearchFilter.SearchFilterCollection(
                LogicalOperator.And, 
                new SearchFilter.IsGreaterThanOrEqualTo(AppointmentSchema.Start, startDate),
                new SearchFilter.IsLessThan(AppointmentSchema.Start, endDate)
                );
            SearchFilter.SearchFilterCollection endsInRange = new SearchFilter.SearchFilterCollection(
                    LogicalOperator.And,
                    new SearchFilter.IsGreaterThan(AppointmentSchema.End, startDate),
                    new SearchFilter.IsLessThanOrEqualTo(AppointmentSchema.End, endDate)
                    );
            SearchFilter.SearchFilterCollection spansRange = new SearchFilter.SearchFilterCollection(
                    LogicalOperator.And,
                    new SearchFilter.IsLessThan(AppointmentSchema.Start, startDate),
                    new SearchFilter.IsGreaterThan(AppointmentSchema.End, endDate)
                    );
            // An appointment overlaps the range when it starts inside it (startsInRange), ends inside
            // it (endsInRange), or spans it completely (spansRange). For a range of 10:00–12:00: a
            // 9:00–13:00 item matches only spansRange, a 9:00–12:00 item matches endsInRange because
            // its end is inclusive, and an item starting at exactly 12:00 matches none.
            SearchFilter.SearchFilterCollection rangeFilter = new SearchFilter.SearchFilterCollection(
                LogicalOperator.Or,
                startsInRange,
                endsInRange,
                spansRange
                );
 

            int pos = 0;
            FindItemsResults<Item> findResults;

            do
            {
                // Each pass re-sends the same filter and sort; only view.Offset moves the request
                // to the next page.
                findResults = _service.FindItems(WellKnownFolderName.Calendar, rangeFilter, view);
                
                // FindItems does not return item bodies, so the listed properties, with the body
                // as plain text, are loaded for the whole page in one extra call. The check skips
                // that call for an empty page.
                if (findResults.Items.Count > 0)
                {
                    PropertySet properties = new PropertySet(
                    AppointmentSchema.Start, 
                    AppointmentSchema.End,
                    ItemSchema.Subject, 
                    AppointmentSchema.IsAllDayEvent, 
                    ItemSchema.Sensitivity, 
                    ItemSchema.Body);
                    properties.RequestedBodyType = BodyType.Text;
                    _service.LoadPropertiesForItems(findResults, properties);

                }

                foreach (Appointment appointment in findResults.Items)
                {
                    if (pos >= startPos)
                    {
                        AppointmentItem item = new AppointmentItem();
                        item.UniqueID = appointment.Id.UniqueId;
                        item.StartTime = appointment.Start;
                        item.EndTime = appointment.End;
                        item.Subject = NormalizeString(appointment.Subject);
                        item.Description = NormalizeString(appointment.Body.Text);
                        item.AlldayEvent = appointment.IsAllDayEvent;
                        // Only the Private sensitivity level sets Private; Personal and
                        // Confidential leave it false.
                        item.Private = appointment.Sensitivity == Sensitivity.Private;
                        item.Normalize();

                        appointments.Add(item);

                        readCount--;
                    }
                    pos++;
                }
                // Advancing by the number of items actually returned, rather than by 50, keeps the
                // offset right after a short last page.
                view.Offset += findResults.Items.Count;
             } while (findResults.MoreAvailable && readCount > 0);
            // MoreAvailable of the last page read, so hasNext is true when reading stopped on
            // readCount while further pages remain.
            hasNext = findResults.MoreAvailable;

            _logger.LogInformation(_userName + ":スケジュール一覧取得:" + appointments.Count.ToString() + "件のスケジュールを取得しました。");

            return appointments;
        }
        public List<AppointmentItem> GetOthersAppointmentList(string userName, DateTime startDate, DateTime endDate, bool bPast, int startPos, int readCount, ref bool hasNext)
        {
            // Same paging, sort and overlap filter as GetAppointmentList, but applied to another
            // user's calendar, found through the directory by account name. Any failure, including
            // lack of access to that calendar, is logged and returns null rather than an empty
            // list, so callers can tell the two apart.
            List<AppointmentItem> appointments = new List<AppointmentItem>();

            try
            {
                // The account name is resolved to the primary SMTP address that identifies the
                // other user's mailbox below.
                string emailAddress = GetLdapPrimaryEmailAddress(userName);

                hasNext = false;
                //ソートはスタート時間のみ

                ItemView view = new ItemView(50);

                if (bPast)
                {
                    view.OrderBy.Add(AppointmentSchema.Start, SortDirection.Descending);
                }
                else
                {
                    view.OrderBy.Add(AppointmentSchema.Start, SortDirection.Ascending);
                }


                //抽出条件は以下のとおり
                // SEARCHED_DATE_START ≦ イベントの開始時刻 < SEARCHED_DATE_END
                // SEARCHED_DATE_START < イベントの終了時刻 ≦ SEARCHED_DATE_END
                // イベントの開始時刻 < SEARCHED_DATE_START かつ SEARCHED_DATE_END < イベントの終了時刻

                SearchFilter.SearchFilterCollection startsInRange = new SearchFilter.SearchFilterCollection(
                    LogicalOperator.And,
                    new SearchFilter.IsGreaterThanOrEqualTo(AppointmentSchema.Start, startDate),
                    new SearchFilter.IsLessThan(AppointmentSchema.Start, endDate)
                    );
                SearchFilter.SearchFilterCollection endsInRange = new SearchFilter.SearchFilterCollection(
                        LogicalOperator.And,
                        new SearchFilter.IsGreaterThan(AppointmentSchema.End, startDate),
                        new SearchFilter.IsLessThanOrEqualTo(AppointmentSchema.End, endDate)
                        );
                SearchFilter.SearchFilterCollection spansRange = new SearchFilter.SearchFilterCollection(
                        LogicalOperator.And,
                        new SearchFilter.IsLessThan(AppointmentSchema.Start, startDate),
                        new SearchFilter.IsGreaterThan(AppointmentSchema.End, endDate)
                        );
                SearchFilter.SearchFilterCollection rangeFilter = new SearchFilter.SearchFilterCollection(
                    LogicalOperator.Or,
                    startsInRange,
                    endsInRange,
                    spansRange
                    );


                int pos = 0;
                FindItemsResults<Item> findResults;

                do
                {
                    // A FolderId with a Mailbox addresses that user's well-known Calendar instead
                    // of the signed-in user's; the server checks the signed-in user's rights on
                    // it.
                    FolderId folderId = new FolderId(WellKnownFolderName.Calendar,
                        new Mailbox(emailAddress));
                        

                    findResults = _service.FindItems(folderId, rangeFilter, view);

                    if (findResults.Items.Count > 0)
                    {


                        PropertySet properties = new PropertySet(AppointmentSchema.Start, AppointmentSchema.End, ItemSchema.Subject, AppointmentSchema.IsAllDayEvent, ItemSchema.Sensitivity, ItemSchema.Body);
                        properties.RequestedBodyType = BodyType.Text;
                        _service.LoadPropertiesForItems(findResults, properties);

                    }

                    foreach (Appointment appointment in findResults.Items)
                    {
                        if (pos >= startPos)
                        {
                            AppointmentItem item = new AppointmentItem();
                            item.UniqueID = appointment.Id.UniqueId;
                            item.StartTime = appointment.Start;
                            item.EndTime = appointment.End;
                            item.Subject = NormalizeString(appointment.Subject);
                            item.Description = NormalizeString(appointment.Body.Text);
                            item.AlldayEvent = appointment.IsAllDayEvent;
                            item.Private = appointment.Sensitivity == Sensitivity.Private;
                            item.Normalize();

                            appointments.Add(item);

                            readCount--;
                        }
                        pos++;
                    }
                    view.Offset += findResults.Items.Count;
                } while (findResults.MoreAvailable && readCount > 0);
                hasNext = findResults.MoreAvailable;
                // The success log names the calendar owner, while the error path below names the
                // signed-in user and adds the owner in parentheses.
                _logger.LogInformation(userName + ":他スケジュール一覧取得:" + appointments.Count.ToString() + "件のスケジュールを取得しました。");
            }
            catch (Exception ex)
            {
                _logger.LogError(_userName + ":" + ex.Message + string.Format("(GetOthersAppointmentList {0})", userName));

                return null;
            }

            return appointments;

        }

        /// <summary>
        /// Creates an appointment in the signed-in user's own calendar from subject, description,
        /// start and end. Location is set to an empty string and the body is stored as plain text.
        /// Any EWS failure is logged and returns false.
        /// </summary>
        public bool CreateAppointment(AppointmentItem item)
        {
            try
            {
                Appointment appointment = new Appointment(this._service);

                appointment.Subject = NormalizeString(item.Subject);
                appointment.Location = "";
                appointment.Body = new MessageBody();
                appointment.Body.BodyType = BodyType.Text;
                appointment.Body.Text = NormalizeString(item.Description);
                appointment.Start = item.StartTime;
                appointment.End = item.EndTime;
                appointment.Save(WellKnownFolderName.Calendar);

            }
            catch (Exception ex)
            {
                _logger.LogError(_userName + ":" + ex.Message + "(CreateAppointment)");

                return false;

            }
            return true;

        }
        /// <summary>
        /// Binds one appointment by its EWS unique id with first-class properties and a plain-text
        /// body, then maps it the same way the list methods do. Any failure, including an id that
        /// no longer exists, is logged and yields null.
        /// </summary>
        public AppointmentItem GetAppointment(string uid)
        {
            AppointmentItem item=null;
            PropertySet properties = new PropertySet(BasePropertySet.FirstClassProperties);
            properties.RequestedBodyType = BodyType.Text;

            try
            {
                Appointment appointment = Appointment.Bind(_service, new ItemId(uid), properties);
                item = new AppointmentItem();
                item.UniqueID = appointment.Id.UniqueId;
                item.StartTime = appointment.Start;
                item.EndTime = appointment.End;
                item.Subject = NormalizeString(appointment.Subject);
                item.Description = NormalizeString(appointment.Body.Text);
                item.AlldayEvent = appointment.IsAllDayEvent;
                item.Private = appointment.Sensitivity == Sensitivity.Private;
                item.Normalize();
            }
            catch (Exception ex)
            {
                _logger.LogError(_userName + ":" + ex.Message);

                return null;

            }
            return item;

        }

        /// <summary>
        /// Probes whether the signed-in user may read another user's calendar by asking for at most
        /// one item from it. The result is ignored; only whether the call throws matters.
        /// Exceptions are not logged here, so a false result leaves no trace in the log.
        /// </summary>
        public bool CanAccessOthersAppointment(string userName)
        {
            try
            {
                string emailAddress = GetLdapPrimaryEmailAddress(userName);

                // A page size of 1 keeps the probe to a single item.
                ItemView view = new ItemView(1);
                FolderId folderId = new FolderId(WellKnownFolderName.Calendar,
                    new Mailbox(emailAddress));


                FindItemsResults<Item> findResults =
                    _service.FindItems(folderId, view);


            }
            catch (Exception ex)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Maps one appointment, found by its unique id, to the same fields as GetAppointment;
        /// errors are logged and return null.
        /// </summary>
        public AppointmentItem GetOthersAppointment(string userName, string uid)
        {
            string emailAddress = GetLdapPrimaryEmailAddress(userName);

            AppointmentItem item = null;
            PropertySet properties = new PropertySet(BasePropertySet.FirstClassProperties);
            properties.RequestedBodyType = BodyType.Text;

            try
            {
                Appointment appointment = Appointment.Bind(_service, new ItemId(uid), properties);
                item = new AppointmentItem();
                item.UniqueID = appointment.Id.UniqueId;
                item.StartTime = appointment.Start;
                item.EndTime = appointment.End;
                item.Subject = NormalizeString(appointment.Subject);
                item.Description = NormalizeString(appointment.Body.Text);
                item.AlldayEvent = appointment.IsAllDayEvent;
                item.Private = appointment.Sensitivity == Sensitivity.Private;
                item.Normalize();

            }
            catch (Exception ex)
            {
                _logger.LogError(_userName + ":" + ex.Message);

                return null;

            }
            return item;

        }

        /// <summary>
        /// Reads the stored appointment first, so only subject, body text, start and end change and
        /// other fields keep their server values. The body is requested as text so Body.Text can be
        /// overwritten. AutoResolve lets the server settle a change made since the bind instead of
        /// failing.
        /// </summary>
        public bool UpdateAppointment(AppointmentItem item)
        {
            PropertySet properties = new PropertySet(BasePropertySet.FirstClassProperties);
            properties.RequestedBodyType = BodyType.Text;
            try
            {
                Appointment appointment = Appointment.Bind(_service, new ItemId(item.UniqueID), properties);


                appointment.Subject = NormalizeString(item.Subject);
                appointment.Body.Text = NormalizeString(item.Description);
                appointment.Start = item.StartTime;
                appointment.End = item.EndTime;

                appointment.Update(ConflictResolutionMode.AutoResolve);

            }
            catch (Exception ex)
            {
                _logger.LogError(_userName + ":"+ex.Message);
                return false;


            }
            return true;

        }

        /// <summary>
        /// MoveToDeletedItems leaves the item recoverable in Deleted Items instead of removing it
        /// for good. A bind failure, such as an unknown id, is logged and returns false.
        /// </summary>
        public bool DeleteAppointment(string uid)
        {
            try
            {
                Appointment appointment = Appointment.Bind(_service, new ItemId(uid));
                appointment.Delete(DeleteMode.MoveToDeletedItems);
            }
            catch (Exception ex)
            {
                _logger.LogError(_userName + ":" + ex.Message);
                return false;
            }
            return true;

        }

        /// <summary>
        /// Note items are bound as EmailMessage, the same type GetNoteList and GetNote read them
        /// as, then moved to Deleted Items.
        /// </summary>
        public bool DeleteNote(string uid)
        {
            try
            {
                EmailMessage item = EmailMessage.Bind(_service, new ItemId(uid));
                item.Delete(DeleteMode.MoveToDeletedItems);
            }
            catch (Exception ex)
            {
                _logger.LogError(_userName + ":" + ex.Message);
                return false;
            }
            return true;

        }


        //---------------------------------------------------------
        // 連絡先
        //---------------------------------------------------------

        //ldapユーザー情報の取得
        public LDAPAccountInfo GetLdapAccountInfo(string userName)
        {
            // Searches below the domain's dc= path for one user whose SAMAccountName equals
            // userName. It then reads the display name, primary SMTP address and mailbox server
            // from the found entry. Null means either no match or an error: a missing name or
            // msExchHomeServerName attribute throws at .Value.ToString() and also ends as null.
            LDAPAccountInfo ldapAccount=null;
            try
            {
                string adsPath = GetLdapDomain();
                using DirectoryEntry de = new DirectoryEntry("LDAP://" + _dcserver + "/" + adsPath, _userName, _password);
                using DirectorySearcher deSearch = new DirectorySearcher(de);
                // userName is escaped so that characters such as * or ( match literally instead of
                // changing the filter. Unescaped, a name of * would match every user.
                deSearch.Filter = "(&(objectClass=user)(SAMAccountName=" + EscapeLdapFilterValue(userName) + "))";
                // Only cn is requested from the search, but GetDirectoryEntry below binds the
                // whole object, so the other attributes are read from that entry.
                deSearch.PropertiesToLoad.Add("cn");
                SearchResult result = deSearch.FindOne();
                if (result != null)
                {
                    using DirectoryEntry oDE = result.GetDirectoryEntry();


                    ldapAccount = new LDAPAccountInfo();
                    ldapAccount.FullName = oDE.Properties["name"].Value.ToString();
                    ldapAccount.EmailAddress = GetPrimaryAddress(oDE);
                    // msExchHomeServerName holds a slash-separated distinguished name;
                    // ParseExchangeDN keeps the part after its last /cn=.
                    ldapAccount.MailboxServer = ParseExchangeDN(oDE.Properties["msExchHomeServerName"].Value.ToString());
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(_userName + ":" + ex.Message);
                return null;
            }

            return ldapAccount;

        }

        public string GetLdapPrimaryEmailAddress(string userName)
        {
            // Runs the same user search as GetLdapAccountInfo but returns only the primary SMTP
            // address. The result is empty when no user matches or the user has no primary
            // address, and null when the directory call throws, so callers can meet two different
            // kinds of empty result.
            string emailAddress="";

            try
            {
                string adsPath = GetLdapDomain();

                using DirectoryEntry de = new DirectoryEntry("LDAP://" + _dcserver + "/" + adsPath, _userName, _password);
                using DirectorySearcher deSearch = new DirectorySearcher(de);
                deSearch.Filter = "(&(objectClass=user)(SAMAccountName=" + EscapeLdapFilterValue(userName) + "))";
                deSearch.PropertiesToLoad.Add("cn");
                SearchResult result = deSearch.FindOne();

                if (result != null)
                {
                    using DirectoryEntry oDE = result.GetDirectoryEntry();
                    emailAddress = GetPrimaryAddress(oDE);
                }

            }
            catch (Exception ex)
            {
                _logger.LogError(_userName + ":" + ex.Message);
                return null;
            }
            return emailAddress;
        }


        /// <summary>
        /// Turns the dotted domain into an LDAP search base. a.b.c builds ,dc=a,dc=b,dc=c in the
        /// loop, and cutting the leading comma gives dc=a,dc=b,dc=c. An empty domain splits into
        /// one empty part and yields dc=.
        /// </summary>
        private string GetLdapDomain()
        {
            string adsPath = "";

            
            string[] elements = _domain.Split('.');


            foreach (string component in elements)
            {
                adsPath = adsPath + ",dc=" + component;
            }


            return adsPath.Substring(1);
        }

        /// <summary>
        /// Escapes the characters that have meaning in an LDAP filter value as a backslash and two
        /// hex digits. It works one input character at a time, so an escape it writes is never
        /// escaped again: a*(b becomes a\2a\28b. Null is returned as null, and every other
        /// character passes through.
        /// </summary>
        private string EscapeLdapFilterValue(string s)
        {
            if (s == null)
            {
                return s;
            }
            StringBuilder sb = new StringBuilder();
            foreach (char c in s)
            {
                switch (c)
                {
                    // Backslash needs escaping as well, because an unescaped one would start an
                    // escape sequence inside the filter.
                    case '\\':
                        sb.Append("\\5c");
                        break;
                    case '*':
                        sb.Append("\\2a");
                        break;
                    case '(':
                        sb.Append("\\28");
                        break;
                    case ')':
                        sb.Append("\\29");
                        break;
                    case '\0':
                        sb.Append("\\00");
                        break;
                    default:
                        sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Searches the signed-in user's Contacts folder, sorted ascending on yomiLastNamePropDef,
        /// and returns at most maxCount contacts. An empty text or a findType outside 0–4 leaves
        /// filter null, and every contact is then listed. There is no hasNext reset on later pages;
        /// it is set only when maxCount runs out.
        /// </summary>
        public List<ContactItem> FindContactsList(string findText, int findType, int maxCount, bool withEmail, ref bool hasNext)
        {
            hasNext = false;
            // ExtendedPropertyDefinition needs the property set, the id and the type together to
            // address the two extended properties read below.
            Guid psetidAddress = new Guid("{00062004-0000-0000-C000-000000000046}");
            ExtendedPropertyDefinition yomiLastNamePropDef = new ExtendedPropertyDefinition(psetidAddress, 0x802D, MapiPropertyType.String);
            ExtendedPropertyDefinition yomiFirstNamePropDef = new ExtendedPropertyDefinition(psetidAddress, 0x802C, MapiPropertyType.String);

            List<ContactItem> contactItems = new List<ContactItem>();
            

            ItemView view = new ItemView(50);
            view.OrderBy.Add(yomiLastNamePropDef, SortDirection.Ascending);

            FindItemsResults<Item> findResults;

            SearchFilter.SearchFilterCollection filter=null;


            if (findText != String.Empty)
            {
                // StrConv with VbStrConv.Katakana turns hiragana into katakana, so a query typed
                // in hiragana is compared in katakana form against the two extended properties,
                // while the plain name fields use the text as typed.
                string textKana = Microsoft.VisualBasic.Strings.StrConv(findText, Microsoft.VisualBasic.VbStrConv.Katakana, 0);
                // Each case builds an Or collection, so a contact matches when any of the listed
                // fields contains the text.
                switch (findType)
                {
                    case 0:	//全て
                        filter = new SearchFilter.SearchFilterCollection();
                        filter.LogicalOperator = LogicalOperator.Or;
                        filter.Add(new SearchFilter.ContainsSubstring(ContactSchema.Surname, findText));
                        filter.Add(new SearchFilter.ContainsSubstring(ContactSchema.GivenName, findText));
                        filter.Add(new SearchFilter.ContainsSubstring(yomiLastNamePropDef, textKana));
                        filter.Add(new SearchFilter.ContainsSubstring(yomiFirstNamePropDef, textKana));
                        break;
                    case 1:	//姓
                        filter = new SearchFilter.SearchFilterCollection();
                        filter.LogicalOperator = LogicalOperator.Or;
                        filter.Add(new SearchFilter.ContainsSubstring(ContactSchema.Surname, findText));
                        filter.Add(new SearchFilter.ContainsSubstring(yomiLastNamePropDef, textKana));
                        break;
                    case 2:	//名
                        filter = new SearchFilter.SearchFilterCollection();
                        filter.LogicalOperator = LogicalOperator.Or;
                        filter.Add(new SearchFilter.ContainsSubstring(ContactSchema.GivenName, findText));
                        filter.Add(new SearchFilter.ContainsSubstring(yomiFirstNamePropDef, textKana));
                        break;
                    case 3:	//会社名
                        filter = new SearchFilter.SearchFilterCollection();
                        filter.LogicalOperator = LogicalOperator.Or;
                        filter.Add(new SearchFilter.ContainsSubstring(ContactSchema.CompanyName, findText));
                        break;
                    case 4:	//部署名
                        filter = new SearchFilter.SearchFilterCollection();
                        filter.LogicalOperator = LogicalOperator.Or;
                        filter.Add(new SearchFilter.ContainsSubstring(ContactSchema.Department, findText));
                        break;
                    default:
                        break;
                }
            }

            do
            {
                if (filter != null)
                {
                    findResults = _service.FindItems(WellKnownFolderName.Contacts, filter, view);
                }
                else
                {
                    findResults = _service.FindItems(WellKnownFolderName.Contacts, view);
                }


                // Pages are read in turn. startPos paging is not applied here; maxCount alone limits
                // the result.
                foreach (Contact contact in findResults.Items.OfType<Contact>())
                {
                    ContactItem item = new ContactItem();

                    item.UniqueID = contact.Id.UniqueId;

                    item.LastName = NormalizeString(contact.Surname);
                    item.FirstName = NormalizeString(contact.GivenName);
                    item.CompanyName = NormalizeString(contact.CompanyName);
                    item.Department = NormalizeString(contact.Department);
                    item.Title = NormalizeString(contact.JobTitle);

                    // Each entry is read only after Contains confirms the key; otherwise the field
                    // keeps its default.
                    if (contact.PhoneNumbers.Contains(PhoneNumberKey.BusinessPhone))
                    {
                        item.Phone1 = contact.PhoneNumbers[PhoneNumberKey.BusinessPhone];
                    }

                    if (contact.EmailAddresses.Contains(EmailAddressKey.EmailAddress1))
                    {
                        item.EmailAddress = contact.EmailAddresses[EmailAddressKey.EmailAddress1].Address;
                    }

                    // With withEmail set, contacts lacking a first email address are skipped
                    // without using up maxCount.
                    if (!withEmail ||
                        (withEmail && item.EmailAddress != String.Empty))
                    {
                        item.Normalize();
                        contactItems.Add(item);
                        maxCount--;
                    }
                    // hasNext is true when more pages exist or when this page has items after the
                    // current contact. IndexOf gives the contact's place on the page: stopping at
                    // index 9 of a 30-item page gives 10 < 30, so true. Because the check follows
                    // the add, a maxCount of 0 still returns one contact when the first one
                    // qualifies.
                    if (maxCount <= 0)
                    {
                        hasNext = findResults.MoreAvailable || findResults.Items.IndexOf(contact) + 1 < findResults.Items.Count;
                        break;
                    }

                }
                // After a break the offset still advances, but the loop ends because maxCount is
                // no longer positive.
                view.Offset += findResults.Items.Count;

            } while (findResults.MoreAvailable && maxCount > 0);
            return contactItems;

        }

        //---------------------------------------------------------
        //グローバルアドレス帳
        //---------------------------------------------------------
        public List<ContactItem> FindGlobalContactsList(string findText, int findType, int maxCount, bool withEmail, ref bool hasNext)
        {
            //検索文字列に「"」と「'」は使用できないため、一旦削除する
            //検索文字列に「*」と「%」が入ってるとエラーになるため文字列を消す
            findText = EscapeLdapFilterValue(findText.Replace("\"", "").Replace("'", "").Replace("*", "").Replace("%", ""));

            // Searches the directory's address-book users, not the mailbox. It returns the display
            // name and primary address of up to maxCount entries. Quotes, * and % are stripped
            // from the text before it is escaped, and any failure, including one on a single
            // entry, makes the whole call return null.
            List<ContactItem> contactItems = new List<ContactItem>();

            try
            {
                string adsPath = GetLdapDomain();

                using DirectoryEntry de = new DirectoryEntry("LDAP://" + _dcserver + "/" + adsPath, _userName, _password);

                // The wildcards are added after escaping, so they act as wildcards: ab gives *ab*.
                // An empty text gives a bare *, which matches any entry that has the chosen
                // attribute at all.
                if (findText == String.Empty)
                {
                    findText = "*";
                }
                else
                {
                    findText = "*" + findText + "*";
                }


                using DirectorySearcher deSearch = new DirectorySearcher(de);
                // showInAddressBook=* keeps only entries listed in an address book. A findType
                // outside 0–5 sets no filter, so the searcher runs with its default of
                // (objectClass=*).
                switch (findType)
                {
                    case 0:	//全て
                        deSearch.Filter = "(&(showInAddressBook=*)(&(objectClass=user)(displayName=" + findText + ")))";
                        break;
                    case 1:	//姓
                        deSearch.Filter = "(&(showInAddressBook=*)(&(objectClass=user)(sn=" + findText + ")))";
                        break;
                    case 2:	//名
                        deSearch.Filter = "(&(showInAddressBook=*)(&(objectClass=user)(givenName=" + findText + ")))";
                        break;
                    case 3:	//会社名
                        deSearch.Filter = "(&(showInAddressBook=*)(&(objectClass=user)(company=" + findText + ")))";
                        break;
                    case 4:	//部署名
                        deSearch.Filter = "(&(showInAddressBook=*)(&(objectClass=user)(department=" + findText + ")))";
                        break;
                    case 5:	//SAMAccountName
                        deSearch.Filter = "(&(showInAddressBook=*)(&(objectClass=user)(SAMAccountName=" + findText + ")))";
                        break;
                }
                deSearch.PropertiesToLoad.Add("cn");
                using SearchResultCollection results = deSearch.FindAll();
                foreach (SearchResult result in results)
                {
                    try
                    {
                        // Each result is bound to a full DirectoryEntry so that displayName and
                        // proxyAddresses can be read; a missing displayName throws and abandons
                        // the whole search.
                        DirectoryEntry oDE = result.GetDirectoryEntry();

                        string emailAddress = GetPrimaryAddress(oDE);

                        if (!withEmail ||
                            (withEmail && emailAddress != String.Empty))
                        {
                            // Once maxCount is used up, the next qualifying entry only sets
                            // hasNext and stops the loop. hasNext is never cleared in this method,
                            // so when no further entry qualifies it keeps whatever value the
                            // caller passed in.
                            if (maxCount > 0)
                            {
                                ContactItem item = new ContactItem();

                                item.EmailAddress = emailAddress;
                                // Directory entries have no EWS id, so UniqueID is empty and the
                                // whole display name goes into LastName.
                                item.UniqueID = "";


                                item.LastName = oDE.Properties["displayName"].Value.ToString();
                                item.FirstName = "";

                                item.Normalize();
                                contactItems.Add(item);
                                maxCount--;
                            }
                            else {
                                hasNext = true;
                                break;
                            } 
                        }

                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(_userName + ":" + ex.Message);
                        return null;

                    }
                }

            }
            catch (Exception ex)
            {
                _logger.LogError(_userName + ":" + ex.Message);
                return null;
            }

            return contactItems;
        }

        //ldapユーザーの検索（exchangeメールアドレスあり限定)
        public List<LDAPAccountInfo> FindLdapUserList(string findText, int findType, int maxCount, ref bool hasNext)
        {
            //検索文字列に「"」と「'」は使用できないため、一旦削除する
            //検索文字列に「*」と「%」が入ってるとエラーになるため文字列を消す
            findText = EscapeLdapFilterValue(findText.Replace("\"", "").Replace("'", "").Replace("*", "").Replace("%", ""));

            // Works like FindGlobalContactsList, with the same input cleaning, wildcard wrapping
            // and hasNext handling. Each filter also requires homeMDB=*, so only accounts with
            // that attribute set are returned, and the result holds account name, primary address
            // and display name.
            List<LDAPAccountInfo> accounts = new List<LDAPAccountInfo>();
            try
            {
                string adsPath = GetLdapDomain();

                using DirectoryEntry de = new DirectoryEntry("LDAP://" + _dcserver + "/" + adsPath, _userName, _password);
                if (findText == String.Empty)
                {
                    findText = "*";
                }
                else
                {
                    findText = "*" + findText + "*";
                }


                using DirectorySearcher deSearch = new DirectorySearcher(de);
                switch (findType)
                {
                    case 0:	//全て
                        deSearch.Filter = "(&(showInAddressBook=*)(&(homeMDB=*)(&(objectClass=user)(displayName=" + findText + "))))";
                        break;
                    case 1:	//姓
                        deSearch.Filter = "(&(showInAddressBook=*)(&(homeMDB=*)(&(objectClass=user)(sn=" + findText + "))))";
                        break;
                    case 2:	//名
                        deSearch.Filter = "(&(showInAddressBook=*)(&(homeMDB=*)(&(objectClass=user)(givenName=" + findText + "))))";
                        break;
                    case 3:	//会社名
                        deSearch.Filter = "(&(showInAddressBook=*)(&(homeMDB=*)(&(objectClass=user)(company=" + findText + "))))";
                        break;
                    case 4:	//部署名
                        deSearch.Filter = "(&(showInAddressBook=*)(&(homeMDB=*)(&(objectClass=user)(department=" + findText + "))))";
                        break;
                    case 5:	//SAMAccountName
                        deSearch.Filter = "(&(showInAddressBook=*)(&(homeMDB=*)(&(objectClass=user)(SAMAccountName=" + findText + "))))";
                        break;
                }
                deSearch.PropertiesToLoad.Add("cn");
                using SearchResultCollection results = deSearch.FindAll();
                foreach (SearchResult result in results)
                {
                    try
                    {
                        // maxCount is tested before the entry is bound, so a result past the limit
                        // costs no bind. Every result counts, whether or not it has an email
                        // address.
                        if (maxCount > 0)
                        {
                            DirectoryEntry oDE = result.GetDirectoryEntry();

                            LDAPAccountInfo account = new LDAPAccountInfo();

                            account.UserName = oDE.Properties["SAMAccountName"].Value.ToString();
                            account.EmailAddress = GetPrimaryAddress(oDE);
                            account.FullName = oDE.Properties["displayName"].Value.ToString();

                            account.Normalize();
                            accounts.Add(account);
                            maxCount--;
                        }
                        else
                        {
                            hasNext = true;
                            break;
                        }

                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(_userName + ":" + ex.Message);
                        return null;

                    }
                }

            }
            catch (Exception ex)
            {
                _logger.LogError(_userName + ":" + ex.Message);
                return null;
            }

            return accounts;
        }
        /// <summary>
        /// Binds one contact by unique id with its default property set. Unlike FindContactsList,
        /// the string fields are copied without NormalizeString or Normalize, so they can be null
        /// when the contact leaves them empty.
        /// </summary>
        public ContactItem GetContact(string uid)
        {
            ContactItem contactItem = null;


            try
            {
                Contact contact = Contact.Bind(_service, new ItemId(uid));

                contactItem = new ContactItem();

                contactItem.UniqueID = contact.Id.UniqueId;

                contactItem.LastName = contact.Surname;
                contactItem.FirstName = contact.GivenName;
                contactItem.CompanyName = contact.CompanyName;
                contactItem.Department = contact.Department;
                contactItem.Title = contact.JobTitle;


                if (contact.PhoneNumbers.Contains(PhoneNumberKey.BusinessPhone))
                {
                    contactItem.Phone1 = contact.PhoneNumbers[PhoneNumberKey.BusinessPhone];
                }

                if (contact.EmailAddresses.Contains(EmailAddressKey.EmailAddress1))
                {
                    contactItem.EmailAddress = contact.EmailAddresses[EmailAddressKey.EmailAddress1].Address;
                }



            }

            catch (Exception ex)
            {
                _logger.LogError(_userName + ":" + ex.Message);
                return null;
            }
            return contactItem;
        }

        //---------------------------------------------------------
        //                  タスク
        //---------------------------------------------------------

        public List<TaskItem> GetTaskList(int startPos, int readCount, ref bool hasNext)
        {
            // Lists the Tasks folder in server order, 50 per request, skipping the first startPos
            // tasks and stopping as soon as readCount have been added. Bodies are not read here,
            // so Description is empty; GetTask loads it. A readCount of 0 or less still adds one
            // task before stopping.
            hasNext = false;
            List<TaskItem> taskItems = new List<TaskItem>();

            ItemView view = new ItemView(50);


            FindItemsResults<Item> findResults;
            int pos = 0;
            do
            {
                findResults = _service.FindItems(WellKnownFolderName.Tasks, view);

                foreach (Microsoft.Exchange.WebServices.Data.Task task in findResults.Items)
                {
                    if (pos >= startPos)
                    {
                        TaskItem item = new TaskItem();
                        item.UniqueID = task.Id.UniqueId;


                        // StartDate and DueDate are nullable; an unset date leaves the TaskItem's
                        // own default in place.
                        if (task.StartDate != null)
                        {
                            item.StartDate = task.StartDate.Value;
                        }

                        if (task.DueDate != null)
                        {
                            item.LimitDate = task.DueDate.Value;
                        }
                        item.Subject = NormalizeString(task.Subject);
                        item.Description = "";

                        item.Normalize();
                        taskItems.Add(item);
                        readCount--;
                        if (readCount <= 0)
                        {
                            // pos is the task's position across all pages, and view.Offset +
                            // Items.Count is how many tasks have been fetched so far, so the check
                            // asks whether another task follows. With Offset 50 and a 20-item
                            // page, stopping at pos 55 gives 56 < 70, so hasNext is true.
                            hasNext = findResults.MoreAvailable || pos + 1 < view.Offset + findResults.Items.Count;
                            break;
                        }


                    }
                    pos++;
                }
                view.Offset += findResults.Items.Count;
            } while (findResults.MoreAvailable && readCount > 0);
            return taskItems;
        }

        public TaskItem GetTask(string uid)
        {
            // The item is created before the try, but a failure returns null, not the partly
            // filled item.
            TaskItem item = new TaskItem();
            PropertySet properties = new PropertySet(BasePropertySet.FirstClassProperties);
            properties.RequestedBodyType = BodyType.Text;

            try
            {
                Microsoft.Exchange.WebServices.Data.Task task = Microsoft.Exchange.WebServices.Data.Task.Bind(_service, new ItemId(uid), properties);
                item.UniqueID = task.Id.UniqueId;

                if (task.StartDate != null)
                {
                    item.StartDate = task.StartDate.Value;
                }

                if (task.DueDate != null)
                {
                    item.LimitDate = task.DueDate.Value;
                }
                item.Subject = NormalizeString(task.Subject);
                item.Description = NormalizeString(task.Body.Text);

                // PercentComplete runs from 0 to 100 while Progress holds a fraction, so 50
                // becomes 0.5; UpdateTask multiplies it back.
                item.Progress = task.PercentComplete / 100;

                // Status carries the numeric value of the EWS TaskStatus enum, and UpdateTask
                // casts it back, so both sides must agree on that numbering.
                item.Status = (int)task.Status;

            }
            catch (Exception ex)
            {
                _logger.LogError(_userName + ":" + ex.Message);
                return null;
            }
            return item;
        }

        /// <summary>
        /// Binds the task, replaces subject, body text, percent complete and status, and saves with
        /// AutoResolve. Start and due dates are not written back. Any failure is logged and returns
        /// false.
        /// </summary>
        public bool UpdateTask(TaskItem item)
        {
            PropertySet properties = new PropertySet(BasePropertySet.FirstClassProperties);
            properties.RequestedBodyType = BodyType.Text;
            try
            {
                Microsoft.Exchange.WebServices.Data.Task task = Microsoft.Exchange.WebServices.Data.Task.Bind(_service, new ItemId(item.UniqueID), properties);

                task.Subject = NormalizeString(item.Subject);
                task.Body.Text = NormalizeString(item.Description);

                task.PercentComplete = item.Progress * 100;
                task.Status = (TaskStatus)item.Status;
                task.Update(ConflictResolutionMode.AutoResolve);

            }
            catch (Exception ex)
            {
                _logger.LogError(_userName + ":" + ex.Message);
                return false;


            }
            return true;
        }

        //---------------------------------------------------------
        //					メモ
        //---------------------------------------------------------
        public List<NoteItem> GetNoteList(int startPos, int readCount, ref bool hasNext)
        {
            // Same paging and hasNext rule as GetTaskList, here over the Notes folder with each
            // item read as an EmailMessage. FindItems returns no body, so Description is filled
            // from the subject, and Updated takes the creation time.
            hasNext = false;
            List<NoteItem> noteItems = new List<NoteItem>();

            ItemView view = new ItemView(50);

            FindItemsResults<Item> findResults;
            int pos = 0;
            do
            {
                findResults = _service.FindItems(WellKnownFolderName.Notes, view);

                foreach (EmailMessage message in findResults.Items)
                {
                    if (pos >= startPos)
                    {
                        NoteItem item = new NoteItem();
                        item.UniqueID = message.Id.UniqueId;
                        item.Updated = message.DateTimeCreated;
                        item.Subject = NormalizeString(message.Subject);
                        item.Description = NormalizeString(message.Subject);

                        item.Normalize();
                        noteItems.Add(item);
                        readCount--;

                        if (readCount <= 0)
                        {
                            hasNext = findResults.MoreAvailable || pos + 1 < view.Offset + findResults.Items.Count;
                            break;
                        }

                    }
                    pos++;
                }
                view.Offset += findResults.Items.Count;


            } while (findResults.MoreAvailable && readCount > 0);
            return noteItems;
        }

        public NoteItem GetNote(string uid)
        {
            // Loads the note with a plain-text body, so Description holds the real body text here;
            // Updated comes from the received time.
            NoteItem item = null;
            PropertySet properties = new PropertySet(BasePropertySet.FirstClassProperties);
            properties.RequestedBodyType = BodyType.Text;
            try
            {
                EmailMessage message = EmailMessage.Bind(_service, new ItemId(uid), properties);

                item = new NoteItem();
                item.UniqueID = message.Id.UniqueId;
                item.Subject = NormalizeString(message.Subject);
                item.Description = NormalizeString(message.Body.Text);
                item.Updated = message.DateTimeReceived;


            }
            catch (Exception ex)
            {
                _logger.LogError(_userName + ":" + ex.Message);
                return null;
            }
            return item;
        }

        /// <summary>
        /// Writes the subject and body text back to the note, bound as an EmailMessage. Body.Text
        /// can be assigned because the bind loaded the body as text.
        /// </summary>
        public bool UpdateNote(NoteItem item)
        {
            PropertySet properties = new PropertySet(BasePropertySet.FirstClassProperties);
            properties.RequestedBodyType = BodyType.Text;
            try
            {
                EmailMessage message = EmailMessage.Bind(_service, new ItemId(item.UniqueID), properties);

                message.Subject = NormalizeString(item.Subject);
                message.Body.Text = NormalizeString(item.Description);


                message.Update(ConflictResolutionMode.AutoResolve);

            }
            catch (Exception ex)
            {
                _logger.LogError(_userName + ":" + ex.Message);
                return false;


            }
            return true;
        }

        //---------------------------------------------------------
        //					メール
        //---------------------------------------------------------


        //フォルダのメッセージ数を返す
        public int GetMailMessageCount(string folderUniqueId, bool bUnreadOnly)
        {
            // An empty id means the Inbox; any other value must be an EWS folder unique id. The
            // count comes from the folder's own UnreadCount or TotalCount, so no items are listed.
            // Bind errors go to the caller.
            Folder folder = null;
            if (folderUniqueId == string.Empty)
            {
                folder = Folder.Bind(_service, WellKnownFolderName.Inbox);
            }
            else
            {
                folder = Folder.Bind(_service, new FolderId(folderUniqueId));
            }

            int count = 0;
            if (bUnreadOnly)
            {
                count = folder.UnreadCount;
            }
            else
            {
                count = folder.TotalCount;

            }
            return count;
        }

        public List<EnvelopeItem> GetEnvelopes(string folderUniqueId, int startPos, int endPos, bool bUnreadOnly)
        {
            // Numbers the messages from the folder count downward in the order FindItems returns
            // them and keeps those numbered from startPos to endPos inclusive. With count 120,
            // startPos 101 and endPos 110, messages 120 to 111 are passed over, 110 to 101 are
            // added, and the rest only count down. In unread-only mode both the count and the
            // listing cover unread messages only.
            List<EnvelopeItem> envelopes = new List<EnvelopeItem>();

            int count = GetMailMessageCount(folderUniqueId, bUnreadOnly);

            FolderId folderId = null;
            if (folderUniqueId == string.Empty)
            {
                folderId = WellKnownFolderName.Inbox;
            }
            else
            {
                folderId = new FolderId(folderUniqueId);
            }


            // An And collection with a single condition: it selects messages whose IsRead is
            // false.
            SearchFilter.SearchFilterCollection readFilter = new SearchFilter.SearchFilterCollection(
                LogicalOperator.And,
                new SearchFilter.IsEqualTo(EmailMessageSchema.IsRead, false));

            ItemView view = new ItemView(50);



            // current starts at the folder count and drops by one per message, so the first
            // message listed is number count.
            int current = count;
            FindItemsResults<Item> findResults;
            do
            {
                if (bUnreadOnly)
                {
                    findResults = _service.FindItems(folderId, readFilter, view);
                }
                else
                {
                    findResults = _service.FindItems(folderId, view);
                }


                foreach (EmailMessage message in findResults.Items)
                {
                    // Messages numbered below startPos are only counted down; paging stops when
                    // the pages run out or current falls below zero.
                    if (current < startPos)
                    {
                        current--;
                        continue;
                    }

                    if (current <= endPos)
                    {
                        EnvelopeItem envelope = new EnvelopeItem();
                        MailAddressItem fromItem = new MailAddressItem();

                        envelope.UniqueID = message.Id.UniqueId;

                        fromItem.EmailAddress = message.From.Address;
                        fromItem.Name = message.From.Name;
                        envelope.From = fromItem;

                        envelope.Subject = NormalizeString(message.Subject);

                        envelope.ReceivedDate = message.DateTimeReceived;
                        envelope.HasAttachment = message.HasAttachments;
                        envelope.HasRead = message.IsRead;

                        // Meeting requests, responses and cancellations have item classes under
                        // IPM.Schedule.Meeting., and only for those is the class passed on.
                        envelope.IsCalendarMessage = message.ItemClass.StartsWith("IPM.Schedule.Meeting.");

                        if(envelope.IsCalendarMessage){
                            envelope.OutlookMessageClass = message.ItemClass;  
                        }
                        // IsRmsMessage binds the message again to see its attachments, so each
                        // envelope with attachments costs one more EWS call.
                        if(message.HasAttachments){
                                envelope.IsRmsMessage =IsRmsMessage(message.Id.UniqueId);
                        }
                        envelope.Normalize();

                        envelopes.Add(envelope);
                    }

                    current--;


                }
                view.Offset += findResults.Items.Count;


            } while (findResults.MoreAvailable && current >= 0);

            return envelopes;
        }
        /// <summary>
        /// True only when the message has exactly one attachment and that attachment's content type
        /// is application/x-microsoft-rpmsg-message. Bind errors are logged and read as false.
        /// </summary>
        private bool IsRmsMessage(string uid)
        {
            try
            {
                PropertySet properties = new PropertySet(BasePropertySet.FirstClassProperties);
                properties.RequestedBodyType = BodyType.Text;
                EmailMessage message = EmailMessage.Bind(_service, new ItemId(uid), properties);

                if(message.HasAttachments &&message.Attachments.Count==1&&message.Attachments[0].ContentType =="application/x-microsoft-rpmsg-message"){
                    return true;
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(_userName + ":"+ex.Message);
                return false;
            }
            return false;
        }

        /// <summary>
        /// Loads one message with a plain-text body and maps sender, recipients, subject, body and
        /// received time. Ordinary messages also get their attachment names and sizes, meeting
        /// messages skip the attachments, and a meeting request adds location, start, end and the
        /// all-day flag. Any failure is logged and returns null.
        /// </summary>
        public MessageItem GetMailMessage(string uid)
        {
            MessageItem message = new MessageItem();
            PropertySet properties = new PropertySet(BasePropertySet.FirstClassProperties);
            properties.RequestedBodyType = BodyType.Text;
            try
            {
                EmailMessage emailMessage = EmailMessage.Bind(_service, new ItemId(uid), properties);

                message.From = ParseEmailAddress(emailMessage.From);
                message.To = ParseEmailAddressCollection(emailMessage.ToRecipients);
                message.Cc = ParseEmailAddressCollection(emailMessage.CcRecipients);
                message.Bcc= ParseEmailAddressCollection(emailMessage.BccRecipients);

                message.IsCalendarMessage = emailMessage.ItemClass.StartsWith("IPM.Schedule.Meeting.");
                message.OutlookMessageClass = emailMessage.ItemClass;
                //RMS メール判定

                if (emailMessage.HasAttachments && emailMessage.Attachments.Count == 1 && emailMessage.Attachments[0].ContentType == "application/x-microsoft-rpmsg-message")
                {
                    // Same single-attachment content-type test as IsRmsMessage, applied to the
                    // message already loaded here.
                    message.IsRmsMessage = true;
                }
                else
                {
                    message.IsRmsMessage = false;
                }



                message.Subject = NormalizeString(emailMessage.Subject);
                message.TextBody = NormalizeString(emailMessage.Body.Text);

                message.ReceivedDate = emailMessage.DateTimeReceived;

                if (!message.IsCalendarMessage)
                {
                    List<MailAttachmentItem> attachments = new List<MailAttachmentItem>();
                    foreach (Attachment attachment in emailMessage.Attachments)
                    {
                        MailAttachmentItem item = new MailAttachmentItem();
                        item.FileName = attachment.Name;
                        item.FileSize = attachment.Size;


                        attachments.Add(item);

                        // Set inside the loop, so it becomes true only when at least one
                        // attachment exists; for a message without any, Attachments is left unset.
                        message.HasAttachment = true;
                    }
                    if (message.HasAttachment)
                    {
                        message.Attachments = attachments.ToArray();
                    }
                }
                else if (emailMessage is MeetingRequest)
                {
                    // Only a meeting request carries the meeting's time and location here. A
                    // meeting response or cancellation opens without them.
                    MeetingRequest meetingRequest = (MeetingRequest)emailMessage;

                    message.Location = meetingRequest.Location;
                    message.StartTime = meetingRequest.Start;
                    message.EndTime = meetingRequest.End;
                    message.AlldayEvent = meetingRequest.IsAllDayEvent;
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(_userName + ":" + ex.Message);
                return null;
            }
            return message;
        }

        public EmailMessage GetCdoMailMessage(ExchangeService service, string uid, string folderName)
        {
            return new EmailMessage(service);
        }

        public MailAttachmentItem GetMailAttachment(string uid, string folderName, int pos)
        {
            return null;

        }
        /// <summary>
        /// Binds the message by id, sets its read state and saves it with AutoResolve; a failed
        /// bind or update is logged and returns false.
        /// </summary>
        public bool SetSeenFlag(string uid, string folderName, bool flag)
        {

            try
            {
                EmailMessage message = EmailMessage.Bind(_service, new ItemId(uid));

                message.IsRead = flag;

                message.Update(ConflictResolutionMode.AutoResolve);
            }
            catch (Exception ex)
            {
                _logger.LogError(_userName + ":" + ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Maps each address of a recipient collection to a MailAddressItem, keeping the
        /// collection's order; an empty collection gives an empty array.
        /// </summary>
        private MailAddressItem[] ParseEmailAddressCollection(EmailAddressCollection addresses)
        {
            List<MailAddressItem> mailAddresses = new List<MailAddressItem>();

            foreach (EmailAddress address in addresses)
            {
                mailAddresses.Add(ParseEmailAddress(address));
            }

            return mailAddresses.ToArray();
        }

        /// <summary>
        /// Wraps a single address in a one-element list.
        /// </summary>
        private List<MailAddressItem> ParseEmailAddressCollection(EmailAddress address)
        {
            List<MailAddressItem> mailAddresses = new List<MailAddressItem>();

            mailAddresses.Add(ParseEmailAddress(address));

            return mailAddresses;
        }
        /// <summary>
        /// Copies the address and display name into the application's own address item.
        /// </summary>
        private MailAddressItem ParseEmailAddress(EmailAddress address)
        {
            MailAddressItem mailAddress = new MailAddressItem();
            mailAddress.EmailAddress = address.Address;
            mailAddress.Name = address.Name;
            return mailAddress;
        }
        /// <summary>
        /// Returns through value the text between the first startDelimit and the next endDelimit,
        /// and returns the rest after endDelimit: a&lt;b&gt;c gives value b and returns c. With no
        /// startDelimit, or no endDelimit after it, the result is empty; in the second case the
        /// negative index makes Substring throw, and the catch returns empty.
        /// </summary>
        private string ExtractString(string str, char startDelimit, char endDelimit, out string value)
        {
            value = "";
            try
            {
                int startIndex = str.IndexOf(startDelimit);
                if (startIndex < 0)
                {
                    return "";
                }
                int endIndex = str.IndexOf(endDelimit, startIndex + 1);
                value = str.Substring(startIndex + 1, endIndex - startIndex - 1);
                return str.Substring(endIndex + 1);
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        /// <summary>
        /// Mirrors ExtractString from the end, using the last endDelimit and the nearest
        /// startDelimit before it. x&lt;y&gt;z gives value y and returns x, the text before
        /// startDelimit. If a delimiter is missing, or endDelimit is the first character so the
        /// backward search throws, both the result and value are empty.
        /// </summary>
        private string ReverseExtractString(string str, char startDelimit, char endDelimit, out string value)
        {
            value = "";
            try
            {
                int endIndex = str.LastIndexOf(endDelimit);
                if (endIndex < 0)
                {
                    return "";

                }
                int startIndex = str.LastIndexOf(startDelimit, endIndex - 1);
                if (startIndex < 0)
                {
                    return "";
                }
                value = str.Substring(startIndex + 1, endIndex - startIndex - 1);
                return str.Substring(0, startIndex);
            }
            catch (Exception ex)
            {
                return "";
            }
        }


        /// <summary>
        /// Pages through the folder in server order looking for uid and returns the id of the
        /// message listed right after it. An empty string means uid was last, was not found, or the
        /// folder is empty.
        /// </summary>
        public string GetMailNextUniqueID(string uid, string folderUniqueId)
        {
            string nextUID = "";

            FolderId folderId = null;
            if (folderUniqueId == string.Empty)
            {
                folderId = WellKnownFolderName.Inbox;
            }
            else
            {
                folderId = new FolderId(folderUniqueId);
            }


            ItemView view = new ItemView(50);
            FindItemsResults<Item> findResults;
            bool bFound = false;
            do
            {
                findResults = _service.FindItems(folderId, view);

                foreach (EmailMessage message in findResults.Items)
                {

                    // When uid is the last item of a page, bFound carries into the next page, and
                    // that page's first item is returned.
                    if (bFound)
                    {
                        nextUID = message.Id.UniqueId;
                        // break leaves only the foreach; the while condition then ends paging
                        // because nextUID is no longer empty.
                        break;
                    }

                    if (message.Id.UniqueId == uid)
                    {
                        bFound = true;
                        continue;
                    }
                }
                view.Offset += findResults.Items.Count;
            } while (findResults.MoreAvailable&& nextUID == string.Empty);

            return nextUID;
        }

        /// <summary>
        /// Builds a plain-text message from semicolon-separated recipient lists and sends it,
        /// saving a copy in Sent Items. Each part is trimmed and empty parts are dropped, so a; ;b
        /// adds a and b. Failures come out as exceptions; the method has no path that returns
        /// false.
        /// </summary>
        public bool SendMail(LDAPAccountInfo account, string toAddress, string ccAddress, string bccAddress, string subject, string textBody, string uniqueId, string folderName)
        {

            string[] sendto = toAddress.Split(';');
            string[] cc = ccAddress.Split(';');
            string[] bcc = bccAddress.Split(';');


            EmailMessage message = new EmailMessage(_service);
            message.Subject = NormalizeString(subject);
            message.Body = new MessageBody(BodyType.Text, NormalizeString(textBody));

            foreach (string entry in sendto)
            {
                string addr = entry.Trim();
                if (addr != string.Empty)
                {
                    message.ToRecipients.Add(addr);
                }

            }

            foreach (string entry in cc)
            {
                string addr = entry.Trim();
                if (addr != string.Empty)
                {
                    message.CcRecipients.Add(addr);
                }
            }

            foreach (string entry in bcc)
            {
                string addr = entry.Trim();
                if (addr != string.Empty)
                {
                    message.BccRecipients.Add(addr);
                }

            }

            //送信済みに残す
            //デフォルトでは残らない
            message.SendAndSaveCopy();

            return true;
        }



        /// <summary>
        /// Moves the message with this EWS id to Deleted Items; a failed bind or move is logged and
        /// returns false.
        /// </summary>
        public bool DeleteMailMessage(string uid, string folderName)
        {

            try
            {

                EmailMessage item = EmailMessage.Bind(_service, new ItemId(uid));
                item.Delete(DeleteMode.MoveToDeletedItems);
            }
            catch (Exception ex)
            {
                _logger.LogError(_userName+ ":" + ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns Sent Items and its subtree, then Inbox and its subtree, as one flat list; each
        /// FolderItem carries its depth, 0 for the two roots.
        /// </summary>
        public List<FolderItem> GetMailboxFolders()
        {
            List<FolderItem> result = new List<FolderItem>();

            var sentItems = Folder.Bind(_service, WellKnownFolderName.SentItems);

            GetAllSubFoldersHref(sentItems.Id.UniqueId, result, 0);

            var inbox = Folder.Bind(_service, WellKnownFolderName.Inbox);

            GetAllSubFoldersHref(inbox.Id.UniqueId, result, 0);

            return result;
        }

        /// <summary>
        /// Adds the parent before recursing, so every folder comes before its subfolders in
        /// depth-first order. Each level asks for at most 50 subfolders in a single FolderView
        /// request, and every folder is bound again by id when it is visited.
        /// </summary>
        private void GetAllSubFoldersHref(string parentFolderUniqueId, List<FolderItem> result, int index)
        {
            Folder parentFolder = Folder.Bind(_service, new FolderId(parentFolderUniqueId));
            result.Add(new FolderItem(parentFolder.Id.UniqueId, parentFolder.DisplayName, index));

            FolderView view = new FolderView(50);
            FindFoldersResults findResults = parentFolder.FindFolders(view);

            foreach (Folder folder in findResults)
            {
                GetAllSubFoldersHref(folder.Id.UniqueId, result, index + 1);
            }

        }
        /// <summary>
        /// Cuts off the last path segment: a/b/c gives a/b. A string with no slash, or whose last
        /// slash is at position 0, gives an empty string.
        /// </summary>
        private string GetParentHrefFolderName(string href)
        {
            int index = href.LastIndexOf('/');
            if (index > 0)
            {
                return href.Substring(0, index);
            }
            return "";
        }


        private string GetConfigLogFolder()
        {
            return GetConfigString("LogFolder");
        }
        /// <summary>
        /// GetConfigString turns a missing key into an empty string, so the fixed calendar name is
        /// used when the setting is missing or empty.
        /// </summary>
        private string GetConfigCalendarFolderName()
        {
            string result = GetConfigString("CalendarFolderName");
            if (result == string.Empty)
            {
                result = "予定表";
            }
            return result;
        }
        /// <summary>
        /// Missing keys become an empty string, so callers never receive null.
        /// </summary>
        private string GetConfigString(string key)
        {
            string result = System.Configuration.ConfigurationManager.AppSettings[key];
            if (result == null)
            {
                result = "";
            }
            return result;
        }
        /// <summary>
        /// Formats the current culture's short date followed by a 24-hour, zero-padded time:
        /// 9:05:03 in the evening becomes 21:05:03.
        /// </summary>
        private string ToDateTimeString(DateTime dt)
        {
            return string.Format("{0} {1}:{2}:{3}",
                                dt.ToShortDateString(),
                                dt.Hour.ToString("00"),
                                dt.Minute.ToString("00"),
                                dt.Second.ToString("00")
                                );
        }
        /// <summary>
        /// Keeps the text after the last /cn=: /o=A/cn=B/cn=C gives C. An index below 4, which
        /// includes not found (-1), returns an empty string.
        /// </summary>
        private string ParseExchangeDN(string s)
        {
            int index = s.LastIndexOf("/cn=");
            if (index < 4)
            {
                return "";
            }
            return s.Substring(index + 4);
        }
        /// <summary>
        /// Doubles every single quote so the value can sit inside a single-quoted string literal:
        /// it's becomes it''s.
        /// </summary>
        private string ConvertToDbString(string value)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(value.Replace("'", "''"));
            return sb.ToString();
        }
        /// <summary>
        /// Returns the proxyAddresses entry that starts with upper-case SMTP:, minus that prefix.
        /// By Exchange convention that entry is the primary address, while secondary ones use
        /// lower-case smtp:. StartsWith is case-sensitive, so only the upper-case entry matches.
        /// The result is empty when no entry matches or reading the attribute throws.
        /// </summary>
        private string GetPrimaryAddress(DirectoryEntry entry)
        {
            try
            {
                PropertyValueCollection proxyAddresses = entry.Properties["proxyAddresses"];
                foreach (string proxyAddress in proxyAddresses)
                {
                    if (proxyAddress.StartsWith("SMTP:"))
                    {
                        return proxyAddress.Substring(5);
                    }

                }
            }
            catch (Exception ex)
            {

            }
            return "";
        }
        /// <summary>
        /// Reads the out-of-office settings of _mailboxAddress, so Initialize must have run first.
        /// Only Enabled counts as on, so Scheduled reads as false. Errors are not caught here.
        /// </summary>
        public bool GetOOFState()
        {
            OofSettings oof = _service.GetUserOofSettings(_mailboxAddress);
            return oof.State == OofState.Enabled;
        }

        /// <summary>
        /// Reads the current settings and changes only State before writing them back, so the
        /// replies and schedule stay as they were. Turning it on sets Enabled, not Scheduled.
        /// </summary>
        public bool UpdateOOFState(bool newState)
        {
            try
            {
                OofSettings oof = _service.GetUserOofSettings(_mailboxAddress);

                oof.State = (newState ? OofState.Enabled : OofState.Disabled);

                _service.SetUserOofSettings(_mailboxAddress, oof);


            }
            catch (Exception ex)
            {
                _logger.LogError(_domainUserName + ":" + ex.Message);
                return false;
            }
            return true;


        }
        /// <summary>
        /// Reverses EncodeHref. %25 is decoded after the other escapes so a decoded % cannot join
        /// the following text into a new escape: a%&lt; encodes to a%25%3C, and decoding turns %3C
        /// into &lt; first, then %25 into %.
        /// </summary>
        private string DecodeHref(string s)
        {
            return s
                .Replace("%3C", "<")
                .Replace("%3E", ">")
                .Replace("%2A", "*")
                .Replace("%22", "\"")
                .Replace("%7C", "|")
                .Replace("%3F", "?")
                .Replace("%25", "%")
                .Replace("_xF8FF_", "/")
                .Replace("_xF8FE_", "\\")
                ;
        }
        /// <summary>
        /// % is replaced first so the % signs that later replacements insert are not escaped a
        /// second time. Slash and backslash become the _xF8FF_ and _xF8FE_ tokens rather than
        /// percent escapes.
        /// </summary>
        private string EncodeHref(string s)
        {
            return s
                .Replace("%", "%25")
                .Replace("<", "%3C")
                .Replace(">", "%3E")
                .Replace("*", "%2A")
                .Replace("\"", "%22")
                .Replace("|", "%7C")
                .Replace("?", "%3F")
                .Replace("/", "_xF8FF_")
                .Replace("\\", "_xF8FE_")
                ;
        }
        /// <summary>
        /// Binds the meeting request by id and sends an accept, a tentative accept or a decline
        /// carrying comment as a plain-text body marked Private. Any other response type returns
        /// false without sending. Bind or send failures throw to the caller.
        /// </summary>
        public bool ResponseMeetingRequest(string uid, string folderName, string comment, MeetingRequestResponse type)
        {
            MeetingRequest meetingRequest = MeetingRequest.Bind(_service,new ItemId(uid));

            switch (type)
            {
                case MeetingRequestResponse.Accept:
                    // CreateAcceptMessage(false) is a full accept; the Tentative case passes true
                    // for the same message type.
                    AcceptMeetingInvitationMessage acceptMessage = meetingRequest.CreateAcceptMessage(false);
                    acceptMessage.Body = new MessageBody();
                    acceptMessage.Body.BodyType = BodyType.Text;
                    acceptMessage.Body.Text = comment;
                    acceptMessage.Sensitivity = Sensitivity.Private;
                    //メール送信
                    acceptMessage.Send();
                    break;

                case MeetingRequestResponse.Tentative:
                    AcceptMeetingInvitationMessage acceptTentativeMessage = meetingRequest.CreateAcceptMessage(true);
                    acceptTentativeMessage.Body = new MessageBody();
                    acceptTentativeMessage.Body.BodyType = BodyType.Text;
                    acceptTentativeMessage.Body.Text = comment;
                    acceptTentativeMessage.Sensitivity = Sensitivity.Private;
                    acceptTentativeMessage.Send();
                    break;

                case MeetingRequestResponse.Decline:
                    DeclineMeetingInvitationMessage declineMessage = meetingRequest.CreateDeclineMessage();
                    declineMessage.Body = new MessageBody();
                    declineMessage.Body.BodyType = BodyType.Text;
                    declineMessage.Body.Text = comment;
                    declineMessage.Sensitivity = Sensitivity.Private;
                    declineMessage.Send();
                    break;
                default:
                    return false;

            }
            return true;
        }

        /// <summary>
        /// Wraps plain text in a fixed HTML page. The subject is HTML-encoded into the title, and
        /// each line split on \n is encoded, wrapped in span and font tags and followed by
        /// &lt;BR&gt;. A \r before each \n stays at the end of its line, and a body ending in \n
        /// adds an empty last line.
        /// </summary>
        protected string TextToHtml(string subject, string body)
        {
            string[] lines = body.Split('\n');

            StringBuilder sb = new StringBuilder();

            sb.Append("<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 3.2//EN\">\r\n");
            sb.Append("<HTML>\r\n<HEAD>\r\n\r\n");
            sb.Append("<META NAME=\"Generator\" CONTENT=\"MS Exchange Server version 6.5.7235.2\">\r\n");
            sb.Append("<TITLE>");
            sb.Append(HttpUtility.HtmlEncode(subject));
            sb.Append("</TITLE>\r\n</HEAD>\r\n<BODY>\r\n");
            sb.Append("<!-- Converted from text/rtf format -->\r\n\r\n");
            sb.Append("<P>");

            foreach (string line in lines)
            {
                sb.Append("<SPAN LANG=\"ja\"><FONT SIZE=2 FACE=\"ＭＳ Ｐゴシック\">");
                sb.Append(HttpUtility.HtmlEncode(line));
                sb.Append("</FONT></SPAN>\r\n");
                sb.Append("\r\n<BR>");
            }

            sb.Append("</P></BODY></HTML>");


            return sb.ToString();


        }

        /// <summary>
        /// Maps null to an empty string and returns any other value unchanged, so the mapped item
        /// fields are never null.
        /// </summary>
        private string NormalizeString(string s)
        {
            if (s != null)
            {
                return s;
            }
            return "";
        }

        /// <summary>
        /// Builds the full name by walking up through ParentFolderId and prefixing each ancestor's
        /// display name with a hyphen. The walk stops at the first parent whose FolderClass is
        /// null, without adding it, or when there is no parent. For C inside B inside A, where A's
        /// parent has no folder class, the result is A-B-C.
        /// </summary>
        public string GetFullFolderName(string folderUniqueId)
        {
            string fullName = "";

            Folder folder = Folder.Bind(_service, new FolderId(folderUniqueId));

            fullName = folder.DisplayName;

            while (folder.ParentFolderId != null)
            {
                folder = Folder.Bind(_service, new FolderId(folder.ParentFolderId.UniqueId));

                if (folder.FolderClass == null)
                {
                    break;

                }
                fullName = String.Format("{0}-{1}", folder.DisplayName, fullName);

            }
            return fullName;
        }
    }         
    
}
