/*
 * Exposes the window's localized message strings as static properties, each looked up by name
 * through one shared resource manager in the chosen culture.
 */
using System.Globalization;
using System.Resources;

namespace PrilelixOnboardFileTransfer.Properties
{
    /// <summary>
    /// The window's message strings, from Resources.resx
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Created once when the class is first used, and reads resources under this base name from
        /// the assembly that contains this class.
        /// </summary>
        private static ResourceManager resourceMan = new ResourceManager("PrilelixOnboardFileTransfer.Properties.Resources", typeof(Resources).Assembly);

        /// <summary>
        /// Left null unless set, in which case the resource manager falls back to the current UI
        /// culture.
        /// </summary>
        internal static CultureInfo Culture { get; set; }

        /// <summary>
        /// Returns null when no resource with this name is found for the culture or its fallbacks.
        /// </summary>
        private static string GetString(string name) => resourceMan.GetString(name, Culture);

        /// <summary>
        /// Every property read performs a fresh lookup, so a change to Culture takes effect on the
        /// next read.
        /// </summary>
        internal static string CannotTransferFiles_NoConnectionWithRemote => GetString("CannotTransferFiles_NoConnectionWithRemote");
        internal static string CannotTransferFiles_CheckLocalWorkingDirectoryOnRemote => GetString("CannotTransferFiles_CheckLocalWorkingDirectoryOnRemote");
        internal static string CannotTransferFiles_LostConnectionWithRemote => GetString("CannotTransferFiles_LostConnectionWithRemote");
        internal static string Connect_FailedToConnectToRemote => GetString("Connect_FailedToConnectToRemote");
        internal static string Connect_SuccessfullyConnectedToRemote => GetString("Connect_SuccessfullyConnectedToRemote");
        internal static string Connect_ConnectingToRemoteIPFromLocalIPFmt => GetString("Connect_ConnectingToRemoteIPFromLocalIPFmt");
        internal static string FileTransferStatus_SuccessFmt => GetString("FileTransferStatus_SuccessFmt");
        internal static string FileTransferStatus_FailedFmt => GetString("FileTransferStatus_FailedFmt");
        internal static string TransferComplete => GetString("TransferComplete");
        internal static string Transfer_RetrievingFileFmt => GetString("Transfer_RetrievingFileFmt");
        internal static string Transfer_ErrorRetrievingFileFmt => GetString("Transfer_ErrorRetrievingFileFmt");
    }
}
