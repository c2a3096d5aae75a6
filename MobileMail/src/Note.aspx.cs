/*
 * Shows one memo, whose id was stored earlier in _session.UniqueId, and offers links to edit or
 * delete it. Page_Init sends the user back to the memo list when no id is set, before the service
 * is prepared. Page_Load first handles a del=1 query by deleting the memo and redirecting.
 * Otherwise it renders the header, the navigation bar, the memo body and the command buttons into
 * Literals. The Edit and Delete links carry UrlFullParameter.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Text;
using ZenreTix.MobileMail;

public class Note : PageBaseS, System.Web.SessionState.IRequiresSessionState
{
    #region Controls

    /// <summary>
    /// Server controls bound by ID from the page markup. Page_Load fills the Literals with
    /// generated HTML.
    /// </summary>
    protected HtmlHead Head1;
    protected Literal LiteralHeader;
    protected Literal LiteralNavigator;
    protected Literal LiteralError;
    protected Literal LiteralArchive;
    protected Literal LiteralCommand;
    protected Literal LiteralFooter;

    #endregion

    #region Properties

    protected System.Web.Profile.DefaultProfile Profile
    {
        get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; }
    }
    protected ASP.global_asax ApplicationInstance
    {
        get { return (ASP.global_asax)this.Context.ApplicationInstance; }
    }
    #endregion

    #region Event handlers

    /// <summary>
    /// The id check runs after the account is set up but before the service is created, so a
    /// request with no memo selected never reaches the service.
    /// </summary>
    protected void Page_Init(object sender, System.EventArgs e)
    {
        base.Page_Init(sender, e);

        base.InitAccountInfo();

        // 必須状態チェック
        if (_session.UniqueId == string.Empty)
        {
            // Response.Redirect with one argument ends the response, so InitService and Page_Load
            // do not run in that case.
            Response.Redirect(GenerateAbsoluteUrl("Notes.aspx") + "?p=" + this.UrlDefaultParameter);
        }

        base.InitService(_session);
    }

    /// <summary>
    /// A del=1 query deletes the memo and leaves through the redirect, so none of the rendering
    /// below runs for it.
    /// </summary>
    protected void Page_Load(object sender, System.EventArgs e)
    {
        int del = GetQueryInt("del");

        if (del == 1)
        {
            // The service deletes the memo identified by the session id, not by anything in the
            // query string.
            _srv.DeleteNote(_session.UniqueId);
            Response.Redirect(GenerateAbsoluteUrl("Notes.aspx") + "?p=" + this.UrlDefaultParameter);
        }

        LiteralHeader.Text = GenHeader();
        LiteralNavigator.Text = GenNavigator();
        LiteralArchive.Text = GenArchive();
        LiteralCommand.Text = GenCommand();
        LiteralFooter.Text = base.GenFooter(true);
    }

    #endregion

    #region Private methods

    /// <summary>
    /// The back button returns to the memo list and carries UrlFullParameter.
    /// </summary>
    protected string GenHeader()
    {
        StringBuilder data = new StringBuilder();
        data.Append("<header>");
        data.Append("<div class=\"body\">");

        data.Append("<div class=\"title\">メモ詳細</div>");

        data.Append("<div class=\"button\">");

        data.Append("<div class=\"btnHeadCmd\">");
        data.Append(string.Format("<p class=\"btn\"><a href=\"Notes.aspx?p={0}\">　戻る　</a></p>", this.UrlFullParameter));
        data.Append("</div>");

        data.Append("</div>");

        data.Append("</div>");
        data.Append("</header>");

        return data.ToString();
    }

    /// <summary>
    /// Builds the same navigation bar as the contacts page, with the same link targets and
    /// parameters.
    /// </summary>
    protected string GenNavigator()
    {
        StringBuilder data = new StringBuilder();

        data.Append("<nav>");
        data.Append("<div class=\"body\">");

        data.Append("<div class=\"button\">");
        data.Append("<img src=\"images/EmptyButton.gif\" width=\"42\" height=\"42\" /><div></div>");
        data.Append("</div>");

        data.Append("<div class=\"button\">");
        data.Append("<img src=\"Images/hsep.gif\">");
        data.Append("</div>");

        data.Append("<div class=\"button\">");
        data.Append(string.Format("<a href=\"Inbox.aspx?p={0}&f={1}\">", this.UrlDefaultParameter, this.GetPageTypeValue(PageTypeEnum.PageTypeEnumUnreadInbox)));
        data.Append("<img src=\"images/EmailButton.jpg\" width=\"42\" height=\"42\" /><div>メール</div>");
        data.Append("</a>");
        data.Append("</div>");

        data.Append("<div class=\"button\">");
        data.Append(string.Format("<a href=\"Calendar.aspx?p={0}\">", _session.EncodeDateFind(ApplicationUtility.GetConfigCalendarDefault(), DateTime.Today)));
        data.Append("<img src=\"images/DiaryButton.jpg\" width=\"42\" height=\"42\" /><div>予定</div>");
        data.Append("</a>");
        data.Append("</div>");

        data.Append("<div class=\"button\">");
        data.Append(string.Format("<a href=\"Tasks.aspx?p={0}&f={1}\">", this.UrlDefaultParameter, this.GetPageTypeValue(PageTypeEnum.PageTypeEnumTasks)));
        data.Append("<img src=\"images/btn-todo-passive.gif\" width=\"42\" height=\"42\" /><div>仕事</div>");
        data.Append("</a>");
        data.Append("</div>");

        data.Append("<div class=\"button\">");
        data.Append(string.Format("<a href=\"Contacts.aspx?p={0}&f={1}\">", this.UrlDefaultParameter, this.GetPageTypeValue(PageTypeEnum.PageTypeEnumContacts)));
        data.Append("<img src=\"images/CompanyButton.jpg\" width=\"42\" height=\"42\" /><div>連絡先</div>");
        data.Append("</a>");
        data.Append("</div>");

        data.Append("<div class=\"button\">");
        data.Append(string.Format("<a href=\"Notes.aspx?p={0}&f={1}\">", this.UrlDefaultParameter, this.GetPageTypeValue(PageTypeEnum.PageTypeEnumNotes)));
        data.Append("<img src=\"images/btn-note-passive.png\" width=\"42\" height=\"42\" /><div>メモ</div>");
        data.Append("</a>");
        data.Append("</div>");


        data.Append("</div>");
        data.Append("</nav>");

        return data.ToString();
    }

    /// <summary>
    /// Fetches the memo by the session id. A null result shows an error message and logs it instead
    /// of throwing.
    /// </summary>
    protected string GenArchive()
    {
        StringBuilder data = new StringBuilder();

        data.Append("<archive>");
        data.Append("<div class=\"body\">");

        // メモ内容の取得
        NoteItem info = _srv.GetNote(_session.UniqueId);

        if (info != null)
        {
            // 日付
            data.Append("<div class=\"frow\">");
            data.Append("<div class=\"label\">日付:</div>");
            // The update time is shifted by nine hours and then formatted with the current
            // culture's default ToString.
            data.Append(string.Format("<div class=\"label\">{0}</div>", info.Updated.AddHours(9).ToString()));
            data.Append("</div>");

            // メモ
            string desc = Server.HtmlEncode(info.Description).Replace("\r\n", "<BR>").Replace("\r", "<BR>").Replace("\n", "<BR>");
            // desc is HTML-encoded before newlines become <BR>, so the inserted tags are not
            // escaped. \r\n is replaced first so it yields one break, not two. For example,
            // "a\r\nb" becomes "a<BR>b".
            data.Append("<div class=\"row\">");
            data.Append(string.Format("<div class=\"text\">{0}</div>", desc));
            data.Append("</div>");

        }
        else
        {
            // メモ情報を正しく取得できませんでした
            data.Append("<div class=\"err\">メモ情報を正しく取得できませんでした。</div>");

            // The log entry includes the session id, so the failing memo can be found.
            _logger.LogError("メモ情報を正しく取得できませんでした。" + _session.UniqueId);
        }

        data.Append("</div>");
        data.Append("</archive>");

        return data.ToString();
    }

    /// <summary>
    /// Writes the Edit and Delete buttons, with a separator between them. Both pass on
    /// UrlFullParameter.
    /// </summary>
    protected string GenCommand()
    {
        StringBuilder data = new StringBuilder();

        data.Append("<cmd>");
        data.Append("<div class=\"body\">");

        data.Append("<div class=\"button\">");
        data.Append("<div class=\"buttonCmd\">");
        data.Append(string.Format("<p class=\"btn\"><a href=\"EditNote.aspx?p={0}\">編集</a></p>", this.UrlFullParameter));
        data.Append("</div>");
        data.Append("</div>");

        data.Append("<div class=\"sep\">");
        data.Append("</div>");

        data.Append("<div class=\"button\">");
        data.Append("<div class=\"buttonCmd\">");
        // The Delete link loads this same page with del=1, and Page_Load deletes the memo and
        // redirects to the memo list.
        data.Append(string.Format("<p class=\"btn\"><a href=\"Note.aspx?del=1&p={0}\">削除</a></p>", this.UrlFullParameter));
        data.Append("</div>");
        data.Append("</div>");

        data.Append("</div>");
        data.Append("</cmd>");

        return data.ToString();
    }

    #endregion
}
