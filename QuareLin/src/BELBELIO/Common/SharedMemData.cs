using System.Collections.Generic;
using QuareLin;

namespace BELBELIO.Common
{
    /// <summary>
    /// State of this run shared between windows: the explorer view that has focus and the
    /// locked folders unlocked with their password.
    /// </summary>
    public class SharedMemData
    {
        public static readonly SharedMemData instance = new SharedMemData();

        public BELBELIOExplorerView focusedExplorerView { get; set; }
        public HashSet<long> unlockedFolders { get; } = new HashSet<long>();

        public bool isUnlockFolder(long folderManagementNumber)
        {
            return unlockedFolders.Contains(folderManagementNumber);
        }

        public void unlockFolder(long folderManagementNumber)
        {
            unlockedFolders.Add(folderManagementNumber);
        }
    }
}
