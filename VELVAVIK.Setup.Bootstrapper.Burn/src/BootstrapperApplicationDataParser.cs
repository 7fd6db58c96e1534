/*
 * Loads the bundle's BootstrapperApplicationData.xml once, at construction, and answers queries by
 * scanning descendants in the WiX namespace. Id, DisplayName and UpgradeCode come from the first
 * WixBundleProperties element. GetPackages lists the WixPackageProperties entries and drops those
 * whose Package id is among the prerequisite ids from GetMbaPrereqPackages. It then fills in file
 * name, embedding and download URL from the first WixPayloadProperties entry with the same
 * Package. A missing required element or attribute throws instead of returning null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using IO = System.IO;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
    /// <summary>
    /// Helper class which parses the file BootstrapperApplicationData.xml from the WiX BootstrapperApplicationDataPayload
    /// </summary>
    class BootstrapperApplicationDataParser
    {
        const string BOOTSTRAPPER_APPLICATION_DATA_FILENAME = "BootstrapperApplicationData.xml";
        /// <summary>
        /// Every element lookup joins this namespace with the local name, so elements outside it
        /// are not found.
        /// </summary>
        static readonly XNamespace _xNs = "http://schemas.microsoft.com/wix/2010/BootstrapperApplicationData";

        readonly XElement _xml;

        public string Id => GetBundlePropertiesElement()
            .Attribute("Id")
            .Value;

        public string DisplayName => GetBundlePropertiesElement()
            .Attribute("DisplayName")
            .Value;

        public string UpgradeCode => GetBundlePropertiesElement()
            .Attribute("UpgradeCode")
            .Value;

        /// <summary>
        /// By default the XML is read from the folder that holds the executing assembly.
        /// </summary>
        internal BootstrapperApplicationDataParser()
            : this(IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location))
        {
        }

        internal BootstrapperApplicationDataParser(String directory)
        {
            var filepath = IO.Path.Combine(directory, BOOTSTRAPPER_APPLICATION_DATA_FILENAME);
            // The whole file is parsed here, so a missing or malformed file makes construction
            // fail.
            _xml = XElement.Load(filepath);
        }

        /// <summary>
        /// Returns all package Ids which are a prereq
        /// </summary>
        internal List<string> GetMbaPrereqPackages()
        {
            return _xml.Descendants(_xNs + "WixMbaPrereqInformation")
                .Select(x => x.Attribute("PackageId").Value)
                .ToList();
        }

        internal List<FeatureTemplate> GetFeatures()
        {
            return _xml.Descendants(_xNs + "WixPackageFeatureInfo")
                .Select(xmlF => new FeatureTemplate(xmlF))
                .ToList();
        }

        internal List<PackageTemplate> GetPackages()
        {
            var packagesToIgnore = GetMbaPrereqPackages();
            var packages = _xml
                .Descendants(_xNs + "WixPackageProperties")
                .Where(e => !packagesToIgnore.Contains(e.Attribute("Package").Value))
                .Select(xmlP => new PackageTemplate(xmlP))
                .ToList();

            var xmlPayloadProperties = _xml.Descendants(_xNs + "WixPayloadProperties");

            foreach (var p in packages)
            {
                // Only the first payload with a matching Package is used. A package with no
                // payload keeps the values PackageTemplate gave it.
                var xmlPayload = xmlPayloadProperties.FirstOrDefault(xmlP => xmlP.Attribute("Package").Value == p.Package);
                if (xmlPayload != null)
                {
                    p.FileName = xmlPayload.Attribute("Name").Value;
                    // A package counts as embedded when its payload has a Container attribute,
                    // whatever that attribute's value is.
                    p.IsEmbedded = xmlPayload.Attributes("Container").Any();
                    // This is null when the payload has no DownloadUrl attribute.
                    p.DownloadUrl = xmlPayload.Attribute("DownloadUrl")?.Value;
                }
            }

            return packages;
        }

        XElement GetBundlePropertiesElement()
        {
            return _xml.Descendants(_xNs + "WixBundleProperties").First();
        }
    }
}
