namespace BELBELIO.Common
{
    // Icon size of listed items; ExplorerData keeps the list's mode by name.
    public enum DisplayType
    {
        List,
        LargeIcon
    }

    public enum BrowseLocation
    {
        Local,
        Remote
    }

    public enum SortType
    {
        NAME,
        DATE,
        TYPE,
        SIZE
    }

    // State of one upload or download.
    public enum TransferState
    {
        Pending,
        Progress,
        Paused,
        Done,
        Error
    }

    // How a transfer writes its file: whole (replacing one that is there), as a new copy or
    // version, appended to what was sent before, or not at all.
    public enum FileWriteSate
    {
        OVERWRITE,
        CREATENEW,
        APPEND,
        SKIP
    }

    // State of a transfer queue.
    public enum TRANSFER_STATUS
    {
        READY,
        PROGRESSING,
        PAUSED,
        COMPLETED
    }

    public enum BELBELIOMessageBoxType
    {
        OK,
        CONFIRM,
        INFO,
        ERROR,
        WARN,
        YOU_NEED_TO_SAVE_OR_CANCEL,
        NOTICE,
        RED_ALERT,
        ALERT
    }

    public enum FileMessageBoxActionType
    {
        UPLOAD,
        UPLOAD_CONTINUE,
        DOWNLOAD,
        DOWNLOAD_CONTINUE
    }

    public enum HTTP_Method
    {
        GET,
        POST
    }

    public enum BELBELIOErrorCode
    {
        // the user may not read the folder's share members
        SHARING_NONE_PERMISSION = 33140
    }
}

namespace QuareLin
{
    public enum ApplicationPage
    {
    }
}
