using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Xunit;

// The tests point ApplicationData (XDG_CONFIG_HOME under Mono) at folders of their own, one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SelriRen.Tests
{
    /// <summary>Gives each test a fresh ApplicationData folder, never the real ~/.config.</summary>
    public abstract class TempAppData : IDisposable
    {
        protected readonly string AppData = Path.Combine(Path.GetTempPath(), "selriren-tests-" + Guid.NewGuid().ToString("N"));

        protected TempAppData()
        {
            Directory.CreateDirectory(AppData);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", AppData);
        }

        public virtual void Dispose()
        {
            Directory.Delete(AppData, true);
        }
    }

    /// <summary>The content server, on 127.0.0.1: serves <see cref="Files"/> by path and records each request.</summary>
    public sealed class ContentServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        public readonly List<string> Requested = new List<string>();
        public readonly string Url;

        public ContentServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            _listener.Prefixes.Add(Url);
            _listener.Start();
            Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                string path = context.Request.Url.AbsolutePath;
                lock (Requested) Requested.Add(path);
                if (Files.TryGetValue(path, out byte[] data))
                {
                    context.Response.ContentLength64 = data.Length;
                    context.Response.OutputStream.Write(data, 0, data.Length);
                }
                else
                {
                    context.Response.StatusCode = 404;
                }
                context.Response.Close();
            }
        }

        /// <summary>Serves each mod at /mods/&lt;name&gt;.jar and lists it in /modlist.json with the given MD5.</summary>
        public void ServeMods(params (string name, byte[] data, byte[] hashedData)[] mods)
        {
            var entries = mods.Select(mod =>
            {
                Files[$"/mods/{mod.name}.jar"] = mod.data;
                string hash = BitConverter.ToString(MD5.Create().ComputeHash(mod.hashedData)).Replace("-", "");
                return $"\"{mod.name}\": {{\"hash\": \"{hash}\", \"url\": \"{Url}mods/{mod.name}.jar\"}}";
            });
            Files["/modlist.json"] = Encoding.UTF8.GetBytes("{\"mods\": {" + string.Join(", ", entries) + "}}");
        }

        public void ServeMoreZip(params string[] entryNames)
        {
            using (var stream = new MemoryStream())
            {
                using (var archive = new ZipArchive(stream, ZipArchiveMode.Create))
                {
                    foreach (string name in entryNames)
                    {
                        using (var writer = new StreamWriter(archive.CreateEntry(name).Open()))
                        {
                            writer.Write(name);
                        }
                    }
                }
                Files["/more.zip"] = stream.ToArray();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }

    /// <summary>Keeps every report in order, as it is made.</summary>
    public sealed class ProgressLog : IProgress<(string status, int current, int total)>
    {
        public readonly List<string> Statuses = new List<string>();

        public void Report((string status, int current, int total) value)
        {
            Statuses.Add(value.status);
        }
    }
}
