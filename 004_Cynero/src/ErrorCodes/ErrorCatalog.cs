/*
 * Holds compile-time constants: eighteen numeric result codes and fourteen string error tokens.
 * Being const, their values are copied into each calling assembly at build time. Changing one
 * therefore requires rebuilding every piece of code that uses it.
 */
namespace ErrorCodes {
    using System.Security.Permissions;

    static class ErrorCatalog {
        /// <summary>
        /// The eighteen numbers are all distinct. Nothing here maps one code to another, so each
        /// stands on its own.
        /// </summary>
        internal const int ResultCode01 = 6699;

        internal const int ResultCode02 = 4417;

        internal const int ResultCode03 = 3005;

        internal const int ResultCode04 = 3140;

        internal const int ResultCode05 = 5811;

        internal const int ResultCode06 = 1763;

        internal const int ResultCode07 = 1507;

        internal const int ResultCode08 = 1744;

        internal const int ResultCode09 = 7416;

        internal const int ResultCode10 = 6174;

        internal const int ResultCode11 = 6071;

        internal const int ResultCode12 = 8316;

        internal const int ResultCode13 = 4810;

        internal const int ResultCode14 = 1837;

        internal const int ResultCode15 = 8007;
        
        internal const int ResultCode16 = 8107;

        internal const int ResultCode17 = 2307;

        internal const int ResultCode18 = 1100;

        /// <summary>
        /// The string values are upper-case tokens, and all but the last two end in _ERROR. A
        /// value's spelling can differ from its constant's name, as NO_FOUND here and USER_NO_FOUND
        /// below show.
        /// </summary>
        internal const string NoFoundError = "NO_FOUND_ERROR";

        internal const string ArgumentsError = "ARGUMENTS_ERROR";

        internal const string BlockedError = "BLOCKED_ERROR";

        internal const string ExpiredError = "EXPIRED_ERROR";

        internal const string MaxActivationError = "MAX_ACT_ERROR";

        internal const string TrialUsedError = "TRIAL_USED_ERROR";

        internal const string InternalError = "INTERNAL_ERROR";

        internal const string UserNotFoundError = "USER_NO_FOUND_ERROR";

        internal const string ServerError = "SERVER_ERROR";

        internal const string DatesMatchError = "DATES_MATCH_ERROR";

        internal const string AlreadyVerifiedError = "ALREADY_VERIFIED_ERROR";

        internal const string NoSfidfError = "NO_SFIDF_ERROR";

        internal const string NoFelSerial = "NO_FEL_SERIAL";

        internal const string NoFelHash = "NO_FEL_HASH";
    }
}
