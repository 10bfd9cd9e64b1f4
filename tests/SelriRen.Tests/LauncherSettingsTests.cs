using System;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace SelriRen.Tests
{
    public class LauncherSettingsTests : TempAppData
    {
        private string SettingsFile => Path.Combine(AppData, "settings.json");

        [Fact]
        public async Task SavedSettingsLoadBack()
        {
            var saved = new LauncherSettings
            {
                OfflineUsername = "Steve",
                MaxMemory = 8192,
                ModListUrl = "http://127.0.0.1:8000/modlist.json",
                AdditionalFilesUrl = "http://127.0.0.1:8000/more.zip",
            };
            await saved.SaveAsync(SettingsFile);

            var loaded = await LauncherSettings.LoadAsync(SettingsFile);

            Assert.Equal("Steve", loaded.OfflineUsername);
            Assert.Equal(8192, loaded.MaxMemory);
            Assert.Equal(saved.ModListUrl, loaded.ModListUrl);
            Assert.Equal(saved.AdditionalFilesUrl, loaded.AdditionalFilesUrl);
        }

        [Fact]
        public async Task InstallRootComesFromApplicationDataNotFromTheFile()
        {
            File.WriteAllText(SettingsFile, "{\"MinecraftPath\": \"/elsewhere\", \"OfflineUsername\": \"Alex\"}");

            var loaded = await LauncherSettings.LoadAsync(SettingsFile);

            Assert.Equal("Alex", loaded.OfflineUsername);
            Assert.Equal(Path.Combine(AppData, ".belvovel_minecraft"), loaded.MinecraftPath);
            Assert.Equal(Path.Combine(AppData, ".belvovel_minecraft", "mods"), loaded.ModsPath);
        }

        [Fact]
        public async Task MissingFileGivesDefaultsAndBrokenFileThrows()
        {
            var defaults = await LauncherSettings.LoadAsync(SettingsFile);
            Assert.Equal("Player", defaults.OfflineUsername);
            Assert.Equal(4096, defaults.MaxMemory);

            File.WriteAllText(SettingsFile, "not json");
            var error = await Assert.ThrowsAnyAsync<Exception>(() => LauncherSettings.LoadAsync(SettingsFile));
            Assert.StartsWith("Ошибка при загрузке настроек", error.Message);
        }
    }
}
