/*
 * Appends timestamped entries to daily log files, enforces a seat limit read from DES-encrypted
 * license files and plain account lists, and forwards mail, calendar, contact, task, note and
 * out-of-office calls to an Exch2010Ews client. Logger keeps its folder and prefix in static
 * fields, so every instance writes wherever the last two-argument constructor pointed. License
 * needs Init first: it decrypts the license line, sets the seat limit and expiry, and preloads
 * known accounts, after which CheckAccount admits or registers addresses. Service2010 needs Url
 * set and then Initialize called before most calls, which go straight to the stored client. The
 * enums fix explicit numeric values.
 */
namespace ZenreTix.MobileMail
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;

    /// <summary>
    /// Writes one line per call to a per-day file under the base folder; I/O failures are swallowed
    /// so logging never throws to the caller.
    /// </summary>
    public class Logger
    {
        /// <summary>
        /// Static, so the folder is shared by every Logger instance rather than held per object.
        /// </summary>
        protected static  string _baseFolder = "c:\\log";
        protected static string _fileNamePrefix = "pocketex";
        /// <summary>
        /// A static lock serialises appends from all instances and threads in the process, so lines
        /// from concurrent calls do not interleave in the file.
        /// </summary>
        private static readonly object _lockObject = new object();

        public Logger()
        {
        }

        /// <summary>
        /// Overwrites the shared static prefix and folder, which also redirects the output of every
        /// Logger already created.
        /// </summary>
        public Logger(string fileNamePrefix, string baseFolder)
        {
            _fileNamePrefix = fileNamePrefix;
            _baseFolder = baseFolder;
        }

        /// <summary>
        /// Only the first inner exception's message is added, giving "Outer (Inner)"; deeper inner
        /// exceptions and stack traces are not logged.
        /// </summary>
        public void LogError(Exception ex)
        {
            string message = ex.Message;
            if (ex.InnerException != null)
            {
                message = string.Format("{0} ({1})", message, ex.InnerException.Message);
            }
            LogError(message);
        }

        public void LogError(string message)
        {
            LogEntryToLogFile(_fileNamePrefix, message, "ERR");
        }

        private void LogEntryToLogFile(string fileNamePrefix, string message, string typePrefix)
        {
            DateTime now = DateTime.Now;
            // Month and day are zero-padded, so prefix "pocketex" on the fifth of March of year Y
            // gives "pocketex-Y-03-05.log", and names sort by date.
            string path = string.Concat(fileNamePrefix, "-", now.Year, "-", now.Month.ToString("00"), "-", now.Day.ToString("00"), ".log");
            path = Path.Combine(_baseFolder, path);
            // The timestamp and file name are fixed before the lock, so an entry that waits on the
            // lock keeps its call time and file even across midnight.
            lock (_lockObject)
            {
                // Any failure here (missing folder, no permission) drops the entry without any
                // signal to the caller.
                try
                {
                    StreamWriter writer = File.AppendText(path);
                    // An empty type gives "timestamp message"; otherwise "timestamp TAG message".
                    // The timestamp uses the current culture's default format.
                    if (typePrefix == string.Empty)
                    {
                        writer.WriteLine(now.ToString() + " " + message);
                    }
                    else
                    {
                        writer.WriteLine(now.ToString() + " " + typePrefix + " " + message);
                    }
                    writer.Flush();
                    writer.Close();
                }
                catch
                {
                }
            }
        }

        public void LogInformation(string message)
        {
            LogEntryToLogFile(_fileNamePrefix, message, "INFO");
        }

        public void LogMessage(string message)
        {
            // Passing an empty type writes the entry with no tag.
            LogEntryToLogFile(_fileNamePrefix, message, string.Empty);
        }

        public void LogWarning(string message)
        {
            LogEntryToLogFile(_fileNamePrefix, message, "WARN");
        }
    }

    /// <summary>
    /// Tracks the licensed seat count, expiry date and registered e-mail addresses for the
    /// configured domain, persisting new addresses to an account file.
    /// </summary>
    public class License
    {
        /// <summary>
        /// Used as both the DES key and IV by Encrypt and Decrypt, so both must share it for a
        /// license string to round-trip.
        /// </summary>
        private const string _key = "CHANGEME";
        /// <summary>
        /// Set by Init only after the folder is confirmed to exist; every file path is built by
        /// appending a backslash and file name to it.
        /// </summary>
        private string _baseFolder = "";
        /// <summary>
        /// In-memory copy of registered addresses, loaded by Init and extended by AddNewAccount;
        /// its count is compared against _maxUserCount.
        /// </summary>
        private List<string> _accountList = new List<string>();
        private int _maxUserCount;
        /// <summary>
        /// Stays DateTime.MinValue until Init succeeds, which IsExpired reports as expired.
        /// </summary>
        private DateTime _limitDate = new DateTime();
        /// <summary>
        /// Set only when Init falls back to the eval license; it also switches account file names
        /// to "eval".
        /// </summary>
        private bool _isEval;

        public License()
        {
        }

        /// <summary>
        /// Refuses once the list is full, so with 3 seats the fourth distinct address gets false.
        /// The address is appended to the file first and added to the list only if that write
        /// succeeds, so a failed write leaves memory unchanged.
        /// </summary>
        private bool AddNewAccount(string email)
        {
            if (_accountList.Count >= _maxUserCount)
            {
                return false;
            }
            try
            {
                string str = ApplicationUtility.GetConfigDomain();
                // Must match the account file name Init reads, which also uses "eval" for eval
                // licenses.
                if (_isEval)
                {
                    str = "eval";
                }
                string path = _baseFolder + string.Format("\\account-{0}.dat", str);
                // Opens in append mode, creating the file if it does not exist.
                var writer = new StreamWriter(path, true, System.Text.Encoding.GetEncoding("Shift_JIS"));
                writer.WriteLine(email);
                writer.Close();
                _accountList.Add(email);
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Exact, case-sensitive match. A known address returns true without touching the file; an
        /// unknown one takes a free seat if there is one.
        /// </summary>
        public bool CheckAccount(string email)
        {
            var enumerator = _accountList.GetEnumerator();
            while ( enumerator.MoveNext())
            {
                if ( email == enumerator.Current)
                {
                     return true;
                }
            }
            return AddNewAccount(email);
        }

        /// <summary>
        /// Reverses Encrypt: Base64 decode, DES decrypt, read as UTF-8, then split on tabs. Returns
        /// false on bad Base64, a decryption or padding error, or malformed fields, possibly with
        /// some out values already set.
        /// </summary>
        private bool Decrypt(string text, out string domain, out int users, out DateTime dateLimit)
        {
            domain = "";
            users = 0;
            dateLimit = new DateTime();
            var str = "";
            try
            {
                byte[] buffer = Convert.FromBase64String(text);
                var provider = new DESCryptoServiceProvider();
                provider.Key =  Encoding.ASCII.GetBytes( _key);
                provider.IV = Encoding.ASCII.GetBytes( _key);
                var stream = new MemoryStream(buffer);
                ICryptoTransform transform = provider.CreateDecryptor();
                var stream2 = new CryptoStream(stream, transform, CryptoStreamMode.Read);
                var reader = new StreamReader(stream2, Encoding.UTF8);
                str = reader.ReadToEnd();
                reader.Close();
                stream2.Close();
                stream.Close();
            }
            catch (Exception)
            {
                return false;
            }
            // Encrypt ends each of its four fields with a tab and pads with spaces, so a valid
            // payload like "corp\t000010\t<limit>\t<issued>\t" plus spaces splits into exactly
            // five parts, the last being padding.
            char[] separator = new char[] { '\t' };
            string[] strArray = str.Split(separator);
            if (strArray.Length != 5)
            {
                return false;
            }
            domain = strArray[0];
            if (!int.TryParse(strArray[1], out users))
            {
                return false;
            }
            if (!DateTime.TryParse(strArray[2], out dateLimit))
            {
                return false;
            }
            // The issue date is parsed only to validate the payload; its value is not returned.
            var eval = new DateTime();
            if (!DateTime.TryParse(strArray[3], out eval))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds the plaintext Decrypt expects. Users are zero-padded to six digits (10 becomes
        /// "000010") and dates use the current culture's short date format, so Decrypt parses them
        /// reliably only under a compatible culture.
        /// </summary>
        private string Encrypt(string domain, int users, DateTime dateLimit)
        {
            DateTime now = DateTime.Today;
            // PadRight brings the text to at least 128 characters; longer text is not truncated.
            // DES then pads the final block under its default padding.
            string str = string.Format("{0}\t{1:000000}\t{2}\t{3}\t", new object[] { domain, users, dateLimit.ToShortDateString(), now.ToShortDateString() }).PadRight(0x80, ' ');
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(str);
            var provider = new DESCryptoServiceProvider();
            provider.Key = System.Text.Encoding.ASCII.GetBytes( _key);
            provider.IV = System.Text.Encoding.ASCII.GetBytes(_key);
            var stream = new MemoryStream();
            ICryptoTransform transform = provider.CreateEncryptor();
            var stream2 = new CryptoStream(stream, transform, CryptoStreamMode.Write);
            stream2.Write(bytes, 0, bytes.Length);
            // FlushFinalBlock must run before ToArray so the padded last block is in the memory
            // stream.
            stream2.FlushFinalBlock();
            byte[] buffer = stream.ToArray();
            stream2.Close();
            stream.Close();
            return Convert.ToBase64String(buffer);
        }

        /// <summary>
        /// Returns the text of the banner file in _baseFolder, or an empty string when the file is
        /// absent or reading fails.
        /// </summary>
        public string GetBannerText()
        {
            string str = "";
            try
            {
                string path = _baseFolder + string.Format("\\banner-{0}.txt", ApplicationUtility.GetConfigDomain());
                path = _baseFolder + "\\banner-eval.txt";
                if (File.Exists(path))
                {
                    str = File.ReadAllText(path, System.Text.Encoding.GetEncoding(0x3a4));
                }
            }
            catch (Exception)
            {
            }
            return str;
        }

        /// <summary>
        /// Returns false when the folder is missing, the license cannot be decrypted, the domain
        /// does not match, or any exception occurs; on success the seat limit, expiry and known
        /// accounts are loaded.
        /// </summary>
        public bool Init(string baseFolder)
        {
            try
            {
                string configDomain = ApplicationUtility.GetConfigDomain();
                if (!Directory.Exists(baseFolder))
                {
                    return false;
                }
                _baseFolder = baseFolder;
                string domain = "";
                int users = 0;
                var dateLimit = new DateTime();
                string text = "";
                string path = baseFolder + string.Format(@"\license-{0}.dat", configDomain);
                // The domain-specific license takes precedence; the eval file is read only when it
                // is absent.
                if (File.Exists(path))
                {
                    var reader = new StreamReader(path, System.Text.Encoding.GetEncoding("Shift_JIS"));
                    // Only the first line of the file is used; an empty file leaves text empty.
                    if (!reader.EndOfStream)
                    {
                        text = reader.ReadLine();
                    }
                    reader.Close();
                }
                else
                {
                    path = baseFolder + @"\license-eval.dat";
                    if (File.Exists(path))
                    {
                        var reader2 = new StreamReader(path, System.Text.Encoding.GetEncoding("Shift_JIS"));
                        if (!reader2.EndOfStream)
                        {
                            text = reader2.ReadLine();
                        }
                        reader2.Close();
                        // An eval license must still decrypt correctly even though its seat count
                        // and limit are then replaced.
                        if (!Decrypt(text, out domain, out users, out dateLimit))
                        {
                            return false;
                        }
                        // Eval always grants 3 seats with no expiry, because IsExpired treats a
                        // MaxValue date as never expiring.
                        users = 3;
                        dateLimit = DateTime.MaxValue;
                        _isEval = true;
                        configDomain = "eval";
                    }
                }
                if (!_isEval)
                {
                    // For a real license the decrypted domain must equal the configured domain,
                    // ignoring case.
                    if (((text != string.Empty) && !Decrypt(text, out domain, out users, out dateLimit)) || domain.ToLower() != configDomain.ToLower())
                    {
                        return false;
                    }
                }
                _maxUserCount = users;
                _limitDate = dateLimit;
                // In the eval case configDomain is now "eval", so accounts come from the eval
                // account file.
                path = baseFolder + string.Format(@"\account-{0}.dat", configDomain);
                if (File.Exists(path))
                {
                    var reader3 = new StreamReader(path, Encoding.GetEncoding("Shift_JIS"));
                    // Post-decrement: with users = 3 the test sees 3, 2, 1 and reads at most three
                    // lines, so lines beyond the seat limit are ignored.
                    while (!reader3.EndOfStream && ((users--) > 0))
                    {
                        string item = reader3.ReadLine();
                        _accountList.Add(item);
                    }
                    reader3.Close();
                }
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// A MaxValue limit never expires. Otherwise the license is valid through the whole limit
        /// day: a limit of day D at midnight gives D+1, so it is expired from D+1 on.
        /// </summary>
        public bool IsExpired()
        {
            var dateTime = DateTime.MaxValue;
            if (_limitDate.Date == dateTime.Date)
            {
                return false;
            }
            if (DateTime.Today < _limitDate.AddDays(1.0))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the licensed seat limit, not the number of registered accounts.
        /// </summary>
        public int TotalCount
        {
            get
            {
                return _maxUserCount;
            }
        }

        public bool IsEval
        {
            get
            {
                 return _isEval;
            }
        }
    }

    /// <summary>
    /// Thin facade over one Exch2010Ews client; most methods forward unchanged, and a few add null
    /// checks, batching or sorting.
    /// </summary>
    public class Service2010
    {
        /// <summary>
        /// Null until Initialize; methods without a null check throw if they are called before it.
        /// </summary>
        private Exch2010Ews _ews;
        /// <summary>
        /// Copied into a client when Initialize or LoginCheck creates one, so changing Url later
        /// does not affect a client that already exists.
        /// </summary>
        private string _url = "";

        public bool CanAccessOthersAppointment(string userName)
        {
            return (this._ews != null) && this._ews.CanAccessOthersAppointment(userName);
        }

        public bool CreateAppointment(AppointmentItem item)
        {
            return this._ews.CreateAppointment(item);
        }

        public LDAPAccountInfo GetLdapAccountInfo(string userName)
        {
            return this._ews.GetLdapAccountInfo(userName);
        }

        public bool DeleteMailMessage(string uid, string folderName)
        {
            return this._ews.DeleteMailMessage(uid, folderName);
        }

        public bool DeleteMailMessages(string[] uids, string folderName)
        {
            // The &= operator evaluates its right side every time, so each uid is tried even after
            // a failure. The result is true only if all succeed, and true for an empty array.
            bool result = true;
            foreach (string uid in uids)
            {
                result &= this._ews.DeleteMailMessage(uid, folderName);
            }
            return result;
        }

        public bool DeleteNote(string uid)
        {
            return this._ews.DeleteNote(uid);
        }

        public FolderItem[] GetMailboxFolders()
        {
            return this._ews.GetMailboxFolders().ToArray();
        }

        /// <summary>
        /// Puts newer dates first but earlier times first within a day: Mon 9:00, Tue 14:00 and Tue
        /// 10:00 sort to Tue 10:00, Tue 14:00, Mon 9:00.
        /// </summary>
        private static int ComparePastAppointments(AppointmentItem r1, AppointmentItem r2)
        {
            return ((r1.StartTime.Date != r2.StartTime.Date) ? ((r1.StartTime.Date < r2.StartTime.Date) ? 1 : -1) : ((r1.StartTime.TimeOfDay != r2.StartTime.TimeOfDay) ? ((r1.StartTime.TimeOfDay > r2.StartTime.TimeOfDay) ? 1 : -1) : 0));
        }

        /// <summary>
        /// Same ordering as ComparePastAppointments, used for another user's past list.
        /// </summary>
        private static int ComparePastOthersAppointments(AppointmentItem r1, AppointmentItem r2)
        {
            return ((r1.StartTime.Date != r2.StartTime.Date) ? ((r1.StartTime.Date < r2.StartTime.Date) ? 1 : -1) : ((r1.StartTime.TimeOfDay != r2.StartTime.TimeOfDay) ? ((r1.StartTime.TimeOfDay > r2.StartTime.TimeOfDay) ? 1 : -1) : 0));
        }

        public string GetFullFolderName(string folderUniqueId)
        {
            return this._ews.GetFullFolderName(folderUniqueId);
        }

        public bool GetOOFState()
        {
            return this._ews.GetOOFState();
        }

        public string Url
        {
            get
            {
                return this._url;
            }
            set
            {
                this._url = value;
            }
        }

        /// <summary>
        /// Uses a throwaway client and leaves _ews untouched, so Initialize must still be called
        /// after a successful check.
        /// </summary>
        public bool LoginCheck(string domain, string dcserver, string userName, string password)
        {
            var cdo = new Exch2010Ews(domain, dcserver, userName, password) {
                Url = this._url
            };
            return cdo.EnableLogin();
        }

        public void Initialize(string domain, string dcserver, string userName, string password)
        {
             this._ews = new Exch2010Ews(domain, dcserver, userName, password);
             this._ews.Url = this._url;
        }

        /// <summary>
        /// Requires Initialize first, since it calls through _ews without a null check.
        /// </summary>
        public bool LoadSettings(string userName)
        {
            return this._ews.Initialize(userName);
        }

        public bool ValidObject()
        {
            return !(this._ews == null);
        }

        public AppointmentItem GetAppointment(string uid)
        {
            return this._ews.GetAppointment(uid);
        }

        public AppointmentItem GetOthersAppointment(string userName, string uid)
        {
            return this._ews.GetOthersAppointment(userName, uid);
        }

        public ContactItem GetContact(string uid, string folderUniqueId)
        {
            return this._ews.GetContact(uid);
        }

        public ContactItem[] FindContactsList(string findText, int findType, int maxCount, bool withEmail, ref bool hasNext)
        {
            // hasNext is set to true before the null check, so without a client the caller gets
            // null with hasNext true.
            hasNext = true;
            if (this._ews == null)
            {
                return null;
            }
            return this._ews.FindContactsList(findText, findType, maxCount, withEmail, ref hasNext).ToArray();
        }

        public ContactItem[] FindGlobalContactsList(string findText, int findType, int maxCount, bool withEmail, ref bool hasNext)
        {
            if (this._ews == null)
            {
                return null;
            }
            // The null-conditional passes a null result through as null instead of throwing.
            return this._ews.FindGlobalContactsList(findText, findType, maxCount, withEmail, ref hasNext)?.ToArray();
        }

        public LDAPAccountInfo[] FindLdapUserList(string findText, int findType, int maxCount, ref bool hasNext)
        {
            if (this._ews == null)
            {
                return null;
            }
            return this._ews.FindLdapUserList(findText, findType, maxCount, ref hasNext)?.ToArray();
        }

        public TaskItem[] GetTaskList(int startPos, int readCount, ref bool hasNext)
        {
            if (this._ews == null)
            {
                return null;
            }
            return this._ews.GetTaskList(startPos, readCount, ref hasNext).ToArray();
        }

        public TaskItem GetTask(string uid)
        {
            if (this._ews == null)
            {
                return null;
            }
            return this._ews.GetTask(uid);
        }

        public NoteItem[] GetNoteList(int startPos, int readCount, ref bool hasNext)
        {
            if (this._ews == null)
            {
                return null;
            }
            return this._ews.GetNoteList(startPos, readCount, ref hasNext).ToArray();
        }

        public NoteItem GetNote(string uid)
        {
            if (this._ews == null)
            {
                return null;
            }
            return this._ews.GetNote(uid);
        }

        public AppointmentItem[] GetAppointmentList(DateTime startDate, DateTime endDate, bool bPast, int startPos, int readCount, ref bool hasNext)
        {
            // There is no null check on the client or on the returned list. Past lists are
            // re-sorted with ComparePastAppointments.
            List<AppointmentItem> list = this._ews.GetAppointmentList(startDate, endDate, bPast, startPos, readCount, ref hasNext);
            if (bPast)
            {
                list.Sort( Service2010.ComparePastAppointments);
            }
            return list.ToArray();
        }

        public AppointmentItem[] GetOthersAppointmentList(string userName, DateTime startDate, DateTime endDate, bool bPast, int startPos, int readCount, ref bool hasNext)
        {
            List<AppointmentItem> list = this._ews.GetOthersAppointmentList(userName, startDate, endDate, bPast, startPos, readCount, ref hasNext);
            // Unlike GetAppointmentList, a null list from the client is passed through as null.
            if (list == null)
            {
                return null;
            }
            if (bPast)
            {
                list.Sort(ComparePastOthersAppointments);
            }
            return list.ToArray();
        }

        public int GetMailMessageCount(string folderName, bool bUnreadOnly)
        {
            return this._ews.GetMailMessageCount(folderName, bUnreadOnly);
        }

        public EnvelopeItem[] GetEnvelopes(string folderName, int startPos, int endPos, bool bUnreadOnly)
        {
            return this._ews.GetEnvelopes(folderName, startPos, endPos, bUnreadOnly).ToArray();
        }

        public MessageItem GetMailMessage(string uid, string folderName)
        {
            return this._ews.GetMailMessage(uid);
        }

        public string GetMailNextUniqueID(string uid, string folderName)
        {
            return this._ews.GetMailNextUniqueID(uid, folderName);
        }

        public MailAttachmentItem GetMailAttachment(string uid, string folderName, int pos)
        {
            return this._ews.GetMailAttachment(uid, folderName, pos);
        }

        public bool ResponseMeetingRequest(string uid, string folderName, string comment, MeetingRequestResponse type)
        {
            return this._ews.ResponseMeetingRequest(uid, folderName, comment, type);
        }

        public bool SendMail(LDAPAccountInfo account, string toAddress, string ccAddress, string bccAddress, string subject, string textBody, string uniqueId, string folderName)
        {
            return this._ews.SendMail(account, toAddress, ccAddress, bccAddress, subject, textBody, uniqueId, folderName);
        }

        public bool SetSeenFlag(string uid, string folderName, bool flag)
        {
            return this._ews.SetSeenFlag(uid, folderName, flag);
        }

        public bool SetSeenFlags(string[] uids, string folderName, bool flag)
        {
            // Same pattern as DeleteMailMessages: every uid is attempted and the result is true
            // only if all succeed.
            bool result = true;
            foreach (string uid in uids)
            {
                result &= this._ews.SetSeenFlag(uid, folderName, flag);
            }
            return result;
        }

        public bool UpdateNote(NoteItem item)
        {
            return this._ews.UpdateNote(item);
        }

        public bool UpdateOOFState(bool newState)
        {
            return this._ews.UpdateOOFState(newState);
        }

        public bool UpdateTask(TaskItem item)
        {
            return this._ews.UpdateTask(item);
        }
    }

    /// <summary>
    /// The numeric values are explicit, so reordering the members does not change them.
    /// </summary>
    public enum CalendarTypeEnum
    {                            
        CalendarTypeEnumFutureList = 0,
        CalendarTypeEnumPastList = 1,
        CalendarTypeEnumDay = 2,
        CalendarTypeEnumWeek = 3
    }

    /// <summary>
    /// The values are not in declaration order (Tentative is 1, Decline is 2), so conversions from
    /// int must use these numbers.
    /// </summary>
    public enum MeetingRequestResponse
    {
        Accept = 0,
        Decline = 2,
        Tentative = 1
    }

    /// <summary>
    /// PageTypeEnumUnknown is 0, so it is the default value of an unassigned PageTypeEnum.
    /// </summary>
    public enum PageTypeEnum
    {
        PageTypeEnumCalendar = 4,
        PageTypeEnumContacts = 7,
        PageTypeEnumFullInbox = 2,
        PageTypeEnumMailBox = 3,
        PageTypeEnumNotes = 9,
        PageTypeEnumOof = 10,
        PageTypeEnumOtherCalendar = 5,
        PageTypeEnumOtherPastCalendar = 6,
        PageTypeEnumTasks = 8,
        PageTypeEnumUnknown = 0,
        PageTypeEnumUnreadInbox = 1
    }

    /// <summary>
    /// NotStarted is 0, so it is the default value of an unassigned TaskStatusItem.
    /// </summary>
    public enum TaskStatusItem
    {
        NotStarted = 0,
        InProgress = 1,
        Completed = 2,
        WaitingOnOther = 3,
        Deferred = 4
    }
}
