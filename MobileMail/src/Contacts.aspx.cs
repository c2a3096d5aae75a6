/*
 * Renders a contact search page: a header, a navigation bar, a search form and, when a search has
 * run, a list of matching contacts, each built as an HTML string and placed in a Literal. The
 * chosen field and search text are kept in the session, so a later plain visit repeats the last
 * search. A postback runs a new search only when the posted cmd equals CMD_FIND. The form's field
 * names and option values must match what Page_Load reads back.
 */
using System;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using ZenreTix.MobileMail;

public partial class Contacts : PageBaseS, System.Web.SessionState.IRequiresSessionState
{
    #region Controls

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
    /// Sets up the account and the service before Page_Load runs, because GenList calls _srv and
    /// the page fails if it is not yet set.
    /// </summary>
    protected void Page_Init(object sender, System.EventArgs e)
    {
        base.Page_Init(sender, e);

        base.InitAccountInfo();

        base.InitService(_session);

        // Clears the selected-item id and other-user name held in the session, so a choice left
        // over from a detail page does not carry into this list.
        _session.UniqueId = "";
        _session.OtherUserName = "";
    }

    /// <summary>
    /// findType and findText start as 1 and empty, so with no search the form shows the first
    /// option with an empty box, and the list Literal is left unset.
    /// </summary>
    protected void Page_Load(object sender, System.EventArgs e)
    {
        int findType = 1;
        string findText = "";

        if (!base.IsPosted())
        {
            // On a first visit, the last search is repeated only if text was saved and its type is
            // one of the four option values. For example, FindType 3 with FindText "abc" lists the
            // matches and preselects the third option.
            if (_session.FindText != "" && _session.FindType >= 1 && _session.FindType <= 4)
            {
                findType = _session.FindType;
                findText = _session.FindText;
                LiteralList.Text = GenList(findType, findText);
            }
        }
        else
        {
            // On a postback, the search is saved to the session before it runs, so the next plain
            // visit restores it. A postback with any other cmd shows the form with no list.
            int cmd = base.GetFormInt("cmd");
            if (cmd == CMD_FIND)
            {
                // These names must match the select and text input written by GenTargetList and
                // GenArchive.
                findType = base.GetFormInt("DDSelItem");
                findText = base.GetFormString("TextFind");
                _session.FindType = findType;
                _session.FindText = findText;
                LiteralList.Text = GenList(findType, findText);
            }
        }

        // These parts are rebuilt on every request. GenArchive gets the current search so the form
        // shows it again.
        LiteralHeader.Text = GenHeader();
        LiteralNavigator.Text = GenNavigator();
        LiteralArchive.Text = GenArchive(findType, findText);
        LiteralFooter.Text = base.GenFooter(true);
    }

    /// <summary>
    /// Drops the page's reference to the service once the request is done.
    /// </summary>
    protected void Page_Unload(object sender, System.EventArgs e)
    {
        _srv = null;
    }

    #endregion

    #region Private methods

    protected string GenHeader()
    {
        StringBuilder data = new StringBuilder();

        data.Append("<header>");
        data.Append("<div class=\"body\">");

        // 連絡先一覧
        data.Append("<div class=\"title\">連絡先</div>");

        data.Append("</div>");
        data.Append("</header>");

        return data.ToString();
    }

    /// <summary>
    /// Each link carries UrlDefaultParameter plus a page-type value, and the contacts link points
    /// back to this page. The empty image and the separator fill the first two slots.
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
        // The calendar link encodes the configured default calendar with today's date, not a page
        // type.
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
    /// Asks the service for at most the configured item count. The service sets isLimitOver through
    /// the ref argument when more matches exist than it returned.
    /// </summary>
    protected string GenList(int findType, string findText)
    {
        int maxItemCount = ApplicationUtility.GetConfigMaxItemCount();
        bool isLimitOver = false;
        ContactItem[] contactItems = _srv.FindContactsList(findText, findType, maxItemCount, false, ref isLimitOver);

        StringBuilder data = new StringBuilder();
        data.Append("<list>");
        data.Append("<div class=\"head\">検索結果</div>");

        // A null result means the lookup failed. An empty result shows one of two messages: no
        // contacts at all when the search text is empty, and no matches otherwise.
        if (contactItems == null)
        {
            // エラー
            data.Append("<div class=\"err\">連絡先情報を正しく取得できませんでした。</div>");
        }
        else if (contactItems.Length == 0)
        {
            // 連絡先がありません
            if (findText == string.Empty)
            {
                data.Append("<div class=\"nodata\">連絡先は登録されていません。</div>");
            }
            else
            {
                data.Append("<div class=\"nodata\">検索条件に一致する連絡先は登録されていません。</div>");
            }
        }
        else
        {
            foreach (ContactItem info in contactItems)
            {
                // Packs the contact id, the search type and text, and the folder name into one p
                // parameter, so the detail page gets both the item and the search that led to it.
                data.Append(string.Format("<a href=\"Contact.aspx?p={0}\">", _session.EncodeFind(info.UniqueID, findType, findText, info.FolderName)));
                data.Append("<div class=\"body\">");

                // Each name field is HTML-encoded before it goes into the markup.
                data.Append(string.Format("<div class=\"main\">{0}<br>{1} {2}<br></div>",
                            Server.HtmlEncode(info.CompanyName),
                            Server.HtmlEncode(info.LastName),
                            Server.HtmlEncode(info.FirstName),
                            ""
                            ));
                data.Append("<div class=\"navi\">&gt;</div>");

                data.Append("</div>");
                data.Append("</a>");
            }
        }

        // Added after the list whenever the service reports more results. With a limit of 50, the
        // message names 50 and asks for a narrower search.
        if (isLimitOver)
        {
            data.Append(string.Format("<div>結果が{0}件を超えたため、すべての結果を表示できません。条件を追加して再検索してください。</div>", maxItemCount));
        }
        data.Append("</list>");

        return data.ToString();
    }

    /// <summary>
    /// Builds the search form: the field chooser, a hint, the text box and the search button.
    /// </summary>
    protected string GenArchive(int type, string text)
    {
        StringBuilder data = new StringBuilder();

        data.Append("<archive>");
        data.Append("<div class=\"body\">");

        // データ項目
        data.Append("<div class=\"rowl\">連絡先の検索項目を選択してください。</div>");
        data.Append("<div class=\"row\">");
        data.Append("<div class=\"datap\">");

        // 検索項目リスト
        data.Append(GenTargetList(type));

        data.Append("</div>");
        data.Append("</div>");

        // 説明
        data.Append("<div class=\"lrow\">");
        data.Append("<div class=\"datap\">");
        data.Append("<div>検索項目を入力してください</div>");
        data.Append("</div>");
        data.Append("</div>");

        // 検索条件
        data.Append("<div class=\"frow\">");
        data.Append("<div class=\"datap\">");

        // The text is HTML-encoded so that quotes or angle brackets in a saved search cannot break
        // out of the value attribute.
        data.Append(string.Format("<input name=\"TextFind\" type=\"text\" class=\"vp\" value=\"{0}\" />", Server.HtmlEncode(text)));

        data.Append("</div>");

        //フレーム余白用
        data.Append("<div class=\"label\" style=\"padding-left:2px\">");

        data.Append("<div class=\"button\">");

        data.Append("<div class=\"buttonCmd\">");
        // The button passes this page's URL with its query string, and CMD_FIND, to the
        // client-side onAct function. Page_Load compares the posted cmd against the same constant.
        data.Append(string.Format("<p class=\"btn\"><a href=\"javascript:onAct('Contacts.aspx{0}',{1})\">検 索</a></p>", base.GetQueryParamString(), CMD_FIND));
        data.Append("</div>");

        data.Append("</div>");

        data.Append("</div>");

        data.Append("</div>");

        data.Append("</div>");
        data.Append("</archive>");

        return data.ToString();
    }

    /// <summary>
    /// Option values 1 to 4 are the range Page_Load accepts from the session. For a v outside that
    /// range, no option is marked, so the browser shows the first one.
    /// </summary>
    protected string GenTargetList(int v)
    {
        StringBuilder data = new StringBuilder();

        data.Append("<select name=\"DDSelItem\" class=\"vh\">");
        data.Append(string.Format("<option value=\"1\"{0}>姓</option>", v == 1 ? " selected" : ""));
        data.Append(string.Format("<option value=\"2\"{0}>名</option>", v == 2 ? " selected" : ""));
        data.Append(string.Format("<option value=\"3\"{0}>会社</option>", v == 3 ? " selected" : ""));
        data.Append(string.Format("<option value=\"4\"{0}>部署</option>", v == 4 ? " selected" : ""));

        data.Append("</select>");

        return data.ToString();
    }

    #endregion
}
