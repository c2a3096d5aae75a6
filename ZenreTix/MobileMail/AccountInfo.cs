/*
 * Holds an account name and password as plain settable strings, both starting as empty strings
 * rather than null.
 */
namespace ZenreTix.MobileMail {
    public class AccountInfo {
        protected string _name = "";
        protected string _password = "";

        public string Name {
            get { return _name; }
            set { _name = value; }
        }

        public string Password {
            get { return _password; }
            set { _password = value; }
        }
    }
}
