/*
 * Holds one page's session state and carries it between requests as a single URL-safe token. The
 * eleven values are joined with tabs in a fixed order, protected by MachineKey under the purpose
 * SessionParam, and Base64-encoded without padding, with + and / swapped for - and *. Decode
 * reverses each step and fills the fields. The public Encode variants substitute one or a few
 * values into the token without changing the object, so one decoded instance can produce links to
 * other items, folders, pages or searches.
 */
using System;
using System.Text;

using System.IO;
using System.Security.Cryptography;
using System.Web.Security;

namespace ZenreTix.MobileMail
{
    public class SessionParam
    {
        protected string _userName = "";
        protected string _password = "";
        protected string _mailBoxServer = "";
        /// <summary>
        /// Set at construction, then replaced by Decode with the time from the token. No method
        /// here refreshes it, so expiry counts from whatever time callers store.
        /// </summary>
        protected DateTime _dtLastAccess = DateTime.Now;
        protected string _unique_id = "";
        protected string _folderName = "";
        protected string _otherUserName = "";
        protected PageTypeEnum _pageType;
        protected int _pageNo = 0;
        protected int _findType = 0;
        protected string _findText = "";

        public string UserName
        {
            get { return _userName; }
            set { _userName = value; }
        }

        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        public string MailBoxServer
        {
            get { return _mailBoxServer; }
            set { _mailBoxServer = value; }
        }

        public DateTime LastAccess
        {
            get { return _dtLastAccess; }
            set { _dtLastAccess = value; }
        }

        public PageTypeEnum PageType
        {
            get { return _pageType; }
            set { _pageType = value; }
        }

        public string PageTypeValue
        {
            get { return ((int)_pageType).ToString(); }
        }

        public string UniqueId
        {
            get { return _unique_id; }
            set { _unique_id = value; }
        }

        public string FolderName
        {
            get { return _folderName; }
            set { _folderName = value; }
        }

        public string OtherUserName
        {
            get { return _otherUserName; }
            set { _otherUserName = value; }
        }

        public int PageNo
        {
            get { return _pageNo; }
            set { _pageNo = value; }
        }

        public int FindType
        {
            get { return _findType; }
            set { _findType = value; }
        }

        public string FindText
        {
            get { return _findText; }
            set { _findText = value; }
        }

        /// <summary>
        /// Every Encode variant only builds a string and leaves the fields unchanged.
        /// </summary>
        public string Encode()
        {
            return Encode(_userName, _password, _mailBoxServer, _dtLastAccess, _unique_id, _folderName, _otherUserName, _pageNo, _pageType, _findType, _findText);
        }

        public string EncodePageType(PageTypeEnum pageType)
        {
            return Encode(_userName, _password, _mailBoxServer, _dtLastAccess, _unique_id, _folderName, _otherUserName, _pageNo, pageType, _findType, _findText);
        }

        public string EncodeFind(string uniqueId, int findType, string findText, string folderName)
        {
            return Encode(_userName, _password, _mailBoxServer, _dtLastAccess, uniqueId, folderName, _otherUserName, _pageNo, _pageType, findType, findText);
        }

        /// <summary>
        /// Starts a date search: the page number is reset to 0, the calendar type's int becomes the
        /// find type, and the date is written as yyyyMMdd.
        /// </summary>
        public string EncodeDateFind(CalendarTypeEnum calendarType, DateTime date)
        {
            int nFindType = (int)calendarType;
            string dateValue = date.ToString("yyyyMMdd");
            return Encode(_userName, _password, _mailBoxServer, _dtLastAccess, _unique_id, _folderName, _otherUserName, 0, _pageType, nFindType, dateValue);
        }

        public string EncodeOtherUserName(string otherUserName)
        {
            return Encode(_userName, _password, _mailBoxServer, _dtLastAccess, _unique_id, _folderName, otherUserName, _pageNo, _pageType, _findType, _findText);
        }

        /// <summary>
        /// There is no lower bound, so at page 0 this token carries -1; EncodeNextPageNo likewise
        /// has no upper bound.
        /// </summary>
        public string EncodePrevPageNo()
        {
            return Encode(_userName, _password, _mailBoxServer, _dtLastAccess, _unique_id, _folderName, _otherUserName, _pageNo - 1, _pageType, _findType, _findText);
        }

        public string EncodeNextPageNo()
        {
            return Encode(_userName, _password, _mailBoxServer, _dtLastAccess, _unique_id, _folderName, _otherUserName, _pageNo + 1, _pageType, _findType, _findText);
        }

        public string EncodeUniqueId(string uniqueId)
        {
            return Encode(_userName, _password, _mailBoxServer, _dtLastAccess, uniqueId, _folderName, _otherUserName, _pageNo, _pageType, _findType, _findText);
        }

        public string EncodeFolderName(string folderName)
        {
            return Encode(_userName, _password, _mailBoxServer, _dtLastAccess, _unique_id, folderName, _otherUserName, _pageNo, _pageType, _findType, _findText);
        }
        
        public string Encode(
            string uniqueId,
            string folderName,
            string otherUserName,
            int pageNo
            )
        {
            return Encode(_userName, _password, _mailBoxServer, _dtLastAccess, uniqueId, folderName, otherUserName, pageNo, _pageType, _findType, _findText);
        }

        /// <summary>
        /// Keeps the credentials, mailbox server, last access and page type, and clears the item,
        /// folder, other user, page number and find fields.
        /// </summary>
        public string EncodeDefault()
        {
            return Encode(_userName, _password, _mailBoxServer, _dtLastAccess, "", "", "", 0, _pageType, 0, "");
        }

        public string Encode(
            string uniqueId,
            string folderName,
            string otherUserName,
            int pageNo,
            PageTypeEnum pageType
            )
        {
            return Encode(_userName, _password, MailBoxServer, _dtLastAccess, uniqueId, folderName, otherUserName, pageNo, pageType, _findType, _findText);
        }

        /// <summary>
        /// The field order here must match the indexes Decode reads. A tab inside any value adds a
        /// field, and Decode then rejects the token because it no longer has 11 fields.
        /// </summary>
        private string Encode(
            string userName,
            string password,
            string mailBoxServer,
            DateTime lastAccess,
            string uniqueId,
            string folderName,
            string otherUserName,
            int pageNo,
            PageTypeEnum pageType,
            int findType,
            string findText
            )
        {
            string[] param ={
				userName,
				password,
				mailBoxServer,
				CSoDate(lastAccess).ToString(),
				uniqueId,
				folderName,
				otherUserName,
				pageNo.ToString(),
				((int)pageType).ToString(),
				findType.ToString(),
				findText
			};
            string src = String.Join("\t", param);
            // In a query string + can be read as a space. The Base64 alphabet contains neither -
            // nor *, so Decode can reverse the swap exactly.
            return EncData(src).Replace('+', '-').Replace('/', '*');

        }

        /// <summary>
        /// Returns false for null, for a token that fails to unprotect or parse, or for a field
        /// count other than 11. Fields are assigned in order, so if a later int.Parse throws, the
        /// earlier fields keep their new values while false is returned.
        /// </summary>
        public bool Decode(string param)
        {
            string src;
            string[] list;

            try
            {
                if (param == null)
                {
                    return false;
                }
                src = DecData(param.Replace('-', '+').Replace('*', '/'));
                list = src.Split('\t');
                if (list.Length != 11)
                {
                    return false;
                }
                _userName = list[0];
                _password = list[1];
                _mailBoxServer = list[2];
                // The time passes through whole seconds, so sub-second precision is lost on the
                // round trip.
                _dtLastAccess = CLocalDate(int.Parse(list[3]));

                _unique_id = list[4];
                _folderName = list[5];
                _otherUserName = list[6];
                _pageNo = int.Parse(list[7]);
                // Any integer is cast to the enum without a range check.
                _pageType = (PageTypeEnum)int.Parse(list[8]);
                _findType = int.Parse(list[9]);
                _findText = list[10];

            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public bool IsValid
        {
            get
            {
                // Only the user name is checked; the password and other fields may still be empty.
                if (_userName != string.Empty)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public bool IsSessionExpired
        {
            get
            {
                // With SessionTime 360, a last access 420 minutes ago gives 420 > 360 and counts
                // as expired, while exactly 360 minutes does not.
                int nMinutes = ApplicationUtility.GetConfigSessionTime();
                TimeSpan s = DateTime.Now - _dtLastAccess;
                return s.TotalMinutes > nMinutes;
            }
        }

        /// <summary>
        /// Same conversion as ApplicationUtility.CSoDate: MinValue maps to 0, and other values map
        /// to whole seconds since 1970-01-01. A MinValue last access therefore decodes as
        /// 1970-01-01 and counts as expired.
        /// </summary>
        private int CSoDate(DateTime dt)
        {
            if (dt == DateTime.MinValue)
            {
                return 0;
            }
            DateTime s = new DateTime(1970, 1, 1);
            return (int)(dt - s).TotalSeconds;
        }

        private DateTime CLocalDate(int i)
        {
            DateTime s = new DateTime(1970, 1, 1);
            return s.AddSeconds(i);
        }

        /// <summary>
        /// MachineKey.Unprotect accepts the bytes only under the same purpose string and machine
        /// key, so a token made with another key fails and Decode returns false. Trailing = padding
        /// is removed to shorten the token.
        /// </summary>
        private string EncData(string src)
        {
            byte[] a = System.Text.UTF8Encoding.UTF8.GetBytes(src);
            byte[] t = MachineKey.Protect(a, "SessionParam");
            return Convert.ToBase64String(t).Replace("=", "");
        }

        private string DecData(string src)
        {
            // Restores the padding by rounding the length up to a multiple of 4: a length of 10
            // gives (9/4+1)*4 = 12, adding two = characters, and a length of 8 stays 8.
            int length = ((src.Length - 1) / 4 + 1) * 4;
            byte[] a = Convert.FromBase64String(src.PadRight(length, '='));
            byte[] t = MachineKey.Unprotect(a, "SessionParam");
            return System.Text.UTF8Encoding.UTF8.GetString(t);
        }
    }
}
