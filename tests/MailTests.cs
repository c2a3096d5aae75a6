/*
 * Exercises the mail pages end to end: each test opens or posts a page through Harness, then
 * checks the rendered HTML and the real mailbox state through Exchange Web Services. Deliver sends
 * real mail between test users and finds it again by subject, so tests build the messages they
 * need. Some tests instead use items already in the mailboxes, such as a mail with attachments, a
 * meeting request, a positive response and named Inbox subfolders. Post prepends the hidden upd
 * field and hands back the page so that its redirect can be checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;
using static Harness;
using ZenreTix.MobileMail;
using Ews = Microsoft.Exchange.WebServices.Data;

/// <summary>The mail pages: Inbox, Message, SendMail, FindRecip, SendResponse and MailFolders.</summary>
public class MailTests
{
    /// <summary>
    /// Looks at no more than 1000 items and keeps only those typed as EmailMessage, which in the
    /// EWS managed API includes meeting messages.
    /// </summary>
    static List<Ews.EmailMessage> Mails(string user, Ews.WellKnownFolderName folder)
    {
        return Mailbox(user).FindItems(folder, new Ews.ItemView(1000)).Items.OfType<Ews.EmailMessage>().ToList();
    }

    static Ews.EmailMessage Find(string user, Ews.WellKnownFolderName folder, string subject)
    {
        // Returns the first item whose subject matches exactly, or null. Callers therefore depend
        // on subjects not repeating within the folder.
        return Mails(user, folder).FirstOrDefault(m => m.Subject == subject);
    }

    /// <summary>Mails a message of the test's own from one mailbox to another; returns its id in the recipient's Inbox.</summary>
    static string Deliver(string from, string to, string subject, string cc = null)
    {
        var m = new Ews.EmailMessage(Mailbox(from)) { Subject = subject, Body = new Ews.MessageBody { BodyType = Ews.BodyType.Text, Text = "本文 " + subject } };
        m.ToRecipients.Add(to + "@example.com");
        if (cc != null) m.CcRecipients.Add(cc + "@example.com");
        m.SendAndSaveCopy();
        // The id is looked up by subject in the recipient's Inbox, so the returned value
        // identifies the received copy, not the sender's copy.
        return Find(to, Ews.WellKnownFolderName.Inbox, subject).Id.UniqueId;
    }

    static string Post<T>(string query, out T page, params string[] form) where T : System.Web.UI.Page, new()
    {
        // The hidden upd 1 pair goes first, ahead of the test's own name/value pairs. Callers that
        // need the redirect get the page back through the out parameter.
        page = Open<T>(query, new[] { "upd", "1" }.Concat(form).ToArray());
        return Harness.Load(page);
    }

    // ---- Inbox ----

    [Fact]
    public void InboxListsAllOrUnreadPageByPage()
    {
        // Eleven new mails push the Inbox past one page of ten, so a second page and a next link
        // must exist.
        for (int i = 0; i < 11; i++) Deliver("hanako", "saburo", Unique("一覧"));
        var inbox = Ews.Folder.Bind(Mailbox("saburo"), Ews.WellKnownFolderName.Inbox);
        // The test treats the first item returned as the newest one, which must appear on page one
        // and not on page two.
        string newest = Mails("saburo", Ews.WellKnownFolderName.Inbox).First().Subject;

        string all = Harness.Load(Open<Inbox>("p=" + P("saburo", PageTypeEnum.PageTypeEnumFullInbox)));
        Assert.Contains("受信トレイ(全件)", all);
        // The header reads "N 件中 1 - 10 件目", that is, items 1 to 10 of N. With 25 mails it would
        // read "25 件中 1 - 10 件目".
        Assert.Contains(string.Format("{0} 件中 1 - 10 件目", inbox.TotalCount), all);
        Assert.Contains(newest, all);
        Assert.Contains("＞</a>", all);
        // Each listed mail carries one checkbox named c, so exactly ten rows are shown on a full
        // page.
        Assert.Equal(10, Regex.Matches(all, "name=\"c\"").Count);
        // The menu link to the task list carries an f value equal to the integer value of
        // PageTypeEnumTasks, right before the closing quote.
        Assert.Matches("Tasks\\.aspx\\?p=[^\"&]+&f=" + (int)PageTypeEnum.PageTypeEnumTasks + "\"", all);

        // pg counts pages from zero, so pg=1 is the second page.
        string second = Harness.Load(Open<Inbox>("p=" + P("saburo", PageTypeEnum.PageTypeEnumFullInbox) + "&pg=1"));
        // The upper bound is capped at the total. With 15 mails the header would read "15 件中 11 -
        // 15 件目".
        Assert.Contains(string.Format("{0} 件中 11 - {1} 件目", inbox.TotalCount, Math.Min(20, inbox.TotalCount)), second);
        Assert.Contains("＜</a>", second);
        Assert.DoesNotContain(newest, second);

        // f=1 switches the list to unread mail, and the count in the header comes from the
        // folder's unread count.
        string unread = Harness.Load(Open<Inbox>("p=" + P("saburo", PageTypeEnum.PageTypeEnumFullInbox) + "&f=1"));
        Assert.Contains("受信トレイ(未読)", unread);
        Assert.Contains(string.Format("{0} 件中 1 - ", inbox.UnreadCount), unread);

        // a folder whose name holds markup characters is shown as text
        var rd = inbox.FindFolders(new Ews.FolderView(10)).Folders.Single(f => f.DisplayName == "R&D <試作>");
        // The header joins the Inbox name and the subfolder name with a hyphen, and the ampersand
        // and angle brackets come out HTML-encoded.
        Assert.Contains("受信トレイ-R&amp;D &lt;試作&gt;(全件)", Harness.Load(Open<Inbox>("p=" + P("saburo", PageTypeEnum.PageTypeEnumFullInbox, "", rd.Id.UniqueId))));
    }

    [Fact]
    public void InboxMarksCheckedReadAndUnreadAndDeletesThem()
    {
        string s1 = Unique("既読"), s2 = Unique("削除");
        string id1 = Deliver("hanako", "taro", s1), id2 = Deliver("hanako", "taro", s2);
        string p = "p=" + P("taro", PageTypeEnum.PageTypeEnumFullInbox);

        // The c field repeats once for each checked mail. Command 8 marks the checked mails as
        // read, 9 marks them as unread, and 5 deletes them.
        Post<Inbox>(p, out _, "cmd", "8", "c", id1, "c", id2);
        Assert.True(Find("taro", Ews.WellKnownFolderName.Inbox, s1).IsRead);
        Assert.True(Find("taro", Ews.WellKnownFolderName.Inbox, s2).IsRead);
        Post<Inbox>(p, out _, "cmd", "9", "c", id1);
        Assert.False(Find("taro", Ews.WellKnownFolderName.Inbox, s1).IsRead);

        // After a delete, the page renders the list again, and its header total matches the folder
        // count freshly bound from the server.
        string html = Post<Inbox>(p, out _, "cmd", "5", "c", id1, "c", id2);
        Assert.DoesNotContain(s1, html);
        Assert.Contains(string.Format("{0} 件中", Ews.Folder.Bind(Mailbox("taro"), Ews.WellKnownFolderName.Inbox).TotalCount), html);
        Assert.Null(Find("taro", Ews.WellKnownFolderName.Inbox, s2));
        // A delete moves mail to Deleted Items rather than removing it for good.
        Assert.NotNull(Find("taro", Ews.WellKnownFolderName.DeletedItems, s1));
        Assert.NotNull(Find("taro", Ews.WellKnownFolderName.DeletedItems, s2));
    }

    [Fact]
    public void InboxCommandsWithNothingCheckedChangeNothing()
    {
        Deliver("taro", "hanako", Unique("未選択"));
        var before = Ews.Folder.Bind(Mailbox("hanako"), Ews.WellKnownFolderName.Inbox);
        // No c fields are posted, so none of the three commands has anything to act on.
        foreach (string cmd in new[] { "5", "8", "9" })
            Post<Inbox>("p=" + P("hanako", PageTypeEnum.PageTypeEnumFullInbox), out _, "cmd", cmd);
        var after = Ews.Folder.Bind(Mailbox("hanako"), Ews.WellKnownFolderName.Inbox);
        // The counts were read before the posts, so any change in total or unread count would show
        // up here.
        Assert.Equal(before.TotalCount, after.TotalCount);
        Assert.Equal(before.UnreadCount, after.UnreadCount);
    }

    // ---- Message ----

    [Fact]
    public void MessageShowsMailMarksItReadAndLinksOnward()
    {
        string subject = Unique("閲覧");
        // This extra mail is sent before the one under test, so the viewed mail has a neighbour
        // for the next-mail link.
        Deliver("saburo", "taro", Unique("次"));
        // A Cc recipient is added so that the page's Cc line can be checked as well.
        string id = Deliver("hanako", "taro", subject, "saburo");
        var order = Mails("taro", Ews.WellKnownFolderName.Inbox).Select(m => m.Id.UniqueId).ToList();

        // Opening the mail is what marks it as read, as checked a few lines below.
        string html = Harness.Load(Open<Message>("p=" + P("taro", PageTypeEnum.PageTypeEnumFullInbox, id)));
        Assert.Contains(">鈴木 花子</div>", html);
        Assert.Contains(">山田 太郎</div>", html);
        Assert.Contains("佐藤 三郎", html);
        Assert.Contains("本文 " + subject, html);
        Assert.True(Find("taro", Ews.WellKnownFolderName.Inbox, subject).IsRead);
        // The links are reply, reply-all, forward with quote, reply with quote, reply-all with
        // quote, and delete. Here q=1 asks for the original text to be quoted in the body.
        foreach (string link in new[] { "&rpy=1\"", "&rpya=1\"", "&fwd=1&q=1\"", "&rpy=1&q=1\"", "&rpya=1&q=1\"", "&del=1\"" })
            Assert.Contains(link, html);
        Assert.Contains("NewAppnt.aspx?p=", html);
        Match next = Regex.Match(html, "Message.aspx\\?p=([^\"&]+)\">次メール");
        Assert.True(next.Success);
        // The next-mail link must point at the item that follows the viewed one in the order
        // FindItems returned, decoded from its p value.
        Assert.Equal(order[order.IndexOf(id) + 1], Decode(next.Groups[1].Value).UniqueId);
    }

    [Fact]
    public void MessageListsAttachments()
    {
        // This mail is one already in the mailbox. It is looked for in both the Inbox and Deleted
        // Items, so it is found in either folder.
        var mail = Mails("taro", Ews.WellKnownFolderName.Inbox).Concat(Mails("taro", Ews.WellKnownFolderName.DeletedItems))
            .First(m => m.Subject == "本日の定例会議資料");
        string html = Harness.Load(Open<Message>("p=" + P("taro", PageTypeEnum.PageTypeEnumFullInbox, mail.Id.UniqueId)));
        Assert.Contains("添付:", html);
        Assert.Contains("定例会議資料.pptx", html);
    }

    [Fact]
    public void MessageDeleteMovesToDeletedItemsAndReturnsToInbox()
    {
        string subject = Unique("削除");
        string id = Deliver("saburo", "hanako", subject);
        // del=1 on the message page deletes the mail and then redirects back to the Inbox list.
        Message page = Open<Message>("p=" + P("hanako", PageTypeEnum.PageTypeEnumFullInbox, id) + "&del=1");
        Harness.Load(page);
        Assert.Contains("/MobileMail/Inbox.aspx?p=", Harness.Redirect(page));
        Assert.Null(Find("hanako", Ews.WellKnownFolderName.Inbox, subject));
        Assert.NotNull(Find("hanako", Ews.WellKnownFolderName.DeletedItems, subject));
    }

    [Fact]
    public void MessageOpensMeetingRequestAndResponseAndRejectsUnknownId()
    {
        // Takes the first meeting request found in the Inbox or in Deleted Items.
        var request = Mails("taro", Ews.WellKnownFolderName.Inbox).Concat(Mails("taro", Ews.WellKnownFolderName.DeletedItems))
            .First(m => m is Ews.MeetingRequest);
        string html = Harness.Load(Open<Message>("p=" + P("taro", PageTypeEnum.PageTypeEnumFullInbox, request.Id.UniqueId)));
        // A request shows a prompt to respond, its location and a link to the response page, but
        // offers no plain reply link.
        Assert.Contains("返信してください。", html);
        Assert.Contains("第2会議室", html);
        Assert.Contains("SendResponse.aspx?p=", html);
        Assert.DoesNotContain("&rpy=1", html);

        // For a positive response, the page says the sender accepted and, unlike a request, offers
        // a reply.
        var response = Mails("taro", Ews.WellKnownFolderName.Inbox).First(m => m.ItemClass == "IPM.Schedule.Meeting.Resp.Pos");
        html = Harness.Load(Open<Message>("p=" + P("taro", PageTypeEnum.PageTypeEnumFullInbox, response.Id.UniqueId)));
        Assert.Contains(response.From.Name + "は承諾しました。", html);
        Assert.Contains("&rpy=1", html);

        // An id that the server cannot resolve produces the page's own error text instead of a
        // failure.
        html = Harness.Load(Open<Message>("p=" + P("taro", PageTypeEnum.PageTypeEnumFullInbox, "no-such-id")));
        Assert.Contains("メール情報を取得できませんでした。", html);
    }

    // ---- SendMail ----

    [Fact]
    public void SendMailDeliversToAllRecipientsAndKeepsSentCopy()
    {
        string subject = Unique("送信");
        int hanako = Mails("hanako", Ews.WellKnownFolderName.Inbox).Count, saburo = Mails("saburo", Ews.WellKnownFolderName.Inbox).Count;
        // Command 7 sends the mail. The To value ends in the "; " separator, Cc is empty, and h_cc
        // 1 is the hidden flag that the Cc/Bcc fields are open.
        Post<SendMail>("p=" + P("taro", PageTypeEnum.PageTypeEnumFullInbox), out SendMail page,
            "cmd", "7", "to", "hanako@example.com; ", "cc", "", "bcc", "saburo@example.com", "sbj", subject, "bdy", "こんにちは\r\n二行目", "h_cc", "1");
        Assert.Contains("/MobileMail/Inbox.aspx?p=", Harness.Redirect(page));
        Assert.Equal(hanako + 1, Mails("hanako", Ews.WellKnownFolderName.Inbox).Count);
        Assert.Equal(saburo + 1, Mails("saburo", Ews.WellKnownFolderName.Inbox).Count);
        // The recipient sees the sending user's display name, not just an address.
        Assert.Equal("山田 太郎", Find("hanako", Ews.WellKnownFolderName.Inbox, subject).From.Name);
        // Asking for a plain-text body lets the CRLF line break be compared exactly as it was
        // posted.
        var text = new Ews.PropertySet(Ews.BasePropertySet.FirstClassProperties) { RequestedBodyType = Ews.BodyType.Text };
        Assert.Equal("こんにちは\r\n二行目", Ews.EmailMessage.Bind(Mailbox("hanako"), Find("hanako", Ews.WellKnownFolderName.Inbox, subject).Id, text).Body.Text);
        Assert.Contains(subject, Harness.Load(Open<Inbox>("p=" + P("hanako", PageTypeEnum.PageTypeEnumFullInbox))));
        // A successful send leaves a copy in the sender's Sent Items.
        Assert.NotNull(Find("taro", Ews.WellKnownFolderName.SentItems, subject));
    }

    [Fact]
    public void SendMailWithoutRecipientShowsErrorAndSendsNothing()
    {
        int sent = Mails("taro", Ews.WellKnownFolderName.SentItems).Count;
        // A To value of a single space counts as no recipient.
        string html = Post<SendMail>("p=" + P("taro", PageTypeEnum.PageTypeEnumFullInbox), out SendMail page,
            "cmd", "7", "to", " ", "sbj", "宛先なし", "bdy", "下書き");
        Assert.Contains("宛先を設定してください。", html);
        // The subject is written back into the form, so the draft is not lost.
        Assert.Contains("value=\"宛先なし\"", html);
        Assert.Null(Harness.Redirect(page));
        // Comparing the Sent Items count taken before the post proves that nothing was sent.
        Assert.Equal(sent, Mails("taro", Ews.WellKnownFolderName.SentItems).Count);
    }

    [Fact]
    public void SendMailShowsCcAndBccOnCommand6()
    {
        // A plain GET hides the Cc and Bcc fields and shows only the link that adds them.
        string html = Harness.Load(Open<SendMail>("p=" + P("taro", PageTypeEnum.PageTypeEnumFullInbox)));
        Assert.DoesNotContain("name=\"cc\"", html);
        Assert.Contains("CC,BCCを追加", html);
        // Command 6 renders the form again with Cc and Bcc open, keeps the typed To value, and
        // sets h_cc to 1.
        html = Post<SendMail>("p=" + P("taro", PageTypeEnum.PageTypeEnumFullInbox), out _, "cmd", "6", "to", "a@example.com", "sbj", "件名");
        Assert.Contains("name=\"cc\"", html);
        Assert.Contains("name=\"bcc\"", html);
        Assert.Contains("value=\"a@example.com\"", html);
        Assert.Contains("name=\"h_cc\" value=\"1\"", html);
    }

    [Fact]
    public void SendMailPrefillsReplyReplyAllAndForward()
    {
        string subject = Unique("返信元");
        string id = Deliver("hanako", "taro", subject, "saburo");
        string p = "p=" + P("taro", PageTypeEnum.PageTypeEnumFullInbox, id);

        string reply = Harness.Load(Open<SendMail>(p + "&rpy=1"));
        // A reply fills To with the sender's address plus "; " and prefixes "Re:" to the subject
        // with no space. Without q=1 the body stays empty.
        Assert.Contains("name=\"to\" class=\"vp\" size=\"24\" value=\"hanako@example.com; \"", reply);
        Assert.Contains("value=\"Re:" + subject + "\"", reply);
        Assert.Contains("<textarea name=\"bdy\" rows=\"8\" class=\"vp\"></textarea>", reply);

        string all = Harness.Load(Open<SendMail>(p + "&rpya=1&q=1"));
        Assert.Contains("value=\"hanako@example.com; \"", all);
        Assert.Contains("name=\"cc\" class=\"vp\" size=\"24\" value=\"saburo@example.com; \"", all);
        // Reply-all puts the other recipients in Cc and leaves out the user's own address.
        Assert.DoesNotContain("taro@example.com", all);
        // With q=1 the original body is quoted behind a greater-than sign, which appears
        // HTML-encoded.
        Assert.Contains("&gt;本文 " + subject, all);

        string fwd = Harness.Load(Open<SendMail>(p + "&fwd=1&q=1"));
        Assert.Contains("value=\"Fw:" + subject + "\"", fwd);
        Assert.Contains("name=\"to\" class=\"vp\" size=\"24\" value=\"\"", fwd);
        Assert.Contains("name=\"h_fw\" value=\"1\"", fwd);
        // Posting the forward form with h_fw 1 and command 7 sends the forward, as the redirect
        // and the recipient's Inbox then confirm.
        Post<SendMail>(p + "&fwd=1&q=1", out SendMail page, "cmd", "7", "to", "saburo@example.com", "sbj", "Fw:" + subject, "bdy", "転送", "h_fw", "1");
        Assert.Contains("/MobileMail/Inbox.aspx?p=", Harness.Redirect(page));
        Assert.NotNull(Find("saburo", Ews.WellKnownFolderName.Inbox, "Fw:" + subject));
    }

    // ---- FindRecip ----

    [Fact]
    public void FindRecipSearchesContactsAndKeepsTheDraft()
    {
        string p = "p=" + P("taro", PageTypeEnum.PageTypeEnumFullInbox);
        // Command 2 searches the user's contacts, with DDSelItem 1 choosing the surname field. The
        // draft fields and trg travel along so that they survive the search.
        string html = Post<FindRecip>(p, out _, "cmd", "2", "DDSelItem", "1", "TextFind", "高橋",
            "to", "hanako@example.com; ", "sbj", "下書き件名", "bdy", "下書き本文", "h_cc", "1", "trg", "2");
        // Each hit's address sits in a span with an id of v followed by its index, starting at v0.
        Assert.Contains("<span id=\"v0\">takahashi@sample-shoji.example.jp</span>", html);
        Assert.DoesNotContain("tanaka@", html);
        Assert.Contains("name=\"to\" value=\"hanako@example.com; \"", html);
        Assert.Contains("name=\"sbj\" value=\"下書き件名\"", html);
        Assert.Contains("name=\"bdy\" value=\"下書き本文\"", html);
        Assert.Contains("name=\"trg\" value=\"2\"", html);
        Match hp = Regex.Match(html, "name=\"hp\" value=\"([^\"]+)\"");
        // hp holds "?" plus the query of the compose page, so the picked address can be posted
        // back to that same page.
        Assert.Equal("?" + p, hp.Groups[1].Value);

        // onRecipS appends the picked address to the field trg names and posts the draft back to SendMail.aspx + hp.
        string back = Post<SendMail>(hp.Groups[1].Value.Substring(1), out _, "cmd", "", "to", "hanako@example.com; ",
            "cc", "takahashi@sample-shoji.example.jp; ", "bcc", "", "sbj", "下書き件名", "bdy", "下書き本文", "h_cc", "1", "h_fw", "0");
        // trg 2 sent the picked address to the Cc field, and the compose page renders it there
        // along with the rest of the draft.
        Assert.Contains("name=\"cc\" class=\"vp\" size=\"24\" value=\"takahashi@sample-shoji.example.jp; \"", back);
        Assert.Contains("value=\"hanako@example.com; \"", back);
        Assert.Contains("value=\"下書き件名\"", back);
        Assert.Contains(">下書き本文</textarea>", back);

        // DDSelItem 3 is the option the contacts tests use for company name. No match gives the
        // no-results message rather than an empty list.
        html = Post<FindRecip>(p, out _, "cmd", "2", "DDSelItem", "3", "TextFind", "該当なし商事");
        Assert.Contains("検索条件に一致する連絡先は登録されていません。", html);
    }

    [Fact]
    public void FindRecipSearchesGlobalAddressBookAndReportsDirectoryFailure()
    {
        // Command 3 searches the global address book. Exactly one entry matches, since there is no
        // v1 span.
        string html = Post<FindRecip>("p=" + P("taro", PageTypeEnum.PageTypeEnumFullInbox), out _, "cmd", "3", "DDSelItem", "0", "TextFind", "花子");
        Assert.Contains("鈴木 花子 <br><span id=\"v0\">hanako@example.com</span>", html);
        Assert.DoesNotContain("id=\"v1\"", html);

        html = Post<FindRecip>("p=" + P("taro", PageTypeEnum.PageTypeEnumFullInbox), out _, "cmd", "3", "DDSelItem", "5", "TextFind", "nobody");
        Assert.Contains("検索条件に一致する連絡先は登録されていません。", html);

        // A password the directory refuses makes the directory search fail; the page says so.
        var s = new SessionParam { UserName = "taro", Password = "wrong", MailBoxServer = "EXCH01" };
        // The p value is built straight from a SessionParam, so the stored password can differ
        // from the user's real one.
        html = Post<FindRecip>("p=" + s.EncodePageType(PageTypeEnum.PageTypeEnumFullInbox), out _,
            "cmd", "3", "DDSelItem", "0", "TextFind", "花子");
        Assert.Contains("連絡先情報を正しく取得できませんでした。", html);
    }

    // ---- SendResponse ----

    [Fact]
    public void SendResponseRepliesToOrganizerAndAcceptPutsMeetingInCalendar()
    {
        // Each pair is the DDtype value and the response class it must produce: 1 tentative, 2
        // decline, 0 accept. Accept runs last.
        foreach (var r in new[] { new[] { "1", "Tent" }, new[] { "2", "Neg" }, new[] { "0", "Pos" } })
        {
            // The request is looked up again on each pass, in the Inbox or in Deleted Items.
            var request = Mails("taro", Ews.WellKnownFolderName.Inbox).Concat(Mails("taro", Ews.WellKnownFolderName.DeletedItems))
                .First(m => m is Ews.MeetingRequest);
            int replies = Mails("hanako", Ews.WellKnownFolderName.Inbox).Count;
            string p = "p=" + P("taro", PageTypeEnum.PageTypeEnumFullInbox, request.Id.UniqueId);
            // The response form opens with accept (option 0) preselected.
            Assert.Contains("<option value=\"0\" selected>承認</option>", Harness.Load(Open<SendResponse>(p)));

            Post<SendResponse>(p, out SendResponse page, "cmd", "7", "DDtype", r[0], "bdy", "コメント " + r[1]);
            Assert.Contains("/MobileMail/Inbox.aspx?p=", Harness.Redirect(page));
            var inbox = Mails("hanako", Ews.WellKnownFolderName.Inbox);
            Assert.Equal(replies + 1, inbox.Count);
            // The organiser receives one more item, of the matching response class, whose subject
            // ends with the request's subject.
            Assert.Contains(inbox, m => m.ItemClass == "IPM.Schedule.Meeting.Resp." + r[1] && m.Subject.EndsWith(request.Subject));
        }
        var calendar = Mailbox("taro").FindItems(Ews.WellKnownFolderName.Calendar, new Ews.ItemView(1000)).Items;
        // After the loop, the accepted meeting must be in the user's calendar under this subject.
        Assert.Contains(calendar, a => a.Subject == "新製品企画レビュー");
    }

    // ---- MailFolders ----

    [Fact]
    public void MailFoldersListsSentThenInboxTreeAndOpensOneInInbox()
    {
        // The folder list must show Sent Items first, then the Inbox, then the Inbox subfolders in
        // this order. The HTML is passed as the failure message so that the order can be
        // inspected.
        string html = Harness.Load(Open<MailFolders>("p=" + P("taro", PageTypeEnum.PageTypeEnumUnreadInbox) + "&f=3"));
        int sent = html.IndexOf(">送信済みアイテム<"), inbox = html.IndexOf(">受信トレイ<"), pj = html.IndexOf(">プロジェクト<"), done = html.IndexOf(">完了分<");
        Assert.True(sent >= 0 && sent < inbox && inbox < pj && pj < done, html);

        // The subfolder's link leads to the Inbox page and carries a p value that selects that
        // folder.
        Match link = Regex.Match(html, "Inbox.aspx\\?p=([^\"]+)\"><div class=\"body\"><div class=\"main dblr\">プロジェクト<");
        Assert.True(link.Success);
        // The list shows the subfolder's own mail under a header naming it, and leaves out mail
        // that is in the Inbox itself.
        string list = Harness.Load(Open<Inbox>("p=" + link.Groups[1].Value));
        Assert.Contains("受信トレイ-プロジェクト(全件)", list);
        Assert.Contains("[PJ] 要件定義書 第2版", list);
        Assert.DoesNotContain("本日の定例会議資料", list);
    }
}
