/*
 * Describes one feature of a package as read from an XML element, which must carry Package,
 * Feature, Parent and Title attributes, since a missing one fails on reading its value. State,
 * versions and the child feature list are filled in after construction.
 */
using VELVAVIK.Setup.Bootstrapper.Core;
using System.Collections.Generic;
using System.Xml.Linq;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
	public class FeatureTemplate
	{
		public string Package { get; private set; }
		public string Feature { get; private set; }
		public string Parent { get; private set; }
		public string Title { get; private set; }

		public VELVAVIKInstallState CurrentState { get; internal set; }

		public SetupVersion BundleVersion { get; set; }
		public SetupVersion InstalledVersion { get; set; }

		public IList<FeatureTemplate> Features { get; set; } = new List<FeatureTemplate>();

		public bool IsAlwaysRequired { get; set; } = false;
		public bool Standalone { get; set; } = false;

		internal FeatureTemplate(XElement element)
		{
			Package	= element.Attribute("Package").Value;
			Feature	= element.Attribute("Feature").Value;
			Parent	= element.Attribute("Parent").Value;
			Title	= element.Attribute("Title").Value;

			// Each new template starts with an empty, separate list of child features.
			Features = new List<FeatureTemplate>();
		}
	}
}
