/*
 * Composes and sends a mail, either from scratch or prefilled as a reply to or forward of the
 * message held in the session. On first load, query flags decide whether SetDefault builds the
 * draft from the session's message. On a post back, setFormData rebuilds the draft from the form,
 * and the cmd field chooses between revealing CC/BCC and sending. GenArchive and GenCommand then
 * render the draft into the Literal slots, while the hidden fields h_cc and h_fw carry CC
 * visibility and the forward flag from one post to the next. mailSend ends the request with a
 * redirect on success or on an exception, and returns for a re-render only after writing an error.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.SessionState;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ZenreTix.MobileMail;

public class SendMail : PageBaseS, IRequiresSessionState
{
    /// <summary>
    /// Set by the page class while it builds the control tree, before Page_Init and Page_Load run.
    /// </summary>
    protected HtmlHead Head1;
    protected Literal LiteralHeader;
    protected Literal LiteralError;
    protected Literal LiteralArchive;
    protected Literal LiteralCommand;
    protected Literal LiteralFooter;

    protected void Page_Init(object sender, EventArgs e)
    {
        // _session must be ready before InitService, and _srv must exist before Page_Load calls
        // SetDefault or mailSend.
        base.Page_Init(sender, e);
        InitAccountInfo();
        InitService(_session);
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // Starts as an empty draft. SetDefault replaces it through its out parameter, while
        // setFormData fills it in place.
        MailClass mail = new MailClass();
        GetFormBool("hcc");
        if (!IsPosted())
        {
            bool isForward = false;
            bool isReply = false;
            bool isAll = false;
            bool isQuote = false;
            // rpya sets isReply as well as isAll. When fwd and a reply flag are both 1, SetDefault
            // follows the reply branch because it tests isReply first.
            if (GetQueryString("fwd") == "1")
            {
                isForward = true;
            }
            if (GetQueryString("rpy") == "1")
            {
                isReply = true;
            }
            if (GetQueryString("q") == "1")
            {
                isQuote = true;
            }
            if (GetQueryString("rpya") == "1")
            {
                isReply = true;
                isAll = true;
            }
            // A draft is prefilled only when the session names a message. For example, ?rpy=1&q=1
            // with a UniqueId yields a "Re:" subject and a quoted body, while ?q=1 alone leaves
            // the draft empty.
            if (_session.UniqueId != string.Empty && (isForward || isReply))
            {
                SetDefault(isReply, isAll, isQuote, out mail);
            }
        }
        else
        {
            setFormData(mail);
            // Any other cmd value just re-renders the posted draft.
            int command = GetFormInt("cmd");
            if (command == CMD_SHOWCCBCC)
            {
                mail.isShowCC = true;
            }
            else if (command == CMD_SEND)
            {
                // On success mailSend redirects, so the lines below are not reached. They run only
                // when it returned after setting an error.
                mailSend(mail);
            }
        }
        LiteralHeader.Text = GenHeader();
        LiteralArchive.Text = GenArchive(mail);
        LiteralCommand.Text = GenCommand(mail);
        LiteralFooter.Text = GenFooter(false);
    }

    protected string GenHeader()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("<header>");
        sb.Append("<div class=\"body\">");
        sb.Append("<div class=\"title\">メール送信</div>");
        sb.Append("</div>");
        sb.Append("</header>");
        return sb.ToString();
    }

    /// <summary>
    /// Renders the draft as form inputs whose names (to, cc, bcc, sbj, bdy) are the ones
    /// setFormData reads back. Each value is HTML-encoded before it is placed in an attribute or
    /// the textarea.
    /// </summary>
    protected string GenArchive(MailClass mail)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("<archive>");
        sb.Append("<div class=\"body\">");
        sb.Append("<div class=\"row\">");
        sb.Append("<div class=\"label\">宛先：</div>");
        sb.Append("<div class=\"datap\">");
        sb.Append(string.Format("<input type=\"email\" name=\"to\" class=\"vp\" size=\"24\" value=\"{0}\">", Server.HtmlEncode(mail.to)));
        sb.Append("</div>");
        sb.Append("<div class=\"label\" style=\"padding-left:6px\">");
        sb.Append("<div class=\"buttonIcon\">");
        sb.Append("<p class=\"btn\">");
        // The second argument of onFindRecip identifies the field: 1 for To, 2 for CC and 3 for
        // BCC.
        sb.Append(string.Format("<a href=\"javascript:onFindRecip('FindRecip.aspx?p={0}',1)\">", UrlFullParameter));
        sb.Append("<img src=\"Images/find.gif\" width=\"20\" height=\"20\" />");
        sb.Append("</a>");
        sb.Append("</p>");
        sb.Append("</div>");
        sb.Append("</div>");
        sb.Append("</div>");
        // While CC is hidden, the cc and bcc inputs are not rendered at all, so they are absent
        // from the post until the CC,BCC button is used.
        if (!mail.isShowCC)
        {
            sb.Append("<div class=\"frow\">");
            sb.Append("<div class=\"data\">");
            sb.Append("<div class=\"button\">");
            sb.Append("<div class=\"buttonAuto\">");
            // The current query string is reposted with CMD_SHOWCCBCC, so the page keeps its fwd and
            // rpy parameters after the post.
            sb.Append(string.Format("<p class=\"btn\"><a href=\"javascript:onAct('SendMail.aspx{0}',{1})\">CC,BCCを追加</a></p>", GetQueryParamString(), CMD_SHOWCCBCC));
            sb.Append("</div>");
            sb.Append("</div>");
            sb.Append("</div>");
            sb.Append("</div>");
        }
        else
        {
            sb.Append("<div class=\"row\">");
            sb.Append("<div class=\"label\">CC：</div>");
            sb.Append("<div class=\"datap\">");
            sb.Append(string.Format("<input type=\"email\" name=\"cc\" class=\"vp\" size=\"24\" value=\"{0}\">", Server.HtmlEncode(mail.cc)));
            sb.Append("</div>");
            sb.Append("<div class=\"label\" style=\"padding-left:6px\">");
            sb.Append("<div class=\"buttonIcon\">");
            sb.Append("<p class=\"btn\">");
            sb.Append(string.Format("<a href=\"javascript:onFindRecip('FindRecip.aspx?p={0}',2)\">", UrlFullParameter));
            sb.Append("<img src=\"Images/find.gif\" width=\"20\" height=\"20\" />");
            sb.Append("</a>");
            sb.Append("</p>");
            sb.Append("</div>");
            sb.Append("</div>");
            sb.Append("</div>");
            sb.Append("<div class=\"row\">");
            sb.Append("<div class=\"label\">BCC：</div>");
            sb.Append("<div class=\"datap\">");
            sb.Append(string.Format("<input type=\"email\" name=\"bcc\" class=\"vp\" size=\"24\" value=\"{0}\">", Server.HtmlEncode(mail.bcc)));
            sb.Append("</div>");
            sb.Append("<div class=\"label\" style=\"padding-left:6px\">");
            sb.Append("<div class=\"buttonIcon\">");
            sb.Append("<p class=\"btn\">");
            sb.Append(string.Format("<a href=\"javascript:onFindRecip('FindRecip.aspx?p={0}',3)\">", UrlFullParameter));
            sb.Append("<img src=\"Images/find.gif\" width=\"20\" height=\"20\" />");
            sb.Append("</a>");
            sb.Append("</p>");
            sb.Append("</div>");
            sb.Append("</div>");
            sb.Append("</div>");
        }
        sb.Append("<div class=\"row\">");
        sb.Append("<div class=\"label\">件名：</div>");
        sb.Append("<div class=\"datap\">");
        sb.Append(string.Format("<input type=\"text\" name=\"sbj\" class=\"vp\" value=\"{0}\">", Server.HtmlEncode(mail.subject)));
        sb.Append("</div>");
        sb.Append("</div>");
        sb.Append("<div class=\"row\">");
        sb.Append("<textarea name=\"bdy\" rows=\"8\" class=\"vp\">");
        sb.Append(Server.HtmlEncode(mail.body));
        sb.Append("</textarea>");
        sb.Append("</div>");
        sb.Append("</div>");
        sb.Append("</archive>");
        // These hidden inputs carry isShowCC and isFwd into the next post, where setFormData reads
        // them back as h_cc and h_fw.
        sb.Append(string.Format("<input type=\"hidden\" name=\"h_cc\" value=\"{0}\">", mail.isShowCC ? "1" : "0"));
        sb.Append(string.Format("<input type=\"hidden\" name=\"h_fw\" value=\"{0}\">", mail.isFwd ? "1" : "0"));
        return sb.ToString();
    }

    /// <summary>
    /// The send button reposts the current query string with CMD_SEND. The cancel target depends on
    /// the session: no UniqueId goes to Inbox.aspx, a contacts page type goes to Contact.aspx, and
    /// any other case goes to Message.aspx.
    /// </summary>
    protected string GenCommand(MailClass mail)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("<cmd>");
        sb.Append("<div class=\"body\">");
        sb.Append("<div class=\"button\">");
        sb.Append("<div class=\"buttonCmd\">");
        sb.Append(string.Format("<p class=\"btn\"><a href=\"javascript:onAct('SendMail.aspx{0}',{1})\">送信</a></p>", GetQueryParamString(), CMD_SEND));
        sb.Append("</div>");
        sb.Append("</div>");
        sb.Append("<div class=\"sep\">");
        sb.Append("</div>");
        sb.Append("<div class=\"button\">");
        sb.Append("<div class=\"buttonCmd\">");
        sb.Append("<p class=\"btn\">");
        if (_session.UniqueId == "")
        {
            sb.Append(string.Format("<a href=\"Inbox.aspx?p={0}\">", UrlFullParameter));
        }
        else if (_session.PageType == PageTypeEnum.PageTypeEnumContacts)
        {
            sb.Append(string.Format("<a href=\"Contact.aspx?p={0}\">", UrlFullParameter));
        }
        else
        {
            sb.Append(string.Format("<a href=\"Message.aspx?p={0}\">", UrlFullParameter));
        }
        sb.Append("キャンセル</a></p>");
        sb.Append("</div>");
        sb.Append("</div>");
        sb.Append("</div>");
        sb.Append("</cmd>");
        return sb.ToString();
    }

    /// <summary>
    /// Builds a fresh draft from the session's message. If that message is null, the empty draft is
    /// kept with every string field set to "".
    /// </summary>
    private void SetDefault(bool isReply, bool isAll, bool isQuote, out MailClass mail)
    {
        mail = new MailClass();
        LDAPAccountInfo account = _srv.GetLdapAccountInfo(_session.UserName);
        MessageItem message = _srv.GetMailMessage(_session.UniqueId, _session.FolderName);
        if (message == null)
        {
            return;
        }

        if (isReply)
        {
            if (message.From.EmailAddress != string.Empty)
            {
                // The sender comes first in To, and an empty sender address is skipped.
                mail.to = message.From.EmailAddress + "; ";
            }
            // Lower-cased addresses already used, starting with the sender and the user's own
            // account, so reply-all leaves out both and skips repeats of any address regardless of
            // case. Example: with sender a@x, account me@x and To me@x, b@x, B@X, the result is
            // "a@x; b@x; ".
            List<string> seen = new List<string>();
            seen.Add(message.From.EmailAddress.ToLower());
            seen.Add(account.EmailAddress.ToLower());
            if (isAll)
            {
                if (message.To.Length > 0)
                {
                    foreach (MailAddressItem item in message.To)
                    {
                        string address = item.EmailAddress.ToLower();
                        if (!seen.Exists(st => st.Equals(address)))
                        {
                            mail.to = mail.to + item.EmailAddress + "; ";
                            seen.Add(item.EmailAddress.ToLower());
                        }
                    }
                }
                if (message.Cc.Length > 0)
                {
                    foreach (MailAddressItem item in message.Cc)
                    {
                        string address = item.EmailAddress.ToLower();
                        if (!seen.Exists(st => st.Equals(address)))
                        {
                            mail.cc = mail.cc + item.EmailAddress + "; ";
                            seen.Add(item.EmailAddress.ToLower());
                        }
                    }
                }
                // The CC row is shown only when at least one CC address remains after filtering.
                mail.isShowCC = mail.cc != string.Empty;
            }
            mail.subject = "Re:" + message.Subject;
            if (isQuote)
            {
                // Each line of the original body is prefixed with ">" after two line breaks, so
                // "hi\nbye" becomes "\n\n>hi\n>bye".
                mail.body = "\n\n>" + message.TextBody.Replace("\n", "\n>");
            }
        }
        else
        {
            // A forward keeps the body unquoted and sets isFwd, which makes mailSend pass the
            // session's message ID and folder to the send call.
            mail.subject = "Fw:" + message.Subject;
            mail.body = "\n\n" + message.TextBody;
            mail.isFwd = true;
        }
    }

    /// <summary>
    /// Trims every field and rejects a draft with no To, CC or BCC before calling _srv.SendMail.
    /// </summary>
    protected void mailSend(MailClass mail)
    {
        try
        {
            string uniqueId = "";
            string folderName = "";
            // Only forwards pass the original message's ID and folder. For other drafts both
            // values stay empty.
            if (mail.isFwd)
            {
                uniqueId = _session.UniqueId;
                folderName = _session.FolderName;
            }
            LDAPAccountInfo account = _srv.GetLdapAccountInfo(_session.UserName);
            string to = mail.to.Trim();
            string cc = mail.cc.Trim();
            string bcc = mail.bcc.Trim();
            string subject = mail.subject.Trim();
            string body = mail.body.Trim();
            // Returning here skips the redirect below, so the page re-renders the draft with the
            // error shown.
            if (to == string.Empty && cc == string.Empty && bcc == string.Empty)
            {
                LiteralError.Text = "<FONT color=\"red\">宛先を設定してください。</FONT><BR>";
                return;
            }
            if (!_srv.SendMail(account, to, cc, bcc, subject, body, uniqueId, folderName))
            {
                LiteralError.Text = "<FONT color=\"red\">メール送信時にエラーが発生しました。</FONT>";
                return;
            }
        }
        catch (Exception ex)
        {
            // Any exception, including one from GetLdapAccountInfo, is logged, and the user is
            // sent to Error.aspx with only the p parameter and no code. Response.Redirect ends the
            // request, so the Inbox redirect below is not reached.
            _logger.LogError(ex);
            Response.Redirect(GenerateAbsoluteUrl("Error.aspx") + "?p=" + UrlDefaultParameter);
        }
        // Reached only after a successful send. The redirect ends the response here.
        Response.Redirect(GenerateAbsoluteUrl("Inbox.aspx") + "?p=" + UrlDefaultParameter);
    }

    /// <summary>
    /// Reads the posted draft back. The field names match the inputs GenArchive writes, and h_cc
    /// and h_fw restore the two flags.
    /// </summary>
    protected void setFormData(MailClass mail)
    {
        mail.to = GetFormString("to");
        mail.cc = GetFormString("cc");
        mail.bcc = GetFormString("bcc");
        mail.subject = GetFormString("sbj");
        mail.body = GetFormString("bdy");
        mail.isShowCC = GetFormBool("h_cc");
        mail.isFwd = GetFormBool("h_fw");
    }

    /// <summary>
    /// Holds one draft for a single request. The string fields start as "", so concatenation and
    /// Trim work on a fresh draft.
    /// </summary>
    protected class MailClass
    {
        public bool isFwd;
        public bool isShowCC;
        public string to = "";
        public string cc = "";
        public string bcc = "";
        public string subject = "";
        public string body = "";
    }
}
