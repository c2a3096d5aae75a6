/// <summary>
/// OofState の宣言されていない型属性。
/// </summary>
public partial class OofState {
    protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
    protected global::System.Web.UI.WebControls.Literal LiteralHeader;
    protected global::System.Web.UI.WebControls.Literal LiteralNavigator;
    protected global::System.Web.UI.WebControls.Literal LiteralError;
    protected global::System.Web.UI.WebControls.Literal LiteralArchive;
    protected global::System.Web.UI.WebControls.Literal LiteralCommand;
    protected global::System.Web.UI.WebControls.Literal LiteralFooter;
}
