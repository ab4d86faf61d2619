using System;


namespace VGRATSDK
{
    /// <summary>
    /// Response Codes that can be returned from the API
    /// </summary>
    public static class ResponseCodes
    {
        /// <summary>
        /// Success is 0; every error code differs from it, so callers check for equality with this
        /// value.
        /// </summary>
        public const int SUCCESS = 0; // All calls should be validated for success returns

        public const int ERROR_UNKNOWN = -1; //Unknown error


        public const int ERROR_EXEC_COMMAND_NOT_ENABLED = -10; //Exec command is not enabled
        internal const int ERROR_EXEC_COMMAND_NOT_SUPPORTED = -12; // ExecCommand  cannot be used on the selected platform or VGRAT is not intialized
        public const int ERROR_EXEC_COMMAND_PARAMETERS = -13; // ExecCommand 's 2nd parameter can only be a string. If its a different type this error code will be given.

        internal const int ERROR_SCREEN_INFO_NOT_ENABLED = -40; //ScreenInfo is not enabled
        internal const int ERROR_SCREEN_INFO_NOT_COLLECTED = -42; //ScreenInfo hasnt beend collected
        /// <summary>
        /// Some screen-info codes are large positive numbers instead of negatives, so a sign test
        /// does not detect every error.
        /// </summary>
        internal const int ERROR_SCREEN_INFO_FAILED_BY_GAME = 90041; //Screen info failed because of explicit call of MarkAsFailed
        internal const int ERROR_SCREEN_INFO_ERROR = 90042;//Screen info failed and generated Exception


        internal const int ERROR_SCREENSHOT_NOT_COLLECTED = -52; //Screenshot information hasnt been collected yet
        internal const int ERROR_SCREENSHOT_BAD_FORMAT = -53; //Unknown screenshot format. Try using UnityAPI capture type
        internal const int ERROR_SCREENSHOT_BAD_COMPRESSION = -54;
        internal const int ERROR_SCREENSHOT_BAD_SCALE = -55;

        internal const int ERROR_PLAYER_PROFILE_NOT_ENABLED = -80; //Player Profile is not enabled
        internal const int ERROR_PLAYER_PROFILE_NOT_COLLECTED = -82;
    }
}
