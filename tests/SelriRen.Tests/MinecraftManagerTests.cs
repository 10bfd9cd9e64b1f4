using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace SelriRen.Tests
{
    public class MinecraftManagerTests : TempAppData
    {
        [Fact]
        public async Task ForgeIsInstalledOnlyAfterInstallForge()
        {
            var manager = new MinecraftManager(new LauncherSettings());

            Assert.False(await manager.CheckForgeInstalledAsync());
            await manager.InstallForgeAsync();
            Assert.True(await manager.CheckForgeInstalledAsync());
        }

        [Fact]
        public async Task LaunchStartsTheGameWithTheChosenRamAndName()
        {
            using (var server = new ContentServer())
            {
                server.ServeMoreZip("options.txt");
                var settings = new LauncherSettings { AdditionalFilesUrl = server.Url + "more.zip", MaxMemory = 6144 };
                PutJavaInPlace(settings);
                var manager = new MinecraftManager(settings);
                manager.SetOfflineSession("Tester");

                Assert.True(await manager.LaunchMinecraftAsync());

                string log = Path.Combine(settings.MinecraftPath, "logs", "latest.log");
                for (int wait = 0; wait < 100 && !File.Exists(log); wait++) Thread.Sleep(100);
                string commandLine = File.ReadAllText(log);
                Assert.Contains("javaw.exe ", commandLine);
                Assert.Contains("-Xmx6144M", commandLine);
                Assert.Contains("--username Tester", commandLine);
            }
        }

        // The Java and game stand-in from stubs/java, as java.exe and javaw.exe, as stubs/start.sh does.
        private static void PutJavaInPlace(LauncherSettings settings)
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "stubs", "java", "java.exe"))) root = Path.GetDirectoryName(root);
            string bin = Path.Combine(settings.JavaPath, "jdk-21.0.6+7-jre", "bin");
            Directory.CreateDirectory(bin);
            File.Copy(Path.Combine(root, "stubs", "java", "java.exe"), Path.Combine(bin, "java.exe"));
            File.Copy(Path.Combine(root, "stubs", "java", "java.exe"), Path.Combine(bin, "javaw.exe"));
        }
    }
}
