/*
 * Describes a sync target as either one or more HTTP base URIs or a SQL database connection
 * string. The string constructor, Parse and TryParse all go through InternalTryParse, which sets
 * only one of the two. For remote specs, SelectMasterAsync probes every URI at once through
 * AttemptConnection and returns one that answered correctly. One static HttpClient is shared by
 * all instances, and the static constructor also sets the default LocalDB server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using log4net;
using CmnDatabaseExt;
using CmnGeneral;

namespace PrilelixSyncClientLib {
	[DataContract]
	public class SyncConnectionSpec {
		private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Created once in the static constructor and shared by every probe from every instance.
		/// </summary>
		protected static HttpClient m_Client;

		/// <summary>
		/// Runs before any member is used, so the LocalDB default is in place before any
		/// SqlConnectionString is built here.
		/// </summary>
		static SyncConnectionSpec() {
			m_Client = new HttpClient();
			Initialize();
		}

		public static void Initialize() {
			SqlConnectionString.DefaultLocalDbServer = @"(LocalDB)\RaldaVo";
		}

		public static implicit operator SyncConnectionSpec(SqlConnectionString connectionString) {
			return connectionString == null ? null : new SyncConnectionSpec(connectionString);
		}

		[DataMember]
		public Uri[] Uris { get; protected set; }
		[DataMember]
		public SqlConnectionString DbConnectionString { get; protected set; }

		public bool IsRemote { get { return Uris != null; } }

		protected SyncConnectionSpec() { }

		public SyncConnectionSpec(string nameOrConnectionString) {
			if (!InternalTryParse(nameOrConnectionString))
				throw new Exception("Invalid sync connection specification!");
		}

		public SyncConnectionSpec(SqlConnectionString connectionString) {
			if (connectionString == null) throw new ArgumentNullException(nameof(connectionString));
			DbConnectionString = connectionString;
		}

		/// <summary>
		/// The first URI gets up to two seconds of preference before the others are considered.
		/// Example: with Uris {A,B}, if A answers after 3 s and B after 1 s, the wait times out, A
		/// stays in the list, and the loop takes B because it completes first.
		/// </summary>
		public async Task<Uri> SelectMasterAsync() {
			if (Uris == null) throw new Exception("Not a master connection!");
			if (Uris.Length == 0) throw new Exception("No masters available!");
			var taskList = new List<Task<Uri>>(Uris.Select(uri => AttemptConnection(uri)));
			Uri foundMaster;
			if (await Task.WhenAny(taskList[0], Task.Delay(TimeSpan.FromSeconds(2))) == taskList[0]) {
				foundMaster = taskList[0].Result;
				taskList.RemoveAt(0);
			}
			else foundMaster = null;
			if (foundMaster == null) {
				// Takes tasks in completion order and stops at the first non-null URI, because
				// failed probes return null rather than throwing.
				while (taskList.Any()) {
					var completedTask = await Task.WhenAny(taskList);
					taskList.Remove(completedTask);
					foundMaster = completedTask.Result;
					if (foundMaster != null) break;
				}
			}
			if (foundMaster == null) throw new Exception(string.Format("Connection failed to {0}", this));
			return foundMaster;
		}

		/// <summary>
		/// Returns the URI on success and null on an empty response, a non-null "_Error" field or
		/// any exception.
		/// </summary>
		protected async Task<Uri> AttemptConnection(Uri uri) {
			try {
				var response = await m_Client.GetStringAsync(uri.Append("API/PrilelixSync/TestConnection"));
				if (string.IsNullOrEmpty(response)) {
					log.Error($"Invalid response from \"{uri}\"");
					uri = null;
				}
				else {
					var error = JObject.Parse(response)["_Error"];
					// A present but JSON-null "_Error" counts as success.
					if (error != null && error.Type != JTokenType.Null) {
						log.Error($"TestConnection to \"{uri}\" failed");
						uri = null;
					}
				}
			}
			catch (Exception ex) {
				DebugHelp.StdException(log, ex, "Could not connect to \"{0}\"", uri);
				uri = null;
			}
			if (uri != null) log.Info($"Connected successfully to \"{uri}\"");
			return uri;
		}

		public override string ToString() {
			// Several URIs are written as "{a}{b}", the same form that InternalTryParse reads
			// back.
			return Uris != null ? Uris.Length == 1 ? Uris[0].ToString() : string.Join("", Uris.Select(uri => $"{{{uri}}}")) : DbConnectionString.Short;
		}

		public static bool TryParse(string connectionString, out SyncConnectionSpec connectionSpec) {
			connectionSpec = new SyncConnectionSpec();
			var ret = connectionSpec.InternalTryParse(connectionString);
			if (!ret) connectionSpec = null;
			return ret;
		}

		public static SyncConnectionSpec Parse(string connectionString) {
			var connectionSpec = new SyncConnectionSpec();
			if (!connectionSpec.InternalTryParse(connectionString))
				throw new Exception("Invalid sync connection specification!");
			return connectionSpec;
		}

		/// <summary>
		/// A string containing '{' is read as a list of brace-enclosed absolute URIs, a string
		/// starting with "http" as a single URI, and anything else as a SQL connection string. Null
		/// or empty input returns false.
		/// </summary>
		public bool InternalTryParse(string connectionString) {
			var ret = !string.IsNullOrEmpty(connectionString);
			if (ret) {
				if (connectionString.Contains('{')) {
					var uris = new List<Uri>();
					int s = 0, n = 0;
					ret = true;
					// Each search resumes at the previous closing brace, so any text between
					// groups is skipped; an unclosed '{' or an invalid URI fails the whole parse.
					while ((s = connectionString.IndexOf('{', n)) >= 0) {
						if ((n = connectionString.IndexOf('}', s)) < 0) {
							ret = false;
							break;
						}
						s++;
						if (!(ret = Uri.TryCreate(connectionString.Substring(s, n - s), UriKind.Absolute, out var uri)))
							break;
						uris.Add(uri);
					}
					if (ret) {
						// Braces with no URI parsed leave Uris unset and return false.
						if (uris.Any()) Uris = uris.ToArray();
						else ret = false;
					}
				}
				else if (connectionString.StartsWith("http", StringComparison.OrdinalIgnoreCase)) {
					if (ret = Uri.TryCreate(connectionString, UriKind.Absolute, out var uri))
						Uris = new Uri[] { uri };
				}
				else {
					DbConnectionString = new SqlConnectionString(connectionString);
					ret = true;
				}
			}
			return ret;
		}
	}
}
