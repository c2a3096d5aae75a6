/*
 * Handles the post that sends a reply, then shows either a completion message with a list button
 * or an error block. Page_Load always renders the header and footer, and shows the error for a
 * request that is not a post or a post with cmd 0. Otherwise GenArchive reads the form, calls the
 * service's Response method and returns the confirmation or the error HTML, and GenCommand adds
 * the button that leads back to the list.
 */
using System;
using System.Net.Mail;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class SendResponse : ZenreTix.MobileMail.PageBaseS
{
	protected void Page_Init(object sender, EventArgs e)
	{
		base.Page_Init(sender, e);
		InitAccountInfo();
		InitService(this._session);
	}

	protected void Page_Load(object sender, EventArgs e)
	{
		LiteralHeader.Text = GenHeader();
		LiteralFooter.Text = GenFooter(true);

		if (IsPosted())
		{
			int cmd = GetFormInt("cmd");
			if (cmd == 0)
			{
				LiteralError.Text = GenError();
			}
			else if (checkErrorInput())
			{
				LiteralError.Text = GenError();
			}
			else
			{
				LiteralArchive.Text = GenArchive();
				LiteralCommand.Text = GenCommand();
			}
		}
		else
		{
			LiteralError.Text = GenError();
		}
	}

	protected void Page_Unload(object sender, EventArgs e)
	{
		_srv = null;
	}

	/// <summary>ヘッダーHTML生成

	protected String GenHeader()
	{
		// タイトル
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		sb.Append("<header>");
		sb.Append("<div class=\"body\">");
		sb.Append("<div class=\"title\">返信</div>");
		sb.Append("<div class=\"button\">");
		sb.Append("<div class=\"btnHeadCmd\">");
		// The back link returns to the response entry page, passing the current query string and
		// command 0.
		sb.Append(string.Format("<p class=\"btn\"><a href=\"javascript:onAct('Response.aspx{0}',0)\">　戻る　</a></p>", GetQueryParamString()));
		sb.Append("</div>");
		sb.Append("</div>");
		sb.Append("</div>");
		sb.Append("</header>");

		return sb.ToString();
	}

	/// <summary>エラーHTML生成
	protected String GenError()
	{
		// エラー
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		sb.Append("<list>");
		sb.Append("<div class=\"head\">エラー"); // title
		sb.Append("</div>");
		sb.Append("<div class=\"nodata\">");
		sb.Append("選択された操作を行ったり、または不正な操作が行われたりしました。もう一度操作を行なってください。");
		sb.Append("</div>");
		sb.Append("</list>");

		return sb.ToString();
	}

	/// <summary>本文HTML生成

	protected String GenArchive()
	{
		// cmd is nonzero here, since Page_Load sends cmd 0 to the error block before this method
		// runs.
		int selection = GetFormInt("cmd");

		int resInputSelection = GetFormInt("ddResoInput");
		int resReply = GetFormInt("ddReply");
		// The comment text is HTML-encoded before it is passed to the service.
		string resReason =  Server.HtmlEncode(GetFormString("TextComment"));

		DateTime dtStart = GetFormDateTime("DTStart");
		DateTime dtEnd = GetFormDateTime("DTEnd");

		int reply = 0;
		// The reply code is the cmd value only when ddReply is 0 to 3; for example ddReply 2 with
		// cmd 5 gives 5, but ddReply 7 leaves 0.
		switch (resReply)
		{
			case 0:
			case 1:
			case 2:
			case 3: 
				{
					reply = selection;
				}
				break;
		}

		// The response is sent only when ddResoInput is 1. For any other value, or when the
		// service returns an error, the error block is shown instead of the confirmation.
		ZenreTix.MobileMail.ApplicationError error = null;
		if (resInputSelection == 1)
		{
			int appId = -1;
			error = _srv.Response(GetPersonId(), GetSessionKey(), GetBaseUri(), appId, _tmpFilePath, _tmpSmtpAddress, _tmpSmtpPort, _tmpAuthentication, _tmpPopBeforeSmtp, _tmpPopAddress, _tmpPopPort, _tmpUserName, _tmpPassword, true, this.MailAddress, this.SendaName, reply, resReason, dtStart, dtEnd);
		}
		if (resInputSelection != 1 || error != null)
		{
			// The error HTML goes into LiteralArchive, and Page_Load still fills LiteralCommand
			// with the list button afterwards.
			return GenError();
		}

		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		sb.Append("<archive>");

		sb.Append("<div class=\"body\">");
		sb.Append("<div class=\"rowl\">返事の送信が完了しました。</div>");
		sb.Append("</div>");

		sb.Append("</archive>");

		return sb.ToString();
	}

	/// <summary>コマンドHTML生成

	protected string GenCommand()
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder();

		sb.Append("<cmd>");
		sb.Append("<div class=\"body\">");

		sb.Append("<div class=\"button\">");
		sb.Append("<div class=\"buttonAction\">");

		// The list button calls onLstM with 0.
		sb.Append(string.Format("<p class=\"btn\"><a href=\"javascript:onLstM({0})\">連絡一覧</a></p>", 0));

		sb.Append("</div>");
		sb.Append("</div>");
		sb.Append("</div>");
		sb.Append("</cmd>");

		return sb.ToString();
	}

	/// <summary>入力エラーをチェック

	protected bool checkErrorInput()
	{
		return false;
	}

	protected void InitItemName()
	{
	}

}
