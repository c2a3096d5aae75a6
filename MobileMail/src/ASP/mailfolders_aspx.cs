/*
 * Builds the fixed control tree of MailFolders.aspx on top of the MailFolders code-behind and
 * serves it as an HTTP handler. On construction it records the page path. For the first instance
 * only, it also wraps the markup and code-behind paths as dependencies, and FrameworkInitialize
 * attaches them after building the tree. __BuildControlTree writes markup and controls in document
 * order, delegating the head to __BuildControlHead1 and each named slot to its Literal builder.
 * Those builders assign the protected fields declared in MailFolders, which is what lets its
 * Page_Load set their Text before the page renders.
 */
#pragma warning disable 1591

namespace ASP {
    
    
    /// <summary>
    /// mailfolders_aspx class.
    /// </summary>
    /// <remarks>
    /// Auto-generated class.
    /// </remarks>
    [global::System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
    public class mailfolders_aspx : global::MailFolders, global::System.Web.IHttpHandler {
        
        /// <summary>
        /// False until the first instance has stored the dependency list. After that, every later
        /// construction skips the setup.
        /// </summary>
        private static bool __initialized;
        
        /// <summary>
        /// Shared by all instances. It is read by FrameworkInitialize on each request and written
        /// only inside the first-construction branch.
        /// </summary>
        private static object __fileDependencies;
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public mailfolders_aspx() {
            string[] dependencies;
            // Set on every instance, before the one-time dependency block.
            this.AppRelativeVirtualPath = "~/MailFolders.aspx";
            if ((global::ASP.mailfolders_aspx.__initialized == false)) {
                // Exactly two dependencies: the page markup and its code-behind file.
                dependencies = new string[2];
                dependencies[0] = "~/MailFolders.aspx";
                dependencies[1] = "~/MailFolders.aspx.cs";
                global::ASP.mailfolders_aspx.__fileDependencies = this.GetWrappedFileDependencies(dependencies);
                global::ASP.mailfolders_aspx.__initialized = true;
            }
            // Runs on every construction. The value is in seconds, as ScriptTimeout defines.
            this.Server.ScriptTimeout = 30000000;
        }
        
        /// <summary>
        /// Creates a meta element with charset="UTF-8". The attribute is written through
        /// IAttributeAccessor because HtmlMeta has no property for it.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlMeta __BuildControl__control2() {
            global::System.Web.UI.HtmlControls.HtmlMeta @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlMeta();
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("charset", "UTF-8");
            return @__ctrl;
        }
        
        /// <summary>
        /// Viewport meta that sets the width to the device width and blocks zooming through
        /// user-scalable=no and maximum-scale=1.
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
        /// format-detection set to telephone=no, so mobile browsers leave digit runs as plain text
        /// instead of call links.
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
        /// apple-mobile-web-app-capable set to yes, which lets iOS open the page full-screen from a
        /// home-screen icon.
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
        /// Title holding a single fixed text literal, matching the title text that
        /// MailFolders.GenHeader writes.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlTitle __BuildControl__control6() {
            global::System.Web.UI.HtmlControls.HtmlTitle @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlTitle();
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("メールボックス"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Stylesheet link. rel is written as a raw attribute because HtmlLink only exposes Href,
        /// and the relative href resolves against the page URL.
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
        /// Creates the head and assigns it to Head1 before filling it, so the code-behind field and
        /// the rendered head are the same object.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlHead __BuildControlHead1() {
            global::System.Web.UI.HtmlControls.HtmlHead @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlHead("head");
            this.Head1 = @__ctrl;
            @__ctrl.ID = "Head1";
            global::System.Web.UI.HtmlControls.HtmlMeta __ctrl2;
            // Adding children in this sequence keeps the charset meta ahead of the other head
            // content in the output.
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
            // The main.js script is written as raw markup after the stylesheet link, still inside
            // the head.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n<script type=\"text/javascript\" src=\"js/main.js\"></script>\r\n"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Header slot. Each builder below follows the same steps: create the Literal, store it in
        /// its field, set its ID. Text is left for the code-behind.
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
        /// Navigator slot, which MailFolders fills with the icon bar from GenNavigator.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.Literal __BuildControlLiteralNavigator() {
            global::System.Web.UI.WebControls.Literal @__ctrl;
            @__ctrl = new global::System.Web.UI.WebControls.Literal();
            this.LiteralNavigator = @__ctrl;
            @__ctrl.ID = "LiteralNavigator";
            return @__ctrl;
        }
        
        /// <summary>
        /// Error slot. MailFolders never assigns it, so it renders empty.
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
        /// Archive slot, which receives the folder list built by GenArchive.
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
        /// Command slot. MailFolders assigns it no text.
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
        /// Footer slot, filled with the result of GenFooter(true).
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
        /// Emits the page in document order: doctype and html opening, head, then the header,
        /// navigator, error, archive, command and footer slots, each preceded by fixed markup.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void __BuildControlTree(global::ASP.mailfolders_aspx __ctrl) {
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
            // Culture is initialised before the first control is added.
            this.InitializeCulture();
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n<!DOCTYPE HTML>\r\n<html lang=\"ja\">\r\n"));
            global::System.Web.UI.HtmlControls.HtmlHead __ctrl1;
            __ctrl1 = this.__BuildControlHead1();
            @__parser.AddParsedSubObject(__ctrl1);
            // The form has an empty action, so it posts back to the current URL.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n<body>\r\n<form id=\"fm\" method=\"post\" action=\"\">\r\n<!-- ヘッダー -->\r\n"));
            global::System.Web.UI.WebControls.Literal __ctrl2;
            __ctrl2 = this.__BuildControlLiteralHeader();
            @__parser.AddParsedSubObject(__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n<!-- ナビゲーター -->\r\n"));
            global::System.Web.UI.WebControls.Literal __ctrl3;
            __ctrl3 = this.__BuildControlLiteralNavigator();
            @__parser.AddParsedSubObject(__ctrl3);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n<!-- エラー -->\r\n"));
            global::System.Web.UI.WebControls.Literal __ctrl4;
            __ctrl4 = this.__BuildControlLiteralError();
            @__parser.AddParsedSubObject(__ctrl4);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n        \r\n<!-- アーカイブ -->\r\n"));
            global::System.Web.UI.WebControls.Literal __ctrl5;
            __ctrl5 = this.__BuildControlLiteralArchive();
            @__parser.AddParsedSubObject(__ctrl5);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n<!-- コマンド -->\r\n"));
            global::System.Web.UI.WebControls.Literal __ctrl6;
            __ctrl6 = this.__BuildControlLiteralCommand();
            @__parser.AddParsedSubObject(__ctrl6);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n<!-- フッター -->\r\n"));
            global::System.Web.UI.WebControls.Literal __ctrl7;
            __ctrl7 = this.__BuildControlLiteralFooter();
            @__parser.AddParsedSubObject(__ctrl7);
            // Closing markup with the hidden fields upd (fixed at 1), cmd and hfld, followed by
            // the end tags of form, body and html.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n<input name=\"upd\" type=\"hidden\" value=\"1\" />\r\n<input name=\"cmd\" type=\"hidden\" />\r\n<input name=\"hfld\" type=\"hidden\" />\r\n</form>\r\n\r\n</body>\r\n</html>\r\n"));
        }
        
        /// <summary>
        /// The control tree is built after base initialisation, and only then are the shared
        /// dependencies added to this instance.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
            this.AddWrappedFileDependencies(global::ASP.mailfolders_aspx.__fileDependencies);
        }
        
        /// <summary>
        /// Returns a constant that is the same for every instance of this page type.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override int GetTypeHashCode() {
            return 1336064711;
        }
        
        /// <summary>
        /// Delegates to the base page, which runs Init, Load and render, including
        /// MailFolders.Page_Init and Page_Load.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override void ProcessRequest(global::System.Web.HttpContext context) {
            base.ProcessRequest(context);
        }
    }
}

#pragma warning restore 1591
