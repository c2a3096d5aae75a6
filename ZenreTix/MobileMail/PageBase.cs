/*
 * Base class for pages: each instance builds a logger and a page size, and every page init except
 * the error page checks the license held in application state. InitAccountInfo turns the encrypted
 * p query value, plus the f, g and pg overrides, into _session and two re-encoded URL tokens.
 * InitService then builds _srv with the credentials from _session, so InitAccountInfo has to run
 * first. Failed checks go through Response.Redirect to Error.aspx with a numeric code in a URL
 * built by GenerateAbsoluteUrl.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace ZenreTix.MobileMail {
    public class PageBase : System.Web.UI.Page {
        public const int CurrentVersion = 1000;

        /// <summary>
        /// Only InitService assigns _srv.
        /// </summary>
        protected Service2010 _srv;
        protected Logger _logger = null;
        /// <summary>
        /// _session starts empty and is filled by InitAccountInfo from the p query value.
        /// </summary>
        protected SessionParam _session = new SessionParam();
        /// <summary>
        /// Both tokens stay empty strings until InitAccountInfo reaches its end.
        /// </summary>
        protected string _urlFullParameter = "";
        protected string _urlDefaultParameter = "";
        protected int _pageSize = 10;

        /// <summary>
        /// Config is read for each page instance. GetConfigPageSize already returns 10 for a
        /// missing entry, so the field's initial 10 is replaced either by the configured value or
        /// by the same fallback.
        /// </summary>
        public PageBase() {
            string logFolder = ApplicationUtility.GetConfigLogFolder();
            _logger = new Logger("PocketEx", logFolder);
            _pageSize = ApplicationUtility.GetConfigPageSize();
        }

        /// <summary>
        /// Init the pages of the application. 
        /// Check the license information
        /// </summary>
        protected void Page_Init(object sender, EventArgs e) {

            _logger.LogInformation(this.AppRelativeVirtualPath + "\t" + Request.UserHostAddress);
            // Check license is out of date
            if (!Request.Path.ToLower().EndsWith("/error.aspx")) {
                License license = (License)Application["LicenseInfo"];
                // Response.Redirect ends the request, so IsExpired is reached only when a license
                // object exists.
                if (license == null) {
                    Response.Redirect(GenerateAbsoluteUrl("Error.aspx") + "?code=101");
                }
                if (license.IsExpired()) {
                    Response.Redirect(GenerateAbsoluteUrl("Error.aspx") + "?code=102");
                }
            }

            //the copy right information
            Label lblFooter = (Label)this.FindControl("footer");
            // Only a page where FindControl finds a Label named footer gets the notice text.
            if (lblFooter != null) {
                lblFooter.Text = "(c)2012 ZenreTix K.K.";
            }
        }

        /// <summary>
        /// Each redirect below ends the request, so a check runs only when the earlier ones have
        /// passed: an invalid token goes to Default.aspx, an expired session to code 1, and an
        /// unknown page type to code 3.
        /// </summary>
        protected void InitAccountInfo() {
            // The return value of Decode is not used; validity is judged by IsValid, which checks
            // only that the user name is not empty.
            _session.Decode(Request.QueryString["p"]);
            if (!_session.IsValid) {
                Response.Redirect(GenerateAbsoluteUrl("Default.aspx"));
            }
            if (_session.IsSessionExpired) {
                Response.Redirect(GenerateAbsoluteUrl("Error.aspx") + "?code=1");
            }

            // f overrides the page type taken from the token. A non-numeric f is ignored, and any
            // integer is cast to the enum.
            string pagetype = Request.QueryString["f"];
            if (pagetype != null) {
                int pagetypevalue = 0;
                if (int.TryParse(pagetype, out pagetypevalue)) {
                    _session.PageType = (PageTypeEnum)pagetypevalue;
                }
            }
            if (_session.PageType == PageTypeEnum.PageTypeEnumUnknown) {
                Response.Redirect(GenerateAbsoluteUrl("Error.aspx") + "?p=" + UrlDefaultParameter + "&code=3");
            }

            string finddatatype = Request.QueryString["g"];
            if (finddatatype != null) {
                int finddatavalue = 0;
                if (int.TryParse(finddatatype, out finddatavalue)) {
                    _session.FindType = finddatavalue;
                    // Find types 2 and above replace the find text with today's date as yyyyMMdd,
                    // the same format EncodeDateFind writes.
                    if (finddatavalue >= 2) {
                        _session.FindText = DateTime.Today.ToString("yyyyMMdd");
                    }
                }
            }

            string pageno = Request.QueryString["pg"];
            if (pageno != null) {
                int pagenovalue = 0;
                if (int.TryParse(pageno, out pagenovalue)) {
                    _session.PageNo = pagenovalue;
                }
            }

            // Encoding again after the overrides carries f, g and pg into later links. The default
            // token drops the item, folder, other user, page number and find fields.
            _urlFullParameter = _session.Encode();
            _urlDefaultParameter = _session.EncodeDefault();
        }

        /// <summary>
        /// Uses its own service instance against the master server rather than _srv, logs in with
        /// the session credentials, and returns the mailbox server from the LDAP entry of the given
        /// user name; any exception reaches the caller.
        /// </summary>
        protected string GetUserMailServer(string userName) {
            Service2010 iService = new Service2010();
            iService.Url = ApplicationUtility.GetServiceUrl(ApplicationUtility.GetMasterServer());
            _logger.LogInformation(iService.Url);
            iService.Initialize(
                ApplicationUtility.GetConfigDomain(),
                ApplicationUtility.GetConfigDomainServer(),
                _session.UserName,
                _session.Password);
            LDAPAccountInfo account = iService.GetLdapAccountInfo(userName);
            return account.MailboxServer;
        }

        /// <summary>
        /// The passed session supplies only the user name given to LoadSettings; the login
        /// credentials still come from _session in the overload below.
        /// </summary>
        protected void InitService(SessionParam session) {
            InitService(ApplicationUtility.GetMasterServer(), session.UserName);
        }

        /// <summary>
        /// Any exception while creating the service, logging in or loading settings is logged and
        /// redirects to error code 2, leaving _srv in whatever state it had reached.
        /// </summary>
        protected void InitService(string server, string userName) {
            try {

                this._srv = new Service2010();
                this._srv.Url = ApplicationUtility.GetServiceUrl(server);
                this._logger.LogInformation(this._srv.Url);
                this._srv.Initialize(
                    ApplicationUtility.GetConfigDomain(),
                    ApplicationUtility.GetConfigDomainServer(),
                    this._session.UserName,
                    this._session.Password);
                this._srv.LoadSettings(userName);

            }
            catch (Exception ex) {
                _logger.LogError(ex);
                Response.Redirect(GenerateAbsoluteUrl("Error.aspx") + "?p=" + UrlDefaultParameter + "&code=2");
            }
        }

        protected string UrlFullParameter {
            get {
                return _urlFullParameter;
            }
        }

        protected string UrlDefaultParameter {
            get {
                return _urlDefaultParameter;
            }
        }

        /// <summary>
        /// Returns the text after the last slash: a/b/c.eml gives c.eml, text without a slash comes
        /// back whole, and a trailing slash gives an empty string.
        /// </summary>
        protected string GetItemUrl(
            string url
            ) {
            string[] list = url.Split('/');
            if (list.Length == 0) {
                return "";
            }
            return list[list.Length - 1];
        }

        /// <summary>
        /// %25 is decoded last. Decoding it first would turn %253C into %3C and then into &lt;,
        /// while this order yields the literal %3C that was encoded.
        /// </summary>
        protected string DecodeHref(string s) {
            return s.Replace("%3C", "<")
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
        /// % is escaped first so that the %xx sequences added by the later replacements are not
        /// escaped again; for example a%&lt; becomes a%25%3C.
        /// </summary>
        protected string EncodeHref(string s) {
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
        /// Returns true when none of the listed characters appears, so an empty name passes; a null
        /// name throws.
        /// </summary>
        protected bool IsValidUserName(string userName) {
            char[] invalidChar = { 
				 '/',
				 '\\',
				 '[',
				 ']',
				 ':',
				 ';',
				 '|',
				 '=',
				 ',',
				 '+',
				 '*',
				 '?',
				 '<',
				 '>',
				 '@'
			};
            int nIndex = userName.IndexOfAny(invalidChar);
            return (nIndex < 0);
        }

        protected string GetPageTypeValue(PageTypeEnum v) {
            return ((int)v).ToString();
        }

        protected string GetCalendarTypeValue(CalendarTypeEnum v) {
            return ((int)v).ToString();
        }

        /// <summary>
        /// Keeps the scheme, host, port and the following slash, adds the first path segment, then
        /// appends pageUrl, so a request for /mobile/List.aspx?p=x turns Error.aspx into
        /// /mobile/Error.aspx on the same host. A root-only path makes Segments[1] throw, and the
        /// relative pageUrl is used instead.
        /// </summary>
        protected string GenerateAbsoluteUrl(String pageUrl) {
            string absoluteUrl = "";

            try {
                absoluteUrl = Request.Url.AbsoluteUri.Substring(0,
                Request.Url.AbsoluteUri.Length - Request.Url.PathAndQuery.Length + 1
                ) + Request.Url.Segments[1] + pageUrl;
            }
            catch (Exception ex) {
                _logger.LogError("url error:" + ex.Message);

                absoluteUrl = pageUrl;
            }

            _logger.LogInformation("Redirect:" + absoluteUrl);

            return absoluteUrl;
        }
    }
}
