/*
 * Edits the text of one note. Page_Init sends the user back to the notes list when the session has
 * no note id, then sets up the service. Page_Load fetches that note. On a posted save command it
 * writes the textarea text back as the description, derives the subject from its first line and
 * redirects to the note view. Otherwise it renders a header, the textarea, save and cancel
 * commands and the footer; a failed save shows only the error text.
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

public partial class EditNote : PageBaseS, IRequiresSessionState
{
    #region Methods

    protected void Page_Init(object sender, EventArgs e)
    {
        // Base Page_Init
        base.Page_Init(sender, e);

        // Init account
        this.InitAccountInfo();

        // UniqueId identifies the note to edit; without it there is nothing to load, and
        // Response.Redirect(string) ends the request here.
        if (_session.UniqueId == string.Empty)
        {
            // アーカイブ一覧にリダイレクト
            this.Response.Redirect(GenerateAbsoluteUrl("Notes.aspx") + "?p=" + UrlDefaultParameter);
        }

        // Init service
        this.InitService(_session);
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // The note is loaded before the post check, so the save path and the rendering below work
        // on the same item.
        NoteItem item = _srv.GetNote(_session.UniqueId);
        if (this.IsPosted())
        {
            // パラメター取得
            int cmd = this.GetFormInt("cmd");

            // 保存
            if (cmd == CMD_SAVE)
            {
                // Any exception from the update is logged and sends the user to Error.aspx with
                // code 2, which that page shows as its generic message. Because Response.Redirect
                // ends the request, the success redirect after this block runs only when no
                // exception occurred.
                try
                {
                    if (item != null)
                    {
                        item.Description = this.GetFormString("TXT");
                        // The subject is never edited directly; each save recomputes it from the
                        // new description through ApplicationUtility.GetFirstLine.
                        item.Subject = ApplicationUtility.GetFirstLine(item.Description);

                        if (!_srv.UpdateNote(item))
                        {
                            // エラー表示
                            LiteralError.Text = "<div class=\"err\">メモ情報の保存に失敗しました。</div>";
                            // Returning here leaves the header, archive, command and footer
                            // literals unset, so the page shows only this error text; the
                            // note-not-found branch below does the same.
                            return;
                        }
                    }
                    else
                    {
                        // エラー表示
                        LiteralError.Text = "<div class=\"err\">編集中のメモ情報をサーバーから取得できませんでした。保存に失敗しました。</div>";
                        return;
                    }
                }
                catch (Exception err)
                {
                    // エラー出力
                    _logger.LogError(err);

                    // エラーページへリダイレクト
                    this.Response.Redirect(GenerateAbsoluteUrl("Error.aspx") + "?p=" + this.UrlDefaultParameter + "&code=2");
                }

                // 成功したらリダイレクト
                this.Response.Redirect(GenerateAbsoluteUrl("Note.aspx") + "?p=" + this.UrlFullParameter);
            }
        }

        // ヘッダー生成
        LiteralHeader.Text = this.GenHeader();

        // アーカイブ生成
        LiteralArchive.Text = this.GenArchive(item);

        // コマンド生成
        LiteralCommand.Text = this.GenCommand();

        // フッター生成
        LiteralFooter.Text = this.GenFooter(false);
    }

    protected void Page_Unload(object sender, EventArgs e)
    {
        _srv = null;
    }

    protected string GenHeader()
    {
        StringBuilder sb = new StringBuilder();

        // start
        sb.Append("<header>");

        // body
        sb.Append("<div class=\"body\">");
        sb.Append("<div class=\"title\">メモ編集</div>");
        sb.Append("</div>");

        // end
        sb.Append("</header>");

        return sb.ToString();
    }

    protected string GenArchive(NoteItem item)
    {
        StringBuilder sb = new StringBuilder();

        // start
        sb.Append("<archive>");

        sb.Append("<div class=\"body\">");

        if (item == null)
        {
            // エラー表示
            sb.Append("<div class=\"err\">メモ情報を取得できませんでした。</div>");
        }
        else
        {
            // 行
            sb.Append("<div class=\"row\">");

            // 内容
            sb.Append("<textarea name=\"TXT\" rows=\"6\" class=\"vp\">");
            // The description is HTML-encoded inside the textarea, so text containing < or
            // "</textarea>" stays text, and the browser posts the decoded text back as TXT.
            sb.Append(Server.HtmlEncode(item.Description));
            sb.Append("</textarea>");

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

        // 保存
        sb.Append("<div class=\"button\">");
        sb.Append("<div class=\"buttonCmd\">");
        // The save link passes this page's URL with its current query string and CMD_SAVE to
        // onAct; CMD_SAVE is also the value Page_Load compares the posted cmd field against.
        sb.Append(string.Format("<p class=\"btn\"><a href=\"javascript:onAct('EditNote.aspx{0}',{1})\">保存</a></p>", this.GetQueryParamString(), CMD_SAVE));
        sb.Append("</div>");
        sb.Append("</div>");

        // セパレーター
        sb.Append("<div class=\"sep\">");
        sb.Append("</div>");

        // キャンセル
        sb.Append("<div class=\"button\">");
        sb.Append("<div class=\"buttonCmd\">");
        sb.Append("<p class=\"btn\">");
        // Cancel is a plain link to the note view with UrlFullParameter, so nothing is posted and
        // unsaved text is discarded.
        sb.Append(string.Format("<a href=\"Note.aspx?p={0}\">", this.UrlFullParameter));
        sb.Append("キャンセル</a></p>");
        sb.Append("</div>");
        sb.Append("</div>");

        sb.Append("</div>");

        // end
        sb.Append("</cmd>");

        return sb.ToString();
    }
    #endregion
}
