/*
 * Prints the ApiSettings values as fixed lines, one line per group of related settings, and always
 * returns 0. Each value is joined into its line by string concatenation, so a setting that comes
 * back null prints as an empty field.
 */
using System;
using PrilelixSettingsLibrary.Configuration;

namespace Examples
{
    /// <summary>A web host's part: print the settings that ApiSettings reads from the configuration.</summary>
    public static class PrilelixSettingsLibrary
    {
        public static int Run(string[] args)
        {
            Console.WriteLine("Web API:        " + ApiSettings.GetWebApiAddress());
            Console.WriteLine("Dashboard home: " + ApiSettings.GetDashboardHomeAddress());
            Console.WriteLine("Database:       " + ApiSettings.GetRaldaVoCommandLineDatabase());
            // MaxListSize is read as a property, while every other value comes from a method call.
            Console.WriteLine("Paging:         " + ApiSettings.IsPagingActive() + ", max list " + ApiSettings.MaxListSize);
            // The " s" and " min" units are only the labels printed here; the numbers are shown as
            // ApiSettings returns them.
            Console.WriteLine("Lockout:        " + ApiSettings.GetUserLockoutEnabledByDefault() + " after " + ApiSettings.GetMaxFailedAccessAttemptsBeforeLockout() + " tries, " + ApiSettings.GetDefaultAccountLockoutTimeSpan() + " s");
            Console.WriteLine("Token:          " + ApiSettings.GetTokenExpiration() + " min, route " + ApiSettings.GetWebApiMethodForAuthToken());
            Console.WriteLine("Exchange:       " + ApiSettings.GetUseExchange() + " " + ApiSettings.GetExchangeServer() + ":" + ApiSettings.GetExchangePort());
            return 0;
        }
    }
}
