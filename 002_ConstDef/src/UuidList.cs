/*
 * Holds, as plain strings, the names of the GUID constants declared in Str, all 27 of them in
 * declaration order.
 */
namespace ConstDef
{
    public class UuidList
    {
        /// <summary>
        /// Entries are literals rather than nameof expressions, so renaming or removing a constant
        /// in Str leaves a stale name here without a compile error; readonly fixes only the array
        /// reference, so elements can still be overwritten.
        /// </summary>
        public static readonly string[] Names = {
            "PRILELIX_UPGRADE_CODE",
            "PRILELIX_BUNDLE_UPGRADE_CODE",
            "PRILELIX_APP_ID",
            "INSTRUMENT_INTERFACES_LIBID",
            "PRILELIX_UPDATE_COMPONENT_LIBID",
            "PRILELIX_UPDATE_COMPONENT_CLSID",
            "PRILELIX_HTML_DLL_LIBID",
            "PRILELIX_API_LIBID",
            "PRILELIX_API_DATA_ACCESS_LIBID",
            "PRILELIX_API_PDBLIB_LIBID",
            "PRILELIX_API_INTEGRATION_FACTORY_CLSID",
            "RALTEVEL_CLSID",
            "RALTEVEL_SETTINGS_CLSID",
            "RALTEVEL_LIBID",
            "PRILELIX_WINDING_DIAGRAM_CLSID",
            "PRILELIX_AUTOMATION_CLSID",
            "PRILELIX_AUTOMATION_LIBID",
            "PRILELIX_WEB_PROXY_CLSID",
            "PRILELIX_WEB_PROXY_LIBID",
            "PRILELIX_ONBOARD_SERVICE_LIBID",
            "PRILELIX_AUTHENTICATION_PROVIDER_CLSID",
            "PRILELIX_AUTHENTICATION_LIBID",
            "PRILELIX_AUTHENTICATION_AD_LIBID",
            "PRILELIX_BREAKER_CURVES_CLSID",
            "PRILELIX_CURVES_LIBID",
            "PRILELIX_PORT_FORWARDING_CFG_CLSID",
            "PRILELIX_PORT_FORWARDING_LIBID"
        };
    }
}
