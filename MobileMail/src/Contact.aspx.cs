/*
 * Renders a read-only detail page for one contact, chosen by the unique id and folder name held in
 * the session. Page_Init runs base setup and account info first. It sends the user back to the
 * contact list when no id is present, and only then initializes the service, so Page_Load can use
 * _srv. Page_Load fetches the contact once and fills the header, navigator, body and footer
 * literals, each built by a Gen method into a new string. Page_Unload drops the service reference
 * at the end of the request.
 */
using System;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using ZenreTix.MobileMail;

/// <summary>
/// 連絡先情報展示ページ。
/// </summary>
public partial class Contact : PageBaseS
{
    protected void Page_Init( Object sender, EventArgs e )
    {
        base.Page_Init( sender, e );

        InitAccountInfo();

        // An empty id leaves no contact to show; Response.Redirect ends the request here, so
        // InitService and Page_Load do not run for it.
        if ( _session.UniqueId == String.Empty ) {
            Response.Redirect( GenerateAbsoluteUrl("Contacts.aspx") + "?p=" + UrlDefaultParameter );
        }

        InitService( _session );
    }

    protected void Page_Load( Object sender, EventArgs e )
    {
        //  情報取得
        ContactItem item = _srv.GetContact( _session.UniqueId, _session.FolderName );

        // GenArchive draws an error block for a null item, so the header, navigator and footer are
        // rendered whatever the lookup returned.
        LiteralHeader.Text = GenHeader();
        LiteralNavigator.Text = GenNavigator();
        LiteralArchive.Text = GenArchive( item );
        LiteralFooter.Text = GenFooter( true );
    }

    protected void Page_Unload( Object sender, EventArgs e )
    {
        // Releases the service reference once the page has finished with it.
        _srv = null;
    }

    protected string GenHeader()
    {
        System.Text.StringBuilder s = new System.Text.StringBuilder();
        s.Append( "<header>" );
        s.Append( "<div class=\"body\">" );
        s.Append( "<div class=\"title\">連絡先詳細</div>" );
        s.Append( "<div class=\"button\">" );
        s.Append( "<div class=\"btnHeadCmd\">" );
        // The only header button returns to Contacts.aspx, carrying UrlFullParameter as the p
        // query value.
        s.Append( String.Format( "<p class=\"btn\"><a href=\"Contacts.aspx?p={0}\">　戻る　</a></p>", UrlFullParameter ) );
        s.Append( "</div>" );
        s.Append( "</div>" );
        s.Append( "</div>" );
        s.Append( "</header>" );
        return s.ToString();
    }

    protected string GenNavigator()
    {
        System.Text.StringBuilder s = new System.Text.StringBuilder();
        s.Append( "<nav>" );
        s.Append( "<div class=\"body\">" );

        // スペース
        s.Append( "<div class=\"button\">" );
        // A blank 42x42 image fills the first slot at the same size as the link buttons that
        // follow.
        s.Append( "<img src=\"images/EmptyButton.gif\" width=\"42\" height=\"42\" /><div></div>" );
        s.Append( "</div>" );

        // 区切り
        s.Append( "<div class=\"button\">" );
        s.Append( "<img src=\"Images/hsep.gif\">" );
        s.Append( "</div>" );

        // メール
        s.Append( "<div class=\"button\">" );
        // The mail, task, contact and note links all pass UrlDefaultParameter as p and the page
        // type value of the target list as f.
        s.Append( String.Format( "<a href=\"Inbox.aspx?p={0}&f={1}\">", UrlDefaultParameter,
            GetPageTypeValue( PageTypeEnum.PageTypeEnumUnreadInbox ) ) );
        s.Append( "<img src=\"images/EmailButton.jpg\" width=\"42\" height=\"42\" /><div>メール</div>" );
        s.Append( "</a>" );
        s.Append( "</div>" );
        // 予定
        s.Append( "<div class=\"button\">" );
        // The calendar link passes a single p value that the session encodes from the configured
        // calendar default and today's date.
        s.Append( String.Format( "<a href=\"Calendar.aspx?p={0}\">",
            _session.EncodeDateFind( ApplicationUtility.GetConfigCalendarDefault(), DateTime.Today ) ) );
        s.Append( "<img src=\"images/DiaryButton.jpg\" width=\"42\" height=\"42\" /><div>予定</div>" );
        s.Append( "</a>" );
        s.Append( "</div>" );
        // 仕事・ToDo
        s.Append( "<div class=\"button\">" );
        s.Append( String.Format( "<a href=\"Tasks.aspx?p={0}&f={1}\">", UrlDefaultParameter,
            GetPageTypeValue( PageTypeEnum.PageTypeEnumTasks ) ) );
        s.Append( "<img src=\"images/btn-todo-passive.gif\" width=\"42\" height=\"42\" /><div>仕事</div>" );
        s.Append( "</a>" );
        s.Append( "</div>" );
        // 連絡先
        s.Append( "<div class=\"button\">" );
        s.Append( String.Format( "<a href=\"Contacts.aspx?p={0}&f={1}\">", UrlDefaultParameter,
            GetPageTypeValue( PageTypeEnum.PageTypeEnumContacts ) ) );
        s.Append( "<img src=\"images/CompanyButton.jpg\" width=\"42\" height=\"42\" /><div>連絡先</div>" );
        s.Append( "</a>" );
        s.Append( "</div>" );
        // Memo
        s.Append( "<div class=\"button\">" );
        s.Append( String.Format( "<a href=\"Notes.aspx?p={0}&f={1}\">", UrlDefaultParameter,
            GetPageTypeValue( PageTypeEnum.PageTypeEnumNotes ) ) );
        s.Append( "<img src=\"images/btn-note-passive.png\" width=\"42\" height=\"42\" /><div>メモ</div>" );
        s.Append( "</a>" );
        s.Append( "</div>" );

        s.Append( "</div>" );
        s.Append( "</nav>" );
        return s.ToString();
    }

    protected string GenArchive( ContactItem item )
    {
        System.Text.StringBuilder s = new System.Text.StringBuilder();
        s.Append( "<archive>" );
        s.Append( "<div class=\"body\">" );

        // A null item yields an error message in the body and a log entry holding the session's
        // unique id, instead of a set of empty fields.
        if ( item != null ) {
            // 名前
            s.Append( "<div class=\"frow\">" );
            s.Append( "<div class=\"label\">氏名:</div>" );
            // The name is last name, a space, then first name, encoded as one string; for example
            // LastName "A" and FirstName "B" give "A B".
            s.Append( String.Format( "<div class=\"label\">{0}</div>", Server.HtmlEncode( item.LastName
                + " " + item.FirstName ) ) );
            s.Append( "</div>" );
            // 会社名
            s.Append( "<div class=\"frow\">" );
            s.Append( "<div class=\"label\">会社:</div>" );
            // Each field value goes through Server.HtmlEncode, so characters such as < and & in
            // contact data appear as text rather than as markup.
            s.Append( String.Format( "<div class=\"label\">{0}</div>", Server.HtmlEncode( item.CompanyName ) ) );
            s.Append( "</div>" );
            // 部署
            s.Append( "<div class=\"frow\">" );
            s.Append( "<div class=\"label\">部署:</div>" );
            s.Append( String.Format( "<div class=\"label\">{0}</div>", Server.HtmlEncode( item.Department ) ) );
            s.Append( "</div>" );
            // タイトル（役職）
            s.Append( "<div class=\"frow\">" );
            s.Append( "<div class=\"label\">役職:</div>" );
            s.Append( String.Format( "<div class=\"label\">{0}</div>", Server.HtmlEncode( item.Title ) ) );
            s.Append( "</div>" );
            // TEL
            s.Append( "<div class=\"frow\">" );
            s.Append( "<div class=\"label\">Tel:</div>" );
            s.Append( String.Format( "<div class=\"label\">{0}</div>", Server.HtmlEncode( item.Phone1 ) ) );
            s.Append( "</div>" );
            // E-Mail
            s.Append( "<div class=\"frow\">" );
            s.Append( "<div class=\"label\">メール:</div>" );
            s.Append( String.Format( "<div class=\"label\">{0}</div>", Server.HtmlEncode( item.EmailAddress ) ) );
            s.Append( "</div>" );
        }
        else {
            s.Append( "<div class=\"err\">連絡先情報を正しく取得できませんでした。</div>" );
            // Including the unique id ties the logged failure to the contact that was requested.
            _logger.LogError( "連絡先情報を正しく取得できませんでした。" + _session.UniqueId );
        }
        s.Append( "</div>" );
        s.Append( "</archive>" );
        return s.ToString();
    }

    protected string GenCommand()
    {
        // Builds a cmd block whose body holds no buttons.
        System.Text.StringBuilder s = new System.Text.StringBuilder();
        s.Append( "<cmd>" );
        s.Append( "<div class=\"body\">" );
        s.Append( "</div>" );
        s.Append( "</cmd>" );
        return s.ToString();
    }
}
