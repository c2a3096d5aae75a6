/*
 * Renders a calendar page in one of four views (a single day, a Monday-to-Sunday week, upcoming
 * appointments from today, or the past thirty days) as HTML strings written into Literal
 * placeholders. Page_Init picks the view and the target date from the session's search type and
 * its eight-character search text, and resets both when they do not parse. Page_Load fetches the
 * appointments for the view's date range through _srv, then builds the list body, header,
 * navigation bar, command buttons and footer in turn. The list builders move a day cursor
 * alongside the appointment array, so date headers are interleaved with the entries. Each entry
 * links to Appnt.aspx through an encoded ID.
 */
using System;
using System.Text;
using ZenreTix.MobileMail;
using System.Web;

/// <summary>
/// Calendar ページ(日予定/週予定/過去予定/現在予定) のコードビハインド
/// </summary>
public class Calendar : PageBaseS
{
    /// <summary>
    /// Page_Load writes the Text of every placeholder except Head1. LiteralError is written only
    /// when the er query value is present on a first request.
    /// </summary>
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.WebControls.Literal LiteralHeader;
    protected System.Web.UI.WebControls.Literal LiteralNavigator;
    protected System.Web.UI.WebControls.Literal LiteralError;
    protected System.Web.UI.WebControls.Literal LiteralArchive;
    protected System.Web.UI.WebControls.Literal LiteralCommand;
    protected System.Web.UI.WebControls.Literal LiteralFooter;

    /// <summary>
    /// View chosen in Page_Init. It keeps the enum's default value when the session holds no valid
    /// search.
    /// </summary>
    protected CalendarTypeEnum _calendarType;
    /// <summary>
    /// Target day, which defaults to today when the session holds no valid search.
    /// </summary>
    protected DateTime _targetDate = DateTime.Today;

    protected void Page_Init(object sender, EventArgs e)
    {
        // The base setup and service setup run before the _session reads below, and Page_Load
        // later relies on _srv.
        base.Page_Init(sender, e);
        base.InitAccountInfo();
        base.InitService(_session);

        // 前準備
        _session.UniqueId = "";
        _session.OtherUserName = "";
        // Only a positive search type with exactly eight characters of search text is accepted.
        // Anything else clears both values, so no stale search is carried forward.
        if ((_session.FindType > 0) && (_session.FindText.Length == 8))
        {
            DateTime date;
            // Splits the text into four year digits, two month digits and two day digits joined by
            // slashes, so TryParse receives a slash-separated date. It parses with the current
            // culture.
            string buf = string.Format("{0}/{1}/{2}", _session.FindText.Substring(0, 4), _session.FindText.Substring(4, 2), _session.FindText.Substring(6, 2));
            if (DateTime.TryParse(buf, out date))
            {
                // The search type is cast straight to the view enum without a range check. A value
                // outside the four views leaves every branch in Page_Load unmatched.
                _calendarType = (CalendarTypeEnum)_session.FindType;
                _targetDate = date;
            }
            else
            {
                // Unparseable text, such as a month of 13, drops the search and falls back to the
                // default view and today.
                _session.FindType = 0;
                _session.FindText = "";
            }
        }
        else
        {
            _session.FindType = 0;
            _session.FindText = "";
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // The error message appears only on a first request that carries an er query value.
        if (IsPosted() == false)
        {
            // エラーページからの呼び出し？
            if (Request.QueryString["er"] != null)
            {
                LiteralError.Visible = true;
                LiteralError.Text = "<FONT color='red'>日付を正しく設定してください。</FONT><BR>";
            }
        }

        // データ取得
        int nMaxCount = ApplicationUtility.GetConfigMaxItemCount();
        // Only the past view passes true here; the future view passes a literal false below.
        bool showAllEvent = ((this._calendarType == CalendarTypeEnum.CalendarTypeEnumPastList) ? true : false);
        bool isOver = false;
        DateTime startDate;
        DateTime endDate;
        // Stays null when the view matches none of the four branches. In that case LiteralArchive
        // is not written and GenHeader omits its navigation buttons.
        AppointmentItem[] items = null;
        if (_calendarType == CalendarTypeEnum.CalendarTypeEnumDay)
        {
            startDate = _targetDate;
            // The end date is exclusive-style: the next midnight, one day after the target.
            endDate = _targetDate.AddDays(1);
            items = _srv.GetAppointmentList(startDate, endDate, showAllEvent, 0, nMaxCount * 2, ref isOver);
            LiteralArchive.Text = GenArchiveDay(items);
        }
        else if (_calendarType == CalendarTypeEnum.CalendarTypeEnumWeek)
        {
            // Converts DayOfWeek, where Sunday is 0, into a Monday-based offset. A Wednesday (3)
            // gives 2, so the start moves back two days to Monday; a Sunday gives 6, so it moves
            // back six days.
            int wd = (int)_targetDate.DayOfWeek;
            if (wd == 0)
            {
                wd = 6; // DayOfWeek enum は、0 が「日曜日」、1 が「月曜日」 なので、
            }
            else
            {
                wd--; // 0(月曜)--6(日曜) に補正する。
            }
            startDate = _targetDate.AddDays(-1 * wd);
            // Seven days from Monday, so the list covers Monday through Sunday.
            endDate = startDate.AddDays(7);
            items = _srv.GetAppointmentList(startDate, endDate, showAllEvent, 0, nMaxCount * 2, ref isOver);
            LiteralArchive.Text = GenArchiveList(items, startDate, endDate);
        }
        else if (_calendarType == CalendarTypeEnum.CalendarTypeEnumFutureList)
        {
            // The future view always starts today and ignores _targetDate.
            startDate = DateTime.Today;
            endDate = startDate.AddDays(32);    // 未来は一ヶ月程度ずつ表示
            items = _srv.GetAppointmentList(startDate, endDate, false, 0, nMaxCount * 2, ref isOver);
            LiteralArchive.Text = GenArchiveList(items, startDate, endDate);
        }
        else if (_calendarType == CalendarTypeEnum.CalendarTypeEnumPastList)
        {
            // The range is from thirty days ago up to today. GenArchiveListPast walks it
            // backwards, newest first.
            startDate = DateTime.Today.AddDays(-30);    // 過去は降順表示なので、１か月分ずつ取得
            endDate = DateTime.Today;
            items = _srv.GetAppointmentList(startDate, endDate, showAllEvent, 0, nMaxCount * 2, ref isOver);
            LiteralArchive.Text = GenArchiveListPast(items, startDate, endDate);
        }

        // ヘッダ等生成
        LiteralHeader.Text = GenHeader(items);

        // ナビバー 等生成
        LiteralNavigator.Text = GenNavigator();

        // コマンド 生成
        LiteralCommand.Text = GenCommand(_targetDate);

        // フッター生成
        LiteralFooter.Text = base.GenFooter(true);
    }

    /// <summary>
    /// ヘッダ取得
    /// </summary>
    protected string GenHeader(AppointmentItem[] items)
    {
        // Any view other than day, week or past, including an unrecognized value, gets the
        // current-list title.
        string title = "";
        switch (_calendarType)
        {
            case CalendarTypeEnum.CalendarTypeEnumDay: title = "日予定"; break;
            case CalendarTypeEnum.CalendarTypeEnumWeek: title = "週予定"; break;
            case CalendarTypeEnum.CalendarTypeEnumPastList: title = "過去予定表"; break;
            default: title = "現在予定表"; break;
        }
        StringBuilder sb = new StringBuilder();
        sb.Append("<header>");
        sb.Append("<div class=\"body\">");
        sb.Append(string.Format("<div class=\"title\">{0}</div>", title));
        // The previous, today and next buttons are emitted only for the day and week views, and
        // only when items were fetched.
        if (items != null) // エラー表示時、ナビゲーションボタンを表示しない。
        {
            if (_calendarType == CalendarTypeEnum.CalendarTypeEnumDay)
            {
                sb.Append("<div class=\"button\">");
                sb.Append("<div class=\"buttonNavi\">");
                sb.Append("<p class=\"btn\">");
                // The previous and next links step one day from the target; the middle link jumps
                // to today.
                sb.Append(string.Format("<a href=\"Calendar.aspx?p={0}\">＜</a>", _session.EncodeDateFind(CalendarTypeEnum.CalendarTypeEnumDay, _targetDate.AddDays(-1))));
                sb.Append("</p>");
                sb.Append("</div>");
                sb.Append("</div>");
                sb.Append("<div class=\"button\">");
                sb.Append("<div class=\"buttonNavi\">");
                sb.Append("<p class=\"btn\">");
                sb.Append(string.Format("<a href=\"Calendar.aspx?p={0}\">当日</a>", _session.EncodeDateFind(CalendarTypeEnum.CalendarTypeEnumDay, DateTime.Today)));
                sb.Append("</p>");
                sb.Append("</div>");
                sb.Append("</div>");
                sb.Append("<div class=\"button\">");
                sb.Append("<div class=\"buttonNavi\">");
                sb.Append("<p class=\"btn\">");
                sb.Append(string.Format("<a href=\"Calendar.aspx?p={0}\">＞</a>", _session.EncodeDateFind(CalendarTypeEnum.CalendarTypeEnumDay, _targetDate.AddDays(1))));
                sb.Append("</p>");
                sb.Append("</div>");
                sb.Append("</div>");
            }
            else if (_calendarType == CalendarTypeEnum.CalendarTypeEnumWeek)
            {
                sb.Append("<div class=\"button\">");
                sb.Append("<div class=\"buttonNavi\">");
                sb.Append("<p class=\"btn\">");
                // The week links step seven days from the target. The target can be any day in the
                // week, because Page_Load recomputes the Monday.
                sb.Append(string.Format("<a href=\"Calendar.aspx?p={0}\">＜</a>", _session.EncodeDateFind(CalendarTypeEnum.CalendarTypeEnumWeek, _targetDate.AddDays(-7))));
                sb.Append("</p>");
                sb.Append("</div>");
                sb.Append("</div>");
                sb.Append("<div class=\"button\">");
                sb.Append("<div class=\"buttonNavi\">");
                sb.Append("<p class=\"btn\">");
                sb.Append(string.Format("<a href=\"Calendar.aspx?p={0}\">当週</a>", _session.EncodeDateFind(CalendarTypeEnum.CalendarTypeEnumWeek, DateTime.Today)));
                sb.Append("</p>");
                sb.Append("</div>");
                sb.Append("</div>");
                sb.Append("<div class=\"button\">");
                sb.Append("<div class=\"buttonNavi\">");
                sb.Append("<p class=\"btn\">");
                sb.Append(string.Format("<a href=\"Calendar.aspx?p={0}\">＞</a>", _session.EncodeDateFind(CalendarTypeEnum.CalendarTypeEnumWeek, _targetDate.AddDays(7))));
                sb.Append("</p>");
                sb.Append("</div>");
                sb.Append("</div>");
            }
        }
        // The search button is always present. It carries the current view and target date to
        // FindDate.aspx.
        sb.Append("<div class=\"button\">");
        sb.Append("<div class=\"buttonNavi\">");
        sb.Append("<p class=\"btn\">");
        sb.Append(string.Format("<a href=\"FindDate.aspx?p={0}\">", _session.EncodeDateFind(_calendarType, _targetDate)));
        sb.Append("&nbsp;検索&nbsp;</a></p>");
        sb.Append("</div>");
        sb.Append("</div>");
        sb.Append("</header>");
        return sb.ToString();
    }

    /// <summary>
    /// ナビバー 取得
    /// </summary>
    protected string GenNavigator()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("<nav>");
        sb.Append("<div class=\"body\">");

        sb.Append("<div class=\"button\">");
        // The new-appointment link passes UrlFullParameter, while the other links pass
        // UrlDefaultParameter plus a page-type value.
        sb.Append(string.Format("<a href=\"NewAppnt.aspx?p={0}\">", this.UrlFullParameter));
        sb.Append("<img src=\"images/newButton.jpg\" width=\"42\" height=\"42\" /><div>新規</div>");
        sb.Append("</a>");
        sb.Append("</div>");

        sb.Append("<div class=\"button\">");
        sb.Append("<img src=\"Images/hsep.gif\">");
        sb.Append("</div>");

        sb.Append("<div class=\"button\">");
        sb.Append(string.Format("<a href=\"Inbox.aspx?p={0}&f={1}\">", this.UrlDefaultParameter, this.GetPageTypeValue(PageTypeEnum.PageTypeEnumUnreadInbox)));
        sb.Append("<img src=\"images/EmailButton.jpg\" width=\"42\" height=\"42\" /><div>メール</div>");
        sb.Append("</a>");
        sb.Append("</div>");

        sb.Append("<div class=\"button\">");
        // The calendar button opens the configured default view at today, not the current view.
        sb.Append(string.Format("<a href=\"Calendar.aspx?p={0}\">", _session.EncodeDateFind(ApplicationUtility.GetConfigCalendarDefault(), DateTime.Today)));
        sb.Append("<img src=\"images/DiaryButton.jpg\" width=\"42\" height=\"42\" /><div>予定</div>");
        sb.Append("</a>");
        sb.Append("</div>");

        sb.Append("<div class=\"button\">");
        sb.Append(string.Format("<a href=\"Tasks.aspx?p={0}&f={1}\">", this.UrlDefaultParameter, this.GetPageTypeValue(PageTypeEnum.PageTypeEnumTasks)));
        sb.Append("<img src=\"images/btn-todo-passive.gif\" width=\"42\" height=\"42\" /><div>仕事</div>");
        sb.Append("</a>");
        sb.Append("</div>");

        sb.Append("<div class=\"button\">");
        sb.Append(string.Format("<a href=\"Contacts.aspx?p={0}&f={1}\">", this.UrlDefaultParameter, this.GetPageTypeValue(PageTypeEnum.PageTypeEnumContacts)));
        sb.Append("<img src=\"images/CompanyButton.jpg\" width=\"42\" height=\"42\" /><div>連絡先</div>");
        sb.Append("</a>");
        sb.Append("</div>");

        sb.Append("<div class=\"button\">");
        sb.Append(string.Format("<a href=\"Notes.aspx?p={0}&f={1}\">", this.UrlDefaultParameter, this.GetPageTypeValue(PageTypeEnum.PageTypeEnumNotes)));
        sb.Append("<img src=\"images/btn-note-passive.png\" width=\"42\" height=\"42\" /><div>メモ</div>");
        sb.Append("</a>");
        sb.Append("</div>");

        sb.Append("</div>");
        sb.Append("</nav>");
        return sb.ToString();
    }

    protected void appendDateHeader(StringBuilder sb, DateTime date)
    {
        // Saturday and Sunday headers use the headg class; every other day uses head.
        if ((date.DayOfWeek == DayOfWeek.Saturday) || (date.DayOfWeek == DayOfWeek.Sunday))
        {
            sb.Append("<div class=\"headg\">"); // 土日曜日
        }
        else
        {
            sb.Append("<div class=\"head\">");
        }
        // Both the short date and the abbreviated weekday name follow the current culture.
        sb.Append(string.Format("<div class=\"date\">{0}({1})</div>", date.ToShortDateString(), date.ToString("ddd")));
        sb.Append("</div>");
    }

    /// <summary>
    /// リスト＜日＞ ボディ部表示 取得
    /// </summary>
    protected string GenArchiveDay(AppointmentItem[] items)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("<list>");
        // A null array means the fetch failed, so an error message replaces the list.
        if (items == null)
        {
            sb.Append("予定情報を正しく取得できませんでした。");
        }
        else
        {
            // ヘッダ部表示
            appendDateHeader(sb, _targetDate);

            // 1件もない
            if (items.Length == 0)
            {
                sb.Append("<div class=\"nodata bb\">予定は登録されていません。</div>");
            }
            else
            {
                foreach (AppointmentItem item in items)
                {
                    string subject;
                    if (!item.AlldayEvent)
                    {
                        subject = item.StartTime.ToShortTimeString() + "- " + item.Subject;
                        // An item whose start falls on another day gets a zero-padded month/day
                        // prefix. A start of March 5 gives "03/05 " before the time.
                        if (_targetDate != item.StartTime.Date)
                        {
                            subject = string.Format("{0,2:00}/{1,2:00} ", item.StartTime.Month, item.StartTime.Day) + subject;
                        }
                    }
                    else
                    {
                        subject = "終日 " + item.Subject;
                    }
                    // Subject and body are cut to 37 characters plus "...", so each shows at most
                    // 40 characters.
                    if (subject.Length > 37)
                    {
                        subject = subject.Substring(0,37) + "...";
                    }
                    string body = GetFirstLine(item.Description);
                    if (body.Length > 37)
                    {
                        body = body.Substring(0, 37) + "...";
                    }
                    
                    // ボディ
                    sb.Append("<div class=\"body\">");
                    sb.Append(string.Format("<a href=\"Appnt.aspx?p={0}\">", _session.EncodeUniqueId(item.UniqueID)));
                    // Both strings are HTML-encoded after truncation, so the 37-character limit
                    // counts raw characters, not entities.
                    sb.Append(string.Format("<div class=\"main2\">{0}<br>{1}</div>", Server.HtmlEncode(subject), Server.HtmlEncode(body)));
                    sb.Append("<div class=\"navi\">&gt;</div>");
                    sb.Append("</a>");
                    sb.Append("</div>");
                }
            }
        }
        sb.Append("</list>");
        return sb.ToString();
    }

    /// <summary>
    /// リスト＜週/現在＞ ボディ部表示 取得
    /// </summary>
    protected string GenArchiveList(AppointmentItem[] items, DateTime startDate, DateTime endDate)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("<list>");
        if (items == null)
        {
            sb.Append("予定情報を正しく取得できませんでした。");
        }
        else
        {
            // The cursor starts at startDate. For each item it prints headers for every day up to
            // and including the item's date, then prints the item. If a week starts on Monday and
            // the first item falls on Wednesday, the Monday, Tuesday and Wednesday headers come
            // before that item.
            DateTime loopDate = startDate;
            foreach (AppointmentItem item in items)
            {
                // The cursor only moves forward. The output has one header per day only when the
                // items arrive in ascending start order; a later item on an earlier day gets no
                // new header.
                while (loopDate <= item.StartTime.Date)
                {
                    // ヘッダ表示
                    appendDateHeader(sb, loopDate);

                    // ループ
                    loopDate = loopDate.AddDays(1);
                }

                // 文字列
                string subject;
                if (!item.AlldayEvent)
                {
                    subject = item.StartTime.ToShortTimeString() + "- " + item.Subject;
                }
                else
                {
                    subject = "終日 " + item.Subject;
                }
                if (subject.Length > 37)
                {
                    subject = subject.Substring(0, 37) + "...";
                }
                string body = GetFirstLine(item.Description);
                if (body.Length > 37)
                {
                    body = body.Substring(0, 37) + "...";
                }

                // ボディ
                sb.Append("<div class=\"body\">");
                sb.Append(string.Format("<a href=\"Appnt.aspx?p={0}\">", _session.EncodeUniqueId(item.UniqueID)));
                sb.Append(string.Format("<div class=\"main2\">{0}<br>{1}</div>", Server.HtmlEncode(subject), Server.HtmlEncode(body)));
                sb.Append("<div class=\"navi\">&gt;</div>");
                sb.Append("</a>");
                sb.Append("</div>");
            }
            // Fills headers for the days after the last item, up to but not including endDate. An
            // empty week still shows all seven days.
            while (loopDate < endDate)
            {
                // ヘッダ表示
                appendDateHeader(sb, loopDate);

                // ループ
                loopDate = loopDate.AddDays(1);
            }
        }
        sb.Append("</list>");
        return sb.ToString();
    }

    protected string GenArchiveListPast(AppointmentItem[] items, DateTime startDate, DateTime endDate)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("<list>");
        if (items == null)
        {
            sb.Append("予定情報を正しく取得できませんでした。");
        }
        else
        {
            // Mirrors GenArchiveList in reverse: the cursor starts at endDate (today) and steps
            // back one day at a time, so headers follow the items only when the items arrive
            // newest first.
            DateTime loopDate = endDate;
            foreach (AppointmentItem item in items)
            {
                // Emits headers for every day from the cursor back to the item's date, then the
                // item itself.
                while (loopDate >= item.StartTime.Date)
                {
                    // ヘッダ表示
                    appendDateHeader(sb, loopDate);

                    // ループ
                    loopDate = loopDate.AddDays(-1);
                }

                // 文字列
                string subject;
                if (!item.AlldayEvent)
                {
                    subject = item.StartTime.ToShortTimeString() + "- " + item.Subject;
                }
                else
                {
                    subject = "終日 " + item.Subject;
                }
                if (subject.Length > 37)
                {
                    subject = subject.Substring(0, 37) + "...";
                }
                string body = GetFirstLine(item.Description);
                if (body.Length > 37)
                {
                    body = body.Substring(0, 37) + "...";
                }

                // ボディ
                sb.Append("<div class=\"body\">");
                sb.Append(string.Format("<a href=\"Appnt.aspx?p={0}\">", _session.EncodeUniqueId(item.UniqueID)));
                sb.Append(string.Format("<div class=\"main2\">{0}<br>{1}</div>", Server.HtmlEncode(subject), Server.HtmlEncode(body)));
                sb.Append("<div class=\"navi\">&gt;</div>");
                sb.Append("</a>");
                sb.Append("</div>");
            }
            // The loop stops while the cursor is still after startDate, so the oldest day of the
            // range gets a header only when an item lies on it.
            while (loopDate > startDate)
            {
                // ヘッダ表示
                appendDateHeader(sb, loopDate);

                // ループ
                loopDate = loopDate.AddDays(-1);
            }
        }
        sb.Append("</list>");
        return sb.ToString();
    }

    /// <summary>
    /// コマンド 取得
    /// </summary>
    protected string GenCommand(DateTime date)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("<cmd>");
        sb.Append("<div class=\"body\">");
        // Each view shows buttons for the other views only. An unrecognized view value shows all
        // four.
        if (_calendarType != CalendarTypeEnum.CalendarTypeEnumDay)
        {
            sb.Append("<div class=\"button\">");
            sb.Append("<div class=\"buttonCmd\">");
            // The day and week buttons always open at today, whatever the target date.
            sb.Append(string.Format("<p class=\"btn\"><a href=\"Calendar.aspx?p={0}\">日表示</a></p>", _session.EncodeDateFind(CalendarTypeEnum.CalendarTypeEnumDay, DateTime.Today)));
            sb.Append("</div>");
            sb.Append("</div>");
        }
        if (_calendarType != CalendarTypeEnum.CalendarTypeEnumWeek)
        {
            sb.Append("<div class=\"button\">");
            sb.Append("<div class=\"buttonCmd\">");
            sb.Append(string.Format("<p class=\"btn\"><a href=\"Calendar.aspx?p={0}\">週表示</a></p>", _session.EncodeDateFind(CalendarTypeEnum.CalendarTypeEnumWeek, DateTime.Today)));
            sb.Append("</div>");
            sb.Append("</div>");
        }
        if (_calendarType != CalendarTypeEnum.CalendarTypeEnumFutureList)
        {
            sb.Append("<div class=\"button\">");
            sb.Append("<div class=\"buttonCmd\">");
            // The current-list and past buttons carry _targetDate instead of today.
            sb.Append(string.Format("<p class=\"btn\"><a href=\"Calendar.aspx?p={0}\">現在予定</a></p>", _session.EncodeDateFind(CalendarTypeEnum.CalendarTypeEnumFutureList, _targetDate)));
            sb.Append("</div>");
            sb.Append("</div>");
        }
        if (_calendarType != CalendarTypeEnum.CalendarTypeEnumPastList)
        {
            sb.Append("<div class=\"button\">");
            sb.Append("<div class=\"buttonCmd\">");
            sb.Append(string.Format("<p class=\"btn\"><a href=\"Calendar.aspx?p={0}\">過去予定</a></p>", _session.EncodeDateFind(CalendarTypeEnum.CalendarTypeEnumPastList, _targetDate)));
            sb.Append("</div>");
            sb.Append("</div>");
        }
        sb.Append("</div>");
        sb.Append("</cmd>");
        return sb.ToString();
    }

    /// <summary>
    /// 文字列の 一行目だけ 取得
    /// </summary>
    private string GetFirstLine(string s)
    {
        // CRLF is folded to LF before splitting, so Windows and Unix line ends both end the first
        // line; a lone CR does not.
        string[] lines = s.Replace("\r\n", "\n").Split('\n');
        if (lines.Length > 0)
        {
            return lines[0];
        }
        else
        {
            return "";
        }
    }
}
