/*
 * Renders a mobile page listing another user's appointments, grouped by day. Page_Init prepares
 * the account and service and sends the browser to the user search page when no other user is
 * stored in the session. Page_Load chooses a date window from the session page type, which is
 * either the coming 32 days or the past 30 days. It fetches one page of items only if access to
 * that user's appointments is allowed, then fills the header, navigator, list and footer literals.
 * A null item array stands for "no access", and both GenHeader and GenArchive branch on it.
 */
using System;
using System.Linq;
using System.Web;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;
using System.Web.Security;

using ZenreTix.MobileMail;

public partial class OthersCal : PageBaseS
{
    #region < ハンドラ >

    /// <summary>
    /// ページインスタンスの構築と処理を行います
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void Page_Init(Object sender, EventArgs e)
    {
        // 親クラスのPage_Initを呼び出します
        base.Page_Init(sender, e);

        // アカウント情報を初期化
        InitAccountInfo();

        // サービスを初期化
        InitService(_session);

        // 他人のカレンダーには表示期間が必要
        if (_session.OtherUserName == String.Empty)
        {
            // Response.Redirect with a single argument ends the response, so Page_Load never runs
            // for a request that has no target user.
            Response.Redirect(GenerateAbsoluteUrl("FindUser.aspx") + "?p=" + UrlDefaultParameter);
        }
    }

    /// <summary>
    /// ページインスタンスの読み込みと処理を行います。
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void Page_Load(object sender, EventArgs e)
    {
        // 過去情報か？
        bool old = _session.PageType == PageTypeEnum.PageTypeEnumOtherPastCalendar;

        // 読み込み情報
        DateTime startDate = DateTime.Today;
        // The current view spans from today to 32 days ahead. For example, a window starting on
        // the 1st of a month ends 32 days later.
        DateTime endDate = startDate.AddDays(32);

        // 過去情報の場合
        if (old)
        {
            // The past view instead covers the 30 days up to today. The same old flag is also
            // passed to the service.
            startDate = startDate.AddDays(-30);
            endDate = DateTime.Today;
        }

        // This is the offset of the first item on the requested page. For example, PageNo 2 with a
        // _pageSize of 10 gives 20.
        Int32 begin = _session.PageNo * _pageSize;

        // スケジュール情報取得
        Boolean retLeft = false;
        // items stays null when access is refused. That null, as distinct from an empty array, is
        // what suppresses the header button and produces the error message in the list.
        AppointmentItem[] items = null;
        if (_srv.CanAccessOthersAppointment(_session.OtherUserName) == true)
        {
            items = _srv.GetOthersAppointmentList(_session.OtherUserName,
                                                    startDate, endDate, old,
                                                    begin, _pageSize,
                                                    ref retLeft);
        }

        // 画面初期化
        LiteralHeader.Text = this.GenHeader(items);
        // The header and the list are both built from the same items array, so the header button
        // and the list message always agree about access.
        LiteralNavigator.Text = this.GenNavigator();
        LiteralArchive.Text = this.GenArchive(items);
        LiteralFooter.Text = base.GenFooter(true);
    }

    #endregion

    #region < 表示ロジック >

    /// <summary>
    /// 画面ヘッダーを作ります
    /// </summary>
    /// <returns></returns>
    protected String GenHeader(AppointmentItem[] items)
    {
        StringBuilder html = new StringBuilder();
        html.Append(@"<header>");
        html.Append(@"<div class=""body"">");

        // If the directory lookup returns nothing, the title shows no name, but the header is
        // still rendered. The name is HTML-encoded before it is inserted.
        LDAPAccountInfo info = _srv.GetLdapAccountInfo(_session.OtherUserName);
        html.Append(String.Format(@"<div class=""title"">{0}の予定表</div>",
                                (info == null ? @"" : Server.HtmlEncode(info.FullName))));

        // 取得データがなければボタンを表示しない
        if (items != null)
        {
            // The toggle link always points to the opposite mode by putting the other page type
            // into the f parameter. Past mode links to current, and any other mode links to past.
            if (_session.PageType == PageTypeEnum.PageTypeEnumOtherPastCalendar)
            {
                html.Append(@"<div class=""button"">");
                html.Append(@"<div class=""buttonNavi"">");
                html.Append(@"<p class=""btn"">");
                html.Append(String.Format(@"<a href=""OthersCal.aspx?p={0}&f={1}"">現在予定</a>",
                                            UrlFullParameter,
                                            GetPageTypeValue(PageTypeEnum.PageTypeEnumOtherCalendar)));
                html.Append(@"</p>");
                html.Append(@"</div>");
                html.Append(@"</div>");
            }
            else
            {
                html.Append(@"<div class=""button"">");
                html.Append(@"<div class=""buttonNavi"">");
                html.Append(@"<p class=""btn"">");
                html.Append(String.Format(@"<a href=""OthersCal.aspx?p={0}&f={1}"">過去予定</a>",
                                            UrlFullParameter,
                                            GetPageTypeValue(PageTypeEnum.PageTypeEnumOtherPastCalendar)));
                html.Append(@"</p>");
                html.Append(@"</div>");
                html.Append(@"</div>");
            }
        }

        html.Append(@"</header>");
        return html.ToString();
    }

    /// <summary>
    /// 切替画面ナビゲータを作ります
    /// </summary>
    /// <returns></returns>
    protected String GenNavigator()
    {
        StringBuilder html = new StringBuilder();

        html.Append(@"<nav>");
        html.Append(@"<div class=""body"">");
        html.Append(@"<div class=""button"">");
        // The first navigator slot is an empty placeholder image with no link. This page itself
        // has no tab of its own.
        html.Append(@"<img src=""images/EmptyButton.gif"" width=""42"" height=""42"" /><div></div>");
        html.Append(@"</div>");
        html.Append(@"<div class=""button"">");
        html.Append(@"<img src=""Images/hsep.gif"">");
        html.Append(@"</div>");
        html.Append(@"<div class=""button"">");

        // The mail tab opens the inbox in its unread page type, using the default parameter rather
        // than the full one.
        html.Append(String.Format(@"<a href=""Inbox.aspx?p={0}&f={1}"">",
                                    UrlDefaultParameter,
                                    GetPageTypeValue(PageTypeEnum.PageTypeEnumUnreadInbox)));
        html.Append(@"<img src=""images/EmailButton.jpg"" width=""42"" height=""42"" /><div>メール</div>");
        html.Append(@"</a>");

        html.Append(@"</div>");
        html.Append(@"<div class=""button"">");

        // 予定表起動
        html.Append(String.Format(@"<a href=""Calendar.aspx?p={0}"">",
                                    _session.EncodeDateFind(ApplicationUtility.GetConfigCalendarDefault(), DateTime.Today)));

        // Unlike the other tabs, the calendar link carries only the encoded date-find value, built
        // from the configured default and today, and no f page type.
        html.Append(@"<img src=""images/DiaryButton.jpg"" width=""42"" height=""42"" /><div>予定</div>");
        html.Append(@"</a>");
        html.Append(@"</div>");
        html.Append(@"<div class=""button"">");
        html.Append(String.Format(@"<a href=""Tasks.aspx?p={0}&f={1}"">",
                                    UrlDefaultParameter,
                                    GetPageTypeValue(PageTypeEnum.PageTypeEnumTasks)));
        html.Append(@"<img src=""images/btn-todo-passive.gif"" width=""42"" height=""42"" /><div>仕事</div>");
        html.Append(@"</a>");
        html.Append(@"</div>");
        html.Append(@"<div class=""button"">");
        html.Append(String.Format(@"<a href=""Contacts.aspx?p={0}&f={1}"">",
                                    UrlDefaultParameter,
                                    GetPageTypeValue(PageTypeEnum.PageTypeEnumContacts)));
        html.Append(@"<img src=""images/CompanyButton.jpg"" width=""42"" height=""42"" /><div>連絡先</div>");
        html.Append(@"</a>");
        html.Append(@"</div>");
        html.Append(@"<div class=""button"">");
        html.Append(String.Format(@"<a href=""Notes.aspx?p={0}&f={1}"">",
                                    UrlDefaultParameter,
                                    GetPageTypeValue(PageTypeEnum.PageTypeEnumNotes)));
        html.Append(@"<img src=""images/btn-note-passive.png"" width=""42"" height=""42"" /><div>メモ</div>");
        html.Append(@"</a>");
        html.Append(@"</div>");
        html.Append(@"</div>");
        html.Append(@"</nav>");
        return html.ToString();
    }

    /// <summary>
    /// 日付ヘッダーを追加します
    /// </summary>
    /// <param name="sb"></param>
    /// <param name="date"></param>
    protected void appendDateHeader(StringBuilder sb, DateTime date)
    {
        // Saturdays and Sundays get the headg class, and all other days get head.
        if ((date.DayOfWeek == System.DayOfWeek.Saturday)
         || (date.DayOfWeek == System.DayOfWeek.Sunday))
        {
            sb.Append(@"<div class=""headg"">");
        }
        else
        {
            sb.Append(@"<div class=""head"">");
        }
        // Both the short date and the abbreviated weekday come from the current culture.
        sb.Append(String.Format(@"<div class=""date"">{0}({1})</div>",
                                  date.ToShortDateString(), date.ToString("ddd")));
        sb.Append(@"</div>");
    }

    /// <summary>
    /// アーカイブを作ります
    /// </summary>
    /// <returns></returns>
    protected String GenArchive(AppointmentItem[] items)
    {
        StringBuilder html = new StringBuilder();
        html.Append(@"<list>");

        if (items == null)
        {
            html.Append(@"<div class=""err"">予定情報を正しく取得できませんでした。<br>このユーザーの予定表にはアクセスできません。</div>");
        }
        else if (items.Length == 0)
        {
            html.Append(@"<div class=""nodata"">予定は登録されていません。</div>");
        }
        else
        {
            // MinValue never equals a real appointment date, so the first item always opens a date
            // header. After that, a header is written each time the date differs from the previous
            // item's date. Grouping therefore follows the order in which the service returns the
            // items.
            DateTime currDate = DateTime.MinValue;
            foreach (AppointmentItem item in items)
            {

                // 日付が変わったらヘッダー表示
                if (item.StartTime.Date != currDate)
                {
                    this.appendDateHeader(html, item.StartTime.Date);
                    currDate = item.StartTime.Date;
                }

                String subject = item.Subject;

                // プライベートチェック
                if (item.Private)
                {
                    // For private items, only the subject text is hidden. The time or all-day
                    // prefix is still added, and the body and the detail link are left out below.
                    subject = "プライベートな予定";
                }

                // 終日チェック
                if (!item.AlldayEvent)
                {
                    // Timed items are prefixed with their start time. For example, a 9:00 meeting
                    // becomes "9:00- Meeting" in a culture that formats the time that way.
                    subject = item.StartTime.ToShortTimeString() + "- " + subject;
                }
                else
                {
                    subject = "終日 " + subject;
                }

                // The prefix counts toward the limit, so a long subject keeps its first 37
                // characters plus "...", which is 40 in total.
                if (subject.Length > 37)
                {
                    subject = subject.Substring(0, 37) + "...";
                }

                // The body is only the first line of the description, cut to the same 37-character
                // limit as the subject.
                String body = item.Private ? "" : GetFirstLine(item.Description);
                if (body.Length > 37)
                {
                    body = body.Substring(0, 37) + "...";
                }

                html.Append(@"<div class=""body"">");

                // URIカラム
                if (!item.Private)
                {
                    // Only non-private items are wrapped in a link to the appointment detail page,
                    // which receives the encoded unique id.
                    html.Append(String.Format(@"<a href=""Appnt.aspx?p={0}"">",
                                                _session.EncodeUniqueId(item.UniqueID)));
                }

                // Encoding happens after truncation, so a cut never splits an HTML entity.
                html.Append(String.Format(@"<div class=""main2"">{0}<br>{1}</div>",
                                            Server.HtmlEncode(subject),
                                            Server.HtmlEncode(body)));
                html.Append(@"<div class=""navi"">&gt;</div>");

                // URIカラム
                if (!item.Private)
                {
                    html.Append(@"</a>");
                }

                html.Append(@"</div>");
            }
        }

        html.Append(@"</list>");
        return html.ToString();
    }

    private String GetFirstLine(String s)
    {
        // CRLF is first turned into LF, so "a\r\nb" yields "a". A lone CR is not treated as a
        // break. Split always returns at least one element, so in practice the first line is what
        // gets returned.
        String[] lines = s.Replace("\r\n", "\n").Split(new Char[] { '\n' });
        if (lines.Length > 0)
        {
            return lines[0];
        }
        return "";
    }

    #endregion
}
