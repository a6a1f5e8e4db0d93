/*
 * Adds the times a cached client manifest was last refreshed and last launched.
 */
using System;
using System.Runtime.Serialization;
using PrilelixSyncClientLib;

namespace PrilelixEnhSyncLoader
{
    [DataContract]
    class ClientManifestEx : ClientManifest
    {
        [DataMember]
        public DateTime LastUpdated { get; set; }

        [DataMember]
        public DateTime LastUsed { get; set; }
    }
}
