using System;
using System.IO;
using System.Collections;

namespace PELTELOR.ElreVia.IniFiles
{
	//IniFile
	public class IniFile
	{
		private 		Hashtable SectionHT = new Hashtable();
		private			ArrayList SectionAL = new ArrayList();
		private			string stFileName;
		private			string stFilePath;
		/// <summary>
		/// Rule: SectionHT gives lookup by name and SectionAL keeps file order for Write and
		/// positional access. Every add or remove must update both. Changing this flag affects only
		/// later lookups and later-added sections. Names already stored keep their case, so after
		/// switching to false, lookups must match the stored lower-case names exactly.
		/// </summary>
		private			bool _bNormalize	= true;
		//|************************|
		//|*******												*******|
		//|*******   Constructors   *******|
		//|*******												*******|
		//|************************|
		/// <summary>
		/// default constructor
		/// </summary>
		public IniFile()
		{
			// stFilePath stays null here. ReadFileName(true) still gives "Dummy", because
			// concatenating null adds nothing.
			stFileName = "Dummy";
		}
		//|************************|
		//|*******												*******|
		//|*     Helpfunction       *|
		//|*******												*******|
		//|************************|
		public int GetCount()
		{
			//Returns the number of sections
			return SectionHT.Count;
		}

		public void WriteFileName(string stName)
		{
			stFileName = stName;
		}

		string NormalizeString(string st)
		{
			if(!_bNormalize)
				return st;
			// With normalization on, a null name throws NullReferenceException here.
			return st.Trim().ToLowerInvariant();
		}

		public string ReadFileName(bool bWithPath)
		{
			if(bWithPath)
				return stFilePath + stFileName;
			else
				return stFileName;
		}

		public int Find(IniSection iniSection)
		{
			//Search for section and returns the index of it.
			for(int i=0; i<SectionAL.Count; i++)
			{
				// SectionAL[i] is typed as object, so this binds to object.Equals rather than
				// IniSection.Equals(IniSection). Only the same instance matches, not a section
				// with equal content.
				if(SectionAL[i].Equals(iniSection))
				{
					return i;
				}
			}
			return -1;
		}
		
		public IniSection Find(string stName)
		{
			//Search for section and returns the section it the section was found.
			return (IniSection)SectionHT[NormalizeString(stName)];
		}
		
		//|************************|
		//|*******												*******|
		//|*******			 Sections 		*******|
		//|*******												*******|
		//|************************|
		/// <summary>
		/// Adds a section.
		/// </summary>
		/// <param name="sName">The name of the section.</param>
		public void AddSection(string sName)
		{
			sName = NormalizeString(sName);
			if(SectionHT.Contains(sName))
			{
				throw new ArgumentException("An element with the same key already exists in the Hashtable");
			}
			IniSection iniSection = new IniSection(sName, _bNormalize);
			SectionHT.Add(sName,iniSection);
			SectionAL.Add(iniSection);
		}
		/// <summary>
		/// Adds a section as a IniSection.
		/// </summary>
		/// <param name="section">The section as IniSection.</param>
		public void AddSection(IniSection section)
		{
			// A duplicate name returns without an exception, unlike AddSection(string). The name
			// is used as stored and is not normalized again.
			if(SectionHT.Contains(section.GetSectionName())){return ;};
			SectionHT.Add(section.GetSectionName(), section);
			SectionAL.Add(section);
		}
		/// <summary>
		/// Adds a section at the given position.
		/// </summary>
		/// <param name="name">The name of the section.</param>
		/// <param name="pos">The position at which to add the new section. (first element (index) = 1, last element = count)</param>
		public void InsertSection(string name, int pos)
		{
			name = NormalizeString(name);
			if(SectionHT.Contains(name))
			{
				throw new ArgumentException("An element with the same key already exists in the Hashtable");
			}
			IniSection iniSection = new IniSection(name, _bNormalize);
			SectionHT.Add(name, iniSection);
			// pos is 1-based: 1 inserts at the front and Count + 1 appends.
			SectionAL.Insert(pos-1, iniSection);
		}
		/// <summary>
		/// Adds a section as a IniSection at the given position.
		/// </summary>
		/// <param name="iniSection">The section as IniSection.</param>
		/// <param name="pos">The position at which to add the new section. (first element (index) = 1, last element = count)</param>
		public void InsertSection(IniSection iniSection, int pos)
		{
			if(SectionHT.Contains(iniSection.GetSectionName()))
			{
				throw new ArgumentException("An element with the same key already exists in the Hashtable");
			}
			SectionHT.Add(iniSection.GetSectionName(),iniSection);
			SectionAL.Insert(pos-1, iniSection);
		}
		/// <summary>
		/// Returns a value from the given section and key. If the section or the key does not exist, the default value (nDefault) is returned.
		/// If the value is not a decimal number, the default value is returned as well.
		/// </summary>
		/// <param name="stSection">The section from which the entry should be read.</param>
		/// <param name="stKey">The key from which the entry should be read.</param>
		/// <param name="nDefault">The default value if the entry does not exist. </param>
		/// <returns>The value from the given section from the given key as int.</returns>
		public int ReadBaseSensitive(string stSection, string stKey, int nDefault)
		{
			stSection = NormalizeString(stSection);
			IniSection iniSection = (IniSection)SectionHT[stSection];
			if(iniSection == null) return nDefault;
			return iniSection.ReadBaseSensitive(stKey, nDefault);
		}

		public IniSection ReadSection(string stName)
		{
			//Returns the spezified section.
			stName = NormalizeString(stName);

			if(!SectionHT.Contains(stName))
				return null;

			return (IniSection) SectionHT[stName];
		}
		
		public IniSection ReadSection(int line)
		{
			//Returns the spezified section.
			if(line > SectionAL.Count)
				return null;

			// Positions are 1-based: 1 is the first section. A count plus one or more returns
			// null, while 0 or less throws ArgumentOutOfRangeException from ArrayList.
			return (IniSection) SectionAL[line-1];
		}

		//|************************|
		//|*******												*******|
		//|******	 Simple Read and Write 	*******|
		//|*******												*******|
		//|************************|
		public void WriteString(string stName, string stEntryName, string stEntry)
		{
			stName = NormalizeString(stName);
			IniSection iniSection = ReadSection(stName);
			// Write methods never create a section or an entry. A missing section or key leaves
			// the file unchanged without an error.
			if(iniSection == null) return;
			IniSectionEntry iniSectionEntry = iniSection.GetSectionEntry(stEntryName);
			if(iniSectionEntry == null) return;
			iniSectionEntry.SetValue(stEntry);
		}
			
		public string ReadString(string stName, string stEntryName)
		{
			stName = NormalizeString(stName);
			IniSection iniSection = ReadSection(stName);
			if(iniSection == null) return null;
			IniSectionEntry iniSectionEntry = iniSection.GetSectionEntry(stEntryName);
			if(iniSectionEntry == null) return null;
			return iniSectionEntry.GetValue();
		}
			

		/// <summary>
		/// Read the given the section and the given entry as a string. If the value not extist, the default value will be returned.
		/// </summary>
		/// <param name="stName">Name of the section from which the entry should be read.</param>
		/// <param name="stEntryName">Name of the entry to read.</param>
		/// <param name="stDefault">The default value returned if no entry was found.</param>
		/// <returns>The value from the given section and the given entry as a string.</returns>
		public string ReadString(string stName, string stEntryName, string stDefault)
		{
			stName = NormalizeString(stName);
			IniSection iniSection = ReadSection(stName);
			if (iniSection == null) return stDefault;
			IniSectionEntry iniSectionEntry = iniSection.GetSectionEntry(stEntryName);
			if(iniSectionEntry == null) return stDefault;

			return iniSectionEntry.GetValue();
		}


		public void WriteBool(string stName, string stEntryName, bool bValue)
		{
			stName = NormalizeString(stName);
			IniSection iniSection = ReadSection(stName);
			if(iniSection == null) return;
			IniSectionEntry iniSectionEntry = iniSection.GetSectionEntry(stEntryName);
			if(iniSectionEntry == null) return;
			iniSectionEntry.SetValueBool(bValue);
		}

		public bool ReadBool(string stName, string stEntryName)
		{
			stName = NormalizeString(stName);
			IniSection iniSection = ReadSection(stName);
			if(iniSection == null) return false;
			IniSectionEntry iniSectionEntry = iniSection.GetSectionEntry(stEntryName);
			if(iniSectionEntry == null) return false;
			return iniSectionEntry.GetValueBool();
		}



		/// <summary>
		/// Returns the value from the given section and the given entry. If no value was found, the default value is returned.
		/// </summary>
		/// <param name="stName">The section from which the entry should be read.</param>
		/// <param name="stEntryName">The entry which should be read.</param>
		/// <param name="bDefault">The default if no entry was found.</param>
		/// <returns>The value from the given section and the given entry.</returns>
		public bool ReadBool(string stName, string stEntryName, bool bDefault)
		{
			stName = NormalizeString(stName);
			IniSection iniSection = ReadSection(stName);
			if(iniSection == null) return bDefault;
			IniSectionEntry iniSectionEntry = iniSection.GetSectionEntry(stEntryName);
			if(iniSectionEntry == null) return bDefault;
			return iniSectionEntry.GetValueBool();
		}


		public void WriteHex(string stName, string stEntryName, uint nValue)
		{
			stName = NormalizeString(stName);
			IniSection iniSection = ReadSection(stName);
			if(iniSection == null) return;
			IniSectionEntry iniSectionEntry = iniSection.GetSectionEntry(stEntryName);
			if(iniSectionEntry == null) return;
			iniSectionEntry.SetValueHex(nValue);
		}

		public uint ReadHex(string stName, string stEntryName)
		{
			stName = NormalizeString(stName);
			IniSection iniSection = ReadSection(stName);
			if(iniSection == null) return 0;
			IniSectionEntry iniSectionEntry = iniSection.GetSectionEntry(stEntryName);
			if(iniSectionEntry == null) return 0;
			return iniSectionEntry.GetValueHex();
		}


		/// <summary>
		/// Read a hex number at the given section and the given entry.
		/// </summary>
		/// <param name="stName">The name of the section from which the entry should be read.</param>
		/// <param name="stEntryName">The name of the entry which sould be read.</param>
		/// <param name="nDefault">The default value if no entry was found.</param>
		/// <returns>The hex number at the given section and entry.</returns>
		public uint ReadHex(string stName, string stEntryName, uint nDefault)
		{
			stName = NormalizeString(stName);
			IniSection iniSection = ReadSection(stName);
			if(iniSection == null) return nDefault;
			IniSectionEntry iniSectionEntry = iniSection.GetSectionEntry(stEntryName);
			if(iniSectionEntry == null) return nDefault;
			// The default covers only a missing section or entry. A value that is not hex,
			// including an empty one, makes GetValueHex throw.
			return iniSectionEntry.GetValueHex();
		}


		public void WriteInt(string stName, string stEntryName, int nValue)
		{
			stName = NormalizeString(stName);
			IniSection iniSection = ReadSection(stName);
			if(iniSection == null) return;
			IniSectionEntry iniSectionEntry = iniSection.GetSectionEntry(stEntryName);
			if(iniSectionEntry == null) return;
			iniSectionEntry.SetValueInt(nValue);
		}

		public int ReadInt(string stName, string stEntryName)
		{
			stName = NormalizeString(stName);
			IniSection iniSection = ReadSection(stName);
			if(iniSection == null) return 0;
			IniSectionEntry iniSectionEntry = iniSection.GetSectionEntry(stEntryName);
			if(iniSectionEntry == null) return 0;
			// An empty value would make GetValueInt throw, so it is mapped to 0 here. Any other
			// non-numeric text still throws.
			if(iniSectionEntry.GetValue() == "") return 0;
			return iniSectionEntry.GetValueInt();
		}


		/// <summary>
		/// Returns a value from the given section and the given entry.
		/// </summary>
		/// <param name="stName">Section name.</param>
		/// <param name="stEntryName">Entry name.</param>
		/// <param name="nDefault">The default value if no entry was found.</param>
		/// <returns>the value from the given section and the given entry.</returns>
		public int ReadInt(string stName, string stEntryName, int nDefault)
		{
			stName = NormalizeString(stName);
			IniSection iniSection = ReadSection(stName);
			if(iniSection == null) return nDefault;
			IniSectionEntry iniSectionEntry = iniSection.GetSectionEntry(stEntryName);
			if(iniSectionEntry == null) return nDefault;
			// Empty counts as missing and returns the default. Non-numeric text still throws from
			// GetValueInt.
			if(iniSectionEntry.GetValue() == "") return nDefault;
			return iniSectionEntry.GetValueInt();
		}
		
		
		//|************************|
		//|*******												*******|
		//|******	 Enrties						*******|
		//|*******												*******|
		//|************************|
		public void AddEntry(string stName, string stEntryName, string seEntry)
		{
			stName = NormalizeString(stName);
			IniSection iniSection = ReadSection(stName);
			// The section must already exist. ReadSection returns null otherwise, and the call
			// then throws NullReferenceException.
			iniSection.AddSectionEntry(stEntryName, seEntry);
		}

		public void InsertEntry(string stName, string stEntryName, string seEntry, int nseLine)
		{
			stName = NormalizeString(stName);
			IniSection iniSection = ReadSection(stName);
			iniSection.InsertSectionEntry(stEntryName, seEntry, nseLine);
		}
	
		public void DeleteEntry(string stName, string stEntryName)
		{
			stName = NormalizeString(stName);
			IniSection iniSection = ReadSection(stName);
			if(iniSection == null) return;
			// A missing section is ignored, but a missing entry throws ArgumentException from
			// DeleteSectionEntry.
			iniSection.DeleteSectionEntry(stEntryName);
		}




		//|************************|
		//|*******												*******|
		//|*** Delete all Sections ***|
		//|*******												*******|
		//|************************|
		/// <summary>
		/// Delete a spezified section.
		/// </summary>
		/// <param name="stName">The section to delete.</param>
		public void DeleteSection(string stName)
		{
			stName = NormalizeString(stName);
			if(!SectionHT.Contains(stName))
			{
				throw new ArgumentException("An element with this key doesn't exist");
			}
			SectionHT.Remove(stName);
			// The Contains check above means the name is in both collections, so FindLine returns
			// its list index.
			SectionAL.RemoveAt(FindLine(stName));
		}


		/// <summary>
		/// Delete a spezified section.
		/// </summary>
		/// <param name="nPos">The position of the section that can be deleted. (first (index) = 1, last = count)</param>
		public void DeleteSection(int nPos)
		{
			// The name is read from the list entry before it is removed, so both collections drop
			// the same section.
			SectionHT.Remove(((IniSection)SectionAL[nPos-1]).GetSectionName());
			SectionAL.RemoveAt(nPos-1);
		}


		/// <summary>
		/// Delete all sections.
		/// </summary>
		public void Clear()
		{
			//Deletes all sections
			SectionHT.Clear();
			SectionAL.Clear();
		}

		public int FindLine(string stName)
		{
			stName = NormalizeString(stName);
			
			int i;

			for(i=0; i<SectionAL.Count;i++)
			{
				if(stName == NormalizeString(((IniSection)SectionAL[i]).GetSectionName()))
				{
					break;
				}
			}
			return i;
		}
		
		/// <summary>
		/// Gets all sections as an array of IniSection.
		/// </summary>
		/// <value>All sections.</value>
		public IniSection[] Sections
		{
			get
			{
				IniSection[] sections = new IniSection[SectionAL.Count];
				// The array is a new copy, so changing it does not alter the file's order. The
				// IniSection objects inside are shared, not copied.
				SectionAL.CopyTo(sections);
				return sections;
			}
		}
		//|************************|
		//|*******												*******|
		//| Load From / Store To File  |*******|
		//|*******												*******|
		//|************************|
		public void Load(StreamReader sr)
		{
			string st = null;
			int iFeld;
			IniSection iniSection = null;
			while((st = sr.ReadLine()) != null)
			{
				st = st.Trim();
				if(st.StartsWith("["))
				{
					int end = st.IndexOf(']');
					if(end == -1)
						end = st.Length;
					iniSection = new IniSection();
					// The section's flag must be set before SetSectionName, because SetSectionName
					// normalizes with the section's own flag. The default constructor leaves that
					// flag true, so without this step a header would be lower-cased even when this
					// file has Normalize off.
					iniSection.Normalize = _bNormalize;
					// Takes the text between '[' and the first ']', and drops anything after the
					// ']'. "[Net]" gives end 4 and Substring(1, 3) = "Net". With no ']', the rest
					// of the line is used: "[Net" gives "Net".
					iniSection.SetSectionName(st.Substring(1,end-1));
					// Goes through the IniSection overload, which ignores a name that is already
					// present instead of throwing. The entries that follow then go into the stored
					// section, so a repeated header adds to the first one.
					AddSection(iniSection);
					iniSection = (IniSection)SectionHT[iniSection.GetSectionName()];
				}
				else if (iniSection != null && !st.StartsWith(";"))
				{
					//iniSection necessary as a file may contain comments before the first section
					iFeld = st.IndexOf('=');
					if(iFeld != -1)
					{
						// Splits at the first '=' only, so the value may itself contain '='. "Port
						// = 80" gives key "Port " and value " 80". AddSectionEntry normalizes the
						// key to "port" (only when Normalize is on), and SetValue trims the value
						// to "80". A key that appears twice keeps its first position and takes the
						// last value. Lines without '=' are skipped.
						iniSection.AddSectionEntry(st.Substring(0, iFeld), st.Substring(iFeld+1, st.Length-iFeld-1));
					}

				}
			}
		}
		public void Load(string stPath)
		{
			if(!System.IO.File.Exists(stPath))
				throw new FileNotFoundException("The spezified file doesn't exist");

			int i = stPath.LastIndexOf("\\");
			// Only '\\' is treated as a separator. "C:\\cfg\\a.ini" gives path "C:\\cfg\\" and
			// name "a.ini". With no backslash, i is -1, the name is the whole string and the path
			// is empty. ReadFileName(true) relies on the path keeping its trailing backslash.
			stFileName = stPath.Substring(i + 1, stPath.Length - (i + 1));
			stFilePath = stPath.Substring(0, i + 1);
			StreamReader sr = File.OpenText(stPath);
			try
			{
				this.Load(sr);
			}
			finally
			{
				sr.Close();
			}
		}
		
		public void Write(StreamWriter sw)
		{
			string st;
			string stEntry;
			for (int i=0; i < SectionAL.Count; i++)
			{
				st="";
				stEntry = "";
				IniSection scSection = (IniSection)SectionAL[i];
				// Sections and entries are written in list order, as "[name]" followed by
				// "key=value" lines. This is the layout Load reads back.
				st = "["+scSection.GetSectionName()+"]";
				sw.WriteLine(st);
				// GetSectionEntry(int) is 1-based, hence j from 1 to CountEntry().
				for (int j=1; j<=scSection.CountEntry(); j++)
				{
					IniSectionEntry scSectionEntry = scSection.GetSectionEntry(j);
					stEntry = scSectionEntry.GetKey()+"="+scSectionEntry.GetValue();
					sw.WriteLine(stEntry);
				}
				// The blank line after each section is skipped by Load, since it has no '='.
				sw.WriteLine();
			}
		}

		public void Write(string stPath)
		{
			// StreamWriter(string) overwrites an existing file and writes UTF-8.
			StreamWriter sw = new StreamWriter(stPath);
			int i = stPath.LastIndexOf("\\");
			stFileName = stPath.Substring(i + 1, stPath.Length - (i + 1));
			stFilePath = stPath.Substring(0, i + 1);
			try
			{
				this.Write(sw);
			}
			finally
			{
				sw.Close();
			}
		}
		/// <summary>
		/// Gets or sets a value defining if strings should be stored and sections should be searched normalized.
		/// This means the strings will be trimmed and converted to lower case.
		/// If the value is set to false (not normalized) all sctions that will be added afterwards will get notnormalized, too.
		/// If the value is true, all newly added sections get lowercase keys.
		/// The Default Value is 'true'.
		/// </summary>
		/// <value>True if strings should be normalized, false if not.</value>
		public bool Normalize
		{
			get
			{
				return _bNormalize;
			}
			set
			{
				_bNormalize = value;
			}
		}
	}

	public class IniSection
	{
		//IniSection
		private				string stSectionName;
		private				Hashtable SectionEntryHT = new Hashtable();
		private				ArrayList SectionEntryAL = new ArrayList();
		private				bool _bNormalize = true;

		string NormalizeString(string st)
		{
			if(!_bNormalize)
				return st;
			return st.Trim().ToLowerInvariant();
		}

		//|************************|
		//|*******												*******|
		//|*******   Konstruktoren   *******|
		//|*******												*******|
		//|************************|
		/// <summary>
		/// Constructor.
		/// </summary>
		public IniSection(){}
		/// <summary>
		/// Creates a section with the spezified section-name.
		/// </summary>
		/// <param name="stName">The name of the section.</param>
		public IniSection(string stName)
		{
			// This overload always normalizes. Use the two-argument constructor to keep case.
			_bNormalize = true;
			//Creates a IniSection with the spezified section-name
			stName = NormalizeString(stName);
			stSectionName = stName;
		}
		/// <summary>
		/// Creates a section with the spezified section-name.
		/// </summary>
		/// <param name="stName">The name of the section.</param>
		/// <param name="bNormalize">If true, all strings will be normalized that are stored and the given string will be normalized as well.</param>
		public IniSection(string stName, bool bNormalize)
		{
			_bNormalize = bNormalize;
			//Creates a IniSection with the spezified section-name
			stName = NormalizeString(stName);
			stSectionName = stName;
		}

		//|************************|
		//|*******												*******|
		//|*******		Handling Entries 		*******|
		//|*******												*******|
		//|************************|
		public bool HasEntry(string stName)
		{
			stName = NormalizeString(stName);
			return SectionEntryHT.Contains(stName);
		}
		

		public int GetCount()
		{ //Returns the number of section entries
			return SectionEntryHT.Count;
		}

		/// <summary>
		/// Returns a value from the given key. If the key does not exist, the default value (nDefault) is returned.
		/// If the value is not a decimal number, the default value is returned as well.
		/// </summary>
		/// <param name="stKey">The key from which the entry should be read.</param>
		/// <param name="nValue">The default value if the entry does not exist. </param>
		/// <returns>The value from the given key as int.</returns>
		public int ReadBaseSensitive(string stKey, int nValue)
		{
			stKey = NormalizeString(stKey);
			IniSectionEntry iniSectionEntry = (IniSectionEntry)SectionEntryHT[stKey];
			if(iniSectionEntry == null) return nValue;
			string st = iniSectionEntry.GetValue();
			try
			{
				// This first conversion only validates. Hex such as "0x10", or text such as "4x",
				// returns the default instead of throwing. "-7" gives -7.
				Convert.ToInt32(st, 10);
			}
			catch
			{
				return nValue;
			}
			return Convert.ToInt32(st, 10);
		}
		
		public void SetSectionName(string stName)
		{
			//Set the name for the section
			stName = NormalizeString(stName);
			// IniFile keys a section by its name at the time it was added. Renaming it afterwards
			// does not change that key.
			stSectionName = stName;
		}
		
		public string GetSectionName()
		{
			//Returns the name of the section
			return stSectionName;
		}
		
		public IniSectionEntry GetSectionEntry(string stName)
		{
			stName = NormalizeString(stName);
			//Returns the spezified section
			if(!SectionEntryHT.Contains(stName))
				return null;
			return (IniSectionEntry) SectionEntryHT[stName];
		}

		public void SetSectionEntry(string stEntryName, string stEntry)
		{
			stEntryName = NormalizeString(stEntryName);
			if(!SectionEntryHT.Contains(stEntryName))
			{
				throw new ArgumentException("An element with this key doesn't exist");
			}
			((IniSectionEntry)SectionEntryHT[stEntryName]).SetValue(stEntry);
			((IniSectionEntry)SectionEntryAL[FindLine(stEntryName)]).SetValue(stEntry);
		}
		
		public IniSectionEntry GetSectionEntry(int nLine)
		{
			//Returns the spezified section via the line
			if(nLine > SectionEntryAL.Count)
			{
				throw new IndexOutOfRangeException("The Index of the ArrayList is out of range");
			}
			// 1-based: 1 is the first entry. Above Count throws IndexOutOfRangeException, while 0
			// or less throws ArgumentOutOfRangeException from ArrayList.
			return (IniSectionEntry) SectionEntryAL[nLine-1];
		}


		/// <summary>
		/// Add an entry. If the key already exist, the value will be overwritten.
		/// </summary>
		/// <param name="stName">The key for the entry.</param>
		/// <param name="stEntry">The value for the entry.</param>
		public void AddSectionEntry(string stName, string stEntry)
		{
			stName = NormalizeString(stName);
			IniSectionEntry iniSectionEntry;
			//Add / Overwrite a SectionEntry. If the SectionEntry name exist overwrite the SectionEntry othervise add.
			if(SectionEntryHT.Contains(stName))
			{
				iniSectionEntry = (IniSectionEntry)SectionEntryHT[stName];
				// An existing key keeps its position in SectionEntryAL; only the value changes.
				iniSectionEntry.SetValue(stEntry);
				return;
			}
			iniSectionEntry = new IniSectionEntry(stName, stEntry);
			SectionEntryHT.Add(iniSectionEntry.GetKey(), iniSectionEntry);
			SectionEntryAL.Add(iniSectionEntry);
		}
		
		
		/// <summary>
		/// Add an entry on the spezified position in the section.
		/// </summary>
		/// <param name="stName">The key for the entry.</param>
		/// <param name="stEntry">The value for the entry.</param>
		/// <param name="nLine">The position at which to add the new section. (first element (index) = 1, last element = count)</param>
		public void InsertSectionEntry(string stName, string stEntry, int nLine)
		{
			stName = NormalizeString(stName);
			if(SectionEntryHT.Contains(stName))
			{
				throw new ArgumentException("An element with the same key already exists in the Hashtable");
			}
			IniSectionEntry iniSectionEntry = new IniSectionEntry(stName, stEntry);
			SectionEntryHT.Add(iniSectionEntry.GetKey(), iniSectionEntry);
			// 1-based as in InsertSection. Unlike AddSectionEntry, an existing key throws instead
			// of being overwritten.
			SectionEntryAL.Insert(nLine-1, iniSectionEntry);
		}

		public void DeleteSectionEntry(string stName)
		{
			stName = NormalizeString(stName);
			if(!SectionEntryHT.Contains(stName))
			{
				throw new ArgumentException("An element with this key doesn't exist");
			}
			SectionEntryHT.Remove(stName);
			 SectionEntryAL.RemoveAt(FindLine(stName));
		}
		

		/// <summary>
		/// Delete a spezified entry.
		/// </summary>
		/// <param name="nPos">The position of the section entry that can be deleted. (first element (index) = 1, last element = count)</param>
		public void DeleteSectionEntry(int nPos)
		{
			// The hashtable keys are the entry keys as stored at add time, so GetKey removes the
			// matching entry.
			SectionEntryHT.Remove(((IniSectionEntry)SectionEntryAL[nPos-1]).GetKey());
			SectionEntryAL.RemoveAt(nPos-1);
		}


		/// <summary>
		/// Returns the line of the section.
		/// </summary>
		/// <param name="stName">The key of the entry.</param>
		/// <returns>The zero-based index of the entry.</returns>
		public int FindLine(string stName)
		{
			stName = NormalizeString(stName);
			int i;

			for(i=0; i<SectionEntryAL.Count;i++)
			{
				if(stName == NormalizeString(((IniSectionEntry)SectionEntryAL[i]).GetKey()))
				{
					break;
				}
			}
			return i;
		}
		
		
		public int CountEntry()
		{
			//Returns the number of entries from a section
			return SectionEntryAL.Count;
		}
		
		public IniSection Clone()
		{
			// Uses the same flag, so the already normalized keys pass through AddSectionEntry
			// unchanged. The entries are new objects in the same order.
			IniSection iniSectionCopy = new IniSection(stSectionName, _bNormalize);
			string stKey, stValue;
			for(int i = 0; i < SectionEntryAL.Count; i++)
			{
				stKey = ((IniSectionEntry)SectionEntryAL[i]).GetKey();
				stValue = ((IniSectionEntry)SectionEntryAL[i]).GetValue();
				iniSectionCopy.AddSectionEntry(stKey, stValue);
			}

			return iniSectionCopy;
		}
		
		/**
		* Returns true if the two given Inisections have the same name,
		* count of elements and all Elemenst are the same.
		*
		* @param iniSection The IniSection to compare with.
		* @return True if the give object is the same.
		*/
		public bool Equals(IniSection iniSection)
		{
			// Order matters: entries are compared position by position, and key and value
			// comparisons are case-sensitive. A null argument throws NullReferenceException.
			if(iniSection.GetSectionName() == this.stSectionName
				&& iniSection.GetCount() == this.GetCount())
			{
				for(int i = 0; i < iniSection.GetCount(); i++)
				{
					if(((IniSectionEntry)SectionEntryAL[i]).Equals(iniSection.GetSectionEntry(i+1)) == false)
					{
						//If one entry is distinguish the two stIniSections are not the same
						return false;
					}
				}
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Gets or sets a value defining if strings should be stored normalized. This means the strings will be trimmed and converted to lower case.
		/// </summary>
		/// <value>True if strings should be normalized, false if not.</value>
		public bool Normalize
		{
			get
			{
				return _bNormalize;
			}
			set
			{
				_bNormalize = value;
			}
		}
	}

	public class IniSectionEntry
	{
		//IniEntry
		private string stKey;
		private string stValue;
		
		#region Constructors

		/**
		* Constructor.
		*/
		public IniSectionEntry(){
		}

		/**
		* Creates an IniSectionEntry with the spezified name and value.
		*
		* @param stName The name of the IniSectionEntry.
		* @param stValue The value of the IniSectionEntry.
		*/ 
		public IniSectionEntry(string stName, string stValue)
		{
			SetKey(stName);
			SetValue(stValue);
		}
		
		#endregion Constructors

		/**
		* Sets a key.
		*
		* @param stName The new name of the IniSectionEntry.
		*/ 
		public void SetKey(string stName)
		{
			//Set the name of the IniSectionEntry
			stKey= stName;
		}
		
		/**
		* Returns the name of the IniSectionEntry.
		*
		* @return The name of the IniSectionEntry.
		*/	
		public string GetKey()
		{
			//Returns the name of the IniSectionEntry
			return stKey;
		}
		
		/**
		* Sets a value.
		*
		* @param stValue The new value of the IniSectionEntry.
		*/
		public void SetValue(string stValue)
		{
			// Values are always stored trimmed, and a null value throws NullReferenceException.
			// Equals and the Read methods see the trimmed text.
			this.stValue = stValue.Trim();
		}
		
		/**
		* Returns the value of the IniSectionEntry.
		*
		* @return The value of the IniSectionEntry.
		*/	
		public string GetValue()
		{
			//Returns the value of the IniSectionEntry
			return stValue;
		}
		/**
		* Sets the given boolean value. The value will be set to "0" if the given
		* boolean value is false and "1" if the given boolean value is true.
		*
		* @param bValue The new value of the IniSectionEntry.
		*/
		public void SetValueBool(bool bValue)
		{
			// "1" and "0" read back through GetValueBool's first-character rule.
			stValue = bValue ? "1" : "0";
		}
		
		/**
		* Returns bool(true) for nonzero hexadecimal numbers (starting with "0x"),
		* for three-character values whose third character is '1' or which start with 'y' or 'Y',
		* and for other values starting with '1', 't' or 'T'.
		* Returns bool(false) for an empty value and for all other values.
		* Throws an exception if a hexadecimal value has an invalid format.
		*
		* @return The ini value as bool
		*/
		public bool GetValueBool()
		{
			bool bValue = false;
			if (stValue == "") return false;
			try
			{
				if(stValue.ToLowerInvariant().StartsWith("0x"))
				{
					// With base 16, Convert.ToInt32 reads up to eight hex digits as a
					// two's-complement bit pattern. "0xFFFFFFFF" is -1 and so counts as true. Nine
					// digits overflow and end up in the catch below.
					if(Convert.ToInt32(stValue, 16) != 0)
						bValue = true;
				}
				else if (stValue.Length == 3)
				{
					// Length 3 is checked before the first-character rule. "yes" and "001" give
					// true, while "off" and "100" give false. "on" has length 2, so it falls to
					// the next branch and gives false.
					if(stValue[2] == '1' || stValue[0] == 'y' || stValue[0] == 'Y')
						bValue = true;
				}
				else
				{
					if(stValue[0] == '1' || stValue[0] == 't' || stValue[0] == 'T')
						bValue = true;
				}
				return bValue;
			}
			catch
			{
				// Every parse failure becomes a plain Exception that names the key and the value.
				// The original exception is not attached.
				throw new Exception("\"" + stKey + "\" has a invalid value: \"" + stValue + "\".");
			}

		}

		/**
		* Sets the given number as a hexadecimal string. The string is prefixed with 0x.
		*
		* @param nValue The new value of the IniSectionEntry.
		*/
		public void SetValueHex(uint nValue)
		{
			// Sets the value for the given int as hex
			stValue = @"0x" + nValue.ToString("X");
		}
		
		/**
		* Returns the IniSectionEntry value as a hexadecimal uint.
		* The IniSectionEntry value is read as a hex value, with or without the prefix "0x".
		*
		* @return The IniSectionEntry value as a hexadecimal uint.
		*/		
		public uint GetValueHex()
		{
			// Convert.ToUInt32 with base 16 accepts the value with or without "0x". "0xFF" and
			// "FF" both give 255. SetValueHex writes uppercase digits without padding, so 255
			// becomes "0xFF" and 0 becomes "0x0".
			return Convert.ToUInt32(stValue, 16);
		}


		/**
		* Sets the given value to the given value as a string. If the number is negative it begins with "-"
		*
		* @param nValue The value to set.
		*/
		public void SetValueInt(int nValue)
		{
			//Sets the value for the given int
			stValue = nValue.ToString();
		}


		/**
		* Returns the value in decimal and in hex (32Bit).
		*
		* <list type="bullet">
		*	<item>
		*		<description>
		*		If the number starts with 0x, the value is read as hex.	
		*		</description>
		*	</item>
		*	<item>
		*	<description>
		*			If the number has a decimal value, for example -1, the value is read as decimal.
		*		</description>
		*	</item>
		*	</list>
		*
		*	@return The value as decimal (int).
	*	*/
		public int GetValueInt()
		{
			try
			{
				//Returns the IniEntry value as integer
				if(stValue.ToLowerInvariant().StartsWith("0x"))
				{
					// The "0x" prefix is accepted by Convert.ToInt32 with base 16. "0x10" gives
					// 16, and "0xFFFFFFFF" gives -1. Decimal "10" gives 10 through the next line.
					return Convert.ToInt32(stValue, 16);
				}
				return Convert.ToInt32(stValue, 10);
			}
			catch
			{
				throw new Exception("\"" + stKey + "\" has a invalid value: \"" + stValue + "\".");
			}
		}

		/**
		* Returns an IniSectionEntry clone of the current IniSectionEntry.
		*
		* @return An IniSectionEntry clone of the current IniSectionEntry.
		*/
		public IniSectionEntry Clone()
		{
			return new IniSectionEntry(stKey, stValue);
		}

		/**
		* Returns true if the two entries have the same key and the same value.
		*
		* @param iniSectionEntry The IniSectionEntry to compare with.
		* @return True if the given entry is the same.
		*/
		public bool Equals(IniSectionEntry iniSectionEntry)
		{
			if(stKey.Equals(iniSectionEntry.GetKey()) && stValue.Equals(iniSectionEntry.GetValue()))
			{
				return true;
			}
			return false;
		}
    }
}
