namespace VELVAVIK.Setup.Bootstrapper.Burn
{
    /// <summary>
    /// Reads the HRESULT status codes the engine reports.
    /// </summary>
    public static class BurnResult
    {
        /// <summary>
        /// Zero and positive codes are successes, negative ones failures.
        /// </summary>
        public static bool Succeeded(int hr) => hr >= 0;
    }
}
