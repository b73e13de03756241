/*
 * Decides whether a newer client version is published and describes what to fetch. UpdateAvailable
 * reads the host from app settings, loads the remote version.xml into the shared rVersionDoc field
 * and compares its versionNumber with the one in the local Version.config. GetUpdates and
 * UpdateVersionConfig then reuse that loaded document, so UpdateAvailable must run first. Resource
 * paths are kept under an Updates folder in the current directory.
 */
using System;
using System.IO;
using System.Xml;
using Wilco.Common;
using System.Configuration;
using System.Collections.Generic;

namespace jalvivik.client.Utils
{
    public class ClientUpdaterAgent : IAgent
    {
        /// <summary>
        /// Filled by UpdateAvailable and read by GetUpdates and UpdateVersionConfig; it has no
        /// content until a load succeeds.
        /// </summary>
        private XmlDocument rVersionDoc = new XmlDocument();

        /// <summary>
        /// Set from Version.config during each UpdateAvailable call that loads and parses the
        /// remote number; 0 when the file or its number is missing.
        /// </summary>
        public long LocalVersionNumber
        {
            get;
            set;
        }

        #region IAgent Members

        public bool UpdateAvailable()
        {
            string host = ConfigurationManager.AppSettings["Updater.Host"];
            if (String.IsNullOrEmpty(host)) return false;

            host = host.Replace(@"\", @"/");
            host = host.EndsWith("/") ? host : host + "/";
            string remoteVersionPath = host + "version.xml";
            if (!Uri.IsWellFormedUriString(remoteVersionPath, UriKind.Absolute)) return false;

            try
            {
                XmlReaderSettings readerSettings = new XmlReaderSettings();
                // Ignoring the DTD lets documents that declare one load without processing it.
                readerSettings.DtdProcessing = DtdProcessing.Ignore;
                using (XmlReader reader = XmlReader.Create(remoteVersionPath, readerSettings))
                {
                    rVersionDoc.Load(reader);
                }
                XmlNode rVersionNumberNode = rVersionDoc.SelectSingleNode("//Version/versionNumber");
                long remoteVersionNumber = 0;
                if (rVersionNumberNode == null || !long.TryParse(rVersionNumberNode.InnerText, out remoteVersionNumber))
                    return false;

                LocalVersionNumber = GetLocalVersionNumber();

                // The comparison is strictly greater, so equal versions report no update; any
                // exception while loading or parsing also ends in false.
                return remoteVersionNumber > LocalVersionNumber;
            }
            catch (Exception)
            { }

            return false;
        }

        public Wilco.Common.Version[] GetUpdates()
        {
            if (rVersionDoc == null) return null;

            Wilco.Common.Version[] updates = new Wilco.Common.Version[1];
            updates[0] = new Wilco.Common.Version();

            XmlNode rVersionHolderNode = null;
            rVersionHolderNode = rVersionDoc.SelectSingleNode("//Version/versionNumber");
            long versionNumber = 0;
            if (rVersionHolderNode != null && long.TryParse(rVersionHolderNode.InnerText, out versionNumber))
                updates[0].VersionNumber = versionNumber.ToString();

            rVersionHolderNode = rVersionDoc.SelectSingleNode("//Version/date");
            // Without a parseable date element, the version is dated one day before now.
            updates[0].Date = DateTime.Now.AddDays(-1);
            DateTime versionDate;
            if (rVersionHolderNode != null && DateTime.TryParse(rVersionHolderNode.InnerText, out versionDate))
                updates[0].Date = versionDate;

            rVersionHolderNode = rVersionDoc.SelectSingleNode("//Version/description");
            if (rVersionHolderNode != null)
                updates[0].Description = rVersionHolderNode.InnerText;

            rVersionHolderNode = rVersionDoc.SelectSingleNode("//Version/id");
            if (rVersionHolderNode != null)
                updates[0].ID = rVersionHolderNode.InnerText;

            rVersionHolderNode = rVersionDoc.SelectSingleNode("//Version/isStandalone");
            // Only a value that bool.TryParse accepts, "true" or "false" in any case, replaces
            // this default of false.
            updates[0].IsStandalone = false;
            bool isStandalone = false;
            if (rVersionHolderNode != null && bool.TryParse(rVersionHolderNode.InnerText, out isStandalone))
                updates[0].IsStandalone = isStandalone;

            XmlNodeList resourceNodes = rVersionDoc.SelectNodes("//Version/resources/resource");
            List<Resource> resources = new List<Resource>();
            // Each localPath attribute is resolved relative to this folder.
            string localRootPath = Path.Combine(Environment.CurrentDirectory, "Updates");
            foreach (XmlNode resNode in resourceNodes)
            {
                string remPath = resNode.Attributes["remotePath"].Value;
                string locPath = Path.Combine(localRootPath, resNode.Attributes["localPath"].Value);
                // Entries whose resolved path leaves the Updates folder, such as a localPath of
                // "..\x.dll", are skipped without error.
                if (!IsInsideFolder(localRootPath, locPath))
                    continue;
                // The type attribute is matched to a ResourceType member name ignoring case.
                ResourceType rt = (ResourceType)Enum.Parse(typeof(ResourceType), resNode.Attributes["type"].Value, true);
                resources.Add(new Resource(remPath, locPath, rt));
            }

            updates[0].Resources = resources.ToArray();

            return updates;
        }

        /// <summary>
        /// Both paths are made absolute and compared ignoring case; appending the separator keeps
        /// "C:\App\Updates2\f" from matching the folder "C:\App\Updates".
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            string fullFolder = Path.GetFullPath(folder);
            if (!fullFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
                fullFolder += Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A missing file, node or non-numeric value gives 0, so any positive remote number counts
        /// as newer.
        /// </summary>
        private long GetLocalVersionNumber()
        {
            string localPath = Path.Combine(Environment.CurrentDirectory, "Version.config");
            if (!File.Exists(localPath)) return 0;

            long localVersion = 0;
            XmlDocument verDoc = new XmlDocument();
            verDoc.Load(localPath);

            XmlNode versionNumberNode = verDoc.SelectSingleNode("//Version/versionNumber");
            if (versionNumberNode == null || !long.TryParse(versionNumberNode.InnerText, out localVersion)) return 0;

            return localVersion;
        }

        /// <summary>
        /// Overwrites Version.config with the remote document, so the next UpdateAvailable compares
        /// against the newly recorded number.
        /// </summary>
        public void UpdateVersionConfig()
        {
            if (rVersionDoc != null)
            {
                string localPath = Path.Combine(Environment.CurrentDirectory, "Version.config");
                rVersionDoc.Save(localPath);
            }
        }

        #endregion
    }
}
