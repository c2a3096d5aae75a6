/*
 * Loads a license from a License folder beside the site's mapped directory and keeps it in
 * application state under LicenseInfo, logging an error when loading fails. Application_Start
 * makes the first attempt. Session_Start repeats the same steps under the application lock
 * whenever a new session starts while the entry is still null, so later sessions can recover from
 * a failed start. The remaining event handlers do nothing.
 */
namespace ASP {
    using System;
    using System.IO;
    using System.Web;
    using System.Web.Caching;
    using System.Web.Security;
    using System.Web.Profile;
    using System.Runtime.CompilerServices;

    
    /// <summary>
    ///Global アプリケーションのクラス
    ///</summary>
    [CompilerGlobalScopeAttribute()]
    public class global_asax : System.Web.HttpApplication {
        
        private static bool @__initialized;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global_asax() {
            if ((@__initialized == false)) {
                @__initialized = true;
            }
        }
        
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        private void Application_Start(object sender, EventArgs e) {
            // ライセンスの初期化
            Application["LicenseInfo"] = null;
            string licensePath = Server.MapPath(@".");
            // MapPath(".") gives the current physical folder, and its parent plus \License is the
            // license folder, so C:\web\mail becomes C:\web\License.
            licensePath = Path.GetDirectoryName(licensePath) + @"\License";
            ZenreTix.MobileMail.License licenseInfo
                     = new ZenreTix.MobileMail.License();
            // The License object is stored only when Init returns true, so LicenseInfo stays null
            // after a failure.
            if (licenseInfo.Init(licensePath) == true)
            {
                // 成功
                Application["LicenseInfo"] = licenseInfo;
            }
            else
            {
                // 失敗
                ZenreTix.MobileMail.Logger logger;
                logger = new ZenreTix.MobileMail.Logger("PocketEx"
                        , ZenreTix.MobileMail.ApplicationUtility.GetConfigLogFolder());
                logger.LogError("ライセンスの初期化に失敗しました。");
            }
        }
        
        private void Application_End(object sender, EventArgs e) {
        }
        
        private void Application_Error(object sender, EventArgs e) {
        }
        
        private void Session_Start(object sender, EventArgs e) {
            // This is checked before locking so that sessions started after a successful load skip
            // both the lock and the reload.
            if (Application["LicenseInfo"] != null)
            {
                return;
            }

            // Serializes the reset and reload of the shared entry; UnLock below must run, or other
            // requests waiting on application state stay blocked.
            Application.Lock();

            // ライセンスの初期化
            Application["LicenseInfo"] = null;
            string licensePath = Server.MapPath(@".");
            licensePath = Path.GetDirectoryName(licensePath) + @"\License";
            ZenreTix.MobileMail.License licenseInfo
                 = new ZenreTix.MobileMail.License();
            if (licenseInfo.Init(licensePath) == true)
            {
                // 成功
                Application["LicenseInfo"] = licenseInfo;
            }
            else
            {
                // 失敗
                ZenreTix.MobileMail.Logger logger;
                logger = new ZenreTix.MobileMail.Logger("PocketEx"
                        , ZenreTix.MobileMail.ApplicationUtility.GetConfigLogFolder());
                logger.LogError("ライセンスの初期化に失敗しました。");
            }

            Application.UnLock();
        }
        
        private void Session_End(object sender, EventArgs e) {
        }
    }
}
