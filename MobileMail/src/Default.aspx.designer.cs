/// <summary>
/// Default の宣言されていない型属性。
/// </summary>
public partial class Default {
    protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
    protected global::System.Web.UI.WebControls.Literal LiteralArchive;
    protected global::System.Web.UI.WebControls.Literal LiteralCommand;
    protected global::System.Web.UI.WebControls.Literal LiteralFooter;
}
