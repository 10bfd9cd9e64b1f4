/*
 * Prepares and starts a Forge-modded Minecraft client through CmlLib with an offline session.
 * LaunchMinecraftAsync drives the whole flow. It installs a private Java 21 runtime from a zip
 * when the expected java.exe is missing or reports another version, and installs Forge when the
 * launcher cannot find the combined version id. It then refreshes extra files through ModManager,
 * and builds and starts the game process. The version id, Java path and session are fixed in the
 * constructor from LauncherSettings, so the check, install and launch steps all refer to the same
 * values. Each async step wraps its failures in an exception whose message prefixes the inner one.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using System.Text.Json;
using CmlLib;
using CmlLib.Core;
using CmlLib.Core.Auth;
using CmlLib.Core.ProcessBuilder;
using CmlLib.Core.Installer.Forge;
using CmlLib.Core.Installers;
using CmlLib.Core.VersionMetadata;
using ICSharpCode.SharpZipLib.Zip;
using System.Windows.Forms;

namespace SelriRen
{
    public class MinecraftManager
    {
        /// <summary>
        /// Shared settings object; SetOfflineSession writes the user name back into it, so any
        /// other holder of the same instance sees the change.
        /// </summary>
        private readonly LauncherSettings _settings;
        private MinecraftLauncher _launcher;
        /// <summary>
        /// Session used by the next launch; replaced by SetOfflineSession.
        /// </summary>
        private MSession _session;
        /// <summary>
        /// Full path of java.exe inside the runtime unpacked by InstallJava21Async. If the top
        /// folder inside the downloaded archive has another name, File.Exists fails in
        /// IsJava21Installed and the runtime is downloaded again on every launch.
        /// </summary>
        private readonly string _javaPath;
        private readonly HttpClient _httpClient;
        /// <summary>
        /// Version id that CheckForgeInstalledAsync searches for and that CreateProcessAsync
        /// starts.
        /// </summary>
        private readonly string _forgeVersionId;
        /// <summary>
        /// Zip of the Java 21 runtime fetched by InstallJava21Async.
        /// </summary>
        private const string JAVA_DOWNLOAD_URL = "https://github.com/adoptium/temurin21-binaries/releases/download/jdk-21.0.6%2B7/OpenJDK21U-jre_x64_windows_hotspot_21.0.6_7.zip";

        public MinecraftManager(LauncherSettings settings)
        {
            _settings = settings;
            // Used only for the Java download; ModManager creates its own client.
            _httpClient = new HttpClient();

            // Инициализация CmlLib
            var path = new MinecraftPath(_settings.MinecraftPath);
            _launcher = new MinecraftLauncher(path);

            // Путь к локальной Java 21
            _javaPath = Path.Combine(_settings.JavaPath, "jdk-21.0.6+7-jre", "bin", "java.exe");

            // Создаём сессию для оффлайн режима
            _session = MSession.CreateOfflineSession(_settings.OfflineUsername);
            
            // For example, MinecraftVersion "1.0" and ForgeVersion "2.0" give "1.0-forge-2.0".
            _forgeVersionId = $"{_settings.MinecraftVersion}-forge-{_settings.ForgeVersion}";
        }

        /// <summary>
        /// Changes the player name for later launches; the settings object is only updated in
        /// memory here, not saved.
        /// </summary>
        public void SetOfflineSession(string username)
        {
            _settings.OfflineUsername = username;
            _session = MSession.CreateOfflineSession(username);
        }

        /// <summary>
        /// Scans every version the launcher knows and compares names exactly and case-sensitively
        /// with _forgeVersionId, returning at the first match and false when none match.
        /// </summary>
        public async Task<bool> CheckForgeInstalledAsync()
        {
            try
            {
                var installedVersions = await _launcher.GetAllVersionsAsync();
                foreach (var version in installedVersions)
                {
                    if (version.Name == _forgeVersionId)
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                throw new Exception($"Ошибка при проверке установки Forge: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Installs Forge unless it is already present. Installer events are mapped into the
        /// caller's (status, percent) pair: file events always report 30, and byte events report
        /// the ratio as a percent, e.g. a ratio of 0.425 gives "42.5%" and 42.
        /// </summary>
        public async Task InstallForgeAsync(IProgress<(string status, int progress)> progress = null)
        {
            try
            {
                // Проверяем, не установлен ли уже Forge
                if (await CheckForgeInstalledAsync())
                {
                    progress?.Report(("Forge уже установлен", 100));
                    return;
                }

                progress?.Report(("Начало установки Forge...", 0));

                // Создаем инсталлятор Forge
                var forgeInstaller = new ForgeInstaller(_launcher);

                // Временно сохраняем оригинальный URL
                var forgeAdUrlField = typeof(ForgeInstaller).GetField("ForgeAdUrl", BindingFlags.Static | BindingFlags.Public);
                // The installer's public static ad URL is read through reflection so it can be
                // swapped for about:blank during the install and put back in the finally block
                // even when Install throws. Because the field is static, the swap affects every
                // ForgeInstaller in the process while it lasts.
                var originalUrl = (string)forgeAdUrlField.GetValue(null);

                try
                {
                    // Временно устанавливаем "пустую" рекламу
                    forgeAdUrlField.SetValue(null, "about:blank");

                    // Создаём обработчики прогресса
                    Progress<InstallerProgressChangedEventArgs> fileProgress = null;
                    Progress<ByteProgress> byteProgress = null;
                    // Handlers are created only when the caller supplied a progress sink;
                    // otherwise null options are passed and the installer reports nothing.
                    if (progress != null)
                    {
                        fileProgress = new Progress<InstallerProgressChangedEventArgs>(e =>
                        {
                            progress.Report(($"Загрузка: {e.Name}", 30));
                        });
                        byteProgress = new Progress<ByteProgress>(e =>
                        {
                            progress.Report(($"Загрузка: {e.ToRatio() * 100:F1}%", (int)(e.ToRatio() * 100)));
                        });
                    }

                    await forgeInstaller.Install(_settings.MinecraftVersion, _settings.ForgeVersion, new ForgeInstallOptions
                    {
                        FileProgress = fileProgress,
                        ByteProgress = byteProgress
                    });

                    progress?.Report(("Forge успешно установлен", 100));
                }
                finally
                {
                    // Возвращаем оригинальный URL
                    forgeAdUrlField.SetValue(null, originalUrl);
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"Ошибка при установке Forge: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Treats Java 21 as installed only when java.exe exists at _javaPath and its -version
        /// output, which Java writes to standard error, contains the text version "21. Any failure
        /// to start or read the process counts as not installed.
        /// </summary>
        private bool IsJava21Installed()
        {
            try
            {
                if (!File.Exists(_javaPath))
                    return false;

                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = _javaPath,
                    Arguments = "-version",
                    RedirectStandardError = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                };

                using (Process process = Process.Start(startInfo))
                {
                    // Reading the stream to the end before WaitForExit keeps the child from
                    // blocking on a full error pipe.
                    string output = process.StandardError.ReadToEnd();
                    process.WaitForExit();
                    return output.Contains("version \"21");
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Holds the whole download in memory, writes it as java21.zip in JavaPath, extracts the
        /// file entries under JavaPath and then deletes the zip. Progress goes 0, 50, 100.
        /// </summary>
        private async Task InstallJava21Async(IProgress<(string status, int progress)> progress = null)
        {
            try
            {
                string javaDir = _settings.JavaPath;
                string zipPath = Path.Combine(javaDir, "java21.zip");

                // Создаем директорию для Java, если её нет
                Directory.CreateDirectory(javaDir);

                progress?.Report(("Загрузка Java 21...", 0));

                // Скачиваем Java 21
                byte[] zipData = await _httpClient.GetByteArrayAsync(JAVA_DOWNLOAD_URL);
                
                // Сохраняем zip файл
                File.WriteAllBytes(zipPath, zipData);

                progress?.Report(("Распаковка Java 21...", 50));

                // Распаковываем архив
                using (FileStream fs = File.OpenRead(zipPath))
                using (ZipFile zipFile = new ZipFile(fs))
                {
                    foreach (ZipEntry entry in zipFile)
                    {
                        if (entry.IsFile)
                        {
                            string fullPath = Path.Combine(javaDir, entry.Name);
                            // Entries whose names resolve outside JavaPath, such as ones starting
                            // with "..", are skipped rather than written.
                            if (!IsInsideFolder(javaDir, fullPath))
                            {
                                continue;
                            }
                            string directory = Path.GetDirectoryName(fullPath);

                            if (directory.Length > 0)
                            {
                                Directory.CreateDirectory(directory);
                            }

                            using (Stream zipStream = zipFile.GetInputStream(entry))
                            using (FileStream outputStream = File.Create(fullPath))
                            {
                                // Copies in 4 KB chunks; File.Create overwrites any file already
                                // at that path.
                                byte[] buffer = new byte[4096];
                                int count;
                                while ((count = zipStream.Read(buffer, 0, buffer.Length)) != 0)
                                {
                                    outputStream.Write(buffer, 0, count);
                                }
                            }
                        }
                    }
                }

                // Удаляем временный zip файл
                File.Delete(zipPath);

                progress?.Report(("Java 21 успешно установлена", 100));
            }
            catch (Exception ex)
            {
                throw new Exception($"Ошибка при установке Java 21: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Resolves both paths to absolute form and checks, ignoring case, that the target starts
        /// with the base folder plus a trailing separator. The separator stops a sibling like
        /// C:\java2 from matching the base C:\java, and C:\java\..\x resolves to C:\x and fails. An
        /// empty base means the current directory.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string path)
        {
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Runs the full launch sequence and returns true once the process has started; a failure
        /// surfaces as an exception, never as false. Overall progress reports Java at 0, Forge at
        /// 25, extra files from 40 to 50, preparation at 50, start at 75 and done at 100. The
        /// nested installers report their own 0 to 100 values through the same sink.
        /// </summary>
        public async Task<bool> LaunchMinecraftAsync(IProgress<(string status, int progress)> progress = null, bool showConsole = false)
        {
            try
            {
                // Проверяем и устанавливаем Java 21, если необходимо
                if (!IsJava21Installed())
                {
                    progress?.Report(("Java 21 не установлена. Начинаем установку...", 0));
                    await InstallJava21Async(progress);
                }

                // Проверяем и устанавливаем Forge, если необходимо
                if (!await CheckForgeInstalledAsync())
                {
                    progress?.Report(("Forge не установлен. Начинаем установку...", 25));
                    // InstallForgeAsync checks again itself and returns at once if the version is
                    // found.
                    await InstallForgeAsync(progress);
                }

                // Скачиваем и распаковываем дополнительные файлы
                progress?.Report(("Обновление дополнительных файлов...", 40));
                var modManager = new ModManager(_settings);
                // Maps ModManager's step counter into the 40 to 50 band: with total 2, step 1
                // gives 40 + 10/2 = 45 and step 2 gives 50.
                var moreProgress = new Progress<(string status, int current, int total)>(data =>
                {
                    int p = 40 + (data.current * 10 / data.total);
                    progress?.Report((data.status, p));
                });
                await modManager.DownloadAndExtractAdditionalFilesAsync(moreProgress);

                // Подготавливаем опции запуска
                progress?.Report(("Подготовка к запуску Minecraft...", 50));
                var launchOption = new MLaunchOption
                {
                    Session = _session,
                    MaximumRamMb = _settings.MaxMemory,
                    VersionType = "BelvoVel Haven",
                    GameLauncherName = "BelvoVel Haven Launcher",
                    JavaPath = _javaPath,
                };

                // Запускаем Minecraft с установленным Forge
                progress?.Report(("Запуск Minecraft...", 75));
                // Builds the process without starting it, so the start info can still be edited
                // below before process.Start.
                var process = await _launcher.CreateProcessAsync(_forgeVersionId, launchOption);

                if (!showConsole)
                {
                    // With shell execute off and no window requested, the game does not open a
                    // console of its own.
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.CreateNoWindow = true;

                    // Добавляем флаги для скрытия консольных сообщений (это параметры JVM, поэтому они
                    // ставятся перед главным классом и аргументами игры)
                    string args = "";
                    args += " -Dorg.lwjgl.util.Debug=false"; // Отключает отладочные сообщения LWJGL
                    args += " -Dorg.lwjgl.util.DebugLoader=false"; // Отключает отладку загрузчика LWJGL
                    args += " -Dorg.lwjgl.opengl.Display.allowSoftwareOpenGL=true"; // Скрывает некоторые предупреждения OpenGL
                    args += " -Dfml.ignorePatchDiscrepancies=true"; // Игнорирует несоответствия патчей Forge
                    args += " -Dfml.ignoreInvalidMinecraftCertificates=true"; // Игнорирует неверные сертификаты Minecraft
                    args += " -Dlog4j2.formatMsgNoLookups=true"; // Отключает поиск подстановок в сообщениях лога
                    args += " -XX:HeapDumpPath=MojangTricksIntelDriversForPerformance_javaw.exe_minecraft.exe.heapdump"; // Скрывает предупреждение о дампе

                    // Заменяем java.exe на javaw.exe, чтобы процесс не привязывался к консоли
                    process.StartInfo.FileName = process.StartInfo.FileName.Replace("java.exe", "javaw.exe");
                    // TrimStart drops the leading space of the first flag, and one space separates
                    // the flags from the arguments CmlLib generated.
                    process.StartInfo.Arguments = args.TrimStart() + " " + process.StartInfo.Arguments;
                }

                // The game is not awaited: the method returns as soon as the process starts.
                process.Start();

                progress?.Report(("Minecraft успешно запущен", 100));
                return true;
            }
            catch (Exception ex)
            {
                // Wrapping stacks prefixes, so a Forge failure reads as the launch prefix, then
                // the Forge prefix, then the original message.
                throw new Exception($"Ошибка при запуске Minecraft: {ex.Message}", ex);
            }
        }
    }
}
