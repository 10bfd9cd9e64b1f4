// Stand-in for the CmlLib game-launching library's Forge installer: nothing is downloaded; it
// records the Forge version as installed in <game folder>/versions/<id>/<id>.json.
using System.IO;
using System.Threading.Tasks;
using CmlLib.Core;

namespace CmlLib.Core.Installer.Forge
{
    public class ForgeInstaller
    {
        // Page that an installer would open while it works; the stand-in opens none.
        public static string ForgeAdUrl;

        private readonly MinecraftLauncher _launcher;

        public ForgeInstaller(MinecraftLauncher launcher)
        {
            _launcher = launcher;
        }

        public Task<string> Install(string minecraftVersion, string forgeVersion)
        {
            string id = $"{minecraftVersion}-forge-{forgeVersion}";
            string jsonPath = _launcher.MinecraftPath.GetVersionJsonPath(id);
            Directory.CreateDirectory(Path.GetDirectoryName(jsonPath));
            File.WriteAllText(jsonPath,
                $"{{\"id\": \"{id}\", \"inheritsFrom\": \"{minecraftVersion}\", \"type\": \"release\"}}");
            return Task.FromResult(id);
        }
    }
}

namespace CmlLib.Core.Installers
{
    public class InstallerProgressChangedEventArgs
    {
        public string Name { get; set; }
    }

    public class ByteProgress
    {
        public long TotalBytes { get; set; }
        public long ProgressedBytes { get; set; }

        public double ToRatio() => TotalBytes == 0 ? 0 : (double)ProgressedBytes / TotalBytes;
    }
}
