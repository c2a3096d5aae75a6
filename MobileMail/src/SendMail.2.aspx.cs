/*
 * Builds the mail compose page's message item from the form, the service or the query string, then
 * renders it. On a post with the save or send command, Page_Load reads the item from the form. The
 * destination or copy search trigger can then refresh its recipient details through the service.
 * Without a post, an action value builds a reply or forward item. An m value instead loads, by
 * idx, a recalled message, a signature, stationery or a stored message. Any null result is
 * replaced with an empty item before the header, archive, command and footer markup is generated.
 */
using System;

public partial class SendMail : PageBaseS, System.Web.SessionState.IRequiresSessionState
{
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.WebControls.Literal LiteralHeader;
    protected System.Web.UI.WebControls.Literal LiteralError;
    protected System.Web.UI.WebControls.Literal LiteralArchive;
    protected System.Web.UI.WebControls.Literal LiteralCommand;
    protected System.Web.UI.WebControls.Literal LiteralFooter;

    protected System.Web.Profile.DefaultProfile Profile{
        get{ return (System.Web.Profile.DefaultProfile)Context.Profile; }
    }

    protected ASP.global_asax ApplicationInstance
    {
        get{ return (ASP.global_asax)Context.ApplicationInstance; }
    }

    /* 初期化 */
    protected void Page_Init(object sender, EventArgs e)
    {
        _s_init();
    }


    protected void Page_Load(object sender, EventArgs e)
    {
        ZenreTix.MobileMail.MessageItem item = null;

        if (IsPosted())
        {
            switch (GetFormInt("cmd"))
            {
                case CMD_SAVE:
                case CMD_SENT:
                item = getFormItem();
                break;

                default:
                break;
            }
        }

        // itemは全て共用なので、ここで線引きして後続を楽にする。
        if(item == null){
            item = new ZenreTix.MobileMail.MessageItem();
        }


        // アーカイブ
        if(IsPosted())
        {
            switch(GetFormInt("trg"))                
            {
                // 再宛先検索。常ベース情報を再設定。
                case TRG_DST_SEARCH:
                // The search triggers act on the item already read from the form and replace it
                // with the service's result.
                item = _srv.GetEntityInfo(item);
                break;

                case TRG_COPY_SEARCH:
                item = _srv.GetEntityInfo(item, "CC");
                break;

                default:
                break;
            }
        }else if( GetQueryInt("action") >= 0 ) {
            // メール返送系処理
            // ?idx=000000&action=1       返信
            //              2       全員返信
            //              3       転送
            item = getMessageForwardItem(item);
        }
        else if( GetQueryInt("m") >= 0 )
        {
            // ?idx=000000&m=0&action=1   取り消し？
            item.UniqueId = GetQueryString("idx");

            switch(GetQueryInt("m")){
                case 1:
                // An empty idx skips the service call. A failed recall shows the message, and the
                // out argument may leave item null; the null check below then replaces it.
                if(item.UniqueId == "" || !_srv.RecallMailMessage(item.UniqueId, item.FolderName, out item)){
                    LiteralError.Visible = true;
                    LiteralError.Text = "<div class=\"errmsg\">命令を正常に時効できませんでした。やり直してください。</div>";
                }
                break;

                case 2:
                getSignatureMessage(item);
                break;

                case 3:
                getStationaryMessage(item);
                break;

                default:
                if(item != null)
                {
                    item = _srv.GetMailMessage(item.UniqueId, item.FolderName);
                }
                break;
            }

        }

        // Recall, lookup or search can leave item null, so the generators always receive an item.
        if(item == null)
        {
            item = new ZenreTix.MobileMail.MessageItem();
        }



        // 各コンテンツ生成
        LiteralHeader.Text = GenHeader();
        LiteralArchive.Text = GenArchive(item);
        LiteralCommand.Text = GenCommand();
        LiteralFooter.Text = GenFooter(false);
    }

    protected void Page_Unload(object sender, EventArgs e)
    {
        _srv = null;
    }
}
