/// <summary>
/// Contacts の宣言されていない型属性。
/// </summary>
public partial class Contacts {
    protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
    protected global::System.Web.UI.WebControls.Literal LiteralHeader;
    protected global::System.Web.UI.WebControls.Literal LiteralNavigator;
    protected global::System.Web.UI.WebControls.Literal LiteralArchive;
    protected global::System.Web.UI.WebControls.Literal LiteralCommand;
    protected global::System.Web.UI.WebControls.Literal LiteralList;
    protected global::System.Web.UI.WebControls.Literal LiteralFooter;
}
