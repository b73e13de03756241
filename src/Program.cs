/*
 * Starts the client. It lets only one instance run, checks that FreeImage and an Internet
 * connection are available, and prepares its folders, resource file and shortcuts. It then runs
 * the message loop under MyContext, which shows the login form first. Once that form closes,
 * MyContext either opens the main window, along with the MiniForm unless a setting turns it off,
 * or exits. The steps in Main run in order, and each failed check ends the program before any
 * folder is touched.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using jalvivik.client.Model;
using jalvivik.client.Utils;
using cp.shared.utils;
using cp.shared.utils.shell;

namespace jalvivik.client
{
    static class Program
    {
        /// <summary>
        ///     应用程序的主入口点。
        /// </summary>
        const string applicationName = "冲印泡泡";
        [STAThread]
        static void Main()
        {
            // 不允许同时重复启动
            bool onlyApplicationInstance = false;
            // The mutex name is global across sessions and is built from the assembly's
            // GuidAttribute, so every running copy of this build asks for the same name.
            string mutexName = string.Format("Global\\{0}", AssemblyGuid);
            // Asks for initial ownership. onlyApplicationInstance comes back false when another
            // process already holds the name.
            System.Threading.Mutex applicationMutex = new System.Threading.Mutex(true, mutexName, out onlyApplicationInstance);
            if (!onlyApplicationInstance)
            {
                // A second copy finds the first one's window by its title, posts
                // WM_SHOWFIRSTINSTANCE to it, and then exits without doing anything else.
                IntPtr hwnd = WinHelper.FindWindow(null, applicationName);
                WinHelper.PostMessage(hwnd, WinHelper.WM_SHOWFIRSTINSTANCE, IntPtr.Zero, IntPtr.Zero);
                return;
            }
            // 判断外部dll是否存在
            if (!FreeImageAPI.FreeImage.IsAvailable())
            {
                MessageBox.Show("application not found freeimage.dll in startup path.");
                return;
            }

            // 外网联通性判断
            NetHelper.InternetConnectionStyle style;
            if (!NetHelper.IsConnectedToInternet(out style))
            {
                MessageBox.Show("无法访问Internet网络，请确认系统已登录网络。");
                return;
            }

            // 创建文件夹
            string reservedPath, ordersPath;
            // Must run before the shortcuts are made, because they point at the Reserved and
            // Orders folders returned here.
            TryCreateNeedDirectories(out reservedPath, out ordersPath);

            // 自动恢复Flash静态资源文件
            TryRestoreFlashFile();

            // 创建快捷方式
            TryCreateDesktopShortcutsAndQuickLaunchers(reservedPath, ordersPath);

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // CatchException routes UI-thread exceptions to Application.ThreadException instead of
            // letting them end the process directly.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException, true);
            Application.Run(new MyContext());

            // Keeps the mutex referenced until the message loop ends, so it cannot be collected
            // and released while the application runs.
            GC.KeepAlive(applicationMutex);
        }

        /// <summary>
        /// DebuggerHidden makes the debugger step over this method. Reserved and Orders are created
        /// only when missing, so their contents persist across starts, unlike Work.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        static void TryCreateNeedDirectories(out string reservedPath, out string ordersPath)
        {
            //0、创建工作目录
            string currentWorkPath = Path.Combine(Application.StartupPath, "Work");
            // Work is deleted with all its contents on every start.
            DirectoryInfo workDir = new DirectoryInfo(currentWorkPath);
            if (workDir.Exists)
            {
                workDir.Delete(true);
            }
            workDir.Create();
            // Refresh reloads the directory's state after Create, before its attributes are set to
            // hidden and not content indexed.
            workDir.Refresh();
            FileAttributes workAttributes = FileAttributes.NotContentIndexed | FileAttributes.Hidden;
            workDir.Attributes = workAttributes;

            //1、创建放弃照片的存储目录：不印
            reservedPath = Path.Combine(Application.StartupPath, "Reserved");
            // ClearLastOrder copies canceled photos into subfolders of this same path.
            if (!Directory.Exists(reservedPath))
            {
                Directory.CreateDirectory(reservedPath);
            }

            //2、创建照片存放“订单”的目录
            ordersPath = Path.Combine(Application.StartupPath, "Orders");
            if (!Directory.Exists(ordersPath))
            {
                Directory.CreateDirectory(ordersPath);
            }
        }

        /// <summary>
        /// Writes the first embedded resource whose name ends in printpopo.swf to cpclient.res.dll
        /// in the startup folder, replacing any existing file. If no such resource exists or it is
        /// empty, nothing is written.
        /// </summary>
        static void TryRestoreFlashFile()
        {
            string customName = Path.Combine(Application.StartupPath, "cpclient.res.dll");

            byte[] content = null;
            Assembly loader = Assembly.GetExecutingAssembly();
            string[] names = loader.GetManifestResourceNames();
            foreach (string name in names)
            {
                if (name.EndsWith("printpopo.swf"))
                {
                    Stream stream = loader.GetManifestResourceStream(name);
                    content = new byte[stream.Length];
                    stream.Read(content, 0, content.Length);
                    stream.Close();
                    break;
                }
            }
            if (content != null && content.Length > 0)
            {
                FileStream fs = new FileStream(customName, FileMode.Create, FileAccess.Write);
                fs.Write(content, 0, content.Length);
                fs.Flush();
                fs.Close();
            }
        }

        /// <summary>
        /// Writes each of the two icons only if it is missing. It then creates or replaces a
        /// desktop shortcut to each of the Reserved and Orders folders, and copies each shortcut
        /// into the Quick Launch folder, overwriting any earlier copy.
        /// </summary>
        static void TryCreateDesktopShortcutsAndQuickLaunchers(string reservedPath, string ordersPath)
        {
            string iconDir = Path.Combine(Application.StartupPath, "icons");
            if (!Directory.Exists(iconDir))
            {
                Directory.CreateDirectory(iconDir);
            }

            string ordersIconFullname = Path.Combine(iconDir, "orders.ico");
            if (!File.Exists(ordersIconFullname))
            {
                using (Stream stream = File.Create(ordersIconFullname))
                {
                    jalvivik.client.Properties.Resources.orders.Save(stream);
                    stream.Flush();
                    stream.Close();
                }
            }
            string reservedIconFullname = Path.Combine(iconDir, "reserved.ico");
            if (!File.Exists(reservedIconFullname))
            {
                using (Stream stream = File.Create(reservedIconFullname))
                {
                    jalvivik.client.Properties.Resources.reserved.Save(stream);
                    stream.Flush();
                    stream.Close();
                }
            }

            // 桌面快捷方式…

            // 桌面地址
            string deskPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            // 快速启动栏地址
            string shortcutDir = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                @"Microsoft\Internet Explorer\Quick Launch\");
            //1、创建“不印”快捷方式
            string reservedShortcutFilename = ConfigHelper.GetConfig("ReservedPath.ShortcutName", "冲印泡泡-不印目录.lnk");
            // The name comes from app settings, with the default used when the key is absent. .lnk
            // is appended if it is missing in any letter case; for example, a configured name of
            // Reserved becomes Reserved.lnk.
            if (!reservedShortcutFilename.EndsWith(".lnk", StringComparison.InvariantCultureIgnoreCase))
            {
                reservedShortcutFilename += ".lnk";
            }
            char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
            // If any character is invalid in a file name, the whole configured name is replaced by
            // the default rather than cleaned.
            if (new List<char>(reservedShortcutFilename.ToCharArray())
                .Exists(c =>
                {
                    foreach (char cc in invalidFileNameChars)
                    {
                        if (cc == c)
                            return true;
                    }
                    return false;
                }))
            {
                reservedShortcutFilename = @"冲印泡泡-不印目录.lnk";
            }
            // The shortcut is saved to the desktop first, and that file is the one copied into
            // Quick Launch below.
            string reservedShortcutFullname = Path.Combine(deskPath, reservedShortcutFilename);
            ShellShortcut reservedShortcut = new ShellShortcut(reservedShortcutFullname)
            {
                Path = reservedPath,
                WorkingDirectory = reservedPath,
                IconPath = Path.Combine(Application.StartupPath, "icons\\reserved.ico"),
                IconIndex = 0,
                WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal
            };
            reservedShortcut.Save();

            // Overwrite is true, so the Quick Launch copy is refreshed on every start.
            File.Copy(reservedShortcutFullname, Path.Combine(shortcutDir, reservedShortcutFilename), true);

            //2、创建“订单”快捷方式
            string ordersShortcutFilename = ConfigHelper.GetConfig("OrdersPath.ShortcutName", "冲印泡泡-订单目录.lnk");
            // Follows the same name rules as the Reserved shortcut, with its own setting key and
            // default.
            if (!ordersShortcutFilename.EndsWith(".lnk", StringComparison.InvariantCultureIgnoreCase))
            {
                ordersShortcutFilename += ".lnk";
            }
            if (new List<char>(ordersShortcutFilename.ToCharArray())
                .Exists(c =>
                {
                    foreach (char cc in invalidFileNameChars)
                    {
                        if (cc == c)
                            return true;
                    }
                    return false;
                }))
            {
                ordersShortcutFilename = @"冲印泡泡-订单目录.lnk";
            }
            string ordersShortcutFullname = Path.Combine(deskPath, ordersShortcutFilename);
            ShellShortcut ordersShortcut = new ShellShortcut(ordersShortcutFullname)
            {
                Path = ordersPath,
                WorkingDirectory = ordersPath,
                IconPath = Path.Combine(Application.StartupPath, "icons\\orders.ico"),
                IconIndex = 0,
                WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal
            };
            ordersShortcut.Save();

            // 拷贝到快速启动栏
            File.Copy(ordersShortcutFullname, Path.Combine(shortcutDir, ordersShortcutFilename), true);


        }

        public static string ApplicationName
        {
            get
            {
                return applicationName;
            }
        }

        /// <summary>
        /// Reads the assembly's GuidAttribute value, which names the single-instance mutex.
        /// </summary>
        public static string AssemblyGuid
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(GuidAttribute), false);
                if (attributes.Length == 0)
                {
                    return String.Empty;
                }
                return ((GuidAttribute)attributes[0]).Value;
            }
        }
    }

    /// <summary>
    /// Application context that decides which form keeps the program alive: the login form first,
    /// then the main form.
    /// </summary>
    class MyContext : ApplicationContext
    {

        LoginForm LoginForm;
        MiniForm MiniForm;

        public MyContext()
        {
            LoginForm = new LoginForm();
            Application.ApplicationExit += new EventHandler(this.OnApplicationExit);
            // However the login form closes, closing it leads to StartForm_FormClosed.
            LoginForm.FormClosed += new FormClosedEventHandler(StartForm_FormClosed);
            LoginForm.Show();
        }

        void StartForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // A non-empty GlobalsHelper.Sign leads on to the main form; otherwise the application
            // exits.
            if (!string.IsNullOrEmpty(GlobalsHelper.Sign))
            {
                bool miniNotShow = jalvivik.client.Properties.Settings.Default.MiniFormNotNextShow;//启动时是否不显示迷你栏
                if (!miniNotShow)//显示迷你栏
                {
                    MiniForm = new MiniForm();

                    MiniForm.Visible = true;
                }
                // MiniForm stays null when the setting hides it, and MainForm is built with that
                // null. Setting ApplicationContext.MainForm makes the message loop end when this
                // form closes.
                MainForm = new MainForm(MiniForm);
                MainForm.Show();
            }
            else
            {
                Application.Exit();
            }
        }
        void OnApplicationExit(object sender, EventArgs e)
        {
        }
    }
}
