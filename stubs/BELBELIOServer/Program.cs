// Stand-in for the webhard API server, its upload/download file servers and the update feed.
// Start: mono BELBELIOServer.exe [--port 8080] [--host localhost] [--data data.json] [--user id:password:name]...
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BELBELIOServer
{
    /// <summary>
    /// What the stand-in starts with: port, users, quota per area, the update feed and the read-only
    /// data (notices, events, fax receipts, preset folders), all from one JSON file.
    /// </summary>
    public class Settings
    {
        public class UserEntry
        {
            public string id;
            public string password;
            public string name;
            public string passwordChangeYn = "N";
        }

        public class FolderEntry
        {
            public string owner;
            public string name;
            public string password;
            public bool favorite;
            // A share folder with no members yet; area "" (my folders) or "/backup".
            public bool share;
            public string area = "";
        }

        public int port = 8080;
        public long quota = 100L * 1024 * 1024;
        public string webcadVer = "";
        public List<UserEntry> users = new List<UserEntry>();
        public List<FolderEntry> folders = new List<FolderEntry>();
        public JObject adpterInfo = new JObject();
        public JArray notices = new JArray();
        public JArray events = new JArray();
        public JObject guestNotice;
        public JArray anonymousNotices = new JArray();
        public JArray faxReceipts = new JArray();

        public static Settings Load(string path)
        {
            return File.Exists(path) ? JsonConvert.DeserializeObject<Settings>(File.ReadAllText(path)) : new Settings();
        }

        public void AddUser(string spec)
        {
            string[] parts = spec.Split(new[] { ':' }, 3);
            users.RemoveAll(u => u.id == parts[0]);
            users.Add(new UserEntry { id = parts[0], password = parts.Length > 1 ? parts[1] : "", name = parts.Length > 2 ? parts[2] : parts[0] });
        }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json");
            string host = "localhost";
            int port = 0;
            var users = new List<string>();

            for (int i = 0; i < args.Length; i += 2)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                if (value == null || !(args[i] == "--port" || args[i] == "--host" || args[i] == "--data" || args[i] == "--user"))
                {
                    Console.Error.WriteLine("usage: BELBELIOServer.exe [--port N] [--host NAME] [--data FILE] [--user id:password:name]...");
                    return 2;
                }
                if (args[i] == "--port") port = int.Parse(value);
                if (args[i] == "--host") host = value;
                if (args[i] == "--data") data = value;
                if (args[i] == "--user") users.Add(value);
            }

            Settings settings = Settings.Load(data);
            users.ForEach(settings.AddUser);
            if (port > 0)
                settings.port = port;

            var server = new StandIn(settings);
            server.Start(String.Format("http://{0}:{1}/", host, settings.port));
            Console.WriteLine("BELBELIOServer listening on http://{0}:{1}/ with {2} users", host, settings.port, settings.users.Count);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
