/*
 * Describes one package of the bundle as read from an XML element. Package, DisplayName, Permanent
 * and PackageType must be present; InstallCondition defaults to an empty string and Version, when
 * present, sets BundleVersion. The other properties, such as file location, state and features,
 * are set after construction.
 */
using VELVAVIK.Setup.Bootstrapper.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
	public class PackageTemplate
	{
		public string Package { get; private set; }
		public string DisplayName { get; private set; }

		public PackageType PackageType { get; private set; }
		public bool Permanent { get; private set; }

		public string FileName { get; set; }
		public bool IsEmbedded { get; set; } = false;
		public string DownloadUrl { get; set; }

		public bool IsAlwaysRequired { get; set; } = false;

		public VELVAVIKInstallState CurrentState { get; internal set; }

		public SetupVersion BundleVersion { get; set; }
		public SetupVersion InstalledVersion { get; set; }

		public string InstallCondition { get; set; }

		public IList<FeatureTemplate> Features { get; set; } = new List<FeatureTemplate>();

		internal PackageTemplate(XElement element)
		{
			Package = element.Attribute("Package").Value;
			DisplayName = element.Attribute("DisplayName").Value;
			// Only the exact value "yes" makes the package permanent.
			Permanent = element.Attribute("Permanent").Value == "yes";
			InstallCondition = element.Attribute("InstallCondition")?.Value ?? "";

			string packageTypeIndicator = element.Attribute("PackageType").Value;
			// Enum.Parse throws if the attribute holds no name of PackageType.
			PackageType = (PackageType)Enum.Parse(typeof(PackageType), packageTypeIndicator);

			if (element.Attributes().Any(a => a.Name == "Version"))
			{
				BundleVersion = new SetupVersion(element.Attribute("Version").Value);
			}

			Features = new List<FeatureTemplate>();
		}

		/// <summary>
		/// The features of the whole tree are flattened through each feature's child list and
		/// returned as one sequence.
		/// </summary>
		public IEnumerable<FeatureTemplate> GetAllFeatures() => Features.SelectMany(f => f.Flatten(f1 => f1.Features));
	}
}
