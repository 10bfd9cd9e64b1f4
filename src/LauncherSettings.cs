/*
 * Holds the launcher's configuration (game and Forge versions, download addresses, memory limit,
 * offline name) and stores it as indented UTF-8 JSON. The game folder is fixed at construction
 * under the user's application data, and the mods and Java folders are derived from it. LoadAsync
 * returns defaults when the file is missing or deserializes to null, and both methods wrap any
 * failure in a new exception that keeps the original as its inner exception.
 */
using System;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace SelriRen
{
    public class LauncherSettings
    {
        // Основные пути и версии
        public string MinecraftVersion { get; set; } = "1.20.1";
        public string ForgeVersion { get; set; } = "47.3.29";
        private readonly string _minecraftPath;

        public string MinecraftPath
        {
            get { return _minecraftPath; }
        }

        public string ModsPath
        {
            // For example, "<AppData>\.belvovel_minecraft" gives
            // "<AppData>\.belvovel_minecraft\mods"; it is recomputed on every read.
            get { return Path.Combine(_minecraftPath, "mods"); }
        }

        public string JavaPath
        {
            get { return Path.Combine(_minecraftPath, "Java"); }
        }

        // URL для загрузки файлов
        public string ModListUrl { get; set; } = "https://belvovel.example/modlist.json";
        public string AdditionalFilesUrl { get; set; } = "https://belvovel.example/more.zip";

        // Настройки памяти и пользователя
        public int MaxMemory { get; set; } = 4096; // в мегабайтах
        public string OfflineUsername { get; set; } = "Player";

        // Конструктор с настройкой путей
        public LauncherSettings()
        {
            _minecraftPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                ".belvovel_minecraft");
        }

        // Сохранение настроек
        public async Task SaveAsync(string filePath)
        {
            try
            {
                var options = new JsonSerializerOptions { WriteIndented = true };
                string json = JsonSerializer.Serialize(this, options);

                // FileMode.Create truncates an existing file. FileShare.None blocks other access
                // while the write is in progress.
                using (var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None, 4096, useAsync: true))
                using (var writer = new StreamWriter(fileStream, Encoding.UTF8))
                {
                    await writer.WriteAsync(json);
                }
            }
            catch (Exception e)
            {
                // The original exception is kept as InnerException, so its stack trace is not
                // lost.
                throw new Exception("Ошибка при сохранении настроек: " + e.Message, e);
            }
        }

        // Загрузка настроек
        public static async Task<LauncherSettings> LoadAsync(string filePath)
        {
            try
            {
                if (!File.Exists(filePath))
                {
                    return new LauncherSettings();
                }

                // FileShare.Read lets other readers open the file at the same time.
                using (var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, useAsync: true))
                using (var reader = new StreamReader(fileStream, Encoding.UTF8))
                {
                    string json = await reader.ReadToEndAsync();
                    // Get-only path properties written by SaveAsync are not set back from the
                    // JSON, so the constructor-computed folder always applies.
                    var settings = JsonSerializer.Deserialize<LauncherSettings>(json);
                    // Если десериализация вернула null, возвращаем созданный по умолчанию экземпляр
                    return settings ?? new LauncherSettings();
                }
            }
            catch (Exception e)
            {
                throw new Exception("Ошибка при загрузке настроек: " + e.Message, e);
            }
        }
    }
}
