// Stand-in for LsapiDotnet, the product's branding library. It answers neutral brand strings by id.
namespace LsapiDotnet
{
    public static class BrandingLsapi
    {
        public static class BrandingConstants
        {
            public const int NAME_SHORT = 1;
            public const int ATTENDANT_SERVICE_NAME = 2;
            public const int ATTENDANT_SERVICE_NAME_FULL = 3;
            public const int PRODUCT_NAME = 4;
            public const int FILTERING_CONFIG_TITLE_NO_KEY = 5;
            public const int REGISTRY_PATH_AGENT = 6;
        }

        public static string LoadBrandingString(int id)
        {
            switch (id)
            {
                case BrandingConstants.NAME_SHORT: return "Scanner";
                case BrandingConstants.ATTENDANT_SERVICE_NAME: return "scanneratt";
                case BrandingConstants.ATTENDANT_SERVICE_NAME_FULL: return "Scanner Attendant Service";
                case BrandingConstants.PRODUCT_NAME: return "Network Scanner";
                case BrandingConstants.FILTERING_CONFIG_TITLE_NO_KEY: return "Network Scanner Configuration";
                case BrandingConstants.REGISTRY_PATH_AGENT: return @"SOFTWARE\NetworkScanner\Agent\";
                default: return "";
            }
        }
    }
}
