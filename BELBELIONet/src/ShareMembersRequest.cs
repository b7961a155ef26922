/*
 * Fetches the members shared on a folder with get /share/{n}/members, either asynchronously or
 * blocking, and answers per-user permission questions from that list. requestUsersFolderPermission
 * runs the blocking call, groups the returned role codes by encOwnerId and returns one user's
 * codes. hasUsersFolderPermission turns the wanted FolderPermissionType values into strings
 * through toStringValue and requires all of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BELBELIO.Common;
using Newtonsoft.Json;

namespace BELBELIO.Net
{
    /**
     * 폴더에 공유된 사용자 목록 조회
     */ 
    public class ShareMembersRequest : BELBELIORequest
    {
        [JsonIgnore]
        public long folderManagementNumber;

        public override string subPath()
        {
            return string.Format("/share/{0}/members", folderManagementNumber);
        } 

        public ShareMembersResponse requestSync()
        {
            return this.requestGetSync<ShareMembersResponse>();
        }

        public void request(Action<ShareMembersResponse> successHandler, Action<string> failedHandler)
        {
            this.request<ShareMembersResponse>(Method.get, successHandler, failedHandler);
        }

        /// <summary>
        /// Convenience overload that wraps the single code in a one-item list.
        /// </summary>
        public static bool hasUsersFolderPermission(long folderManagementId, string encLoginUserId, FolderPermissionType code)
        {
            List<FolderPermissionType> typeList = new List<FolderPermissionType>();
            typeList.Add(code);

            return hasUsersFolderPermission(folderManagementId, encLoginUserId, typeList);
        }

        /// <summary>
        /// True only if the user holds every requested code, and a null or empty permission list
        /// gives false. Example: with held codes ["A","B"], asking for A and B is true, while A and
        /// C is false. An empty types list with a non-empty permission list is true.
        /// </summary>
        public static bool hasUsersFolderPermission(long folderManagementId, string encLoginUserId, List<FolderPermissionType> types)
        {
            List<string> permissions = requestUsersFolderPermission(folderManagementId, encLoginUserId);
            if (permissions == null)
            {
                return false;
            }
            if (permissions.Count == 0)
            {
                return false;
            }


            List<string> requiredCodes = new List<string>();
            foreach (FolderPermissionType type in types)
            {
                requiredCodes.Add(type.toStringValue());
            }
            foreach (string code in requiredCodes)
            {
                if (!permissions.Contains(code))
                {
                    return false;
                }
            }
            return true;
        }

        public static List<string> requestUsersFolderPermission(long folderManagementId, string encLoginUserId)
        {
            // Maps each encOwnerId to all role codes returned for it, because one member can
            // appear in several role rows.
            Dictionary<string, List<string>> permissionDict = new Dictionary<string, List<string>>();


            ShareMembersRequest request = new ShareMembersRequest();
            request.folderManagementNumber = folderManagementId;

            ShareMembersResponse response = request.requestSync();
            if (response != null && response.isSuccess())
            {
                foreach (ShareMembersResponse.FolderCnrsUserRole role in response.folderCnrsUserRole)
                {
                    List<string> roleCodes;
                    // TryGetValue leaves roleCodes null for an owner not seen yet, so a list is
                    // created and stored before the code is added. Example: rows (x,A), (y,B),
                    // (x,C) give x→[A,C] and y→[B].
                    permissionDict.TryGetValue(role.encOwnerId, out roleCodes);
                    if (roleCodes == null)
                    {
                        roleCodes = new List<string>();
                        permissionDict.Add(role.encOwnerId, roleCodes);
                    }
                    roleCodes.Add(role.cnrsAuthorCode);
                }

                List<string> permissions;
                // Null when the user is not among the members, which hasUsersFolderPermission
                // treats as having no permission.
                permissionDict.TryGetValue(encLoginUserId, out permissions);
                return permissions;
            }
            else if (response != null && !response.isSuccess())
            {
                // A reply with a non-success code gives an empty list, and no reply at all gives
                // null below; hasUsersFolderPermission reads both as false.
                return new List<string>();
            }
            return null;

        }

    }
}
