/*
 * Gathers fixed string values in one static class so other code can refer to them by name rather
 * than repeating literals. Each member is a const, so the compiler copies its value into every
 * assembly that uses it; changing a value means recompiling those callers too. All values here are
 * distinct, so none collides with another.
 */
namespace RalroLin
{
    public static class Constants
    {
        public const string IsPrincipalUser = "is_principal_user";

        public const string TokenExpiry = "oauth_token_expiry";
        public const string UserId = "user_id";
        public const string UserLevel = "user_level";

        public const string Videos = "videos";
        public const string ReloadData = "reload_data";
        public const string Pdfs = "pdfs";

        public const string AccessToken = "oauth_token";
        public const string Username = "user_name";
        public const string Password = "user_password";

        // Barcode constants.
        public const string ScanResult = "scan_result";
        public const string RestartTracking = "restart_tracking";

        // Game constants.
        public const string RestartGame = "restart_game";

        // Entry point constants.
        public const string Destroy = "destroy";
        public const string CancelSpeech = "cancel_speech";
        public const string Finish = "finish";

        // Digital component constants.
        public const string EndReadingSession = "EndReadingSession";
        public const string EndVideoSession = "EndVideoSession";
        public const string HideARDialogPrompt = "HideARDialogprompt";
        public const string HideILVideo = "HideILVideo";


        public const string MaxSubscriptions = "MaxSubscriptions";
        public const string PackageName = "PackageName";
        public const string Devices = "Devices";
    }
}
