// Stand-in for the updater host program that loads the client's update agent plug-in
// (Wilco.Common.IAgent): it asks the agent for an update, downloads its resources and
// lets the agent record the new version.
using System;
using System.IO;
using System.Net;
using jalvivik.client.Utils;
using Wilco.Common;

namespace UpdaterHost
{
    class Program
    {
        static void Main(string[] args)
        {
            IAgent agent = new ClientUpdaterAgent();
            if (!agent.UpdateAvailable())
            {
                Console.WriteLine("没有可用的更新。");
                return;
            }

            using (WebClient client = new WebClient())
            {
                foreach (Wilco.Common.Version version in agent.GetUpdates())
                {
                    Console.WriteLine("发现更新：版本 {0}（{1:yyyy-MM-dd}）{2}", version.VersionNumber, version.Date, version.Description);
                    foreach (Resource resource in version.Resources)
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(resource.LocalPath));
                        client.DownloadFile(resource.RemotePath, resource.LocalPath);
                        Console.WriteLine("已下载 {0} -> {1}", resource.RemotePath, resource.LocalPath);
                    }
                }
            }

            agent.UpdateVersionConfig();
            Console.WriteLine("已写入 {0}", Path.Combine(Environment.CurrentDirectory, "Version.config"));
        }
    }
}
