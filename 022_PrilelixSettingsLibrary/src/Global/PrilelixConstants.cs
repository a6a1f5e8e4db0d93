using System;

namespace PrilelixSettingsLibrary.Global
{
    /// <summary>
    /// common constants used application-wide.
    /// includes web.config access keys
    /// </summary>
    public class PrilelixConstants
    {
        // C# Reference - const 
        // https://msdn.microsoft.com/en-us/library/e6w8fe1b.aspx
        public const string APPROVED_USER_CLAIM = "ApprovedUser";

        /// <summary>
        /// Key name, not a GUID value. It shares the "View All" entry with VIEW_ALL_DESCRIPTION, so
        /// change the two together.
        /// </summary>
        public const string VIEW_ALL_GUID = "View_All_GUID";
        public const string VIEW_ALL_DESCRIPTION = "View All";

        //The GUID below is used by the page controller method LeftSideController.GetAssetCategories and the Category menu.  
        public const string GET_ALL_SUBCATEGORIES_GUID = "ALL_SUBCATEGORIES";

        //The GUID below is used by the page controller method LeftSideController.GetAssetStructure and the Asset menu. 
        public const string GET_ALL_CATEGORIES_GUID = "ALL_CATEGORIES";

        // Print messages...         
        public const string PDF_PRINT_FAIL = "PDF_PRINT_FAIL";

        // PDF upload directory...
        public const string FILE_UPLOAD_DIR = "~/App_Data/uploads";

        // Web.Config Object Keys :-)
        public const string PAGE_SIZE_KEY = "infscroll_page_size";
        /// <summary>
        /// These constants are the names looked up in web.config. Renaming one here without
        /// renaming the key in the config makes that lookup find nothing.
        /// </summary>
        public const string INF_SCROLL_THRESHOLD_KEY = "infscroll_threshold";
        public const string INF_SCROLL_REQUEST_OFFSET_KEY = "infscroll_request_point";
        public const string CUSTOM_CSS_KEY = "custom_css";

        //- Added 1/26/2016, v0.2.2.3
        public const string PAGING_SWITCH = "paging_switch";
        /// <summary>
        /// Separate from the "MaxListSize" key that ApiSettings reads. The two names are not
        /// interchangeable.
        /// </summary>
        public const string MAX_LIST_SIZE_KEY = "max_list_size";
        //- Added 3/1/2016, v0.2.2.5
        public const string AUTO_LOAD_KEY = "auto-load";


    }
}
