/*
 * Builds and handles a mobile page for creating a calendar appointment. Page_Init prepares the
 * account and service from the session before Page_Load runs. On a first visit, Page_Load seeds a
 * new item with rounded current times. With ?m=1 it also copies the subject and body of the mail
 * message named by the session. On a post with the save command, saveItem reads the date, time and
 * text fields, checks them, creates the appointment and redirects to that day in the calendar.
 * GenArchive and GenCommand emit the form fields and the save button whose names and command
 * saveItem and Page_Load read back.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.SessionState;
using System.Text;
using ZenreTix.MobileMail;

public partial class NewAppnt : PageBaseS, IRequiresSessionState
{
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.WebControls.Literal LiteralHeader;
    /// <summary>
    /// saveItem makes this visible and fills it when the date is invalid or the start is after the
    /// end.
    /// </summary>
    protected System.Web.UI.WebControls.Literal LiteralError;
    protected System.Web.UI.WebControls.Literal LiteralArchive;
    protected System.Web.UI.WebControls.Literal LiteralCommand;
    protected System.Web.UI.WebControls.Literal LiteralFooter;

    protected System.Web.Profile.DefaultProfile Profile{
        get{ return (System.Web.Profile.DefaultProfile)Context.Profile; }
    }

    protected ASP.global_asax ApplicationInstance
    {
        get{ return (ASP.global_asax)Context.ApplicationInstance; }
    }


    protected void Page_Init(object sender, EventArgs e)
    {
        // 初期化処理
        base.Page_Init(sender, e);
        // The base Page_Init runs first; InitService is then given _session, and Page_Load and
        // saveItem later use both _srv and _session.
        InitAccountInfo();
        InitService(_session);
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // A fresh item is built on every request. On a post saveItem fills it from the form, so
        // a rejected post redisplays what the user entered.
        AppointmentItem item = new AppointmentItem();

        // 投稿チェック
        if(IsPosted())
        {
            // 保存
            int cmd = GetFormInt("cmd");
            // CMD_SAVE is the command that the Save button passes to onAct in GenCommand.
            if(cmd == CMD_SAVE){
                // On success saveItem redirects away; on a rejected date or time order it only
                // sets LiteralError and returns, so rendering below continues with the values it
                // put into item.
                saveItem(item);
            }
        }
        else
        {
            // 初期化
            item.StartTime = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, DateTime.Now.Hour, DateTime.Now.Minute / 5 * 5, 0);
            // StartTime is the current time rounded down to a 5-minute step, so it matches an
            // option in GenMinList. For example, 14:37 gives 14:35 and the end becomes 15:35.
            // saveItem builds both times on one day, so after 23:00 the end stays at 23:55.
            item.EndTime = item.StartTime.Hour < 23 ? item.StartTime.AddHours(1) : item.StartTime.Date.AddHours(23).AddMinutes(55);

            // メッセージから作成
            // ?m=1
            if(GetQueryInt("m") == 1)
            {
                // 引用先メールメッセージ
                MessageItem mail = _srv.GetMailMessage(_session.UniqueId, _session.FolderName);
                // When no message is found, subject and description stay as the new
                // AppointmentItem left them.
                if (mail != null ){
                    item.Subject = mail.Subject;
                    item.Description = mail.TextBody;
                }
            }
            else
            {
                // 件名と本文を空に
                item.Subject = "";
                item.Description = "";
            }
        }

        // 各コンテンツ生成
        LiteralHeader.Text = GenHeader();
        // All generated markup comes from item, so a first visit shows the seeded values and a
        // rejected post shows what was entered.
        LiteralArchive.Text = GenArchive(item);
        LiteralCommand.Text = GenCommand();
        LiteralFooter.Text = GenFooter(false);
    }

    protected void Page_Unload(object sender, EventArgs e)
    {
        // Drops the service reference at the end of each request.
        _srv = null;
    }

    // データの保存
    protected void saveItem(AppointmentItem item)
    {
        try
        {
            // 入力値を取得
            int ym = GetFormInt("DDYearMonth");
            // The posted year-month value is read as year times 100 plus month, so a value ending
            // in 07 gives month 7 and the digits before it give the year.
            int year = ym / 100;
            int month = ym % 100;
            int day = GetFormInt("DDDay");
            int stHour = GetFormInt("ddStHour");
            int stMin = GetFormInt("ddStMin");
            int edHour = GetFormInt("ddEdHour");
            int edMin = GetFormInt("ddEdMin");

            // 項目の設定(エラー時もこの入力値で再表示する)
            // Only trailing whitespace is removed, so leading indentation typed in the fields is
            // kept.
            item.Subject = GetFormString("TextSubject").TrimEnd();
            item.Description = GetFormString("TextDesc").TrimEnd();
            // Day 1 is used first, so these succeed for any valid year, month, hour and minute,
            // and the item holds the entered values before the real day is tried. If one of those
            // is out of range, the throw comes here and the item keeps its earlier times.
            item.StartTime = new DateTime(year, month, 1, stHour, stMin, 0);
            item.EndTime = new DateTime(year, month, 1, edHour, edMin, 0);

            // 時刻設定
            DateTime stTime = new DateTime(year, month, day, stHour, stMin, 0);
            // Start and end always share the same day. An impossible date, such as day 31 in a
            // 30-day month, throws ArgumentOutOfRangeException and is handled below; the page
            // then shows the entered month and times on day 1.
            DateTime edTime = new DateTime(year, month, day, edHour, edMin, 0);
            // The times are stored before the order check, so a rejected order is redisplayed as
            // entered.
            item.StartTime = stTime;
            item.EndTime = edTime ;

            // 時刻チェック
            if(stTime > edTime)
            {
                LiteralError.Visible = true;
                LiteralError.Text = "<div class=\"errmsg\">時刻を正しく設定してください。</div>";
                return;
            }

            // 予定の作成。
            _srv.CreateAppointment(item);

        }
        catch(ArgumentOutOfRangeException)
        {
            LiteralError.Visible = true;
            LiteralError.Text = "<div class=\"errmsg\">日付を正しく設定してください。</div>";
            return;
        }
        catch(Exception ex)
        {
            _logger.LogError(ex);
            // code=2 and the default URL parameters are passed to Error.aspx; the entered values
            // are not kept.
            Response.Redirect(GenerateAbsoluteUrl("Error.aspx") + "?p=" + UrlDefaultParameter + "&code=2");
            return;
        }

        // 作成後は作成した場所に移動
        Response.Redirect(GenerateAbsoluteUrl("Calendar.aspx") + "?p=" + _session.EncodeDateFind(CalendarTypeEnum.CalendarTypeEnumDay, item.StartTime.Date));
    }



    /**
     * ヘッダ生成。
     */
    protected string GenHeader()
    {
        StringBuilder sb = new StringBuilder();

        sb.Append("<header>");
        sb.Append("<div class=\"body\">");
        sb.Append("<div class=\"title\">予定作成</div>");
        sb.Append("</div>");
        sb.Append("</header>");

        return sb.ToString();
    }



    /// <summary>
    /// Renders the archive section: year-month and day selects, start and end hour and minute
    /// selects, and the subject and body fields. Every control name matches a form key that
    /// saveItem reads. When there is no item, only an error message is rendered inside the archive
    /// wrapper.
    /// </summary>
    protected string GenArchive(AppointmentItem item)
    {
        StringBuilder sb = new StringBuilder();

        sb.Append("<archive>");
        sb.Append("<div class=\"body\">");

        if(item == null)
        {
            sb.Append("<div class=\"err\">予定情報を取得できませんでした。</div>");
        }
        else
        {
            // 年月日
            sb.Append("<div class=\"frow\">");
            sb.Append("<div class=\"data\">");
            // Year and month share one select. saveItem splits its posted value back into the two
            // parts.
            sb.Append(GenYearMonthList(item.StartTime.Year, item.StartTime.Month));
            sb.Append("</div>");
            sb.Append("<div class=\"label\">月</div>");

            sb.Append("<div class=\"data\">");            
            sb.Append(GenDayList(item.StartTime.Day));
            sb.Append("</div>");
            sb.Append("<div class=\"label\">日</div>");
            sb.Append("</div>");

            // 時間
            sb.Append("<div class=\"frow\">");
            sb.Append("<div class=\"data\">");
            // The St and Ed prefixes give the names ddStHour, ddStMin, ddEdHour and ddEdMin that
            // saveItem reads.
            sb.Append(GenHourList(item.StartTime.Hour, "St"));
            sb.Append("</div>");
            sb.Append("<div class=\"label\">：</div>");
            sb.Append("<div class=\"data\">");
            sb.Append(GenMinList(item.StartTime.Minute, "St"));
            sb.Append("</div>");

            sb.Append("<div class=\"label\">～</div>");
            sb.Append("<div class=\"data\">");
            sb.Append(GenHourList(item.EndTime.Hour, "Ed"));
            sb.Append("</div>");
            sb.Append("<div class=\"label\">：</div>");
            sb.Append("<div class=\"data\">");
            sb.Append(GenMinList(item.EndTime.Minute, "Ed"));
            sb.Append("</div>");
            sb.Append("</div>");

            // 件名
            sb.Append("<div class=\"row\">");
            sb.Append("<div class=\"datap\"><div>件名:</div>");
            // HtmlEncode escapes quotes and markup in the subject, so the text cannot end the
            // value attribute.
            sb.Append(string.Format("<input type=\"text\" name=\"TextSubject\" value=\"{0}\" class=\"vp\">", Server.HtmlEncode(item.Subject)));
            sb.Append("</div>");
            sb.Append("</div>");

            // 本文
            sb.Append("<div class=\"row\">");
            sb.Append("<textarea name=\"TextDesc\" rows=\"6\" class=\"vp\">");
            // The body is encoded the same way, so entered text cannot close the textarea.
            sb.Append(Server.HtmlEncode(item.Description));
            sb.Append("</textarea>");
            sb.Append("</div>");
        }

        sb.Append("</div>");
        sb.Append("</archive>");

        return sb.ToString();
    }



    /// <summary>
    /// Renders the save link that posts back to this page, a separator, and a cancel link.
    /// </summary>
    protected string GenCommand()
    {
        StringBuilder sb = new StringBuilder();


        sb.Append("<cmd>");
        sb.Append("<div class=\"body\">");


        // 0: 保存ボタン

        string actUrl = string.Format("NewAppnt.aspx{0}", GetQueryParamString());

        sb.Append("<div class=\"button\">");
        sb.Append("<div class=\"buttonCmd\">");
        // The action URL carries the current query parameters, so a redisplay after a rejected
        // save keeps them.
        sb.Append(string.Format("<p class=\"btn\"><a href=\"javascript:onAct('{0}',{1})\">保存</a></p>", actUrl, CMD_SAVE));
        sb.Append("</div>");
        sb.Append("</div>");


        // 区切り
        sb.Append("<div class=\"sep\">");
        sb.Append("</div>");


        // 1: キャンセルボタン

        string url = "Calendar.aspx";
        // Cancel returns to the message view when the session holds a message id, and to the
        // calendar otherwise.
        if(_session.UniqueId != string.Empty){
            url = "Message.aspx";
        }

        sb.Append("<div class=\"button\">");
        sb.Append("<div class=\"buttonCmd\">");
        sb.Append("<p class=\"btn\">");
        sb.Append(string.Format("<a href=\"{0}?p={1}\">", url, UrlFullParameter));
        sb.Append("キャンセル</a></p>");
        sb.Append("</div>");
        sb.Append("</div>");


        sb.Append("</div>");
        sb.Append("</cmd>");

        return sb.ToString();
    }



    /*******************************************
     * 時刻を生成
     ********************************************/
    protected string GenHourList(int hour, string prefix)
    {
        StringBuilder sb = new StringBuilder();


        // prefix is placed into the select name, giving for example ddStHour.
        sb.Append(string.Format("<select name=\"dd{0}Hour\" class=\"large\">", prefix));

        for(int x = 0; x < 24; ++x){
            // Values run from 0 to 23 and labels are zero-padded, so 7 shows as 07. An hour
            // outside that range leaves no option marked selected.
            sb.Append(string.Format("<option value=\"{0}\"{1}>{0:00}</option>", x, x == hour ? " selected" : ""));
        }

        sb.Append("</select>");


        return sb.ToString();
    }


    /*******************************************
     * 時刻を生成
     ********************************************/
    protected string GenMinList(int minutes, string prefix)
    {
        StringBuilder sb = new StringBuilder();

        sb.Append(string.Format("<select name=\"dd{0}Min\" class=\"large\">", prefix));

        // Options are 0, 5, … 55, twelve in all, so a minute of 60 or more matches none of them.
        for(int x = 0; x < 60;  x +=5){
            sb.Append(string.Format("<option value=\"{0}\"{1}>{0:00}</option>", x, minutes == x ? " selected" : ""));

            // 初期値が5分未満の場合は特殊で、選択できるように対応する
            if(minutes > x && minutes < x + 5){
                // For example, minutes 37 adds a selected option 37 right after 35, so posting the
                // untouched form returns 37 rather than a rounded value.
                sb.Append(string.Format("<option value=\"{0}\" selected>{0:00}</option>", minutes));
            }
        }

        sb.Append("</select>");

        return sb.ToString();
    }




}
