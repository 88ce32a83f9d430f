/*
 * Holds a remote user's credentials: the constructor and DEBUG_Login both run loginUser, which
 * stores login and password (encrypted through NLCrypts when both a key and a vector are given),
 * keeps plain copies and records hash codes of login, password and role. Publicly it exposes the
 * hashes and an authorized flag that __Authorizing sets.
 */
using System;
using System.Web;

namespace ZalviTo.RemoteObjects
{
    [Serializable]
    public class NLRemoteUser
    {
        // GIVEN PARAMS:
        int userHash;
        public int GetUser { get { return userHash; } }

        int passHash;
        public int GetPass { get { return passHash; } }

        int roleHash;
        int role;

        // only in this service, unavailible on client:
        string _login;
        string _pass;
        internal string _data;

        public void SetData(string data)
        {
            _data = data;
        }

        public bool IsAuthorized
        {
            get { return authorized; }
        }

        internal string clear_login;
        /// <summary>
        /// Excluded from serialization, so a deserialized copy has no plain password but keeps the
        /// plain login and role.
        /// </summary>
        [NonSerialized]
        internal string clear_pass;
        internal int clear_role;

        bool authorized;
        internal void __Authorizing()
        {
            authorized = true;
        }

        public void DEBUG_Login(NLRemoteUser user)
        {
            if (user == null) return;
            // Null key and vector leave the copied credentials unencrypted; the plain fields are
            // then blanked, leaving only the stored and hashed values.
            loginUser(user.clear_login, user.clear_pass, user.clear_role, null, null);
            __Authorizing();
            clear_login = string.Empty;
            clear_pass = string.Empty;
            clear_role = 0;
        }

        public NLRemoteUser(string login, string pass, int roleId, string _key, string _v)
        {
            loginUser(login, pass, roleId, _key, _v);
        }

        private void loginUser(string login, string pass, int roleId, string _key, string _v)
        {
            _login = login;
            _pass = pass;

            // Encryption needs both a key and a vector; if either is null or empty, the values are
            // stored unchanged.
            bool mustCrypt = !string.IsNullOrEmpty(_key);
            if (mustCrypt && string.IsNullOrEmpty(_v)) mustCrypt = false;

            if (mustCrypt)
            {
                // crypting data:
                NLCrypts cry = new NLCrypts();
                cry.MyVector = _v;
                _login = cry.Crypt(login, _key, string.Empty);
                _pass = cry.Crypt(pass, _key, string.Empty);
            }

            this.clear_login = login;
            this.clear_pass = pass;
            this.clear_role = roleId;

            // A null login or password throws here.
            userHash = login.GetHashCode();
            passHash = pass.GetHashCode();
            roleHash = roleId.GetHashCode();
            this.role = roleId;
        }

    }
}
