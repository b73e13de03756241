/*
 * Runs the built client under mono in a throwaway copy of its folder, with HOME and
 * XDG_CONFIG_HOME pointed at a temporary home. It waits for the start-up steps that come before
 * the login window, stops the process, and then checks what the start left on disk: an emptied
 * Work folder, the Reserved and Orders folders, the resource DLL, the icons and the shortcuts.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

namespace jalvivik.client.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// Starts cpclient.exe as the program itself starts, in a copy of its folder with its own
        /// home, and checks what the start lays out before the login window.
        /// </summary>
        [Fact]
        public void StartLaysOutFoldersResourcesAndShortcuts()
        {
            string root = Path.Combine(Path.GetTempPath(), "cpstart-" + Guid.NewGuid().ToString("N"));
            string app = Path.Combine(root, "app");
            string home = Path.Combine(root, "home");
            Directory.CreateDirectory(app);
            // Only DLLs and files whose names begin with cpclient.exe are copied from the test
            // output folder into the app copy.
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
            {
                if (file.EndsWith(".dll") || Path.GetFileName(file).StartsWith("cpclient.exe"))
                {
                    File.Copy(file, Path.Combine(app, Path.GetFileName(file)));
                }
            }
            string desktop = Path.Combine(home, "Desktop");
            // This sits under the .config folder that XDG_CONFIG_HOME names below, so shortcuts
            // meant for Quick Launch land inside the temporary home.
            string quickLaunch = Path.Combine(home, ".config", @"Microsoft\Internet Explorer\Quick Launch\");
            Directory.CreateDirectory(desktop);
            Directory.CreateDirectory(quickLaunch);
            Directory.CreateDirectory(Path.Combine(app, "Work"));
            // The stale file lets the test prove that the start empties Work.
            File.WriteAllText(Path.Combine(app, "Work", "stale.txt"), "x");

            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Path.Combine(app, "cpclient.exe") + "\"");
            psi.UseShellExecute = false;
            // Redirecting HOME keeps desktop shortcuts out of the real user's desktop.
            psi.EnvironmentVariables["HOME"] = home;
            psi.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(home, ".config");
            string reservedLnk = Path.Combine(desktop, "冲印泡泡-不印目录.lnk");
            string ordersLnk = Path.Combine(desktop, "冲印泡泡-订单目录.lnk");
            using (Process process = Process.Start(psi))
            {
                try
                {
                    // Polls every 500 ms, for at most 60 seconds, until the orders shortcut
                    // appears in Quick Launch.
                    for (int i = 0; i < 120 && !File.Exists(Path.Combine(quickLaunch, "冲印泡泡-订单目录.lnk")); i++)
                    {
                        Thread.Sleep(500);
                    }
                    // 到此只剩显示登录窗口；进程仍在运行，说明启动没有中途退出
                    Thread.Sleep(3000);
                    Assert.False(process.HasExited);
                }
                finally
                {
                    // The process is killed even when the wait or the assertion throws.
                    if (!process.HasExited)
                    {
                        process.Kill();
                    }
                }
            }

            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(app, "Work")));
            Assert.True(Directory.Exists(Path.Combine(app, "Reserved")));
            Assert.True(Directory.Exists(Path.Combine(app, "Orders")));
            Assert.True(new FileInfo(Path.Combine(app, "cpclient.res.dll")).Length > 0);
            Assert.True(File.Exists(Path.Combine(app, "icons", "orders.ico")));
            Assert.True(File.Exists(Path.Combine(app, "icons", "reserved.ico")));
            Assert.True(File.Exists(Path.Combine(quickLaunch, "冲印泡泡-不印目录.lnk")));
            // Each shortcut's bytes, read with the default encoding, must contain its folder path
            // followed by a NUL character.
            Assert.Contains(Path.Combine(app, "Reserved") + "\0", Encoding.Default.GetString(File.ReadAllBytes(reservedLnk)));
            Assert.Contains(Path.Combine(app, "Orders") + "\0", Encoding.Default.GetString(File.ReadAllBytes(ordersLnk)));
            Directory.Delete(root, true);
        }
    }
}
