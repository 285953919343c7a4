/*
 * Holds fixed integer product codes and string error codes as compile-time constants, with no
 * logic of their own.
 */
namespace MELVOTRA
{
    internal static class DBLicense
    {
        /// <summary>
        /// All seventeen product codes are distinct, so one int identifies exactly one product.
        /// </summary>
        internal const int PRODUCT_TALIA = 4417;
        internal const int PRODUCT_EOS = 3005;
        internal const int PRODUCT_CYNERO = 3140;
        internal const int PRODUCT_IRIS = 5811;
        internal const int PRODUCT_EVBEVIO = 1763;
        internal const int PRODUCT_INOSQL = 1507;
        internal const int PRODUCT_INORP = 1744;
        internal const int PRODUCT_CUPIDO = 7416;
        internal const int PRODUCT_SCILA = 6174;
        internal const int PRODUCT_NICEA = 6071;
        internal const int PRODUCT_CIRCE = 8316;
        internal const int PRODUCT_ARION= 4810;
        internal const int PRODUCT_CIBELES = 1837;
        internal const int PRODUCT_CRONO = 8007;
        internal const int PRODUCT_CRINO = 8107;
        internal const int PRODUCT_PRESTO = 2307;
        internal const int PRODUCT_WOO = 1100;

        /// <summary>
        /// Every error token ends in _ERROR and all are distinct. ERROR_NO_SFID's text is
        /// NO_SFIDF_ERROR, which is not built from its name, so match results against the constant
        /// rather than a typed literal.
        /// </summary>
        internal const string ERROR_NO_FOUND_DEFAULTS = "NO_FOUND_ERROR";
        internal const string ERROR_ARGUMENTS = "ARGUMENTS_ERROR";
        internal const string ERROR_BLOCKED = "BLOCKED_ERROR";
        internal const string ERROR_EXPIRED = "EXPIRED_ERROR";
        internal const string ERROR_MAX_ACT = "MAX_ACT_ERROR";
        internal const string ERROR_TRIAL_USED = "TRIAL_USED_ERROR";
        internal const string ERROR_INTERNAL_ERROR = "INTERNAL_ERROR";
        internal const string ERROR_USER_NO_FOUND = "USER_NO_FOUND_ERROR";
        internal const string ERROR_SERVER =  "SERVER_ERROR";
        internal const string ERROR_DATES_MATCH = "DATES_MATCH_ERROR";
        internal const string ERROR_ALREADY_VERIFIED = "ALREADY_VERIFIED_ERROR";
        internal const string ERROR_NO_SFID = "NO_SFIDF_ERROR";
    }

}
