/*
 * Exposes application settings as static properties that are filled once, from the appSettings
 * section of the configuration file, when the class is first used, and the Get methods return
 * their current values. A missing key gives a null string, a false flag or a zero number. Text
 * that is not a valid bool or integer throws inside the type initializer, and then every later use
 * of the class fails with the same exception. Client identifiers, client secrets and web api route
 * templates are fixed in code and can only be read through their getters. The public properties
 * have setters, so a value assigned at runtime is what later getter calls return.
 */
using Newtonsoft.Json;
using System;
using System.Configuration;
using System.Linq;

namespace PrilelixSettingsLibrary.Configuration
{
    public class ApiSettings
    {
        //Inter-project deploy/debug flag
        public static bool IsDebug { get; set; } = Convert.ToBoolean(ConfigurationManager.AppSettings["IsDebug"]);
        /// <summary>
        /// This value is read through IsPagingActive(); the property needs a different name because
        /// a class cannot have a property and a method that share one name.
        /// </summary>
        public static bool bPagingActive { get; set; } = Convert.ToBoolean(ConfigurationManager.AppSettings["IsPagingActive"]);

        //Add /update, v0.2.2.5
        #region =============== Debug, Release, Deploy keys...==================

        public static string WebApiAddress { get; set; } = ConfigurationManager.AppSettings["WebApiAddress"];

        public static string WebDashboardAddress { get; set; } = ConfigurationManager.AppSettings["WebDashboardAddress"];

        public static string WebDashboardHomeAddress { get; set; } = ConfigurationManager.AppSettings["WebDashboardHomeAddress"];

        public static string DataSource { get; set; } = ConfigurationManager.AppSettings["DataSource"];

        public static string InitialCatalog { get; set; } = ConfigurationManager.AppSettings["InitialCatalog"];

        /// <summary>
        /// This and the other integer settings read a missing key as 0. Non-numeric text, or a
        /// number outside the Int32 range, throws during type initialization.
        /// </summary>
        public static int MaxListSize { get; set; } = Convert.ToInt32(ConfigurationManager.AppSettings["MaxListSize"]);

        public static bool UserLockoutEnabled { get; set; } = Convert.ToBoolean(ConfigurationManager.AppSettings["UserLockoutEnabled"]);

        /// <summary>
        /// The value is parsed as an Int32 and then widened to double, so the key must hold a whole
        /// number: "90" gives 90.0, but "1.5" throws.
        /// </summary>
        public static double DefaultAccountLockoutTimeSpan { get; set; } = Convert.ToInt32(ConfigurationManager.AppSettings["DefaultAccountLockoutTimeSpan"]);

        public static int MaxFailedAccessAttemptsBeforeLockout { get; set; } = Convert.ToInt32(ConfigurationManager.AppSettings["MaxFailedAccessAttemptsBeforeLockout"]);

        public static int TokenExpiration { get; set; } = Convert.ToInt32(ConfigurationManager.AppSettings["TokenExpiration"]);

        public static int PasswordExpiration { get; set; } = Convert.ToInt32(ConfigurationManager.AppSettings["PasswordExpiration"]);

        public static int PasswordRequiredLength { get; set; } = Convert.ToInt32(ConfigurationManager.AppSettings["PasswordRequiredLength"]);

        public static bool PasswordRequireNonLetterOrDigit { get; set; } = Convert.ToBoolean(ConfigurationManager.AppSettings["PasswordRequireNonLetterOrDigit"]);

        public static bool PasswordRequireDigit { get; set; } = Convert.ToBoolean(ConfigurationManager.AppSettings["PasswordRequireDigit"]);

        public static bool PasswordRequireLowercase { get; set; } = Convert.ToBoolean(ConfigurationManager.AppSettings["PasswordRequireLowercase"]);

        public static bool PasswordRequireUppercase { get; set; } = Convert.ToBoolean(ConfigurationManager.AppSettings["PasswordRequireUppercase"]);

        public static bool UseExchange { get; set; } = Convert.ToBoolean(ConfigurationManager.AppSettings["UseExchange"]);

        public static string ExchangeServer { get; set; } = ConfigurationManager.AppSettings["ExchangeServer"];

        public static int ExchangePort { get; set; } = Convert.ToInt32(ConfigurationManager.AppSettings["ExchangePort"]);

        public static string AlertEmailAddress { get; set; } = ConfigurationManager.AppSettings["AlertEmailAddress"];

        public static string EmailFromAddress { get; set; } = ConfigurationManager.AppSettings["EmailFromAddress"];

        public static string EmailServiceAccount { get; set; } = ConfigurationManager.AppSettings["EmailServiceAccount"];

        public static string EmailServicePassword { get; set; } = ConfigurationManager.AppSettings["EmailServicePassword"];

        public static string PsExecExePath { get; set; } = ConfigurationManager.AppSettings["PsExecExePath"];

        public static string RaldaVoExePath { get; set; } = ConfigurationManager.AppSettings["RaldaVoExePath"];

        public static string RaldaVoDatabaseUsername { get; set; } = ConfigurationManager.AppSettings["RaldaVoDatabaseUsername"];

        public static string RaldaVoDatabasePassword { get; set; } = ConfigurationManager.AppSettings["RaldaVoDatabasePassword"];

        public static string SqlDatabaseUsername { get; set; } = ConfigurationManager.AppSettings["SqlDatabaseUsername"];

        public static string SqlDatabasePassword { get; set; } = ConfigurationManager.AppSettings["SqlDatabasePassword"];

        public static string AudienceId { get; set; } = ConfigurationManager.AppSettings["AudienceId"];

        public static string AudienceSecret { get; set; } = ConfigurationManager.AppSettings["AudienceSecret"];

        public static string ApplicationName { get; set; } = ConfigurationManager.AppSettings["ApplicationName"];

        /// <summary>
        /// These client identifiers and secrets come from code rather than configuration, so
        /// changing one needs a rebuild. They are private and are read only through the
        /// GetClientId_ and GetClientSecret_ methods.
        /// </summary>
        private static string ClientIdApiDoc { get; set; } = "PrilelixApiDocumentation";
        private static string ClientSecretApiDoc { get; set; } = "CLIENT_SECRET_PLACEHOLDER";
        private static string ClientIdPrintManager { get; set; } = "PrilelixPrintManager";
        private static string ClientSecretPrintManager { get; set; } = "CLIENT_SECRET_PLACEHOLDER";
        private static string ClientIdFileUploader { get; set; } = "PrilelixWebApi.FileUploader";
        private static string ClientSecretFileUploader { get; set; } = "CLIENT_SECRET_PLACEHOLDER";
        private static string ClientSecret { get; set; } = "CLIENT_SECRET_PLACEHOLDER";

        /// <summary>
        /// Route templates are relative paths with no leading slash. The braced {resultGUID} and
        /// {ePrintStatus} segments are returned as literal text, so callers must substitute them
        /// before sending a request.
        /// </summary>
        private static string SetPrintStatusRoute { get; set; } = "api/pdf/setprintstatus/{resultGUID}/{ePrintStatus}";
        private static string GetAuthTokenRoute { get; set; } = "token";
        private static string UploadFilesRoute { get; set; } = "api/files/upload";

        #endregion

        /// <summary>
        /// Returns the configured text unchanged; GetDashboardHomeAddress also uses it as the base
        /// for resolving the home path.
        /// </summary>
        public static string GetDashboardAddress()
        {
            return WebDashboardAddress;
        }

        /// <summary>
        /// Get the absolute URI for handling successful logins to the dashboard. +
        /// </summary>
        public static string GetDashboardHomeAddress()
        {
            // The dashboard address must be an absolute URI. A missing key throws
            // ArgumentNullException, and a relative or malformed value throws UriFormatException.
            Uri baseDashboardURI = new Uri(GetDashboardAddress());
            // Relative resolution follows URI rules: a base ending in ".../app/" plus "home" gives
            // ".../app/home", while a base ending in ".../app" replaces the last segment and gives
            // ".../home". If the home setting is itself absolute, it replaces the base entirely.
            Uri dashboardHomeURI = new Uri(baseDashboardURI, WebDashboardHomeAddress);

            // AbsoluteUri returns the escaped form, so a space in either part comes back as %20.
            return dashboardHomeURI.AbsoluteUri;
        }

        public static string GetRaldaVoCommandLineDatabase()
        {
            // For example, DataSource "srv" with InitialCatalog "prilelix" gives "srv;Database=prilelix;". A
            // null part becomes empty text instead of throwing.
            return DataSource + ";Database=" + InitialCatalog + ";";
        }

        public static string GetWebApiAddress()
        {
            return WebApiAddress;
        }

        public static bool GetUserLockoutEnabledByDefault()
        {
            return UserLockoutEnabled;
        }

        /// <summary>
        /// false = Get all that will fit in memory.
        /// </summary>
        public static bool IsPagingActive()
        {
            // Reflects the "IsPagingActive" key, which is unrelated to the "paging_switch" key
            // name in PrilelixConstants.
            return bPagingActive;
        }

        /// <summary>
        ///     Authenticated sessions are locked out for this number of seconds from the
        ///     time a session update is sent to the web api.
        /// </summary>
        public static double GetDefaultAccountLockoutTimeSpan()
        {
            return DefaultAccountLockoutTimeSpan;
        }

        /// <summary>
        ///     print manager javascript client
        /// </summary>
        public static string GetClientId_PrintManager()
        {
            return ClientIdPrintManager;
        }
        public static string GetClientSecret_PrintManager()
        {
            return ClientSecretPrintManager;
        }


        /// <summary>
        ///     file uploader javascript client
        /// </summary>
        public static string GetClientId_FileUploader()
        {
            return ClientIdFileUploader;
        }
        public static string GetClientSecret_FileUploader()
        {
            return ClientSecretFileUploader;
        }


        //added /uppdated, v0.2.2.9
        /// <summary>
        ///     Api documentation javascript client
        /// </summary>
        public static string GetClientId_ApiDoc()
        {
            return ClientIdApiDoc;
        }
        public static string GetClientSecret_ApiDoc()
        {
            return ClientSecretApiDoc;
        }


        /// <summary>
        ///     dashboard client
        /// </summary>
        public static string GetClientSecret_Dashboard()
        {
            return ClientSecret;
        }


        /// <summary>
        /// It is not active atm and will not be used in the token request.
        /// Default/base token size accepted by web api is 2000, anything else will be denied.
        /// This is an attempt to increase the data size in order to pass tokens to js clients.
        /// </summary>
        public static string GetAudienceId()
        {
            return AudienceId;
        }
        public static string GetAudienceSecret()
        {
            return AudienceSecret;
        }


        /// <summary>
        /// Returns 0 when the key is missing, in the same way as the other integer getters such as
        /// GetExchangePort and GetTokenExpiration.
        /// </summary>
        public static int GetMaxFailedAccessAttemptsBeforeLockout()
        {
            return MaxFailedAccessAttemptsBeforeLockout;
        }

        /// <summary>
        /// Minutes that an authentication session will persist.
        /// </summary>
        public static int GetTokenExpiration()
        {
            return TokenExpiration;
        }



        /// <summary>
        /// A missing UseExchange key reads as false, so this returns false unless the configuration
        /// says otherwise.
        /// </summary>
        public static bool GetUseExchange()
        {
            return UseExchange;
        }

        public static string GetAlertEmailAddress()
        {
            return AlertEmailAddress;
        }

        public static string GetEmailFromAddress()
        {
            return EmailFromAddress;
        }

        public static string GetEmailServiceAccount()
        {
            return EmailServiceAccount;
        }

        public static string GetEmailServicePassword()
        {
            return EmailServicePassword;
        }

        public static string GetExchangeServer()
        {
            return ExchangeServer;
        }

        public static int GetExchangePort()
        {
            return ExchangePort;
        }
        public static string GetPsExecExecutablePath()
        {
            return PsExecExePath;
        }
        public static string GetRaldaVoExecutablePath()
        {
            return RaldaVoExePath;
        }

        /// <summary>
        /// The template is returned unfilled; see the note on the route properties.
        /// </summary>
        public static string GetWebApiMethodForSetPrintStatus()
        {
            //api/pdf/setprintstatus/{resultGUID}/{ePrintStatus}
            return SetPrintStatusRoute;
        }

        public static string GetWebApiMethodForAuthToken()
        {
            //token
            return GetAuthTokenRoute;
        }

        public static string GetWebApiMethodForFileUpload()
        {
            //api/files/upload
            return UploadFilesRoute;
        }

        public static string GetSqlDatabaseUsername()
        {
            return SqlDatabaseUsername;
        }

        public static string GetSqlDatabasePassword()
        {
            return SqlDatabasePassword;
        }

        public static string GetRaldaVoDatabaseUsername()
        {
            return RaldaVoDatabaseUsername;
        }

        public static string GetRaldaVoDatabasePassword()
        {
            return RaldaVoDatabasePassword;
        }

    }
}
