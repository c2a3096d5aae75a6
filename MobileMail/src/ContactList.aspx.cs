/*
 * Renders the contact-folder picker as two markup fragments placed into page literals. The archive
 * part has an address input, Add and OK buttons and one checkbox row per entry carried in the
 * posted "chk" field. The command part has select-all, select-none and cancel links. Page_Init
 * must run before Page_Load: it loads the account, sends users without a user id to the login page
 * and sets up the service that Page_Unload later drops.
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

public partial class ContactList : PageBaseS, IRequiresSessionState
{
    #region Methods

    protected void Page_Init(object sender, EventArgs e)
    {
        base.Page_Init(sender, e);

        // Init account
        this.InitAccountInfo();

        // An empty user id means there is no signed-in account. Response.Redirect(string) ends the
        // request, so InitService below is not reached in that case.
        if (_session.UserId == string.Empty)
        {
            // 再ログイン
            this.Response.Redirect(GenerateAbsoluteUrl("Login.aspx") + "?p=" + this.UrlDefaultParameter);
        }

        // Init service
        this.InitService(_session);
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (this.IsPosted())
        {
        }

        // アーカイブ生成
        LiteralArchive.Text = this.GenArchive();

        // コマンド生成
        LiteralCommand.Text = this.GenCommand();
    }

    protected void Page_Unload(object sender, EventArgs e)
    {
        // Releases the service reference that InitService created in Page_Init, once the page has
        // been rendered.
        _srv = null;
    }

    protected string GenArchive()
    {
        StringBuilder sb = new StringBuilder();

        // start
        sb.Append("<archive>");

        // body
        sb.Append("<div class=\"body\">");
        sb.Append("<div class=\"title\">コンタクトフォルダー</div>");
        sb.Append("</div>");

        sb.Append("<div class=\"body\">");
        sb.Append("<div class=\"row\">");
        sb.Append("<input name=\"ADD\" type=\"text\" class=\"vp\" />");

        // Button names and captions come from GetManualEditString lookups by key, so their text
        // can change without touching this markup.
        sb.Append("<p>");

        // 追加
        sb.Append(string.Format("<input name=\"{0}\" type=\"button\" class=\"rbtn mt\" value=\"{1}\" title=\"追加\" onclick=\"ccl_onAdd()\" />", GetManualEditString("VALBTN_ADD"), GetManualEditString("CAPBTN_ADD")));

        // OK
        sb.Append(string.Format("<input name=\"{0}\" type=\"button\" class=\"rbtn mt\" value=\"{1}\" title=\"OK\" onclick=\"ccl_onSelOk()\" />", GetManualEditString("VALBTN_OK"), GetManualEditString("CAPBTN_OK")));

        sb.Append("</p>");
        sb.Append("</div>");

        // The posted chk value is a semicolon-separated list and RemoveEmptyEntries drops the
        // blanks, so "a;;b;" yields two rows, "a" and "b", and an empty value yields none.
        string[] items = this.GetFormString("chk").Split(new String[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
        foreach (string s in items)
        {
            sb.Append("<div class=\"wtp\">");
            // Each entry is HTML-encoded both in the value attribute and in the visible text, so
            // characters such as < or " in a posted entry render as text rather than markup.
            sb.Append("<input name=\"chk\" type=\"checkbox\" value=\"" + Server.HtmlEncode(s) + "\" />");
            sb.Append("<span>" + Server.HtmlEncode(s) + "</span>");
            sb.Append("<input name=\"btn\" type=\"button\" class=\"btn mt\" value=\"削除\" title=\"削除\" onclick=\"ccl_onDel(value)\" />");
            sb.Append("</div>");
        }

        sb.Append("</div>");

        // end
        sb.Append("</archive>");

        return sb.ToString();
    }

    protected string GenCommand()
    {
        StringBuilder sb = new StringBuilder();

        // start
        sb.Append("<cmd>");

        // body
        sb.Append("<div class=\"body\">");

        // 全選択
        sb.Append("<div class=\"button\">");
        sb.Append("<div class=\"buttonCmd\">");
        // Both selection links pass the checkbox name 'chk', the name every row in GenArchive
        // uses, so renaming those checkboxes means changing these arguments too.
        sb.Append(string.Format("<p class=\"btn\"><a href=\"javascript:ccl_onSelAll('chk')\">{0}</a></p>", GetManualEditString("CAPBTN_ALL")));
        sb.Append("</div>");
        sb.Append("</div>");

        sb.Append("<div class=\"button\">");
        sb.Append("<div class=\"buttonCmd\">");
        sb.Append(string.Format("<p class=\"btn\"><a href=\"javascript:ccl_onSelNon('chk')\">{0}</a></p>", GetManualEditString("CAPBTN_NON")));
        sb.Append("</div>");
        sb.Append("</div>");

        // セパレーター
        sb.Append("<div class=\"sep\">");
        sb.Append("</div>");

        // キャンセル
        sb.Append("<div class=\"button\">");
        sb.Append("<div class=\"buttonCmd\">");
        sb.Append(string.Format("<p class=\"btn\"><a href=\"javascript:onCancel()\">{0}</a></p>", GetManualEditString("CAPBTN_CANCEL")));
        sb.Append("</div>");
        sb.Append("</div>");

        sb.Append("</div>");

        // end
        sb.Append("</cmd>");

        return sb.ToString();
    }
    #endregion
}
