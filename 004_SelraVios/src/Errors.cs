/*
 * Holds fixed message strings for responses such as MyResponse.ErrorText, grouped into success
 * texts, missing design or session, failed actions, and server or reach errors. Because they are
 * const, their values are copied into calling assemblies at compile time, so a changed text only
 * shows up after those assemblies are rebuilt.
 */
namespace SelraVio
{
    public static class Errors
    {
        public const string OK = "OK";
        public const string CREATED = "Created Successfully";
        public const string RETRIEVED = "Retrieved Successfully";
        public const string OPENED = "Opened Successfully";
        public const string CLOSED = "Closed Successfully";
        public const string SAVED = "Saved Successfully";
        public const string NOT_FOUND = "Resource Not found";

        public const string NO_ACTIVE_DESIGN = "No Active Design";
        public const string NO_ACTIVE_SESSION = "No Active Session";

        public const string UNABLE_TO_ADD = "Unable to Add";
        public const string UNABLE_TO_SAVE = "Unable to Save";
        public const string UNABLE_TO_CLOSE = "Unable to Close";
        public const string UNABLE_TO_EDIT = "Unable to Edit";
        public const string UNABLE_TO_RENAME = "Unable to Rename";
        public const string UNABLE_TO_DELETE = "Unable to Delete";
        public const string UNABLE_TO_DOWNLOAD = "Unable to Download Configuration";
        public const string UNABLE_TO_SET_LIVE_MODE = "Unable to Set Line Mode";
        public const string UNABLE_TO_OPEN_DESIGN = "Unable to Open Design";
        public const string UNABLE_TO_VALIDATE_DESIGN = "Unable to Validate Design";
        /// <summary>
        /// This text ends with a trailing space, which is part of the value and shows in any
        /// comparison or concatenation.
        /// </summary>
        public const string UNABLE_TO_APPLY = "Unable to Apply configuration on device ";
        public const string UNABLE_TO_START_LOCATE_DEVICE = "Unable to start locate device";
        public const string UNABLE_TO_STOP_LOCATE_DEVICE = "Unable to stop locate device";
        public const string UNABLE_TO_LOCK_DEVICE_BUTTONS = "Unable to lock device buttons";
        public const string UNABLE_TO_UNLOCK_DEVICE_BUTTONS = "Unable to unlock device buttons";

        public const string SERVER_ERROR = "Server error";
        public const string UNKNOWN_ERROR = "Unknown error";
        public const string UNABLE_TO_REACH_DEVICE = "Unable to Reach Device";
    }
}
