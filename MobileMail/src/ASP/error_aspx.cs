/*
 * Builds the fixed control tree of the Error.aspx page on top of the Error code-behind class and
 * serves it as an HTTP handler. The constructor records the page path and, once per type, the
 * files the page depends on. FrameworkInitialize then builds the tree and attaches those
 * dependencies to the instance. __BuildControlTree lays out the markup in document order, calling
 * the head builder, which in turn calls the meta, title and link builders, and the five Literal
 * builders. Each Literal builder stores its control in a protected field, so the Page_Load of the
 * code-behind can fill in their Text before rendering.
 */
#pragma warning disable 1591

namespace ASP {
    
    
    /// <summary>
    /// error_aspx class.
    /// </summary>
    /// <remarks>
    /// Auto-generated class.
    /// </remarks>
    [global::System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
    public class error_aspx : global::Error, global::System.Web.IHttpHandler {
        
        /// <summary>
        /// Set by the first instance constructed, so the dependency list is built once per type and
        /// then shared by every later instance.
        /// </summary>
        private static bool __initialized;
        
        /// <summary>
        /// Holds the wrapped form of the page's dependency paths. The constructor fills it once,
        /// and FrameworkInitialize adds it to each instance.
        /// </summary>
        private static object __fileDependencies;
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public error_aspx() {
            string[] dependencies;
            // Fixes the app-relative path under which this page type is served. It is assigned on
            // every instance, ahead of the one-time dependency setup below.
            this.AppRelativeVirtualPath = "~/Error.aspx";
            if ((global::ASP.error_aspx.__initialized == false)) {
                // The page depends on two files, its markup and its code-behind, both given as
                // app-relative paths.
                dependencies = new string[2];
                dependencies[0] = "~/Error.aspx";
                dependencies[1] = "~/Error.aspx.cs";
                global::ASP.error_aspx.__fileDependencies = this.GetWrappedFileDependencies(dependencies);
                global::ASP.error_aspx.__initialized = true;
            }
            // Applied to each instance on every construction, unlike the dependency setup above.
            // ScriptTimeout is measured in seconds.
            this.Server.ScriptTimeout = 30000000;
        }
        
        /// <summary>
        /// Builds a meta element that carries charset="UTF-8". HtmlMeta has no charset property, so
        /// the attribute is set through IAttributeAccessor and renders as written.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlMeta __BuildControl__control2() {
            global::System.Web.UI.HtmlControls.HtmlMeta @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlMeta();
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("charset", "UTF-8");
            return @__ctrl;
        }
        
        /// <summary>
        /// Viewport meta. The page is laid out at device width, and user-scalable=no with
        /// maximum-scale=1 keeps the user from zooming.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlMeta __BuildControl__control3() {
            global::System.Web.UI.HtmlControls.HtmlMeta @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlMeta();
            @__ctrl.Name = "viewport";
            @__ctrl.Content = "width=device-width, user-scalable=no, initial-scale=1, maximum-scale=1";
            return @__ctrl;
        }
        
        /// <summary>
        /// format-detection with telephone=no asks mobile browsers not to turn digit sequences into
        /// call links.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlMeta __BuildControl__control4() {
            global::System.Web.UI.HtmlControls.HtmlMeta @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlMeta();
            @__ctrl.Name = "format-detection";
            @__ctrl.Content = "telephone=no";
            return @__ctrl;
        }
        
        /// <summary>
        /// apple-mobile-web-app-capable=yes lets the page run full-screen when it is opened from an
        /// iOS home-screen icon.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlMeta __BuildControl__control5() {
            global::System.Web.UI.HtmlControls.HtmlMeta @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlMeta();
            @__ctrl.Name = "apple-mobile-web-app-capable";
            @__ctrl.Content = "yes";
            return @__ctrl;
        }
        
        /// <summary>
        /// Title element whose only child is a fixed text literal. It is the same text the
        /// code-behind writes into its header.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlTitle __BuildControl__control6() {
            global::System.Web.UI.HtmlControls.HtmlTitle @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlTitle();
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("エラー"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Stylesheet link. HtmlLink exposes Href but not rel, so rel goes through
        /// IAttributeAccessor. The relative href resolves against the page URL.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlLink __BuildControl__control7() {
            global::System.Web.UI.HtmlControls.HtmlLink @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlLink();
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("rel", "stylesheet");
            @__ctrl.Href = "css/base.css";
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the head element and stores it in Head1 before adding any children, so the field
        /// refers to the same control that renders.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlHead __BuildControlHead1() {
            global::System.Web.UI.HtmlControls.HtmlHead @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlHead("head");
            this.Head1 = @__ctrl;
            @__ctrl.ID = "Head1";
            global::System.Web.UI.HtmlControls.HtmlMeta __ctrl2;
            // Children are added in the order they render: the charset meta first, then viewport,
            // format-detection, the web-app meta, the title and the stylesheet.
            @__ctrl2 = this.__BuildControl__control2();
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(@__ctrl2);
            global::System.Web.UI.HtmlControls.HtmlMeta __ctrl3;
            @__ctrl3 = this.__BuildControl__control3();
            @__parser.AddParsedSubObject(@__ctrl3);
            global::System.Web.UI.HtmlControls.HtmlMeta __ctrl4;
            @__ctrl4 = this.__BuildControl__control4();
            @__parser.AddParsedSubObject(@__ctrl4);
            global::System.Web.UI.HtmlControls.HtmlMeta __ctrl5;
            @__ctrl5 = this.__BuildControl__control5();
            @__parser.AddParsedSubObject(@__ctrl5);
            global::System.Web.UI.HtmlControls.HtmlTitle __ctrl6;
            @__ctrl6 = this.__BuildControl__control6();
            @__parser.AddParsedSubObject(@__ctrl6);
            global::System.Web.UI.HtmlControls.HtmlLink __ctrl7;
            @__ctrl7 = this.__BuildControl__control7();
            @__parser.AddParsedSubObject(@__ctrl7);
            // The script tag is plain markup rather than a control, and it is emitted inside the
            // head after the stylesheet link.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n<script type=\"text/javascript\" src=\"js/main.js\"></script>\r\n"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Each Literal builder creates the control, assigns it to the matching protected field and
        /// sets its ID. Its Text stays empty unless the code-behind sets it. On this page,
        /// Page_Load fills LiteralHeader, LiteralArchive and LiteralFooter, so LiteralError and
        /// LiteralCommand render nothing.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.Literal __BuildControlLiteralError() {
            global::System.Web.UI.WebControls.Literal @__ctrl;
            @__ctrl = new global::System.Web.UI.WebControls.Literal();
            this.LiteralError = @__ctrl;
            @__ctrl.ID = "LiteralError";
            return @__ctrl;
        }
        
        /// <summary>
        /// Header slot, filled by GenHeader during Page_Load.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.Literal __BuildControlLiteralHeader() {
            global::System.Web.UI.WebControls.Literal @__ctrl;
            @__ctrl = new global::System.Web.UI.WebControls.Literal();
            this.LiteralHeader = @__ctrl;
            @__ctrl.ID = "LiteralHeader";
            return @__ctrl;
        }
        
        /// <summary>
        /// Slot for the message block that GenArchive builds from the code query value.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.Literal __BuildControlLiteralArchive() {
            global::System.Web.UI.WebControls.Literal @__ctrl;
            @__ctrl = new global::System.Web.UI.WebControls.Literal();
            this.LiteralArchive = @__ctrl;
            @__ctrl.ID = "LiteralArchive";
            return @__ctrl;
        }
        
        /// <summary>
        /// Command slot. Page_Load assigns it no text.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.Literal __BuildControlLiteralCommand() {
            global::System.Web.UI.WebControls.Literal @__ctrl;
            @__ctrl = new global::System.Web.UI.WebControls.Literal();
            this.LiteralCommand = @__ctrl;
            @__ctrl.ID = "LiteralCommand";
            return @__ctrl;
        }
        
        /// <summary>
        /// Footer slot, filled with the result of GenFooter(false).
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.Literal __BuildControlLiteralFooter() {
            global::System.Web.UI.WebControls.Literal @__ctrl;
            @__ctrl = new global::System.Web.UI.WebControls.Literal();
            this.LiteralFooter = @__ctrl;
            @__ctrl.ID = "LiteralFooter";
            return @__ctrl;
        }
        
        /// <summary>
        /// Adds markup literals and controls to the page in document order. Where each
        /// AddParsedSubObject call sits decides where that control's output appears in the
        /// response.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void __BuildControlTree(global::ASP.error_aspx __ctrl) {
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
            // InitializeCulture runs before any control is created or added.
            this.InitializeCulture();
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n<!DOCTYPE HTML>\r\n<html lang=\"ja\">\r\n"));
            global::System.Web.UI.HtmlControls.HtmlHead __ctrl1;
            __ctrl1 = this.__BuildControlHead1();
            @__parser.AddParsedSubObject(__ctrl1);
            // The form posts back to the same URL, since its action is empty.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n<body>\r\n    <form id=\"fm\" method=\"post\" action=\"\">\r\n                \r\n        <!-- エラー -->\r\n            "));
            global::System.Web.UI.WebControls.Literal __ctrl2;
            __ctrl2 = this.__BuildControlLiteralError();
            @__parser.AddParsedSubObject(__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n        <!-- ヘッダー -->\r\n            "));
            global::System.Web.UI.WebControls.Literal __ctrl3;
            __ctrl3 = this.__BuildControlLiteralHeader();
            @__parser.AddParsedSubObject(__ctrl3);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n        \r\n        <!-- アーカイブ -->\r\n        "));
            global::System.Web.UI.WebControls.Literal __ctrl4;
            __ctrl4 = this.__BuildControlLiteralArchive();
            @__parser.AddParsedSubObject(__ctrl4);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n        <!-- コマンド -->\r\n        "));
            global::System.Web.UI.WebControls.Literal __ctrl5;
            __ctrl5 = this.__BuildControlLiteralCommand();
            @__parser.AddParsedSubObject(__ctrl5);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n        <!-- フッター -->\r\n        "));
            global::System.Web.UI.WebControls.Literal __ctrl6;
            __ctrl6 = this.__BuildControlLiteralFooter();
            @__parser.AddParsedSubObject(__ctrl6);
            // Hidden fields close the form: upd always carries 1, while cmd and fld start out
            // empty.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n        \r\n        <input name=\"upd\" type=\"hidden\" value=\"1\" />\r\n        <input name=\"cmd\" type=\"hidden\" />\r\n        <input name=\"fld\" type=\"hidden\" />\r\n\r\n    </form>\r\n</body>\r\n</html>"));
        }
        
        /// <summary>
        /// Base setup runs first, then the control tree is built, then the dependencies computed
        /// once per type are attached to this instance.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
            this.AddWrappedFileDependencies(global::ASP.error_aspx.__fileDependencies);
        }
        
        /// <summary>
        /// Returns a constant, so every instance of this page type reports the same value.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override int GetTypeHashCode() {
            return 189924160;
        }
        
        /// <summary>
        /// Hands the request to the base page, which runs the page lifecycle, including the
        /// code-behind's Page_Load, and renders the tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override void ProcessRequest(global::System.Web.HttpContext context) {
            base.ProcessRequest(context);
        }
    }
}

#pragma warning restore 1591
