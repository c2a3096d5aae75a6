/*
 * Builds the server control tree for ~/Message.aspx on top of the Message base class and serves it
 * as an HTTP handler. When FrameworkInitialize runs, __BuildControlTree adds static HTML text and
 * controls in the order they render. First comes a head that __BuildControlHead1 fills from small
 * builders for meta tags, the title and the stylesheet. Then comes a post form holding five empty
 * Literal controls separated by HTML comments. Each Literal builder also stores its control in the
 * inherited field of the same name, so code in Message can reach it by name. The constructor
 * records the page path and, through a static flag, builds the file dependency list only once;
 * FrameworkInitialize then attaches that list to each instance.
 */
namespace ASP {
    
    
    /// <summary>
    /// message_aspx class.
    /// </summary>
    /// <remarks>
    /// Auto-generated class.
    /// </remarks>
    [global::System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
    public class message_aspx : global::Message, global::System.Web.IHttpHandler {
        
        /// <summary>
        /// __BuildControl__control2 building method.
        /// </summary>
        /// <remarks>
        /// Auto-generated method.
        /// </remarks>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlMeta __BuildControl__control2() {
            global::System.Web.UI.HtmlControls.HtmlMeta __ctrl;
            // HtmlMeta has no property for the charset attribute, so the attribute is written
            // through IAttributeAccessor and renders as a plain charset meta tag.
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlMeta();
            
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("charset", "UTF-8");
            
            return __ctrl;
        }
        
        /// <summary>
        /// __BuildControl__control3 building method.
        /// </summary>
        /// <remarks>
        /// Auto-generated method.
        /// </remarks>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlMeta __BuildControl__control3() {
            global::System.Web.UI.HtmlControls.HtmlMeta __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlMeta();
            // The viewport tag makes the layout width follow the device width; user-scalable=no
            // together with maximum-scale=1 keeps the zoom fixed at 1.
            __ctrl.Name = "viewport";
            
            __ctrl.Content = "width=device-width, user-scalable=no, initial-scale=1, maximum-scale=1";
            
            return __ctrl;
        }
        
        /// <summary>
        /// __BuildControl__control4 building method.
        /// </summary>
        /// <remarks>
        /// Auto-generated method.
        /// </remarks>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlMeta __BuildControl__control4() {
            global::System.Web.UI.HtmlControls.HtmlMeta __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlMeta();
            __ctrl.Name = "format-detection";
            
            // telephone=no asks mobile browsers that honour format-detection not to turn digit
            // runs in the text into phone links.
            __ctrl.Content = "telephone=no";
            
            return __ctrl;
        }
        
        /// <summary>
        /// __BuildControl__control5 building method.
        /// </summary>
        /// <remarks>
        /// Auto-generated method.
        /// </remarks>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlMeta __BuildControl__control5() {
            global::System.Web.UI.HtmlControls.HtmlMeta __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlMeta();
            __ctrl.Name = "apple-mobile-web-app-capable";
            
            // Browsers that know this name may run the page without their own toolbars when it is
            // started from the home screen.
            __ctrl.Content = "yes";
            
            return __ctrl;
        }
        
        /// <summary>
        /// __BuildControl__control6 building method.
        /// </summary>
        /// <remarks>
        /// Auto-generated method.
        /// </remarks>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlTitle __BuildControl__control6() {
            global::System.Web.UI.HtmlControls.HtmlTitle __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlTitle();
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            
            // The title text is the title's only child, a LiteralControl, and HtmlTitle renders
            // its children between the title tags.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("メール"));
            
            return __ctrl;
        }
        
        /// <summary>
        /// __BuildControl__control7 building method.
        /// </summary>
        /// <remarks>
        /// Auto-generated method.
        /// </remarks>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlLink __BuildControl__control7() {
            global::System.Web.UI.HtmlControls.HtmlLink __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlLink();
            
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("rel", "stylesheet");
            
            // rel is written as a raw attribute while Href uses the property; the path is
            // relative, not app-rooted with ~/.
            __ctrl.Href = "css/base.css";
            
            return __ctrl;
        }
        
        /// <summary>
        /// __BuildControlHead1 building method.
        /// </summary>
        /// <remarks>
        /// Auto-generated method.
        /// </remarks>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlHead __BuildControlHead1() {
            global::System.Web.UI.HtmlControls.HtmlHead __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlHead("head");
            
            // The head is stored in the inherited Head1 field as soon as it exists; the ID set
            // next also makes it findable by the name Head1.
            this.Head1 = __ctrl;
            
            __ctrl.ID = "Head1";
            System.Web.UI.HtmlControls.HtmlMeta __ctrl2 = this.__BuildControl__control2();
            // Children are added in render order: the charset meta first, so it comes early in the
            // head, then the other meta tags, the title, the stylesheet and the script.
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(__ctrl2);
            System.Web.UI.HtmlControls.HtmlMeta __ctrl3 = this.__BuildControl__control3();
            __parser.AddParsedSubObject(__ctrl3);
            System.Web.UI.HtmlControls.HtmlMeta __ctrl4 = this.__BuildControl__control4();
            __parser.AddParsedSubObject(__ctrl4);
            System.Web.UI.HtmlControls.HtmlMeta __ctrl5 = this.__BuildControl__control5();
            __parser.AddParsedSubObject(__ctrl5);
            System.Web.UI.HtmlControls.HtmlTitle __ctrl6 = this.__BuildControl__control6();
            __parser.AddParsedSubObject(__ctrl6);
            System.Web.UI.HtmlControls.HtmlLink __ctrl7 = this.__BuildControl__control7();
            __parser.AddParsedSubObject(__ctrl7);
            // The script include is plain text, not a control, so it renders exactly as written
            // after the stylesheet link.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n<script type=\"text/javascript\" src=\"js/main.js\"></script>\r\n"));
            return __ctrl;
        }
        
        /// <summary>
        /// __BuildControlLiteralHeader building method.
        /// </summary>
        /// <remarks>
        /// Auto-generated method.
        /// </remarks>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.Literal __BuildControlLiteralHeader() {
            global::System.Web.UI.WebControls.Literal __ctrl;
            __ctrl = new global::System.Web.UI.WebControls.Literal();
            
            // This and the other four Literal builders follow one pattern: an empty Literal,
            // stored in the inherited field and given the same ID; it renders nothing until its
            // Text is set.
            this.LiteralHeader = __ctrl;
            
            __ctrl.ID = "LiteralHeader";
            return __ctrl;
        }
        
        /// <summary>
        /// __BuildControlLiteralNavi building method.
        /// </summary>
        /// <remarks>
        /// Auto-generated method.
        /// </remarks>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.Literal __BuildControlLiteralNavi() {
            global::System.Web.UI.WebControls.Literal __ctrl;
            __ctrl = new global::System.Web.UI.WebControls.Literal();
            
            this.LiteralNavi = __ctrl;
            
            __ctrl.ID = "LiteralNavi";
            return __ctrl;
        }
        
        /// <summary>
        /// __BuildControlLiteralArchive building method.
        /// </summary>
        /// <remarks>
        /// Auto-generated method.
        /// </remarks>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.Literal __BuildControlLiteralArchive() {
            global::System.Web.UI.WebControls.Literal __ctrl;
            __ctrl = new global::System.Web.UI.WebControls.Literal();
            
            this.LiteralArchive = __ctrl;
            
            __ctrl.ID = "LiteralArchive";
            return __ctrl;
        }
        
        /// <summary>
        /// __BuildControlLiteralCommand building method.
        /// </summary>
        /// <remarks>
        /// Auto-generated method.
        /// </remarks>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.Literal __BuildControlLiteralCommand() {
            global::System.Web.UI.WebControls.Literal __ctrl;
            __ctrl = new global::System.Web.UI.WebControls.Literal();
            
            this.LiteralCommand = __ctrl;
            
            __ctrl.ID = "LiteralCommand";
            return __ctrl;
        }
        
        /// <summary>
        /// __BuildControlLiteralFooter building method.
        /// </summary>
        /// <remarks>
        /// Auto-generated method.
        /// </remarks>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.Literal __BuildControlLiteralFooter() {
            global::System.Web.UI.WebControls.Literal __ctrl;
            __ctrl = new global::System.Web.UI.WebControls.Literal();
            
            this.LiteralFooter = __ctrl;
            
            __ctrl.ID = "LiteralFooter";
            return __ctrl;
        }
        
        /// <summary>
        /// __BuildControlTree building method.
        /// </summary>
        /// <remarks>
        /// Auto-generated method.
        /// </remarks>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void __BuildControlTree(message_aspx __ctrl) {
            // Called before any control is added, so culture settings are in place while the tree
            // is built.
            this.InitializeCulture();
            // __ctrl is this page itself (FrameworkInitialize passes this), so each object added
            // here becomes a top-level child and renders in the order it was added.
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            // The doctype and the opening html tag with lang="ja" are literal text, not controls.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n<!DOCTYPE HTML>\r\n<html lang=\"ja\">\r\n"));
            System.Web.UI.HtmlControls.HtmlHead __ctrl1 = this.__BuildControlHead1();
            __parser.AddParsedSubObject(__ctrl1);
            // The form is literal HTML, not a server-side HtmlForm; its empty action makes the
            // browser post back to the page's own URL.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n<body>\r\n<form id=\"fm\" method=\"post\" action=\"\">\r\n<!-- ヘッダー -->\r\n"));
            System.Web.UI.WebControls.Literal __ctrl2 = this.__BuildControlLiteralHeader();
            __parser.AddParsedSubObject(__ctrl2);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("    \r\n\r\n<!-- ナビゲーター -->        \r\n"));
            // Between the placeholders, only whitespace and HTML comments are written; the five
            // Literals render in the order header, navigator, archive, command, footer.
            System.Web.UI.WebControls.Literal __ctrl3 = this.__BuildControlLiteralNavi();
            __parser.AddParsedSubObject(__ctrl3);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("    \r\n       \r\n<!-- アーカイブ -->\r\n"));
            System.Web.UI.WebControls.Literal __ctrl4 = this.__BuildControlLiteralArchive();
            __parser.AddParsedSubObject(__ctrl4);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n<!-- コマンド -->\r\n"));
            System.Web.UI.WebControls.Literal __ctrl5 = this.__BuildControlLiteralCommand();
            __parser.AddParsedSubObject(__ctrl5);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n        \r\n<!-- フッター -->\r\n"));
            System.Web.UI.WebControls.Literal __ctrl6 = this.__BuildControlLiteralFooter();
            __parser.AddParsedSubObject(__ctrl6);
            // Every post of this form sends upd=1 and a cmd field whose value starts empty; the
            // same text then closes the form, body and html tags.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n<input name=\"upd\" type=\"hidden\" value=\"1\" />\r\n<input name=\"cmd\" type=\"hidden\" />\r\n</form>\r\n</body>\r\n</html>\r\n"));
        }

        /// <summary>
        /// Static, so it is shared by all instances; it turns true once the file dependency list
        /// has been built.
        /// </summary>
        private static bool @__initialized;

        /// <summary>
        /// FrameworkInitialize override method.
        /// </summary>
        /// <remarks>
        /// Auto-generated method.
        /// </remarks>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            // Base initialization runs first; only then is the control tree built onto this page.
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
            // Ties this instance to Message.aspx and Message.aspx.cs, using the list the
            // constructor stored in the static field.
            this.AddWrappedFileDependencies(__fileDependencies);
        }
        
        /// <summary>
        /// Get a hash code for a type.
        /// </summary>
        /// <remarks>
        /// Auto-generated method.
        /// </remarks>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override int GetTypeHashCode() {
            // Returns the same constant for every instance, so the value depends only on the page
            // type.
            return -686838832;
        }
        
        /// <summary>
        /// ProcessRequest method.
        /// </summary>
        /// <remarks>
        /// Auto-generated method.
        /// </remarks>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override void ProcessRequest(global::System.Web.HttpContext context) {
            // Adds no behaviour of its own; the request goes through the base page pipeline.
            base.ProcessRequest(context);
        }
        /// <summary>
        /// The wrapped dependency list from the first constructor call; it is null until that call
        /// sets it.
        /// </summary>
        private static object __fileDependencies;

        /// <summary>
        /// message_aspx constructor.
        /// </summary>
        /// <remarks>
        /// Auto-generated constructor.
        /// </remarks>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public message_aspx() {
            // Each instance records its app-relative path, whether or not it is the first.
            this.AppRelativeVirtualPath = "~/Message.aspx";
            // Only the first construction builds the two-entry dependency list; later instances
            // skip this block and reuse the static value.
            if ((global::ASP.message_aspx.@__initialized == false)) {
                string[] _dependencies;
                _dependencies = new string[2];
                _dependencies[0] = "~/Message.aspx";
                _dependencies[1] = "~/Message.aspx.cs";
                global::ASP.message_aspx.@__fileDependencies = this.GetWrappedFileDependencies(_dependencies);
                global::ASP.message_aspx.@__initialized = true;
            }
            // Set on every construction, outside the once-only block, so each instance applies
            // this script timeout.
            this.Server.ScriptTimeout = 30000000;
        }
    }
}
