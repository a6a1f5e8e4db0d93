/*
 * Holds three login settings (password-only mode, user switching and cached credentials), which
 * default to true, true and null, and renders them as a one-line summary.
 */
using System;

namespace PrilelixSyncClientLib
{
    public class PrilelixLocalLoginState
    {
        public bool PasswordOnly { get; set; }
        public bool AllowUserSwitch { get; set; }
        public PrilelixUserInfo CachedCredentials { get; set; }
        public PrilelixLocalLoginState()
        {
            PasswordOnly = true;
            AllowUserSwitch = true;
            CachedCredentials = null;
        }

        /// <summary>
        /// Joins three fragments; with the defaults this gives "No cached credentials,
        /// password-only login, user switch allowed".
        /// </summary>
        public override String ToString()
        {
            return
                (CachedCredentials == null ? "No cached credentials" : "Cached user \"" + CachedCredentials.m_UserName + "\"") +
                (PasswordOnly ? ", password-only login" : ", SSO configured") +
                (AllowUserSwitch ? ", user switch allowed" : ", no user switch");
        }
    }
}
