/*
 * Renders the contacts screen: Page_Load fills six literals in turn with a title header, a
 * five-tab navigator, empty archive, command and list wrappers, and the shared footer. Page_Init
 * loads the account and sets up the service, and Page_Unload drops that service reference once the
 * page is done.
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

public partial class Contacts : PageBaseS, IRequiresSessionState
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

        // ナビゲーター生成
        LiteralNavigator.Text = this.GenNavigator();

        // アーカイブ生成
        LiteralArchive.Text = this.GenArchive();

        // コマンド生成
        LiteralCommand.Text = this.GenCommand();

        // リスト生成
        LiteralList.Text = this.GenList();

        // フッター生成
        LiteralFooter.Text = this.GenFooter(false);
    }

    protected void Page_Unload(object sender, EventArgs e)
    {
        // Releases the service reference InitService created, after rendering has finished.
        _srv = null;
    }

    protected string GenHeader()
    {
        StringBuilder sb = new StringBuilder();

        // start
        sb.Append("<header>");

        // body
        sb.Append("<div class=\"body\">");
        sb.Append("<div class=\"title\">連絡先</div>");
        sb.Append("</div>");

        // end
        sb.Append("</header>");

        return sb.ToString();
    }

    protected string GenNavigator()
    {
        StringBuilder sb = new StringBuilder();

        // start
        sb.Append("<nav class=\"wtn\">");

        // body
        sb.Append("<div class=\"navi\">");
        // Every tab link carries the same UrlFullParameter as its p query value; only the tab for
        // this page differs in its class.
        sb.Append(string.Format("<a href=\"Tasks.aspx?p={0}\">", this.UrlFullParameter));
        sb.Append("仕事");
        sb.Append("</a>");
        sb.Append("</div>");

        sb.Append("<div class=\"navi\">");
        sb.Append(string.Format("<a href=\"Appointments.aspx?p={0}\">", this.UrlFullParameter));
        sb.Append("予定");
        sb.Append("</a>");
        sb.Append("</div>");

        sb.Append("<div class=\"navi\">");
        sb.Append(string.Format("<a href=\"Messages.aspx?p={0}\">", this.UrlFullParameter));
        sb.Append("メール");
        sb.Append("</a>");
        sb.Append("</div>");

        // The sel class marks this tab as the current one; the Tasks page marks its own tab the
        // same way.
        sb.Append("<div class=\"navi sel\">");
        sb.Append(string.Format("<a href=\"Contacts.aspx?p={0}\">", this.UrlFullParameter));
        sb.Append("連絡先");
        sb.Append("</a>");
        sb.Append("</div>");

        sb.Append("<div class=\"navi\">");
        sb.Append(string.Format("<a href=\"Notes.aspx?p={0}\">", this.UrlFullParameter));
        sb.Append("メモ");
        sb.Append("</a>");
        sb.Append("</div>");

        sb.Append("</nav>");

        return sb.ToString();
    }

    /// <summary>
    /// GenArchive, GenCommand and GenList each produce only an empty wrapper element, such as
    /// "&lt;archive&gt;&lt;/archive&gt;", so the sections exist in the page but hold no content.
    /// </summary>
    protected string GenArchive()
    {
        StringBuilder sb = new StringBuilder();

        // start
        sb.Append("<archive>");

        // end
        sb.Append("</archive>");

        return sb.ToString();
    }

    /// <summary>
    /// Returns exactly "&lt;cmd&gt;&lt;/cmd&gt;".
    /// </summary>
    protected string GenCommand()
    {
        StringBuilder sb = new StringBuilder();

        // start
        sb.Append("<cmd>");

        // end
        sb.Append("</cmd>");

        return sb.ToString();
    }

    /// <summary>
    /// Returns exactly "&lt;items&gt;&lt;/items&gt;"; no contact entries are read from the service
    /// here.
    /// </summary>
    protected string GenList()
    {
        StringBuilder sb = new StringBuilder();

        // start
        sb.Append("<items>");

        // end
        sb.Append("</items>");

        return sb.ToString();
    }
    #endregion
}
