/*
 * Checks the update agent inside a fresh, empty current directory: an update is offered, its
 * single resource resolves under Updates, and recording the version stops further offers.
 */
using System;
using System.IO;
using jalvivik.client.Utils;
using Wilco.Common;
using Xunit;

namespace jalvivik.client.Tests
{
    /// <summary>
    /// The shared collection keeps this test from running in parallel with others that use the
    /// client service, since it changes the process-wide current directory.
    /// </summary>
    [Collection("ClientService")]
    public class UpdaterTests
    {
        /// <summary>
        /// 在空的当前目录中：服务替身的 version.xml 比本地新；只给出落在 Updates 之内的资源；
        /// 写入 Version.config 之后不再有更新。
        /// </summary>
        [Fact]
        public void ClientUpdaterAgent_offers_the_resource_inside_Updates_and_records_the_version()
        {
            string oldDir = Environment.CurrentDirectory;
            string dir = Path.Combine(Path.GetTempPath(), "cpupd-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.CurrentDirectory = dir;
            try
            {
                ClientUpdaterAgent agent = new ClientUpdaterAgent();
                Assert.True(agent.UpdateAvailable());
                Resource resource = Assert.Single(agent.GetUpdates()[0].Resources);
                Assert.Equal(Path.Combine(dir, "Updates", "files", "readme.txt"), resource.LocalPath);
                agent.UpdateVersionConfig();
                // A new agent must read the Version.config written just before it and find no
                // update.
                Assert.False(new ClientUpdaterAgent().UpdateAvailable());
            }
            finally
            {
                Environment.CurrentDirectory = oldDir;
                Directory.Delete(dir, true);
            }
        }
    }
}
