/*
 * Shows the details of one task, chosen by the session's UniqueId, as a mobile HTML page.
 * Page_Init sends the user back to the task list when nothing is selected, and otherwise binds the
 * service. Page_Load then fills the header, a global navigation bar, the task fields and the
 * footer, and adds an edit command only when editing is not disabled in the application settings.
 * Unset dates are shown as "なし", and a task that cannot be read is logged and replaced by an error
 * block.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using ZenreTix.MobileMail;

public class Task : ZenreTix.MobileMail.PageBaseS, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Control fields bound to the .aspx markup; the literals receive raw HTML from the Gen*
    /// methods.
    /// </summary>
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.WebControls.Literal LiteralHeader;
    protected System.Web.UI.WebControls.Literal LiteralNavigator;
    protected System.Web.UI.WebControls.Literal LiteralError;
    protected System.Web.UI.WebControls.Literal LiteralArchive;
    protected System.Web.UI.WebControls.Literal LiteralCommand;
    protected System.Web.UI.WebControls.Literal LiteralFooter;

    protected System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return (System.Web.Profile.DefaultProfile)Context.Profile;
        }
    }
    protected ASP.global_asax ApplicationInstance
    {
        get
        {
            return (ASP.global_asax)Context.ApplicationInstance;
        }
    }

    protected void Page_Init(object sender, System.EventArgs e)
    {
        // The base init and the account info are loaded before _session is read below.
        base.Page_Init(sender, e);

        base.InitAccountInfo();

        // Without a selected task the list page is shown instead; the redirect ends the response,
        // so InitService runs only when an id exists.
        if (_session.UniqueId == string.Empty)
        {
            Response.Redirect(GenerateAbsoluteUrl("Tasks.aspx") + "?p=" + UrlDefaultParameter);
        }
        base.InitService(_session);

    }

    protected void Page_Load(object sender, System.EventArgs e)
    {
        LiteralHeader.Text = GenHeader();
        LiteralNavigator.Text = GenNavigator();
        LiteralArchive.Text = GenArchive();
        // The edit link is left out when the application disables task editing.
        if (!ApplicationUtility.GetDisableEditTaskFlag())
        {
            LiteralCommand.Text = GenCommand();
        }

        LiteralFooter.Text = GenFooter(true);
    }

    /// <summary>
    /// Title bar with a fixed title and a back link to the task list that carries the full
    /// parameters.
    /// </summary>
    protected string GenHeader()
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();

        sb.Append("<header>");

        sb.Append("<div class=\"body\">");
        sb.Append("<div class=\"title\">仕事詳細</div>");
        sb.Append("<div class=\"button\">");
        sb.Append("<div class=\"btnHeadCmd\">");
        sb.Append(string.Format("<p class=\"btn\"><a href=\"Tasks.aspx?p={0}\">　戻る　</a></p>", UrlFullParameter));
        sb.Append("</div>");
        sb.Append("</div>");
        sb.Append("</div>");

        sb.Append("</header>");

        return sb.ToString();
    }

    /// <summary>
    /// Builds the global navigation: an empty first slot and a separator, then links to the unread
    /// inbox, calendar, tasks, contacts and notes. The list pages get the default parameters plus
    /// their page type in f. The calendar link instead gets a parameter that the session encodes
    /// from the configured default calendar view and today's date.
    /// </summary>
    protected string GenNavigator()
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();

        sb.Append("<nav>");

        sb.Append("<div class=\"body\">");

        sb.Append("<div class=\"button\">");
        sb.Append("<img src=\"images/EmptyButton.gif\" width=\"42\" height=\"42\" /><div></div>");
        sb.Append("</div>");
        sb.Append("<div class=\"button\">");
        sb.Append("<img src=\"Images/hsep.gif\">");
        sb.Append("</div>");
        sb.Append("<div class=\"button\">");
        sb.Append(string.Format("<a href=\"Inbox.aspx?p={0}&f={1}\">", UrlDefaultParameter, GetPageTypeValue(ZenreTix.MobileMail.PageTypeEnum.PageTypeEnumUnreadInbox)));
        sb.Append("<img src=\"images/EmailButton.jpg\" width=\"42\" height=\"42\" /><div>メール</div>");
        sb.Append("</a>");
        sb.Append("</div>");
        sb.Append("<div class=\"button\">");
        sb.Append(string.Format("<a href=\"Calendar.aspx?p={0}\">", _session.EncodeDateFind(ApplicationUtility.GetConfigCalendarDefault(), DateTime.Today)));
        sb.Append("<img src=\"images/DiaryButton.jpg\" width=\"42\" height=\"42\" /><div>予定</div>");
        sb.Append("</a>");
        sb.Append("</div>");
        sb.Append("<div class=\"button\">");
        sb.Append(string.Format("<a href=\"Tasks.aspx?p={0}&f={1}\">", UrlDefaultParameter, GetPageTypeValue(ZenreTix.MobileMail.PageTypeEnum.PageTypeEnumTasks)));
        sb.Append("<img src=\"images/btn-todo-passive.gif\" width=\"42\" height=\"42\" /><div>仕事</div>");
        sb.Append("</a>");
        sb.Append("</div>");
        sb.Append("<div class=\"button\">");
        sb.Append(string.Format("<a href=\"Contacts.aspx?p={0}&f={1}\">", UrlDefaultParameter, GetPageTypeValue(ZenreTix.MobileMail.PageTypeEnum.PageTypeEnumContacts)));
        sb.Append("<img src=\"images/CompanyButton.jpg\" width=\"42\" height=\"42\" /><div>連絡先</div>");
        sb.Append("</a>");
        sb.Append("</div>");
        sb.Append("<div class=\"button\">");
        sb.Append(string.Format("<a href=\"Notes.aspx?p={0}&f={1}\">", UrlDefaultParameter, GetPageTypeValue(ZenreTix.MobileMail.PageTypeEnum.PageTypeEnumNotes)));
        sb.Append("<img src=\"images/btn-note-passive.png\" width=\"42\" height=\"42\" /><div>メモ</div>");
        sb.Append("</a>");
        sb.Append("</div>");

        sb.Append("</div>");

        sb.Append("</nav>");

        return sb.ToString();
    }

    protected string GenArchive()
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();

        sb.Append("<archive>");

        sb.Append("<div class=\"body\">");

        // Reads the task from the service by the session's id alone, without a folder.
        TaskItem task = _srv.GetTask(_session.UniqueId);
        if (task != null)
        {
            // 開始日が設定されていなければ「なし」とする
            string startDate = "なし";
            // DateTime.MinValue marks an unset date, and the same rule applies to the limit date
            // below.
            if (task.StartDate != DateTime.MinValue)
            {
                startDate = task.StartDate.ToShortDateString();
            }

            // 日時が設定されていなければ「なし」とする
            string limitDate = "なし";
            if (task.LimitDate != DateTime.MinValue)
            {
                limitDate = task.LimitDate.ToShortDateString();
            }

            sb.Append("<div class=\"frow\">");
            sb.Append("<div class=\"label\">件名:</div>");
            sb.Append(string.Format("<div class=\"label\">{0}</div>", Server.HtmlEncode(task.Subject)));
            sb.Append("</div>");
            sb.Append("<div class=\"frow\">");
            sb.Append("<div class=\"label\">期限:</div>");
            sb.Append(string.Format("<div class=\"label\">{0}</div>", Server.HtmlEncode(limitDate)));
            sb.Append("</div>");
            sb.Append("<div class=\"frow\">");
            sb.Append("<div class=\"label\">開始日:</div>");
            sb.Append(string.Format("<div class=\"label\">{0}</div>", Server.HtmlEncode(startDate)));
            sb.Append("</div>");
            sb.Append("<div class=\"frow\">");
            sb.Append("<div class=\"label\">進捗:</div>");
            // Progress is a fraction, so 0.25 is shown as "(25%)" after the status text; the
            // status is not HTML-encoded because it is one of the fixed labels from
            // GetTaskStatusText.
            sb.Append(string.Format("<div class=\"label\">{0}({1}%)</div>", GetTaskStatusText(task.Status), task.Progress * 100.0));
            sb.Append("</div>");

            // 本文
            string body = Server.HtmlEncode(task.Description).Replace("\n", "<BR>");
            sb.Append("<div class=\"row\">");
            // The description is HTML-encoded before its '\n' become <BR>, so the inserted breaks
            // are the only markup in the text.
            sb.Append(string.Format("<div class=\"text\">{0}</div>", body));
            sb.Append("</div>");
        }
        else
        {
            sb.Append("<div class=\"err\">仕事情報を正しく取得できませんでした。</div>");
            // The id is written with the error so that the failing item can be traced in the log.
            _logger.LogError("仕事情報を正しく取得できませんでした。" + _session.UniqueId);
        }

        sb.Append("</div>");
        sb.Append("</archive>");
        return sb.ToString();
    }

    /// <summary>
    /// Command strip with a single edit link to EditTask.aspx that carries the full parameters.
    /// </summary>
    protected string GenCommand()
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();

        sb.Append("<cmd>");

        sb.Append("<div class=\"body\">");

        sb.Append("<div class=\"button\">");
        sb.Append("<div class=\"buttonCmd\">");
        sb.Append(string.Format("<p class=\"btn\"><a href=\"EditTask.aspx?p={0}\">編集</a></p>", UrlFullParameter));
        sb.Append("</div>");
        sb.Append("</div>");
        sb.Append("<div class=\"sep\">");
        sb.Append("</div>");

        sb.Append("</div>");
        sb.Append("</cmd>");
        return sb.ToString();
    }

    /// <summary>
    /// Maps a status number to its Japanese label by comparing it with the TaskStatusItem values;
    /// any other number yields "未定義".
    /// </summary>
    private string GetTaskStatusText(int status)
    {
        string statusText = "未定義";

        switch (status)
        {
            case (int)ZenreTix.MobileMail.TaskStatusItem.NotStarted:
                statusText = "未開始";
                break;
            case (int)ZenreTix.MobileMail.TaskStatusItem.InProgress:
                statusText = "作業中";
                break;
            case (int)ZenreTix.MobileMail.TaskStatusItem.Completed:
                statusText = "終了";
                break;
            case (int)ZenreTix.MobileMail.TaskStatusItem.WaitingOnOther:
                statusText = "待機中";
                break;
            case (int)ZenreTix.MobileMail.TaskStatusItem.Deferred:
                statusText = "延期";
                break;
        }

        return statusText;
    }
}
