/*
 * Renders the error page body. Page_Load fills the header, the message block and the footer, and
 * the message is chosen by the integer code query parameter.
 */
using System;
using System.Text;
using System.Web.SessionState;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ZenreTix.MobileMail;

public partial class Error : PageBaseS, IRequiresSessionState
{

    /// <summary>
    /// LiteralError and LiteralCommand are left untouched, so those slots render empty on this
    /// page.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        LiteralHeader.Text = GenHeader();
        LiteralArchive.Text = GenArchive();
        LiteralFooter.Text = GenFooter(false);
    }

    protected string GenHeader()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("<header>");
        sb.Append("<div class=\"body\">");
        sb.Append("<div class=\"title\">エラー</div>");
        sb.Append("</div>");
        sb.Append("</header>");
        return sb.ToString();
    }

    protected string GenNavigator()
    {
        StringBuilder sb = new StringBuilder();
        return sb.ToString();
    }

    /// <summary>
    /// Maps the code query value to a fixed message, and any value not listed, such as 5, falls to
    /// the generic default. The chosen text includes &lt;BR&gt; markup and is inserted without
    /// encoding. Only these literals reach the output, so the query value itself is not echoed into
    /// the page.
    /// </summary>
    protected string GenArchive()
    {
        int code = GetQueryInt("code");
        string message;
        switch (code)
        {
            case 1:
                message = "セッションが切れています。<BR>再度ログインをしてください。";
                break;
            case 2:
                message = "Exchangeサーバーへ接続できませんでした。<BR>管理者に問い合わせてください。";
                break;
            case 3:
                message = "URLが不正です。";
                break;
            case 4:
                message = "Exchangeサーバー側モジュールのバージョンが一致しませんでした。<BR>管理者に問い合わせてください。";
                break;
            case 100:
                message = "ライセンス数が不足しています。<BR>管理者に問い合わせてください。";
                break;
            case 101:
                message = "ライセンス情報が登録されていないため、PocketExは利用できません。<BR>管理者に問い合わせてください。";
                break;
            case 102:
                message = "システムの利用可能期限を過ぎています。<BR>管理者に問い合わせてください。";
                break;
            default:
                message = "エラーが発生しました。";
                break;
        }

        StringBuilder sb = new StringBuilder();
        sb.Append("<archive>");
        sb.Append("<body>");
        sb.Append(string.Format("<div class=\"err\">{0}</div>", message));
        // Every message is followed by a link back to Default.aspx.
        sb.Append("<div class=\"err\"><a href=\"Default.aspx\">ログイン画面へ戻る</a></div>");
        sb.Append("</body>");
        sb.Append("</archive>");
        return sb.ToString();
    }

    protected string GenCommand()
    {
        StringBuilder sb = new StringBuilder();
        return sb.ToString();
    }
}
