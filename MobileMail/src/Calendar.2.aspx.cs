/*
 * Builds the mobile schedule list page as HTML strings that are written into literal controls.
 * Page_Init clears the session's selected user, other-user name and search settings. Page_Load
 * then fetches one page of calendar items from the service and renders the header, navigator,
 * list, commands and footer in turn. The page number lives in the session: Page_Load may step it
 * back by one, and the header's previous and next links are built from that adjusted value.
 */
using System;
using System.Text;

using ZenreTix.MobileMail;

public partial class Calendar : PageBaseS
{
	// ページの初期化
	protected void Page_Init(object sender, EventArgs e)
	{
		// Base setup runs first, then account and service setup; only after that are the user and
		// search fields cleared, so each request starts on the user's own schedule with no search
		// filter.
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

		//予定を取得して返す
		bool hasNext;
		// The service is asked for _pageSize items starting at startRecord, and hasNext reports
		// whether more exist; with _pageSize 10 and PageNo 3, for example, the request starts at
		// record 30.
		CalendarItem[] items = _srv.GetCalendar(startRecord, _pageSize, 1, ApplicationUtility.GetConfigCalendarHistories(), out hasNext);
		// If a page after the first comes back empty, the page number is stepped back and the page
		// is fetched again. This happens only once, so if the earlier page is also empty the list
		// shows the no-data message. The session keeps the lowered PageNo.
		if (items.Length == 0 && startRecord > 0)
		{
			//余りが割り切れずにページ数を超えた場合はページ数を１つ戻す
			_session.PageNo = _session.PageNo - 1;
			startRecord = _session.PageNo * _pageSize;
			items = _srv.GetCalendar(startRecord, _pageSize, 1, ApplicationUtility.GetConfigCalendarHistories(), out hasNext);
		}

		// GenHeader runs after the fetch because its previous and next links need hasNext and the
		// possibly lowered PageNo.
		LiteralHeader.Text = GenHeader(hasNext);		// ヘッダーの生成
		LiteralNavigator.Text = GenNavigator();			// ナビゲーターの生成
		LiteralArchive.Text = GenArchive(items);		// アーカイブの生成
		LiteralCommand.Text = GenCommand(items);		// コマンドの生成
		LiteralFooter.Text = GenFooter(true);	// フッターの生成
	}

	/// <summary>
	/// スケジュールのヘッダー
	/// </summary>
	/// <param name="hasNext">次を表示できるかどうかを知らせます。</param>
	/// <returns>HTMLが返されます。</returns>
	protected string GenHeader(bool hasNext)
	{
		StringBuilder sb = new StringBuilder();
		sb.Append("<header>");
		sb.Append("<div class=\"body\">");

		// タイトル
		sb.Append("<div class=\"title\">");

		// The title depends on the view type: type 1 shows a start date, types 2 and 6 show fixed
		// labels, and type 3 and every other value show today plus PageNo days.
		if (_session.ViewTypeNo == 1)
		{
			if (_session.PageNo == 0)
			{
				sb.Append(DateTime.Today.ToString(ApplicationUtility.GetConfigCalendarHeaderDateFormat()));
			}
			else
			{
				// The date moves forward by PageNo times the configured items-per-page value, so
				// with 7 and PageNo 2 the title is today plus 14 days, followed by 以降.
				DateTime dt = DateTime.Today.AddDays(_session.PageNo * ApplicationUtility.GetConfigCalendarItemsInPage());
				sb.Append(dt.ToString(ApplicationUtility.GetConfigCalendarHeaderDateFormat()) + "以降");
			}
		}
		else if (_session.ViewTypeNo == 2)
		{
			sb.Append("すべて");
		}
		else if (_session.ViewTypeNo == 3)
		{
			DateTime SwitchDate = DateTime.Today.AddDays(_session.PageNo);
			sb.Append(SwitchDate.ToString(ApplicationUtility.GetConfigCalendarHeaderDateFormat()));
		}
		else if (_session.ViewTypeNo == 6)
		{
			sb.Append("前後１ヶ月");
		}
		else
		{
			DateTime SwitchDate = DateTime.Today.AddDays(_session.PageNo);
			sb.Append(SwitchDate.ToString(ApplicationUtility.GetConfigCalendarHeaderDateFormat()));
		}
		sb.Append("</div>");

		// 前へ
		if (_session.PageNo > 0)
		{
			// The previous link appears only after the first page, and its p parameter is the
			// session's encoded previous page number.
			sb.Append("<div class=\"button\">");
			sb.Append("<div class=\"buttonNavi\"><p class=\"btn\"><a href=\"Calendar.aspx?p=" + this._session.EncodePrevPageNo() + "\">＜</a></p></div>");
			sb.Append("</div>");
		}

		// 次へ
		if (hasNext)
		{
			// The next link depends only on the service's hasNext flag, not on how many items were
			// returned.
			sb.Append("<div class=\"button\">");
			sb.Append("<div class=\"buttonNavi\"><p class=\"btn\"><a href=\"Calendar.aspx?p=" + this._session.EncodeNextPageNo() + "\">＞</a></p></div>");
			sb.Append("</div>");
		}

		sb.Append("</div>");
		sb.Append("</header>");
		return sb.ToString();
	}

	/// <summary>
	/// ナビゲーターの生成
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
		sb.Append("<a href=\"Inbox.aspx?p=" + this.UrlDefaultParameter+ "&f=" + this.GetPageTypeValue(PageTypeEnum.Inbox) + "\">");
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
		sb.Append("<a href=\"Tasks.aspx?p=" + this.UrlDefaultParameter + "&f=" + this.GetPageTypeValue(PageTypeEnum.Task) + "\">");
		sb.Append("<img src=\"images/btn-todo-passive.gif\" width=\"42\" height=\"42\" /><div>仕事</div>");
		sb.Append("</a>");
		sb.Append("</div>");

		// 連絡先
		sb.Append("<div class=\"button\">");
		sb.Append("<a href=\"Contacts.aspx?p=" + this.UrlDefaultParameter + "&f=" + this.GetPageTypeValue(PageTypeEnum.Contact) + "\">");
		sb.Append("<img src=\"images/CompanyButton.jpg\" width=\"42\" height=\"42\" /><div>連絡先</div>");
		sb.Append("</a>");
		sb.Append("</div>");

		// メモ
		sb.Append("<div class=\"button\">");
		sb.Append("<a href=\"Notes.aspx?p=" + this.UrlDefaultParameter + "&f=" + this.GetPageTypeValue(PageTypeEnum.Note) + "\">");
		sb.Append("<img src=\"images/btn-note-passive.png\" width=\"42\" height=\"42\" /><div>メモ</div>");
		sb.Append("</a>");
		sb.Append("</div>");

		sb.Append("</div>");
		sb.Append("</nav>");
		return sb.ToString();
	}

	/// <summary>
	/// カレンダーのアーカイブ領域を構築してレシポンスする
	/// </summary>
	/// <param name="items"></param>
	/// <returns></returns>
	protected string GenArchive(CalendarItem[] items)
	{
		StringBuilder sb = new StringBuilder();
		sb.Append("<list>");

		if (items.Length == 0)
		{
			// ない場合の表示です。
			sb.Append("<div class=\"nodata\">条件を満たすスケジュールはありません。</div>");
		}
		else
		{
			// Starting from DateTime.MinValue means the first item's date normally differs from
			// the previous date, so the list opens with a date label when labels are on.
			DateTime currentDate = DateTime.MinValue;
			foreach (CalendarItem calendarItem in items)
			{
				// isMy is true when no other user is selected; the same value is passed to
				// GetAppointLink.
				bool isMy = string.IsNullOrWhiteSpace(_session.UniqueId);

				// Another user's private entry is shown only as 非公開, with no title, time or link.
				// It still updates currentDate, so it can open a new date label.
				if (calendarItem.IsPrivateEntry && !isMy)
				{
					// Times from the service are shifted by nine hours before display, and each
					// start is compared with the previous item's start on the same clock.
					DateTime previousDate = currentDate;
					currentDate = calendarItem.StartDate.AddHours(9);
					if (_session.DayView != "0")
					{

						//同じではない場合には日付の開始ラベル
						if (!currentDate.Date.Equals(previousDate.Date))
						{
							sb.Append("<div class=\"body\">");
							sb.Append("<a href=\"#\"><div class=\"runtur\">" + String.Format("{0:yyyy年MM月dd日}", currentDate) + "</div></a>");
							sb.Append("</div>");
						}
					}
					sb.Append("&nbsp; &nbsp;&nbsp;&nbsp; 非公開<br>");
				}
				else
				{
					DateTime previousDate = currentDate;
					currentDate = calendarItem.StartDate.AddHours(9);
					if (_session.DayView != "0")
					{

						//同じではない場合には日付の開始ラベル
						if (!currentDate.Date.Equals(previousDate.Date))
						{
							sb.Append("<div class=\"body\">");
							sb.Append("<div class=\"runtur\"><a href=\"#\">" + String.Format("{0:yyyy年MM月dd日}", currentDate) + "</a></div>");
							sb.Append("</div>");
						}
					}

					sb.Append("<div class=\"body\">");

					sb.Append("<a href=\"" + this.GetAppointLink(calendarItem, isMy) + "\">");
					// The end time gets the same nine-hour shift as the start before formatting,
					// and only the title is HTML-encoded.
					sb.Append("<div class=\"main2\">" + this.GetDetailDate(currentDate, calendarItem.EndDate.AddHours(9)) + "<br/>" + Server.HtmlEncode(calendarItem.Title) + "<br /></div>");
					sb.Append("<div class=\"navi\">&gt;</div>");
					sb.Append("</a>");

					sb.Append("</div>");
				}
			}
		}

		sb.Append("</list>");
		return sb.ToString();
	}

	/// <summary>
	/// 開始時間と終了時間の書式を設定する
	/// </summary>
	/// <param name="startDateTime"></param>
	/// <param name="endDateTime"></param>
	/// <returns></returns>
	private string GetDetailDate(DateTime startDateTime, DateTime endDateTime)
	{
		string startValue;
		string endValue;

		// 開始時間
		startValue = String.Format("{0}月{1}日　{2}時{3}分", startDateTime.ToString("MM"), startDateTime.ToString("dd"), startDateTime.ToString("HH"), startDateTime.ToString("mm"));
		// When DayView is "1", month and day are dropped and only hours and minutes are shown for
		// both ends.
		if (_session.DayView == "1")
		{
			startValue = String.Format("{0}時{1}分", startDateTime.ToString("HH"), startDateTime.ToString("mm"));
		}

		//終了時間
		endValue = String.Format("{0}月{1}日　{2}時{3}分", endDateTime.ToString("MM"), endDateTime.ToString("dd"), endDateTime.ToString("HH"), endDateTime.ToString("mm"));
		if (_session.DayView == "1")
		{
			endValue = String.Format("{0}時{1}分", endDateTime.ToString("HH"), endDateTime.ToString("mm"));
		}

		//終了時間が次の日の0時00分ならば時間部分を二十四で記載する。
		DateTime endDateTime2 = new DateTime(endDateTime.Year, endDateTime.Month, endDateTime.Day, endDateTime.Hour, endDateTime.Minute, endDateTime.Second);
		DateTime endDate2 = new DateTime(endDateTime.Year, endDateTime.Month, endDateTime.Day, 0, 0, 0);
		if (endDateTime2.CompareTo(endDate2) == 0)
		{
			// An end at 00:00 is shown as 24時00分 of the previous day, so an item ending at
			// midnight on the 5th reads as the 4th at 24時00分. The start time is not adjusted this
			// way.
			endValue = String.Format("{0}月{1}日　{2}時{3}分", endDateTime.AddDays(-1).ToString("MM"), endDateTime.AddDays(-1).ToString("dd"), "24", "00");
			if (_session.DayView == "1")
			{
				endValue = String.Format("{0}時{1}分", "24", "00");
			}
		}

		return startValue + "〜" + endValue;

	}
}
