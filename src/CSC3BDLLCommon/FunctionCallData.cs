namespace CSC3BDLLCommon
{
    /// <summary>
    /// One call of the library, as a row of the table that the runs print.
    /// </summary>
    public class FunctionCallData
    {
        public string FunctionCall { get; set; }
        public string DLLResult { get; set; }
        public string ExpectedResult { get; set; }
        public bool Match { get; set; }
        public bool Unmodified { get; set; }
    }
}
