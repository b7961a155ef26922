// Stand-in for the webhard API server, its upload/download file servers and the update feed:
// sharing, backup, export, notices, fax, web CAD and encoding handlers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace BELBELIOServer
{
    static partial class Handlers
    {
        static void RegisterOthers(StandIn s)
        {
            Store st = s.store;
            JArray fax = st.settings.faxReceipts;

            s.On("POST", "/export/(url|email|id)", c => Export(st, c));
            s.On("GET", "/notice/items", c => new { items = st.settings.notices.Where(n => (string)n["usable"] == "Y" && (string)n["activeAt"] == "Y").ToList() }, open: true);
            s.On("GET", "/notice/guest", c => new { guestNotice = st.settings.guestNotice ?? throw new ApiError(36001, "No guest notice") }, open: true);
            s.On("GET", "/event/list", c => new { events = st.settings.events.Where(e => String.CompareOrdinal((string)e["endDate"], DateTime.Today.ToString("yyyy-MM-dd")) >= 0).ToList() }, open: true);
            s.On("GET", @"/annonymous/([^/]+)/(\d+);type=(d|f)", c => Anonymous(st, c), open: true);
            s.On("GET", @"/fax/([^/?]+)/receiver/confirm", c => new
            {
                id = (string)(fax.FirstOrDefault(r => (string)r["faxNumber"] == c.match.Groups[1].Value && (c.query["sender"] == null || (string)r["sender"] == c.query["sender"])
                    && (c.query["count"] == null || (string)r["pages"] == c.query["count"])) ?? throw new ApiError(36002, "No fax for " + c.match.Groups[1].Value))["receiver"]
            });
            s.On("POST", "/fax/check", c =>
            {
                JToken receipt = fax.FirstOrDefault(r => (string)r["receiptNumber"] == Required(c, "faxReceiptNumber")) ?? throw new ApiError(36002, "No such fax receipt");
                if (st.FindAccount((string)receipt["receiver"]) != c.user)
                    throw new ApiError(33107, "The fax is not yours");
                return null;
            });
            s.On("POST", "/webcad/session", c =>
            {
                long id;
                long.TryParse(c.Str("id"), out id);
                st.Need(c.user, st.Find(c.user, "", id, false), "preview");
                DateTime now = DateTime.Now;
                return new { session = new { sessionId = Guid.NewGuid().ToString("N"), sessionCreatDt = Store.Date(now), sessionEndDt = Store.Date(now.AddHours(1)) } };
            });
            s.On("GET", "/webcad/version", c => new { webcadVer = String.IsNullOrEmpty(st.settings.webcadVer) ? throw new ApiError(36001, "No web CAD version") : st.settings.webcadVer });
            s.On("GET", "/encode/callback", c => EncodeCallback(st, c));
            s.On("GET", @"/encode/(\d+);resolution=(480|720|1080)/streaming", c =>
            {
                Node file = st.Find(c.user, "", c.Id(), false);
                st.Need(c.user, file, "preview");
                if (!file.encoded)
                    throw new ApiError(34001, "The file is not encoded yet");
                string resolution = c.match.Groups[2].Value;
                return new { streaming = new { resolution = resolution, streamingUrl = String.Format("{0}/streaming/{1}/{2}p.m3u8", c.baseUrl, file.id, resolution) } };
            });
        }

        static object SharePermission(Store st, Call c)
        {
            Node n = st.Find(c.user, "", c.Id(), true);
            Node root = st.SharedRoot(n);
            List<string> roles = root == null || root.members.Count == 0 ? new List<string>() : st.Roles(c.user, n);
            string commonNo = root == null ? "" : root.id.ToString();
            return new
            {
                folder = new
                {
                    usId = n.owner.no, shared = root != null, encOwnerId = n.owner.encId, folderManagementNumber = n.id.ToString(), folderCommonOwnershipManagementNumber = commonNo,
                    folderCnrs = root == null ? null : new
                    {
                        folderManagementNumber = n.id, folderCommonOwnershipManagementNumber = commonNo,
                        folderCnrsRoles = roles.Select(r => new { folderCnrsManageNo = commonNo, usid = c.user.no, cnrsAuthorCode = r, register = n.owner.no }).ToList()
                    }
                }
            };
        }

        static List<string> FirstShareRoles(JObject entry)
        {
            var roles = new List<string> { "header" };
            foreach (string code in new[] { "upload", "download", "delete", "preview", "comment" })
                if ((string)entry["userRole" + Char.ToUpper(code[0]) + code.Substring(1)] == "Y")
                    roles.Add(code);
            return roles;
        }

        static List<string> ModifiedRoles(JObject entry)
        {
            var roles = (entry["folderCnrsRoles"] as JArray ?? new JArray()).Select(r => (string)r["cnrsAuthorCode"]).Distinct().ToList();
            if (roles.Any(r => r == null || !Store.ownerRoles.Contains(r)))
                throw new ApiError(90400, "Unknown role code");
            return roles;
        }

        /// <summary>
        /// The first share (userName and Y/N flags) and the later change (userLoginId and role
        /// codes) both give the full list of members besides the owner.
        /// </summary>
        static object Share(Store st, Call c, JArray list, string nameKey, Func<JObject, List<string>> roles)
        {
            Node folder = st.Find(c.user, "", c.Id(), true);
            if (folder.owner != c.user || folder.parent == null)
                throw new ApiError(33107, "Only the owner shares a folder");
            if (list == null)
                throw new ApiError(90400, "A list of users is required");
            bool first = nameKey == "userName";
            if (first && folder.members.Count > 0)
                throw new ApiError(33108, "The folder is already shared");
            var members = new Dictionary<Account, List<string>>();
            foreach (JObject entry in list)
            {
                Account account = Known(st, (string)entry[nameKey] ?? "");
                if (account != c.user)
                    members[account] = roles(entry);
            }
            folder.members = members;
            folder.share = true;
            return null;
        }

        /// <summary>
        /// One row per user per role, the owner's rows first; each row carries the user's encOwnerId.
        /// </summary>
        static object Members(Store st, Call c)
        {
            Node n = st.Find(c.user, "", c.Id(), true);
            Node root = st.SharedRoot(n) ?? n;
            var rows = new List<object>();
            var users = new[] { new KeyValuePair<Account, List<string>>(root.owner, Store.ownerRoles.ToList()) }.Concat(root.members);
            foreach (var user in users)
                rows.AddRange(user.Value.Select(code => new
                {
                    folderCnrsManageNo = root.id.ToString(), usid = user.Key.no.ToString(), nm = user.Key.name, loginId = user.Key.id, cnrsAuthorCode = code,
                    register = root.owner.no.ToString(), encOwnerId = user.Key.encId
                }));
            return new { folderManageNo = n.id, folderCnrsUserRole = rows };
        }

        static object RemoveMember(Store st, Call c)
        {
            Node folder = st.Find(c.user, "", c.Id(), true);
            if (folder.owner != c.user)
                throw new ApiError(33107, "Only the owner changes the members");
            if (!folder.members.Remove(Known(st, c.Str("id") ?? "")))
                throw new ApiError(33109, "Not a member of the folder");
            return null;
        }

        static List<Node> Listed(Store st, Call c, string area)
        {
            var items = c.body?["items"] as JArray;
            if (items == null || items.Count == 0)
                throw new ApiError(90400, "items are required");
            return items.Select(i => st.Find(c.user, area, (long)i["id"], (string)i["type"] == "D")).ToList();
        }

        /// <summary>
        /// backup/store and backup/restore: copy (checkedCopy) or move the items between the
        /// normal and the backup tree, within the target area's quota.
        /// </summary>
        static object Transfer(Store st, Call c, string from, string to)
        {
            Node target = st.Find(c.user, to, c.Long("folderId"), true, 33103);
            List<Node> items = Listed(st, c, from);
            st.CheckQuota(target.owner, to, items.Sum(n => n.size));
            bool copy = c.Str("checkedCopy") == "True";
            foreach (Node item in items)
            {
                if (!copy)
                    st.Need(c.user, item, "delete");
                if (copy)
                    st.CopyInto(item, target);
                else
                    st.MoveInto(item, target);
            }
            return null;
        }

        /// <summary>
        /// The file server reports a copy between the trees: a failed copy is removed, a
        /// successful one must match its origin.
        /// </summary>
        static object BackupCallback(Store st, Call c, string from, string to)
        {
            Node origin = st.Find(c.user, from, c.Long("originFileManagementNumber"), false);
            Node copy = st.Find(c.user, to, c.Long("backupFileManagementNumber"), false);
            if (c.Str("isSuccess") != "True")
                st.Remove(copy);
            else if (Hash(copy.data) != Hash(origin.data))
                throw new ApiError(33111, "The copy differs from its origin");
            return null;
        }

        static object ChangeType(Store st, Call c)
        {
            Node target = st.Find(c.user, "/backup", c.Long("folderId"), true, 33103);
            foreach (Node item in Listed(st, c, "/backup"))
                st.MoveInto(item, target);
            return null;
        }

        static object Export(Store st, Call c)
        {
            string kind = c.match.Groups[1].Value;
            var ids = (c.body?["fileIds"] as JArray)?.Select(t => (long)t).ToList();
            if (ids == null || ids.Count == 0)
                throw new ApiError(90400, "fileIds are required");
            ids.ForEach(id => st.Need(c.user, st.Find(c.user, "", id, false), "download"));
            DateTime start, expire;
            string[] formats = { "yyyy-MM-dd", "yyyyMMdd", "yyyy-MM-dd HH:mm:ss", "yyyyMMddHHmmss" };
            if (!DateTime.TryParseExact(c.Str("startDate"), formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out start)
                || !DateTime.TryParseExact(c.Str("expireDate"), formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out expire) || expire < start || c.Long("limit") < 0)
                throw new ApiError(90400, "startDate, expireDate and limit must make a valid period");
            var to = (c.body["to"] as JArray)?.Select(t => (string)t).ToList() ?? new List<string>();
            if (kind != "url" && to.Count == 0 || kind == "email" && to.Any(a => a == null || !a.Contains("@")))
                throw new ApiError(90400, "Valid recipients are required");
            if (kind == "id")
                to.ForEach(a => Known(st, a));
            string token = Guid.NewGuid().ToString("N").Substring(0, 16);
            st.exports[token] = new { kind, ids, limit = c.Long("limit"), start, expire, to, owner = c.user.id };
            return new { url = String.Format("{0}/export/{1}?fileIds={2}", c.baseUrl, token, String.Join(",", ids)) };
        }

        static object Anonymous(Store st, Call c)
        {
            JToken notice = st.settings.anonymousNotices.FirstOrDefault(a => (string)a["manageNo"] == c.match.Groups[1].Value)
                ?? throw new ApiError(36001, "No notice for " + c.match.Groups[1].Value);
            return new { annonymousNotice = new { noticeId = (long)notice["noticeId"], id = c.Id(2), notice = (string)notice["notice"] } };
        }

        static object EncodeCallback(Store st, Call c)
        {
            long id;
            int total, done;
            if (!long.TryParse(c.query["fileid"], out id) || !int.TryParse(c.query["trcnt"], out total) || !int.TryParse(c.query["completecnt"], out done) || total <= 0 || done < 0 || done > total)
                throw new ApiError(90400, "fileid, trcnt and completecnt must be numbers");
            st.Find(c.user, "", id, false).encoded = done == total;
            return null;
        }
    }
}
