using System;
using System.IO;
using System.Windows.Forms;
using ReaLTaiizor.Controls;
using System.Drawing;

namespace SelriRen
{
    static class Program
    {
        /// <summary>
        /// Windows Forms needs a single-threaded apartment for dialogs, the clipboard and other
        /// COM-based features.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            
            // Проверяем наличие ресурсов и создаем их при необходимости
            CheckAndCreateResources();
            
            // Resource preparation runs first. Its failures are shown in a message box, and
            // startup continues anyway.
            Application.Run(new MainForm());
        }
        
        /// <summary>
        /// Creates the AppData folder and a default settings.json only when they are absent, so
        /// existing settings are never overwritten. It then fills in missing resource files from
        /// candidate locations. It never throws.
        /// </summary>
        private static void CheckAndCreateResources()
        {
            try
            {
                // Проверяем наличие папки AppData/SelriRen
                string appDataPath = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), 
                    "SelriRen");
                
                if (!Directory.Exists(appDataPath))
                {
                    Directory.CreateDirectory(appDataPath);
                }
                
                // Проверяем, существует ли файл настроек, создаем его, если нет
                string settingsPath = Path.Combine(appDataPath, "settings.json");
                if (!File.Exists(settingsPath))
                {
                    var settings = new LauncherSettings();
                    // Blocks until the save finishes. GetResult rethrows the original exception
                    // rather than an AggregateException.
                    settings.SaveAsync(settingsPath).GetAwaiter().GetResult();
                }
                
                // Создаем папку Resources, если её нет
                string resourcesPath = Path.Combine(Application.StartupPath, "Resources");
                if (!Directory.Exists(resourcesPath))
                {
                    Directory.CreateDirectory(resourcesPath);
                }
                
                // Ресурсы, которые нужно проверить
                string[] requiredResources = new[] { "bg1.jpg", "bg2.jpg", "bg3.jpg", "chinacyr.ttf", "icon.ico" };
                
                // Путь, где ресурсы должны были быть скопированы
                string outputResourcesPath = Path.Combine(Application.StartupPath, "bin", "Debug", "Resources");
                
                // Копируем ресурсы из других возможных мест
                foreach (var resource in requiredResources)
                {
                    string dstPath = Path.Combine(resourcesPath, resource);
                    
                    // Проверяем только если файла нет в Resources
                    if (!File.Exists(dstPath))
                    {
                        // Проверяем возможные пути расположения файлов
                        string[] possibleSourcePaths = new[]
                        {
                            // Путь в бинарной директории (куда должны были быть скопированы при сборке)
                            Path.Combine(outputResourcesPath, resource),
                            
                            // Путь в корне приложения
                            Path.Combine(Application.StartupPath, resource),
                            
                            // Путь из exe файла до папки Resources
                            Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "Resources", resource)
                        };
                        
                        // Если нашли файл в одном из возможных путей, копируем его в Resources
                        foreach (var srcPath in possibleSourcePaths)
                        {
                            // Candidates are tried in order, and the first successful copy wins. A
                            // failed copy moves on to the next path.
                            if (File.Exists(srcPath))
                            {
                                try
                                {
                                    File.Copy(srcPath, dstPath, true);
                                    break;
                                }
                                catch
                                {
                                    // Если не удалось скопировать, продолжаем с следующим путем
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Ошибка при инициализации ресурсов: {ex.Message}", "Ошибка", 
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
    
    // Статический класс для управления темой приложения
    public static class ThemeManager
    {
        // Основные цвета темы Minecraft
        public static Color MainBackColor = Color.FromArgb(20, 25, 35);
        /// <summary>
        /// These are public static fields, not readonly. Reassigning one affects only controls
        /// created afterwards.
        /// </summary>
        public static Color PanelBackColor = Color.FromArgb(30, 35, 45);
        public static Color TopPanelColor = Color.FromArgb(15, 20, 30);
        public static Color TextColor = Color.FromArgb(230, 230, 230);
        public static Color ButtonColor = Color.FromArgb(72, 95, 125); // Темно-синий цвет кнопок
        public static Color ButtonHoverColor = Color.FromArgb(95, 120, 160); // Цвет при наведении
        public static Color ButtonPressedColor = Color.FromArgb(60, 80, 105); // Цвет при нажатии
        public static Color AccentColor = Color.FromArgb(100, 150, 210); // Акцентный цвет
        
        // Методы для создания стандартных элементов с темой
        
        // Отображает диалоговое окно
        public static DialogResult ShowDarkMessageBox(string text, string caption, 
            MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            // Создаем обычное диалоговое окно
            return MessageBox.Show(text, caption, buttons, icon);
        }
        
        // Создаем кнопку с присвоенными стилями
        public static ReaLTaiizor.Controls.Button CreateDarkButton(string text, int width, int height)
        {
            // Hover and pressed states come from the shared colors. The border shades are fixed
            // here.
            var button = new ReaLTaiizor.Controls.Button();
            button.Text = text;
            button.BackColor = ButtonColor;
            button.Size = new Size(width, height);
            button.ForeColor = TextColor;
            // Each call creates a new Font that the button keeps.
            button.Font = new Font("Segoe UI", 9, FontStyle.Regular);
            button.BorderColor = Color.FromArgb(125, 166, 192);
            button.EnteredBorderColor = Color.FromArgb(125, 166, 222);
            button.EnteredColor = ButtonHoverColor;
            button.PressedBorderColor = Color.FromArgb(70, 100, 130);
            button.PressedColor = ButtonPressedColor;
            return button;
        }
        
        // Создаем метку с присвоенными стилями
        public static CrownLabel CreateDarkLabel(string text, bool isBold = false)
        {
            var label = new CrownLabel();
            label.Text = text;
            label.ForeColor = TextColor;
            label.AutoSize = true;
            // Each call creates a new Font, and only the weight depends on isBold.
            label.Font = new Font("Segoe UI", 9, isBold ? FontStyle.Bold : FontStyle.Regular);
            return label;
        }
    }
}
