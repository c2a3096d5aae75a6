/*
 * Tests the contacts, tasks, notes and out-of-office pages the same way as the mail tests: open or
 * post a page, then check its HTML, its redirect and the mailbox through Exchange Web Services.
 * Post returns the redirect target and hands back the HTML. Links pulls the p values out of a
 * page's links so that one page can be followed to the next, and Uid decodes such a value into the
 * item id. WithSetting changes one configuration value only for the duration of a callback, so
 * that limits and feature flags can be tried.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;
using static Harness;
using ZenreTix.MobileMail;
using Ews = Microsoft.Exchange.WebServices.Data;

/// <summary>The contacts, tasks, notes and out-of-office pages.</summary>
public class OfficeTests
{
    static Ews.Item[] Items(string user, Ews.WellKnownFolderName folder)
    {
        // Reads no more than 1000 items of any type from the folder.
        return Mailbox(user).FindItems(folder, new Ews.ItemView(1000)).Items.ToArray();
    }

    static string Load<T>(string query, params string[] form) where T : System.Web.UI.Page, new()
    {
        return Harness.Load(Harness.Open<T>(query, form));
    }

    /// <summary>Posts the form as the page's own script does (hidden <c>upd</c> 1); returns where it redirected, or null.</summary>
    static string Post<T>(string query, out string html, params string[] form) where T : System.Web.UI.Page, new()
    {
        T page = Harness.Open<T>(query, new[] { "upd", "1" }.Concat(form).ToArray());
        html = Harness.Load(page);
        // A null result means the page rendered without redirecting, which is how validation
        // failures show.
        return Harness.Redirect(page);
    }

    /// <summary>The <c>p</c> values of the links to <paramref name="target"/> in the page's HTML.</summary>
    static string[] Links(string html, string target)
    {
        // Captures the characters after "?p=" up to the next quote or ampersand. For example,
        // href="Contact.aspx?p=AbC&x=1" yields AbC.
        return Regex.Matches(html, Regex.Escape(target) + "\\?p=([^\"&]+)").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
    }

    static string Uid(string p)
    {
        var s = new SessionParam();
        // A p value that does not decode fails the test at this point, not later with an empty id.
        Assert.True(s.Decode(p));
        return s.UniqueId;
    }

    /// <summary>A note of the test's own in the user's Notes folder; returns its id.</summary>
    static string NewNote(string user, string text)
    {
        // The subject is the text up to the first line feed. For example, "memo\nsecond" gets the
        // subject "memo".
        var m = new Ews.EmailMessage(Mailbox(user)) { Subject = text.Split('\n')[0], Body = new Ews.MessageBody { BodyType = Ews.BodyType.Text, Text = text } };
        // Save stores the item in the Notes folder without sending anything.
        m.Save(Ews.WellKnownFolderName.Notes);
        return m.Id.UniqueId;
    }

    /// <summary>
    /// Runs <paramref name="body"/> with one appSettings value changed in memory. Mono rebuilds AppSettings from the
    /// loaded configuration on every read (and RefreshSection does nothing), so the value is set there.
    /// </summary>
    static void WithSetting(string key, string value, Action body)
    {
        // The flags let the lookups reach both the private static field and the private instance
        // field read below.
        const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        // The key must already exist, since the lookup below indexes the existing settings and
        // would yield null otherwise.
        Assert.NotNull(ConfigurationManager.AppSettings[key]);
        object system = typeof(ConfigurationManager).GetField("configSystem", Any).GetValue(null);
        var setting = ((Configuration)system.GetType().GetField("cfg", Any).GetValue(system)).AppSettings.Settings[key];
        string old = setting.Value;
        setting.Value = value;
        // The finally block restores the old value even when an assertion inside the body fails,
        // so later tests see the original setting.
        try { body(); } finally { setting.Value = old; }
    }

    // ---- Contacts and Contact ----

    [Fact]
    public void ContactsSearchOpensContactAndBackRerunsTheSearch()
    {
        string p = "p=" + P("taro", PageTypeEnum.PageTypeEnumContacts);
        // Command 2 runs a search, with DDSelItem 1 selecting the surname field, as the
        // preselected option on the reopened page shows.
        Post<Contacts>(p, out string html, "cmd", "2", "DDSelItem", "1", "TextFind", "高橋");
        Assert.Contains("株式会社サンプル商事<br>高橋 一郎<br>", html);
        Assert.DoesNotContain("田中", html);
        string[] hits = Links(html, "Contact.aspx");
        Assert.Single(hits);

        string contact = Load<Contact>("p=" + hits[0]);
        foreach (string v in new[] { "高橋 一郎", "株式会社サンプル商事", "営業部", "課長", "03-1234-5678", "takahashi@sample-shoji.example.jp" })
            Assert.Contains("<div class=\"label\">" + v + "</div>", contact);
        // The contact page's link back to the list carries the search, so reopening it repeats the
        // search.
        string back = Links(contact, "Contacts.aspx").First();

        string again = Load<Contacts>("p=" + back);
        Assert.Contains("高橋 一郎", again);
        Assert.Contains("<option value=\"1\" selected>姓</option>", again);
        // The reopened list shows the same hit, preselects the same field and fills in the search
        // text.
        Assert.Contains("value=\"高橋\"", again);

        // DDSelItem 4 and 2 are other search fields. The second search is one that nothing
        // matches, so no contact links appear.
        Post<Contacts>(p, out html, "cmd", "2", "DDSelItem", "4", "TextFind", "開発");
        Assert.Contains("伊藤 健", html);
        Post<Contacts>(p, out html, "cmd", "2", "DDSelItem", "2", "TextFind", "該当なし");
        Assert.Contains("検索条件に一致する連絡先は登録されていません。", html);
        Assert.Empty(Links(html, "Contact.aspx"));

        // a contact group among the contacts is passed over
        Post<Contacts>("p=" + P("saburo", PageTypeEnum.PageTypeEnumContacts), out html, "cmd", "2", "DDSelItem", "0", "TextFind", "");
        Assert.Single(Links(html, "Contact.aspx"));
        Assert.Contains("高橋 一郎", html);
    }

    [Fact]
    public void ContactsSearchOverTheLimitSaysSo()
    {
        string p = "p=" + P("taro", PageTypeEnum.PageTypeEnumContacts);
        // With the limit at 2, a search with more hits shows two links and a notice that the
        // results went over 2.
        WithSetting("MaxItemCount", "2", () =>
        {
            Post<Contacts>(p, out string html, "cmd", "2", "DDSelItem", "3", "TextFind", "株式会社");
            Assert.Equal(2, Links(html, "Contact.aspx").Length);
            Assert.Contains("結果が2件を超えたため", html);
            // A narrower search with exactly two hits also shows two links, but no notice, so the
            // notice appears only when the limit is exceeded.
            Post<Contacts>(p, out html, "cmd", "2", "DDSelItem", "3", "TextFind", "株式会社サンプル商事");
            Assert.Equal(2, Links(html, "Contact.aspx").Length);
            Assert.DoesNotContain("結果が2件を超えたため", html);
        });
    }

    [Fact]
    public void UnknownItemIdShowsThePagesErrorText()
    {
        // Each detail page shows its own error text for an id that the server cannot resolve.
        Assert.Contains("連絡先情報を正しく取得できませんでした。", Load<Contact>("p=" + P("taro", PageTypeEnum.PageTypeEnumContacts, "no-such-id")));
        Assert.Contains("仕事情報を正しく取得できませんでした。", Load<Task>("p=" + P("taro", PageTypeEnum.PageTypeEnumTasks, "no-such-id")));
        Assert.Contains("メモ情報を正しく取得できませんでした。", Load<Note>("p=" + P("taro", PageTypeEnum.PageTypeEnumNotes, "no-such-id")));
    }

    // ---- Tasks, Task and EditTask ----

    [Fact]
    public void TasksListPageByPageAndEachOpensTask()
    {
        int total = Items("taro", Ews.WellKnownFolderName.Tasks).Length;
        // More than ten tasks are needed so that a second page exists.
        Assert.True(total > 10);
        string first = Load<Tasks>("p=" + P("taro", PageTypeEnum.PageTypeEnumTasks));
        Assert.Equal(10, Links(first, "Task.aspx").Length);
        Assert.DoesNotContain("＜</a>", first);
        // The next-page link is the list link whose decoded page number is 1, counting from zero.
        string next = Links(first, "Tasks.aspx").First(l => Decode(l).PageNo == 1);

        string second = Load<Tasks>("p=" + next);
        string[] tasks = Links(second, "Task.aspx");
        // The second page holds the remainder up to ten. For example, 13 tasks leave 3 on page
        // two.
        Assert.Equal(Math.Min(10, total - 10), tasks.Length);
        Assert.Contains("＜</a>", second);
        // Page two offers a next link only when the total is over 20.
        Assert.Equal(total > 20, second.Contains("＞</a>"));
        // No task id appears on both pages.
        Assert.Empty(Links(first, "Task.aspx").Select(Uid).Intersect(tasks.Select(Uid)));

        var task = Ews.Task.Bind(Mailbox("taro"), new Ews.ItemId(Uid(tasks[0])));
        Assert.Contains(task.Subject, Load<Task>("p=" + tasks[0]));
    }

    [Fact]
    public void TaskShowsStatusAndProgressAndLinksToEditUnlessDisabled()
    {
        string id = Items("taro", Ews.WellKnownFolderName.Tasks).First(t => t.Subject == "契約書レビュー").Id.UniqueId;
        string p = "p=" + P("taro", PageTypeEnum.PageTypeEnumTasks, id);
        string html = Load<Task>(p);
        Assert.Contains("契約書レビュー", html);
        // The status text is followed by the percentage in brackets, so 25 percent shows as
        // "(25%)" after the status.
        Assert.Contains("待機中(25%)", html);
        Assert.Contains("法務の確認待ち。", html);
        Assert.Contains("EditTask.aspx?p=", html);
        // With DisableEditTaskFlag set to 1, the task page offers no edit link.
        WithSetting("DisableEditTaskFlag", "1", () => Assert.DoesNotContain("EditTask.aspx", Load<Task>(p)));
    }

    [Fact]
    public void EditTaskSavesAndTaskShowsTheNewValues()
    {
        string p = Links(Load<Tasks>("p=" + P("saburo", PageTypeEnum.PageTypeEnumTasks)), "Task.aspx")[0];
        // The random suffix gives a subject that differs from whatever the task held before, so
        // the check below proves the save.
        string subject = "精算 " + Guid.NewGuid().ToString("N").Substring(0, 6);
        // Command 4 saves. DDState 1 maps to the in-progress status, which the EWS check confirms
        // below.
        string to = Post<EditTask>("p=" + p, out _, "cmd", "4", "TextSubject", subject, "DDState", "1", "TextProgress", "50", "TextDesc", "領収書を添付");
        Assert.Contains("/MobileMail/Task.aspx?p=", to);

        // The redirect URL's query part is loaded as the next page's query string.
        string html = Load<Task>(to.Substring(to.IndexOf('?') + 1));
        Assert.Contains(subject, html);
        Assert.Contains("作業中(50%)", html);
        Assert.Contains("領収書を添付", html);
        var task = Ews.Task.Bind(Mailbox("saburo"), new Ews.ItemId(Uid(p)));
        Assert.Equal(50, task.PercentComplete);
        Assert.Equal(Ews.TaskStatus.InProgress, task.Status);
    }

    [Fact]
    public void EditTaskRejectsBadProgressAndSavesNothing()
    {
        string p = Links(Load<Tasks>("p=" + P("hanako", PageTypeEnum.PageTypeEnumTasks)), "Task.aspx")[0];
        var before = Ews.Task.Bind(Mailbox("hanako"), new Ews.ItemId(Uid(p)));
        // 150 and -1 fall outside 0 to 100 and get the range message, while "abc" is not a number
        // and gets the number message.
        foreach (var bad in new[] { Tuple.Create("150", "達成率には 0 ～ 100 の間で指定してください。"), Tuple.Create("-1", "達成率には 0 ～ 100 の間で指定してください。"), Tuple.Create("abc", "達成率に正しい数値を入力してください。") })
        {
            // A null redirect shows the form stayed on screen, without moving on to the task page.
            Assert.Null(Post<EditTask>("p=" + p, out string html, "cmd", "4", "TextSubject", "変更", "DDState", "2", "TextProgress", bad.Item1, "TextDesc", "x"));
            Assert.Contains(bad.Item2, html);
        }
        // Subject, percentage and status are compared with values read before the posts, proving
        // that nothing was written.
        var after = Ews.Task.Bind(Mailbox("hanako"), new Ews.ItemId(Uid(p)));
        Assert.Equal(before.Subject, after.Subject);
        Assert.Equal(before.PercentComplete, after.PercentComplete);
        Assert.Equal(before.Status, after.Status);
    }

    // ---- Notes, Note and EditNote ----

    [Fact]
    public void NotesListPageByPageAndEachOpensNote()
    {
        int total = Items("taro", Ews.WellKnownFolderName.Notes).Length;
        Assert.True(total > 10);
        string first = Load<Notes>("p=" + P("taro", PageTypeEnum.PageTypeEnumNotes));
        Assert.Equal(10, Links(first, "Note.aspx").Length);
        // The same paging rules apply as for tasks: ten per page, and page numbers count from
        // zero.
        string next = Links(first, "Notes.aspx").First(l => Decode(l).PageNo == 1);

        string second = Load<Notes>("p=" + next);
        string[] notes = Links(second, "Note.aspx");
        Assert.Equal(Math.Min(10, total - 10), notes.Length);
        Assert.Contains("＜</a>", second);
        Assert.Equal(total > 20, second.Contains("＞</a>"));

        string html = Load<Note>("p=" + notes[0]);
        Assert.Contains("<div class=\"text\">", html);
        Assert.Contains("EditNote.aspx?p=", html);
        // The delete link puts del=1 ahead of the p value.
        Assert.Contains("Note.aspx?del=1&p=", html);
    }

    [Fact]
    public void NoteShowsTextAndDeleteMovesItToDeletedItems()
    {
        string text = "削除するメモ " + Guid.NewGuid().ToString("N").Substring(0, 6);
        string id = NewNote("taro", text + "\n二行目");
        string p = "p=" + P("taro", PageTypeEnum.PageTypeEnumNotes, id);
        // A line break in the note is shown as <BR>.
        Assert.Contains(text + "<BR>二行目", Load<Note>(p));

        // Opening the note with del=1 deletes it and redirects to the notes list.
        Note page = Harness.Open<Note>("del=1&" + p);
        Harness.Load(page);
        Assert.Contains("/MobileMail/Notes.aspx?p=", Harness.Redirect(page));
        Assert.DoesNotContain(Items("taro", Ews.WellKnownFolderName.Notes), i => i.Subject == text);
        // The note is moved to Deleted Items, not removed for good.
        Assert.Contains(Items("taro", Ews.WellKnownFolderName.DeletedItems), i => i.Subject == text);
    }

    [Fact]
    public void EditNoteSavesTextAndFirstLineBecomesSubject()
    {
        string id = NewNote("hanako", "書き換え前");
        string first = "書き換え後 " + Guid.NewGuid().ToString("N").Substring(0, 6);
        string p = "p=" + P("hanako", PageTypeEnum.PageTypeEnumNotes, id);
        // The edit page loads the current text into its textarea.
        Assert.Contains(">書き換え前</textarea>", Load<EditNote>(p));

        // Command 4 saves the TXT field, and the page then redirects to the note page.
        string to = Post<EditNote>(p, out _, "cmd", "4", "TXT", first + "\r\n続き");
        Assert.Contains("/MobileMail/Note.aspx?p=", to);
        Assert.Contains(first + "<BR>続き", Load<Note>(to.Substring(to.IndexOf('?') + 1)));
        // After saving, the note's subject is its first line, without the text after the CRLF.
        Assert.Equal(first, Ews.EmailMessage.Bind(Mailbox("hanako"), new Ews.ItemId(id)).Subject);
    }

    // ---- OofState ----

    [Fact]
    public void OofStateSwitchesOnAndOff()
    {
        string p = "p=" + P("saburo", PageTypeEnum.PageTypeEnumOof);
        // ns=2 switches the user's out-of-office state on, and the page then shows the absent
        // label.
        Assert.Contains("<div class=\"label\">不在</div>", Load<OofState>("ns=2&" + p));
        Assert.Equal(Ews.OofState.Enabled, Mailbox("saburo").GetUserOofSettings("saburo@example.com").State);
        // Loaded without ns, the page only shows the current state and offers the link that
        // switches it off.
        string shown = Load<OofState>(p);
        Assert.Contains("<div class=\"label\">不在</div>", shown);
        Assert.Contains("OofState.aspx?ns=1&p=", shown);

        // ns=1 switches the state off, and the page then shows the present label.
        Assert.Contains("<div class=\"label\">在席</div>", Load<OofState>("ns=1&" + p));
        Assert.Equal(Ews.OofState.Disabled, Mailbox("saburo").GetUserOofSettings("saburo@example.com").State);
    }
}
