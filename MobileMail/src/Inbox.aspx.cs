using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
using ZenreTix.MobileMail;
using System.Collections.Generic;

public partial class Inbox : PageBaseS
{
    protected HtmlHead Head1;
    protected Literal LiteralHeader;
    protected Literal LiteralNavigator;
    protected Literal LiteralError;
    protected Literal LiteralArchive;
    protected Literal LiteralCommand;
    protected Literal LiteralFooter;

    protected int _messageCount;
    protected bool _bUnreadOnly;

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
        // 状態パラメータの初期化
        _session.UniqueId = "";
        _session.OtherUserName = "";
        _session.FindType = 0;
        _session.FindText = "";

    }

    /// <summary>
    /// 画面生成イベント
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void Page_Load(object sender, EventArgs e)
    {
        // メッセージの件数を取得
        _bUnreadOnly = (_session.PageType == PageTypeEnum.PageTypeEnumUnreadInbox);
        _messageCount = _srv.GetMailMessageCount(_session.FolderName, _bUnreadOnly);

        // コントロールの初期化
        LiteralHeader.Text = this.GenHeader();
        LiteralNavigator.Text = this.GenNavigator();
        LiteralFooter.Text = base.GenFooter(true);

        // Postあり
        if (base.IsPosted())
        {
            // CMD取得
            int cmd = base.GetFormInt("cmd");
            // 選択ID取得
            string[] unique_ids = this.GetSelectedMailId();
            // 既読
            if (cmd == CMD_SEEN)
            {
                _srv.SetSeenFlags(unique_ids,_session.FolderName, true);
            }
            // 未読
            else if (cmd == CMD_UNSEEN)
            {
                _srv.SetSeenFlags(unique_ids, _session.FolderName, false);
            }
            // 削除
            else if (cmd == CMD_DELETE)
            {
                _srv.DeleteMailMessages(unique_ids, _session.FolderName);
            }
            // 処理後の件数を再取得
            _messageCount = _srv.GetMailMessageCount(_session.FolderName, _bUnreadOnly);
        }

        // コントロール生成(GenArchiveが範囲外のページ番号を繰り下げるため先に生成)
        LiteralArchive.Text = this.GenArchive();
        LiteralHeader.Text = this.GenHeader();
        LiteralNavigator.Text = this.GenNavigator();
        LiteralCommand.Text = this.GenCommand();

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
        // 総ページ数を算出
        int maxPageNo = 0;
        if (_messageCount > 0)
        {
            maxPageNo = (_messageCount - 1) / _pageSize;
        }

        // フォルダ名
        string folder = "受信トレイ";
        if (_session.FolderName != "")
        {
            folder = _srv.GetFullFolderName(_session.FolderName);
        }
        string title = string.Format("{0}({1})", folder, _bUnreadOnly ? "未読" : "全件");

        StringBuilder sb = new StringBuilder();

        sb.Append("<header>");
        sb.Append("<div class=\"body\">");
        sb.Append(string.Format("<div class=\"title\">{0}</div>",Server.HtmlEncode(title)));

        // 前ページボタン
        if (_session.PageNo > 0)
        {
            sb.Append("<div class=\"button\">");
            sb.Append("<div class=\"buttonNavi\">");
            sb.Append(string.Format("<p class=\"btn\"><a href=\"Inbox.aspx?p={0}\">＜</a></p>", _session.EncodePrevPageNo()));
            sb.Append("</div>");
            sb.Append("</div>");
        }

        // 次ページボタン
        if (_session.PageNo < maxPageNo)
        {
            sb.Append("<div class=\"button\">");
            sb.Append("<div class=\"buttonNavi\">");
            sb.Append(string.Format("<p class=\"btn\"><a href=\"Inbox.aspx?p={0}\">＞</a></p>", _session.EncodeNextPageNo()));
            sb.Append("</div>");
            sb.Append("</div>");
        }

        // 表示処理ボタン
        sb.Append("&nbsp;<div class=\"button\">");
        sb.Append("<div class=\"btnHeadCmd\">");
        sb.Append("<p class=\"btn\">");
        if (_bUnreadOnly)
        {
            sb.Append(string.Format("<a href=\"Inbox.aspx?p={0}&f={1}\">&nbsp;全件&nbsp;</a></p>", UrlDefaultParameter, GetPageTypeValue(PageTypeEnum.PageTypeEnumFullInbox)));
        }
        else
        {
            sb.Append(string.Format("<a href=\"Inbox.aspx?p={0}&f={1}\">&nbsp;未読&nbsp;</a></p>", UrlDefaultParameter, GetPageTypeValue(PageTypeEnum.PageTypeEnumUnreadInbox)));
        }
        sb.Append("</div>");
        sb.Append("</div>");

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

        // 新規メールコマンド
        sb.Append("<div class=\"button\">");
        sb.Append(string.Format("<a href=\"SendMail.aspx?p={0}\">", UrlDefaultParameter));
        sb.Append("<img src=\"images/new_mail_passive.gif\" width=\"42\" height=\"42\" /><div>新規</div>");
        sb.Append("</a>");
        sb.Append("</div>");

        sb.Append("<div class=\"button\">");
        sb.Append("<img src=\"Images/hsep.gif\">");
        sb.Append("</div>");

        // メールコマンド
        sb.Append("<div class=\"button\">");
        sb.Append(string.Format("<a href=\"MailFolders.aspx?p={0}&f={1}\">", UrlDefaultParameter, GetPageTypeValue(PageTypeEnum.PageTypeEnumMailBox)));
        sb.Append("<img src=\"images/EmailFolderButton.jpg\" width=\"42\" height=\"42\" /><div>フォルダ</div>");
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

        // 連絡先コマンド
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

    /// <summary>
    /// アーカイブを生成します。
    /// </summary>
    /// <returns></returns>
    protected string GenArchive()
    {
        StringBuilder sb = new StringBuilder();

        //-- リストの開始
        sb.Append("<list>");

        // 表示の最大件数(値がRangeを超える場合は繰り下げ)
        int from_msg_num = _messageCount - _session.PageNo * _pageSize;
        while (from_msg_num <= 0 && _session.PageNo > 0)
        {
            // カレントページを下げ
            _session.PageNo--;
            // 表示件数再設定
            from_msg_num = _messageCount - _session.PageNo * _pageSize;
        }

        // 表示の最小件数
        int to_msg_num = Math.Max(1, from_msg_num - _pageSize + 1);

        // メッセージがある場合
        if (_messageCount > 0)
        {
            string micon = "";

            // メール情報の取得
            EnvelopeItem[] new_envelopes = _srv.GetEnvelopes(_session.FolderName, to_msg_num, from_msg_num, _bUnreadOnly);

            foreach (EnvelopeItem ei in new_envelopes)
            {
                string id = ei.UniqueID;
                bool bAttach = ei.HasAttachment && (!ei.IsRmsMessage);

                // 送信者
                string fromName = "";
                {
                    fromName = ei.From.Name;
                    if (fromName == string.Empty)
                    {
                        fromName = ei.From.EmailAddress;
                    }
                }
                // 件名
                string subject = ei.Subject;
                if (subject.Length > 37)
                {
                    subject = subject.Substring(0, 37) + "...";
                }

                // 受信日
                string strdate = "";
                {
                    if (ei.ReceivedDate.Date == DateTime.Today)
                    {
                        strdate = ei.ReceivedDate.ToShortTimeString();
                    }
                    else
                    {
                        strdate = ei.ReceivedDate.ToShortDateString();
                    }
                }

                // 既読
                string seenclass = "";
                if (ei.HasRead)
                    seenclass = " seen";

                // アタッチ有無を判定
                micon = "";
                if (bAttach)
                {
                    micon = "(A)";
                }
                else
                {
                    micon = "";
                }
                if (ei.IsCalendarMessage)
                {
                    micon = "(C)";
                }

                sb.Append(string.Format("<div class=\"body{0}\">", seenclass));
                sb.Append(string.Format("<div class=\"check\"><input type=\"checkbox\" name=\"c\" value=\"{0}\"/></div>", id));
                sb.Append(string.Format("<a href=\"Message.aspx?p={0}\">", _session.EncodeUniqueId(ei.UniqueID)));
                sb.Append(string.Format("<div class=\"main2\">{0}{1} {2}<br>{3}</div>",micon, Server.HtmlEncode(strdate), Server.HtmlEncode(fromName), Server.HtmlEncode(subject)));
                sb.Append("<div class=\"navi\">&gt;</div>");
                sb.Append("</a>");
                sb.Append("</div>");
            }
        }
        // メッセージがない場合
        else
        {
            sb.Append("<div class=\"nodata\">メールはありません</div>");
        }

        //-- リストの終了

        sb.Append("</list>");

        LiteralArchive.Text = sb.ToString();

        return sb.ToString();
    }

    /// <summary>
    /// コマンドを生成します。
    /// </summary>
    /// <returns></returns>
    protected string GenCommand()
    {
        // 表示の最大件数(値がRangeを超える場合は繰り下げ)
        int to_msg_num = Math.Min(_messageCount, (_session.PageNo + 1) * _pageSize);

        StringBuilder sb = new StringBuilder();

        if (_messageCount > 0)
        {
            // コマンドバー開始

            sb.Append("<nav>");

            // 表示範囲(画面の下に配置)

            sb.Append(string.Format("<div class=\"cmdtext\">{0} 件中 {1} - {2} 件目</div>", _messageCount, (_session.PageNo * _pageSize) + 1, to_msg_num));

            // コマンド

            sb.Append("<div class=\"command\">");

            // 削除

            sb.Append("<div class=\"button\">");
            sb.Append("<div class=\"buttonAction\">");
            sb.Append(string.Format("<p class=\"btn\"><a href=\"javascript:onMailDelete('Inbox.aspx{0}')\">削除</a></p>", GetQueryParamString()));
            sb.Append("</div>");
            sb.Append("</div>");

            // 未読に変更

            sb.Append("<div class=\"button\">");
            sb.Append("<div class=\"buttonAction\">");
            sb.Append(string.Format("<p class=\"btn\"><a href=\"javascript:onUnread('Inbox.aspx{0}')\">未読にする</a></p>", GetQueryParamString()));
            sb.Append("</div>");
            sb.Append("</div>");

            // 既読に変更

            sb.Append("<div class=\"button\">");
            sb.Append("<div class=\"buttonAction\">");
            sb.Append(string.Format("<p class=\"btn\"><a href=\"javascript:onRead('Inbox.aspx{0}')\">既読にする</a></p>", GetQueryParamString()));
            sb.Append("</div>");
            sb.Append("</div>");

            sb.Append("</div>");

            // コマンドバーの終了

            sb.Append("</nav>");
        }

        return sb.ToString();
    }

    /// <summary>
    /// HTMLのchechboxから選択状態のメールIDを取得する
    /// </summary>
    /// <returns></returns>
    protected string[] GetSelectedMailId()
    {
        List<String> unique_ids = new List<String>();
        String keys = Request.Form["c"];
        //Selectedを取得し、配列に格納
        if (keys != null)
        {
            string[] arrKey = keys.Split(',');

            foreach (string key in arrKey)
            {
                unique_ids.Add(key);
            }
        }
        return unique_ids.ToArray();
    }
}
