/*
 * Keeps client manifests keyed by master connection string, together with the active manifest ID,
 * and saves them as a JSON file. Only the DataMember properties are serialized: CacheEntryArray
 * turns the dictionary into key/value entries when saving and rebuilds it when loading. Load
 * returns an empty cache when the file is missing, and Save creates the folder first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using PrilelixSyncClientLib;
using System.IO;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Json;
using Newtonsoft.Json.Linq;

namespace PrilelixEnhSyncLoader
{
    [DataContract]
    class ClientCache
    {
        [DataMember]
        public Guid? ActiveManifestID { get; set; }

        public Dictionary<string, ClientManifestEx> Manifests { get { return m_Manifests; } }
        /// <summary>
        /// The ordinal comparer is case-sensitive, so connection strings that differ only in case
        /// are kept as separate entries.
        /// </summary>
        protected Dictionary<string, ClientManifestEx> m_Manifests = new Dictionary<string, ClientManifestEx>(StringComparer.Ordinal);

        [DataMember]
        public CacheEntry[] CacheEntryArray
        {
            get
            {
#pragma warning disable CS8603 // Possible null reference return.
                return Manifests.Select(entry => new CacheEntry
                {
                    MasterConnection = entry.Key,
                    Manifest = entry.Value
                })
                .ToArray();
#pragma warning restore CS8603 // Possible null reference return.
            }

            // Clearing first makes the setter replace the contents rather than merge them; a
            // duplicate or null MasterConnection in the file makes Add throw, and the load fails.
            set
            {
                Manifests.Clear();

                foreach (CacheEntry entry in value)
                {
                    Manifests.Add(entry.MasterConnection, entry.Manifest);
                }
            }
        }

        public static ClientCache Load(string cacheFilePath)
        {
            return File.Exists(cacheFilePath) ?
                JObject.Parse(File.ReadAllText(cacheFilePath, Encoding.UTF8)).ToObject<ClientCache>() :
                new ClientCache();
        }

        public void Save(string cacheFilePath)
        {
            // JObject.FromObject follows the DataContract opt-in, so only ActiveManifestID and
            // CacheEntryArray are written.
            string json = JObject.FromObject(this).ToString();

            // Creates any missing folders so that the first save to a new location succeeds.
            string directory = Path.GetDirectoryName(cacheFilePath);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }
            File.WriteAllText(cacheFilePath, json);
        }

        public class CacheEntry
        {
#pragma warning disable CS8618 // Non-nullable property is uninitialized. Consider declaring as nullable.
            public string MasterConnection { get; set; }
            public ClientManifestEx Manifest { get; set; }
#pragma warning restore CS8618 // Non-nullable property is uninitialized. Consider declaring as nullable.
        }
    }
}
