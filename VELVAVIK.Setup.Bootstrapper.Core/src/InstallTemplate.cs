/*
 * Holds a set of item ids and answers case-insensitive membership queries. The ids come either
 * from a semicolon-separated string or from the items of a SimpleBundle whose requested state is
 * Present. Derived types narrow which ids are kept by overriding IsTemplateMember, which both
 * Parse overloads consult.
 */
using System.Collections.Generic;
using VELVAVIK.Setup.Bootstrapper.Core.Modules;
using System.Linq;

namespace VELVAVIK.Setup.Bootstrapper.Core
{
    public abstract class InstallTemplate
    {
        private const string DELIMITER = ";";
        
        protected List<string> _items;

        protected InstallTemplate()
        {
            _items = new List<string>();
        }

        public InstallTemplate(string source)
            : this()
        {
            // Parse runs during base construction, so an IsTemplateMember override executes before
            // the derived constructor body.
            _items = Parse(source);
        }

        public InstallTemplate(SimpleBundle simpleBundle)
        {
            _items = Parse(simpleBundle);
        }

        public bool Contains(string item)
        {
            return _items.Contains(item, System.StringComparer.CurrentCultureIgnoreCase);
        }

        public override string ToString()
        {
            return string.Join(DELIMITER, _items);
        }

        protected List<string> Parse(string source)
        {
            List<string> retVal = new List<string>();

            if (!string.IsNullOrWhiteSpace(source))
            {
                // Example: " A; b;;c " yields ["A", "b", "c"]. Empty segments are dropped, but a
                // whitespace-only segment survives as an empty string after Trim unless
                // IsTemplateMember rejects it.
                IEnumerable<string> items = source.Split(new[] { DELIMITER }, System.StringSplitOptions.RemoveEmptyEntries)
                    .Select(i => i.Trim())
                    .Where(i => IsTemplateMember(i));
                retVal.AddRange(items);
            }

            return retVal;
        }

        protected List<string> Parse(SimpleBundle simpleBundle)
        {
            return simpleBundle
                .GetItems()
                .Where(i => i.RequestedState == VELVAVIKInstallState.Present && IsTemplateMember(i.Id))
                .Select(i => i.Id)
                .ToList();
        }

        protected virtual bool IsTemplateMember(string item)
        {
            return true;
        }
    }
}
