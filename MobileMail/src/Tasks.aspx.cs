/*
 * Shows the user's tasks one page at a time. Page_Init clears the session's selected id,
 * other-user name and search fields each time the list is opened. Page_Load fetches the page at
 * PageNo times _pageSize and steps back a page when that slice is empty. It then fills the header
 * with previous and next links, the navigator with links to the other sections, and the list with
 * one link to Task.aspx per task.
 */
using System;

public partial class Tasks : ZenreTix.MobileMail.PageBaseS, System.Web.SessionState.IRequiresSessionState {

    protected new void Page_Init(Object sender, EventArgs e) {
	    base.Page_Init(sender, e);

        InitAccountInfo();
        InitService(_session);

        // Because FindText is reset to empty here, FindDate's check for eight characters fails
        // afterwards and that page falls back to today and day view.
        _session.UniqueId = "";
        _session.OtherUserName = "";
        _session.FindType = 0;
        _session.FindText = "";
    }

    protected void Page_Load(Object sender, EventArgs e) {
        // PageNo counts from 0: page 3 with a page size of 10 starts at offset 30.
        int offset = (_session.PageNo * _pageSize);

        bool hasNext = false;
        // hasNext is filled in by the service through the ref argument and drives the next-page
        // link.
        ZenreTix.MobileMail.TaskItem[] items = _srv.GetTaskList(offset, _pageSize, ref hasNext);
        // If the stored page is now past the end, for example after tasks were removed, the list
        // steps back exactly one page. From offset 30 with a page size of 10 it retries at offset
        // 20. hasNext is taken from the retry, and an empty first page stays empty. A failed
        // fetch (null) is left to GenArchive, which shows the error.
        if (items != null && items.Length == 0 && offset > 0) {
            // The step back is written to the session, so the previous and next links built below
            // start from the corrected page.
            --_session.PageNo;
            offset = (_session.PageNo * _pageSize);
            items = _srv.GetTaskList(offset, _pageSize, ref hasNext);
        }

        LiteralHeader.Text = GenHeader(hasNext);
        LiteralNavigator.Text = GenNavigator();
        LiteralArchive.Text = GenArchive(items);
        LiteralFooter.Text = GenFooter(true);
    }

    protected string GenHeader(bool hasNext) {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        sb.Append("<header>");
        sb.Append("<div class=\"body\">");
        sb.Append("<div class=\"title\">仕事</div>");

        // The previous link appears only after the first page, and the next link only when the
        // service reported more tasks.
        if (_session.PageNo > 0) {
            sb.Append("<div class=\"button\">");
            sb.Append("<div class=\"buttonNavi\">");
            sb.Append(String.Format("<p class=\"btn\"><a href=\"Tasks.aspx?p={0}\">＜</a></p>", _session.EncodePrevPageNo()));
            sb.Append("</div>");
            sb.Append("</div>");
        }

        if (hasNext == true) {
            sb.Append("<div class=\"button\">");
            sb.Append("<div class=\"buttonNavi\">");
            sb.Append(String.Format("<p class=\"btn\"><a href=\"Tasks.aspx?p={0}\">＞</a></p>", _session.EncodeNextPageNo()));
            sb.Append("</div>");
            sb.Append("</div>");
        }
        sb.Append("</div>");
        sb.Append("</header>");
        return sb.ToString();
    }

    protected string GenNavigator() {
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
        // Each section link carries UrlDefaultParameter and that section's page type value; the
        // calendar link instead encodes the configured default view and today's date.
        sb.Append(String.Format("<a href=\"Inbox.aspx?p={0}&f={1}\">", UrlDefaultParameter, GetPageTypeValue(ZenreTix.MobileMail.PageTypeEnum.PageTypeEnumUnreadInbox)));
        sb.Append("<img src=\"images/EmailButton.jpg\" width=\"42\" height=\"42\" /><div>メール</div>");
        sb.Append("</a>");
        sb.Append("</div>");

        sb.Append("<div class=\"button\">");
        sb.Append(String.Format("<a href=\"Calendar.aspx?p={0}\">", _session.EncodeDateFind(ZenreTix.MobileMail.ApplicationUtility.GetConfigCalendarDefault(), DateTime.Today)));
        sb.Append("<img src=\"images/DiaryButton.jpg\" width=\"42\" height=\"42\" /><div>予定</div>");
        sb.Append("</a>");
        sb.Append("</div>");

        sb.Append("<div class=\"button\">");
        // This link leads back to this page, where Page_Init resets the search state again.
        sb.Append(String.Format("<a href=\"Tasks.aspx?p={0}&f={1}\">", UrlDefaultParameter, GetPageTypeValue(ZenreTix.MobileMail.PageTypeEnum.PageTypeEnumTasks)));
        sb.Append("<img src=\"images/btn-todo-passive.gif\" width=\"42\" height=\"42\" /><div>仕事</div>");
        sb.Append("</a>");
        sb.Append("</div>");

        sb.Append("<div class=\"button\">");
        sb.Append(String.Format("<a href=\"Contacts.aspx?p={0}&f={1}\">", UrlDefaultParameter, GetPageTypeValue(ZenreTix.MobileMail.PageTypeEnum.PageTypeEnumContacts)));
        sb.Append("<img src=\"images/CompanyButton.jpg\" width=\"42\" height=\"42\" /><div>連絡先</div>");
        sb.Append("</a>");
        sb.Append("</div>");

        sb.Append("<div class=\"button\">");
        sb.Append(String.Format("<a href=\"Notes.aspx?p={0}&f={1}\">", UrlDefaultParameter, GetPageTypeValue(ZenreTix.MobileMail.PageTypeEnum.PageTypeEnumNotes)));
        sb.Append("<img src=\"images/btn-note-passive.png\" width=\"42\" height=\"42\" /><div>メモ</div>");
        sb.Append("</a>");
        sb.Append("</div>");

        sb.Append("</div>");
        sb.Append("</nav>");
        return sb.ToString();
    }

    protected string GenArchive(ZenreTix.MobileMail.TaskItem[] items) {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        sb.Append("<list>");
        if (items == null) {
            sb.Append("<div class=\"err\">仕事情報を正しく取得できませんでした。</div>");
        } else if (items.Length == 0) {
            sb.Append("<div class=\"nodata\">仕事は登録されていません。</div>");
        } else {
            foreach (ZenreTix.MobileMail.TaskItem item in items) {
                // DateTime.MinValue marks a task with no deadline and is shown as fixed text;
                // other dates use the current culture's short date format.
                String limitDate = "なし";
                if (item.LimitDate != DateTime.MinValue) {
                    limitDate = item.LimitDate.ToShortDateString();
                }

                sb.Append("<div class=\"body\">");
                // The task's UniqueID goes through the session encoder into the p parameter of the
                // detail link.
                sb.Append(String.Format("<a href=\"Task.aspx?p={0}\">", _session.EncodeUniqueId(item.UniqueID)));
                // Both the date text and the subject are HTML-encoded, so markup in a subject is
                // shown as text.
                sb.Append(String.Format("<div class=\"main2\">期限:{0}<br>{1}<br></div>", Server.HtmlEncode(limitDate), Server.HtmlEncode(item.Subject)));
                sb.Append("<div class=\"navi\">&gt;</div>");
                sb.Append("</a>");
                sb.Append("</div>");
            }
        }
        sb.Append("</list>");
        return sb.ToString();
    }

    /// <summary>
    /// Returns an empty command bar: the cmd and body wrappers with nothing inside.
    /// </summary>
    protected string GenCommand() {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        sb.Append("<cmd>");
        sb.Append("<div class=\"body\">");
        sb.Append("</div>");
        sb.Append("</cmd>");
        return sb.ToString();
    }

    /// <summary>
    /// Typed views of the context's profile and application instance; the casts throw
    /// InvalidCastException if the objects are of another type.
    /// </summary>
    protected new System.Web.Profile.DefaultProfile Profile {
        get { return (System.Web.Profile.DefaultProfile) Context.Profile; }
    }

    protected new ASP.global_asax ApplicationInstance {
        get { return (ASP.global_asax) Context.ApplicationInstance; }
    }
}
