namespace VELVAVIK.Setup.Bootstrapper.Core
{
    /// <summary>
    /// Ein bereits installiertes, verwandtes Bundle.
    /// </summary>
    public class RelatedBundleInfo
    {
        public string ProductCode { get; private set; }

        public SetupVersion Version { get; private set; }

        public string Tag { get; private set; }

        public BundleRelationType RelationType { get; private set; }

        public RelatedBundleOperation Operation { get; private set; }

        public RelatedBundleInfo(string productCode, SetupVersion version, string tag, BundleRelationType relationType, RelatedBundleOperation operation)
        {
            ProductCode = productCode;
            Version = version;
            Tag = tag;
            RelationType = relationType;
            Operation = operation;
        }
    }
}
