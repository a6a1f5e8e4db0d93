/*
 * Defines the shapes Json.NET fills from a marker JSON string: a wrapper whose "MarkerData" object
 * holds one settings record and a list of asset rows. Each JsonProperty attribute names the JSON
 * key a property reads from, so the C# names need not match the keys, such as RelayName feeding
 * asset and Org1 feeding owner.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RalteVel
{
    // root object is the wrapper/top part of the JSON string that contains the value sets we want
    class Wrapper
    {
        /// <summary>
        /// Json.NET skips top-level keys that match no member, so only MarkerData is read here.
        /// </summary>
        [JsonProperty("MarkerData")]
        public ValueSet ValueSet { get; set; }
    }

    // the value sets we use to populate things 
    class ValueSet
    {
        /// <summary>
        /// The class named Array hides System.Array anywhere in this namespace where Array is
        /// written unqualified.
        /// </summary>
        [JsonProperty("settings")]
        public Array settings { get; set; }
        [JsonProperty("data")]
        public List<ObjectList> data { get; set; }
    }

    // defaults for title to show, label names in table, and address to search
    class Array
    {
        [JsonProperty("loadPage")]
        public int loadPage { get; set; }

        [JsonProperty("title")]
        public string title { get; set; }
        [JsonProperty("title2")]
        public string title2 { get; set; }
        [JsonProperty("title3")]
        public string title3 { get; set; }

        [JsonProperty("assetlabel")]
        public string assetLabel { get; set; }
        [JsonProperty("resultlabel")]
        public string resultLabel { get; set; }
        [JsonProperty("joblabel")]
        public string jobLabel { get; set; }
        [JsonProperty("org1label")]
        public string org1Label { get; set; }
        [JsonProperty("org2label")]
        public string org2Label { get; set; }

        /// <summary>
        /// Key "address" fills addr.
        /// </summary>
        [JsonProperty("address")]
        public string addr { get; set; }
    }

    // the list
    class ObjectList
    {
        #region json properties
        [JsonProperty("RegionDescrip")]
        public string region { get; set; }
        [JsonProperty("RelayName")]
        public string asset { get; set; }
        [JsonProperty("DeviceName")]
        public string form { get; set; }
        [JsonProperty("AssetId")]
        public string assetID { get; set; }
        [JsonProperty("Org1")]
        public string owner { get; set; }
        [JsonProperty("Org2")]
        public string plant { get; set; }
        [JsonProperty("Org3")]
        public string substation { get; set; }
        [JsonProperty("Org4")]
        public string position { get; set; }
        /// <summary>
        /// Nullable, so a JSON null leaves this null instead of failing as a plain DateTime would.
        /// </summary>
        [JsonProperty("FormTestDate")]
        public Nullable<DateTime> lastTestDate { get; set; }
        /// <summary>
        /// Nullable, so an asset without coordinates reads as null rather than 0, which would look
        /// like a real position.
        /// </summary>
        [JsonProperty("GpsLat")]
        public Nullable<double> latitude { get; set; }
        [JsonProperty("GpsLong")]
        public Nullable<double> longitude { get; set; }
        [JsonProperty("Notes")]
        public string notes { get; set; }
        /// <summary>
        /// Plain int: an absent key leaves 0, but a JSON null makes deserialisation throw.
        /// </summary>
        [JsonProperty("NumTests")]
        public int nTests { get; set; }
        [JsonProperty("CreateDate")]
        public Nullable<DateTime> date { get; set; }
        // non-populated properties the user can see in Properties window
        [JsonProperty("ManufData")]
        public string manufacturer { get; set; }
        [JsonProperty("ModelData")]
        public string model { get; set; }
        [JsonProperty("EqType")]
        public string equipment { get; set; }
        // non-visible props
        [JsonProperty("GUID")]
        public string guid { get; set; }
        /// <summary>
        /// An absent key leaves false.
        /// </summary>
        [JsonProperty("InJob")]
        public bool inJob { get; set; }
        #endregion
    }
}
