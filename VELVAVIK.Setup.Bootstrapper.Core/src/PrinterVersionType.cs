namespace VELVAVIK.Setup.Bootstrapper.Core
{
    /// <summary>
    /// Quelle der Version eines Druckertreibers: Dateiversion oder Produktversion des Treiber-Binaries.
    /// </summary>
    public enum PrinterVersionType
    {
        File,
        Product,
    }
}
