namespace MELMEVEX_AppCoreResources.Common
{
    /// <summary>
    /// One entry of an export summary: the reports, the count of files written, a message and
    /// the folder written to.
    /// </summary>
    public class OutputMessage
    {
        public string ProfileReport { get; set; }
        public string ExtReport { get; set; }
        public int DxfCount { get; set; }
        public string Message { get; set; }
        public string Path { get; set; }

        public OutputMessage(string profileReport, string extReport, int dxfCount, string message, string path)
        {
            ProfileReport = profileReport;
            ExtReport = extReport;
            DxfCount = dxfCount;
            Message = message;
            Path = path;
        }
    }
}
