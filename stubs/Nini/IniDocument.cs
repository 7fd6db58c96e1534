// Stand-in for Nini.Ini.IniDocument (Nini INI library, not served): loads a Windows-style INI text
// into sections and writes it back. A section name seen twice replaces the earlier section, as in
// Nini; a line that is neither section, comment nor "key=value" is rejected.
using System;
using System.IO;

namespace Nini.Ini
{
    public class IniDocument
    {
        private const char COMMENT_DELIMITER = ';';
        private const char ASSIGN_DELIMITER = '=';

        public IniSectionCollection Sections { get; } = new IniSectionCollection();

        public IniDocument()
        {
        }

        /// <summary>
        /// The type argument is ignored, so every text is read as Windows style; Nini configures
        /// its reader by type.
        /// </summary>
        public IniDocument(TextReader reader, IniFileType type)
        {
            Load(reader);
        }

        public void Save(TextWriter writer)
        {
            foreach (System.Collections.DictionaryEntry entry in Sections)
            {
                IniSection section = (IniSection)entry.Value;
                string header = "[" + section.Name + "]";
                if (section.Comment != null)
                {
                    header += " " + COMMENT_DELIMITER + section.Comment;
                }

                writer.WriteLine(header);
                foreach (string line in section.GetLines())
                {
                    writer.WriteLine(line);
                }
            }

            writer.Flush();
        }

        private void Load(TextReader reader)
        {
            IniSection section = null;
            string line;
            int lineNumber = 0;

            while ((line = reader.ReadLine()) != null)
            {
                lineNumber++;
                string text = line.Trim();

                if (text.StartsWith("["))
                {
                    int end = text.IndexOf(']');
                    if (end < 0)
                    {
                        // Malformed lines throw FormatException here, whereas Nini's reader throws
                        // its own IniException.
                        throw new FormatException("Zeile " + lineNumber + ": ']' erwartet.");
                    }

                    string rest = text.Substring(end + 1).Trim();
                    string comment = rest.Length > 0 && rest[0] == COMMENT_DELIMITER ? rest.Substring(1) : null;
                    section = new IniSection(text.Substring(1, end - 1).Trim(), comment);
                    Sections.Remove(section.Name);
                    Sections.Add(section);
                }
                else if (text.Length == 0 || text[0] == COMMENT_DELIMITER)
                {
                    // Lines before the first section are not kept.
                    section?.AddLine(text.Length == 0 ? null : text.Substring(1));
                }
                else
                {
                    int assign = text.IndexOf(ASSIGN_DELIMITER);
                    if (assign < 0 || section == null)
                    {
                        throw new FormatException("Zeile " + lineNumber + ": 'Schlüssel=Wert' innerhalb eines Abschnitts erwartet.");
                    }

                    section.Set(text.Substring(0, assign).Trim(), text.Substring(assign + 1).Trim());
                }
            }
        }
    }
}
