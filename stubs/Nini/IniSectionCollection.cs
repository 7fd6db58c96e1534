// Stand-in for Nini.Ini.IniSectionCollection (Nini INI library, not served): the sections of a
// document in file order. Enumerating yields DictionaryEntry items (Key = name, Value = section),
// as Nini does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Nini.Ini
{
    public class IniSectionCollection : IEnumerable
    {
        private readonly List<IniSection> _sections = new List<IniSection>();

        public void Add(IniSection section)
        {
            if (_sections.Any(s => s.Name == section.Name))
            {
                throw new ArgumentException("IniSection already exists: " + section.Name);
            }

            _sections.Add(section);
        }

        public void Remove(string sectionName)
        {
            _sections.RemoveAll(s => s.Name == sectionName);
        }

        public IEnumerator GetEnumerator()
        {
            return _sections.Select(s => new DictionaryEntry(s.Name, s)).ToList().GetEnumerator();
        }
    }
}
