/*
 * Base class for typed INI files backed by an IniDocument. Derived classes expose properties whose
 * names are the INI keys and whose SectionAttribute names the section, and they read and write
 * values through GetIniKeyValue and SetIniKeyValue. Loading checks that every property marked
 * Required has its key. Save writes the whole document back with the chosen encoding. The merge
 * methods copy sections or keys from another file into this one.
 */
using Nini.Ini;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace VELVAVIK.Setup.Bootstrapper.Core
{
	public abstract class VELVAVIKIniFile
	{
		private IniDocument _doc;


		private static readonly Encoding DEFAULT_ENCODING = Encoding.Default;


		#region Propertys

		public Encoding Encoding { get; }
		public string FilePath { get; }

		#endregion


		#region Ctor

		/// <summary>
		/// With exists true, the file is loaded and must pass Validate or the constructor throws;
		/// OnValidate therefore runs before any derived constructor body. With exists false, an
		/// empty document is created and nothing is read or validated.
		/// </summary>
		public VELVAVIKIniFile(string filePath, bool exists = true, Encoding encoding = null)
		{
			Encoding = encoding ?? DEFAULT_ENCODING;
			FilePath = filePath;

			if (exists)
			{
				// Datei vorhanden - INI-File öffnen und prüfen
				try
				{
					using (var fileStream = new StreamReader(path: FilePath, encoding: Encoding))
					{
						_doc = new IniDocument(fileStream, IniFileType.WindowsStyle);
					}
				}
				catch (Exception ex)
				{
					// Load errors are wrapped so the message names the file, and the original
					// error is kept as InnerException.
					throw new Exception($"Die Datei '{FilePath}' konnte nicht geladen werden.", ex);
				}

				if (!Validate())
					throw new Exception($"Die Datei '{FilePath}' ist nicht valide.");
			}
			else
			{
				// Datei ist nicht vorhanden - Es wird ein Leeres Dokument erstellt
				_doc = new IniDocument();
			}
		}

		#endregion

		#region Public Funktions

		/// <summary>
		/// Runs the OnValidate hook first. Then each public property with RequiredAttribute needs
		/// its section and a key spelled exactly like the property, because the key check is
		/// case-sensitive while the section match is not.
		/// </summary>
		public bool Validate()
		{
			OnValidate();

			foreach (var propertyInfo in GetType()
                                          .GetProperties()
                                          .Where(p => p.CustomAttributes.Any(a => a.AttributeType == typeof(RequiredAttribute))))
			{
				string sectionName = GetSectionName(propertyInfo.Name);

				IniSection section = GetSection(sectionName);

				if (section == null || !section.GetKeys().Contains(propertyInfo.Name))
					return false;
			}

			return true;
		}

		/// <summary>
		/// OnSave runs before anything is written, so changes it makes to the document are saved.
		/// The directory is created when the file does not exist yet, and the file is then
		/// overwritten, not appended.
		/// </summary>
		public void Save()
		{
			OnSave();

			// Prüfen ob Verzeichnis nicht gibt und abfragen
			if (!File.Exists(FilePath))
			{
				string directory = Path.GetDirectoryName(FilePath);
				if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
				{
					Directory.CreateDirectory(directory);
				}
			}

			using (var writer = new StreamWriter(path: FilePath, append: false, encoding: Encoding))
			{
				_doc.Save(writer);
			}
		}

		public void RemoveSection(string sectionName)
		{
			IniSection section = GetSection(sectionName);

			// Removes by the found section's own name, which may differ in case from the given
			// one.
			if (section != null)
				_doc.Sections.Remove(section.Name);
		}

		#endregion

		#region Protected Funktions

		protected virtual void OnValidate()
		{
		}

		protected virtual void OnSave()
		{
		}

		/// <summary>
		/// Takes the section from the property named keyName, so keyName must be a property with
		/// SectionAttribute; a missing section returns null.
		/// </summary>
		protected string GetIniKeyValue(string keyName)
		{
			string sectionName = GetSectionName(keyName);
			return GetIniKeyValue(sectionName, keyName);
		}

		protected string GetIniKeyValue(string sectionName, string keyName)
		{
			IniSection section = GetSection(sectionName);
			return section?.GetValue(keyName);
		}

		/// <summary>
		/// Creates the section when missing and stores null as an empty string, so the key exists
		/// afterwards.
		/// </summary>
		protected void SetIniKeyValue(string keyName, string value)
		{
			string sectionName = GetSectionName(keyName);
			IniSection section = GetSection(sectionName);

			if (section == null)
			{
				section = new IniSection(sectionName);
				_doc.Sections.Add(section);
			}

			section.Set(keyName, value ?? "");
		}

		protected List<IniSection> GetSections()
		{
			return _doc.Sections
					   .OfType<DictionaryEntry>()
					   .Select(de => (IniSection)de.Value)
					   .ToList();
		}

		protected void Remove(string sectionName, string keyName)
		{
			IniSection section = GetSection(sectionName);

			if (section != null)
				section.Remove(keyName);
		}

		#endregion

		#region Helpers

		private void AddSection(IniSection section)
		{
			_doc.Sections.Add(section);
		}

		/// <summary>
		/// Throws when the property does not exist or has no SectionAttribute.
		/// </summary>
		private string GetSectionName(string propertyName)
		{
			return ((SectionAttribute)GetType()
									   .GetProperty(propertyName)
									   .GetCustomAttribute(typeof(SectionAttribute)))
								  .Name;
		}

		private IniSection GetSection(string sectionName)
		{
			return GetSections().FirstOrDefault(s => string.Compare(s.Name, sectionName, ignoreCase: true) == 0);
		}

		private void Merge(VELVAVIKIniFile file)
		{
			MergeExclusionary(file, null, null);
		}

		/// <summary>
		/// Copies every key of file into this document, overwriting same-named keys and creating
		/// missing sections with the source comment. Sections in sectionsToOmit and (section, key)
		/// pairs in keysToOmit are skipped, and these names must match case exactly. Example:
		/// omitting ("Db", "Host") copies all of [Db] except Host.
		/// </summary>
		public void MergeExclusionary(VELVAVIKIniFile file, List<string> sectionsToOmit, List<KeyValuePair<string, string>> keysToOmit)
		{
			foreach (var section in file.GetSections())
			{
				if (sectionsToOmit == null || !sectionsToOmit.Contains(section.Name))
				{
					foreach (string key in section.GetKeys())
					{
						if (keysToOmit == null || !keysToOmit.Any((kvp) => kvp.Key == section.Name && kvp.Value == key))
						{
							IniSection target = GetSection(section.Name);
							if (target == null)
							{
								target = new IniSection(section.Name, section.Comment);
								AddSection(target);
							}

							target.Set(key, section.GetValue(key));
						}
					}
				}
			}
		}

        /// <summary>
        /// Copies only what is requested: whole sections listed in completeSections, merged key by
        /// key into an existing section or added as a copy, and from other sections just the
        /// (section, key) pairs in specificKeys; null lists select nothing.
        /// </summary>
        public void MergeInclusive(VELVAVIKIniFile file, List<string> completeSections, List<KeyValuePair<string, string>> specificKeys)
        {
            foreach (var section in file.GetSections())
            {
                if (completeSections != null && completeSections.Contains(section.Name))
                {
                    var target = GetSection(section.Name);
                    if (target != null)
                    {
                        foreach (var key in section.GetKeys())
                        {
                            target.Set(key, section.GetValue(key));
                        }
                    }
                    else
                    {
                        // Adds a copy rather than the source section, so the two documents never
                        // share one IniSection.
                        AddSection(section.Copy());
                    }
                }
                else
                {
                    if (specificKeys != null)
                    {
                        foreach (var key in section.GetKeys())
                        {
                            if (specificKeys.Any((kvp) => kvp.Key == section.Name && kvp.Value == key))
                            {
                                IniSection target = GetSection(section.Name);
                                if (target == null)
                                {
                                    target = new IniSection(section.Name, section.Comment);
                                    AddSection(target);
                                }

                                target.Set(key, section.GetValue(key));
                            }
                        }
                    }
                }
            }
        }

        #endregion
        }
}
