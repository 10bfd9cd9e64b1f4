/*
 * Keeps the client's mods folder and additional game files in step with server-hosted lists.
 * UpdateModsAsync fetches the JSON mod list and deletes local .jar files the list does not name.
 * It downloads mods that are missing or whose MD5 differs, and only if all of that succeeded calls
 * DownloadAndExtractAdditionalFilesAsync. That method pulls a zip past caches and unpacks it over
 * MinecraftPath. Paths built from server data are checked with IsInsideFolder before anything is
 * written, and single-file failures are collected and thrown together at the end of a pass rather
 * than stopping at the first one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using System.Security.Cryptography;
using System.Linq;
using System.IO.Compression;
using System.Windows.Forms;

namespace SelriRen
{
    public class ModManager
    {
        /// <summary>
        /// One HttpClient per ModManager; MinecraftManager creates a new ModManager on each launch.
        /// </summary>
        private readonly HttpClient _httpClient;
        private readonly LauncherSettings _settings;

        public ModManager(LauncherSettings settings)
        {
            _settings = settings;
            _httpClient = new HttpClient();
        }

        /// <summary>
        /// One mod entry; FileName is Name plus ".jar" and Hash is a lowercase MD5 hex string.
        /// </summary>
        public class ModInfo
        {
            public string Name { get; set; }
            public string FileName { get; set; }
            public string Url { get; set; }
            public string Hash { get; set; }
            public bool IsRequired { get; set; } = true;
        }

        /// <summary>
        /// Mirrors the mod list JSON shape: an object "mods" mapping each mod name to its hash and
        /// url.
        /// </summary>
        private class ModListRoot
        {
            public Dictionary<string, ModData> mods { get; set; }
        }

        private class ModData
        {
            public string hash { get; set; }
            public string url { get; set; }
        }

        /// <summary>
        /// Fetches ModListUrl and builds one ModInfo per property of the root "mods" object, in
        /// document order; with no "mods" property the list is empty. A mod missing "hash" or "url"
        /// makes GetProperty throw, which fails the whole list. For example, "mods": {"core":
        /// {...}} yields Name "core" and FileName "core.jar".
        /// </summary>
        public async Task<List<ModInfo>> GetModListAsync()
        {
            try
            {
                var response = await _httpClient.GetStringAsync(_settings.ModListUrl);
                
                using (var doc = JsonDocument.Parse(response))
                {
                    var mods = new List<ModInfo>();
                    
                    if (doc.RootElement.TryGetProperty("mods", out var modsElement))
                    {
                        foreach (var mod in modsElement.EnumerateObject())
                        {
                            string fileName = mod.Name;
                            var modData = mod.Value;
                            
                            string hash = modData.GetProperty("hash").GetString();
                            string url = modData.GetProperty("url").GetString();
                            
                            mods.Add(new ModInfo
                            {
                                Name = fileName,
                                FileName = fileName + ".jar",
                                Url = url,
                                Hash = hash.ToLowerInvariant(),
                                IsRequired = true
                            });
                        }
                    }

                    return mods;
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"Ошибка при получении списка модов: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Returns false for a missing file instead of throwing. Hashes on a worker thread via
        /// Task.Run and formats the digest as lowercase hex without dashes, e.g. bytes 0xAB 0x01
        /// become "ab01"; the comparison also ignores case.
        /// </summary>
        public async Task<bool> CheckModHashAsync(string filePath, string expectedHash)
        {
            try
            {
                if (!File.Exists(filePath))
                    return false;

                using (var md5 = MD5.Create())
                using (var stream = File.OpenRead(filePath))
                {
                    var hash = await Task.Run(() => md5.ComputeHash(stream));
                    var hashString = BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
                    
                    return hashString.Equals(expectedHash, StringComparison.OrdinalIgnoreCase);
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"Ошибка при проверке хеша мода: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Writes into ModsPath under mod.FileName after confirming the name stays inside that
        /// folder, so "../x.jar" is refused. The whole body is held in memory, written and then
        /// hashed, and on a mismatch the file is deleted so a bad download does not stay as the
        /// mod. All errors, including its own, are rethrown with the mod name prefixed.
        /// </summary>
        public async Task DownloadModAsync(ModInfo mod)
        {
            try
            {
                if (!Directory.Exists(_settings.ModsPath))
                {
                    Directory.CreateDirectory(_settings.ModsPath);
                }

                string modPath = Path.Combine(_settings.ModsPath, mod.FileName);
                if (!IsInsideFolder(_settings.ModsPath, modPath))
                {
                    throw new Exception($"Недопустимое имя файла мода: {mod.FileName}");
                }
                
                var data = await _httpClient.GetByteArrayAsync(mod.Url);
                File.WriteAllBytes(modPath, data);

                // Проверяем хеш после скачивания
                if (!await CheckModHashAsync(modPath, mod.Hash))
                {
                    File.Delete(modPath);
                    throw new Exception($"Хеш скачанного мода {mod.Name} не совпадает с ожидаемым");
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"Ошибка при скачивании мода {mod.Name}: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Progress uses a total of mod count + 2: step 1 is the local scan, step 2 the deletions,
        /// and mod i reports i + 3. With 3 mods the total is 5 and the mods report 3, 4 and 5.
        /// </summary>
        public async Task UpdateModsAsync(IProgress<(string status, int current, int total)> progress = null)
        {
            try
            {
                var modList = await GetModListAsync();
                
                // Создаем директорию для модов, если её нет
                if (!Directory.Exists(_settings.ModsPath))
                {
                    Directory.CreateDirectory(_settings.ModsPath);
                }
                
                progress?.Report(("Проверка модов на клиенте...", 1, modList.Count + 2));
                
                // Получаем список локальных модов
                var localModsFiles = Directory.GetFiles(_settings.ModsPath, "*.jar");
                // Keys are bare file names compared case-insensitively, like serverMods, so a
                // local "Core.jar" matches "core.jar" on the server.
                Dictionary<string, string> localMods = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                
                foreach (var filePath in localModsFiles)
                {
                    string fileName = Path.GetFileName(filePath);
                    localMods[fileName] = filePath;
                }

                // Словарь с модами с сервера для быстрого доступа
                Dictionary<string, ModInfo> serverMods = new Dictionary<string, ModInfo>(StringComparer.OrdinalIgnoreCase);
                foreach (var mod in modList)
                {
                    // A later entry with the same file name replaces an earlier one here, while
                    // modList still holds both.
                    serverMods[mod.FileName] = mod;
                }

                // Удаляем устаревшие моды в первую очередь
                progress?.Report(("Удаление устаревших модов...", 2, modList.Count + 2));
                // Any local .jar absent from the server list is removed, whoever put it there;
                // ToList snapshots the names before deleting.
                var filesToDelete = localMods.Keys.Where(fileName => !serverMods.ContainsKey(fileName)).ToList();
                var failedMods = new List<string>();
                
                foreach (var fileName in filesToDelete)
                {
                    string filePath = localMods[fileName];
                    try
                    {
                        File.Delete(filePath);
                        progress?.Report(($"Удалён устаревший мод: {fileName}", 2, modList.Count + 2));
                    }
                    catch (Exception ex)
                    {
                        // A failed delete is logged and recorded, not thrown at once, so the
                        // remaining mods are still processed.
                        Console.WriteLine($"Ошибка при удалении мода {fileName}: {ex.Message}");
                        failedMods.Add(fileName);
                    }
                }

                // Проверяем и обновляем/добавляем моды
                for (int i = 0; i < modList.Count; i++)
                {
                    var mod = modList[i];
                    string modPath = Path.Combine(_settings.ModsPath, mod.FileName);
                    
                    progress?.Report(($"Проверка мода {mod.Name}", i + 3, modList.Count + 2));

                    bool needsUpdate = false;

                    // A mod is downloaded only when its file is absent or its MD5 differs; a
                    // matching file is left untouched.
                    if (!File.Exists(modPath))
                    {
                        needsUpdate = true;
                        progress?.Report(($"Загрузка нового мода: {mod.Name}", i + 3, modList.Count + 2));
                    }
                    else if (!await CheckModHashAsync(modPath, mod.Hash))
                    {
                        needsUpdate = true;
                        progress?.Report(($"Обновление измененного мода: {mod.Name}", i + 3, modList.Count + 2));
                    }

                    if (needsUpdate)
                    {
                        try
                        {
                            await DownloadModAsync(mod);
                        }
                        catch (Exception ex)
                        {
                            progress?.Report(($"Ошибка загрузки мода {mod.Name}: {ex.Message}", i + 3, modList.Count + 2));
                            // A download failure is recorded by file name and reported with its
                            // error text, and the loop moves on to the next mod.
                            failedMods.Add(mod.FileName);
                        }
                    }
                }

                // Thrown after both loops so one error lists every failed file; the outer catch
                // adds the synchronization prefix.
                if (failedMods.Count > 0)
                {
                    throw new Exception($"Не удалось обновить моды: {string.Join(", ", failedMods)}");
                }

                // Reached only when nothing failed and reports the last step as total of total.
                progress?.Report(("Все моды синхронизированы", modList.Count + 2, modList.Count + 2));
            }
            catch (Exception ex)
            {
                // Because this rethrows, the additional files below are fetched only when
                // synchronization finished without error; they reuse the same progress sink with a
                // total of 2.
                throw new Exception($"Ошибка при синхронизации модов: {ex.Message}", ex);
            }

            // Скачиваем и распаковываем дополнительные файлы
            await DownloadAndExtractAdditionalFilesAsync(progress);
        }

        /// <summary>
        /// Downloads the archive at AdditionalFilesUrl and unpacks it over MinecraftPath in two
        /// passes over the zip. The first pass collects file entries that stay inside the target
        /// and creates their folders, and existing copies are then deleted. The second pass
        /// extracts each collected entry with overwrite. Progress reports 0, 1 and 2 out of 2.
        /// </summary>
        public async Task DownloadAndExtractAdditionalFilesAsync(IProgress<(string status, int current, int total)> progress = null)
        {
            // The Guid plus the ticks keeps the temp name unique across calls, and the finally
            // block removes the file whether or not the method succeeds.
            string tempZipPath = Path.Combine(Path.GetTempPath(), $"more_temp_{Guid.NewGuid()}_{DateTime.Now.Ticks}.zip");
            try
            {
                // Формируем URL с параметром против кэширования
                string moreUrl = AddNoCacheParameter(_settings.AdditionalFilesUrl);
                
                progress?.Report(("Скачивание дополнительных файлов...", 0, 2));
                
                // Используем заголовки против кэширования
                var request = new HttpRequestMessage(HttpMethod.Get, moreUrl);
                // Together with the unique query parameter, these headers ask servers and proxies
                // not to answer from a cache, so a changed archive is picked up at once.
                request.Headers.Add("Cache-Control", "no-cache, no-store");
                request.Headers.Add("Pragma", "no-cache");
                
                // ResponseHeadersRead lets the body stream straight to disk instead of being
                // buffered in memory, and EnsureSuccessStatusCode turns a non-2xx status into an
                // exception before the temp file is created.
                using (var response = await _httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead))
                {
                    response.EnsureSuccessStatusCode();
                    
                    using (var fileStream = new FileStream(tempZipPath, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        await response.Content.CopyToAsync(fileStream);
                    }
                }
                
                progress?.Report(("Распаковка дополнительных файлов...", 1, 2));
                
                // Используем Minecraft папку как целевую директорию для распаковки
                string targetPath = _settings.MinecraftPath;
                
                // Убеждаемся, что директория существует
                if (!Directory.Exists(targetPath))
                {
                    Directory.CreateDirectory(targetPath);
                }
                
                // When no temp file exists, extraction is skipped but the final 2 of 2 is still
                // reported.
                if (File.Exists(tempZipPath))
                {
                    // Сначала определяем все файлы, которые может переписать распаковщик
                    var fileNamesToOverwrite = new List<(string zipEntryName, string destFilePath)>();
                    
                    // Получаем список всех файлов в архиве для подготовки целевой директории
                    using (ZipArchive archive = ZipFile.OpenRead(tempZipPath))
                    {
                        foreach (var entry in archive.Entries)
                        {
                            // Directory entries, which have an empty Name or a FullName ending in
                            // "/", are skipped; folders are created from file paths instead.
                            if (!string.IsNullOrEmpty(entry.Name) && !entry.FullName.EndsWith("/"))
                            {
                                string destFilePath = Path.Combine(targetPath, entry.FullName);
                                // Entries resolving outside MinecraftPath are logged and skipped,
                                // and they never reach the extraction pass, which works only from
                                // this list.
                                if (!IsInsideFolder(targetPath, destFilePath))
                                {
                                    Console.WriteLine($"Пропущен файл вне целевой папки: {entry.FullName}");
                                    continue;
                                }
                                fileNamesToOverwrite.Add((entry.FullName, destFilePath));
                                
                                // Убеждаемся, что директория для файла существует
                                string directory = Path.GetDirectoryName(destFilePath);
                                if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                                {
                                    Directory.CreateDirectory(directory);
                                }
                            }
                        }
                    }
                    
                    // Удаляем все существующие файлы для уверенности, что они будут перезаписаны
                    foreach (var fileInfo in fileNamesToOverwrite)
                    {
                        // A file that cannot be deleted is only logged; ExtractToFile with
                        // overwrite set still tries to replace it below.
                        if (File.Exists(fileInfo.destFilePath))
                        {
                            try
                            {
                                File.Delete(fileInfo.destFilePath);
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine($"Не удалось удалить файл {fileInfo.destFilePath}: {ex.Message}");
                            }
                        }
                    }
                    
                    // Затем выполняем распаковку с перезаписью
                    var failedFiles = new List<string>();
                    using (ZipArchive archive = ZipFile.OpenRead(tempZipPath))
                    {
                        foreach (var fileToExtract in fileNamesToOverwrite)
                        {
                            // Entries are looked up again by FullName in a freshly opened archive,
                            // and a name that is not found is skipped silently.
                            ZipArchiveEntry entry = archive.GetEntry(fileToExtract.zipEntryName);
                            if (entry != null)
                            {
                                try
                                {
                                    // Принудительная распаковка с перезаписью, без запросов
                                    entry.ExtractToFile(fileToExtract.destFilePath, true);
                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine($"Ошибка при распаковке файла {fileToExtract.zipEntryName}: {ex.Message}");
                                    failedFiles.Add(fileToExtract.zipEntryName);
                                }
                            }
                        }
                    }

                    // Extraction errors are gathered so one exception names every failed entry.
                    if (failedFiles.Count > 0)
                    {
                        throw new Exception($"Не удалось распаковать файлы: {string.Join(", ", failedFiles)}");
                    }
                }
                
                progress?.Report(("Дополнительные файлы установлены", 2, 2));
            }
            catch (Exception ex)
            {
                throw new Exception($"Ошибка при скачивании дополнительных файлов: {ex.Message}", ex);
            }
            finally
            {
                // Очищаем временный файл в любом случае
                if (File.Exists(tempZipPath))
                {
                    // Deleting the temp file is best effort: a failure is logged and does not
                    // replace an exception from the try block.
                    try
                    {
                        File.Delete(tempZipPath);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine($"Не удалось удалить временный файл: {ex.Message}");
                    }
                }
            }
        }
        
        /// <summary>
        /// Same containment check as in MinecraftManager: both paths are made absolute, and the
        /// target must start with the base plus a separator, ignoring case.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string path)
        {
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Appends nocache=&lt;ticks&gt;_&lt;number&gt;, using &amp; when the URL already holds a
        /// "?" and ? otherwise. A URL ending in a.zip gets "?nocache=...", while one ending in
        /// a.zip?v=1 gets "&amp;nocache=...". Next(10000, 99999) yields values from 10000 to 99998.
        /// </summary>
        private string AddNoCacheParameter(string url)
        {
            // Гарантированно уникальный параметр
            string randomParam = $"{DateTime.Now.Ticks}_{new Random().Next(10000, 99999)}";
            
            // Проверяем, есть ли уже параметры в URL
            char paramChar = url.Contains("?") ? '&' : '?';
            
            // Добавляем случайный параметр, чтобы избежать кэширования на всех уровнях
            return url + paramChar + "nocache=" + randomParam;
        }
    }
}
