namespace BELBELIO.Common
{
    /// <summary>
    /// A sharing role (StringValue = the role code sent as cnrsAuthorCode), or what a listed
    /// folder lets the user do (UploadAndDownload, DOWNLOAD, UPLOAD, None).
    /// </summary>
    public enum FolderPermissionType
    {
        [StringValue("header")]
        HEADER,
        [StringValue("download")]
        DOWNLOAD,
        [StringValue("upload")]
        UPLOAD,
        [StringValue("preview")]
        PREVIEW,
        [StringValue("delete")]
        DELETE,
        [StringValue("owner")]
        OWNER,
        [StringValue("comment")]
        read_comment,
        UploadAndDownload,
        None
    }
}
