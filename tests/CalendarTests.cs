/*
 * Drives the calendar pages through Harness. Each test seeds appointments with Add, opens a page
 * with an encoded p, runs it with Harness.Load, then checks the literals' text, the redirect
 * location or the store. Links in the rendered HTML are found with Link and their p decoded back
 * into a SessionParam, so navigation is checked through FindType, FindText, UniqueId and
 * OtherUserName rather than by raw URL. The Calendar and OpenFindDate helpers set _calendarType
 * and _targetDate themselves before loading, the way Page_Init would. Dates are offsets from Today
 * and subjects come from Unique, so items from different tests stay apart.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Web.UI.WebControls;
using Microsoft.Exchange.WebServices.Data;
using Xunit;
using static Harness;
using ZenreTix.MobileMail;

/// <summary>
/// Calendar, Appnt, NewAppnt, OthersCal, FindUser and FindDate driven from behind the licence check
/// against the two stand-ins. taro's calendar is the user's own; hanako shares hers with taro, saburo
/// with nobody. Each test makes its own appointments (unique subjects) in the shared in-memory store.
/// </summary>
public class CalendarTests
{
    /// <summary>
    /// Read once when the type is initialised, so every offset in every test comes from the same
    /// date, even when a run crosses midnight.
    /// </summary>
    static readonly DateTime Today = DateTime.Today;

    // ---- helpers ----

    static SessionParam Session(string user, PageTypeEnum type = PageTypeEnum.PageTypeEnumCalendar)
    {
        // Builds p as the login would, then decodes it, so callers can set UniqueId or
        // OtherUserName and re-encode it.
        return Decode(P(user, type));
    }

    /// <summary>The p of the first link to <paramref name="page"/> whose text holds <paramref name="text"/> (any link when null).</summary>
    static string Link(string html, string page, string text = null)
    {
        // Escaping the page name makes the dot in ".aspx" literal. The capture stops at a double
        // quote, ampersand or apostrophe, so a link that carries &f=... gives only its p.
        foreach (Match m in Regex.Matches(html, Regex.Escape(page) + @"\?p=([^""&']+)"))
        {
            int end = html.IndexOf("</a>", m.Index, StringComparison.Ordinal);
            // Only the text between this match and the next closing anchor is searched. The first
            // link that qualifies wins, so page order matters when several links hold the same
            // text.
            if (text == null || html.Substring(m.Index, end - m.Index).Contains(text)) return m.Groups[1].Value;
        }
        // A missing link fails the test with the page and text in the message, so a bare call to
        // Link works as an assertion.
        throw new Xunit.Sdk.XunitException("no " + page + " link for " + text);
    }

    static void AssertView(string p, CalendarTypeEnum type, DateTime date)
    {
        var s = Decode(p);
        // FindType holds the view as its int value and FindText holds the date as yyyyMMdd, so the
        // time of day is never compared.
        Assert.Equal((int)type, s.FindType);
        Assert.Equal(date.ToString("yyyyMMdd"), s.FindText);
    }

    static string Add(string user, string subject, DateTime start, DateTime end, bool isPrivate = false, string body = "")
    {
        // A plain-text body lets tests match the note exactly as it was stored.
        var a = new Appointment(Mailbox(user)) { Subject = subject, Start = start, End = end, Body = new MessageBody { BodyType = BodyType.Text, Text = body } };
        // A private sensitivity is the case OthersCal must mask.
        if (isPrivate) a.Sensitivity = Sensitivity.Private;
        a.Save(WellKnownFolderName.Calendar);
        // Id is read after Save because saving is what assigns it. This is the value Appnt links
        // carry.
        return a.Id.UniqueId;
    }

    /// <summary>
    /// Reads up to 1000 calendar items and keeps exact subject matches. An array lets Assert.Single
    /// and Assert.Empty count the copies.
    /// </summary>
    static Appointment[] Stored(string user, string subject) =>
        Mailbox(user).FindItems(WellKnownFolderName.Calendar, new ItemView(1000)).Items
            .OfType<Appointment>().Where(a => a.Subject == subject).ToArray();

    /// <summary>The Calendar page for the view in p, set up as its Page_Init leaves it (FindType, FindText).</summary>
    static string Calendar(string p)
    {
        var s = Decode(p);
        // The page must exist before its private fields can be set, so Open comes first.
        var page = Harness.Open<Calendar>("p=" + p);
        Harness.Set(page, typeof(Calendar), "_calendarType", (CalendarTypeEnum)s.FindType);
        // The invariant culture keeps the yyyyMMdd parse from depending on the machine's calendar
        // settings.
        Harness.Set(page, typeof(Calendar), "_targetDate", DateTime.ParseExact(s.FindText, "yyyyMMdd", CultureInfo.InvariantCulture));
        return Harness.Load(page);
    }

    static string Calendar(CalendarTypeEnum type, DateTime date) => Calendar(Session("taro").EncodeDateFind(type, date));

    // ---- Calendar ----

    [Fact]
    public void DayView_ListsTheDay_WithPreviousTodayNext_AndLinks()
    {
        DateTime day = Today.AddDays(60);
        string subject = Unique("日表示");
        string id = Add("taro", subject, day.AddHours(10), day.AddHours(11));
        // An item on the following day checks the end of the day range.
        Add("taro", Unique("翌日"), day.AddDays(1).AddHours(10), day.AddDays(1).AddHours(11));

        string html = Calendar(CalendarTypeEnum.CalendarTypeEnumDay, day);

        Assert.Contains("日予定", html);
        Assert.Contains(subject, html);
        // The assertion uses the bare prefix rather than the unique subject, so no next-day item
        // of any run may leak in.
        Assert.DoesNotContain("翌日", html);
        // The appointment link found by its subject must decode to the id that Save returned.
        Assert.Equal(id, Decode(Link(html, "Appnt.aspx", subject)).UniqueId);
        AssertView(Link(html, "Calendar.aspx", "＜"), CalendarTypeEnum.CalendarTypeEnumDay, day.AddDays(-1));
        // The today link points at Today, not at the day being shown.
        AssertView(Link(html, "Calendar.aspx", "当日"), CalendarTypeEnum.CalendarTypeEnumDay, Today);
        AssertView(Link(html, "Calendar.aspx", "＞"), CalendarTypeEnum.CalendarTypeEnumDay, day.AddDays(1));
        // The date-picker link carries the current view and date, so FindDate's back link can
        // return here.
        AssertView(Link(html, "FindDate.aspx"), CalendarTypeEnum.CalendarTypeEnumDay, day);
        Assert.Contains("NewAppnt.aspx?p=", html);
    }

    [Fact]
    public void WeekView_ListsMondayToSunday_IncludingAnItemBegunTheWeekBefore()
    {
        // (DayOfWeek + 6) % 7 counts days since Monday: Monday gives 0 and Sunday gives 6. If
        // Today+90 is a Thursday (4), (4+6)%7 = 3, and subtracting 3 lands on that week's Monday.
        DateTime monday = Today.AddDays(90 - ((int)Today.AddDays(90).DayOfWeek + 6) % 7);
        string before = Unique("前週から");
        string sunday = Unique("日曜");
        string next = Unique("翌週");
        // Runs from the Saturday before to Tuesday noon, so an item that began before the week
        // still has to be listed.
        Add("taro", before, monday.AddDays(-2).AddHours(9), monday.AddDays(1).AddHours(12));
        Add("taro", sunday, monday.AddDays(6).AddHours(10), monday.AddDays(6).AddHours(11));
        Add("taro", next, monday.AddDays(7).AddHours(10), monday.AddDays(7).AddHours(11));

        // A Wednesday is requested. The view must still span Monday to Sunday.
        string html = Calendar(CalendarTypeEnum.CalendarTypeEnumWeek, monday.AddDays(2));

        Assert.Contains("週予定", html);
        Assert.Contains(before, html);
        Assert.Contains(sunday, html);
        Assert.DoesNotContain(next, html);
        Assert.Equal(7, Regex.Matches(html, "class=\"date\"").Count);
        // The arrows move the requested date by seven days without snapping to Monday: monday+2-7
        // gives monday-5, and monday+2+7 gives monday+9.
        AssertView(Link(html, "Calendar.aspx", "＜"), CalendarTypeEnum.CalendarTypeEnumWeek, monday.AddDays(-5));
        AssertView(Link(html, "Calendar.aspx", "当週"), CalendarTypeEnum.CalendarTypeEnumWeek, Today);
        AssertView(Link(html, "Calendar.aspx", "＞"), CalendarTypeEnum.CalendarTypeEnumWeek, monday.AddDays(9));
    }

    [Fact]
    public void FutureList_ShowsTodayToPlus32Days()
    {
        string inside = Unique("来週");
        string outside = Unique("来々月");
        Add("taro", inside, Today.AddDays(3).AddHours(9), Today.AddDays(3).AddHours(10));
        // Day 40 lies outside the 32-day window. Day 3 lies inside it.
        Add("taro", outside, Today.AddDays(40).AddHours(9), Today.AddDays(40).AddHours(10));

        string html = Calendar(CalendarTypeEnum.CalendarTypeEnumFutureList, Today);

        Assert.Contains("現在予定表", html);
        Assert.Contains(inside, html);
        Assert.DoesNotContain(outside, html);
        // There are 32 date headers, for Today through Today+31.
        Assert.Equal(32, Regex.Matches(html, "class=\"date\"").Count);
    }

    [Fact]
    public void PastList_ShowsLast30Days_NewestFirst()
    {
        string newer = Unique("先日");
        string older = Unique("先月");
        string tooOld = Unique("昔");
        // The older item is saved first, so newest-first order on the page cannot come from
        // insertion order.
        Add("taro", older, Today.AddDays(-20).AddHours(9), Today.AddDays(-20).AddHours(10));
        Add("taro", newer, Today.AddDays(-2).AddHours(9), Today.AddDays(-2).AddHours(10));
        Add("taro", tooOld, Today.AddDays(-40).AddHours(9), Today.AddDays(-40).AddHours(10));

        string html = Calendar(CalendarTypeEnum.CalendarTypeEnumPastList, Today);

        Assert.Contains("過去予定表", html);
        // The >= 0 check stops a missing item from passing, because IndexOf's -1 would also be
        // less than the older item's index.
        Assert.True(html.IndexOf(newer, StringComparison.Ordinal) >= 0 && html.IndexOf(newer, StringComparison.Ordinal) < html.IndexOf(older, StringComparison.Ordinal));
        Assert.DoesNotContain(tooOld, html);
    }

    [Fact]
    public void AppointmentList_ReportsMoreBeyondWhatWasRead()
    {
        DateTime day = Today.AddDays(200);
        // Adds 51 five-minute items, ten minutes apart, all within one day. Every one must fit in
        // the range read below.
        for (int i = 0; i < 51; i++) Add("saburo", Unique("多数"), day.AddMinutes(i * 10), day.AddMinutes(i * 10 + 5));
        var page = Harness.Open<Calendar>("p=" + Session("saburo").Encode());
        Harness.Call(page, "InitAccountInfo");
        // InitService takes the page's own _session field, as Page_Init passes it. Page_Load is
        // not needed to call the service.
        Harness.Call(page, "InitService", Harness.Get(page, "_session"));
        bool hasNext = false;
        ((Service2010)Harness.Get(page, "_srv")).GetAppointmentList(day, day.AddDays(1), false, 0, 10, ref hasNext);
        Assert.True(hasNext);
    }

    // ---- Appnt ----

    [Fact]
    public void Appnt_ShowsOwnItem_OrColleaguesItem_BackToTheirCalendar()
    {
        DateTime day = Today.AddDays(61);
        string own = Unique("自分の予定");
        string theirs = Unique("花子の予定");
        var s = Session("taro");
        s.UniqueId = Add("taro", own, day.AddHours(9), day.AddHours(10));
        string html = Harness.Load(Harness.Open<Appnt>("p=" + s.Encode()));
        Assert.Contains(own, html);
        // Link throws when the link is missing, so this call checks that the back link goes to the
        // user's own calendar.
        Link(html, "Calendar.aspx", "戻る");

        s.UniqueId = Add("hanako", theirs, day.AddHours(13), day.AddHours(14));
        // The same session is reused. Setting OtherUserName switches Appnt to the colleague's
        // mailbox and its back link to OthersCal.
        s.OtherUserName = "hanako";
        html = Harness.Load(Harness.Open<Appnt>("p=" + s.Encode()));
        Assert.Contains(theirs, html);
        Assert.Equal("hanako", Decode(Link(html, "OthersCal.aspx", "戻る")).OtherUserName);
    }

    [Fact]
    public void Appnt_UnknownId_ShowsError()
    {
        var s = Session("taro");
        // The store knows no item by this id, so the lookup fails and the page shows its error.
        s.UniqueId = "no-such-item";
        Assert.Contains("予定情報を取得できませんでした。", Harness.Load(Harness.Open<Appnt>("p=" + s.Encode())));
    }

    // ---- NewAppnt ----

    static NewAppnt PostNew(string subject, DateTime day, int stHour, int edHour) =>
        Harness.Open<NewAppnt>("p=" + Session("taro").Encode(), "upd", "1", "cmd", "4",
            "DDYearMonth", (day.Year * 100 + day.Month).ToString(), "DDDay", day.Day.ToString(),
            "ddStHour", stHour.ToString(), "ddStMin", "30", "ddEdHour", edHour.ToString(), "ddEdMin", "45",
            "TextSubject", subject, "TextDesc", "持ち物: 資料\n");

    [Fact]
    public void NewAppnt_SavesTimedItem_AndLandsOnThatDaysView()
    {
        DateTime day = Today.AddDays(62);
        string subject = Unique("新規予定");
        // PostNew posts DDYearMonth as year*100+month (month 3 of year Y gives Y03) and fixes the
        // minutes at 30 and 45.
        var page = PostNew(subject, day, 10, 11);
        Harness.Load(page);

        Appointment saved = Assert.Single(Stored("taro", subject));
        // The start is 10:30 and the end 11:45, from the hours given plus the fixed minutes.
        Assert.Equal(day.AddHours(10).AddMinutes(30), saved.Start);
        Assert.Equal(day.AddHours(11).AddMinutes(45), saved.End);
        // The regex stops at the first ampersand, so only p is taken from the redirect URL.
        string p = Regex.Match(Harness.Redirect(page), @"Calendar\.aspx\?p=([^&]+)").Groups[1].Value;
        AssertView(p, CalendarTypeEnum.CalendarTypeEnumDay, day);
        // Following the redirect's p must show the new item on that day's view.
        Assert.Contains(subject, Calendar(p));
    }

    [Fact]
    public void NewAppnt_StartAfterEnd_ShowsError_SavesNothing()
    {
        string subject = Unique("逆転");
        // The start becomes 12:30 and the end 11:45, so the start falls after the end.
        var page = PostNew(subject, Today.AddDays(63), 12, 11);
        string html = Harness.Load(page);

        Assert.Contains("時刻を正しく設定してください。", html);
        Assert.Null(Harness.Redirect(page));
        Assert.Empty(Stored("taro", subject));
        // the page comes back with what was entered
        Assert.Contains("name=\"TextSubject\" value=\"" + subject + "\"", html);
        // The closing tag must follow the text directly, so the posted trailing newline is not
        // echoed before it.
        Assert.Contains("持ち物: 資料</textarea>", html);
        // The tempered pattern stays inside the ddStHour select, so a selected 12 in another
        // select cannot satisfy it.
        Assert.Matches("name=\"ddStHour\"(?:(?!</select>).)*<option value=\"12\" selected>", html);
        Assert.Contains("<option value=\"" + (Today.AddDays(63).Year * 100 + Today.AddDays(63).Month) + "\" selected>", html);
    }

    [Fact]
    public void NewAppnt_FromMail_PrefillsSubjectAndBody()
    {
        string subject = Unique("打ち合わせ依頼");
        var mail = new EmailMessage(Mailbox("hanako")) { Subject = subject, Body = new MessageBody { BodyType = BodyType.Text, Text = "明日の件です。" } };
        mail.ToRecipients.Add("taro@example.com");
        mail.SendAndSaveCopy();
        var s = Session("taro", PageTypeEnum.PageTypeEnumUnreadInbox);
        // Single fails unless exactly one copy of the sent mail reached the Inbox.
        s.UniqueId = Mailbox("taro").FindItems(WellKnownFolderName.Inbox, new ItemView(1000)).Items.Single(i => i.Subject == subject).Id.UniqueId;

        // The m flag goes beside p rather than inside it, and the session's UniqueId names the
        // mail to copy from.
        string html = Harness.Load(Harness.Open<NewAppnt>("p=" + s.Encode() + "&m=1"));

        Assert.Contains("name=\"TextSubject\" value=\"" + subject + "\"", html);
        Assert.Contains("明日の件です。</textarea>", html);
        Assert.Contains("Message.aspx?p=", html);
    }

    // ---- OthersCal ----

    static string Others(string other, PageTypeEnum type)
    {
        var s = Session("taro", type);
        s.OtherUserName = other;
        return Harness.Load(Harness.Open<OthersCal>("p=" + s.Encode()));
    }

    [Fact]
    public void OthersCal_ListsColleaguesNext32Days_PrivateMasked_AndPast30Days()
    {
        string open = Unique("花子の会議");
        string secret = Unique("花子の私用");
        string secretNote = Unique("通院");
        string past = Unique("花子の先週");
        Add("hanako", open, Today.AddDays(4).AddHours(10), Today.AddDays(4).AddHours(11));
        // The private item falls on the same day as the open one and has a note, so the masking of
        // both subject and body is checked.
        Add("hanako", secret, Today.AddDays(4).AddHours(18), Today.AddDays(4).AddHours(19), true, secretNote);
        Add("hanako", past, Today.AddDays(-6).AddHours(10), Today.AddDays(-6).AddHours(11));

        string html = Others("hanako", PageTypeEnum.PageTypeEnumOtherCalendar);
        Assert.Contains("鈴木 花子の予定表", html);
        Assert.Contains(open, html);
        // Neither the private subject nor its body may appear. The placeholder text stands in for
        // them.
        Assert.DoesNotContain(secret, html);
        Assert.DoesNotContain(secretNote, html);
        Assert.Contains("プライベートな予定", html);
        Assert.DoesNotContain(past, html);
        // The item link keeps OtherUserName, so Appnt reads the colleague's mailbox.
        Assert.Equal("hanako", Decode(Link(html, "Appnt.aspx", open)).OtherUserName);

        // the header's 過去予定 link: the same colleague's last 30 days
        string link = Regex.Match(html, @"OthersCal\.aspx\?p=([^""&]+)&f=(\d+)"">過去予定").Groups[2].Value;
        // The f value beside p must be the int of the past-calendar page type.
        Assert.Equal(((int)PageTypeEnum.PageTypeEnumOtherPastCalendar).ToString(), link);
        // The past view is loaded directly with that page type rather than by following the link.
        html = Others("hanako", PageTypeEnum.PageTypeEnumOtherPastCalendar);
        Assert.Contains(past, html);
        Assert.DoesNotContain(open, html);
        Assert.Contains("現在予定", html);
    }

    [Fact]
    public void OthersCal_NotShared_ShowsNoAccess()
    {
        // This user shares the calendar with nobody, so the page refuses access.
        Assert.Contains("このユーザーの予定表にはアクセスできません。", Others("saburo", PageTypeEnum.PageTypeEnumOtherCalendar));
    }

    // ---- FindUser ----

    static FindUser Find(string password, string field, string text)
    {
        // The password goes into p, so a wrong one makes the directory lookup fail. The f value
        // and the form fields go beside p.
        var page = Harness.Open<FindUser>("p=" + P("taro", PageTypeEnum.PageTypeEnumOtherCalendar, password: password) + "&f=5",
            "upd", "1", "cmd", "2", "DDSelItem", field, "TextFind", text);
        Harness.Load(page);
        return page;
    }

    /// <summary>
    /// Search results are rendered only into LiteralList, so tests read that literal rather than
    /// the whole page.
    /// </summary>
    static string List(FindUser page) => ((Literal)Harness.Get(page, "LiteralList")).Text;

    [Fact]
    public void FindUser_ListsHitsWhoseCalendarIsOpen_LinkingToOthersCal()
    {
        string list = List(Find("taro123", "3", "サンプル"));

        Assert.Contains("鈴木 花子", list);
        Assert.DoesNotContain("山田 太郎", list);   // the user's own entry
        Assert.DoesNotContain("佐藤 三郎", list);   // does not share the calendar
        // With no text given, the first OthersCal link is taken. The list should hold only the one
        // hit.
        var s = Decode(Link(list, "OthersCal.aspx"));
        Assert.Equal("hanako", s.OtherUserName);
        Assert.Equal(PageTypeEnum.PageTypeEnumOtherCalendar, s.PageType);
    }

    [Fact]
    public void FindUser_NoHit_OrDirectoryFailure_ShowsThePagesMessage()
    {
        Assert.Contains("検索条件に一致するアクセスが可能なユーザーは登録されていません。", List(Find("taro123", "5", "nobody")));
        // A wrong password gives the failure message, not the no-hit one, in the same literal.
        Assert.Contains("ユーザー情報を正しく取得できませんでした。", List(Find("wrong", "5", "hanako")));
    }

    // ---- FindDate ----

    static FindDate OpenFindDate(CalendarTypeEnum type, DateTime date, params string[] form)
    {
        var page = Harness.Open<FindDate>("p=" + Session("taro").EncodeDateFind(type, date), form);
        // As in Calendar, these fields are set the way Page_Init would before the page is loaded.
        Harness.Set(page, typeof(FindDate), "_calendarType", type);
        Harness.Set(page, typeof(FindDate), "_targetDate", date);
        return page;
    }

    [Fact]
    public void FindDate_PicksADay_LandsOnItsDayView_BackKeepsTheView()
    {
        DateTime week = Today.AddDays(14);
        string html = Harness.Load(OpenFindDate(CalendarTypeEnum.CalendarTypeEnumWeek, week));
        // The back link keeps the view and date the picker was opened with.
        AssertView(Link(html, "Calendar.aspx", "戻る"), CalendarTypeEnum.CalendarTypeEnumWeek, week);
        // The year-month list preselects the month of the date passed in.
        Assert.Contains("<option value=\"" + (week.Year * 100 + week.Month) + "\" selected>", html);

        DateTime day = Today.AddDays(64);
        string subject = Unique("検索先");
        Add("taro", subject, day.AddHours(15), day.AddHours(16));
        // Posting a day must redirect to that day's view, whatever view the picker came from.
        var page = OpenFindDate(CalendarTypeEnum.CalendarTypeEnumWeek, week,
            "upd", "1", "cmd", "2", "DDYearMonth", (day.Year * 100 + day.Month).ToString(), "DDDay", day.Day.ToString());
        Harness.Load(page);
        string p = Regex.Match(Harness.Redirect(page), @"Calendar\.aspx\?p=([^&]+)").Groups[1].Value;
        AssertView(p, CalendarTypeEnum.CalendarTypeEnumDay, day);
        Assert.Contains(subject, Calendar(p));
    }

    [Fact]
    public void FindDate_ImpossibleDate_ShowsError()
    {
        // Day 31 is requested in a month that has no 31st, so the date cannot be built.
        var page = OpenFindDate(CalendarTypeEnum.CalendarTypeEnumDay, Today, "upd", "1", "cmd", "2", "DDYearMonth", "202702", "DDDay", "31");
        Assert.Contains("正しい日付を設定してください。", Harness.Load(page));
        // No redirect means the page stays with its error.
        Assert.Null(Harness.Redirect(page));
    }
}
