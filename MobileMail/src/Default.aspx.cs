/*
 * Renders the mobile login form and, when a login command is posted, checks the credentials
 * against the master server before opening a session. Page_Load either runs login or pre-fills a
 * default user ID, then builds the page from three fragments with any error message shown above
 * the form. login first fetches the LDAP record with the user's own credentials. It then runs
 * LoginCheck on a second service object and requires the shared licence to accept the account's
 * e-mail address. Only then does it store the user name, password and mailbox server in the
 * session and redirect to the first page.
 */
using System;
using System.Text;
using ZenreTix.MobileMail;

public partial class Default : ZenreTix.MobileMail.PageBaseS
{
  protected void Page_Init(object sender, EventArgs e)
  {
    base.Page_Init(sender, e);
  }

  /// <summary>
  /// The LDAP lookup runs with the caller's name and password against the master server, so a null
  /// result is what login treats as an unknown user or bad credentials.
  /// </summary>
  protected LDAPAccountInfo GetMasterLdapInfo(string name, string password)
  {
    Service2010 service = new Service2010();
    service.Url = ApplicationUtility.GetServiceUrl(ApplicationUtility.GetMasterServer());
    _logger.LogInformation(service.Url);
    service.Initialize(ApplicationUtility.GetConfigDomain(), ApplicationUtility.GetConfigDomainServer(), name, password);
    return service.GetLdapAccountInfo(name);
  }
 
  protected void login(out string errorMessage)
  {
    string name;
    string password;

    errorMessage = "";
    name = GetFormString("id");
    password = GetFormString("pass");

    // An invalid name never reaches the directory, and the form is rendered again with this
    // message.
    if (!IsValidUserName(name))
    {
      errorMessage = "<div class=\"errmsg\">正しいユーザー名を入力してください。</div>";
      return;
    }

    LDAPAccountInfo infoMaster = GetMasterLdapInfo(name, password);

    // A record from LDAP is not enough: a failed LoginCheck clears infoMaster, so both kinds of
    // failure end in the same error below.
    if (infoMaster != null)
    {
      Service2010 service = new Service2010();
      
      service.Url = ApplicationUtility.GetServiceUrl(ApplicationUtility.GetMasterServer());
      _logger.LogInformation(service.Url);
      service.Initialize(ApplicationUtility.GetConfigDomain(), ApplicationUtility.GetConfigDomainServer(), name, password);
      service.LoadSettings(name);
      if (!service.LoginCheck(ApplicationUtility.GetConfigDomain(), ApplicationUtility.GetConfigDomainServer(), name, password))
      {
        infoMaster = null;
      }
    }

    if (infoMaster == null)
    {
      errorMessage = "<div class=\"errmsg\">入力したユーザー名、またはパスワードが間違っています。</div>";
      return;
    }

    bool check_result = false;

    // The licence check compares a lowercased, trimmed address, so case or surrounding spaces in
    // the directory value do not change the result.
    string s = infoMaster.EmailAddress.ToLower().Trim();

    // The License object lives in application state shared by all requests, so the check runs
    // under the application lock.
    Application.Lock();
    License li = (License)Application["LicenseInfo"];
    check_result = li.CheckAccount(s);
    Application.UnLock();

    if (!check_result)
    {
      // Response.Redirect with one argument ends the request here, so a rejected account never
      // gets its session values set.
      Response.Redirect(GenerateAbsoluteUrl("Error.aspx") + "?code=100");
    }

    //設定項目：ログイン後の最初に表示するページ
    string firstPageUrl = ApplicationUtility.GetConfigFirstPageUrl();

    // An empty setting falls back to the inbox page.
    if (firstPageUrl == string.Empty)
    {
      firstPageUrl = "Inbox.aspx";
    }

    _session.UserName = name;
    _session.Password = password;
    _session.MailBoxServer = infoMaster.MailboxServer;

    // The first page opens in unread-inbox mode, passed as the session-encoded p parameter.
    Response.Redirect(GenerateAbsoluteUrl(firstPageUrl) + "?p=" + _session.EncodePageType(PageTypeEnum.PageTypeEnumUnreadInbox));
  }

  protected void Page_Load(object sender, EventArgs e)
  {
    string userId;
    string errorMessage;

    userId = "";
    errorMessage = "";

    if (IsPosted())
    {
      userId = GetFormString("id");
      GetFormString("pass");
 
      if (GetFormInt("cmd") == CMD_LOGIN)
      {
        login(out errorMessage);
      }
    }
    else
    {
      // On a plain GET the ID field is pre-filled from the default user ID.
      userId = getDefaultUserId();
    }

    LiteralArchive.Text = GenArchive(userId, errorMessage);
    LiteralCommand.Text = GenCommand();

    LiteralFooter.Text = GenFooter();
  }

  protected string GenArchive(string userId, string errorMessage)
  {
    StringBuilder str = new StringBuilder();

    str.Append("<div class=\"page\">");

    str.Append("<p style=\"text-align:center\"><img src=\"Images/mobilelogin.jpg\" style=\"width:100%\"></p>");

    License li = (License)Application["LicenseInfo"];
    string s = ApplicationUtility.GetConfigTitle();
    // An evaluation licence replaces the configured title with a fixed label.
    if (li.IsEval)
    {
      s = "フリー版";
    }

    if (s != string.Empty)
    {
      str.Append(string.Format("<div>{0}</div><hr>", Server.HtmlEncode(s)));
    }

    s = li.GetBannerText();
    if (s != string.Empty)
    {
      // The text is HTML-encoded before newlines become BR tags, so line breaks survive while any
      // other markup is escaped.
      str.Append(string.Format("<div style=\"color:blue\">{0}</div><hr>", Server.HtmlEncode(s).Replace("\n", "<BR>")));
    }

    if (errorMessage != string.Empty)
    {
      // errorMessage is appended as-is because login builds it as a ready-made div.
      str.Append(errorMessage);
    }

    str.Append("<dl>");

    str.Append("<dt>ID</dt>");
    str.Append("<dd>");
    str.Append(string.Format("<input name=\"id\" type=\"text\" size=\"20\" placeholder=\"ユーザーID\" value=\"{0}\">", Server.HtmlEncode(userId)));
    str.Append("</dd>");
    str.Append("<dt>パスワード</dt>");
    str.Append(string.Format("<dd><input name=\"pass\" type=\"password\" size=\"20\" placeholder=\"パスワード\" value=\"{0}\"></dd>", getDefaultPassword()));
    str.Append("<dt>&nbsp;</dt>");
    str.Append("</dl>");

    return str.ToString();
  }
    

  protected string GenCommand()
  {
    StringBuilder str = new StringBuilder();

    str.Append("<br />");
    str.Append("<div class=\"loginBtn\"><a href=\"javascript:onLogin()\">ログイン</a></div>");
    str.Append("</div>");
    str.Append("<hr />");

    // In debug mode the encoded user agent string is shown under the login button.
    if (IsDebug())
    {
      str.Append(Server.HtmlEncode(Request.ServerVariables["HTTP_USER_AGENT"]));
      str.Append("<hr />");
    }

    return str.ToString();
  }

  protected string GenFooter()
  {
    StringBuilder str = new StringBuilder();

    // The session font size is written to a hidden field so it is posted back with the form.
    int sz = GetSessionInt(ApplicationUtility.AppSessionFontSize);

    str.Append("<footer>");
    str.Append("<div class=\"body\">");
    str.Append(string.Format("<p>(C)2012 Smart Biz {0}</p>", _version));
    str.Append("</div>");
    str.Append("</footer>");

    str.Append(string.Format("<input type=\"hidden\" name=\"FontSize\" value=\"{0}\">", sz));

    return str.ToString();
  }
}
