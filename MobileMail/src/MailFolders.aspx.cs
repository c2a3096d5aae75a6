/*
 * Lists the user's mailbox folders as links and adds a navigation bar to the other sections.
 * Page_Init sets up the account and the service object _srv from the session before Page_Load
 * runs, because GenArchive asks _srv for the folders. Page_Unload then drops _srv once the page is
 * done. Each piece of generated markup goes into one of the Literal fields, which the page class
 * fills in when it builds the control tree.
 */
using System;
using System.Text;
using System.Web.SessionState;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ZenreTix.MobileMail;

public class MailFolders : PageBaseS, IRequiresSessionState
{
    /// <summary>
    /// Assigned by the control-tree builders of the page class, which run before Page_Init, so
    /// these fields are non-null by the time Page_Load runs.
    /// </summary>
    protected HtmlHead Head1;
    protected Literal LiteralHeader;
    protected Literal LiteralNavigator;
    protected Literal LiteralError;
    protected Literal LiteralArchive;
    protected Literal LiteralCommand;
    protected Literal LiteralFooter;

    protected void Page_Init(object sender, EventArgs e)
    {
        // Base initialisation comes first, and InitAccountInfo runs before InitService, which
        // takes _session.
        base.Page_Init(sender, e);
        InitAccountInfo();
        InitService(_session);
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        LiteralHeader.Text = GenHeader();
        LiteralNavigator.Text = GenNavigator();
        // Each call writes its own Literal, so the order of these calls does not change the
        // rendered order, which the control tree fixes.
        LiteralFooter.Text = GenFooter(true);
        LiteralArchive.Text = GenArchive();
    }

    protected void Page_Unload(object sender, EventArgs e)
    {
        // Releases the service reference after the page has run.
        _srv = null;
    }

    protected string GenHeader()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("<header>");
        sb.Append("<div class=\"body\">");
        sb.Append("<div class=\"title\">メールボックス</div>");
        sb.Append("</div>");
        sb.Append("</header>");
        return sb.ToString();
    }

    /// <summary>
    /// Builds the bar of icon links: a blank placeholder button, a separator, then mail, calendar,
    /// tasks, contacts and notes. Each link carries the default URL parameter and, except for the
    /// calendar link, the page-type value of its section.
    /// </summary>
    protected string GenNavigator()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("<nav>");
        sb.Append("<div class=\"body\">");
        sb.Append("<div class=\"button\">");
        sb.Append("<img src=\"images/EmptyButton.gif\" width=\"42\" height=\"42\" /><div></div>");
        sb.Append("</div>");
        sb.Append("<div class=\"button\">");
        sb.Append("<img src=\"Images/hsep.gif\">");
        sb.Append("</div>");
        sb.Append("<div class=\"button\">");
        sb.Append(string.Format("<a href=\"Inbox.aspx?p={0}&f={1}\">", UrlDefaultParameter, GetPageTypeValue(PageTypeEnum.PageTypeEnumUnreadInbox)));
        sb.Append("<img src=\"images/EmailButton.jpg\" width=\"42\" height=\"42\" /><div>メール</div>");
        sb.Append("</a>");
        sb.Append("</div>");
        sb.Append("<div class=\"button\">");
        // The calendar link instead carries a single parameter: the configured default calendar
        // and today's date, encoded through the session.
        sb.Append(string.Format("<a href=\"Calendar.aspx?p={0}\">", _session.EncodeDateFind(ApplicationUtility.GetConfigCalendarDefault(), DateTime.Today)));
        sb.Append("<img src=\"images/DiaryButton.jpg\" width=\"42\" height=\"42\" /><div>予定</div>");
        sb.Append("</a>");
        sb.Append("</div>");
        sb.Append("<div class=\"button\">");
        sb.Append(string.Format("<a href=\"Tasks.aspx?p={0}&f={1}\">", UrlDefaultParameter, GetPageTypeValue(PageTypeEnum.PageTypeEnumTasks)));
        sb.Append("<img src=\"images/btn-todo-passive.gif\" width=\"42\" height=\"42\" /><div>仕事</div>");
        sb.Append("</a>");
        sb.Append("</div>");
        sb.Append("<div class=\"button\">");
        sb.Append(string.Format("<a href=\"Contacts.aspx?p={0}&f={1}\">", UrlDefaultParameter, GetPageTypeValue(PageTypeEnum.PageTypeEnumContacts)));
        sb.Append("<img src=\"images/CompanyButton.jpg\" width=\"42\" height=\"42\" /><div>連絡先</div>");
        sb.Append("</a>");
        sb.Append("</div>");
        sb.Append("<div class=\"button\">");
        sb.Append(string.Format("<a href=\"Notes.aspx?p={0}&f={1}\">", UrlDefaultParameter, GetPageTypeValue(PageTypeEnum.PageTypeEnumNotes)));
        sb.Append("<img src=\"images/btn-note-passive.png\" width=\"42\" height=\"42\" /><div>メモ</div>");
        sb.Append("</a>");
        sb.Append("</div>");
        sb.Append("</div>");
        sb.Append("</nav>");
        return sb.ToString();
    }

    /// <summary>
    /// Writes one link per folder returned by _srv, and an empty array yields only the
    /// &lt;list&gt;&lt;/list&gt; pair. The folder name is HTML-encoded for display, while the link
    /// carries the folder's UniqueID encoded by the session, so Inbox.aspx receives the ID rather
    /// than the name.
    /// </summary>
    protected string GenArchive()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("<list>");
        string name = "";
        FolderItem[] folders = _srv.GetMailboxFolders();
        foreach (FolderItem folder in folders)
        {
            name = Server.HtmlEncode(folder.Name);
            sb.Append(string.Format("<a href=\"Inbox.aspx?p={0}\">", _session.EncodeFolderName(folder.UniqueID)));
            sb.Append("<div class=\"body\">");
            sb.Append(string.Format("<div class=\"main dblr\">{0}</div>", name));
            sb.Append("<div class=\"navi\">&gt;</div>");
            sb.Append("</div>");
            sb.Append("</a>");
        }
        sb.Append("</list>");
        return sb.ToString();
    }

    protected string GenCommand()
    {
        StringBuilder sb = new StringBuilder();
        return sb.ToString();
    }
}
