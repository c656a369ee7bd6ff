/*
 * These tests copy the example host, the subassembly DLL and the proxy template into a fresh
 * temporary folder, run the host under mono and inspect its combined output and the proxy DLL it
 * leaves behind. They check that each of the four host calls reaches a built proxy. They check
 * that the proxy is rebuilt only when the template's write time is later than the proxy's. They
 * also check that a template that fails to compile produces a compile error message.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests
{
    // The class prepares its proxy once per process, so each run starts the example in a folder of its own.
    public class ProxyTests
    {
        private static string NewHostFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            foreach (string file in new string[] { "Example.exe", "Schutzeinrichtung.dll", "ProxyDllTemplate.tpl" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(folder, file));
            return folder;
        }

        private static string RunHost(string folder)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "Example.exe");
            start.WorkingDirectory = folder;
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            using (Process process = Process.Start(start))
            {
                // Standard output is read to its end before standard error, and the two are joined
                // into one string so that assertions match a message from either stream.
                string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        [Theory]
        [InlineData("GetInputParameters")]
        [InlineData("GetOutputParameters")]
        [InlineData("GetLogicalNames")]
        [InlineData("Draw")]
        public void EachCallReachesTheBuiltProxy(string methodName)
        {
            string folder = NewHostFolder();
            // One host run makes all four calls, so each theory case only checks that its own
            // method's line appears.
            Assert.Contains("Schutzeinrichtung_1." + methodName + " runs ab33edc9892f4b25b51620b900941423.xaml with runtime 11.0.659.0", RunHost(folder));
            Assert.True(File.Exists(Path.Combine(folder, "ab33edc9892f4b25b51620b900941423_Proxy.dll")));
        }

        [Fact]
        public void ProxyIsReusedUntilTheTemplateIsNewer()
        {
            string folder = NewHostFolder();
            string templatePath = Path.Combine(folder, "ProxyDllTemplate.tpl");
            RunHost(folder);
            DateTime proxyWriteTime = File.GetLastWriteTime(Path.Combine(folder, "ab33edc9892f4b25b51620b900941423_Proxy.dll"));
            // The edited template makes any proxy rebuilt from it print "rebuilt", which shows
            // whether a rebuild happened.
            File.WriteAllText(templatePath, File.ReadAllText(templatePath).Replace(" runs ", " rebuilt runs "));
            // A write time one minute before the proxy's means the existing proxy must be reused.
            File.SetLastWriteTime(templatePath, proxyWriteTime.AddMinutes(-1));
            Assert.DoesNotContain("rebuilt", RunHost(folder));
            File.SetLastWriteTime(templatePath, proxyWriteTime.AddMinutes(1));
            Assert.Contains("Schutzeinrichtung_1.Draw rebuilt runs", RunHost(folder));
            // With the template gone, the proxy built in the previous run still answers the calls.
            File.Delete(templatePath);
            Assert.Contains("Schutzeinrichtung_1.Draw rebuilt runs", RunHost(folder));
        }

        [Fact]
        public void TemplateThatDoesNotCompileIsReported()
        {
            string folder = NewHostFolder();
            // Text that is not C# makes the proxy build fail.
            File.WriteAllText(Path.Combine(folder, "ProxyDllTemplate.tpl"), "not C#");
            Assert.Contains("Failed to compile assembly from source!", RunHost(folder));
        }
    }
}
