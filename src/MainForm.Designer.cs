using System;
using System.Drawing;
using System.Windows.Forms;
using ReaLTaiizor.Controls;
using ReaLTaiizor.Enum.Poison;
using System.IO;
using System.Runtime.InteropServices;

namespace SelriRen
{
    public partial class MainForm
    {
        private System.ComponentModel.IContainer components;
        private ReaLTaiizor.Controls.Panel panelMain;
        private ReaLTaiizor.Controls.Button btnLaunch;
        private ForeverProgressBar progressBar;
        private ForeverLabel lblStatus;
        private ReaLTaiizor.Controls.Panel panelTop;
        private ForeverLabel labelLogo;
        private ForeverButton btnClose;
        private ForeverButton btnMinimize;
        private ReaLTaiizor.Controls.Panel panelSettings;
        private ForeverLabel lblRAMValue;
        private ForeverLabel lblRAM;
        private PoisonTrackBar trackBarRAM;
        private ReaLTaiizor.Controls.Button btnUpdateMods;
        private ForeverButton btnSettings;
        private ForeverLabel lblPlayerName;
        private System.Windows.Forms.TextBox txtMainUsername;
        private System.Windows.Forms.ToolTip toolTip;
        private ReaLTaiizor.Controls.Button btnDeleteClient;
        private TransparentPictureBox pictureBoxBackground;
        private ReaLTaiizor.Controls.Panel panelPlayerName;
        
        /// <summary>
        /// Names bg1..bg3.jpg; bg1 is shown at startup, so rotation starts from 1.
        /// </summary>
        private int _currentBackgroundIndex = 1;
        /// <summary>
        /// Must stay alive as long as the fonts built from its families are in use.
        /// </summary>
        private System.Drawing.Text.PrivateFontCollection _privateFonts = new System.Drawing.Text.PrivateFontCollection();

        [DllImport("user32.dll")]
        private static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

        [DllImport("user32.dll")]
        private static extern bool ReleaseCapture();

        protected override void Dispose(bool disposing)
        {
            // The background images and timers are released only when components is non-null,
            // which InitializeComponent always ensures.
            if (disposing && (components != null))
            {
                components.Dispose();
                
                // Дополнительная очистка ресурсов фоновых изображений
                if (_currentBackground != null)
                {
                    _currentBackground.Dispose();
                    _currentBackground = null;
                }
                
                if (_nextBackground != null)
                {
                    _nextBackground.Dispose();
                    _nextBackground = null;
                }
                
                if (_backgroundTimer != null)
                {
                    _backgroundTimer.Stop();
                    _backgroundTimer.Dispose();
                    _backgroundTimer = null;
                }
                
                if (_fadeTimer != null)
                {
                    _fadeTimer.Stop();
                    _fadeTimer.Dispose();
                    _fadeTimer = null;
                }
                
                // Освобождаем Image из PictureBox
                if (pictureBoxBackground != null && pictureBoxBackground.Image != null)
                {
                    // Disposes the image the picture box still holds, which may be a blended frame
                    // or the current background.
                    pictureBoxBackground.Image.Dispose();
                    pictureBoxBackground.Image = null;
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.panelMain = new ReaLTaiizor.Controls.Panel();
            this.btnLaunch = new ReaLTaiizor.Controls.Button();
            this.progressBar = new ReaLTaiizor.Controls.ForeverProgressBar();
            this.lblStatus = new ReaLTaiizor.Controls.ForeverLabel();
            this.panelTop = new ReaLTaiizor.Controls.Panel();
            this.labelLogo = new ReaLTaiizor.Controls.ForeverLabel();
            this.btnClose = new ReaLTaiizor.Controls.ForeverButton();
            this.btnMinimize = new ReaLTaiizor.Controls.ForeverButton();
            this.panelSettings = new ReaLTaiizor.Controls.Panel();
            this.lblRAMValue = new ReaLTaiizor.Controls.ForeverLabel();
            this.lblRAM = new ReaLTaiizor.Controls.ForeverLabel();
            this.trackBarRAM = new ReaLTaiizor.Controls.PoisonTrackBar();
            this.btnUpdateMods = new ReaLTaiizor.Controls.Button();
            this.btnSettings = new ReaLTaiizor.Controls.ForeverButton();
            this.lblPlayerName = new ReaLTaiizor.Controls.ForeverLabel();
            this.txtMainUsername = new System.Windows.Forms.TextBox();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.btnDeleteClient = new ReaLTaiizor.Controls.Button();
            this.pictureBoxBackground = new SelriRen.TransparentPictureBox();
            this.panelPlayerName = new ReaLTaiizor.Controls.Panel();
            // 
            // panelMain
            // 
            this.panelMain.BackColor = System.Drawing.Color.Transparent;
            this.panelMain.Controls.Add(this.pictureBoxBackground);
            this.panelMain.Controls.Add(this.btnLaunch);
            this.panelMain.Controls.Add(this.progressBar);
            this.panelMain.Controls.Add(this.lblStatus);
            this.panelMain.Controls.Add(this.panelTop);
            this.panelMain.Controls.Add(this.panelSettings);
            this.panelMain.Controls.Add(this.btnSettings);
            this.panelMain.Controls.Add(this.panelPlayerName);
            this.panelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelMain.Location = new System.Drawing.Point(0, 0);
            this.panelMain.Name = "panelMain";
            this.panelMain.Size = new System.Drawing.Size(960, 540);
            this.panelMain.TabIndex = 0;
            // 
            // btnLaunch
            // 
            this.btnLaunch.BackColor = System.Drawing.Color.FromArgb(72, 95, 125);
            this.btnLaunch.BorderColor = System.Drawing.Color.FromArgb(125, 166, 192);
            this.btnLaunch.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnLaunch.EnteredBorderColor = System.Drawing.Color.FromArgb(125, 166, 222);
            this.btnLaunch.EnteredColor = System.Drawing.Color.FromArgb(95, 120, 160);
            this.btnLaunch.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.btnLaunch.ForeColor = System.Drawing.Color.White;
            this.btnLaunch.Image = null;
            this.btnLaunch.Location = new System.Drawing.Point(730, 470);
            this.btnLaunch.Name = "btnLaunch";
            this.btnLaunch.PressedBorderColor = System.Drawing.Color.FromArgb(70, 100, 130);
            this.btnLaunch.PressedColor = System.Drawing.Color.FromArgb(60, 80, 105);
            this.btnLaunch.Size = new System.Drawing.Size(200, 50);
            this.btnLaunch.TabIndex = 1;
            this.btnLaunch.Tag = "ready";
            this.btnLaunch.Text = "ЗАПУСК";
            this.btnLaunch.Click += new System.EventHandler(this.btnLaunch_Click);
            this.btnLaunch.MouseEnter += new System.EventHandler(this.btnLaunch_MouseEnter);
            this.btnLaunch.MouseLeave += new System.EventHandler(this.btnLaunch_MouseLeave);
            // 
            // progressBar
            // 
            this.progressBar.BackColor = System.Drawing.Color.FromArgb(45, 45, 65);
            this.progressBar.BaseColor = System.Drawing.Color.FromArgb(25, 25, 35);
            this.progressBar.DarkerProgress = System.Drawing.Color.FromArgb(60, 80, 105);
            this.progressBar.Location = new System.Drawing.Point(30, 480);
            this.progressBar.Maximum = 100;
            this.progressBar.Name = "progressBar";
            this.progressBar.ProgressColor = System.Drawing.Color.FromArgb(100, 150, 210);
            this.progressBar.Size = new System.Drawing.Size(680, 5);
            this.progressBar.TabIndex = 3;
            this.progressBar.Value = 0;
            // 
            // lblStatus
            // 
            this.lblStatus.AutoSize = true;
            this.lblStatus.BackColor = System.Drawing.Color.Transparent;
            this.lblStatus.Font = new System.Drawing.Font("Segoe UI", 10F);
            this.lblStatus.ForeColor = System.Drawing.Color.FromArgb(240, 240, 240);
            this.lblStatus.Location = new System.Drawing.Point(30, 456);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(133, 19);
            this.lblStatus.TabIndex = 4;
            this.lblStatus.Text = "Готов к запуску";
            // 
            // panelTop
            // 
            this.panelTop.BackColor = System.Drawing.Color.FromArgb(15, 20, 30, 210);
            this.panelTop.Controls.Add(this.labelLogo);
            this.panelTop.Controls.Add(this.btnClose);
            this.panelTop.Controls.Add(this.btnMinimize);
            this.panelTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelTop.Location = new System.Drawing.Point(0, 0);
            this.panelTop.Name = "panelTop";
            this.panelTop.Size = new System.Drawing.Size(960, 35);
            this.panelTop.TabIndex = 2;
            // 
            // labelLogo
            // 
            this.labelLogo.AutoSize = true;
            this.labelLogo.BackColor = System.Drawing.Color.Transparent;
            this.labelLogo.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold);
            this.labelLogo.ForeColor = System.Drawing.Color.FromArgb(240, 240, 240);
            this.labelLogo.Location = new System.Drawing.Point(12, 7);
            this.labelLogo.Name = "labelLogo";
            this.labelLogo.Size = new System.Drawing.Size(232, 21);
            this.labelLogo.TabIndex = 2;
            this.labelLogo.Text = "BelvoVel Haven Launcher - launcher-updates.example - Forge 1.20.1";
            // 
            // btnClose
            // 
            this.btnClose.BackColor = System.Drawing.Color.FromArgb(20, 20, 35);
            this.btnClose.BaseColor = System.Drawing.Color.FromArgb(45, 20, 20);
            this.btnClose.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnClose.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold);
            this.btnClose.Location = new System.Drawing.Point(921, 1);
            this.btnClose.Name = "btnClose";
            this.btnClose.Rounded = false;
            this.btnClose.Size = new System.Drawing.Size(38, 31);
            this.btnClose.TabIndex = 0;
            this.btnClose.Text = "X";
            this.btnClose.TextColor = System.Drawing.Color.White;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // btnMinimize
            // 
            this.btnMinimize.BackColor = System.Drawing.Color.FromArgb(20, 20, 35);
            this.btnMinimize.BaseColor = System.Drawing.Color.FromArgb(20, 20, 35);
            this.btnMinimize.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnMinimize.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold);
            this.btnMinimize.Location = new System.Drawing.Point(883, 1);
            this.btnMinimize.Name = "btnMinimize";
            this.btnMinimize.Rounded = false;
            this.btnMinimize.Size = new System.Drawing.Size(38, 31);
            this.btnMinimize.TabIndex = 1;
            this.btnMinimize.Text = "_";
            this.btnMinimize.TextColor = System.Drawing.Color.White;
            this.btnMinimize.Click += new System.EventHandler(this.btnMinimize_Click);
            // 
            // panelSettings
            // 
            this.panelSettings.BackColor = System.Drawing.Color.FromArgb(30, 35, 45, 230);
            this.panelSettings.Controls.Add(this.lblRAMValue);
            this.panelSettings.Controls.Add(this.lblRAM);
            this.panelSettings.Controls.Add(this.trackBarRAM);
            this.panelSettings.Controls.Add(this.btnUpdateMods);
            this.panelSettings.Controls.Add(this.btnDeleteClient);
            this.panelSettings.Location = new System.Drawing.Point(650, 70);
            this.panelSettings.Name = "panelSettings";
            this.panelSettings.Size = new System.Drawing.Size(280, 300);
            this.panelSettings.TabIndex = 5;
            this.panelSettings.Visible = false;
            // 
            // lblRAMValue
            // 
            this.lblRAMValue.AutoSize = true;
            this.lblRAMValue.BackColor = System.Drawing.Color.Transparent;
            this.lblRAMValue.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold);
            this.lblRAMValue.ForeColor = System.Drawing.Color.FromArgb(240, 240, 240);
            this.lblRAMValue.Location = new System.Drawing.Point(206, 50);
            this.lblRAMValue.Name = "lblRAMValue";
            this.lblRAMValue.Size = new System.Drawing.Size(30, 19);
            this.lblRAMValue.TabIndex = 5;
            this.lblRAMValue.Text = "4 GB";
            // 
            // lblRAM
            // 
            this.lblRAM.AutoSize = true;
            this.lblRAM.BackColor = System.Drawing.Color.Transparent;
            this.lblRAM.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold);
            this.lblRAM.ForeColor = System.Drawing.Color.FromArgb(240, 240, 240);
            this.lblRAM.Location = new System.Drawing.Point(20, 20);
            this.lblRAM.Name = "lblRAM";
            this.lblRAM.Size = new System.Drawing.Size(240, 19);
            this.lblRAM.TabIndex = 4;
            this.lblRAM.Text = "Оперативная память (RAM):";
            // 
            // trackBarRAM
            // 
            this.trackBarRAM.BackColor = System.Drawing.Color.Transparent;
            this.trackBarRAM.Location = new System.Drawing.Point(20, 50);
            this.trackBarRAM.Maximum = 16;
            this.trackBarRAM.Minimum = 1;
            this.trackBarRAM.Name = "trackBarRAM";
            this.trackBarRAM.Size = new System.Drawing.Size(180, 22);
            this.trackBarRAM.Style = ReaLTaiizor.Enum.Poison.ColorStyle.Blue;
            this.trackBarRAM.TabIndex = 3;
            this.trackBarRAM.Text = "poisonTrackBar1";
            this.trackBarRAM.Theme = ReaLTaiizor.Enum.Poison.ThemeStyle.Dark;
            this.trackBarRAM.UseCustomBackColor = true;
            this.trackBarRAM.Value = 4;
            this.trackBarRAM.Scroll += new System.Windows.Forms.ScrollEventHandler(this.trackBarRAM_Scroll);
            // 
            // btnUpdateMods
            // 
            this.btnUpdateMods.BackColor = System.Drawing.Color.FromArgb(72, 95, 125);
            this.btnUpdateMods.BorderColor = System.Drawing.Color.FromArgb(125, 166, 192);
            this.btnUpdateMods.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnUpdateMods.EnteredBorderColor = System.Drawing.Color.FromArgb(125, 166, 222);
            this.btnUpdateMods.EnteredColor = System.Drawing.Color.FromArgb(95, 120, 160);
            this.btnUpdateMods.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold);
            this.btnUpdateMods.ForeColor = System.Drawing.Color.White;
            this.btnUpdateMods.Image = null;
            this.btnUpdateMods.Location = new System.Drawing.Point(20, 100);
            this.btnUpdateMods.Name = "btnUpdateMods";
            this.btnUpdateMods.PressedBorderColor = System.Drawing.Color.FromArgb(70, 100, 130);
            this.btnUpdateMods.PressedColor = System.Drawing.Color.FromArgb(60, 80, 105);
            this.btnUpdateMods.Size = new System.Drawing.Size(240, 40);
            this.btnUpdateMods.TabIndex = 2;
            this.btnUpdateMods.Text = "ОБНОВИТЬ МОДЫ";
            this.btnUpdateMods.Click += new System.EventHandler(this.btnUpdateMods_Click);
            // 
            // btnDeleteClient
            // 
            this.btnDeleteClient.BackColor = System.Drawing.Color.FromArgb(192, 57, 43);
            this.btnDeleteClient.BorderColor = System.Drawing.Color.FromArgb(231, 76, 60);
            this.btnDeleteClient.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnDeleteClient.EnteredBorderColor = System.Drawing.Color.FromArgb(231, 76, 60);
            this.btnDeleteClient.EnteredColor = System.Drawing.Color.FromArgb(231, 76, 60);
            this.btnDeleteClient.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold);
            this.btnDeleteClient.ForeColor = System.Drawing.Color.White;
            this.btnDeleteClient.Image = null;
            this.btnDeleteClient.Location = new System.Drawing.Point(20, 160);
            this.btnDeleteClient.Name = "btnDeleteClient";
            this.btnDeleteClient.PressedBorderColor = System.Drawing.Color.FromArgb(192, 57, 43);
            this.btnDeleteClient.PressedColor = System.Drawing.Color.FromArgb(192, 57, 43);
            this.btnDeleteClient.Size = new System.Drawing.Size(240, 40);
            this.btnDeleteClient.TabIndex = 4;
            this.btnDeleteClient.Text = "УДАЛИТЬ КЛИЕНТ";
            this.btnDeleteClient.Click += new System.EventHandler(this.btnDeleteClient_Click);
            // 
            // btnSettings
            // 
            this.btnSettings.BackColor = System.Drawing.Color.FromArgb(20, 20, 35);
            this.btnSettings.BaseColor = System.Drawing.Color.FromArgb(20, 20, 35);
            this.btnSettings.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnSettings.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold);
            this.btnSettings.Location = new System.Drawing.Point(910, 40);
            this.btnSettings.Name = "btnSettings";
            this.btnSettings.Rounded = true;
            this.btnSettings.Size = new System.Drawing.Size(35, 35);
            this.btnSettings.TabIndex = 6;
            this.btnSettings.Text = "⚙";
            this.btnSettings.TextColor = System.Drawing.Color.FromArgb(240, 240, 240);
            this.btnSettings.Click += new System.EventHandler(this.btnSettings_Click);
            // 
            // panelPlayerName
            // 
            this.panelPlayerName.BackColor = System.Drawing.Color.FromArgb(30, 35, 45, 180);
            this.panelPlayerName.Controls.Add(this.lblPlayerName);
            this.panelPlayerName.Controls.Add(this.txtMainUsername);
            this.panelPlayerName.Location = new System.Drawing.Point(730, 425);
            this.panelPlayerName.Name = "panelPlayerName";
            this.panelPlayerName.Size = new System.Drawing.Size(200, 40);
            this.panelPlayerName.TabIndex = 10;
            // 
            // lblPlayerName
            // 
            this.lblPlayerName.AutoSize = true;
            this.lblPlayerName.BackColor = System.Drawing.Color.Transparent;
            this.lblPlayerName.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold);
            this.lblPlayerName.ForeColor = System.Drawing.Color.FromArgb(240, 240, 240);
            this.lblPlayerName.Location = new System.Drawing.Point(5, 10);
            this.lblPlayerName.Name = "lblPlayerName";
            this.lblPlayerName.Size = new System.Drawing.Size(70, 19);
            this.lblPlayerName.TabIndex = 7;
            this.lblPlayerName.Text = "Никнейм:";
            this.lblPlayerName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtMainUsername
            // 
            this.txtMainUsername.BackColor = System.Drawing.Color.FromArgb(40, 45, 65);
            this.txtMainUsername.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtMainUsername.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Bold);
            this.txtMainUsername.ForeColor = System.Drawing.Color.White;
            this.txtMainUsername.Location = new System.Drawing.Point(75, 8);
            this.txtMainUsername.MaxLength = 16;
            this.txtMainUsername.Name = "txtMainUsername";
            this.txtMainUsername.Size = new System.Drawing.Size(120, 25);
            this.txtMainUsername.TabIndex = 8;
            this.txtMainUsername.Text = "Player";
            this.txtMainUsername.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtMainUsername.TextChanged += new System.EventHandler(this.txtMainUsername_TextChanged);
            // 
            // toolTip
            // 
            this.toolTip.AutoPopDelay = 5000;
            this.toolTip.InitialDelay = 500;
            this.toolTip.ReshowDelay = 100;
            this.toolTip.SetToolTip(this.txtMainUsername, "Введите ваш никнейм для игры в Minecraft");
            // 
            // pictureBoxBackground
            // 
            this.pictureBoxBackground.BackColor = System.Drawing.Color.Transparent;
            this.pictureBoxBackground.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBoxBackground.Location = new System.Drawing.Point(0, 0);
            this.pictureBoxBackground.Name = "pictureBoxBackground";
            this.pictureBoxBackground.Size = new System.Drawing.Size(960, 540);
            this.pictureBoxBackground.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBoxBackground.TabIndex = 9;
            this.pictureBoxBackground.TabStop = false;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(30, 30, 45);
            this.ClientSize = new System.Drawing.Size(960, 540);
            this.Controls.Add(this.panelMain);
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = new System.Drawing.Icon(System.IO.Path.Combine(Application.StartupPath, "Resources", "icon.ico"));
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "BelvoVel Haven Launcher";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxBackground)).BeginInit();
            this.panelMain.ResumeLayout(false);
            this.panelMain.PerformLayout();
            this.panelTop.ResumeLayout(false);
            this.panelTop.PerformLayout();
            this.panelSettings.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxBackground)).EndInit();
            this.ResumeLayout(false);
        }
    }
} 
