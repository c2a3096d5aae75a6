using System;
using System.Web;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;



namespace ZenreTix.MobileMail
{
    public class PageBaseS : System.Web.UI.Page
    {
        protected const string _version = "v1.1.0";
        protected const int CMD_LOGIN = 1;
        protected const int CMD_FIND = 2;
        protected const int CMD_FINDG = 3;
        protected const int CMD_SAVE = 4;
        protected const int CMD_DELETE = 5;
        protected const int CMD_SHOWCCBCC = 6;
        protected const int CMD_SEND = 7;
        protected const int CMD_SEEN = 8;
        protected const int CMD_UNSEEN = 9;
        protected const int CMD_CONTSELECT = 10;
        protected const int CMD_FOLDERSELECT = 11;
        protected const int CMD_SELECT = 12;



        public const int CurrentVersion = 1000;

        protected Service2010 _srv;
        protected Logger _logger;
        protected SessionParam _session = new SessionParam();
        protected string _urlFullParameter = "";
        protected string _urlDefaultParameter = "";
        protected int _pageSize = 10;


        public PageBaseS()
        {
            string log_folder = ApplicationUtility.GetConfigLogFolder();
            _logger = new Logger("PocketEx", log_folder);
            _pageSize = ApplicationUtility.GetConfigPageSize();
        }

        public void Page_PreInit(object sender, EventArgs args)
        {
            this.Page.Theme = "Normal";
        }

        protected void Page_Init(object sender, EventArgs e)
        {
            _logger.LogInformation(this.AppRelativeVirtualPath + "\t" + Request.UserHostAddress);

            if (Request.Path.ToLower().EndsWith("/error.aspx") == false)
            {
                License lic;
                lic = (License)Application["LicenseInfo"];
                if (lic == null)
                {
                    Response.Redirect(GenerateAbsoluteUrl("Error.aspx") + "?code=101");
                }
                if (lic.IsExpired())
                {
                    Response.Redirect(GenerateAbsoluteUrl("Error.aspx") + "?code=102");
                }
            }

            Label footer = (Label)FindControl("footer");
            if (footer != null)
            {
                footer.Text = "(c)2012 Sample Soft";
            }
        }

        protected void InitAccountInfo()
        {
            _session.Decode(Request.QueryString["p"]);
            if (!_session.IsValid)
            {
                Response.Redirect(GenerateAbsoluteUrl("Default.aspx"));
            }

            if (_session.IsSessionExpired)
            {
                Response.Redirect(GenerateAbsoluteUrl("Error.aspx") + "?code=1");
            }

            // ページタイプをページ毎に設定
            string s_pagetype = Request.QueryString["f"];
            if (s_pagetype != null)
            {
                int i_pagetype = 0;
                if (int.TryParse(s_pagetype, out i_pagetype))
                {
                    _session.PageType = (PageTypeEnum)i_pagetype;
                }
            }

            if (_session.PageType == PageTypeEnum.PageTypeEnumUnknown)
            {
                Response.Redirect(GenerateAbsoluteUrl("Error.aspx") + "?p=" + UrlDefaultParameter + "&code=3");
            }

            //検索文字列を_sessionに設定する。

            string s_find_type = Request.QueryString["g"];
            if (s_find_type != null)
            {
                int i_find_type = 0;
                if (int.TryParse(s_find_type, out i_find_type))
                {
                    _session.FindType = i_find_type;
                    if (i_find_type >= 2)
                    {
                        _session.FindText = DateTime.Today.ToString("yyyyMMdd");
                    }
                }
            }

            //ページ番号をクエリから取得する。
            string s_PageNo = Request.QueryString["pg"];
            if (s_PageNo != null)
            {
                int i_PageNo = 0;
                if (int.TryParse(s_PageNo, out i_PageNo))
                {
                    _session.PageNo = i_PageNo;
                }
            }

            _urlFullParameter = _session.Encode();
            _urlDefaultParameter = _session.EncodeDefault();
        }

        protected string GetUserMailServer(string userName)
        {
            // LDAPから情報を取得
            Service2010 service = new Service2010();
            service.Url = ApplicationUtility.GetServiceUrl(ApplicationUtility.GetMasterServer());
            _logger.LogInformation(service.Url);
            service.Initialize(ApplicationUtility.GetConfigDomain(),
                          ApplicationUtility.GetConfigDomainServer(),
                          _session.UserName,
                          _session.Password);
            LDAPAccountInfo ldapaccount = service.GetLdapAccountInfo(userName);
            return ldapaccount.MailboxServer;
        }

        protected void InitService(SessionParam session)
        {
            InitService(ApplicationUtility.GetMasterServer(), session.UserName );
        }

        protected void InitService(string  server, string userName)
        {
            try
            {
                _srv = new Service2010();

                _srv.Url = ApplicationUtility.GetServiceUrl(server);
                _logger.LogInformation(_srv.Url);

                _srv.Initialize(ApplicationUtility.GetConfigDomain(),
                               ApplicationUtility.GetConfigDomainServer(),
                               _session.UserName,
                               _session.Password);

                _srv.LoadSettings( userName );
            }
            catch (Exception ex)
            {
                _logger.LogError(ex);
                Response.Redirect(GenerateAbsoluteUrl("Error.aspx") + "?p=" + UrlDefaultParameter + "&code=2");
            }
        }

        protected string UrlFullParameter
        {
            get { return _urlFullParameter; }
        }

        protected string UrlDefaultParameter
        {
            get { return _urlDefaultParameter; }
        }

        protected string GetItemUrl(string url)
        {
            string[] l = url.Split('/');
            if (l.Length == 0)
            {
                return "";
            }
            return l[l.Length - 1];
        }
        
        protected string DecodeHref(string s)
        {
            s = s.Replace("%3C", "<");
            s = s.Replace("%3E", ">");
            s = s.Replace("%2A", "*");
            s = s.Replace("%22", "\"");
            s = s.Replace("%7C", "|");
            s = s.Replace("%3F", "?");
            s = s.Replace("%25", "%");
            s = s.Replace("_xF8FF_", "/");
            s = s.Replace("_xF8FE_", "\\");
            return s;
        }

        protected string EncodeHref(string s)
        {
            s = s.Replace("%", "%25");
            s = s.Replace("<", "%3C");
            s = s.Replace(">", "%3E");
            s = s.Replace("*", "%2A");
            s = s.Replace("\"", "%22");
            s = s.Replace("|", "%7C");
            s = s.Replace("?", "%3F");
            s = s.Replace("/", "_xF8FF_");
            s = s.Replace("\\", "_xF8FE_");
            return s;
        }
        protected Boolean IsValidUserName(string userName)
        {
            char[] charsInvalid = {'/','\\','[',']',':',';',
                                   '|','=',',','+',
                                   '*',
                                   '?','<','>','@'};
            int p = userName.IndexOfAny(charsInvalid);
            return p < 0;
        }


        protected string GetPageTypeValue(PageTypeEnum v)
        {
            return v.ToString("D");
        }

        protected string GetCalendarTypeValue(CalendarTypeEnum v)
        {
            return v.ToString("D");
        }

        protected  string GenerateAbsoluteUrl(string pageUrl)
        {
            string url = "";
            try
            {
                url = Request.Url.AbsoluteUri.Substring(0, Request.Url.AbsoluteUri.Length - Request.Url.PathAndQuery.Length + 1) + Request.Url.Segments[1] + pageUrl;
            }
            catch (Exception ex)
            {
                _logger.LogError("url error:" + ex.Message);
                url = pageUrl;
            }
            _logger.LogInformation("Redirect:" + url);
            return url;
        }

        protected int GetFormInt(string key)
        {
            int val = 0;
            int.TryParse(Request.Form[key], out val);
            return val;
        }

        protected uint GetFormUint(string key)
        {
            uint val = 0;
            uint.TryParse(Request.Form[key], out val);
            return val;
        }

        protected string GetFormString(string key)
        {
            string val = Request.Form[key];
            if (val != null) return val;
            return "";
        }

        protected bool GetFormBool(string key)
        {
            string val = Request.Form[key];
            if (val == "1") return true;
            return false;
        }

        protected int GetQueryInt(string key)
        {
            int val = 0;
            int.TryParse(Request.QueryString[key], out val);
            return val;
        }

        protected uint GetQueryUint(string key)
        {
            uint val = 0;
            uint.TryParse(Request.QueryString[key], out val);
            return val;
        }

        protected string GetQueryString(string key)
        {
            string val = Request.QueryString[key];
            if (val != null) return val;
            return "";
        }

        protected bool HasQueryValue(string key)
        {
            return Request.QueryString[key] != null;
        }

        protected string GetFormQueryString(string key)
        {
            string s = Request.Form[key];
            if (s == null) s = GetQueryString(key);
            return s;
        }

        protected int GetSessionInt(string key)
        {
            if (Session[key] == null)
            {
                return 0;
            }
            return (int)Session[key];
        }

        protected bool IsPosted()
        {
            return GetFormInt("upd") == 1;
        }

        protected string GenFooter(bool needMenu)
        {
            GetSessionInt(ApplicationUtility.AppSessionFontSize);

            StringBuilder sb = new StringBuilder();
            if (needMenu)
            {
                sb.Append("<div class=\"subnavi\">");
                sb.Append("<ul class=\"clearfix\">");
                sb.Append(string.Format("<li class=\"menu\"><a href=\"FindUser.aspx?p={0}&f={1}\">他ユーザー</a></li>", UrlDefaultParameter, GetPageTypeValue(PageTypeEnum.PageTypeEnumOtherCalendar)));
                sb.Append(string.Format("<li class=\"menu\"><a href=\"OofState.aspx?p={0}&f={1}\">不在設定</a></li>", UrlDefaultParameter, GetPageTypeValue(PageTypeEnum.PageTypeEnumOof)));
                sb.Append("<li class=\"menu\"><a href=\"Default.aspx\">ログイン</a></li>");
                sb.Append("</ul>");
                sb.Append("</div>");
            }

            sb.Append("<footer>");
            sb.Append("<div class=\"body\">");

            sb.Append(string.Format("<p>(C)2012 Sample Soft {0}</p>", _version));
            sb.Append("</div>");
            sb.Append("</footer>");
            return sb.ToString();
        }

        protected string GetQueryParamString()
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < Request.QueryString.Count; ++i)
            {
                if (i == 0)
                {
                    sb.Append("?");
                }
                else
                {
                    sb.Append("&");
                }
                sb.Append(Request.QueryString.AllKeys[i]);
                sb.Append("=");
                sb.Append(Request.QueryString[i]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// 年月プルダウン生成
        /// </summary>
        protected string GenYearMonthList(int year, int month)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("<select name=\"DDYearMonth\" class=\"large\">");

            DateTime d;

            DateTime today = System.DateTime.Today;

            d = new DateTime(today.Year, System.DateTime.Today.Month, 1);
            d = d.AddYears(-1);
            for (int i = 0; i < 24; ++i)
            {
                d = d.AddMonths(1);
                sb.Append(string.Format("<option value=\"{0}\"{1}>{2:0000}年{3:00}</option>",
                    d.Year * 100 + d.Month,
                    ((year == d.Year && month == d.Month) ? " selected" : ""),
                    d.Year,
                    d.Month));
            }
            sb.Append("</select>");
            return sb.ToString();
        }

        /// <summary>
        /// 日プルダウン生成
        /// </summary>
        protected string GenDayList(int day)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("<select name=\"DDDay\" class=\"large\">");

            for (int i = 1; i <= 31; ++i)
            {
                sb.Append(string.Format("<option value=\"{0}\"{1}>{0:00}</option>",
                    i, (i == day ? " selected" : "")));
            }

            sb.Append("</select>");
            return sb.ToString();
        }

        protected string getDefaultUserId()
        {
            return "";
        }

        protected string getDefaultPassword()
        {
            return "";
        }

        protected bool IsDebug()
        {
#if DEBUG
            return true;
#else
            return false;
#endif

        }
    }

    public class MailAddressItem
    {
        public string Name = "";
        public string EmailAddress = "";
        public MailAddressItem()
        {
        }
        public MailAddressItem(string name, string mailaddress)
        {
            Name = name;
            EmailAddress = mailaddress;
        }
        public void Normalize()
        {
            if (Name != null)
            {
                Name = Name.Replace("\0", "");
            }
            else
            {
                Name = "";
            }
            if (EmailAddress != null)
            {
                EmailAddress = EmailAddress.Replace("\0", "");
            }
            else
            {
                EmailAddress = "";
            }
        }
    }
    /// <summary>
    /// 添付ファイル受け渡し用
    /// </summary>
    public class MailAttachmentItem
    {
        public string FileName = "";
        public int FileSize = 0;
        public byte[] FileBody = null;
        public void Normalize()
        {
            this.FileName = this.FileName.Replace("\0", "");
        }
    }
    /// <summary>
    /// 封書形式受け取りメール
    /// </summary>
    public class EnvelopeItem
    {
        public string UniqueID = "";
        public Boolean HasAttachment = false;
        public Boolean HasRead = false;
        public Boolean IsRmsMessage = false;
        public Boolean IsCalendarMessage = false;
        public MailAddressItem From = new MailAddressItem();
        public string Subject = "";
        public DateTime ReceivedDate = new System.DateTime();
        public string OutlookMessageClass = "";
        public void Normalize()
        {
            this.UniqueID = this.UniqueID.Replace("\0", "");
            this.Subject = this.Subject.Replace("\0", "");
            this.OutlookMessageClass = this.OutlookMessageClass.Replace("\0", "");
            this.From.Normalize();
        }
    }
    /// <summary>
    /// 受信メール
    /// </summary>
    public class MessageItem
    {
        public string UniqueID = "";
        public Boolean HasAttachment = false;
        public Boolean HasRead = false;
        public Boolean IsRmsMessage = false;
        public Boolean IsCalendarMessage = false;
        public Boolean AlldayEvent = false;
        public Boolean Private = false;
        public MailAddressItem From = new MailAddressItem();
        public MailAddressItem[] To = new MailAddressItem[0];
        public MailAddressItem[] Cc = new MailAddressItem[0];
        public MailAddressItem[] Bcc = new MailAddressItem[0];
        public MailAttachmentItem[] Attachments = new MailAttachmentItem[0];
        public string Subject = "";
        public string TextBody = "";
        public DateTime ReceivedDate = new System.DateTime();
        public string OutlookMessageClass = "";
        public string Location = "";
        public DateTime StartTime = DateTime.MinValue;
        public DateTime EndTime = DateTime.MinValue;
    }

    /// <summary>
    /// AD情報
    /// </summary>
    public class LDAPAccountInfo
    {
        public string UserName = "";
        public string FullName = "";
        public string EmailAddress = "";
        public string MailboxServer = "";
        public void Normalize()
        {
            this.UserName = this.UserName.Replace("\0", "");
            this.FullName = this.FullName.Replace("\0", "");
            this.EmailAddress = this.EmailAddress.Replace("\0", "");
            this.MailboxServer = this.MailboxServer.Replace("\0", "");
        }
    }
    /// <summary>
    /// 連絡先情報
    /// </summary>
    public class ContactItem
    {
        public string UniqueID = "";
        public string FolderName = "";
        public string LastName = "";
        public string FirstName = "";
        public string CompanyName = "";
        public string Department = "";
        public string Title = "";
        public string Phone1 = "";
        public string EmailAddress = "";
        public void Normalize()
        {
            this.UniqueID = this.UniqueID.Replace("\0", "");
            this.FolderName = this.FolderName.Replace("\0", "");
            this.LastName = this.LastName.Replace("\0", "");
            this.FirstName = this.FirstName.Replace("\0", "");
            this.CompanyName = this.CompanyName.Replace("\0", "");
            this.Department = this.Department.Replace("\0", "");
            this.Title = this.Title.Replace("\0", "");
            this.Phone1 = this.Phone1.Replace("\0", "");
            this.EmailAddress = this.EmailAddress.Replace("\0", "");
        }
    }
    /// <summary>
    /// 予定情報
    /// </summary>
    public class AppointmentItem
    {
        public string UniqueID = "";
        public DateTime StartTime = DateTime.MinValue;
        public DateTime EndTime = DateTime.MinValue;
        public bool AlldayEvent = false;
        public string Subject = "";
        public string Description = "";
        public bool Private = false;
        public void Normalize()
        {
            this.UniqueID = this.UniqueID.Replace("\0", "");
            this.Subject = this.Subject.Replace("\0", "");
            this.Description = this.Description.Replace("\0", "");
        }
    }
    /// <summary>
    /// タスク情報
    /// </summary>
    public class TaskItem
    {
        public string UniqueID = "";
        public int Status = 0;
        public DateTime StartDate = DateTime.MinValue;
        public DateTime LimitDate = DateTime.MinValue;
        public double Progress = 0;
        public string Subject = "";
        public string Description = "";
        public void Normalize()
        {
            this.UniqueID = this.UniqueID.Replace("\0", "");
            this.Subject = this.Subject.Replace("\0", "");
            this.Description = this.Description.Replace("\0", "");
        }
    }
    public class NoteItem
    {
        public string UniqueID = "";
        public string Subject = "";
        public string Description = "";
        public DateTime Updated = DateTime.MinValue;
        public void Normalize()
        {
            this.UniqueID = this.UniqueID.Replace("\0", "");
            this.Subject = this.Subject.Replace("\0", "");
            this.Description = this.Description.Replace("\0", "");
        }
    }
}
