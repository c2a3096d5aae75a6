using System;
using System.Linq;
using System.Web;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;
using System.Web.Security;

using ZenreTix.MobileMail;

public partial class FindUser : PageBaseP
{
    #region < 定義 >

    // ページング
    protected const int _pageSize = 15;

    // 携帯電話送信先URI
    protected const String _uriKeitaiPhone = "tel:{0}";

    #endregion


    #region < ハンドラ >

    /// <summary>
    /// ページインスタンスの構築と処理を行います
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void Page_Init(Object sender, EventArgs e)
    {
        // 親クラスのPage_Initを呼び出します
        base.Page_Init(sender, e);

        // アカウント情報を初期化
        InitAccountInfo();

        // サービスを初期化
        InitService(_session);

        if (Request.Form["upd"] != null)
        {
            switch (_session.PageType)
            {
                // ダイアル
                case PageTypeEnum.FindDial:

                    if (Request.Form["cmd"] != null)
                    {
                        switch (Request.Form["cmd"])
                        {
                            case "callbegin":
                                {
                                    StartTaiki(Request.QueryString["p"]);
                                }
                                break;

                            case "tel":
                                {
                                    String addr = _srv.SearchTelephoneNumber(_session.FindDialValue);
                                    Response.Redirect(String.Format(_uriKeitaiPhone, addr));
                                }
                                break;
                        }
                    }
                    break;

            }
        }

        // ユーザー情報取得
        String userName = _session.AccountName;
        if (AccountManager.IsIntraAccount(userName))
        {
            userName = AccountManager.GetInnerIntranetAccountName(userName);
        }

        // 他ユーザー未設定
        if (_session.OtherUserName == String.Empty)
        {
            // 他ユーザー自身を設定(FBからのアクセスを想定)
            _session.OtherUserName = userName;
        }
    }

    /// <summary>
    /// ページインスタンスの読み込みと処理を行います。
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void Page_Load(object sender, EventArgs e)
    {
        // 件数初期化(要求ごとの値)
        Context.Items["Count"] = 0;
        Context.Items["ArchiveP"] = "";
        Context.Items["ArchiveSearch"] = "";

        // 読み込み情報
        Int32 startRecord = _session.PageNo * _pageSize;

        // 内線リスト
        if (_session.PageType == PageTypeEnum.FindDial)
        {
            Context.Items["ArchiveSearch"] = _session.FindDialValue;
            if(_session.ViewCarrier > 0)
            {
                Context.Items["ArchiveP"] = "c=" + _session.ViewCarrier.ToString();
            }

            Int32 retCount = 0;
            _session.DialItems = _srv.GetDialList(_session.FindDialValue,
                                                    ApplicationUtility.GetConfigFindUserType(),
                                                  startRecord,
                                                  _pageSize,
                                                  ref retCount);
            Context.Items["Count"] = retCount;
        }

        // ユーザーリスト
        if (_session.PageType == PageTypeEnum.Directory)
        {
            Context.Items["ArchiveSearch"] = _session.SearchDirVal;

            Int32 retCount = 0;
            _session.CompanyItems = _srv.GetCompanyList(_session.SearchDirVal,
                                                        startRecord,
                                                        _pageSize,
                                                        ref retCount);
            Context.Items["Count"] = retCount;
        }

        // ページ数取得
        Int32 pageMax = SetAllPageNo();

        // 画面初期化
        LiteralHeader.Text = GenHeader();
        LiteralNavigator.Text = GenNavigator(_session.PageNo + 1, pageMax);
        LiteralArchive.Text = GenArchive();
        LiteralCommand.Text = GenCommand();
        LiteralFooter.Text = base.GenFooter(true);
    }

    #endregion


    #region < 表示ロジック >

    /// <summary>
    /// 画面ヘッダーを作ります
    /// </summary>
    /// <returns></returns>
    protected String GenHeader()
    {
        StringBuilder html = new StringBuilder();
        html.Append(@"<header>");
        html.Append(@"<div class=""body"">");
        html.Append(@"<div class=""title"">ユーザー選択</div>");
        html.Append(@"</div>");
        html.Append(@"</header>");
        return html.ToString();
    }


    /// <summary>
    /// 切替画面ナビゲータを作ります
    /// </summary>
    /// <param name="currentPage"></param>
    /// <param name="maxpage"></param>
    /// <returns></returns>
    protected String GenNavigator(Int32 currentPage, Int32 maxpage)
    {
        StringBuilder html = new StringBuilder();

        html.Append(@"<nav>");

        if (maxpage > 1)
        {
            html.Append(@"<div class=""body"">");

            // 10ページ単位で処理
            Int32 start = (currentPage - 1) / 10 * 10 + 1;
            Int32 end = (currentPage - 1) / 10 * 10 + 10;
            if (end > maxpage)
            {
                end = maxpage;
            }

            html.Append("<p>&nbsp;&nbsp;");

            // 前へ
            if (start > 10)
            {
                html.Append(String.Format(@"<strong class=""hand"" onclick=""callOLocat('{0}&pg={1}');"">←</strong>&nbsp;",
                                           GetScriptPageParameter(), (start - 10)));
            }

            // ページ番号
            for (Int32 i = start; i <= end; i++)
            {
                if (i == currentPage)
                {
                    html.Append(String.Format("{0}&nbsp;", i));
                }
                else
                {
                    html.Append(String.Format(@"<strong class=""hand"" onclick=""callOLocat('{0}&pg={1}');"">{2}</strong>&nbsp;",
                                            GetScriptPageParameter(), i-1, i));
                }
            }

            // 次へ
            if (end < maxpage)
            {
                html.Append(String.Format(@"<strong class=""hand"" onclick=""callOLocat('{0}&pg={1}');"">→</strong>&nbsp;",
                                           GetScriptPageParameter(), end));
            }

            if (_session.PageNo == 0)
            {
                html.Append("＜＜前へ");
            }
            else
            {
                html.Append(String.Format(@"<strong class=""hand"" onclick=""callOLocat('{0}&pg=-1');"">＜＜前へ</strong>&nbsp;",
                                          GetScriptPageParameter()));
            }

            html.Append("&nbsp;");

            if (_session.PageNo < (maxpage - 1))
            {
                html.Append(String.Format(@"<strong class=""hand"" onclick=""callOLocat('{0}&pg=1');"">次へ＞＞</strong>&nbsp;",
                                            GetScriptPageParameter()));
            }
            else
            {
                html.Append(@"次へ＞＞");
            }
            html.Append("&nbsp;&nbsp;");
            html.Append("</p>");

            html.Append(@"</div>");
        }

        html.Append(@"<div class=""body"">");

        String dialClass;
        String directoryClass;
        if (_session.ViewCarrier > 0)
        {
            dialClass = @"""hwfc dialw sbox l1""";
            directoryClass = @"""hwfc sbox l1""";
        }
        else
        {
            dialClass = @"""hwfc dialwd sbox l1""";
            directoryClass = @"""hwfc sbox l1""";
        }

        html.Append(@"<div class=""middle"">");
        html.Append(String.Format(@"<div class={0} onclick=""callOLocat('FindUser.aspx?p={1}&f={2}');"">携帯</div>",
                                    dialClass,
                                    _session.EncodeDefaultParameter(PageTypeEnum.FindDial),
                                    GetPageTypeValue(PageTypeEnum.FindDial)));
        html.Append(String.Format(@"<div class={0} onclick=""callOLocat('FindUser.aspx?p={1}&f={2}');"">システム情報</div>",
                                    directoryClass,
                                    _session.EncodeDefaultParameter(PageTypeEnum.Directory),
                                    GetPageTypeValue(PageTypeEnum.Directory)));
        html.Append(@"</div>");

        html.Append(@"</div>");

        html.Append(@"</nav>");
        return html.ToString();
    }


    /// <summary>
    /// アーカイブを作ります
    /// </summary>
    /// <returns></returns>
    protected String GenArchive()
    {
        StringBuilder html = new StringBuilder();
        html.Append(@"<list>");

        switch (_session.PageType)
        {
            // 内線
            case PageTypeEnum.FindDial:
                {
                    UserDialItem[] list = _session.DialItems;
                    if (list == null)
                    {
                        html.Append(@"<div class=""err"">ユーザー情報を正しく取得できませんでした。</div>");
                    }
                    else if (list.Length == 0)
                    {
                        html.Append(@"<div class=""nodata"">対象ユーザーは存在しませんでした。</div>");
                    }
                    else
                    {
                        Int32 k = _session.PageNo * _pageSize;
                        foreach (UserDialItem item in list)
                        {
                            html.Append(@"<div class=""body"">");
                            html.Append(String.Format(@"<div class=""dial l1"">{0}</div>", k + 1));
                            html.Append(String.Format(@"<div class=""main l1"">{0}</div>", Server.HtmlEncode(item.FullName)));

                            if (_session.ViewCarrier > 0)
                            {
                                html.Append(String.Format(@"<div class=""dialw hand l1"" onclick=""location.href='FindUser.aspx?p={0}&c=1';"">HWFC番号</div>",
                                                _session.EncodePropertiesId(item.UserName)));
                            }
                            else
                            {
                                html.Append(String.Format(@"<div class=""dialwd hand l1"" onclick=""location.href='FindUser.aspx?p={0}';"">携帯番号</div>",
                                                _session.EncodePropertiesId(item.UserName)));
                            }
                            html.Append(@"<div class=""navi l1"">&gt;</div>");
                            html.Append(@"</div>");
                            k++;
                        }
                    }
                }
                break;

            // ユーザーリスト
            case PageTypeEnum.Directory:
                {
                    CompanyListItem[] list = _session.CompanyItems;
                    if (list == null)
                    {
                        html.Append(@"<div class=""err"">ユーザー情報を正しく取得できませんでした。</div>");
                    }
                    else if (list.Length == 0)
                    {
                        html.Append(@"<div class=""nodata"">対象ユーザーは存在しませんでした。</div>");
                    }
                    else
                    {
                        Int32 k = _session.PageNo * _pageSize;
                        foreach (CompanyListItem item in list)
                        {
                            html.Append(@"<div class=""body"">");
                            html.Append(String.Format(@"<a href=""FindUser.aspx?p={0}"">", _session.EncodePropertiesId(item.UserName)));
                            html.Append(String.Format(@"<div class=""main l1"">{0}</div>", Server.HtmlEncode(item.FullName)));
                            html.Append(@"<div class=""navi l1"">&gt;</div>");                            
                            html.Append(@"</a>");
                            html.Append(@"</div>");
                            k++;
                        }
                    }
                }
                break;
        }

        html.Append(@"</list>");
        return html.ToString();
    }

    /// <summary>
    /// コマンドを作ります
    /// </summary>
    /// <returns></returns>
    protected String GenCommand()
    {
        StringBuilder html = new StringBuilder();
        html.Append(@"<div class=""seach"">");

        switch (_session.PageType)
        {
            // 内線
            case PageTypeEnum.FindDial:
                html.Append(String.Format(@"<input type=""text"" id=""q"" name=""q"" class=""seachword"" value=""{0}"">",
                                            Server.HtmlEncode(_session.FindDialValue)));
                break;

            // ユーザーリスト
            case PageTypeEnum.Directory:
                html.Append(String.Format(@"<input type=""text"" id=""q"" name=""q"" class=""seachword"" value=""{0}"">",
                                            Server.HtmlEncode(_session.SearchDirVal)));
                break;
        }

        html.Append(@"<input type=""submit"" value=""検索"" onclick=""form.cmd.value = 'search'"" class=""bounds btn seachbtn"">");
        html.Append(@"</div>");
        return html.ToString();
    }

    private String GetScriptPageParameter()
    {
        return HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(Request.QueryString["p"]));
    }

    #endregion
}
