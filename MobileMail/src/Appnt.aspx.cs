/*
 * Renders the detail page for one appointment, picked by the session's UniqueId, as header,
 * navigation, body and footer HTML strings that Page_Load puts into literals. Page_Init must run
 * first: it prepares the account and service, and sends the browser back to Calendar.aspx when no
 * id is present. When the session carries OtherUserName, both the lookup and the back link switch
 * to that user's calendar. The service reference is dropped in Page_Unload.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;

public partial class Appnt : ZenreTix.MobileMail.PageBaseS
{
  /// <summary>
  /// The base setup runs before _session is read, and InitService comes after the empty-id check.
  /// </summary>
  protected void Page_Init(object sender, System.EventArgs e)
  {
    base.Page_Init(sender, e);
    base.InitAccountInfo();
    if(_session.UniqueId == string.Empty){
      // With no id there is nothing to show, so the full parameter set goes back to the calendar.
      // The one-argument Response.Redirect ends the response, so InitService below is not reached
      // on this path.
      Response.Redirect(GenerateAbsoluteUrl("Calendar.aspx") + "?p=" + UrlFullParameter);
    }
    base.InitService(_session);
  }

  // ページロード処理
  protected void Page_Load(object sender, System.EventArgs e)
  {
    LiteralHeader.Text = GenHeader();
    LiteralNavigator.Text = GenNavigator();
    LiteralArchive.Text = GenArchive();
    LiteralFooter.Text = GenFooter(true);
  }

  protected void Page_Unload(object sender, System.EventArgs e)
  {
    _srv = null;
  }

  //ヘッダ生成
  protected string GenHeader()
  {
    // Builds the title bar with a back button. It goes to OthersCal.aspx while another user's
    // calendar is viewed and to Calendar.aspx otherwise, with UrlFullParameter appended as p.
    StringBuilder htmlSB = new StringBuilder();
        htmlSB.Append("<header>");
        htmlSB.Append("<div class=\"body\">");
        htmlSB.Append("<div class=\"title\">予定詳細</div>");

        string linkUrl = "Calendar.aspx";
        if (_session.OtherUserName != string.Empty)
        {
            linkUrl = "OthersCal.aspx";
        }
        htmlSB.Append("<div class=\"button\">");
        htmlSB.Append("<div class=\"btnHeadCmd\">");
        htmlSB.Append(string.Format("<p class=\"btn\"><a href=\"{0}?p={1}\">\u3000戻る\u3000</a></p>", linkUrl, UrlFullParameter));
        htmlSB.Append("</div>");
        htmlSB.Append("</div>");
        htmlSB.Append("</div>");
        htmlSB.Append("</header>");

    return htmlSB.ToString();
  }

  // ナビゲータ生成
  protected string GenNavigator()
  {
    // Builds the bottom bar: an empty placeholder and a separator, then the mail, calendar, tasks,
    // contacts and notes links. Most links pass UrlDefaultParameter plus a page-type value in f.
    // The calendar link instead passes EncodeDateFind for today and the configured default
    // calendar.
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
    // Reads from the current user's store, or from OtherUserName's when it is set. A null result
    // falls through to the error branch below.
    ZenreTix.MobileMail.AppointmentItem apnt = null;

    if (_session.OtherUserName == string.Empty)
    {
      apnt = _srv.GetAppointment(_session.UniqueId);
    }
    else
    {
      apnt = _srv.GetOthersAppointment(_session.OtherUserName, _session.UniqueId);
    }

    StringBuilder htmlSB = new StringBuilder();
        htmlSB.Append("<archive>");

        htmlSB.Append("<div class=\"body\">");

        if (apnt != null)
        {
            htmlSB.Append("<div class=\"frow\">");
            // Short date followed by the abbreviated weekday name from the "ddd" format.
            htmlSB.Append(string.Format("<div class=\"head\">{0} ({1})</div>", apnt.StartTime.ToShortDateString(), apnt.StartTime.ToString("ddd")));
            htmlSB.Append("</div>");

            if (apnt.AlldayEvent == false)
            {
                htmlSB.Append("<div class=\"frow\">");
                htmlSB.Append("<div class=\"label bold\">");
                htmlSB.Append(apnt.StartTime.ToShortTimeString() + "-");
                // For timed events that cross midnight, the zero-padded end month/day goes before
                // the end time. For example, May 1 10:00 to May 2 11:00 gives 10:00-05/02 11:00,
                // with times in the short time format.
                if (apnt.EndTime.Date != apnt.StartTime.Date)
                {
                    htmlSB.Append(string.Format("{0,2:00}/{1,2:00} ", apnt.EndTime.Month, apnt.EndTime.Day));
                }
                htmlSB.Append(apnt.EndTime.ToShortTimeString());
                htmlSB.Append("</div>");
                htmlSB.Append("</div>");
            }
            else
            {
                // All-day events are shown up to the day before EndTime's date. Start May 1 and
                // end May 3 gives May 2, so the label reads ～05/02 終日. Start May 1 and end May 2
                // gives May 1, so only 終日 appears.
                DateTime date = apnt.EndTime.Date.AddDays(-1);
                htmlSB.Append("<div class=\"frow\">");
                htmlSB.Append("<div class=\"label bold\">");
                if (date.Date != apnt.StartTime.Date)
                {
                    htmlSB.Append(string.Format("～{0,2:00}/{1,2:00} ", date.Month, date.Day));
                }
                htmlSB.Append("終日");
                htmlSB.Append("</div>");
                htmlSB.Append("</div>");
            }

            htmlSB.Append("<div class=\"frow\">");

            htmlSB.Append(string.Format("<div class=\"label bold\">{0}</div>", Server.HtmlEncode(apnt.Subject)));
            htmlSB.Append("</div>");
            // Encoding happens before the newline replacement, so any markup in the description is
            // escaped while the inserted <BR> tags stay markup.
            String desc = Server.HtmlEncode(apnt.Description).Replace("\n", "<BR>");

            htmlSB.Append("<div class=\"row\">");
            htmlSB.Append(string.Format("<div class=\"text\">{0}</div>", desc));
            htmlSB.Append("</div>");
        }
        else
        {
            // Reached when the lookup returned null; the log entry includes the failing UniqueId.
            htmlSB.Append("<div class=\"err\">予定情報を取得できませんでした。</div>");
            _logger.LogError("予定情報を正しく取得できませんでした。" + _session.UniqueId);
        }

        htmlSB.Append("</div>");

        htmlSB.Append("</archive>");

    return htmlSB.ToString();
  }

  // コマンド生成
  protected string GenCommand()
  {
    // Emits a cmd block holding only an empty body div.
    StringBuilder htmlSB = new StringBuilder();
    htmlSB.Append("<cmd>");

    htmlSB.Append("<div class=\"body\">");

    htmlSB.Append("</div>");
    htmlSB.Append("</cmd>");

    return htmlSB.ToString();
  }

}
