using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Xml.Linq;
using Xunit;

namespace QuareLin.Tests
{
    public class StartTests
    {
        // WPF resolves a relative StartupUri from the assembly root and loads its compiled page
        // from OnlyQuareLin.g.resources; read both without loading WPF types.
        [Fact]
        public void StartupUriNamesACompiledPage()
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            string startupUri = (string)XDocument.Load(Path.Combine(baseDir, "App.xaml")).Root.Attribute("StartupUri");
            string page = Path.ChangeExtension(startupUri.TrimStart('/'), ".baml").ToLowerInvariant();

            Assembly program = Assembly.LoadFrom(Path.Combine(baseDir, "OnlyQuareLin.exe"));
            using (var resources = new ResourceReader(program.GetManifestResourceStream("OnlyQuareLin.g.resources")))
            {
                Assert.Contains(page, resources.Cast<DictionaryEntry>().Select(e => (string)e.Key));
            }
        }
    }
}
