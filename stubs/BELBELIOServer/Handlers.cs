// Stand-in for the webhard API server, its upload/download file servers and the update feed:
// the API handlers, one per verb and path pattern, over the one model of Store.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace BELBELIOServer
{
    static partial class Handlers
    {
        public static void Register(StandIn s)
        {
            Store st = s.store;

            // Account and session
            s.On("POST", "/user/auth", c => LogIn(st, c), open: true);
            s.On("DELETE", "/user/auth", c => { if (c.login != null) st.logins.Remove(c.login.sessionId); return null; }, open: true);
            s.On("GET", "/user", c => new { userId = c.user.encId, nm = c.user.name });
            s.On("GET", "/user/ids", c => new { user = new { name = c.user.name, users = new[] { c.user.id } } });
            s.On("POST", "/user/usage", c => Capacity(st, c.user, "", st.Find(c.user, "", c.Long("folderManagementNumber"), true).size));
            s.On("POST", "/user/passwordChangeDelay", c => { c.user.passwordChangeYn = "N"; return null; });
            s.On("POST", "/user/searchUser", c => new { loginId = Known(st, c.Str("id")).id }, open: true);
            s.On("POST", "/share/searchUserInfo", c => { Account a = Known(st, c.Str("id")); return new { ownerId = a.no, loginId = a.id, email = "", nm = a.name, encOwnerId = a.encId }; });
            s.On("POST", "/signup/loginIdCheck", c => SignUpCheck(st, c.Str("id")), open: true);
            s.On("GET", "/adapter/version", c => new { adpterInfo = st.settings.adpterInfo }, open: true);

            // Listings, at the FolderType templates, in every area
            s.On("GET", @"/(?:items|directory)/(\d+)", c => List(st, c, c.Id(), n => true), area: true);
            s.On("GET", @"/(?:folders|sendbox)/(\d+)/items", c => List(st, c, c.Id(), n => true), area: true);
            s.On("GET", @"/folders/(\d+)/folders", c => List(st, c, c.Id(), n => n.folder), area: true);
            s.On("GET", @"/folders/(\d+)/personal", c => Personal(st, c), area: true);
            s.On("GET", "/share/items", c => Page(st, c, c.user.roots[c.area], SharedWith(st, c.user, c.area)), area: true);
            s.On("GET", "/trash/items", c => Page(st, c, c.user.roots[c.area], st.nodes.Values.Where(n => n.owner == c.user && n.area == c.area && n.trashed && !st.Hidden(n))), area: true);
            s.On("GET", "/favorites/items", c => Page(st, c, c.user.roots[c.area], st.nodes.Values.Where(n => n.favorite && n.area == c.area && !n.trashed && !st.Hidden(n) && st.Roles(c.user, n).Count > 0)), area: true);
            s.On("POST", "/weboffice/info", c => WebOfficeInfo(st, c));
            s.On("POST", @"/search/(name|tag)", c => Search(st, c));

            // Folders and files, in every area
            s.On("POST", "/folders", c => NewFolder(st, c, c.area), area: true);
            s.On("POST", "/weboffice/folders/create", c => NewFolder(st, c, "/weboffice"));
            s.On("GET", @"/folders/(\d+)", c => FolderMeta(st, st.Find(c.user, c.area, c.Id(), true)), area: true);
            s.On("GET", "/files/newfile", c => RecentFile(st, c.user));
            s.On("GET", @"/files/(\d+)", c => new { file = FileMeta(st.Find(c.user, c.area, c.Id(), false)) }, area: true);
            s.On("POST", @"/(folders|files)/(\d+)/rename", c => Rename(st, c), area: true);
            s.On("POST", @"/(folders|files)/(\d+)/(copy|move)", c => CopyOrMove(st, c), area: true);
            s.On("DELETE", @"/(folders|files)/(\d+)(;complete=true)?", c => Delete(st, c), area: true);
            s.On("DELETE", "/trash", c => { st.nodes.Values.Where(n => n.owner == c.user && n.area == c.area && n.trashed).ToList().ForEach(st.Remove); return null; }, area: true);
            s.On("POST", @"/folders/(\d+)/password/(confirm|set|unset)", c => Password(st, c), area: true);
            s.On("GET", @"/files/(\d+)/preview", c => Preview(st, c), area: true);
            s.On("GET", @"/files/(\d+)/lock", c => LockInfo(st.Find(c.user, c.area, c.Id(), false)), area: true);
            s.On("PUT", @"/files/(\d+)(?:;status=(True|False))?/lock", c => Lock(st, c), area: true);
            s.On("GET", @"/files/(\d+)/comments(?:/([^/]+))?", c => new { comments = Comments(st, c, false).Select(CommentJson).ToList() }, area: true);
            s.On("POST", @"/files/(\d+)/comments(?:/([^/]+))?", c => WriteComment(st, c), area: true);
            s.On("DELETE", @"/files/(\d+)/comments(?:/([^/]+))?", c => { var node = st.Find(c.user, c.area, c.Id(), false); Comments(st, c, true).ForEach(x => node.comments.Remove(x)); return null; }, area: true);
            s.On("POST", @"/memo/(\d+);type=(d|f)", c => { Item(st, c).memo = Required(c, "memo"); return null; });
            s.On("DELETE", @"/memo/(\d+);type=(d|f)", c => { Item(st, c).memo = null; return null; });
            s.On("GET", @"/tag/(\d+);type=(d|f)", c => TagList(st, c));
            s.On("POST", @"/tag/(\d+);type=(d|f)", c => { var n = Item(st, c); string tag = Required(c, "tag"); if (!n.tags.Contains(tag)) n.tags.Add(tag); return null; });
            s.On("DELETE", @"/tag/(\d+);type=(d|f)", c => { Item(st, c).tags.Clear(); return null; });

            // Sharing
            s.On("GET", @"/share/(\d+)", c => SharePermission(st, c));
            s.On("POST", @"/share/(\d+);requestType=d", c => Share(st, c, c.body as JArray, "userName", FirstShareRoles));
            s.On("GET", @"/share/(\d+)/members", c => Members(st, c));
            s.On("POST", @"/share/(\d+)/members", c => Share(st, c, c.body as JArray, "userLoginId", ModifiedRoles));
            s.On("DELETE", @"/share/(\d+)/members", c => RemoveMember(st, c));

            // Backup
            s.On("GET", "/backup/storage", c => Capacity(st, c.user, "/backup", st.Used(c.user, "/backup")));
            s.On("POST", "/backup/store", c => Transfer(st, c, "", "/backup"));
            s.On("POST", "/backup/restore", c => Transfer(st, c, "/backup", ""));
            s.On("POST", "/backup/callback", c => BackupCallback(st, c, "", "/backup"));
            s.On("POST", "/backup/restore/callback", c => BackupCallback(st, c, "/backup", ""));
            s.On("POST", "/backup/alert", c => { if (st.FindAccount(c.Str("userId")) != c.user) throw new ApiError(33107, "Not your account"); return null; });
            s.On("POST", "/backup/changeType", c => ChangeType(st, c));

            RegisterOthers(s);
            RegisterTransfers(s);
        }

        static object LogIn(Store st, Call c)
        {
            Login login = c.login;
            if (c.Str("id") != null)
            {
                Account account = st.FindAccount(c.Str("id"));
                if (account == null || account.id != c.Str("id").ToLower())
                    throw new ApiError(32019, "웹하드 아이디를 확인할 수 없습니다.");
                if (account.password != c.Str("password"))
                    throw new ApiError(32020, "아이디, 비밀번호를 확인해주세요.");
                login = new Login { sessionId = Guid.NewGuid().ToString("N"), user = account };
                st.logins[login.sessionId] = login;
            }
            else if (login == null)
            {
                throw new ApiError(11004, "유효한 세션이 아닙니다");
            }

            Account user = login.user;
            return new
            {
                passwordChangeYn = user.passwordChangeYn, freeYn = "N", couponYn = "N", guestYn = "N", nm = user.name,
                session = new { sessionId = login.sessionId, userId = user.encId, guestYn = "N", couponYn = "N", freeYn = "N", nm = user.name }
            };
        }

        static Account Known(Store st, string id)
        {
            Account account = st.FindAccount(id);
            if (account == null || account.id != id.ToLower())
                throw new ApiError(38004, "웹하드 아이디를 확인할 수 없습니다.");
            return account;
        }

        static object SignUpCheck(Store st, string id)
        {
            if (String.IsNullOrWhiteSpace(id))
                throw new ApiError(90400, "id is required");
            if (st.FindAccount(id) != null)
                throw new ApiError(32021, "The id is already in use: " + id);
            return null;
        }

        static object Capacity(Store st, Account user, string area, long used)
        {
            return new { capacity = new { total = st.settings.quota, used = used, usable = st.settings.quota - st.Used(user, area) } };
        }

        static string Required(Call c, string key)
        {
            string value = c.Str(key);
            if (String.IsNullOrEmpty(value))
                throw new ApiError(90400, key + " is required");
            return value;
        }

        /// <summary>
        /// limit 0 answers all; order "managed" sorts by id, "name" puts folders first by name.
        /// </summary>
        static object Page(Store st, Call c, Node folder, IEnumerable<Node> items)
        {
            int limit, offset;
            int.TryParse(c.query["limit"], out limit);
            int.TryParse(c.query["offset"], out offset);
            items = c.query["order"] == "managed" ? items.OrderBy(n => n.id) : items.OrderBy(n => n.folder ? 0 : 1).ThenBy(n => n.name, StringComparer.Ordinal);
            items = items.Skip(offset);
            return st.Items(folder, limit > 0 ? items.Take(limit) : items, c.user);
        }

        static object List(Store st, Call c, long id, Func<Node, bool> filter)
        {
            Node folder = st.Find(c.user, c.area, id, true);
            return Page(st, c, folder, folder.live.Where(filter));
        }

        static IEnumerable<Node> SharedWith(Store st, Account user, string area)
        {
            return st.nodes.Values.Where(n => n.area == area && n.members.ContainsKey(user) && !n.trashed && !st.Hidden(n));
        }

        /// <summary>
        /// My folders, and at the top also the folders others shared with me.
        /// </summary>
        static object Personal(Store st, Call c)
        {
            Node folder = st.Find(c.user, c.area, c.Id(), true);
            var items = folder.live.Where(n => n.folder);
            if (folder.parent == null)
                items = items.Concat(SharedWith(st, c.user, c.area));
            return Page(st, c, folder, items);
        }

        static object WebOfficeInfo(Store st, Call c)
        {
            Node folder = st.Find(c.user, "/weboffice", c.Long("id"), true);
            foreach (string name in (c.Str("path") ?? "").Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                folder = folder.live.FirstOrDefault(n => n.folder && n.name == name);
                if (folder == null)
                    throw new ApiError(33102, "No such path: " + c.Str("path"));
            }
            return Page(st, c, folder, folder.live);
        }

        static object Search(Store st, Call c)
        {
            bool byTag = c.match.Groups[1].Value == "tag";
            string word = byTag ? c.Str("tag") ?? c.Str("keywork") : c.Str("keywork");
            if (String.IsNullOrEmpty(word))
                throw new ApiError(90400, "Nothing to search for");
            var found = st.nodes.Values.Where(n => n.area == "" && n.parent != null && !n.trashed && !st.Hidden(n) && st.Roles(c.user, n).Count > 0
                && (byTag ? n.tags.Contains(word) : n.name.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0));
            return Page(st, c, c.user.roots[""], found);
        }

        static object NewFolder(Store st, Call c, string area)
        {
            Node parent = st.Find(c.user, area, c.Long("upperFolderManagementNumber"), true);
            st.Need(c.user, parent, "upload");
            string name = Required(c, "folderName");
            string dup = c.Str("checkFolderDup") ?? "";
            if (dup.Equals("Y", StringComparison.OrdinalIgnoreCase) || dup.Equals("true", StringComparison.OrdinalIgnoreCase))
                st.CheckName(parent, name);
            else
                name = st.FreeName(parent, name);
            Node folder = st.Add(new Node { area = area, folder = true, name = name, parent = parent, owner = parent.owner });
            return new { folder = new { folderLevel = 1, folderName = folder.name, folderManagementNumber = folder.id, upperFolderManagementNumber = parent.id } };
        }

        static object FolderMeta(Store st, Node n)
        {
            return new
            {
                folder = new
                {
                    folderManagementNumber = n.id, folderPasswordYn = n.password != null ? "Y" : "N", usId = n.owner.no,
                    upperFolderManageNo = n.parent != null ? n.parent.id.ToString() : "", folderSe = st.SharedRoot(n) != null ? "SG" : "N",
                    memo = n.memo, registDt = Store.Date(n.created), updtDt = Store.Date(n.updated), encOwnerId = n.owner.encId
                }
            };
        }

        static object FileMeta(Node n)
        {
            return new
            {
                passwordYn = n.parent.password != null ? "Y" : "N", folderManagementNumber = n.parent.id.ToString(), fileManagementNumber = n.id.ToString(),
                fileVersion = n.version, fileName = n.name, fileSize = n.size, path = n.parent.path, memo = n.memo, fileHashcodeValue = Hash(n.data),
                tag = String.Join(",", n.tags), fileEncOwnerId = n.owner.encId, registDate = Store.Date(n.created), updateDate = Store.Date(n.updated)
            };
        }

        static string Hash(byte[] data)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", "").ToLower();
        }

        static object RecentFile(Store st, Account user)
        {
            Node n = st.nodes.Values.Where(x => x.owner == user && x.area == "" && !x.folder && !x.trashed && !st.Hidden(x)).OrderBy(x => x.updated).ThenBy(x => x.id).LastOrDefault();
            if (n == null)
                throw new ApiError(33102, "No file yet");
            return new
            {
                file = new
                {
                    folderType = "1", folderManagementNumber = n.parent.id, fileManagementNumber = n.id, fileVersion = n.version, fileName = n.name,
                    fileSize = n.size, path = n.parent.path, memo = n.memo, tag = n.tags, fileOwnerId = n.owner.no, updateDate = Store.Date(n.updated)
                }
            };
        }

        static Node Source(Store st, Call c)
        {
            Node node = st.Find(c.user, c.area, c.Id(2), c.match.Groups[1].Value == "folders");
            if (node.parent == null)
                throw new ApiError(33104, "The top folder cannot be changed");
            return node;
        }

        static object Rename(Store st, Call c)
        {
            Node node = Source(st, c);
            st.Need(c.user, node, "upload");
            string name = c.Str(node.folder ? "folderName" : "fileName");
            st.CheckName(node.parent, name, node);
            node.name = name;
            node.updated = DateTime.Now;
            return null;
        }

        static object CopyOrMove(Store st, Call c)
        {
            Node node = Source(st, c);
            Node target = st.Find(c.user, c.area, c.Long("folderManagementNumber"), true, 33103);
            st.Need(c.user, target, "upload");
            if (c.match.Groups[3].Value == "copy")
            {
                Store.NotInside(node, target);
                st.CopyInto(node, target);
            }
            else
            {
                st.Need(c.user, node, "delete");
                st.MoveInto(node, target);
            }
            return null;
        }

        static object Delete(Store st, Call c)
        {
            Node node = Source(st, c);
            st.Need(c.user, node, "delete");
            if (c.match.Groups[3].Success)
                st.Remove(node);
            else
                node.trashed = true;
            node.updated = DateTime.Now;
            return null;
        }

        /// <summary>
        /// confirm checks the password; set and unset first check prePassword against the one set.
        /// </summary>
        static object Password(Store st, Call c)
        {
            Node node = st.Find(c.user, c.area, c.Id(), true);
            string action = c.match.Groups[2].Value;
            string given = action == "confirm" ? c.Str("password") : c.Str("prePassword");
            if (action != "confirm" && node.owner != c.user)
                throw new ApiError(33107, "Only the owner sets the password");
            if (node.password != null && node.password != given || action == "confirm" && node.password == null)
                throw new ApiError(33105, "비밀번호가 일치하지 않습니다.");
            if (action != "confirm")
                node.password = action == "set" ? Required(c, "password") : null;
            return null;
        }

        static object Preview(Store st, Call c)
        {
            Node node = st.Find(c.user, c.area, c.Id(), false);
            st.Need(c.user, node, "preview");
            var ids = node.parent.live.Where(n => !n.folder).OrderBy(n => n.name, StringComparer.Ordinal).Select(n => n.id.ToString()).ToList();
            return new { total = ids.Count, ids = ids };
        }

        static object LockInfo(Node node)
        {
            return new { file = new { isLock = node.lockedBy != null, sessionId = node.lockedBy?.sessionId } };
        }

        /// <summary>
        /// A plain change toggles the lock; ;status=True|False sets it. Only the locking session
        /// may release it.
        /// </summary>
        static object Lock(Store st, Call c)
        {
            Node node = st.Find(c.user, c.area, c.Id(), false);
            bool wanted = c.match.Groups[2].Success ? c.match.Groups[2].Value == "True" : node.lockedBy == null;
            if (node.lockedBy != null && node.lockedBy != c.login)
                throw new ApiError(33106, "The file is locked by another session");
            node.lockedBy = wanted ? c.login : null;
            return LockInfo(node);
        }

        static List<Comment> Comments(Store st, Call c, bool mine)
        {
            Node node = st.Find(c.user, c.area, c.Id(), false);
            string id = c.match.Groups[2].Value;
            var found = node.comments.Where(x => (id == "" || x.id == id) && (!mine || x.writer == c.user || node.owner == c.user)
                && (!mine || id != "" || x.text == c.Str("comment"))).ToList();
            if (found.Count == 0 && (id != "" || mine))
                throw new ApiError(33102, "Comment not found");
            return found;
        }

        static object CommentJson(Comment x)
        {
            return new { id = x.id, folderItemId = x.itemId, folderItemType = "F", comment = x.text, drawing = "", register = x.writer.no, updusr = x.writer.no, registDt = Store.Date(x.date), updtDt = Store.Date(x.date) };
        }

        static object WriteComment(Store st, Call c)
        {
            Node node = st.Find(c.user, c.area, c.Id(), false);
            st.Need(c.user, node, "comment");
            string text = Required(c, "comment");
            if (c.match.Groups[2].Value != "")
            {
                Comment old = Comments(st, c, false).First();
                if (old.writer != c.user)
                    throw new ApiError(33107, "Not your comment");
                old.text = text;
                old.date = DateTime.Now;
                return null;
            }
            node.comments.Add(new Comment { id = "ORF" + st.NextId().ToString("D16"), itemId = node.id, text = text, writer = c.user });
            return null;
        }

        static Node Item(Store st, Call c)
        {
            return st.Find(c.user, "", c.Id(), c.match.Groups[2].Value == "d");
        }

        static object TagList(Store st, Call c)
        {
            Node node = Item(st, c);
            string kind = c.match.Groups[2].Value;
            return new { tag = node.tags.Select(t => new { name = t, flfldrManageNo = node.id.ToString(), flfldrSe = kind }).ToList() };
        }
    }
}
