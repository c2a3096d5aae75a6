/*
 * Drives the login page and the error page through Harness and checks the licence class on its
 * own. PostLogin installs a seatless License in the application state under "LicenseInfo" before
 * each login. With that licence, a correct login gets through the password and mailbox checks and
 * stops at the seat check, and bad credentials stay on the form. The error-page test walks every
 * code it knows and checks the message shown for each.
 */
using System;
using System.IO;
using Xunit;
using ZenreTix.MobileMail;

/// <summary>The login page, the licence it rests on, and the error page.</summary>
public class LoginTests
{
    static Default PostLogin(string id, string pass)
    {
        // A licence object that was never loaded from a file: it has no seats.
        Harness.AppContext.Application["LicenseInfo"] = new License();
        // The form is given as alternating name/value pairs: upd 1, as the page's own script posts
        // it, then cmd 1, the user id and the password, all against an empty query string.
        return Harness.Open<Default>("", "upd", "1", "cmd", "1", "id", id, "pass", pass);
    }

    [Fact]
    public void RightPasswordPassesDirectoryAndMailboxAndStopsAtSeatCheck()
    {
        Default page = PostLogin("taro", "taro123");
        // Page_Load reports false here, where the page redirects to the error page. In the next
        // test it reports true, where there is no redirect.
        Assert.False(Harness.Call(page, "Page_Load", page, EventArgs.Empty));
        // Code 100 is the code the error-page test maps to the licence-count message, so the
        // seatless licence is what ends this login.
        Assert.EndsWith("/MobileMail/Error.aspx?code=100", Harness.Redirect(page));
    }

    [Fact]
    public void WrongPasswordOrNoMailboxShowsWrongPasswordMessage()
    {
        // The three cases are a wrong password, an unknown user, and a user the test name counts
        // as having no mailbox. All of them must produce the same message and no redirect.
        foreach (var login in new[] { new[] { "taro", "wrong" }, new[] { "nosuchuser", "x" }, new[] { "jiro", "jiro123" } })
        {
            Default page = PostLogin(login[0], login[1]);
            Assert.True(Harness.Call(page, "Page_Load", page, EventArgs.Empty));
            Assert.Null(Harness.Redirect(page));
            Assert.Contains("入力したユーザー名、またはパスワードが間違っています。", Harness.Text(page));
        }
    }

    [Fact]
    public void ForbiddenCharacterInUserNameShowsUserNameMessage()
    {
        Default page = PostLogin("taro@example.com", "taro123");
        Harness.Call(page, "Page_Load", page, EventArgs.Empty);
        Assert.Contains("正しいユーザー名を入力してください。", Harness.Text(page));
        // The rejected user name is written back into the input's value attribute, so the user can
        // correct it.
        Assert.Contains("value=\"taro@example.com\"", Harness.Text(page));
    }

    [Fact]
    public void LicenceInitFailsWithoutLicenceFileAndSeatlessLicenceRefuses()
    {
        string dir = Path.Combine(Path.GetTempPath(), "mobilemail-licence-" + Guid.NewGuid().ToString("N"));
        // Init fails when the directory does not exist, and again below once it exists but holds
        // no licence file.
        Assert.False(new License().Init(dir));
        Directory.CreateDirectory(dir);
        Assert.False(new License().Init(dir));
        Directory.Delete(dir, true);
        // A License that was never initialised has no seats, so it refuses any account.
        Assert.False(new License().CheckAccount("taro@example.com"));
    }

    [Fact]
    public void ErrorPageShowsMessageForEachCodeAndLinksBackToLogin()
    {
        // Each pair is an error code and a fragment of its message. The fragment for code 101 is
        // only the start of a longer sentence.
        var messages = new[] {
            new[] { "1", "セッションが切れています。" }, new[] { "2", "Exchangeサーバーへ接続できませんでした。" },
            new[] { "3", "URLが不正です。" }, new[] { "100", "ライセンス数が不足しています。" },
            new[] { "101", "ライセンス情報が登録されていないため" }, new[] { "102", "システムの利用可能期限を過ぎています。" } };
        foreach (var m in messages)
        {
            Error page = Harness.Open<Error>("code=" + m[0]);
            Harness.Call(page, "Page_Load", page, EventArgs.Empty);
            Assert.Contains(m[1], Harness.Text(page));
            // Every error page must link back to the login page.
            Assert.Contains("<a href=\"Default.aspx\">", Harness.Text(page));
        }
    }
}
