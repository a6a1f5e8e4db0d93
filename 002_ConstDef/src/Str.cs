/*
 * Collects the program's version, naming and GUID strings as compile-time constants. The version
 * strings are built from four parts by concatenation, so editing one part changes every string
 * derived from it. Because they are const, their values are copied into any assembly that
 * references them, so such assemblies must be rebuilt to see a change. The names of the GUID
 * constants are repeated as strings in UuidList.Names, in the same order.
 */
namespace ConstDef
{
    public class Str
    {
        /// <summary>
        /// The four version parts are strings, not numbers, so a part such as the revision keeps
        /// its leading zeros.
        /// </summary>
        public const string PRILELIX_VERSION_MAJOR = "11";
        public const string PRILELIX_VERSION_MINOR = "3";
        public const string PRILELIX_VERSION_BUILD = "8";
        public const string PRILELIX_VERSION_REVISION = "000";
        public const string MAJOR_VERSION_STR = PRILELIX_VERSION_MAJOR + "." + PRILELIX_VERSION_MINOR;
        public const string BUILD_VERSION_STR = PRILELIX_VERSION_BUILD + "." + PRILELIX_VERSION_REVISION;
        public const string ASSEMBLY_VERSION_STR = MAJOR_VERSION_STR + "." + BUILD_VERSION_STR;
        /// <summary>
        /// Prefixes "v" to the major and minor pair, giving "v11.3", which the application name
        /// then builds on.
        /// </summary>
        public const string MAJOR_VERSION_NAME = "v" + MAJOR_VERSION_STR;
        /// <summary>
        /// Yields "RaldaVo.v11.3", so the name changes with every major or minor bump.
        /// </summary>
        public const string APPNAME_STR = "RaldaVo." + MAJOR_VERSION_NAME;
        public const string ASSEMBLY_COMPANY = "RaldaVo, Inc.";
        public const string ASSEMBLY_COPYRIGHT = "Copyright RaldaVo, Inc. 2001-2025";
        public const string ASSEMBLY_TRADEMARK = "RaldaVo";
        public const string MANUFACTURER = "RaldaVo";
        /// <summary>
        /// This name does not share the wording of the company, trademark and install folder
        /// strings, so the registry location cannot be derived from them.
        /// </summary>
        public const string REGISTRY_FOLDER = "Priteno Systems, Inc.";
        public const string INSTALL_FOLDER_ROOT_NAME = "RaldaVo Inc";
        /// <summary>
        /// Yields "RaldaVo 11.3", with a space and no "v", unlike the application name.
        /// </summary>
        public const string PRODUCT_NAME_WITH_VERSION = "RaldaVo " + MAJOR_VERSION_STR;
        /// <summary>
        /// From here on each value is a GUID-formatted string, and each constant name must stay
        /// listed in UuidList.Names, since that array names them in this order and nothing checks
        /// the two against each other.
        /// </summary>
        public const string PRILELIX_UPGRADE_CODE = "cc380270-6cdd-46fa-8b49-078d15e3e278";
        public const string PRILELIX_BUNDLE_UPGRADE_CODE = "cd8c53c1-0826-4648-a96e-81f2e254eb44";
        public const string PRILELIX_APP_ID = "536365c7-a236-466f-af7c-fbc56fcba660";
        public const string INSTRUMENT_INTERFACES_LIBID = "3582f165-b06d-47ab-a7c5-1c6e2c522b9c";
        public const string PRILELIX_UPDATE_COMPONENT_LIBID = "0a261c8f-4ab4-4721-be7e-814b131bba49";
        public const string PRILELIX_UPDATE_COMPONENT_CLSID = "5ce6483a-bf25-4a07-86d5-82cddfcdfc22";
        public const string PRILELIX_HTML_DLL_LIBID = "374e69fb-48ba-498d-bbef-bbd37737df34";
        public const string PRILELIX_API_LIBID = "20cbc820-e728-4437-9f62-c99f2854803d";
        public const string PRILELIX_API_DATA_ACCESS_LIBID = "b48f456f-a6c3-4f59-8971-2edf8b68f5d6";
        public const string PRILELIX_API_PDBLIB_LIBID = "03339aaa-073a-49aa-a205-b16cd57226c8";
        public const string PRILELIX_API_INTEGRATION_FACTORY_CLSID = "8cfbb261-1fd2-47b3-944a-05fd1901009e";
        public const string RALTEVEL_CLSID = "c5ad1626-146a-46d7-8824-0a4e8935d2f2";
        public const string RALTEVEL_SETTINGS_CLSID = "47f51eb5-cc45-40cd-8d01-32e9a550530a";
        public const string RALTEVEL_LIBID = "4050f3a5-69ea-4225-95cb-c6e4e9fed6d3";
        public const string PRILELIX_WINDING_DIAGRAM_CLSID = "a6edc5d3-3f33-41ae-85e1-4948f4be4d80";
        public const string PRILELIX_AUTOMATION_CLSID = "dc09fa8d-6633-4f7a-8b1c-657fb0bf69b0";
        public const string PRILELIX_AUTOMATION_LIBID = "44f43d59-8e40-4b9c-9ed3-bd918917d672";
        public const string PRILELIX_WEB_PROXY_CLSID = "2f260f44-b04b-4c55-94a8-0d38a90be5b5";
        public const string PRILELIX_WEB_PROXY_LIBID = "c5f6144e-e09e-48a3-8c36-22008736165e";
        public const string PRILELIX_ONBOARD_SERVICE_LIBID = "e8e6f5a1-9192-4481-ad6d-79857f1fc0b4";
        public const string PRILELIX_AUTHENTICATION_PROVIDER_CLSID = "45eff9c7-3026-421f-9f37-711e0f02f426";
        public const string PRILELIX_AUTHENTICATION_LIBID = "37006af7-f03d-4f43-af68-768d664d6590";
        public const string PRILELIX_AUTHENTICATION_AD_LIBID = "f58b8fbf-4807-49a3-bcea-7ff5796aabbc";
        public const string PRILELIX_BREAKER_CURVES_CLSID = "f87f8fd4-76a1-45a9-bbd3-c4ea3af337b6";
        public const string PRILELIX_CURVES_LIBID = "1ae99579-49d6-4f96-a67e-1a2d1e290265";
        public const string PRILELIX_PORT_FORWARDING_CFG_CLSID = "18322ec7-3651-4134-882e-94a56f1b78d8";
        public const string PRILELIX_PORT_FORWARDING_LIBID = "d08d8380-6cb3-4152-9cff-2ca65b7301fa";
    }
}
