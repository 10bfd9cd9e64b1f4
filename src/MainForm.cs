/*
 * Runs the launcher's main window. At construction it loads a private font, starts a rotating,
 * cross-fading background, reads settings from a file in the user's application-data folder, and
 * asks a server whether a newer launcher exists. Settings load asynchronously. Until they arrive,
 * _settings and both managers are null, the launch button stays disabled under the "loading" tag,
 * and the handlers that write settings return early. Launch, mod-update and download actions
 * disable the input controls, report progress to the label and bar through SetStatus, and
 * re-enable the controls in finally. Two WinForms timers drive the background: one starts a
 * transition every 20 seconds, and the other steps the blend until it ends.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Text.Json;
using System.Threading.Tasks;
using CmlLib.Core;
using CmlLib.Core.ProcessBuilder;
using System.Drawing;

namespace SelriRen
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Null until LoadSettingsAsync finishes. The same instance is passed to both managers,
        /// written by the name box and the RAM slider, and saved before each launch.
        /// </summary>
        private LauncherSettings _settings;
        /// <summary>
        /// _minecraftManager and _modManager are also created only after settings load, so code
        /// that runs earlier must not touch them.
        /// </summary>
        private MinecraftManager _minecraftManager;
        private ModManager _modManager;
        /// <summary>
        /// Set in the constructor before LoadSettingsAsync starts reading from it;
        /// LaunchMinecraftAsync writes back to the same path.
        /// </summary>
        private string _settingsFilePath;

        // Параметры для перетаскивания формы
        private const int WM_NCLBUTTONDOWN = 0xA1;
        /// <summary>
        /// Sent with WM_NCLBUTTONDOWN in Panel_MouseDown. It makes Windows treat a press on the top
        /// panel as a press on a title bar, which the borderless form otherwise lacks.
        /// </summary>
        private const int HT_CAPTION = 0x2;

        // Для анимации фона
        private System.Windows.Forms.Timer _backgroundTimer;
        /// <summary>
        /// The image fully shown between transitions; Dispose releases it.
        /// </summary>
        private Image _currentBackground;
        /// <summary>
        /// Holds the incoming image only while a transition runs and is set back to null when the
        /// transition completes.
        /// </summary>
        private Image _nextBackground;
        /// <summary>
        /// Opacity of _nextBackground drawn over _currentBackground. It goes from 0 at the start of
        /// a transition to 1 when the transition completes.
        /// </summary>
        private float _fadeAlpha = 0.0f;
        /// <summary>
        /// True while a transition is in progress. BackgroundTimer_Tick checks it so a new
        /// transition does not start on top of a running one.
        /// </summary>
        private bool _isFading = false;
        /// <summary>
        /// With the 0.05 step in FadeTimer_Tick, a transition takes about 20 ticks of this
        /// interval, roughly one second.
        /// </summary>
        private const int FADE_INTERVAL = 50; // мс
        /// <summary>
        /// How long each image stays on screen. The rotation timer is stopped during a transition
        /// and restarted after it, so the 20 seconds count from the end of the previous fade.
        /// </summary>
        private const int BACKGROUND_CHANGE_INTERVAL = 20000; // 20 секунд

        // Таймер для плавного перехода
        private System.Windows.Forms.Timer _fadeTimer;

        // Для обеспечения корректного рендеринга текста
        private System.Drawing.Font _customFont;
        /// <summary>
        /// Built together with _customFont from the same family. Only _customFont is checked by
        /// ApplyCustomFont to see whether the font file loaded.
        /// </summary>
        private System.Drawing.Font _customFontBold;
        private System.Drawing.Font _customFontSmall;

        // Версия лаунчера и URL для проверки обновлений
        private const string LAUNCHER_VERSION = "0.0.012";
        /// <summary>
        /// CompareVersions compares this with the trimmed text downloaded from UPDATE_URL; the
        /// update prompt appears only if the server version is strictly greater.
        /// </summary>
        private const string UPDATE_URL = "https://launcher-updates.example/launcher_ver.txt";
        /// <summary>
        /// Opened with Process.Start when the user accepts the update prompt.
        /// </summary>
        private const string DOWNLOAD_URL = "https://launcher-updates.example/";

        /// <summary>
        /// Order matters here. InitializeComponent must create the controls before fonts,
        /// background and handlers are attached, and _settingsFilePath must be set before
        /// LoadSettingsAsync reads it. Both async calls at the end are started without awaiting, so
        /// the constructor returns while they are still running.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();
            
            // Добавляем поддержку двойной буферизации для устранения мерцания
            this.SetStyle(
                ControlStyles.OptimizedDoubleBuffer | 
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.SupportsTransparentBackColor, 
                true);
            
            // Загружаем и применяем кастомный шрифт
            LoadCustomFont();
            
            // Moves the background picture to the bottom of panelMain's z-order so panels and
            // buttons draw over it.
            pictureBoxBackground.SendToBack(); // Размещаем фоновое изображение позади всех элементов
            
            // Устанавливаем начальное состояние кнопки запуска: она включается после загрузки настроек
            btnLaunch.Tag = "loading";
            // Overrides the designer's "ready" tag so the button shows as disabled until
            // CheckForgeInstalledAsync sets the tag back.
            UpdateLaunchButton();
            
            // Добавляем обработчики событий для placeholder текста
            txtMainUsername.GotFocus += TxtMainUsername_GotFocus;
            // GotFocus/LostFocus and Enter/Leave both clear and restore the "Player" placeholder.
            // Each of those text changes also raises txtMainUsername_TextChanged.
            txtMainUsername.LostFocus += TxtMainUsername_LostFocus;
            
            // Добавляем обработчики событий для изменения цвета рамки при получении фокуса
            txtMainUsername.Enter += TxtMainUsername_Enter;
            txtMainUsername.Leave += TxtMainUsername_Leave;
            
            // Создаем путь для сохранения настроек
            string appDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SelriRen");
            if (!Directory.Exists(appDataPath))
                Directory.CreateDirectory(appDataPath);
                
            // The file sits in a per-user SelriRen folder under application data, so each Windows
            // account keeps its own settings.
            _settingsFilePath = Path.Combine(appDataPath, "settings.json");
            
            // Автоматически меняем фоны
            InitializeBackgroundSystem();
            
            // Разрешаем перетаскивание окна за панель верхней части
            panelTop.MouseDown += Panel_MouseDown;
            // The logo label covers part of the top panel, so it needs the same handler; otherwise
            // a drag that starts on the text would do nothing.
            labelLogo.MouseDown += Panel_MouseDown;
            
            // async void: it runs until its first await and then returns here. Its failures are
            // handled inside it, not by this caller.
            LoadSettingsAsync();
            
            // Проверяем обновления лаунчера
            CheckForUpdatesAsync();
        }
        
        // Метод для загрузки и применения кастомного шрифта
        private void LoadCustomFont()
        {
            // Any failure, such as an unreadable font file, is only written to the console, and
            // the designer fonts stay in place.
            try
            {
                // Проверяем наличие файла шрифта
                string fontPath = Path.Combine(Application.StartupPath, "Resources", "chinacyr.ttf");
                // If the file is missing, no font objects are created and _customFont stays null.
                if (File.Exists(fontPath))
                {
                    // Добавляем шрифт для использования
                    _privateFonts.AddFontFile(fontPath);
                    
                    // Создаем экземпляры шрифта разных размеров и начертаний
                    _customFont = new Font(_privateFonts.Families[0], 9F, FontStyle.Regular);
                    // Families[0] is the family just added, because this collection receives only
                    // this one file.
                    _customFontBold = new Font(_privateFonts.Families[0], 9F, FontStyle.Bold);
                    _customFontSmall = new Font(_privateFonts.Families[0], 8F, FontStyle.Regular);
                    
                    // Применяем шрифт к элементам интерфейса
                    ApplyCustomFont();
                }
            }
            catch (Exception ex)
            {
                // Если что-то пошло не так, логируем ошибку
                Console.WriteLine("Ошибка при загрузке шрифта: " + ex.Message);
            }
        }
        
        // Метод для применения кастомного шрифта к элементам интерфейса
        private void ApplyCustomFont()
        {
            // Guard for the case where the font file was not found or failed to load.
            if (_customFont == null) return;
            
            // Шрифт для логотипа (высокое качество и четкость)
            labelLogo.Font = new Font(_privateFonts.Families[0], 10F, FontStyle.Bold);
            
            // Шрифт для статуса
            lblStatus.Font = new Font(_privateFonts.Families[0], 9F, FontStyle.Regular);
            
            // Шрифт для кнопки запуска
            btnLaunch.Font = new Font(_privateFonts.Families[0], 16F, FontStyle.Bold);
            
            // Шрифт для кнопки настроек
            btnSettings.Font = new Font(_privateFonts.Families[0], 10F, FontStyle.Bold);
            
            // Шрифт для кнопок закрытия и сворачивания
            btnClose.Font = new Font(_privateFonts.Families[0], 9F, FontStyle.Bold);
            btnMinimize.Font = new Font(_privateFonts.Families[0], 9F, FontStyle.Bold);
            
            // Шрифты для элементов настроек
            lblRAM.Font = new Font(_privateFonts.Families[0], 10F, FontStyle.Bold);
            lblRAMValue.Font = new Font(_privateFonts.Families[0], 10F, FontStyle.Bold);
            btnUpdateMods.Font = new Font(_privateFonts.Families[0], 10F, FontStyle.Bold);
            btnDeleteClient.Font = new Font(_privateFonts.Families[0], 10F, FontStyle.Bold);
            
            // Настройка рендеринга текста для всех элементов управления
            SetTextRenderingForAllControls(this);
        }
        
        // Метод для настройки рендеринга текста для всех элементов управления
        private void SetTextRenderingForAllControls(Control control)
        {
            // Для элементов, которые поддерживают подсветку текста
            if (control is Label || control is Button)
            {
                // Hooks every Label or Button, including derived types, so its Graphics uses
                // ClearType grid fitting before text is drawn. The walk runs once, from
                // ApplyCustomFont, so each control gets a single handler.
                control.Paint += (sender, e) =>
                {
                    e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
                };
            }
            
            // Рекурсивно обрабатываем дочерние элементы
            foreach (Control child in control.Controls)
            {
                // Recurses into every container, so controls inside panelTop, panelSettings and
                // panelPlayerName are reached as well.
                SetTextRenderingForAllControls(child);
            }
        }
        
        // Инициализация системы анимации фона
        private void InitializeBackgroundSystem()
        {
            // On any failure the form falls back to a plain colour and shows an error box. No
            // rotation timer is started in that case, so the background stays static.
            try
            {
                // Устанавливаем PictureBox на весь размер формы
                pictureBoxBackground.Dock = DockStyle.Fill;
                pictureBoxBackground.SizeMode = PictureBoxSizeMode.StretchImage;
                
                // Определяем путь к папке с фонами
                string resourcesFolder = Path.Combine(Application.StartupPath, "Resources");
                // bg1.jpg matches the initial _currentBackgroundIndex of 1, so the first
                // transition goes to bg2.
                string initialBackgroundPath = Path.Combine(resourcesFolder, "bg1.jpg");
                
                // Проверяем существование файла первого фона
                if (File.Exists(initialBackgroundPath))
                {
                    // Устанавливаем начальный фон
                    _currentBackground = Image.FromFile(initialBackgroundPath);
                    // At this point the picture box and _currentBackground refer to the same
                    // image. FadeTimer_Tick compares the two to decide what it may dispose.
                    pictureBoxBackground.Image = _currentBackground;
                    
                    // Прозрачный фон для основных панелей, чтобы был виден фон формы
                    panelMain.BackColor = Color.Transparent;
                    
                    // Перемещаем все остальные элементы на передний план
                    foreach (Control control in panelMain.Controls)
                    {
                        // Raises every other child above the background picture so it is drawn on
                        // top.
                        if (control != pictureBoxBackground)
                        {
                            control.BringToFront();
                        }
                    }
                    
                    // Создаем таймер для автоматической смены фона
                    _backgroundTimer = new System.Windows.Forms.Timer();
                    _backgroundTimer.Interval = BACKGROUND_CHANGE_INTERVAL;
                    _backgroundTimer.Tick += BackgroundTimer_Tick;
                    // Started only when bg1 exists, so rotation depends on that file being
                    // present.
                    _backgroundTimer.Start();
                }
                else
                {
                    // Если файл фона не найден, показываем тёмный цвет
                    BackColor = ThemeManager.MainBackColor;
                    // With no image, the picture box is hidden and the ThemeManager colour on the
                    // form shows instead.
                    pictureBoxBackground.Visible = false;
                }
            }
            catch (Exception ex)
            {
                // В случае ошибки показываем тёмный фон
                BackColor = ThemeManager.MainBackColor;
                pictureBoxBackground.Visible = false;
                MessageBox.Show("Ошибка при инициализации фона: " + ex.Message, "Ошибка", 
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        
        // Обработчик таймера для смены фона
        private void BackgroundTimer_Tick(object sender, EventArgs e)
        {
            // Ignores ticks while a transition is still running.
            if (!_isFading)
            {
                StartBackgroundTransition();
            }
        }
        
        // Метод для начала перехода к следующему фону
        private void StartBackgroundTransition()
        {
            // If the next image cannot be loaded, the fading state is reset, the rotation timer is
            // restarted and an error box is shown.
            try
            {
                // Увеличиваем индекс фона (от 1 до 3, затем снова 1)
                _currentBackgroundIndex = (_currentBackgroundIndex % 3) + 1;
                
                // Формируем путь к следующему фону
                string resourcesFolder = Path.Combine(Application.StartupPath, "Resources");
                // The index cycles 1→2→3→1 through (i % 3) + 1, e.g. (3 % 3) + 1 = 1. If a file in
                // the cycle is missing, the index has already advanced and the rotation timer
                // keeps running, so that slot is skipped and the current image stays for another
                // 20 seconds.
                string nextBackgroundPath = Path.Combine(resourcesFolder, $"bg{_currentBackgroundIndex}.jpg");
                
                // Проверяем, существует ли файл
                if (File.Exists(nextBackgroundPath))
                {
                    // Загружаем следующий фон
                    _nextBackground = Image.FromFile(nextBackgroundPath);
                    
                    // Запускаем процесс перехода
                    _isFading = true;
                    // Alpha restarts at 0, so the first frames still show mostly the current
                    // image.
                    _fadeAlpha = 0.0f;
                    
                    // Останавливаем таймер смены фона
                    _backgroundTimer.Stop();
                    
                    // Запускаем таймер для пошагового перехода
                    if (_fadeTimer == null)
                    {
                        // Created on the first transition and reused afterwards; Dispose stops and
                        // frees it.
                        _fadeTimer = new System.Windows.Forms.Timer();
                        _fadeTimer.Interval = FADE_INTERVAL;
                        _fadeTimer.Tick += FadeTimer_Tick;
                    }
                    else
                    {
                        // Stopping before Start resets the interval if the timer was still
                        // running.
                        _fadeTimer.Stop();
                    }
                    _fadeTimer.Start();
                }
            }
            catch (Exception ex)
            {
                // Сбрасываем состояние при ошибке
                _isFading = false;
                if (_fadeTimer != null) _fadeTimer.Stop();
                // Restarting rotation lets the next tick try the following image.
                _backgroundTimer.Start();
                
                // Добавляем вывод информации об ошибке для отладки
                MessageBox.Show("Ошибка при смене фона: " + ex.Message, "Ошибка", 
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        
        // Обработчик таймера для пошагового перехода
        private void FadeTimer_Tick(object sender, EventArgs e)
        {
            // Each tick either draws one blended frame or, once alpha reaches 1, swaps in the new
            // image and hands control back to the rotation timer.
            try
            {
                // Увеличиваем прозрачность следующего фона
                _fadeAlpha += 0.05f; // Ускоряем переход
                
                if (_fadeAlpha >= 1.0f)
                {
                    // Переход завершен
                    _fadeAlpha = 1.0f;
                    _isFading = false;
                    
                    // Освобождаем текущий фон
                    if (_currentBackground != null && !_currentBackground.Equals(pictureBoxBackground.Image))
                    {
                        // During a transition the picture box shows a blended frame rather than
                        // _currentBackground, so the old image is off screen and can be freed.
                        _currentBackground.Dispose();
                    }
                    
                    // Keeps the last blended frame so it can be disposed only after the picture
                    // box has switched to the new image.
                    Image blendedImage = pictureBoxBackground.Image;
                    _currentBackground = _nextBackground;
                    pictureBoxBackground.Image = _currentBackground;
                    _nextBackground = null;
                    blendedImage?.Dispose();
                    
                    // Останавливаем таймер перехода и запускаем таймер смены фона
                    _fadeTimer.Stop();
                    // The 20-second wait for the next change begins only now, after the fade
                    // finishes.
                    _backgroundTimer.Start();
                }
                else
                {
                    // Создаем смешанное изображение с учетом прозрачности
                    using (Bitmap mixedImage = new Bitmap(_currentBackground.Width, _currentBackground.Height))
                    {
                        // The blend canvas takes the size of the current image and the next image
                        // is scaled into it, so images of different sizes still line up.
                        using (Graphics g = Graphics.FromImage(mixedImage))
                        {
                            // Рисуем текущий фон
                            g.DrawImage(_currentBackground, 0, 0, mixedImage.Width, mixedImage.Height);
                            
                            // Создаем матрицу для рисования с альфа-каналом
                            System.Drawing.Imaging.ColorMatrix colorMatrix = new System.Drawing.Imaging.ColorMatrix();
                            // Matrix33 scales each pixel's alpha. At 0.35, for example, the next
                            // image is drawn at 35% opacity over the fully drawn current one.
                            colorMatrix.Matrix33 = _fadeAlpha;
                            
                            System.Drawing.Imaging.ImageAttributes imgAttributes = new System.Drawing.Imaging.ImageAttributes();
                            imgAttributes.SetColorMatrix(colorMatrix);
                            
                            // Рисуем следующий фон с учетом прозрачности
                            Rectangle destRect = new Rectangle(0, 0, mixedImage.Width, mixedImage.Height);
                            // The source rectangle is the whole next image; the destination is the
                            // whole canvas.
                            g.DrawImage(_nextBackground, destRect, 0, 0, _nextBackground.Width, _nextBackground.Height, 
                                       GraphicsUnit.Pixel, imgAttributes);
                            imgAttributes.Dispose();
                        }
                        
                        // Заменяем текущее изображение без необходимости вызывать Invalidate каждый раз
                        if (pictureBoxBackground.Image != null && !pictureBoxBackground.Image.Equals(_currentBackground))
                        {
                            // Frees the previous blended frame. The check keeps the first tick
                            // from disposing _currentBackground, which is still needed as the base
                            // of every frame.
                            pictureBoxBackground.Image.Dispose();
                        }
                        // A copy goes to the picture box because mixedImage is disposed when the
                        // using block ends.
                        pictureBoxBackground.Image = new Bitmap(mixedImage);
                    }
                }
            }
            catch (Exception ex)
            {
                // On a drawing error the transition is abandoned and rotation resumes. The error
                // goes only to the console.
                _isFading = false;
                _fadeTimer.Stop();
                _backgroundTimer.Start();
                Console.WriteLine("Ошибка при анимации: " + ex.Message);
            }
        }

        // Обработчик для перетаскивания формы
        private void Panel_MouseDown(object sender, MouseEventArgs e)
        {
            // Only the left button starts a drag.
            if (e.Button == MouseButtons.Left)
            {
                // Releasing capture hands the mouse back so the simulated caption press can start
                // the window move.
                ReleaseCapture();
                SendMessage(Handle, WM_NCLBUTTONDOWN, HT_CAPTION, 0);
            }
        }
        
        /// <summary>
        /// Loads settings, builds both managers from them, fills the controls and then runs the
        /// install check. If anything before that check throws, the launch button tag stays
        /// "loading" and the button remains disabled.
        /// </summary>
        private async void LoadSettingsAsync()
        {
            try
            {
                SetStatus("Загрузка настроек...", 10);
                
                // Загружаем настройки
                _settings = await LauncherSettings.LoadAsync(_settingsFilePath);
                
                // Инициализируем менеджеры
                _minecraftManager = new MinecraftManager(_settings);
                _modManager = new ModManager(_settings);
                
                // Обновляем UI
                UpdateUIFromSettings();
                
                // Проверяем установку Forge
                await CheckForgeInstalledAsync();
                
                SetStatus("Готово", 0);
            }
            catch (Exception ex)
            {
                SetStatus("Ошибка при загрузке настроек", 0);
                MessageBox.Show("Ошибка при загрузке настроек: " + ex.Message, "Ошибка", 
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        
        /// <summary>
        /// Called after settings load. Assigning the username here raises
        /// txtMainUsername_TextChanged, which writes the same value back into settings.
        /// </summary>
        private void UpdateUIFromSettings()
        {
            // Устанавливаем значения в элементах управления
            txtMainUsername.Text = _settings.OfflineUsername;
            lblPlayerName.Text = "Никнейм:"; // Убеждаемся, что Label имеет правильный текст
            
            // Устанавливаем значение ползунка RAM
            int ramGB = _settings.MaxMemory / 1024;
            // Memory is stored as gigabytes × 1024. Whole gigabytes are clamped to 2..16, e.g.
            // 6144 → 6, 1024 → 1 → 2, 32768 → 32 → 16.
            trackBarRAM.Value = Math.Min(Math.Max(ramGB, 2), 16);
            lblRAMValue.Text = $"{trackBarRAM.Value} GB";
        }
        
        /// <summary>
        /// Can be called from any thread. Off the UI thread it re-enters itself through Invoke,
        /// which waits until the UI thread has applied the update.
        /// </summary>
        private void SetStatus(string status, int progress)
        {
            // Обновляем статус и прогресс-бар
            if (InvokeRequired)
            {
                Invoke(new Action(() => SetStatus(status, progress)));
                return;
            }
            
            lblStatus.Text = status;
            // The bar's Maximum is 100, so callers pass progress in 0..100.
            progressBar.Value = progress;
        }
        
        /// <summary>
        /// Every outcome, including an exception, sets the tag to "ready", so the launch button is
        /// enabled whether or not the install is found.
        /// </summary>
        private async Task CheckForgeInstalledAsync()
        {
            try
            {
                SetStatus("Проверка установки Forge...", 30);
                
                bool forgeInstalled = await _minecraftManager.CheckForgeInstalledAsync();
                
                if (forgeInstalled)
                {
                    SetStatus("Forge установлен", 0);
                    btnLaunch.Tag = "ready";
                    UpdateLaunchButton();
                }
                else
                {
                    SetStatus("Forge не установлен", 0);
                    btnLaunch.Tag = "ready";
                    UpdateLaunchButton();
                }
            }
            catch (Exception ex)
            {
                SetStatus("Ошибка при проверке Forge", 0);
                MessageBox.Show("Ошибка при проверке установки Forge: " + ex.Message, "Ошибка", 
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                
                btnLaunch.Tag = "ready";
                UpdateLaunchButton();
            }
        }
        
        /// <summary>
        /// Driven only by btnLaunch.Tag. "ready" gives an enabled button with the Shift tooltip;
        /// any other tag gives a grey, disabled button.
        /// </summary>
        private void UpdateLaunchButton()
        {
            if (btnLaunch.Tag.ToString() == "ready")
            {
                btnLaunch.Text = "Запустить";
                btnLaunch.BackColor = Color.FromArgb(76, 175, 80);
                btnLaunch.ForeColor = Color.White;
                btnLaunch.Enabled = true;
                btnLaunch.Cursor = Cursors.Hand;
                
                // Добавляем подсказку о возможности запуска с консолью
                toolTip.SetToolTip(btnLaunch, "Зажмите Shift для запуска с консолью");
            }
            else
            {
                btnLaunch.Text = "Загрузка...";
                btnLaunch.BackColor = Color.Gray;
                btnLaunch.ForeColor = Color.White;
                btnLaunch.Enabled = false;
                btnLaunch.Cursor = Cursors.Default;
            }
        }

        // Обработчики событий
        private void btnLaunch_Click(object sender, EventArgs e)
        {
            // Shift is read at click time; holding it asks LaunchMinecraftAsync to start the game
            // with a console.
            bool showConsole = (ModifierKeys & Keys.Shift) == Keys.Shift;
            // Not awaited; errors are handled inside LaunchMinecraftAsync.
            LaunchMinecraftAsync(showConsole);
        }
        
        /// <summary>
        /// Saves settings, syncs mods, then starts the game; the bar covers mods in 0..50 and
        /// launch in 50..100. A mod sync failure only shows a warning and the launch continues,
        /// while any other failure shows an error.
        /// </summary>
        private async void LaunchMinecraftAsync(bool showConsole = false)
        {
            try
            {
                DisableControls();
                // Progress<T> posts its callback to the synchronization context captured here on
                // the UI thread, so SetStatus runs there.
                IProgress<(string status, int progress)> progress = new Progress<(string status, int progress)>(data => 
                {
                    SetStatus(data.status, data.progress);
                });
                
                // Сохраняем настройки
                await _settings.SaveAsync(_settingsFilePath);
                
                // Синхронизируем моды
                SetStatus("Синхронизация модов...", 0);
                
                try
                {
                    // Используем только необходимую Progress<T> - ModsProgress
                    IProgress<(string status, int current, int total)> modsProgress = new Progress<(string status, int current, int total)>(data => 
                    {
                        // Maps the mod count to 0..50, e.g. 3 of 12 → (3/12)·50 = 12.5 → 12. A
                        // total of 0 gives 0 instead of dividing by zero.
                        int progressValue = data.total == 0 ? 0 : (int)((float)data.current / data.total * 50);
                        SetStatus("Синхронизация модов: " + data.status, progressValue);
                    });
                    
                    // The inner try covers only this call, so only its errors are downgraded to a
                    // warning.
                    await _modManager.UpdateModsAsync(modsProgress);
                }
                catch (Exception ex)
                {
                    // Показываем ошибку, но продолжаем запуск Minecraft
                    MessageBox.Show("Ошибка при синхронизации модов: " + ex.Message, "Ошибка", 
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                
                // Запускаем Minecraft
                IProgress<(string status, int progress)> mcProgress = new Progress<(string status, int progress)>(data => 
                {
                    // Shifts the launch step's own 0..100 into the upper half, e.g. 40 → 50 + 20 =
                    // 70; with integer division, 41 also gives 70.
                    int progressValue = 50 + (data.progress / 2);
                    SetStatus(data.status, progressValue);
                });
                
                bool launched = await _minecraftManager.LaunchMinecraftAsync(mcProgress, showConsole);
                
                if (launched)
                {
                    // Reported through Progress, so this final status is posted to the UI thread
                    // rather than set directly.
                    progress.Report(("Minecraft запущен", 100));
                    
                    // Сворачиваем лаунчер
                    this.WindowState = FormWindowState.Minimized;
                }
                else
                {
                    progress.Report(("Ошибка при запуске Minecraft", 0));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ошибка при запуске Minecraft: " + ex.Message, "Ошибка", 
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                SetStatus("Ошибка при запуске", 0);
            }
            finally
            {
                // Runs after success, a failed launch or a caught exception, so the controls are
                // re-enabled on every path.
                EnableControls();
            }
        }
        
        /// <summary>
        /// The settings, delete and window buttons are not disabled here and stay usable while an
        /// operation runs.
        /// </summary>
        private void DisableControls()
        {
            btnLaunch.Enabled = false;
            btnUpdateMods.Enabled = false;
            txtMainUsername.Enabled = false;
            trackBarRAM.Enabled = false;
        }
        
        private void EnableControls()
        {
            // Enabled is set to true first; UpdateLaunchButton may then disable the launch button
            // again if its tag is not "ready".
            btnLaunch.Enabled = true;
            btnUpdateMods.Enabled = true;
            txtMainUsername.Enabled = true;
            trackBarRAM.Enabled = true;
            
            // Обновляем состояние кнопки запуска в соответствии с текущим состоянием
            UpdateLaunchButton();
        }
        
        /// <summary>
        /// Updates mods on their own, using the full 0..100 range of the bar, e.g. 7 of 20 → 35.
        /// </summary>
        private async void UpdateModsAsync()
        {
            try
            {
                DisableControls();
                SetStatus("Проверка модов...", 0);
                
                IProgress<(string status, int current, int total)> progress = new Progress<(string status, int current, int total)>(data => 
                {
                    int progressValue = data.total == 0 ? 0 : (int)((float)data.current / data.total * 100);
                    SetStatus(data.status, progressValue);
                });
                
                await _modManager.UpdateModsAsync(progress);
                
                // После обновления модов, включаем кнопку запуска
                SetStatus("Готово к запуску", 100);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ошибка при обновлении модов: " + ex.Message, "Ошибка", 
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                SetStatus("Ошибка обновления", 0);
            }
            finally
            {
                EnableControls();
            }
        }

        /// <summary>
        /// Same flow as UpdateModsAsync, but the mod manager downloads and unpacks extra files
        /// instead.
        /// </summary>
        private async void DownloadAdditionalFilesAsync()
        {
            try
            {
                DisableControls();
                SetStatus("Скачивание дополнительных файлов...", 0);
                
                IProgress<(string status, int current, int total)> progress = new Progress<(string status, int current, int total)>(data =>
                {
                    int progressValue = data.total == 0 ? 0 : (int)((float)data.current / data.total * 100);
                    SetStatus(data.status, progressValue);
                });
                
                await _modManager.DownloadAndExtractAdditionalFilesAsync(progress);
                
                // После обновления файлов, включаем кнопку запуска
                SetStatus("Готово к запуску", 100);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ошибка при скачивании дополнительных файлов: " + ex.Message, "Ошибка",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                SetStatus("Ошибка обновления", 0);
            }
            finally
            {
                EnableControls();
            }
        }

        /// <summary>
        /// Асинхронно проверяет наличие обновлений лаунчера
        /// </summary>
        private async void CheckForUpdatesAsync()
        {
            // Any failure, whether network or comparison, is written only to the console, so
            // nothing is shown when the server can't be reached.
            try
            {
                // The WebClient is disposed after its single download.
                using (var client = new System.Net.WebClient())
                {
                    // Скачиваем файл с версией
                    string serverVersion = await client.DownloadStringTaskAsync(UPDATE_URL);
                    // Trimmed before the emptiness check, so a reply made only of whitespace
                    // counts as empty.
                    serverVersion = serverVersion.Trim();
                    
                    // Если получили непустую строку и версия на сервере новее
                    if (!string.IsNullOrEmpty(serverVersion) && CompareVersions(serverVersion, LAUNCHER_VERSION) > 0)
                    {
                        // Показываем диалог с предложением обновления
                        var result = MessageBox.Show(
                            $"Доступна новая версия лаунчера: {serverVersion}\nТекущая версия: {LAUNCHER_VERSION}\n\nХотите скачать обновление?",
                            "Доступно обновление",
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Information);
                        
                        if (result == DialogResult.Yes)
                        {
                            // Открываем страницу для скачивания
                            System.Diagnostics.Process.Start(DOWNLOAD_URL);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Проверка обновлений не удалась, но мы не должны беспокоить пользователя
                Console.WriteLine($"Ошибка при проверке обновлений: {ex.Message}");
            }
        }
        
        /// <summary>
        /// Сравнивает две версии и возвращает:
        /// > 0 если v1 > v2
        /// 0 если v1 == v2
        /// < 0 если v1 < v2
        /// </summary>
        private int CompareVersions(string v1, string v2)
        {
            // Compares the dot-separated numeric parts from left to right and returns at the first
            // difference.
            try
            {
                var parts1 = v1.Split('.');
                var parts2 = v2.Split('.');
                
                for (int i = 0; i < Math.Max(parts1.Length, parts2.Length); i++)
                {
                    // A missing part counts as 0, so "1.2" equals "1.2.0". "0.0.013" vs "0.0.012"
                    // first differs at the third part, where 13 > 12, so the result is 1.
                    // int.Parse ignores leading zeros.
                    int num1 = i < parts1.Length ? int.Parse(parts1[i]) : 0;
                    int num2 = i < parts2.Length ? int.Parse(parts2[i]) : 0;
                    
                    if (num1 > num2) return 1;
                    if (num1 < num2) return -1;
                }
                
                return 0; // Версии равны
            }
            catch
            {
                // В случае ошибки сравнения, просто сравним как строки
                return v1.CompareTo(v2);
            }
        }

        // Обработчики событий элементов управления
        private void txtUsername_TextChanged(object sender, EventArgs e)
        {
        }

        private void trackBarRAM_Scroll(object sender, ScrollEventArgs e)
        {
            // Runs on user scroll. The label updates even before settings exist, but the value is
            // stored only once they have loaded.
            int ram = trackBarRAM.Value;
            lblRAMValue.Text = $"{ram} GB";
            
            // Обновляем настройки, если они загружены
            if (_settings == null) return;
            // Stored as gigabytes × 1024, e.g. 8 → 8192, which is the inverse of the division in
            // UpdateUIFromSettings.
            _settings.MaxMemory = ram * 1024;
        }
        
        private void btnUpdateMods_Click(object sender, EventArgs e)
        {
            // Fire-and-forget; UpdateModsAsync handles its own errors.
            UpdateModsAsync();
        }

        private void btnMinimize_Click(object sender, EventArgs e)
        {
            WindowState = FormWindowState.Minimized;
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            // Ends the application's message loop, closing all of its forms, not just this one.
            Application.Exit();
        }
        
        private void btnSettings_Click(object sender, EventArgs e)
        {
            // Toggles the settings panel, which the designer creates hidden.
            panelSettings.Visible = !panelSettings.Visible;
        }

        private void btnLaunch_MouseEnter(object sender, EventArgs e)
        {
        }

        private void btnLaunch_MouseLeave(object sender, EventArgs e)
        {
        }

        private void txtMainUsername_TextChanged(object sender, EventArgs e)
        {
            // Assigning the text from settings at startup also raises this handler;
            // _minecraftManager may still be null then, hence the null-conditional call. Before
            // settings have loaded, or after loading failed, there is nothing to store the name in.
            if (_settings == null) return;
            // Every keystroke, and every placeholder change made by the focus handlers, is written
            // here, so the stored name follows the box exactly.
            _settings.OfflineUsername = txtMainUsername.Text;
            _minecraftManager?.SetOfflineSession(txtMainUsername.Text);
        }

        // Обработчик для обработчика событий фокуса placeholder текста
        private void TxtMainUsername_GotFocus(object sender, EventArgs e)
        {
            // "Player" acts as a placeholder and is cleared on focus. Enter does the same, so
            // whichever handler runs second finds the box already empty.
            if (txtMainUsername.Text == "Player")
            {
                txtMainUsername.Text = "";
            }
        }

        // Обработчик для обработчика событий потери фокуса placeholder текста
        private void TxtMainUsername_LostFocus(object sender, EventArgs e)
        {
            // Restores the placeholder when the box is left blank or contains only whitespace.
            if (string.IsNullOrWhiteSpace(txtMainUsername.Text))
            {
                txtMainUsername.Text = "Player";
            }
        }
        
        // Обработчик для изменения цвета рамки при получении фокуса
        private void TxtMainUsername_Enter(object sender, EventArgs e)
        {
            // Меняем цвет рамки при получении фокуса
            txtMainUsername.BackColor = Color.FromArgb(60, 65, 85);
            if (txtMainUsername.Text == "Player")
            {
                txtMainUsername.Text = "";
            }
        }
        
        // Обработчик для возврата исходного цвета рамки
        private void TxtMainUsername_Leave(object sender, EventArgs e)
        {
            // Возвращаем исходный цвет рамки при потере фокуса
            txtMainUsername.BackColor = Color.FromArgb(40, 45, 65);
            if (string.IsNullOrWhiteSpace(txtMainUsername.Text))
            {
                txtMainUsername.Text = "Player";
            }
        }

        // Обработчик события для кнопки удаления клиента
        private void btnDeleteClient_Click(object sender, EventArgs e)
        {
            // Asks for confirmation before the recursive delete; "No" does nothing.
            var result = MessageBox.Show("Вы уверены, что хотите удалить клиент Minecraft?\nВсе файлы будут удалены безвозвратно!", 
                "Подтверждение удаления", 
                MessageBoxButtons.YesNo, 
                MessageBoxIcon.Warning);

            if (result == DialogResult.Yes)
            {
                try
                {
                    // The client folder is .belvovel_minecraft under the user's application data.
                    string clientPath = Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                        ".belvovel_minecraft"
                    );

                    if (Directory.Exists(clientPath))
                    {
                        // A recursive delete removes all contents. A file that cannot be removed
                        // throws, which is reported by the catch below, and anything deleted
                        // before the error stays deleted.
                        Directory.Delete(clientPath, true);
                        MessageBox.Show("Клиент Minecraft успешно удален!", 
                            "Удаление завершено", 
                            MessageBoxButtons.OK, 
                            MessageBoxIcon.Information);
                    }
                    else
                    {
                        MessageBox.Show("Папка клиента Minecraft не найдена.", 
                            "Информация", 
                            MessageBoxButtons.OK, 
                            MessageBoxIcon.Information);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Ошибка при удалении клиента: {ex.Message}", 
                        "Ошибка", 
                        MessageBoxButtons.OK, 
                        MessageBoxIcon.Error);
                }
            }
        }
    }
} 
