using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace RD_ViewRender.Tests
{
    // Each test starts the stand-in Rhino under Mono on a plug-in folder, with HOME (Documents and
    // Mono's registry) in a fresh temporary folder.
    public class PlugInLoadTests : IDisposable
    {
        private readonly string built = AppDomain.CurrentDomain.BaseDirectory;
        private readonly string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly string home, data, plugIn;

        public PlugInLoadTests()
        {
            home = Path.Combine(root, "home");
            // This is the default data folder that a first load is expected to fill.
            data = Path.Combine(home, "Norviren.net", "RhinoDiamond", "ViewRender");
            plugIn = Path.Combine(root, "plugin", "RD_ViewRender.rhp");
            Directory.CreateDirectory(Path.Combine(root, "plugin", "sub"));
            File.Copy(Path.Combine(built, "RD_ViewRender.rhp"), plugIn);
            File.WriteAllText(Path.Combine(root, "plugin", "data.txt"), "bundled");
            File.WriteAllText(Path.Combine(root, "plugin", "sub", "inner.txt"), "inner");
            File.WriteAllText(Path.ChangeExtension(plugIn, "rui"), "toolbar");
            File.WriteAllText(Path.ChangeExtension(plugIn, "RHP"), "plug-in");
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        private string Load()
        {
            var start = new ProcessStartInfo("mono", string.Format("\"{0}\" \"{1}\"", Path.Combine(built, "Rhino.exe"), plugIn));
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.EnvironmentVariables["HOME"] = home;
            // ReadToEnd returns only after Rhino closes its output, so Load waits for the process
            // to finish.
            string output = Process.Start(start).StandardOutput.ReadToEnd();
            // Program prints the plug-in name and the code returned by OnLoad, so every load must
            // end in Success.
            Assert.Contains("RD_ViewRender: Success", output);
            return output;
        }

        private string RegistryValues()
        {
            // Single fails unless exactly one values.xml exists under .mono, which means the
            // plug-in made exactly one key.
            return Directory.GetFiles(Path.Combine(home, ".mono"), "values.xml", SearchOption.AllDirectories).Single();
        }

        // A first load makes the key; the Location it recorded is then changed as a user would.
        private void SetLocation(string location)
        {
            Load();
            string values = RegistryValues();
            File.WriteAllText(values, File.ReadAllText(values).Replace(data, location));
        }

        [Fact]
        public void FirstLoadCopiesBundledFilesAndRecordsLocation()
        {
            Load();
            Assert.Equal("bundled", File.ReadAllText(Path.Combine(data, "data.txt")));
            Assert.True(File.Exists(Path.Combine(data, "sub", "inner.txt")));
            Assert.Equal(new[] { "data.txt" }, Directory.GetFiles(data).Select(Path.GetFileName));
            // The path must be the entire text of an XML element.
            Assert.Contains(">" + data + "<", File.ReadAllText(RegistryValues()));
        }

        [Fact]
        public void LaterLoadFollowsLocationAndKeepsExistingFiles()
        {
            string moved = Path.Combine(root, "moved");
            Directory.CreateDirectory(moved);
            File.WriteAllText(Path.Combine(moved, "data.txt"), "edited");
            SetLocation(moved);
            // After Trim, the output must be exactly the Success line, so a later load prints
            // nothing else.
            Assert.Equal("RD_ViewRender: Success", Load().Trim());
            Assert.Equal("edited", File.ReadAllText(Path.Combine(moved, "data.txt")));
            // The moved folder held only data.txt, so the load adds missing files and leaves the
            // edited one unchanged.
            Assert.True(File.Exists(Path.Combine(moved, "sub", "inner.txt")));
        }

        [Fact]
        public void FailureIsReportedAndPlugInStillLoads()
        {
            string file = Path.Combine(root, "file");
            File.WriteAllText(file, string.Empty);
            // The location now names a file instead of a folder, so copying must fail. The error
            // must still mention the path, and Load still requires Success.
            SetLocation(file);
            Assert.Contains(file, Load());
        }
    }
}
