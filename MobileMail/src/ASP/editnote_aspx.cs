/*
 * Builds the fixed markup of the note editing page as a tree of server controls and HTML text
 * chunks, on top of the EditNote base class. The constructor sets the page's virtual path and, for
 * the first instance only, resolves the page's file dependency list into a static field.
 * FrameworkInitialize runs the base setup, then __BuildControlTree, which calls one builder per
 * control in document order, then attaches the shared dependency list. The head and five empty
 * Literal placeholders are stored in inherited fields, so the base class can fill their Text
 * during the request.
 */
namespace ASP {
    
    
    /// <summary>
    /// editnote_aspx クラス
    ///</summary>
    /// <remarks>
    /// 自動的に生成されたクラス。
    ///</remarks>
    [global::System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
    public partial class editnote_aspx : global::EditNote, global::System.Web.IHttpHandler {
        
        /// <summary>
        /// Becomes true once the first constructor has stored the dependency list, so later
        /// instances skip rebuilding it.
        /// </summary>
        private static bool @__initialized;
        
        /// <summary>
        /// Wrapped dependency list shared by every instance; FrameworkInitialize reads it, so the
        /// constructor must fill it before that runs.
        /// </summary>
        private static object @__fileDependencies;
        
        /// <summary>
        ///editnote_aspx クラスのインスタンスを初期化します。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public editnote_aspx() {
            // Identifies this handler as ~/EditNote.aspx within the application; it is set before
            // the dependency check below.
            this.AppRelativeVirtualPath = "~/EditNote.aspx";
            if ((global::ASP.editnote_aspx.@__initialized == false)) {
                // The dependencies are the markup file and its code file, two entries in all.
                string[] @__dependencies = new string[2];
                @__dependencies[0] = "~/EditNote.aspx";
                @__dependencies[1] = "~/EditNote.aspx.cs";
                global::ASP.editnote_aspx.@__fileDependencies = this.GetWrappedFileDependencies(@__dependencies);
                global::ASP.editnote_aspx.@__initialized = true;
            }
            // This runs on every construction, not only the first, and sets the request's
            // ScriptTimeout (in seconds) to 30000000.
            this.Server.ScriptTimeout = 30000000;
        }
        
        /// <summary>
        ///__BuildControl__control2 コントロールをビルドします。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlMeta __BuildControl__control2() {
            global::System.Web.UI.HtmlControls.HtmlMeta @__ctrl;
            // Meta element whose only attribute is charset=UTF-8. It is set through
            // IAttributeAccessor because HtmlMeta exposes no charset property.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlMeta();
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("charset", "UTF-8");
            return @__ctrl;
        }
        
        /// <summary>
        ///__BuildControl__control3 コントロールをビルドします。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlMeta __BuildControl__control3() {
            global::System.Web.UI.HtmlControls.HtmlMeta @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlMeta();
            @__ctrl.Name = "viewport";
            // The viewport is fixed to the device width with zooming disabled; the two string
            // pieces join into one value.
            @__ctrl.Content = "width=device-width, user-scalable=no, initial-scale=1, maximum-scale" +
                "=1";
            return @__ctrl;
        }
        
        /// <summary>
        ///__BuildControl__control4 コントロールをビルドします。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlMeta __BuildControl__control4() {
            global::System.Web.UI.HtmlControls.HtmlMeta @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlMeta();
            @__ctrl.Name = "format-detection";
            // Tells the browser not to turn runs of digits into telephone links.
            @__ctrl.Content = "telephone=no";
            return @__ctrl;
        }
        
        /// <summary>
        ///__BuildControl__control5 コントロールをビルドします。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlTitle __BuildControl__control5() {
            global::System.Web.UI.HtmlControls.HtmlTitle @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlTitle();
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // The title text is added as a literal child, so it renders as plain text inside the
            // title element.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("メモ編集"));
            return @__ctrl;
        }
        
        /// <summary>
        ///__BuildControl__control6 コントロールをビルドします。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlLink __BuildControl__control6() {
            global::System.Web.UI.HtmlControls.HtmlLink @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlLink();
            ((global::System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("rel", "stylesheet");
            // Stylesheet link; rel is written as a raw attribute next to the Href property.
            @__ctrl.Href = "css/base.css";
            return @__ctrl;
        }
        
        /// <summary>
        ///__BuildControlHead1 コントロールをビルドします。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlHead __BuildControlHead1() {
            global::System.Web.UI.HtmlControls.HtmlHead @__ctrl;
            // Creates the head with tag name "head" and stores it in Head1 before any child is
            // added, so the field is set even while the children are being built.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlHead("head");
            this.Head1 = @__ctrl;
            @__ctrl.ID = "Head1";
            global::System.Web.UI.HtmlControls.HtmlMeta __ctrl2 = this.__BuildControl__control2();
            @__ctrl.Controls.Add(__ctrl2);
            global::System.Web.UI.HtmlControls.HtmlMeta __ctrl3 = this.__BuildControl__control3();
            @__ctrl.Controls.Add(__ctrl3);
            global::System.Web.UI.HtmlControls.HtmlMeta __ctrl4 = this.__BuildControl__control4();
            @__ctrl.Controls.Add(__ctrl4);
            global::System.Web.UI.HtmlControls.HtmlTitle __ctrl5 = this.__BuildControl__control5();
            @__ctrl.Controls.Add(__ctrl5);
            global::System.Web.UI.HtmlControls.HtmlLink __ctrl6 = this.__BuildControl__control6();
            @__ctrl.Controls.Add(__ctrl6);
            // The main.js script tag is raw text added after the five head controls, which keeps
            // it last in the head.
            @__ctrl.Controls.Add(new global::System.Web.UI.LiteralControl("\r\n<script type=\"text/javascript\" src=\"js/main.js\"></script>\r\n"));
            return @__ctrl;
        }
        
        /// <summary>
        ///__BuildControlLiteralHeader コントロールをビルドします。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.Literal __BuildControlLiteralHeader() {
            System.Web.UI.WebControls.Literal @__ctrl;
            @__ctrl = new global::System.Web.UI.WebControls.Literal();
            // Assigning the inherited field lets base-class code set this placeholder's Text; the
            // ID names the control in the tree.
            this.LiteralHeader = @__ctrl;
            @__ctrl.ID = "LiteralHeader";
            return @__ctrl;
        }
        
        /// <summary>
        ///__BuildControlLiteralError コントロールをビルドします。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.Literal __BuildControlLiteralError() {
            System.Web.UI.WebControls.Literal @__ctrl;
            @__ctrl = new global::System.Web.UI.WebControls.Literal();
            // Same pattern as the header: the field plus an ID, with no content until Text is set.
            this.LiteralError = @__ctrl;
            @__ctrl.ID = "LiteralError";
            return @__ctrl;
        }
        
        /// <summary>
        ///__BuildControlLiteralArchive コントロールをビルドします。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.Literal __BuildControlLiteralArchive() {
            System.Web.UI.WebControls.Literal @__ctrl;
            @__ctrl = new global::System.Web.UI.WebControls.Literal();
            // Placeholder for the page body, stored in its field like the others.
            this.LiteralArchive = @__ctrl;
            @__ctrl.ID = "LiteralArchive";
            return @__ctrl;
        }
        
        /// <summary>
        ///__BuildControlLiteralCommand コントロールをビルドします。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.Literal __BuildControlLiteralCommand() {
            System.Web.UI.WebControls.Literal @__ctrl;
            @__ctrl = new global::System.Web.UI.WebControls.Literal();
            // Placeholder for the command area, stored in its field like the others.
            this.LiteralCommand = @__ctrl;
            @__ctrl.ID = "LiteralCommand";
            return @__ctrl;
        }
        
        /// <summary>
        ///__BuildControlLiteralFooter コントロールをビルドします。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.Literal __BuildControlLiteralFooter() {
            System.Web.UI.WebControls.Literal @__ctrl;
            @__ctrl = new global::System.Web.UI.WebControls.Literal();
            // Placeholder for the footer, the last server control in the body.
            this.LiteralFooter = @__ctrl;
            @__ctrl.ID = "LiteralFooter";
            return @__ctrl;
        }
        
        /// <summary>
        ///__BuildControlTree メソッドをビルドします。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void __BuildControlTree(global::ASP.editnote_aspx @__ctrl) {
            // Culture is initialized before any child is parsed into the page.
            this.InitializeCulture();
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // Children are added strictly in document order, and each literal chunk carries the
            // HTML between two server controls, so reordering these calls reorders the output.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n<!DOCTYPE HTML>\r\n<html lang=\"ja\">\r\n"));
            global::System.Web.UI.HtmlControls.HtmlHead @__ctrl2 = this.__BuildControlHead1();
            @__parser.AddParsedSubObject(@__ctrl2);
            // Opens the body and a form that posts back to the same URL (empty action). The form
            // is plain text, not a server form control.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n<body>\r\n<form id=\"fm\" method=\"post\" action=\"\">\r\n<!-- ヘッ" +
                        "ダー -->\r\n"));
            global::System.Web.UI.WebControls.Literal @__ctrl3 = this.__BuildControlLiteralHeader();
            @__parser.AddParsedSubObject(@__ctrl3);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n<!-- エラー -->\r\n"));
            global::System.Web.UI.WebControls.Literal @__ctrl4 = this.__BuildControlLiteralError();
            @__parser.AddParsedSubObject(@__ctrl4);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n<!-- アーカイブ -->\r\n"));
            global::System.Web.UI.WebControls.Literal @__ctrl5 = this.__BuildControlLiteralArchive();
            @__parser.AddParsedSubObject(@__ctrl5);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n<!-- コマンド -->\r\n"));
            global::System.Web.UI.WebControls.Literal @__ctrl6 = this.__BuildControlLiteralCommand();
            @__parser.AddParsedSubObject(@__ctrl6);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n<!-- フッター -->\r\n"));
            global::System.Web.UI.WebControls.Literal @__ctrl7 = this.__BuildControlLiteralFooter();
            @__parser.AddParsedSubObject(@__ctrl7);
            // Closes the form with two hidden fields, upd fixed at 1 and cmd with no value, both
            // sent with every post.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n<input name=\"upd\" type=\"hidden\" value=\"1\" />\r\n<input name=\"cmd\" typ" +
                        "e=\"hidden\" />\r\n</form>\r\n</body>\r\n</html>\r\n"));
        }
        
        /// <summary>
        ///FrameworkInitialize メソッド
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            // The base setup comes first, then the tree, then the dependency list that the
            // constructor stored in the static field.
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
            this.AddWrappedFileDependencies(global::ASP.editnote_aspx.@__fileDependencies);
        }
        
        /// <summary>
        ///GetTypeHashCode メソッド
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override int GetTypeHashCode() {
            // Returns a fixed constant for this page type.
            return 1392402798;
        }
        
        /// <summary>
        ///ProcessRequest メソッド
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override void @ProcessRequest(global::System.Web.HttpContext context) {
            // Hands request handling entirely to the base page.
            base.@ProcessRequest(context);
        }
    }
}
