/*
 * Lets the user pick a year-month and a day and opens the calendar's day view for that date.
 * Page_Init reads the session's search state: when FindText is eight characters and parses as a
 * date, it becomes the starting date and FindType the calendar view; otherwise today and day view
 * are used. GenHeader's back link returns to the calendar at that view and date, and GenArchive
 * renders the selectors with a search link that posts cmd back here. Page_Load redirects on a
 * valid posted date and shows an error otherwise.
 */
using System;

public class FindDate : ZenreTix.MobileMail.PageBaseS, System.Web.SessionState.IRequiresSessionState {
    protected System.Web.UI.HtmlControls.HtmlHead Head;
    protected System.Web.UI.WebControls.Literal LiteralHeader;
    protected System.Web.UI.WebControls.Literal LiteralError;
    protected System.Web.UI.WebControls.Literal LiteralArchive;
    protected System.Web.UI.WebControls.Literal LiteralFooter;

    protected new void Page_Init(Object sender, EventArgs e) {
	    base.Page_Init(sender, e);
        InitAccountInfo();
        InitService(_session);

        // The eight characters are cut 4-2-2 and joined with slashes before TryParse; text that
        // does not parse leaves both defaults in place.
        if (_session.FindType >= 0 && _session.FindText.Length == 8) {
            string strDate = String.Format("{0}/{1}/{2}",
                _session.FindText.Substring(0, 4), _session.FindText.Substring(4, 2), _session.FindText.Substring(6, 2));

            DateTime targetDate;
            if (DateTime.TryParse(strDate, out targetDate) == true) {
                _calendarType = (ZenreTix.MobileMail.CalendarTypeEnum)_session.FindType;
                _targetDate = targetDate;
            }
        }
    }

    protected void Page_Load(Object sender, EventArgs e) {
        if (IsPosted()) {
            int cmd = GetFormInt("cmd");
            if (cmd == CMD_FIND) {
                int ym = GetFormInt("DDYearMonth");
                // DDYearMonth packs year and month into one number: 100012 gives year 1000 and
                // month 12.
                int year = ym / 100;
                int month = ym % 100;
                int day = GetFormInt("DDDay");
                try {
                    // An impossible day such as 31 in month 4, or a zero month or day, makes the
                    // DateTime constructor throw ArgumentOutOfRangeException, caught below as
                    // ArgumentException. Response.Redirect ends the request with a
                    // ThreadAbortException, which this catch does not stop.
                    DateTime targetDate = new DateTime(year, month, day);
                    Response.Redirect(String.Format("Calendar.aspx?p={0}", _session.EncodeDateFind(ZenreTix.MobileMail.CalendarTypeEnum.CalendarTypeEnumDay, targetDate)));
                } catch (ArgumentException) {
                    // After an error the method goes on to render the page, so the message appears
                    // along with the rest of the page.
                    LiteralError.Text = "<div class=\"err\">正しい日付を設定してください。</div>";
                }
            }
        }

        LiteralHeader.Text = GenHeader();
        // The selectors are drawn from _targetDate, the session date, not from the values just
        // posted.
        LiteralArchive.Text = GenArchive(_targetDate);
        LiteralFooter.Text = GenFooter(false);
    }

    protected void Page_Unload(Object sender, EventArgs e) {
        _srv = null;
    }

    protected string GenHeader() {
	    System.Text.StringBuilder sb = new System.Text.StringBuilder();
        sb.Append("<header>");
        sb.Append("<div class=\"body\">");
        sb.Append("<div class=\"title\">日付検索</div>");
        sb.Append("<div class=\"button\">");
        sb.Append("<div class=\"btnHeadCmd\">");
        sb.Append(String.Format("<p class=\"btn\"><a href=\"Calendar.aspx?p={0}\">　戻る　</a></p>", 
            _session.EncodeDateFind(_calendarType, _targetDate)));
        sb.Append("</div>");
        sb.Append("</div>");
        sb.Append("</div>");
        sb.Append("</header>");
        return sb.ToString();
    }

    /// <summary>
    /// Defaults used when the session holds no usable search date: day view and today.
    /// </summary>
    protected ZenreTix.MobileMail.CalendarTypeEnum _calendarType = ZenreTix.MobileMail.CalendarTypeEnum.CalendarTypeEnumDay;
    protected DateTime _targetDate = DateTime.Today;

    protected string GenArchive(System.DateTime date) {
	    System.Text.StringBuilder sb = new System.Text.StringBuilder();
        sb.Append("<archive>");
        sb.Append("<div class=\"body\">");
        sb.Append("<div class=\"frow\">");
            sb.Append("<div class=\"data\">");
            sb.Append(GenYearMonthList(date.Year, date.Month));
            sb.Append("</div>");
            sb.Append("<div class=\"label\">月</div>");

            sb.Append("<div class=\"data\">");
            sb.Append(GenDayList(date.Day));
            sb.Append("</div>");
            sb.Append("<div class=\"label\">日</div>");

	        sb.Append("<div class=\"sep\">");
	        sb.Append("</div>");
	        sb.Append("<div class=\"button\">");
	        sb.Append("<div class=\"buttonNavi\">");
	        // The search link passes this page's URL with its current query string and CMD_FIND to
	        // the client function onAct; Page_Load acts only when the posted cmd equals CMD_FIND.
	        sb.Append(String.Format("<p class=\"btn\"><a href=\"javascript:onAct('FindDate.aspx{0}',{1})\">&nbsp;検索&nbsp;</a></p>", GetQueryParamString(), CMD_FIND));
            sb.Append("</div>");
            sb.Append("</div>");
        sb.Append("</div>");
	    sb.Append("</div>");
	    sb.Append("</archive>");
        return sb.ToString();
    }

    protected string GenCommand() {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        sb.Append("<cmd>");
        sb.Append("<div class=\"body\">");

        sb.Append("<div class=\"button\">");
        sb.Append("<div class=\"buttonAction\">");
        sb.Append(String.Format("<p class=\"btn\"><a href=\"javascript:onAct('FindRecip.aspx{0}',{1})\">連絡先から検索</a></p>", GetQueryParamString(), CMD_FIND/*連絡先から検索*/));
        sb.Append("</div>");
        sb.Append("</div>");
        sb.Append("<div class=\"sep\">");
        sb.Append("</div>");
        sb.Append("<div class=\"button\">");
        sb.Append("<div class=\"buttonAction\">");
        sb.Append(String.Format("<p class=\"btn\"><a href=\"javascript:onAct('FindRecip.aspx{0}',{1})\">グローバル連絡帳から検索</a></p>", GetQueryParamString(), CMD_FINDG/*グローバル連絡帳から検索*/));
        sb.Append("</div>");
        sb.Append("</div>");

        sb.Append("</div>");
        sb.Append("</cmd>");
        return sb.ToString();
    }

    protected new System.Web.Profile.DefaultProfile Profile {
        get { return (System.Web.Profile.DefaultProfile) Context.Profile; }
    }

    protected new ASP.global_asax ApplicationInstance {
        get { return (ASP.global_asax) Context.ApplicationInstance; }
    }
    

}
