/*
 * Shows an edit form for one task, chosen by the unique id in the session, and saves the posted
 * changes back through the service. Page_Init follows the same order as Contact: base setup,
 * account info, a redirect to the task list when no id is present, then service initialization.
 * Each load fetches the task first. On a postback whose cmd is CMD_SAVE, saveItem validates the
 * form and either redirects away or leaves a message in LiteralError. Otherwise, or after a failed
 * save, the form is drawn again from the task object.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml;
using ZenreTix.MobileMail;

/// <summary>
/// 仕事情報編集ページ。
/// </summary>
public partial class EditTask : PageBaseS
{

    protected void Page_Init( Object sender, EventArgs e )
    {
        base.Page_Init( sender, e );

        InitAccountInfo();

        // Without an id there is no task to edit, so the request goes to Tasks.aspx and ends
        // before InitService.
        if ( _session.UniqueId == String.Empty ) {
            Response.Redirect( GenerateAbsoluteUrl("Tasks.aspx") + "?p=" + UrlDefaultParameter );
        }

        InitService( _session );
    }

    protected void Page_Load( Object sender, EventArgs e )
    {
        //  編集対象を取得
        TaskItem task = _srv.GetTask( _session.UniqueId );

        //  仕事情報保存ボタンがクリックされたとき
        if ( IsPosted() ) {
            // The hidden "cmd" field is filled by the save link in GenCommand, which passes CMD_SAVE; any
            // other value only redraws the form.
            int cmd = GetFormInt( "cmd" );

            // saveItem ends the request with a redirect when the save succeeds or throws. It
            // returns normally only after setting an error message, so the rendering below runs
            // with that message shown.
            if ( cmd == CMD_SAVE ) {
                saveItem( task );
            }
        }
        
        LiteralHeader.Text = GenHeader();
        // GenArchive receives the same object saveItem modified, so after a failed UpdateTask the
        // form shows the posted values; after a parse or range error nothing has been copied into
        // it yet.
        LiteralArchive.Text = GenArchive( task );
        LiteralCommand.Text = GenCommand();
        LiteralFooter.Text = GenFooter( false );
    }

    protected void Page_Unload( Object sender, EventArgs e )
    {
        _srv = null;
    }
    
   /// <summary>
    /// 編集中の仕事情報を保存する。
    /// </summary>
    /// <param name="item">対象仕事情報。</param>
    protected void saveItem( TaskItem item )
    {
        // Any exception from the form readers or UpdateTask is logged and sends the user to
        // Error.aspx with code 2. The success redirect sits after this block, so the
        // request-ending exception Response.Redirect raises is not caught and logged here.
        try {
            if ( null != item ) {
                //  リクエストデータ
                string progressStr = GetFormString( "TextProgress" );
                double progress;

                //  達成率
                if ( Double.TryParse( progressStr, out progress ) == false ) {
                    LiteralError.Text ="<div class=\"errmsg\">達成率に正しい数値を入力してください。</div>";
                    return;
                }
                // Progress is entered as a percentage and accepted from 0 to 100 inclusive; 150 or
                // -1 set the range message and return before the task is touched.
                if ( progress < 0.0 || progress > 100.0 ) {
                    LiteralError.Text ="<div class=\"errmsg\">達成率には 0 ～ 100 の間で指定してください。</div>";
                    return;
                }
                // The task stores progress as a fraction: an entry of 50 is stored as 0.5.
                item.Progress = progress / 100.0;
                // DDState is the select built by GenProgressList, whose options post the values 0
                // to 4.
                item.Status = GetFormInt( "DDState" );
                item.Description = GetFormString( "TextDesc" );
                item.Subject = GetFormString( "TextSubject" );

                // A false result returns with a message instead of redirecting, so the user stays
                // on the form with the entered values.
                if ( _srv.UpdateTask( item ) == false ) {
                    LiteralError.Text = "<div class=\"err\">仕事の保存に失敗しました。</div>";
                    return;
                }
            }
            else {
                LiteralError.Text = "<div class=\"err\">編集中の仕事情報をｻｰﾊﾞｰから取得できませんでした。保存に失敗しました。</div>";
                return;
            }
        }
        catch ( Exception ex ) {
                // エラーログ
                _logger.LogError( ex );
                // エラーページへ
                Response.Redirect( ( GenerateAbsoluteUrl ( "Error.aspx" ) + "?p=" + UrlDefaultParameter + "&code=2" ) );
        }

        // 情報表示画面へ
        Response.Redirect( GenerateAbsoluteUrl("Task.aspx") + "?p=" + UrlFullParameter );
    }

    protected string GenHeader()
    {
        System.Text.StringBuilder s = new System.Text.StringBuilder();
        s.Append( "<header>" );
        s.Append( "<div class=\"body\">" );
        s.Append( "<div class=\"title\">仕事編集</div>" );
        s.Append( "</div>" );
        s.Append( "</header>" );
        return s.ToString();
    }

    protected string GenArchive( TaskItem item )
    {
        System.Text.StringBuilder s = new System.Text.StringBuilder();
        s.Append( "<archive>" );
        s.Append( "<div class=\"body\">" );

        if ( item == null ) {
            s.Append( "<div class=\"err\">仕事情報を取得できませんでした。</div>" );
        }
        else {
            // 件名
            s.Append( "<div class=\"row\">" );
            s.Append( "<div class=\"datap\"><div>件名:</div>" );
            // Subject and description are HTML-encoded before going into the value attribute and
            // the textarea, so quotes and angle brackets in them do not break the form markup.
            s.Append( String.Format( "<input type=\"text\" name=\"TextSubject\" value=\"{0}\" class=\"vp\">",
                Server.HtmlEncode( item.Subject ) ) );
            s.Append( "</div>" );
            s.Append( "</div>" );

            // 状況
            s.Append( "<div class=\"rowl\">進捗状況:</div>" );
            s.Append( "<div class=\"row\">" );
            s.Append( "<div class=\"datap\">" );
            s.Append( GenProgressList( item.Status ) );
            s.Append( "</div>" );
            s.Append( "</div>" );

            // 達成率
            s.Append( "<div class=\"row\">" );
            s.Append( "<div class=\"datap\"><div>達成率:</div>" );
            // Shows the stored fraction as a percentage, e.g. 0.25 as 25, which is the scale
            // saveItem's range check expects.
            s.Append( String.Format( "<input type=\"text\" name=\"TextProgress\" value=\"{0}\" class=\"vn\" onchange=\"onTaskProgChanged()\">&nbsp;%",
                 ( item.Progress * 100.0 ) ) );
            s.Append( "</div>" );
            s.Append( "</div>" );

            // 内容
            s.Append( "<div class=\"row\">" );
            s.Append( "<textarea name=\"TextDesc\" rows=\"6\" class=\"vp\">" );
            s.Append( Server.HtmlEncode( item.Description ) );
            s.Append( "</textarea>" );
            s.Append( "</div>" );
        }

        s.Append( "</div>" );
        s.Append( "</archive>" );
        return s.ToString();
    }

    protected string GenCommand()
    {
        System.Text.StringBuilder s = new System.Text.StringBuilder();
        s.Append( "<cmd>" );
        s.Append( "<div class=\"body\">" );
        s.Append( "<div class=\"button\">" );
        s.Append( "<div class=\"buttonCmd\">" );
        // The save link hands onAct this page's URL with the current query string plus CMD_SAVE,
        // the value Page_Load compares with the cmd field.
        s.Append( String.Format( "<p class=\"btn\"><a href=\"javascript:onAct('EditTask.aspx{0}',{1})\">保存</a></p>",
            GetQueryParamString(), CMD_SAVE ) );
        s.Append( "</div>" );
        s.Append( "</div>" );
        s.Append( "<div class=\"sep\">" );
        s.Append( "</div>" );
        s.Append( "<div class=\"button\">" );
        s.Append( "<div class=\"buttonCmd\">" );
        s.Append( "<p class=\"btn\">" );
        // Cancel only navigates to Task.aspx, so nothing on the form is saved.
        s.Append( String.Format( "<a href=\"Task.aspx?p={0}\">", UrlFullParameter ) );
        s.Append( "キャンセル</a></p>" );
        s.Append( "</div>" );
        s.Append( "</div>" );
        s.Append( "</div>" );
        s.Append( "</cmd>" );
        return s.ToString();
    }

    protected string GenProgressList( int status )
    {
        System.Text.StringBuilder s = new System.Text.StringBuilder();

        s.Append( "<select name=\"DDState\" class=\"vp\" onchange=\"onTaskStatusSelected()\">" );
        // An option is marked selected only when its value equals the task's status; a status
        // outside 0 to 4 leaves no option marked.
        s.Append( String.Format( "<option value=\"0\"{0}>未開始</option>", status == 0 ? " selected" : "" ) );
        s.Append( String.Format( "<option value=\"1\"{0}>作業中</option>", status == 1 ? " selected" : "" ) );
        s.Append( String.Format( "<option value=\"2\"{0}>終了</option>", status == 2 ? " selected" : "" ) );
        s.Append( String.Format( "<option value=\"3\"{0}>待機中</option>", status == 3 ? " selected" : "" ) );
        s.Append( String.Format( "<option value=\"4\"{0}>延期</option>", status == 4 ? " selected" : "" ) );
        s.Append( "</select>" );


        return s.ToString();
    }
}
