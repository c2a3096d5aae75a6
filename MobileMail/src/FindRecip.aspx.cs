/*
 * Renders a contact search page for choosing mail recipients, building the header, search form,
 * command buttons and result list as HTML strings that Page_Load puts into literal controls.
 * Page_Init sets up the account and the mail service, and Page_Unload drops the service reference.
 * A post whose cmd is one of the two search commands reads the chosen field and text, then queries
 * personal or global contacts and lists the hits. Every request re-renders the form with the last
 * choices. Hidden inputs carry the draft message fields through each round trip, so the back
 * button can hand them to the compose page.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class FindRecip : ZenreTix.MobileMail.PageBaseS
{
	protected void Page_Init(object sender, EventArgs e)
	{
		base.Page_Init(sender, e);
		// The base setup runs first, then account info and the service; GenList calls _srv, so a
		// search relies on this order.
		InitAccountInfo();
		InitService(this._session);
	}

	protected void Page_Load(object sender, EventArgs e)
	{
		// The default of 1 matches the second option in GenTargetList, so a first visit preselects
		// that field.
		int findType = 1;
		string findText = "";

		if (IsPosted())
		{
			int cmd = GetFormInt("cmd");

			// Only CMD_FIND (personal contacts) and CMD_FINDG (global contacts) run a search. Any other
			// post just redraws the form, with the search field set to 1 and empty search text.
			if ((cmd == CMD_FIND) || (cmd == CMD_FINDG))
			{
				findType = GetFormInt("DDSelItem");
				findText = GetFormString("TextFind");
				// When no search runs, LiteralList is left as it is and the page shows only the
				// form and buttons.
				LiteralList.Text = GenList(findType, findText, (cmd == CMD_FINDG));
			}
		}

		LiteralHeader.Text = GenHeader();
		LiteralArchive.Text = GenArchive(findType, findText);
		LiteralCommand.Text = GenCommand();
		LiteralFooter.Text = GenFooter(false);
	}

	protected void Page_Unload(object sender, EventArgs e)
	{
		_srv = null;
	}

	protected String GenHeader()
	{
		// タイトル
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		sb.Append("<header>");
		sb.Append("<div class=\"body\">");
		sb.Append("<div class=\"title\">連絡先</div>");
		sb.Append("<div class=\"button\">");
		sb.Append("<div class=\"btnHeadCmd\">");
		// The back link posts to the compose page with the current query string and command 0, so
		// the hidden draft fields below travel with it.
		sb.Append(string.Format("<p class=\"btn\"><a href=\"javascript:onAct('SendMail.aspx{0}',0)\">　戻る　</a></p>", GetQueryParamString()));
		sb.Append("</div>");
		sb.Append("</div>");
		sb.Append("</div>");
		sb.Append("</header>");

		// データ
		sb.Append(string.Format("<input type=\"hidden\" name=\"to\" value=\"{0}\">", Server.HtmlEncode(GetFormString("to"))));
		// These inputs, along with the to field just above, echo the posted draft values
		// HTML-encoded, so the text survives each search post unchanged.
		sb.Append(string.Format("<input type=\"hidden\" name=\"cc\" value=\"{0}\">", Server.HtmlEncode(GetFormString("cc"))));
		sb.Append(string.Format("<input type=\"hidden\" name=\"bcc\" value=\"{0}\">", Server.HtmlEncode(GetFormString("bcc"))));
		sb.Append(string.Format("<input type=\"hidden\" name=\"sbj\" value=\"{0}\">", Server.HtmlEncode(GetFormString("sbj"))));
		sb.Append(string.Format("<input type=\"hidden\" name=\"bdy\" value=\"{0}\">", Server.HtmlEncode(GetFormString("bdy"))));
		sb.Append(string.Format("<input type=\"hidden\" name=\"h_cc\" value=\"{0}\">", Server.HtmlEncode(GetFormString("h_cc"))));
		sb.Append(string.Format("<input type=\"hidden\" name=\"h_fw\" value=\"{0}\">", Server.HtmlEncode(GetFormString("h_fw"))));
		sb.Append(string.Format("<input type=\"hidden\" name=\"trg\" value=\"{0}\">", Server.HtmlEncode(GetFormString("trg"))));

		return sb.ToString();
	}

	/// <summary>リストHTML生成

	protected string GenList(int findType, string findText, bool isGlobal)
	{
		ZenreTix.MobileMail.ContactItem[] items;
		// The configured limit caps how many contacts the service returns; overItem is set by
		// reference when more matched than this limit.
		int maxItemCount = ZenreTix.MobileMail.ApplicationUtility.GetConfigMaxItemCount();
		bool overItem = false;

		if (isGlobal == false)
			items = _srv.FindContactsList(findText, findType, maxItemCount, true, ref overItem);
		else
			items = _srv.FindGlobalContactsList(findText, findType, maxItemCount, true, ref overItem);

		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		sb.Append("<list>");
		sb.Append("<div class=\"head\">検索結果</div>");
		// A null result means the lookup failed, while an empty array means nothing matched; an
		// empty search text gets the no-contacts message and other text the no-match message.
		if (items == null)
		{
			sb.Append("<div class=\"err\">連絡先情報を正しく取得できませんでした。</div>");
		}
		else if (items.Length == 0)
		{
			if (findText == string.Empty)
			{
				sb.Append("<div class=\"nodata\">連絡先は登録されていません。</div>");
			}
			else
			{
				sb.Append("<div class=\"nodata\">検索条件に一致する連絡先は登録されていません。</div>");
			}
		}
		else
		{
			// itemno counts only contacts that have an email address, so the onRecipS numbers and
			// span ids stay contiguous; for items [a@x, "", b@x] the rows get 0 and 1.
			int itemno = 0;
			for (int i = 0; i < items.Length; i++)
			{
				ZenreTix.MobileMail.ContactItem item = items[i];
				if (item.EmailAddress != string.Empty)
				{
					sb.Append(string.Format("<a href=\"javascript:onRecipS({0})\">", itemno));
					sb.Append("<div class=\"body\">");
					sb.Append(string.Format("<div class=\"main\">{0} {1}<br><span id=\"v{3}\">{2}</span><br></div>", Server.HtmlEncode(item.LastName), Server.HtmlEncode(item.FirstName), Server.HtmlEncode(item.EmailAddress), itemno));
					sb.Append("<div class=\"navi\">&gt;</div>");
					sb.Append("</div>");
					sb.Append("</a>");
					itemno++;
				}
			}
			// If every returned contact lacks an address, no rows were written and the no-match
			// message is shown instead.
			if (itemno == 0)
			{
				sb.Append("<div class=\"nodata\">検索条件に一致する連絡先は登録されていません。</div>");
			}

		}
		// The over-limit notice is added after the rows, so a truncated list is still shown
		// together with the hint to narrow the search.
		if (overItem == true)
		{
			sb.Append(string.Format("<div>結果が{0}件を超えたため、すべての結果を表示できません。条件を追加して再検索してください。</div>", maxItemCount));
		}
		sb.Append("</list>");
		// The current query string is kept in a hidden field named hp inside the list output.
		sb.Append(string.Format("<input type=\"hidden\" name=\"hp\" value=\"{0}\">", GetQueryParamString()));

		return sb.ToString();
	}

	/// <summary>本文HTML生成

	protected String GenArchive(int type, string text)
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		sb.Append("<archive>");

		sb.Append("<div class=\"body\">");
		sb.Append("<div class=\"rowl\">連絡先の検索項目を選択してください。</div>");

		sb.Append("<div class=\"row\">");
		sb.Append("<div class=\"datap\">");
		sb.Append(GenTargetList(type));
		sb.Append("</div>");
		sb.Append("</div>");

		sb.Append("<div class=\"lrow\">");
		sb.Append("<div class=\"datap\">");
		sb.Append("<div>検索項目を入力してください</div>");
		sb.Append("</div>");
		sb.Append("</div>");

		sb.Append("<div class=\"lrow\">");
		sb.Append("<div class=\"datap\">");
		// The box is refilled with the last search text, HTML-encoded, so a repeated search starts
		// from it.
		sb.Append(string.Format("<input name=\"TextFind\" type=\"text\" class=\"vp\" value=\"{0}\" />", Server.HtmlEncode(text)));
		sb.Append("</div>");
		sb.Append("</div>");

		sb.Append("</div>");
		sb.Append("</archive>");

		return sb.ToString();
	}

	protected string GenCommand()
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder();

		sb.Append("<cmd>");
		sb.Append("<div class=\"body\">");

		sb.Append("<div class=\"button\">");
		sb.Append("<div class=\"buttonAction\">");
		// The number passed to onAct becomes the cmd value that Page_Load checks: CMD_FIND
		// searches personal contacts and CMD_FINDG searches global contacts.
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

	/// <summary>ターゲットリスト生成


	protected String GenTargetList(int v)
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder();

		sb.Append("<select name=\"DDSelItem\" class=\"vh\">");
		// Only the option equal to v gets selected; a value outside 0–5 marks none, leaving the
		// browser's default choice.
		sb.Append(string.Format("<option value=\"0\"{0}>表示名</option>", (v == 0 ? " selected" : "")));
		sb.Append(string.Format("<option value=\"1\"{0}>姓</option>", (v == 1 ? " selected" : "")));
		sb.Append(string.Format("<option value=\"2\"{0}>名</option>", (v == 2 ? " selected" : "")));
		sb.Append(string.Format("<option value=\"3\"{0}>会社</option>", (v == 3 ? " selected" : "")));
		sb.Append(string.Format("<option value=\"4\"{0}>部署</option>", (v == 4 ? " selected" : "")));
		sb.Append(string.Format("<option value=\"5\"{0}>ユーザーID</option>", (v == 5 ? " selected" : "")));
		sb.Append("</select>");

		return sb.ToString();
	}
}
