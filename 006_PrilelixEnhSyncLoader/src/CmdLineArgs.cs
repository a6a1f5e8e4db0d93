/*
 * The options of the JSON command line, such as
 * {"LocalDatabase": "...", "MasterConnection": "...", "PipeName": "...", "Silent": true}.
 */
namespace PrilelixEnhSyncLoader
{
    public class CmdLineArgs
    {
        public bool Silent { get; set; }
        public string SavePassword { get; set; }
        public string LocalDatabase { get; set; }
        public string MasterConnection { get; set; }
        public string PipeName { get; set; }
    }
}
