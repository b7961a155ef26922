// Stand-in for the webhard API server, its upload/download file servers and the update feed:
// the in-memory state - accounts, sessions, and one tree of folders and files per user and area.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace BELBELIOServer
{
    class Account
    {
        public long no;
        public string id;
        public string password;
        public string name;
        public string encId;
        public string passwordChangeYn;
        public readonly Dictionary<string, Node> roots = new Dictionary<string, Node>();
    }

    class Login
    {
        public string sessionId;
        public Account user;
    }

    /// <summary>
    /// A folder or a file. Trashed nodes stay in their parent until deleted for good; a share
    /// folder (share) gives its members (account to role codes) their roles.
    /// </summary>
    class Node
    {
        public long id;
        public string area;
        public bool folder;
        public string name;
        public Node parent;
        public Account owner;
        public readonly List<Node> children = new List<Node>();
        public byte[] data = new byte[0];
        public string memo;
        public string password;
        public List<string> tags = new List<string>();
        public bool trashed;
        public bool favorite;
        public bool encoded;
        public bool share;
        public Login lockedBy;
        public int version = 1;
        public DateTime created = DateTime.Now;
        public DateTime updated = DateTime.Now;
        public Dictionary<Account, List<string>> members = new Dictionary<Account, List<string>>();
        public List<Comment> comments = new List<Comment>();

        public string path
        {
            get { return parent == null ? "/" : parent.path + name + "/"; }
        }

        public long size
        {
            get { return folder ? children.Sum(c => c.size) : data.Length; }
        }

        public IEnumerable<Node> live
        {
            get { return children.Where(c => !c.trashed); }
        }
    }

    class Comment
    {
        public string id;
        public long itemId;
        public string text;
        public Account writer;
        public DateTime date = DateTime.Now;
    }

    class Upload
    {
        public long no;
        public Account user;
        public Node folder;
        public string name;
        public long size;
        public List<byte> received = new List<byte>();
    }

    class Store
    {
        public static readonly string[] ownerRoles = { "owner", "header", "download", "upload", "preview", "delete", "comment" };
        public static readonly string[] areas = { "", "/backup", "/weboffice" };

        public readonly Settings settings;
        public readonly List<Account> accounts = new List<Account>();
        public readonly Dictionary<string, Login> logins = new Dictionary<string, Login>();
        public readonly Dictionary<long, Node> nodes = new Dictionary<long, Node>();
        public readonly Dictionary<long, Upload> uploads = new Dictionary<long, Upload>();
        public readonly Dictionary<string, KeyValuePair<Login, Node>> nonces = new Dictionary<string, KeyValuePair<Login, Node>>();
        public readonly Dictionary<string, object> exports = new Dictionary<string, object>();
        long lastId = 1000;

        public Store(Settings settings)
        {
            this.settings = settings;
            foreach (var entry in settings.users)
            {
                var account = new Account { no = NextId(), id = entry.id.ToLower(), password = entry.password, name = entry.name, passwordChangeYn = entry.passwordChangeYn };
                using (var sha = SHA1.Create())
                    account.encId = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes("owner:" + account.id))).Replace("-", "").Substring(0, 24);
                foreach (string area in areas)
                    account.roots[area] = Add(new Node { area = area, folder = true, name = area == "" ? "Home" : area.Substring(1), owner = account });
                accounts.Add(account);
            }
            foreach (var entry in settings.folders)
            {
                Account owner = FindAccount(entry.owner);
                if (owner != null)
                    Add(new Node { area = entry.area, folder = true, name = entry.name, password = entry.password, favorite = entry.favorite, share = entry.share, owner = owner, parent = owner.roots[entry.area] });
            }
        }

        public long NextId()
        {
            return ++lastId;
        }

        public Node Add(Node node)
        {
            node.id = NextId();
            nodes[node.id] = node;
            node.parent?.children.Add(node);
            return node;
        }

        public Account FindAccount(string id)
        {
            return id == null ? null : accounts.Find(a => a.id == id.ToLower() || a.encId == id);
        }

        /// <summary>
        /// The session id is the part of "Bearer {sid}:{cid}:{ckey}" or "BeforeBearer {sid}"
        /// before the first colon.
        /// </summary>
        public Login FindLogin(string authorization)
        {
            if (authorization == null)
                return null;
            var match = System.Text.RegularExpressions.Regex.Match(authorization, @"^\s*(?:Bearer|BeforeBearer)\s+([^:,\s]+)");
            Login login;
            return match.Success && logins.TryGetValue(match.Groups[1].Value, out login) ? login : null;
        }

        public bool Hidden(Node node)
        {
            for (Node n = node; n != null; n = n.parent)
                if (n.trashed && n != node)
                    return true;
            return false;
        }

        /// <summary>
        /// The roles the user holds on the node: all for its owner, else those of the nearest
        /// shared folder above it (empty when it is not shared with the user).
        /// </summary>
        public List<string> Roles(Account user, Node node)
        {
            if (node.owner == user)
                return ownerRoles.ToList();
            for (Node n = node; n != null; n = n.parent)
                if (n.members.ContainsKey(user))
                    return n.members[user];
            return new List<string>();
        }

        public Node SharedRoot(Node node)
        {
            for (Node n = node; n != null; n = n.parent)
                if (n.share)
                    return n;
            return null;
        }

        /// <summary>
        /// Id 0 is the user's root of the area; other ids must be a live node of that area the
        /// user may see, and a folder or a file as asked.
        /// </summary>
        public Node Find(Account user, string area, long id, bool? folder, int notFound = 33102)
        {
            Node node;
            if (id == 0 && folder != false)
                return user.roots[area];
            if (!nodes.TryGetValue(id, out node) || node.area != area || node.trashed || Hidden(node) || Roles(user, node).Count == 0 || (folder.HasValue && node.folder != folder.Value))
                throw new ApiError(notFound, (folder == false ? "File" : "Folder") + " not found: " + id);
            return node;
        }

        public void Need(Account user, Node node, string role)
        {
            if (!Roles(user, node).Contains(role))
                throw new ApiError(33107, "No " + role + " permission on " + node.id);
        }

        public string FreeName(Node folder, string name, Node except = null)
        {
            string candidate = name;
            for (int k = 1; folder.live.Any(c => c != except && c.name == candidate); k++)
                candidate = String.Format("{0} ({1})", name, k);
            return candidate;
        }

        public void CheckName(Node folder, string name, Node except = null)
        {
            if (String.IsNullOrEmpty(name))
                throw new ApiError(90400, "A name is required");
            if (folder.live.Any(c => c != except && c.name == name))
                throw new ApiError(33101, "The name is already in use: " + name);
        }

        public long Used(Account user, string area)
        {
            return nodes.Values.Where(n => n.owner == user && n.area == area && !n.folder).Sum(n => (long)n.data.Length);
        }

        public void CheckQuota(Account user, string area, long more)
        {
            if (Used(user, area) + more > settings.quota)
                throw new ApiError(33110, "Not enough storage");
        }

        public Node CopyInto(Node source, Node target)
        {
            if (!source.folder)
                CheckQuota(target.owner, target.area, source.data.Length);
            var copy = Add(new Node
            {
                area = target.area, folder = source.folder, name = FreeName(target, source.name), parent = target, owner = target.owner,
                data = source.data, memo = source.memo, tags = source.tags.ToList(), password = source.password
            });
            foreach (Node child in source.live.ToList())
                CopyInto(child, copy);
            return copy;
        }

        public static void NotInside(Node source, Node target)
        {
            for (Node n = target; n != null; n = n.parent)
                if (n == source)
                    throw new ApiError(33104, "A folder cannot go into itself");
        }

        public void MoveInto(Node source, Node target)
        {
            NotInside(source, target);
            if (source.area != target.area)
            {
                CopyInto(source, target);
                Remove(source);
                return;
            }
            source.parent.children.Remove(source);
            source.name = FreeName(target, source.name);
            source.parent = target;
            target.children.Add(source);
            source.updated = DateTime.Now;
        }

        public void Remove(Node node)
        {
            node.parent?.children.Remove(node);
            foreach (Node child in node.children.ToList())
                Remove(child);
            nodes.Remove(node.id);
        }

        public static string Date(DateTime date)
        {
            return date.ToString("yyyy-MM-dd HH:mm:ss") + ".0";
        }

        /// <summary>
        /// The FolderItem the client reads. folderType: 1 my folder, 2 my share folder, 3 shared
        /// with the viewer.
        /// </summary>
        public object Item(Node node, Account viewer)
        {
            List<string> roles = Roles(viewer, node);
            Node shared = SharedRoot(node);
            string folderType = node.owner != viewer ? "3" : shared != null ? "2" : "1";
            return new
            {
                id = node.id,
                type = node.folder ? "D" : "F",
                passwordYn = node.password != null ? "Y" : "N",
                favorited = node.favorite,
                folderType = folderType,
                name = node.name,
                path = node.parent != null ? node.parent.path : "/",
                extension = node.folder || !node.name.Contains(".") ? "" : node.name.Substring(node.name.LastIndexOf('.') + 1),
                size = node.size,
                fileVer = node.folder ? -1 : node.version,
                encOwnerId = node.owner.encId,
                memoYn = node.memo != null ? "Y" : "N",
                registrationDate = Date(node.created),
                updateDate = Date(node.updated),
                updtId = node.owner.id,
                parentId = node.parent != null ? node.parent.id.ToString() : "",
                roleUpload = roles.Contains("upload") ? "1" : "0",
                roleDownload = roles.Contains("download") ? "1" : "0",
                folderCnrsManageNo = shared != null ? shared.id.ToString() : ""
            };
        }

        public object Items(Node folder, IEnumerable<Node> items, Account viewer)
        {
            return new { id = folder.id, path = folder.path, name = folder.name, folderItems = items.Select(n => Item(n, viewer)).ToList() };
        }
    }
}
