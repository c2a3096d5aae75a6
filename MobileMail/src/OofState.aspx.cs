/*
 * Shows and changes the user's out-of-office state. Page_Load first applies any change requested
 * by the ns query value, then renders the header, navigation bar, current state, command buttons
 * and footer into literals. The two command buttons link back to this same page with ns=1 or ns=2,
 * so a single request performs the update and shows the result. GenArchive reads the state after
 * the update has run, so the page shows the new value.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;

public partial class OofState : ZenreTix.MobileMail.PageBaseS
{
  /// <summary>
  /// Only base, account and service setup here; no session id is required.
  /// </summary>
  protected void Page_Init(object sender, System.EventArgs e)
  {
    base.Page_Init(sender, e);
    base.InitAccountInfo();
    base.InitService(_session);
  }

  // ページロード処理
  protected void Page_Load(object sender, System.EventArgs e)
  {
    // ns=1 clears the out-of-office flag and ns=2 sets it; any other value from GetQueryInt leaves
    // the state unchanged. This runs before GenArchive so that the displayed state reflects the
    // update.
    if (GetQueryInt("ns") == 1)
    {
      _srv.UpdateOOFState(false);
    }
    if (GetQueryInt("ns") == 2)
    {
      _srv.UpdateOOFState(true);
    }
    LiteralHeader.Text = GenHeader();
    LiteralNavigator.Text = GenNavigator();
    LiteralArchive.Text = GenArchive();
    LiteralCommand.Text = GenCommand();                   
    LiteralFooter.Text = GenFooter(true);
  }

  //ヘッダ生成
  protected string GenHeader()
  {
    // Title-only header, with no back button.
    StringBuilder htmlSB = new StringBuilder();
        htmlSB.Append("<header>");
        htmlSB.Append("<div class=\"body\">");
        htmlSB.Append("<div class=\"title\">不在設定</div>");
        htmlSB.Append("</div>");
        htmlSB.Append("</header>");

    return htmlSB.ToString();
  }

  // ナビゲータ生成
  protected string GenNavigator()
  {
    // The same bottom navigation bar as the appointment page, with the calendar link encoded for
    // today.
    StringBuilder htmlSB = new StringBuilder();
        htmlSB.Append("<nav>");
        htmlSB.Append("<div class=\"body\">");

        htmlSB.Append("<div class=\"button\">");
        htmlSB.Append("<img src=\"images/EmptyButton.gif\" width=\"42\" height=\"42\" /><div></div>");
        htmlSB.Append("</div>");

        htmlSB.Append("<div class=\"button\">");
        htmlSB.Append("<img src=\"Images/hsep.gif\">");
        htmlSB.Append("</div>");

        htmlSB.Append("<div class=\"button\">");
        htmlSB.Append(string.Format("<a href=\"Inbox.aspx?p={0}&f={1}\">", UrlDefaultParameter, GetPageTypeValue(ZenreTix.MobileMail.PageTypeEnum.PageTypeEnumUnreadInbox)));
        htmlSB.Append("<img src=\"images/EmailButton.jpg\" width=\"42\" height=\"42\" /><div>メール</div>");
        htmlSB.Append("</a>");
        htmlSB.Append("</div>");

        htmlSB.Append("<div class=\"button\">");
        htmlSB.Append(string.Format("<a href=\"Calendar.aspx?p={0}\">", _session.EncodeDateFind(ZenreTix.MobileMail.ApplicationUtility.GetConfigCalendarDefault(), System.DateTime.Today)));
        htmlSB.Append("<img src=\"images/DiaryButton.jpg\" width=\"42\" height=\"42\" /><div>予定</div>");
        htmlSB.Append("</a>");
        htmlSB.Append("</div>");

        htmlSB.Append("<div class=\"button\">");
        htmlSB.Append(string.Format("<a href=\"Tasks.aspx?p={0}&f={1}\">", UrlDefaultParameter, GetPageTypeValue(ZenreTix.MobileMail.PageTypeEnum.PageTypeEnumTasks)));
        htmlSB.Append("<img src=\"images/btn-todo-passive.gif\" width=\"42\" height=\"42\" /><div>仕事</div>");
        htmlSB.Append("</a>");
        htmlSB.Append("</div>");

        htmlSB.Append("<div class=\"button\">");
        htmlSB.Append(string.Format("<a href=\"Contacts.aspx?p={0}&f={1}\">", UrlDefaultParameter, GetPageTypeValue(ZenreTix.MobileMail.PageTypeEnum.PageTypeEnumContacts)));
        htmlSB.Append("<img src=\"images/CompanyButton.jpg\" width=\"42\" height=\"42\" /><div>連絡先</div>");
        htmlSB.Append("</a>");
        htmlSB.Append("</div>");

        htmlSB.Append("<div class=\"button\">");
        htmlSB.Append(string.Format("<a href=\"Notes.aspx?p={0}&f={1}\">", UrlDefaultParameter, GetPageTypeValue(ZenreTix.MobileMail.PageTypeEnum.PageTypeEnumNotes)));
        htmlSB.Append("<img src=\"images/btn-note-passive.png\" width=\"42\" height=\"42\" /><div>メモ</div>");
        htmlSB.Append("</a>");
        htmlSB.Append("</div>");

        htmlSB.Append("</div>");
        htmlSB.Append("</nav>");

    return htmlSB.ToString();
  }

  // 個別表示本体
  protected string GenArchive()
  {
    // false is shown as 在席 (present) and true as 不在 (absent) in the label below.
    bool oofState = _srv.GetOOFState();

    StringBuilder htmlSB = new StringBuilder();
    htmlSB.Append("<archive>");
     htmlSB.Append("<div class=\"body\">");
     htmlSB.Append("<div class=\"frow\">");
      htmlSB.Append("<div class=\"label\">状態:</div>");
      htmlSB.Append(string.Format("<div class=\"label\">{0}</div>", !oofState ? "在席" : "不在"));
     htmlSB.Append("</div>");
    htmlSB.Append("</div>");
    htmlSB.Append("</archive>");

    return htmlSB.ToString();
  }

  // コマンド生成
  protected string GenCommand()
  {
    // Two buttons that reload this page: ns=1 marks the user present and ns=2 absent, and
    // UrlDefaultParameter is carried in p.
    StringBuilder htmlSB = new StringBuilder();
    htmlSB.Append("<cmd>");

    htmlSB.Append("<div class=\"body\">");

    htmlSB.Append("<div class=\"button\">");
    htmlSB.Append("<div class=\"buttonCmd\">");
    htmlSB.Append(string.Format("<p class=\"btn\"><a href=\"OofState.aspx?ns=1&p={0}\">在席に設定</a></p>", UrlDefaultParameter));
    htmlSB.Append("</div>");
    htmlSB.Append("</div>");

    htmlSB.Append("<div class=\"sep\">");
    htmlSB.Append("</div>");

    htmlSB.Append("<div class=\"button\">");
    htmlSB.Append("<div class=\"buttonCmd\">");
    htmlSB.Append(string.Format("<p class=\"btn\"><a href=\"OofState.aspx?ns=2&p={0}\">不在に設定</a></p>", UrlDefaultParameter));
    htmlSB.Append("</div>");
    htmlSB.Append("</div>");
    
    htmlSB.Append("</div>");
    htmlSB.Append("</cmd>");

    return htmlSB.ToString();
  }

}
