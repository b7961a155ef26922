using BELBELIO.Common;

namespace BELBELIO.Net
{
    /// <summary>
    /// A listing's path template; {0} is the folder id. Backup and web office listings put their
    /// area's prefix before it.
    /// </summary>
    public enum FolderType
    {
        [StringValue("/items/{0}")]
        Normal,
        // folders only
        [StringValue("/folders/{0}/folders")]
        Folder,
        [StringValue("/folders/{0}/items")]
        MyFolderAll,
        [StringValue("/share/items")]
        ShareAll,
        [StringValue("/trash/items")]
        Trash,
        [StringValue("/favorites/items")]
        FavoriteList,
        [StringValue("/sendbox/{0}/items")]
        SENDBOX,
        // the backup folder tree
        [StringValue("/directory/{0}")]
        Directory,
        // my folders and guest folders
        [StringValue("/folders/{0}/personal")]
        personal
    }

    public enum FolderOrder
    {
        [StringValue("name")]
        Name,
        [StringValue("managed")]
        Managed
    }

    public enum SearchType
    {
        [StringValue("name")]
        Name,
        [StringValue("tag")]
        Tag
    }

    public enum SearchLocation
    {
        [StringValue("all")]
        All
    }

    public enum StreamingQuality
    {
        [StringValue("480")]
        SD,
        [StringValue("720")]
        HD,
        [StringValue("1080")]
        FHD
    }
}
