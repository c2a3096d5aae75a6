/*
 * Shows a form for replying to a meeting request and sends the chosen reply. The message is
 * identified by the session's unique ID and folder. Page_Init must call InitAccountInfo and
 * InitService before Page_Load can use _srv. When a send command is posted, mailSend submits the
 * response type and text and then redirects. The page is rendered only on first view or after a
 * failed send, and it echoes back the posted DDtype and bdy values.
 */
using System;
using System.Text;
using ZenreTix.MobileMail;

public partial class SendResponse : ZenreTix.MobileMail.PageBaseS
{
  protected void Page_Init(object sender, EventArgs e)
  {
    base.Page_Init(sender, e);
    base.InitAccountInfo();
    base.InitService(_session);
  }

  protected void Page_Load(object sender, EventArgs e)
  {
    // The message is loaded before any send so the form can show its sender's name.
    MessageItem item = _srv.GetMailMessage(_session.UniqueId, _session.FolderName);

    if (IsPosted())
    {
      int cmd = GetFormInt("cmd");

      if (cmd == CMD_SEND)
      {
        //メール送信
        mailSend();
      }
    }

    LiteralHeader.Text = GenHeader();

    LiteralArchive.Text = GenArchive(item);
    LiteralCommand.Text = GenCommand(item);

    //フッター
    LiteralFooter.Text = GenFooter(false);
  }

  protected string GenHeader()
  {
    StringBuilder str = new StringBuilder();

    str.Append("<header>");
    str.Append("<div class=\"body\">");
    str.Append("<div class=\"title\">会議出席依頼の返信</div>");
    str.Append("</div>");
    str.Append("</header>");

    return str.ToString();
  }

  protected string GenArchive(MessageItem item)
  {
    StringBuilder str = new StringBuilder();

    str.Append("<archive>");
    str.Append("<div class=\"body\">");
    str.Append("<div class=\"frow\">");
    str.Append("<div class=\"label\">宛先:</div>");
    str.Append(string.Format("<div class=\"label\">{0}</div>", Server.HtmlEncode(item.From.Name)));
    str.Append("</div>");
    str.Append("<div class=\"rowl\">返答:</div>");

    str.Append("<div class=\"row\">");
    str.Append("<div class=\"datap\">");
    // The selected option follows the posted DDtype, so the user's choice is kept after a failed
    // send.
    str.Append(GenResponseList(GetFormInt("DDtype")));
    str.Append("</div>");
    str.Append("</div>");

    str.Append("<div class=\"row\">");
    str.Append("<textarea name=\"bdy\" rows=\"8\" class=\"vp\">");
    str.Append(Server.HtmlEncode(GetFormString("bdy")));
    str.Append("</textarea>");
    str.Append("</div>");
    str.Append("</div>");
    str.Append("</archive>");

    return str.ToString();
  }

  protected string GenCommand(MessageItem item)
  {
    StringBuilder str = new StringBuilder();

    str.Append("<cmd>");
    str.Append("<div class=\"body\">");

    str.Append("<div class=\"button\">");
    str.Append("<div class=\"buttonCmd\">");
    // The send link posts back to this page with the current query string and CMD_SEND.
    str.Append(string.Format("<p class=\"btn\"><a href=\"javascript:onAct('SendResponse.aspx{0}',{1})\">送信</a></p>", GetQueryParamString(), CMD_SEND));
    str.Append("</div>");
    str.Append("</div>");

    str.Append("<div class=\"sep\">");
    str.Append("</div>");

    str.Append("<div class=\"button\">");
    str.Append("<div class=\"buttonCmd\">");
    str.Append("<p class=\"btn\">");
    // Without a message ID in the session, cancel returns to the inbox; otherwise it returns to
    // the message view.
    if (_session.UniqueId == "")
    {
      str.Append(string.Format("<a href=\"Inbox.aspx?p={0}\">", UrlFullParameter));
    }
    else
    {
      str.Append(string.Format("<a href=\"Message.aspx?p={0}\">", UrlFullParameter));
    }
    str.Append("キャンセル</a></p>");

    str.Append("</div>");
    str.Append("</div>");

    str.Append("</div>");
    str.Append("</cmd>");

    return str.ToString();
  }

  protected void mailSend()
  {
    try
    {
      LDAPAccountInfo info = _srv.GetLdapAccountInfo(_session.UserName);

      string message = GetFormString("bdy").Trim(); 

      //会議出席依頼
      int type = GetFormInt("DDtype");
      // The posted DDtype, one of the option values 0 to 2 written by GenResponseList, is cast
      // straight to MeetingRequestResponse.
      if (!_srv.ResponseMeetingRequest(_session.UniqueId, _session.FolderName, message, (MeetingRequestResponse)type))
      {
        // Returning before the redirect lets Page_Load render the form again, with this error and
        // the user's input.
        LiteralError.Text = "<div class=\"err\">メール送信時にエラーが発生しました。</div>";
        return;
      }
    }
    catch (Exception ex)
    {
      _logger.LogError(ex);
      // Any exception is logged and sends the user to the error page, which ends the request.
      Response.Redirect(GenerateAbsoluteUrl("Error.aspx") + "?p=" + UrlDefaultParameter);
    }
    Response.Redirect(GenerateAbsoluteUrl("Inbox.aspx") + "?p=" + UrlDefaultParameter);
  }

  protected string GenResponseList(int status)
  {
    StringBuilder str = new StringBuilder();

    str.Append("<select name=\"DDtype\" class=\"vp\">");
    // Only the option whose value equals status is marked selected, so any other value leaves none
    // marked.
    str.Append(string.Format("<option value=\"0\"{0}>承認</option>", (status == 0) ? " selected" : ""));
    str.Append(string.Format("<option value=\"1\"{0}>仮の予定</option>", (status == 1) ? " selected" : ""));
    str.Append(string.Format("<option value=\"2\"{0}>辞退</option>", (status == 2) ? " selected" : ""));
    str.Append("</select>");

    return str.ToString();
  }
}
