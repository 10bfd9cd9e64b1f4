// Stand-in for the CmlLib game-launching library's Forge installer: nothing is downloaded; it
// records the Forge version as installed in <game folder>/versions/<id>/<id>.json and reports that
// file as its progress.
using System;
using System.IO;
using System.Threading.Tasks;
using CmlLib.Core;
using CmlLib.Core.Installers;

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

        public Task<string> Install(string minecraftVersion, string forgeVersion, ForgeInstallOptions options)
        {
            string id = $"{minecraftVersion}-forge-{forgeVersion}";
            string jsonPath = _launcher.MinecraftPath.GetVersionJsonPath(id);
            Directory.CreateDirectory(Path.GetDirectoryName(jsonPath));
            options.FileProgress?.Report(new InstallerProgressChangedEventArgs { Name = Path.GetFileName(jsonPath) });
            File.WriteAllText(jsonPath,
                $"{{\"id\": \"{id}\", \"inheritsFrom\": \"{minecraftVersion}\", \"type\": \"release\"}}");
            long written = new FileInfo(jsonPath).Length;
            options.ByteProgress?.Report(new ByteProgress { TotalBytes = written, ProgressedBytes = written });
            return Task.FromResult(id);
        }
    }

    public class ForgeInstallOptions
    {
        public IProgress<InstallerProgressChangedEventArgs> FileProgress { get; set; }
        public IProgress<ByteProgress> ByteProgress { get; set; }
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
