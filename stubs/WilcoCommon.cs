// Stand-in for the updater host's plug-in types (Wilco.Common): the interface an update agent
// implements and the version and resource records it hands back to the host.
using System;

namespace Wilco.Common
{
    public interface IAgent
    {
        bool UpdateAvailable();

        Version[] GetUpdates();

        void UpdateVersionConfig();
    }

    public class Version
    {
        public string ID { get; set; }

        public string VersionNumber { get; set; }

        public DateTime Date { get; set; }

        public string Description { get; set; }

        public bool IsStandalone { get; set; }

        public Resource[] Resources { get; set; }
    }

    public enum ResourceType
    {
        File,
        Assembly,
    }

    public class Resource
    {
        public Resource(string remotePath, string localPath, ResourceType type)
        {
            RemotePath = remotePath;
            LocalPath = localPath;
            Type = type;
        }

        public string RemotePath { get; private set; }

        public string LocalPath { get; private set; }

        public ResourceType Type { get; private set; }
    }
}
