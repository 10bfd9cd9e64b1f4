using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace SelriRen.Tests
{
    public class ModManagerTests : TempAppData
    {
        private readonly ContentServer _server = new ContentServer();
        private readonly LauncherSettings _settings;

        public ModManagerTests()
        {
            _settings = new LauncherSettings
            {
                ModListUrl = _server.Url + "modlist.json",
                AdditionalFilesUrl = _server.Url + "more.zip",
            };
            Directory.CreateDirectory(_settings.ModsPath);
        }

        private string Mod(string fileName) => Path.Combine(_settings.ModsPath, fileName);

        [Fact]
        public async Task UpdateModsSyncsTheModFolderAndUnpacksMoreZip()
        {
            byte[] changed = Encoding.UTF8.GetBytes("changed v2"), matching = Encoding.UTF8.GetBytes("matching"), missing = Encoding.UTF8.GetBytes("missing");
            _server.ServeMods(("changed", changed, changed), ("matching", matching, matching), ("missing", missing, missing));
            _server.ServeMoreZip("options.txt", "config/example.cfg");
            File.WriteAllText(Mod("changed.jar"), "changed v1");
            File.WriteAllBytes(Mod("matching.jar"), matching);
            File.WriteAllText(Mod("unlisted.jar"), "unlisted");

            await new ModManager(_settings).UpdateModsAsync();

            Assert.Equal(changed, File.ReadAllBytes(Mod("changed.jar")));
            Assert.Equal(missing, File.ReadAllBytes(Mod("missing.jar")));
            Assert.False(File.Exists(Mod("unlisted.jar")));
            Assert.DoesNotContain("/mods/matching.jar", _server.Requested);
            Assert.Equal("options.txt", File.ReadAllText(Path.Combine(_settings.MinecraftPath, "options.txt")));
            Assert.Equal("config/example.cfg", File.ReadAllText(Path.Combine(_settings.MinecraftPath, "config", "example.cfg")));
        }

        [Fact]
        public async Task BadDownloadFailsTheSyncAfterTheOtherModsAreDone()
        {
            byte[] good = Encoding.UTF8.GetBytes("good");
            _server.ServeMods(("corrupt", Encoding.UTF8.GetBytes("corrupt"), Encoding.UTF8.GetBytes("expected")), ("good", good, good));
            var progress = new ProgressLog();

            var error = await Assert.ThrowsAnyAsync<Exception>(() => new ModManager(_settings).UpdateModsAsync(progress));

            Assert.Contains("corrupt.jar", error.Message);
            Assert.Contains(progress.Statuses, status => status.StartsWith("Ошибка загрузки мода corrupt"));
            Assert.DoesNotContain("Все моды синхронизированы", progress.Statuses);
            Assert.Equal(good, File.ReadAllBytes(Mod("good.jar")));
        }

        [Fact]
        public async Task ZipEntriesOutsideTheGameFolderAreSkipped()
        {
            _server.ServeMoreZip("../escaped.txt", "inside.txt");

            await new ModManager(_settings).DownloadAndExtractAdditionalFilesAsync();

            Assert.False(File.Exists(Path.Combine(AppData, "escaped.txt")));
            Assert.True(File.Exists(Path.Combine(_settings.MinecraftPath, "inside.txt")));
        }

        [Fact]
        public async Task UnreachableModListThrows()
        {
            var error = await Assert.ThrowsAnyAsync<Exception>(() => new ModManager(_settings).UpdateModsAsync());

            Assert.StartsWith("Ошибка при синхронизации модов", error.Message);
        }

        public override void Dispose()
        {
            _server.Dispose();
            base.Dispose();
        }
    }
}
