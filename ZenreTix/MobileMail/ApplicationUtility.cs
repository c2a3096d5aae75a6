/*
 * Gathers static helpers shared by the pages: fixed key strings for per-session values, conversion
 * between DateTime and whole seconds since 1970-01-01, quoting of text as a SQL string literal,
 * and typed reads of appSettings. Every config read goes through ConfigurationManager.AppSettings.
 * The private GetConfigString, GetConfigBool and GetConfigInt turn a missing or unparsable entry
 * into "", false or 0, and several public getters then map 0 to a fallback value.
 */
using System;
using System.Web;
using System.Configuration;
using System.Text;


namespace ZenreTix.MobileMail {
    public class ApplicationUtility {
        /// <summary>
        /// Each key property returns a fixed string, and stored values are found only by that exact
        /// text, so changing one leaves values stored under the old text out of reach.
        /// </summary>
        public static string AppSessionSessionId { get { return "AppSessionSessionId"; } }

        public static string AppSessionException { get { return "AppSessionException"; } }

        public static string AppSessionAccountInfo { get { return "AppSessionAccountInfo"; } }

        public static string AppSessionFontSize { get { return "AppSessionFontSize"; } }

        public static string CurrentContactId { get { return "CurrentContactId"; } }

        public static string CurrentProjectId { get { return "CurrentProjectId"; } }

        public static string AppSessionImapServerName { get { return "AppSessionImapServerName"; } }

        public static string AppSessionImapServerPort { get { return "AppSessionImapServerPort"; } }

        public static string AppSessionSmtpServerName { get { return "AppSessionSmtpServerName"; } }

        public static string AppSessionSmtpServerPort { get { return "AppSessionSmtpServerPort"; } }

        public static string AppSessionMailUserName { get { return "AppSessionMailUserName"; } }

        public static string AppSessionMailUserPass { get { return "AppSessionMailUserPass"; } }

        public static string AppSessionMailFolder { get { return "MailFolder"; } }

        public static string AppSessionMobileSixAppntList { get { return "MobileSixAppntList"; } }

        public static string AppSessionDiaryPageNo { get { return "DiaryPageNo"; } }

        public static string AppSessionFreeTimeStart { get { return "FreeTimeStart"; } }

        public static string AppSessionFreeTimeEnd { get { return "FreeTimeEnd"; } }

        public static string AppSessionFreeTimeDuration { get { return "FreeTimeDuration"; } }

        public static string AppSessionFreeTimeHoliday { get { return "FreeTimeHoliday"; } }

        public static string AppSessionMailObject { get { return "MailObject"; } }

        /// <summary>
        /// Returns 0 for DateTime.MinValue; otherwise returns whole seconds since 1970-01-01,
        /// ignoring the DateTime's Kind and dropping fractions, so 1970-01-01 00:01:30.7 gives 90
        /// and earlier dates give negatives.
        /// </summary>
        public static int CSoDate(DateTime dt) {
            if (dt == DateTime.MinValue) {
                return 0;
            }
            DateTime baseTime = new DateTime(1970, 1, 1);
            return (int)(dt - baseTime).TotalSeconds;
        }

        /// <summary>
        /// An input of 0 yields 1970-01-01, not DateTime.MinValue, so a MinValue passed through
        /// CSoDate does not come back as MinValue.
        /// </summary>
        public static DateTime CLocalDate(int i) {
            DateTime baseTime = new DateTime(1970, 1, 1);
            return baseTime.AddSeconds(i);
        }

        /// <summary>
        /// Wraps the text in single quotes and doubles each quote inside it, so it's becomes
        /// 'it''s'; a null value throws.
        /// </summary>
        public static string ConvertToDbString(string value) {
            StringBuilder s = new StringBuilder("'");
            s.Append(value.Replace("'", "''"));
            s.Append("'");
            return s.ToString();
        }

        /// <summary>
        /// Fills the [SERVER] placeholder of the ServiceUrl setting with the server name. When
        /// ServerFullName is 1, the name gets a dot and the Domain setting appended, so server
        /// mail1 with Domain ex gives mail1.ex. A missing ServiceUrl entry makes Replace throw.
        /// </summary>
        public static string GetServiceUrl(string server) {
            string serverpath = server;
            if (IsServerFullName()) {
                serverpath += "." + GetConfigDomain();
            }
            string url = System.Configuration.ConfigurationManager.AppSettings["ServiceUrl"];
            return url.Replace("[SERVER]", serverpath);
        }

        /// <summary>
        /// Unlike GetConfigString, this returns null when the entry is missing, as
        /// GetConfigMailServer does.
        /// </summary>
        public static string GetMasterServer() {
            return System.Configuration.ConfigurationManager.AppSettings["MasterServer"];
        }

        /// <summary>
        /// True only for the exact text 1, so values such as true or yes count as false.
        /// </summary>
        public static bool IsServerFullName() {
            return (System.Configuration.ConfigurationManager.AppSettings["ServerFullName"] == "1");
        }

        public static string GetConfigDomain() {
            return GetConfigString("Domain");
        }

        public static string GetConfigDomainServer() {
            return GetConfigString("DomainServer");
        }

        public static string GetConfigMailServer() {
            return System.Configuration.ConfigurationManager.AppSettings["MailServer"];
        }

        public static int GetConfigSmtpPort() {
            return GetConfigInt("SmtpPort");
        }

        public static int GetConfigImapPort() {
            return GetConfigInt("ImapPort");
        }

        public static bool GetConfigImapUseSsl() {
            return GetConfigBool("ImapUseSsl");
        }

        public static bool GetConfigSmtpUseSsl() {
            return GetConfigBool("SmtpUseSsl");
        }

        public static bool GetConfigSmtpUseAuth() {
            return GetConfigBool("SmtpUseAuth");
        }

        public static string GetConfigTitle() {
            return GetConfigString("title");
        }

        public static string GetConfigFirstPageUrl() {
            return GetConfigString("FirstPageUrl");
        }

        /// <summary>
        /// Values 0 to 3 are cast to the enum, and a missing or out-of-range value falls back to
        /// the day type. A value that is present but unparsable reads as 0 and is cast as type 0,
        /// not sent to the day fallback.
        /// </summary>
        public static CalendarTypeEnum GetConfigCalendarDefault() {
            if (System.Configuration.ConfigurationManager.AppSettings["CalendarDefault"] != null) {
                int type = GetConfigInt("CalendarDefault");
                if (type >= 0 && type <= 3) {
                    return (CalendarTypeEnum)type;
                }
            }
            return CalendarTypeEnum.CalendarTypeEnumDay;
        }

        public static int GetConfigMaxItemCount() {
            return GetConfigInt("MaxItemCount");
        }

        /// <summary>
        /// Get SessionTime Setting
        /// </summary>
        public static int GetConfigSessionTime() {
            // The result is in minutes and is compared with TotalMinutes in
            // SessionParam.IsSessionExpired. A missing, unparsable or 0 entry becomes 360, while a
            // negative entry is passed through unchanged.
            int i = GetConfigInt("SessionTime");
            if (i == 0) {
                i = 360;
            }
            return i;
        }

        /// <summary>
        /// 0 stands for a missing or unparsable entry here, so either case falls back to 10, as in
        /// GetConfigPageSize.
        /// </summary>
        public static int GetMailMessageRowLimit() {
            int i = GetConfigInt("MailMessageRowLimit");
            if (i == 0) {
                i = 10;
            }
            return i;
        }

        public static bool GetMailSetAsReadFlag() {
            // Any nonzero integer means true. The text true does not parse as an int and reads as
            // false, unlike the settings read through GetConfigBool.
            int i = GetConfigInt("MailSetAsReadFlag");
            return (i == 0) ? false : true;
        }

        public static bool GetDisableEditTaskFlag() {
            int i = GetConfigInt("DisableEditTaskFlag");
            return (i == 0) ? false : true;
        }

        public static string GetConfigLogFolder() {
            return GetConfigString("LogFolder");
        }

        public static int GetConfigPageSize() {
            int i = GetConfigInt("PageSize");
            if (i == 0) {
                i = 10;
            }
            return i;
        }

        private static string GetConfigString(string key) {
            string s = System.Configuration.ConfigurationManager.AppSettings[key];
            return (s == null) ? "" : s;

        }

        /// <summary>
        /// bool.TryParse accepts only true or false, in any letter case; anything else, including 1
        /// or a missing entry, yields false.
        /// </summary>
        private static bool GetConfigBool(string key) {
            bool b = false;
            bool.TryParse(System.Configuration.ConfigurationManager.AppSettings[key], out b);
            return b;
        }

        /// <summary>
        /// TryParse sets i to 0 on failure, so a missing entry, text, or a number outside the int
        /// range all read as 0, the same as a real 0.
        /// </summary>
        private static int GetConfigInt(string key) {
            int i = 0;
            int.TryParse(System.Configuration.ConfigurationManager.AppSettings[key], out i);
            return i;
        }

        /// <summary>
        /// CRLF is turned into LF before splitting, so the text up to the first LF is returned. A
        /// bare CR is not treated as a break, and a null string throws.
        /// </summary>
        public static string GetFirstLine(string s) {
            string[] lines = s.Replace("\r\n", "\n").Split('\n');
            if (lines.Length > 0) {
                return lines[0];
            }
            return "";
        }
    }
}
