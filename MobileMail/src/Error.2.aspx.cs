/*
 * Shows an error screen: Page_Load fills the header, the error block, empty archive and command
 * wrappers, and the footer. GenError picks the message from the numeric code parameter. It also
 * builds a retry link that goes to the login page by default, or for code 3001 back to the page in
 * UrlPage with a freshly built query for that page type.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;
using System.Text;

using ZenreTix.MobileMail;

public partial class Error : PageBaseS, IRequiresSessionState
{
    #region Methods

    protected void Page_Init(object sender, EventArgs e)
    {
        base.Page_Init(sender, e);

        // Init account
        this.InitAccountInfo();

        // Init service
        this.InitService(_session);
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (this.IsPosted())
        {
        }

        // ヘッダー生成
        LiteralHeader.Text = this.GenHeader();

        // エラー生成
        LiteralError.Text = this.GenError();

        // アーカイブ生成
        LiteralArchive.Text = this.GenArchive();

        // コマンド生成
        LiteralCommand.Text = this.GenCommand();

        // フッター生成
        LiteralFooter.Text = this.GenFooter(false);
    }

    protected void Page_Unload(object sender, EventArgs e)
    {
        // Drops the service reference created in Page_Init after the page has been rendered.
        _srv = null;
    }

    protected string GenHeader()
    {
        StringBuilder sb = new StringBuilder();

        // start
        sb.Append("<header>");

        // body
        sb.Append("<div class=\"body\">");
        sb.Append("<div class=\"title\">エラー</div>");
        sb.Append("</div>");

        // end
        sb.Append("</header>");

        return sb.ToString();
    }

    protected string GenError()
    {
        StringBuilder sb = new StringBuilder();

        // start
        sb.Append("<error>");

        // コード変換
        int code = this.GetParamInt("code");
        // Only code 1000 has its own text; every other code, including the 2 that EditNote sends
        // when a save throws, gets the generic message.
        string msg = (code == 1000) ? "アカウント情報を取得できません。" : "エラーが発生しました。";

        // エラー表示
        sb.Append("<div class=\"body\">");
        sb.Append(string.Format("<div class=\"err\">{0}</div>", msg));
        sb.Append("<div>");

        // spanの設定
        string span = string.Format("<a href=\"Login.aspx?p={0}\">", UrlDefaultParameter);

        // 3001 - SyncObject already exists
        if (code == 3001)
        {
            // For code 3001 the link returns to UrlPage. The query is chosen by substring match in
            // the order Tasks, Appointments, Messages, Notes, and the first match wins. For
            // example, a UrlPage containing "Notes.aspx" gets a QueryNote built from the user id,
            // password and session id.
            span = string.Format("<a href=\"{0}?p=", this.UrlPage);

            if (this.UrlPage.IndexOf("Tasks.aspx") != -1)
            {
                span += string.Format("{0}\">", new QueryTask(_session.UserId, _userInfo.Password, _session.Id).GetBase64UrlParam());
            }
            else if (this.UrlPage.IndexOf("Appointments.aspx") != -1)
            {
                span += string.Format("{0}\">", new QueryAppointment(_session.UserId, _userInfo.Password, _session.Id).GetBase64UrlParam());
            }
            else if (this.UrlPage.IndexOf("Messages.aspx") != -1)
            {
                span += string.Format("{0}\">", new QueryMessage(_session.UserId, _userInfo.Password, _session.Id).GetBase64UrlParam());
            }
            else if (this.UrlPage.IndexOf("Notes.aspx") != -1)
            {
                span += string.Format("{0}\">", new QueryNote(_session.UserId, _userInfo.Password, _session.Id).GetBase64UrlParam());
            }
            else
            {
                // Any other page gets UrlDefaultParameter, the same value the login link uses.
                span += string.Format("{0}\">", UrlDefaultParameter);
            }
        }

        // 出力を追加
        sb.Append("ブラウザが有効になっているか確認してください。<br />");
        // span is only an opening anchor tag; this sentence supplies the link text and the closing
        // </a>.
        sb.Append(string.Format("ブラウザを更新しても症状が改善しない場合は{0}ここをクリック</a>して、再度アクセスしてください。", span));

        sb.Append("</div>");
        sb.Append("</div>");

        // end
        sb.Append("</error>");

        return sb.ToString();
    }

    protected string GenArchive()
    {
        StringBuilder sb = new StringBuilder();

        // start
        sb.Append("<archive>");

        // end
        sb.Append("</archive>");

        return sb.ToString();
    }

    protected string GenCommand()
    {
        StringBuilder sb = new StringBuilder();

        // start
        sb.Append("<cmd>");

        // end
        sb.Append("</cmd>");

        return sb.ToString();
    }
    #endregion
}
