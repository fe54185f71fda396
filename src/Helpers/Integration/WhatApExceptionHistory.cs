namespace AIAgentServer.Helpers.Integration
{
    /// <summary>
    /// Body of the exception endpoint; ProjectCode and ProjectName are filled in by the caller.
    /// </summary>
    public class WhatApExceptionHistory
    {
        public int total { get; set; }
        public int retrievedTotal { get; set; }
        public List<ExceptionDetail> records { get; set; } = new List<ExceptionDetail>();
        public string ProjectCode { get; set; }
        public string ProjectName { get; set; }
    }
}
