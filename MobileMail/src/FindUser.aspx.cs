using System;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using ZenreTix.MobileMail;

public partial class FindUser : PageBaseS
{
    protected HtmlHead Head1;
    protected Literal LiteralHeader;
    protected Literal LiteralNavigator;
    protected Literal LiteralArchive;
    protected Literal LiteralCommand;
    protected Literal LiteralList;
    protected Literal LiteralFooter;

    /// <summary>
    /// 前処理を実行します。
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected new void Page_Init(object sender, EventArgs e)
    {
        base.Page_Init(sender, e);

        // Form情報の暗号化/複合化用情報を初期化する
        this.InitAccountInfo();
        // MobileMailServiceの初期化
        this.InitService(_session);

    }

    /// <summary>
    /// 画面生成イベント
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void Page_Load(object sender, EventArgs e)
    {
        int type = 1;
        string text = "";
        // Postあり
        if (base.IsPosted())
        {
            // CMD取得
            int cmd = base.GetFormInt("cmd");
            // 実行ボタン
            if (cmd == CMD_FIND)
            {
                type = base.GetFormInt("DDSelItem");
                text = base.GetFormString("TextFind");
                _session.FindType = type;
                _session.FindText = text;

                LiteralList.Text = this.GenList(type, text);
            }
        }

        LiteralHeader.Text = this.GenHeader();
        LiteralNavigator.Text = this.GenNavigator();
        LiteralArchive.Text = this.GenArchive(type, text);
        LiteralFooter.Text = base.GenFooter(true);
    }

    /// <summary>
    /// 画面終了イベント
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected new void Page_Unload(object sender, EventArgs e)
    {
        _srv = null;
    }

    /// <summary>
    /// ヘッダーを生成します。
    /// </summary>
    /// <returns></returns>
    protected string GenHeader()
    {
        StringBuilder sb = new StringBuilder();

        sb.Append("<header>");
        sb.Append("<div class=\"body\">");
        sb.Append("<div class=\"title\">ユーザー選択</div>");
        sb.Append("</div>");
        sb.Append("</header>");

        return sb.ToString();
    }

    /// <summary>
    /// ナビゲーターの生成を行います。
    /// </summary>
    /// <returns></returns>
    protected string GenNavigator()
    {
        StringBuilder sb = new StringBuilder();

        // ナビゲーター
        sb.Append("<nav>");
        sb.Append("<div class=\"body\">");
        
        // 空きボタン
        sb.Append("<div class=\"button\">");
        sb.Append("<img src=\"images/EmptyButton.gif\" width=\"42\" height=\"42\" /><div></div>");
        sb.Append("</div>");

        sb.Append("<div class=\"button\">");
        sb.Append("<img src=\"Images/hsep.gif\">");
        sb.Append("</div>");

        // メールコマンド
        sb.Append("<div class=\"button\">");
        sb.Append(string.Format("<a href=\"Inbox.aspx?p={0}&f={1}\">", UrlDefaultParameter, GetPageTypeValue(PageTypeEnum.PageTypeEnumUnreadInbox)));
        sb.Append("<img src=\"images/EmailButton.jpg\" width=\"42\" height=\"42\" /><div>メール</div>");
        sb.Append("</a>");
        sb.Append("</div>");

        // 予定コマンド
        sb.Append("<div class=\"button\">");
        sb.Append(string.Format("<a href=\"Calendar.aspx?p={0}\">", _session.EncodeDateFind(ApplicationUtility.GetConfigCalendarDefault(), DateTime.Today)));
        sb.Append("<img src=\"images/DiaryButton.jpg\" width=\"42\" height=\"42\" /><div>予定</div>");
        sb.Append("</a>");
        sb.Append("</div>");

        // タスクコマンド
        sb.Append("<div class=\"button\">");
        sb.Append(string.Format("<a href=\"Tasks.aspx?p={0}&f={1}\">", UrlDefaultParameter, GetPageTypeValue(PageTypeEnum.PageTypeEnumTasks)));
        sb.Append("<img src=\"images/btn-todo-passive.gif\" width=\"42\" height=\"42\" /><div>仕事</div>");
        sb.Append("</a>");
        sb.Append("</div>");

        // 会社コマンド
        sb.Append("<div class=\"button\">");
        sb.Append(string.Format("<a href=\"Contacts.aspx?p={0}&f={1}\">", UrlDefaultParameter, GetPageTypeValue(PageTypeEnum.PageTypeEnumContacts)));
        sb.Append("<img src=\"images/CompanyButton.jpg\" width=\"42\" height=\"42\" /><div>連絡先</div>");
        sb.Append("</a>");
        sb.Append("</div>");

        // メモコマンド
        sb.Append("<div class=\"button\">");
        sb.Append(string.Format("<a href=\"Notes.aspx?p={0}&f={1}\">", UrlDefaultParameter, GetPageTypeValue(PageTypeEnum.PageTypeEnumNotes)));
        sb.Append("<img src=\"images/btn-note-passive.png\" width=\"42\" height=\"42\" /><div>メモ</div>");
        sb.Append("</a>");
        sb.Append("</div>");

        sb.Append("</div>");
        sb.Append("</nav>");
        return sb.ToString();
    }

    protected string GenList(int findType, string findText)
    {
        int maxRecordCount = ApplicationUtility.GetConfigMaxItemCount();
        bool outofrange = false;
        LDAPAccountInfo[] accounts = _srv.FindLdapUserList(findText, findType, maxRecordCount, ref outofrange);

        StringBuilder sb = new StringBuilder();

        sb.Append("<list>");
        sb.Append("<div class=\"head\">検索結果</div>");

        if (accounts == null)
        {
            //　アカウント情報の取得に失敗した時
            sb.Append("<div class=\"err\">ユーザー情報を正しく取得できませんでした。</div>");
        }
        else
        {
            // ユーザーリストの生成
            int vCount = 0;
            foreach (LDAPAccountInfo info in accounts)
            {
                // 初期で表示したダイアログを表示させないように自身を除外する
                // 他ユーザーの予定表にアクセスができないユーザーを除外する
                if ((info.UserName != _session.UserName)  && _srv.CanAccessOthersAppointment(info.UserName))
                {
                    // use href, so user can click index and go to other user's calendar
                    sb.Append(string.Format("<a href=\"OthersCal.aspx?p={0}\">", _session.EncodeOtherUserName(info.UserName)));
                    sb.Append("<div class=\"body\">");
                    sb.Append(string.Format("<div class=\"main\">{0}<br><span id=\"v{2}\">{1}</span><br></div>", Server.HtmlEncode(info.FullName), Server.HtmlEncode(info.UserName), vCount));
                    sb.Append("<div class=\"navi\">&gt;</div>");
                    sb.Append("</div>");
                    sb.Append("</a>");
                    vCount++;
                }
            }
            if (vCount == 0)
            {
                sb.Append("<div class=\"nodata\">検索条件に一致するアクセスが可能なユーザーは登録されていません。</div>");
            }
        }

        if (outofrange)
        {
            sb.Append(string.Format("<div>結果が{0}件を超えたため、すべての結果を表示できません。条件を追加して再検索してください。</div>",maxRecordCount));
        }
        sb.Append("</list>");

        sb.Append(string.Format("<input type=\"hidden\" name=\"hp\" value=\"{0}\">", GetQueryParamString()));

        return sb.ToString();
    }

    protected string GenArchive(int type, string text)
    {
        StringBuilder sb = new StringBuilder();

        sb.Append("<archive>");
        sb.Append("<div class=\"body\">");
        {
            sb.Append("<div class=\"rowl\">連絡先の検索項目を選択してください。</div>");

            sb.Append("<div class=\"row\">");
            {
                sb.Append("<div class=\"datap\">");
                sb.Append(this.GenTargetList(type));
                sb.Append("</div>");
            }
            sb.Append("</div>");

            sb.Append("<div class=\"lrow\">");
            {
                sb.Append("<div class=\"datap\">");
                sb.Append("<div>検索項目を入力してください</div>");
                sb.Append("</div>");
            }
            sb.Append("</div>");

            sb.Append("<div class=\"frow\">");
            {
                sb.Append("<div class=\"datap\">");
                sb.Append(string.Format("<input name=\"TextFind\" type=\"text\" class=\"vp\" value=\"{0}\" />", Server.HtmlEncode(text)));
                sb.Append("</div>");
                sb.Append("<div class=\"label\" style=\"padding-left:2px\">");
                sb.Append("<div class=\"button\">");
                sb.Append("<div class=\"buttonCmd\">");
                sb.Append(string.Format("<p class=\"btn\"><a href=\"javascript:onAct('FindUser.aspx{0}',{1})\">検 索</a></p>", GetQueryParamString(), CMD_FIND));
                sb.Append("</div>");
                sb.Append("</div>");
                sb.Append("</div>");
            }
            sb.Append("</div>");

        }
        sb.Append("</div>");
        sb.Append("</archive>");

        return sb.ToString();
    }

    protected string GenCommand()
    {
        StringBuilder sb = new StringBuilder();

        sb.Append("<cmd>");
        sb.Append("<div class=\"body\">");


        sb.Append("<div class=\"button\">");
        sb.Append("<div class=\"buttonAction\">");
        sb.Append(string.Format("<p class=\"btn\"><a href=\"javascript:onAct('FindRecip.aspx{0}',{1})\">連絡先から検索</a></p>", GetQueryParamString(), CMD_FIND));
        sb.Append("</div>");
        sb.Append("</div>");

        sb.Append("<div class=\"sep\">");
        sb.Append("</div>");

        sb.Append("<div class=\"button\">");
        sb.Append("<div class=\"buttonAction\">");
        sb.Append(string.Format("<p class=\"btn\"><a href=\"javascript:onAct('FindRecip.aspx{0}',{1})\">グローバル連絡帳から検索</a></p>", GetQueryParamString(), CMD_FINDG));
        sb.Append("</div>");
        sb.Append("</div>");


        sb.Append("</div>");
        sb.Append("</cmd>");

        return sb.ToString();
    }


    protected string GenTargetList(int v)
    {
        StringBuilder sb = new StringBuilder();

        sb.Append("<select name=\"DDSelItem\" class=\"vh\">");
        sb.Append(string.Format("<option value=\"0\"{0}>表示名</option>", v == 0 ? " selected" : ""));
        sb.Append(string.Format("<option value=\"1\"{0}>姓</option>", v == 1 ? " selected" : ""));
        sb.Append(string.Format("<option value=\"2\"{0}>名</option>", v == 2 ? " selected" : ""));
        sb.Append(string.Format("<option value=\"3\"{0}>会社</option>", v == 3 ? " selected" : ""));
        sb.Append(string.Format("<option value=\"4\"{0}>部署</option>", v == 4 ? " selected" : ""));
        sb.Append(string.Format("<option value=\"5\"{0}>ユーザーID</option>", v == 5 ? " selected" : ""));
        sb.Append("</select>");

        return sb.ToString();
    }
}
