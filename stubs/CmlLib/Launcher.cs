// Stand-in for the CmlLib game-launching library: the game, its Java runtime and download servers
// are not rebuilt. It keeps installed versions as <game folder>/versions/<id>/<id>.json and builds
// the Java process that would start the game; only the members SelriRen calls.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CmlLib.Core.ProcessBuilder;
using CmlLib.Core.VersionMetadata;

namespace CmlLib.Core
{
    public class MinecraftPath
    {
        public MinecraftPath(string basePath)
        {
            BasePath = basePath;
        }

        public string BasePath { get; }

        public string Versions => Path.Combine(BasePath, "versions");

        public string GetVersionJsonPath(string id) => Path.Combine(Versions, id, id + ".json");
    }

    public class MinecraftLauncher
    {
        public MinecraftLauncher(MinecraftPath path)
        {
            MinecraftPath = path;
        }

        public MinecraftPath MinecraftPath { get; }

        public Task<IEnumerable<MVersionMetadata>> GetAllVersionsAsync()
        {
            IEnumerable<MVersionMetadata> versions = Directory.Exists(MinecraftPath.Versions)
                ? Directory.GetDirectories(MinecraftPath.Versions)
                    .Select(Path.GetFileName)
                    .Where(id => File.Exists(MinecraftPath.GetVersionJsonPath(id)))
                    .Select(id => new MVersionMetadata(id))
                    .ToList()
                : new List<MVersionMetadata>();
            return Task.FromResult(versions);
        }

        public async Task<Process> CreateProcessAsync(string versionId, MLaunchOption option)
        {
            string jsonPath = MinecraftPath.GetVersionJsonPath(versionId);
            if (!File.Exists(jsonPath))
            {
                throw new InvalidOperationException($"Version {versionId} is not installed");
            }
            // Reads the version's file before building the process, as a launcher does, so the
            // task completes asynchronously like the real one.
            using (var reader = File.OpenText(jsonPath))
            {
                await reader.ReadToEndAsync();
            }
            var process = new Process();
            process.StartInfo.FileName = option.JavaPath;
            process.StartInfo.WorkingDirectory = MinecraftPath.BasePath;
            process.StartInfo.Arguments =
                $"-Xmx{option.MaximumRamMb}M \"-Dminecraft.launcher.brand={option.GameLauncherName}\" " +
                $"--username {option.Session.Username} --version {versionId} --versionType \"{option.VersionType}\"";
            return process;
        }
    }
}

namespace CmlLib.Core.VersionMetadata
{
    public class MVersionMetadata
    {
        public MVersionMetadata(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}

namespace CmlLib.Core.ProcessBuilder
{
    public class MLaunchOption
    {
        public CmlLib.Core.Auth.MSession Session { get; set; }
        public int MaximumRamMb { get; set; }
        public string VersionType { get; set; }
        public string GameLauncherName { get; set; }
        public string JavaPath { get; set; }
    }
}

namespace CmlLib.Core.Auth
{
    public class MSession
    {
        public string Username { get; private set; }

        public static MSession CreateOfflineSession(string username)
        {
            return new MSession { Username = username };
        }
    }
}
