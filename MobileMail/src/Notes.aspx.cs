/*
 * Builds the mobile notes list page as HTML strings placed into literal controls. Page_Init resets
 * the session's selected user and search fields, and Page_Load fetches one page of notes. The
 * header, navigator, list and footer are then rendered in that order. The page number is held in
 * the session and is lowered by one when the requested page is past the end. Each list entry shows
 * the note's shifted update time and a shortened first line of its text, and links to the
 * single-note page.
 */
using System;
using System.Text;

using ZenreTix.MobileMail;

public partial class Notes : PageBaseS
{
	// ページの初期化
	protected void Page_Init(object sender, EventArgs e)
	{
		base.Page_Init(sender, e);
		this.InitAccountInfo();
		this.InitService(_session);
		// ユーザーが選択されたこと表現している値(空白にすることで選択されない = 自分自身が対象)
		_session.UniqueId = "";

		// ビューが日単位で表示された場合のユーザー名称
		_session.OtherUserName = "";

		_session.FindType = 0;
		_session.FindText = "";
	}

	// 画面の初期表示処理
	protected void Page_Load(object sender, EventArgs e)
	{
		// ページ番号が指定するレコードの順番を算出
		int startRecord = _session.PageNo * _pageSize;

		//メモを取得して返す
		bool hasNext = false;
		// hasNext is passed by ref and starts false, so it stays false unless the service sets it;
		// the request begins at PageNo times _pageSize.
		NoteItem[] items = _srv.GetNoteList(startRecord, _pageSize, ref hasNext);
		// An empty page after the first steps PageNo back once and fetches again; the lowered
		// value stays in the session for the header links.
		if (items.Length == 0 && startRecord > 0)
		{
			//余りが割り切れずにページ数を超えた場合はページ数を１つ戻す
			_session.PageNo = _session.PageNo - 1;
			startRecord = _session.PageNo * _pageSize;
			items = _srv.GetNoteList(startRecord, _pageSize, ref hasNext);
		}

		LiteralHeader.Text = GenHeader(hasNext);		// ヘッダーの生成
		LiteralNavigator.Text = GenNavigator();			// ナビゲーターの生成
		LiteralArchive.Text = GenArchive(items);		// アーカイブの生成
		LiteralFooter.Text = GenFooter(true);	// フッターの生成
	}

	/// <summary>
	/// ヘッダー文字列を生成する
	/// </summary>
	/// <param name="hasNext">次を表示できるかどうかを知らせます。</param>
	/// <returns>HTMLが返されます。</returns>
	protected string GenHeader(bool hasNext)
	{
		StringBuilder sb = new StringBuilder();
		sb.Append("<header>");
		sb.Append("<div class=\"body\">");

		// Unlike the schedule header, the title is the fixed text メモ and does not change with the
		// page.
		sb.Append("<div class=\"title\">メモ</div>");

		// 前へ
		if (_session.PageNo > 0)
		{
			sb.Append("<div class=\"button\">");
			sb.Append("<div class=\"buttonNavi\">");
			sb.Append(string.Format("<p class=\"btn\"><a href=\"Notes.aspx?p={0}\">＜</a></p>", this._session.EncodePrevPageNo()));
			sb.Append("</div>");
			sb.Append("</div>");
		}


		//次
		if (hasNext)
		{
			sb.Append("<div class=\"button\">");
			sb.Append("<div class=\"buttonNavi\">");
			sb.Append(string.Format("<p class=\"btn\"><a href=\"Notes.aspx?p={0}\">＞</a></p>", this._session.EncodeNextPageNo()));
			sb.Append("</div>");
			sb.Append("</div>");
		}

		sb.Append("</div>");
		sb.Append("</header>");
		return sb.ToString();
	}

	/// <summary>
	/// ナビゲーターを作成する
	/// </summary>
	/// <returns></returns>
	protected string GenNavigator()
	{
		StringBuilder sb = new StringBuilder();

		sb.Append("<nav>");
		sb.Append("<div class=\"body\">");

		// 空ボタン
		sb.Append("<div class=\"button\">");
		sb.Append("<img src=\"images/EmptyButton.gif\" width=\"42\" height=\"42\" /><div></div>");
		sb.Append("</div>");

		// 仕切り
		sb.Append("<div class=\"button\">");
        sb.Append("<img src=\"Images/hsep.gif\">");
        sb.Append("</div>");

        // メール
        sb.Append("<div class=\"button\">");
		sb.Append("<a href=\"Inbox.aspx?p=" + this.UrlDefaultParameter + "&f=" + this.GetPageTypeValue(PageTypeEnum.PageTypeEnumUnreadInbox) + "\">");
		sb.Append("<img src=\"images/EmailButton.jpg\" width=\"42\" height=\"42\" /><div>メール</div>");
		sb.Append("</a>");
		sb.Append("</div>");

		// 予定
		sb.Append("<div class=\"button\">");
		sb.Append("<a href=\"Calendar.aspx?p=" + this._session.EncodeDateFind(ApplicationUtility.GetConfigCalendarDefault(), DateTime.Today) + "\">");
		sb.Append("<img src=\"images/DiaryButton.jpg\" width=\"42\" height=\"42\" /><div>予定</div>");
		sb.Append("</a>");
		sb.Append("</div>");

		// 仕事
		sb.Append("<div class=\"button\">");
		sb.Append("<a href=\"Tasks.aspx?p=" + this.UrlDefaultParameter + "&f=" + this.GetPageTypeValue(PageTypeEnum.PageTypeEnumTasks) + "\">");
		sb.Append("<img src=\"images/btn-todo-passive.gif\" width=\"42\" height=\"42\" /><div>仕事</div>");
		sb.Append("</a>");
		sb.Append("</div>");

		// 連絡先
		sb.Append("<div class=\"button\">");
		sb.Append("<a href=\"Contacts.aspx?p=" + this.UrlDefaultParameter + "&f=" + this.GetPageTypeValue(PageTypeEnum.PageTypeEnumContacts) + "\">");
		sb.Append("<img src=\"images/CompanyButton.jpg\" width=\"42\" height=\"42\" /><div>連絡先</div>");
		sb.Append("</a>");
		sb.Append("</div>");

		// メモ
		sb.Append("<div class=\"button\">");
		sb.Append("<a href=\"Notes.aspx?p=" + this.UrlDefaultParameter + "&f=" + this.GetPageTypeValue(PageTypeEnum.PageTypeEnumNotes) + "\">");
		sb.Append("<img src=\"images/btn-note-passive.png\" width=\"42\" height=\"42\" /><div>メモ</div>");
		sb.Append("</a>");
		sb.Append("</div>");

		sb.Append("</div>");
		sb.Append("</nav>");
		return sb.ToString();
	}

	/// <summary>
	/// メモ一覧のアーカイブを作成する
	/// </summary>
	/// <returns></returns>
	protected string GenArchive(NoteItem[] items)
	{
		StringBuilder sb = new StringBuilder();

		sb.Append("<list>");

		if (items.Length == 0)
		{
			sb.Append("<div class=\"nodata\">メモは登録されていません。</div>");
		}
		else
		{
			foreach (NoteItem item in items)
			{
				// Only the first line of the description is shown, and anything past 37 characters
				// is cut and followed by ..., so a 40-character line becomes its first 37
				// characters plus ....
				string firstLine = GetFirstLine(item.Description);
				if (firstLine.Length > 37)
				{
					firstLine = firstLine.Substring(0, 37) + "...";
				}

				sb.Append("<div class=\"body\">");
				// Each entry links to Note.aspx with the note's UniqueID encoded through the
				// session.
				sb.Append("<a href=\"" + "Note.aspx?p=" + this._session.EncodeUniqueId(item.UniqueID) + "\">");
				// The update time gets a nine-hour shift and uses the default DateTime.ToString
				// format, while the first line is HTML-encoded.
				sb.Append(String.Format("<div class=\"main2\">{0}<br>{1}<br></div>", item.Updated.AddHours(9).ToString(), Server.HtmlEncode(firstLine)));
				sb.Append("<div class=\"navi\">&gt;</div>");
				sb.Append("</a>");
				sb.Append("</div>");
			}
		}

		sb.Append("</list>");

		return sb.ToString();

	}

	/// <summary>
	/// Returns the text before the first line break. CRLF is first turned into LF so both endings
	/// split the same way, and a lone CR is not treated as a break. The loop returns the first
	/// segment on its first pass, so "abc\r\ndef" gives "abc", a string with no break comes back
	/// whole, and an empty string gives an empty result.
	/// </summary>
	private string GetFirstLine(string s)
	{
		int i;

		string text = s.Replace("\r\n", "\n");
		string[] lines = text.Split('\n');

		for (i = 0; i < lines.Length; i++)
		{
			return lines[i];
		}

		return "";

	}
}
