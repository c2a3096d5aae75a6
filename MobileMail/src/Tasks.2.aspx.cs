/*
 * Renders the task list. GenError reads the paging start, list direction and status filter from
 * the posted form, falling back to the query string. A posted command becomes a redirect back to
 * this page with the new values; otherwise GenError asks the service for counts and shows a result
 * summary. GenArchive draws the new-task link and the status filter links, marking the one named
 * by the sid query value. GenCommand draws new, previous and next buttons. Page_Init loads the
 * account and sets up the service that GenError queries.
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

public partial class Tasks : PageBaseS, IRequiresSessionState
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

        // エラー生成
        LiteralError.Text = this.GenError();

        // アーカイブ生成
        LiteralArchive.Text = this.GenArchive();

        // コマンド生成
        LiteralCommand.Text = this.GenCommand();

        // フッター生成
        LiteralFooter.Text = this.GenFooter(true);
    }

    protected string GenHeader()
    {
        StringBuilder sb = new StringBuilder();

        // start
        sb.Append("<header>");

        // body
        sb.Append("<div class=\"body\">");
        sb.Append("<div class=\"title\">仕事</div>");
        sb.Append("</div>");

        // end
        sb.Append("</header>");

        return sb.ToString();
    }

    protected string GenNavigator()
    {
        StringBuilder sb = new StringBuilder();

        // start
        sb.Append("<nav>");

        // body
        sb.Append("<div class=\"navi sel\">");
        // Unlike the contacts page's navigator, this nav element has no wtn class; here the Tasks
        // tab is the one carrying sel.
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

        sb.Append("<div class=\"navi\">");
        sb.Append(string.Format("<a href=\"Contacts.aspx?p={0}\">", this.UrlFullParameter));
        sb.Append("連絡先");
        sb.Append("</a>");
        sb.Append("</div>");

        sb.Append("<div class=\"navi\">");
        sb.Append(string.Format("<a href=\"Notes.aspx?p={0}\">", this.UrlFullParameter));
        sb.Append("メモ");
        sb.Append("</a>");
        sb.Append("</div>");

        // end
        sb.Append("</nav>");

        return sb.ToString();
    }

    protected string GenError()
    {
        StringBuilder sb = new StringBuilder();

        // スタートパラメター
        int start = this.GetFormInt("sta");
        // A posted sta of 0 is treated as missing and the query-string value is used instead, so a
        // posted 0 cannot override a non-zero sta in the URL.
        if (start == 0)
        {
            start = this.GetParamInt("sta");
        }

        // 処理対象外
        if (start < 0)
        {
            // エラー表示
            return "<error><div class=\"body\"><div class=\"err\">指定された値が不正です。処理対象外です。</div></div></error>";
        }

        // 方向パラメーター
        ListMode mode = (ListMode)this.GetFormInt("mod");
        // As with start, ListMode.None from the form falls back to the mod query value.
        if (mode == ListMode.None)
        {
            mode = (ListMode)this.GetParamInt("mod");
        }

        // ステータスパラメター
        Status status = (Status)this.GetFormShort("sid");
        // The status is accepted only if its number lies from 0 up to that of Status.NotStarted.
        // Otherwise the query value is tried, and if that fails the same check, the filter becomes
        // Status.None.
        if ((int)status < 0 || (int)Status.NotStarted < (int)status)
        {
            status = (Status)this.GetParamShort("sid");
            if ((int)status < 0 || (int)Status.NotStarted < (int)status)
            {
                status = Status.None; // すべて
            }
        }

        // 検索文字列
        string search = string.Empty;
        // ps and ms are the page start and mode sent on a redirect; they begin as the current
        // values and the command cases below overwrite them.
        int ps = start;
        int ms = (int)mode;

        // search is filled only when something differs from the defaults (a status filter, a
        // non-zero start or a mode), and it appears only in the diagnostic line below.
        if (Status.None != status || ps != 0 || ms != 0)
        {
            search = status.ToString();
        }

        // On a post, a recognised command is answered with a redirect to Tasks.aspx carrying the
        // new start, mode and status in p, so the following view is built from those query values.
        if (this.IsPosted())
        {
            int cmd = this.GetFormInt("cmd");
            // Any non-zero cmd counts as a command until the switch decides otherwise; the default
            // case clears the flag, so unlisted values fall through to normal rendering.
            bool isExecCmd = (cmd != 0);

            // コマンド
            switch ((COMMAND_ID)cmd)
            {
                // ToggleStatus leaves for EditTask.aspx at once; Response.Redirect(string) ends
                // the request, so neither the break nor the redirect below runs.
                case COMMAND_ID.ToggleStatus:
                    {
                        this.Response.Redirect(GenerateAbsoluteUrl("EditTask.aspx") + "?p=" + this.UrlFullParameter);
                    }
                    break;
                case COMMAND_ID.SearchStartup:
                    {
                        // Jumps to a typed start position read from TXT1. Negative input is
                        // clamped to 0 and the direction is reset, so -5 gives a redirect with
                        // start 0.
                        start = this.GetFormInt("TXT1");
                        if (start < 0) start = 0;
                        ps = start; ms = (int)ListMode.None;
                    }
                    break;
                case COMMAND_ID.PageUp:
                    {
                        // The numeric value of ListMode.Up is added to the current start as the
                        // step. A negative result is clamped to 0, so paging back from the first
                        // page stays on the first page.
                        ps = start + (int)ListMode.Up;
                        if (ps < 0) ps = 0;
                        ms = (int)ListMode.Up;
                    }
                    break;
                case COMMAND_ID.PageDown:
                    {
                        // Paging down adds ListMode.Down's numeric value; no upper clamp is
                        // applied here.
                        ps = start + (int)ListMode.Down;
                        ms = (int)ListMode.Down;
                    }
                    break;
                case COMMAND_ID.StatusNone:
                    {
                        // Each status command sets the filter and resets to the first page with no
                        // direction, so changing the filter never keeps an old page offset.
                        status = Status.None;
                        ps = 0;
                        ms = (int)ListMode.None;
                    }
                    break;
                case COMMAND_ID.StatusNotStarted:
                    {
                        status = Status.NotStarted;
                        ps = 0;
                        ms = (int)ListMode.None;
                    }
                    break;
                case COMMAND_ID.StatusInProgress:
                    {
                        status = Status.InProgress;
                        ps = 0;
                        ms = (int)ListMode.None;
                    }
                    break;
                case COMMAND_ID.StatusCompleted:
                    {
                        status = Status.Completed;
                        ps = 0;
                        ms = (int)ListMode.None;
                    }
                    break;
                case COMMAND_ID.StatusWaitingOnSomeoneElse:
                    {
                        status = Status.WaitingOnSomeoneElse;
                        ps = 0;
                        ms = (int)ListMode.None;
                    }
                    break;
                case COMMAND_ID.StatusDeferred:
                    {
                        status = Status.Deferred;
                        ps = 0;
                        ms = (int)ListMode.None;
                    }
                    break;
                default:
                    isExecCmd = false;
                    break;
            }

            // コマンド実行
            if (isExecCmd)
            {
                // リダイレクト
                this.Response.Redirect(GenerateAbsoluteUrl("Tasks.aspx") + "?p=" + this.GetQueryParamStringEx(ps, ms, 0, status.ToString()));
                return string.Empty;
            }
        }

        // 検索結果の件数、先頭アドレス、最終アドレスを格納
        int searchCount = 0;
        int startIndex = 0;
        int endIndex = 0;
        int hitCount = 0;

        // ページ数計算
        int pageCount = 1;
        int pageBase = 0;
        // GetTasksCount returns the page count and fills the totals through its out parameters. It
        // is filtered by the chosen status and uses the task id from the user's Inbox data.
        try
        {
            // ページ数を計算
            pageCount = this._srv.GetTasksCount(_session.UniqueId, this._userData.Inbox.TaskId, status, out searchCount, out startIndex, out endIndex, out pageBase, out hitCount);
        }
        catch (Exception err)
        {
            // エラー出力
            _logger.LogError(err);
            // A failure is logged and the whole section is replaced by a retry message; no partial
            // counts are shown.
            return "<error><div class=\"body\"><div class=\"err\">エラーが発生しました。<br />時間を置いてアクセスしてください。</div></div></error>";
        }

        // start
        sb.Append("<error>");

        // 0件の場合は表示しない
        if (searchCount != 0)
        {
            // 1件目を2件目の大きさにしている
            int dis = Math.Max(startIndex - endIndex, 0);

            // body
            sb.Append("<div class=\"body\">");
            // This diagnostic line shows startIndex-hitCount, endIndex-search-pageCount, dis, the
            // parsed mode and pageBase. dis is 0 whenever startIndex is at most endIndex, as with
            // 11 and 20, and is positive only when the start index lies beyond the end.
            sb.Append(string.Format("<div class=\"pgr\">パラメター(start, mode): {0}-{1}, {2}-{3}-{4}, {5}, {6}, {7}</div>", startIndex, hitCount, endIndex, search, pageCount, dis, mode, pageBase));

            // This is the user-visible summary; for 45 tasks shown from 11 to 20 it reads "全 45 件中
            // 11 - 20". With no results this block is skipped and only an empty <error></error> is
            // returned.
            sb.Append(string.Format("<span>全 {0} 件中 {1} - {2}</span>", searchCount, startIndex, endIndex));
            sb.Append("</div>");
        }

        // end
        sb.Append("</error>");

        return sb.ToString();
    }

    protected string GenArchive()
    {
        StringBuilder sb = new StringBuilder();

        // start
        sb.Append("<archive>");

        // body
        sb.Append("<div class=\"body\">");

        // 新規作成
        sb.Append("<div class=\"wtn\">");
        // The new-task link here carries UrlFullParameter, while the button in GenCommand uses
        // GetQueryParamString().
        sb.Append(string.Format("<a href=\"NewTask.aspx?p={0}\">", this.UrlFullParameter));
        sb.Append("<img src=\"image/newtask.gif\" alt=\"\" />");
        sb.Append("<span>新規作成</span>");
        sb.Append("</a>");
        sb.Append("</div>");

        // ステータス
        sb.Append("<div class=\"wtn\">");
        sb.Append("<span>ステータス</span>");
        sb.Append("</div>");

        // The highlighted filter comes from GetParamStatus rather than the posted form, so it
        // follows the request's sid value; at most one of the six entries gets the sel class.
        Status selStatus = this.GetParamStatus("sid");
        sb.Append(string.Format("<div class=\"wtp{0}\">", (Status.None == selStatus) ? " sel" : string.Empty));
        // Each link passes a fixed number to tl_onCmdClick; 3 to 8 run in the same order as the
        // status cases in GenError's switch, from all statuses through Deferred.
        sb.Append("<a href=\"javascript:tl_onCmdClick(3)\">");
        sb.Append("すべて");
        sb.Append("</a>");
        sb.Append("</div>");

        sb.Append(string.Format("<div class=\"wtp{0}\">", (Status.NotStarted == selStatus) ? " sel" : string.Empty));
        sb.Append("<a href=\"javascript:tl_onCmdClick(4)\">");
        sb.Append("開始してない");
        sb.Append("</a>");
        sb.Append("</div>");

        sb.Append(string.Format("<div class=\"wtp{0}\">", (Status.InProgress == selStatus) ? " sel" : string.Empty));
        sb.Append("<a href=\"javascript:tl_onCmdClick(5)\">");
        sb.Append("進行中");
        sb.Append("</a>");
        sb.Append("</div>");

        sb.Append(string.Format("<div class=\"wtp{0}\">", (Status.Completed == selStatus) ? " sel" : string.Empty));
        sb.Append("<a href=\"javascript:tl_onCmdClick(6)\">");
        sb.Append("完了");
        sb.Append("</a>");
        sb.Append("</div>");

        sb.Append(string.Format("<div class=\"wtp{0}\">", (Status.WaitingOnSomeoneElse == selStatus) ? " sel" : string.Empty));
        sb.Append("<a href=\"javascript:tl_onCmdClick(7)\">");
        sb.Append("他の人を待っている");
        sb.Append("</a>");
        sb.Append("</div>");

        sb.Append(string.Format("<div class=\"wtp{0}\">", (Status.Deferred == selStatus) ? " sel" : string.Empty));
        sb.Append("<a href=\"javascript:tl_onCmdClick(8)\">");
        sb.Append("延期");
        sb.Append("</a>");
        sb.Append("</div>");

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

        // 新規作成
        sb.Append("<div class=\"button\">");
        sb.Append("<div class=\"buttonCmd\">");
        sb.Append(string.Format("<p class=\"btn\"><a href=\"NewTask.aspx?p={0}\">新規作成</a></p>", this.GetQueryParamString()));
        sb.Append("</div>");
        sb.Append("</div>");

        // セパレーター
        sb.Append("<div class=\"sep\">");
        sb.Append("</div>");

        // 上へ
        sb.Append("<div class=\"button\" value=\"1\">");
        sb.Append("<div class=\"buttonCmd\">");
        sb.Append(string.Format("<p class=\"btn\"><a href=\"javascript:tl_onCmdClick(1)\">{0}</a></p>", GetManualEditString("CAPBTN_PREV")));
        sb.Append("</div>");
        sb.Append("<div class=\"buttonIcon\">");
        sb.Append("<img src=\"image/prev_24.gif\" alt=\"\" />");
        sb.Append("</div>");
        sb.Append("</div>");

        // 次へ
        sb.Append("<div class=\"button\" value=\"2\">");
        sb.Append("<div class=\"buttonCmd\">");
        sb.Append(string.Format("<p class=\"btn\"><a href=\"javascript:tl_onCmdClick(2)\">{0}</a></p>", GetManualEditString("CAPBTN_NEXT")));
        sb.Append("</div>");
        sb.Append("<div class=\"buttonIcon\">");
        sb.Append("<img src=\"image/next_24.gif\" alt=\"\" />");
        sb.Append("</div>");
        sb.Append("</div>");

        sb.Append("</div>");

        // end
        sb.Append("</cmd>");

        return sb.ToString();
    }
    #endregion
}
