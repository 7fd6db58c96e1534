// Stand-in for Nini.Ini.IniSection (Nini INI library, not served): a named section holding keys
// with values in file order, plus its comment lines and empty lines so a saved file keeps them.
using System.Collections.Generic;
using System.Linq;

namespace Nini.Ini
{
    public class IniSection
    {
        // One entry per line of the section: a key with value, or a comment/empty line (Key null).
        private readonly List<Item> _items = new List<Item>();

        public string Name { get; private set; }

        public string Comment { get; private set; }

        public IniSection(string name)
            : this(name, null)
        {
        }

        public IniSection(string name, string comment)
        {
            Name = name;
            Comment = comment;
        }

        public string[] GetKeys()
        {
            return _items.Where(i => i.Key != null).Select(i => i.Key).ToArray();
        }

        /// <summary>
        /// Null if the key does not exist. Keys are case-sensitive, as in Nini.
        /// </summary>
        public string GetValue(string key)
        {
            return Find(key)?.Value;
        }

        public void Set(string key, string value)
        {
            Item item = Find(key);
            if (item == null)
            {
                _items.Add(new Item { Key = key, Value = value });
            }
            else
            {
                item.Value = value;
            }
        }

        public void Remove(string key)
        {
            _items.RemoveAll(i => i.Key == key);
        }

        internal void AddLine(string comment)
        {
            _items.Add(new Item { Comment = comment });
        }

        internal IEnumerable<string> GetLines()
        {
            foreach (Item item in _items)
            {
                if (item.Key != null)
                {
                    yield return item.Key + "=" + item.Value;
                }
                else
                {
                    yield return item.Comment == null ? "" : ";" + item.Comment;
                }
            }
        }

        private Item Find(string key)
        {
            return _items.FirstOrDefault(i => i.Key == key);
        }

        private class Item
        {
            public string Key;
            public string Value;
            public string Comment;
        }
    }
}
