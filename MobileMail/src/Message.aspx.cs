/*
 * Renders one mail item as a mobile HTML page, choosing the item by the session's UniqueId and
 * FolderName. Page_Init sends the user back to the inbox when no item is selected, and otherwise
 * binds the mail service. Page_Load then handles a del=1 delete request, fetches the message and
 * the id of the next one, and fills the header, navigation, command and archive literals from the
 * Gen* builders. Meeting responses and cancellations are demoted to ordinary mail for the
 * navigation and command strip, while GenArchive still lays them out as calendar items. Depending
 * on an application setting, rendering the body also marks the message as seen.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text.RegularExpressions;
using System.Text;

using ZenreTix.MobileMail;

public class Message : ZenreTix.MobileMail.PageBaseS, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Marker line that ends the meeting boilerplate; for calendar items GenArchive keeps only the
    /// text after it.
    /// </summary>
    private const string kMeetingSeparator = "*~*~*~*~*~*~*~*~*~*";
    private const string kRSMTempFileName = "message.rpmsg";

    /// <summary>
    /// Control fields bound to the .aspx markup; each literal receives raw HTML built by one of the
    /// Gen* methods.
    /// </summary>
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.WebControls.Literal LiteralHeader;
    protected System.Web.UI.WebControls.Literal LiteralNavi;
    protected System.Web.UI.WebControls.Literal LiteralArchive;
    protected System.Web.UI.WebControls.Literal LiteralCommand;
    protected System.Web.UI.WebControls.Literal LiteralFooter;

    protected void Page_Init(object sender, System.EventArgs e)
    {
        // The base init and the account info are loaded before _session is read below.
        base.Page_Init(sender, e);

        base.InitAccountInfo();

        // With no selected message there is nothing to show, so the user goes back to the inbox
        // with the default parameters; Response.Redirect ends the response by default, so
        // InitService is reached only when an id exists.
        if (_session.UniqueId == string.Empty)
        {
            Response.Redirect(GenerateAbsoluteUrl("Inbox.aspx") + "?p=" + UrlDefaultParameter);
        }
        base.InitService(_session);

    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // del=1 comes from the delete link built in GenNavigator; the current message is deleted
        // and the inbox is shown before anything is rendered here.
        if (GetQueryInt("del") == 1)
        {
            _srv.DeleteMailMessage(_session.UniqueId, _session.FolderName);
            Response.Redirect(GenerateAbsoluteUrl("Inbox.aspx") + "?p=" + UrlFullParameter);
        }

        // The next id is fetched apart from the message itself; GenHeader shows the next-mail
        // button only when it is not an empty string.
        string next_unique_id = _srv.GetMailNextUniqueID(_session.UniqueId, _session.FolderName);
        MessageItem msg = _srv.GetMailMessage(_session.UniqueId, _session.FolderName);
        // GenHeader also runs when msg is null and then falls back to a generic title.
        LiteralHeader.Text = GenHeader(msg, next_unique_id);
        if (msg != null)
        {
            // The item may flag responses (any class starting with IPM.Schedule.Meeting.Resp.) and
            // cancellations as calendar messages, but here they get the normal mail buttons;
            // GenArchive reads msg.IsCalendarMessage directly and still renders them in the
            // meeting layout.
            bool bIsCalendarMessage = msg.IsCalendarMessage;
            if (msg.OutlookMessageClass.StartsWith("IPM.Schedule.Meeting.Resp."))
            {
                bIsCalendarMessage = false;
            }
            else if (msg.OutlookMessageClass == "IPM.Schedule.Meeting.Canceled")
            {
                bIsCalendarMessage = false;
            }

            LiteralNavi.Text = GenNavigator(bIsCalendarMessage);
            // The quoted-reply and new-appointment strip is shown only for items handled as plain
            // mail.
            if (!bIsCalendarMessage)
            {
                LiteralCommand.Text = GenCommand();
            }
        }
		
        // GenArchive handles a null message itself by writing an error block, so it is called
        // outside the null check.
        LiteralArchive.Text = GenArchive(msg);
        LiteralFooter.Text = GenFooter(false);

    }

    protected void Page_Unload(object sender, EventArgs e)
    {
         // Drops the service reference at the end of the request.
         _srv = null;

    }

    /// <summary>
    /// Builds the title bar. It shows the HTML-encoded subject, or a generic label when the message
    /// could not be loaded, plus a link to the next message whose id the session encodes into the p
    /// parameter.
    /// </summary>
    protected string GenHeader(ZenreTix.MobileMail.MessageItem msg, string next_unique_id)
    {
        string subject = msg != null ? msg.Subject : "メール";

        System.Text.StringBuilder sb = new StringBuilder();

        sb.Append("<header>");

        sb.Append("<div class=\"body\">");
        sb.Append(string.Format("<div class=\"title\">{0}</div>", Server.HtmlEncode(subject)));
        if (next_unique_id != "")
        {
            sb.Append("<div class=\"button\">");
            sb.Append("<div class=\"buttonNavi\">");
            sb.Append(string.Format("<p class=\"btn\"><a href=\"Message.aspx?p={0}\">次メール</a></p>", _session.EncodeUniqueId(next_unique_id)));
            sb.Append("</div>");
            sb.Append("</div>");
        }
        sb.Append("</div>");

        sb.Append("</header>");

        return sb.ToString();
    }

    /// <summary>
    /// Builds the icon bar. Plain mail gets reply (rpy=1), reply-all (rpya=1) and forward (fwd=1,
    /// q=1) links into SendMail.aspx, then an empty spacer and delete. Calendar items get one reply
    /// link to SendResponse.aspx, a spacer and delete. Both end with a back link to the inbox, and
    /// delete loops back to this page with del=1, which Page_Load handles.
    /// </summary>
    protected string GenNavigator(bool bIsCalendarMessage)
    {
        System.Text.StringBuilder sb = new StringBuilder();

        sb.Append("<nav>");

        sb.Append("<div class=\"body\">");

        if (!bIsCalendarMessage)
        {
            sb.Append("<div class=\"button\">");
            sb.Append(string.Format("<a href=\"SendMail.aspx?p={0}&rpy=1\">", UrlFullParameter));
            sb.Append("<img src=\"images/reply_passive.gif\" width=\"42\" height=\"42\" /><div>返信</div>");
            sb.Append("</a>");
            sb.Append("</div>");

            sb.Append("<div class=\"button\">");
            sb.Append(string.Format("<a href=\"SendMail.aspx?p={0}&rpya=1\">", UrlFullParameter));
            sb.Append("<img src=\"images/reply_all_passive.gif\" width=\"42\" height=\"42\" /><div>全員に返信</div>");
            sb.Append("</a>");
            sb.Append("</div>");

            sb.Append("<div class=\"button\">");
            sb.Append(string.Format("<a href=\"SendMail.aspx?p={0}&fwd=1&q=1\">", UrlFullParameter));
            sb.Append("<img src=\"images/forward_passive.gif\" width=\"42\" height=\"42\" /><div>転送</div>");
            sb.Append("</a>");
            sb.Append("</div>");
            sb.Append("<div class=\"button\">");
            sb.Append("</div>");

            sb.Append("<div class=\"button\">");
            sb.Append(string.Format("<a href=\"Message.aspx?p={0}&del=1\">", UrlFullParameter));
            sb.Append("<img src=\"images/delete_passive.gif\" width=\"42\" height=\"42\" /><div>削除</div>");
            sb.Append("</a>");
            sb.Append("</div>");
        }
        else
        {
            sb.Append("<div class=\"button\">");
            sb.Append(string.Format("<a href=\"SendResponse.aspx?p={0}\">", UrlFullParameter));
            sb.Append("<img src=\"images/reply_passive.gif\" width=\"42\" height=\"42\" /><div>返信</div>");
            sb.Append("</a>");
            sb.Append("</div>");

            sb.Append("<div class=\"button\">");
            sb.Append("</div>");
            sb.Append("<div class=\"button\">");
            sb.Append(string.Format("<a href=\"Message.aspx?p={0}&del=1\">", UrlFullParameter));
            sb.Append("<img src=\"images/delete_passive.gif\" width=\"42\" height=\"42\" /><div>削除</div>");
            sb.Append("</a>");
            sb.Append("</div>");
        }

        sb.Append("<div class=\"button\">");
        sb.Append(string.Format("<a href=\"Inbox.aspx?p={0}\">", UrlFullParameter));
        sb.Append("<img src=\"images/close_mail_passive.gif\" width=\"42\" height=\"42\" /><div>戻る</div>");
        sb.Append("</a>");
        sb.Append("</div>");

        sb.Append("</div>");

        sb.Append("</nav>");

        return sb.ToString();
    }

    /// <summary>
    /// Builds the body block. Plain mail shows sender, date, recipients, an optional CC row and
    /// attachment names. Calendar items show a status line, the time range, attendees, location and
    /// subject, and their body is cut at the meeting separator. Both paths then escape the body,
    /// turn URLs into links and convert line breaks to &lt;BR&gt;, unless the item is RMS
    /// protected.
    /// </summary>
    protected string GenArchive(ZenreTix.MobileMail.MessageItem msg)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("<archive>");

        sb.Append("<div class=\"body\">");
        // Stays false for calendar items, so their body is always escaped and shown.
        bool bRms = false;
        if (msg != null)
        {
            string body = msg.TextBody;
            if (!msg.IsCalendarMessage)
            {
                // Protected messages list no attachments, and their body is replaced by a notice
                // further down.
                bRms = msg.IsRmsMessage;
                {
                    sb.Append("<div class=\"frow\">");
                    sb.Append("<div class=\"label\">送信者:</div>");
                    sb.Append(string.Format("<div class=\"data\">{0}</div>", Server.HtmlEncode(GetAddressRecipient(msg.From))));
                    sb.Append("</div>");
                }
                {
                    sb.Append("<div class=\"frow\">");
                    sb.Append("<div class=\"labelt\">日付:</div>");
                    // Short date and short time in the server's current culture, joined by a
                    // space.
                    sb.Append(string.Format("<div class=\"data\">{0}</div>", msg.ReceivedDate.ToShortDateString() + " " + msg.ReceivedDate.ToShortTimeString()));
                    sb.Append("</div>");
                }
                {
                    sb.Append("<div class=\"frow\">");
                    sb.Append("<div class=\"labelt\">宛先:</div>");
                    // Each address shows its display name, or its e-mail address when the name is
                    // empty.
                    sb.Append(string.Format("<div class=\"data\">{0}</div>", Server.HtmlEncode(string.Join(",", GetAddressRecipients(msg.To)))));
                    sb.Append("</div>");
                }


                // CC is written only when the array has entries, while the To row is always
                // written, even when empty.
                if (msg.Cc.Length > 0)
                {
                    sb.Append("<div class=\"frow\">");
                    sb.Append("<div class=\"labelt\">CC:</div>");
                    sb.Append(string.Format("<div class=\"data\">{0}</div>", Server.HtmlEncode(string.Join(",", GetAddressRecipients(msg.Cc)))));
                    sb.Append("</div>");
                }

                if (msg.Attachments.Length > 0 && !bRms)
                {
                    StringBuilder sbAttachments = new StringBuilder();
                    foreach (ZenreTix.MobileMail.MailAttachmentItem attachment in msg.Attachments)
                    {
                        sbAttachments.Append("<div class=\"row\">");
                        sbAttachments.Append(Server.HtmlEncode(attachment.FileName));
                        sbAttachments.Append("</div>");
                    }

                    sb.Append("<div class=\"frow\">");
                    sb.Append("<div class=\"labelt\">添付:</div>");
                    sb.Append(string.Format("<div class=\"data\">{0}</div>", sbAttachments.ToString()));
                    sb.Append("</div>");
                }			
            }
            else
            {
                // Set for responses and cancellations so that the attendee rows below are left
                // out.
                bool isResForRequest = false;

                if (msg.OutlookMessageClass.StartsWith("IPM.Schedule.Meeting.Resp."))
                {
                    string atName = GetAddressRecipient(msg.From);
                    string responseType = "";
                    // Only the Pos, Tent and Neg classes produce a status line; any other Resp.
                    // class gives an empty text and no header, but still counts as a response.
                    switch (msg.OutlookMessageClass)//"Tent","Neg","Pos"
                    {
                        case "IPM.Schedule.Meeting.Resp.Pos":
                            responseType = atName + "は承諾しました。";
                            break;
                        case "IPM.Schedule.Meeting.Resp.Tent":
                            responseType = atName + "は仮承諾しました。";
                            break;
                        case "IPM.Schedule.Meeting.Resp.Neg":
                            responseType = atName + "は辞退しました。";
                            break;
                    }
                    if (responseType != string.Empty)
                    {
                        sb.Append("<div class=\"header\">");
                        sb.Append(string.Format("<div class=\"date\">{0}</div>", Server.HtmlEncode(responseType)));
                        sb.Append("</div>");
                    }
                    isResForRequest = true;
                }

                if (msg.OutlookMessageClass == "IPM.Schedule.Meeting.Canceled")
                {
                    string atName = GetAddressRecipient(msg.From);
                    sb.Append("<div class=\"header\">");
                    sb.Append(string.Format("<div class=\"date\">From:{0}<br>会議はキャンセルされました。</div>", Server.HtmlEncode(atName)));
                    sb.Append("</div>");

                    isResForRequest = true;
                }

                if (msg.OutlookMessageClass == "IPM.Schedule.Meeting.Request")
                {
                    string note = "";

                    // Compared with the server's local time: a request whose start has passed says
                    // so, otherwise the note asks for a reply.
                    if (msg.StartTime < DateTime.Now)
                    {
                        note = "予定の開始時刻を既に過ぎています。";
                    }
                    else
                    {
                        note = "返信してください。";
                    }
                    sb.Append("<div class=\"header\">");
                    sb.Append(string.Format("<div class=\"date\">{0}</div>", Server.HtmlEncode(note)));
                    sb.Append("</div>");
                }

                {
                    StringBuilder sbDateTime = new StringBuilder();

                    // The short date is followed by the abbreviated weekday in brackets, for
                    // example " (Mon)" in an English culture, and a line break; all-day events
                    // show a fixed label instead of the hours.
                    sbDateTime.Append(msg.StartTime.ToShortDateString() + msg.StartTime.ToString(" (ddd)<br>"));
                    if (!msg.AlldayEvent)
                    {
                        sbDateTime.Append(msg.StartTime.ToShortTimeString() + "-" + msg.EndTime.ToShortTimeString() + "<br>");
                    }
                    else
                    {
                        sbDateTime.Append("終日<BR>");
                    }
                    sb.Append("<div class=\"frow\">");
                    sb.Append(string.Format("<div class=\"data bold\">{0}</div>", sbDateTime.ToString()));
                    sb.Append("</div>");
                }

                // Only requests and other non-response calendar items list the required (To) and
                // optional (Cc) attendees.
                if (!isResForRequest)
                {
                    sb.Append("<div class=\"frow\">");
                    sb.Append("<div class=\"labelt bold\">必須出席者:</div>");
                    sb.Append(string.Format("<div class=\"data\">{0}</div>", Server.HtmlEncode(string.Join(",", GetAddressRecipients(msg.To)))));
                    sb.Append("</div>");

                    if (msg.Cc.Length > 0)
                    {
                        sb.Append("<div class=\"frow\">");
                        sb.Append("<div class=\"labelt bold\">任意出席者:</div>");
                        sb.Append(string.Format("<div class=\"data\">{0}</div>", Server.HtmlEncode(string.Join(",", GetAddressRecipients(msg.Cc)))));
                        sb.Append("</div>");
                    }
                }

                sb.Append("<div class=\"frow\">");
                sb.Append("<div class=\"labelt bold\">場所:</div>");
                sb.Append(string.Format("<div class=\"data\">{0}</div>", Server.HtmlEncode(msg.Location)));
                sb.Append("</div>");

                sb.Append("<div class=\"frow\">");
                sb.Append("<div class=\"labelt bold\">件名:</div>");
                sb.Append(string.Format("<div class=\"data\">{0}</div>", Server.HtmlEncode(msg.Subject)));
                sb.Append("</div>");

                {
                    // Only a separator found after position 0 cuts the body, and one more
                    // character after the marker is skipped before leading '\n' are trimmed. For
                    // example, "Agenda\n" + marker + "\r\nNotes" skips the '\r', trims the '\n'
                    // and keeps "Notes".
                    int sepIndex = body.IndexOf(kMeetingSeparator);
                    if (sepIndex > 0)
                    {
                        body = body.Substring(sepIndex + kMeetingSeparator.Length + 1).TrimStart('\n');
                    }
                }
            }
            {
                {
                    if (!bRms)
                    {
                        // '&' is escaped first so the entities added for '<' and '>' are not
                        // escaped a second time.
                        body = body.Replace("&", "&amp;");
                        body = body.Replace("<", "&lt;");
                        // '>' is parked as "\0gt;" because the NUL character lies outside the URL
                        // character class, so a link match stops before it; it becomes "&gt;"
                        // again once the links are in place.
                        body = body.Replace(">", "\0gt;");

                        Regex regexp = new Regex(@"(https?://[\w\+-~\?\./#&:@%]+)", RegexOptions.IgnoreCase);
                        body = regexp.Replace(body, "<a target=_new href='$1'>$1</a>");

                        body = body.Replace("\0gt;", "&gt;");
                        // All line endings become '\n' and trailing ones are dropped, so the
                        // replace below yields exactly one <BR> per remaining line break.
                        body = body.Replace("\r\n", "\n").Replace("\r", "\n").TrimEnd('\n');
                    }
                    else
                    {
                        // Protected content is not shown; a fixed notice takes its place.
                        body = "このメールはRMSが設定されているため見れません。";
                    }

                    sb.Append("<div class=\"row\">");
                    sb.Append(string.Format("<div class=\"text\">{0}</div>", body.Replace("\n", "<BR>")));
                    sb.Append("</div>");

                    // The seen flag is set only after the message was loaded and rendered, and
                    // only when the application setting asks for it.
                    if (ApplicationUtility.GetMailSetAsReadFlag())
                    {
                        _srv.SetSeenFlag(_session.UniqueId, _session.FolderName, true);
                    }
                }
            }
        }
        else
        {
            // When the message could not be fetched, an error block replaces the fields and the
            // body.
            sb.Append("<div class=\"err\">メール情報を取得できませんでした。</div>");
        }

        sb.Append("</div>");
        sb.Append("</archive>");
        return sb.ToString();
    }

    /// <summary>
    /// Builds the lower command strip: quoted reply and quoted reply-all (q=1) into SendMail.aspx,
    /// then a link to NewAppnt.aspx with m=1 for creating an appointment from this mail.
    /// </summary>
    protected string GenCommand()
    {
        StringBuilder sb = new StringBuilder();

        sb.Append("<cmd>");

        sb.Append("<div class=\"body\">");

        sb.Append("<div class=\"button\">");
        sb.Append("<div class=\"btnCmd\">");
        sb.Append("<p class=\"btn\">");
        sb.Append(string.Format("<a href=\"SendMail.aspx?p={0}&rpy=1&q=1\">", UrlFullParameter));
        sb.Append("引用返信</a></p>");
        sb.Append("</div>");
        sb.Append("</div>");

        sb.Append("<div class=\"button\">");
        sb.Append("<div class=\"btnCmd\">");
        sb.Append("<p class=\"btn\">");
        sb.Append(string.Format("<a href=\"SendMail.aspx?p={0}&rpya=1&q=1\">", UrlFullParameter));
        sb.Append("全員に引用返信</a></p>");
        sb.Append("</div>");
        sb.Append("</div>");

        sb.Append("<div class=\"sep\">");
        sb.Append("</div>");

        sb.Append("<div class=\"button\">");
        sb.Append("<div class=\"btnCmd\">");
        sb.Append(string.Format("<p class=\"btn\"><a href=\"NewAppnt.aspx?p={0}&m=1\">予定を作成</a></p>", UrlFullParameter));
        sb.Append("</div>");
        sb.Append("</div>");

        sb.Append("</div>");

        sb.Append("</cmd>");

        return sb.ToString();
    }

    /// <summary>
    /// Returns the display name, falling back to the e-mail address when the name is empty.
    /// </summary>
    private string GetAddressRecipient(ZenreTix.MobileMail.MailAddressItem address)
    {
        if (address.Name != string.Empty)
        {
            return address.Name;
        }
        else
        {
            return address.EmailAddress;
        }
    }

    /// <summary>
    /// Applies the same rule as GetAddressRecipient to each entry and keeps their order; an empty
    /// array gives an empty result, which joins to an empty string.
    /// </summary>
    private string[] GetAddressRecipients(ZenreTix.MobileMail.MailAddressItem[] addresses)
    {
        List<string> addrList = new List<string>();
        foreach (ZenreTix.MobileMail.MailAddressItem address in addresses)
        {
            if (address.Name != string.Empty)
            {
                addrList.Add(address.Name);
            }
            else
            {
                addrList.Add(address.EmailAddress);
            }
        }
        return addrList.ToArray();
    }

    /// <summary>
    /// Collects only the e-mail addresses, skipping entries whose address is empty.
    /// </summary>
    private string[] GetEmailAddressRecipients(ZenreTix.MobileMail.MailAddressItem[] addresses)
    {
        List<string> addrList = new List<string>();
        foreach (ZenreTix.MobileMail.MailAddressItem address in addresses)
        {
            if (address.EmailAddress != string.Empty)
            {
                addrList.Add(address.EmailAddress);
            }
        }
        return addrList.ToArray();
    }

    /// <summary>
    /// Typed view of the current request's profile.
    /// </summary>
    protected System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return (System.Web.Profile.DefaultProfile)Context.Profile;
        }
    }
    /// <summary>
    /// Typed view of the application instance as the site's Global.asax class.
    /// </summary>
    protected ASP.global_asax ApplicationInstance
    {
        get
        {
            return (ASP.global_asax)Context.ApplicationInstance;
        }
    }
}
