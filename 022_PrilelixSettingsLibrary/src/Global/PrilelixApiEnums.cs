namespace PrilelixSettingsLibrary.Global
{
    /// <summary>
    /// The execution state of the result document.
    /// For assisting the RaldaVo App to manage queued documents.
    /// </summary>
    public enum PrintStatus
    {
        /// <summary>
        /// InQueue is 0 and FinishedQueue is 2. There is no member with value 1.
        /// </summary>
        InQueue,
        /// <summary>
        /// The explicit 2 fixes the number. If these values travel as numbers, for example in the
        /// print-status route, renumbering would break the receiving side.
        /// </summary>
        FinishedQueue = 2
    }


    /// <summary>
    /// For assisting the RaldaVo App to determine if the web application
    /// is available in the event that the user has selected the command line scanner
    /// to transfer result documents to the web!
    /// </summary>
    public enum ConnectionStatus
    {
        /// <summary>
        /// Online is 0, the enum default, so an unset value reads as Online.
        /// </summary>
        Online,
        Offline
    }

    /// <summary>
    /// What type of job information is being processed.
    /// </summary>
    public enum GuidTypeEnum
    {
        /// <summary>
        /// Job is 0, the default, so an uninitialised field reads as Job.
        /// </summary>
        Job,
        Asset,
        Result
    }

    
    public enum ApplicationTypes
    {
        /// <summary>
        /// JavaScript is 0, the default value.
        /// </summary>
        JavaScript,
        NativeConfidential
    }
}
