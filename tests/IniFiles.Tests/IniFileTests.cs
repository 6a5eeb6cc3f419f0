/*
 * Tests for the INI classes build an IniFile from in-memory text through Parse, or from files in a
 * temporary folder, and then compare section and entry lists flattened to strings by Names and
 * Entries. The Jobs group covers each public operation. The Rules group pins normalization,
 * one-based positions, defaults, duplicates and missing names. xUnit builds a new instance per
 * test, so each test gets its own folder, which Dispose deletes recursively along with the files
 * written there.
 */
using System;
using System.IO;
using System.Text;
using PELTELOR.ElreVia.IniFiles;
using Xunit;

namespace PELTELOR.ElreVia.IniFiles.Tests
{
	public class IniFileTests : IDisposable
	{
		// A comment and an entry before the first section, a line without '=', a commented entry,
		// text after ']', and a repeated header without ']'.
		const string Sample = "; top\nbefore=1\n[Net]\nPort = 80\nHost=a=b\nno equals\n;x=1\n[Empty] tail\n[net\n";

		readonly string dir = Directory.CreateTempSubdirectory("inifiles").FullName;

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		/// <summary>
		/// Loads through the reader overload, so no file is touched. Normalize is set before Load
		/// because it decides how Load stores names, which Normalize_OffKeepsNamesAsWritten relies
		/// on.
		/// </summary>
		static IniFile Parse(string text, bool bNormalize = true)
		{
			IniFile iniFile = new IniFile();
			iniFile.Normalize = bNormalize;
			iniFile.Load(new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(text))));
			return iniFile;
		}

		static string Names(IniFile iniFile)
		{
			// Joins section names in order with single spaces, e.g. "a b c d", so a whole layout
			// compares in one assert.
			return string.Join(" ", Array.ConvertAll(iniFile.Sections, s => s.GetSectionName()));
		}

		static string Entries(IniSection iniSection)
		{
			string st = "";
			// Positions run from 1 to CountEntry inclusive. Each pair gets a leading space that
			// Trim drops, so a=1 and b=20 give "a=1 b=20".
			for(int i = 1; i <= iniSection.CountEntry(); i++)
				st += " " + iniSection.GetSectionEntry(i).GetKey() + "=" + iniSection.GetSectionEntry(i).GetValue();
			return st.Trim();
		}

		//|******* Jobs *******|
		[Fact]
		public void Load_ReadsSectionsAndEntriesInFileOrder()
		{
			string path = Path.Combine(dir, "a.ini");
			File.WriteAllText(path, Sample);
			IniFile fromPath = new IniFile();
			fromPath.Load(path);
			// The path overload and the reader overload of Load must give the same result for the
			// same text.
			foreach(IniFile iniFile in new[] { Parse(Sample), fromPath })
			{
				// In Sample, the comment and before=1 ahead of the first header are dropped, text
				// after ']' is ignored so "[Empty] tail" gives empty, and "[net" adds no third
				// section.
				Assert.Equal("net empty", Names(iniFile));
				// Lines without '=' and ';' lines are skipped, and only the first '=' splits, so
				// Host=a=b keeps the value a=b.
				Assert.Equal("port=80 host=a=b", Entries(iniFile.ReadSection(1)));
				Assert.Equal(0, iniFile.ReadSection(2).CountEntry());
			}
			// Entries under a repeated header go into the first section of that name.
			Assert.Equal("port=80 host=a", Entries(Parse("[Net]\nPort=80\n[other]\n[NET]\nHost=a\n").ReadSection("net")));
			Assert.Throws<FileNotFoundException>(() => new IniFile().Load(Path.Combine(dir, "missing.ini")));
		}

		[Fact]
		public void Write_SavesTheLayoutLoadReadsBack()
		{
			IniFile original = Parse(Sample);
			MemoryStream ms = new MemoryStream();
			StreamWriter sw = new StreamWriter(ms);
			// Fixing the newline makes the expected text the same on every platform.
			sw.NewLine = "\n";
			original.Write(sw);
			sw.Flush();
			// Each section is written as its header, its entries, then one blank line, even when
			// it has no entries.
			Assert.Equal("[net]\nport=80\nhost=a=b\n\n[empty]\n\n", Encoding.UTF8.GetString(ms.ToArray()));

			string path = Path.Combine(dir, "out.ini");
			original.Write(path);
			IniFile reloaded = new IniFile();
			reloaded.Load(path);
			Assert.Equal(Names(original), Names(reloaded));
			Assert.True(original.ReadSection(1).Equals(reloaded.ReadSection(1)));
		}

		[Fact]
		public void Read_TypedValuesWithAndWithoutDefault()
		{
			// A missing key or section gives null, false or zero, or the default passed last.
			// ReadHex parses 0xFF as 255.
			IniFile iniFile = Parse("[v]\ns=text\nb=yes\nh=0xFF\ni=-7\n");
			Assert.Equal("text", iniFile.ReadString("v", "s"));
			Assert.Null(iniFile.ReadString("v", "none"));
			Assert.Equal("def", iniFile.ReadString("none", "s", "def"));
			Assert.True(iniFile.ReadBool("v", "b"));
			Assert.False(iniFile.ReadBool("v", "none"));
			Assert.True(iniFile.ReadBool("v", "none", true));
			Assert.Equal(255u, iniFile.ReadHex("v", "h"));
			Assert.Equal(0u, iniFile.ReadHex("none", "h"));
			Assert.Equal(9u, iniFile.ReadHex("v", "none", 9));
			Assert.Equal(-7, iniFile.ReadInt("v", "i"));
			Assert.Equal(0, iniFile.ReadInt("v", "none"));
			Assert.Equal(5, iniFile.ReadInt("none", "i", 5));
			Assert.Equal(-7, iniFile.ReadBaseSensitive("v", "i", 5));
			Assert.Equal(5, iniFile.ReadBaseSensitive("none", "i", 5));
		}

		[Fact]
		public void Write_ChangesOnlyExistingEntries()
		{
			IniFile iniFile = Parse("[v]\ns=a\nb=0\nh=0\ni=0\n");
			// Lookups ignore case and the value is trimmed, so " new " is stored as new.
			iniFile.WriteString("V", "S", " new ");
			iniFile.WriteBool("v", "b", true);
			iniFile.WriteHex("v", "h", 255);
			iniFile.WriteInt("v", "i", -3);
			// Writes to a missing key or section add nothing, so the list stays as loaded.
			iniFile.WriteString("v", "none", "x");
			iniFile.WriteInt("none", "i", 1);
			Assert.Equal("v", Names(iniFile));
			Assert.Equal("s=new b=1 h=0xFF i=-3", Entries(iniFile.ReadSection("v")));
		}

		[Fact]
		public void Sections_AddInsertFindReadDeleteClear()
		{
			IniFile iniFile = new IniFile();
			IniSection d = new IniSection("D");
			iniFile.AddSection("B");
			iniFile.AddSection(d);
			// Insert positions are one-based: A at 1 goes before B, and c at 3 lands between b and
			// D.
			iniFile.InsertSection("A", 1);
			iniFile.InsertSection(new IniSection("c"), 3);
			Assert.Equal("a b c d", Names(iniFile));
			Assert.Equal(4, iniFile.GetCount());
			Assert.Same(d, iniFile.Find(" D "));
			// Find with a section object gives a zero-based index, so D at position 4 gives 3. It
			// matches by identity, so an equal clone gives -1. FindLine is zero-based as well.
			Assert.Equal(3, iniFile.Find(d));
			Assert.Equal(-1, iniFile.Find(d.Clone()));
			Assert.Same(d, iniFile.ReadSection("d"));
			Assert.Same(d, iniFile.ReadSection(4));
			Assert.Equal(2, iniFile.FindLine("C"));
			iniFile.DeleteSection("b");
			// Once b is removed, position 1 is a, which leaves c d.
			iniFile.DeleteSection(1);
			Assert.Equal("c d", Names(iniFile));
			Assert.Null(iniFile.Find("a"));
			iniFile.Clear();
			Assert.Equal(0, iniFile.GetCount());
			Assert.Empty(iniFile.Sections);
		}

		[Fact]
		public void Entries_AddInsertDeleteThroughTheFile()
		{
			// AddEntry on an existing key replaces its value in place, and InsertEntry at 1 puts
			// its key first, so the result is a=1 b=two.
			IniFile iniFile = Parse("[s]\nb=2\n");
			iniFile.AddEntry("S", "C", "3");
			iniFile.InsertEntry("s", "a", "1", 1);
			iniFile.AddEntry("s", "b", "two");
			iniFile.DeleteEntry("s", "c");
			Assert.Equal("a=1 b=two", Entries(iniFile.ReadSection("s")));
		}

		[Fact]
		public void Section_ManagesItsOwnEntries()
		{
			IniSection iniSection = new IniSection(" Main ");
			iniSection.AddSectionEntry("B", "2");
			iniSection.AddSectionEntry("c", "3");
			iniSection.InsertSectionEntry("a", "1", 1);
			// Adding an existing key updates b to 20 in place rather than adding a second b.
			iniSection.AddSectionEntry("b", "20");
			iniSection.SetSectionEntry("C", " 30 ");
			Assert.Equal("a=1 b=20 c=30", Entries(iniSection));
			Assert.True(iniSection.HasEntry(" A "));
			Assert.Equal("20", iniSection.GetSectionEntry("B").GetValue());
			Assert.Equal(2, iniSection.FindLine("c"));
			Assert.Equal(20, iniSection.ReadBaseSensitive("b", 0));

			// Clone copies each entry, so changing the copy breaks equality and leaves the source
			// unchanged.
			IniSection copy = iniSection.Clone();
			Assert.True(copy.Equals(iniSection));
			Assert.NotSame(iniSection.GetSectionEntry(1), copy.GetSectionEntry(1));
			copy.SetSectionEntry("a", "x");
			Assert.False(copy.Equals(iniSection));

			iniSection.DeleteSectionEntry("a");
			iniSection.DeleteSectionEntry(1);
			Assert.Equal("c=30", Entries(iniSection));
			iniSection.SetSectionName(" Other ");
			Assert.Equal("other", iniSection.GetSectionName());
			Assert.Equal("main", copy.GetSectionName());
		}

		[Fact]
		public void Entry_TypedValues()
		{
			IniSectionEntry entry = new IniSectionEntry("k", "  v  ");
			Assert.Equal("v", entry.GetValue());
			entry.SetValueBool(true);
			Assert.Equal("1", entry.GetValue());
			Assert.True(entry.GetValueBool());
			entry.SetValueBool(false);
			Assert.False(entry.GetValueBool());
			entry.SetValueHex(255);
			Assert.Equal("0xFF", entry.GetValue());
			Assert.Equal(255u, entry.GetValueHex());
			entry.SetValueInt(-5);
			Assert.Equal(-5, entry.GetValueInt());

			IniSectionEntry copy = entry.Clone();
			Assert.NotSame(entry, copy);
			Assert.True(copy.Equals(entry));
			copy.SetValue("-6");
			Assert.False(copy.Equals(entry));

			entry.SetValue("abc");
			// Unparsable values raise a plain Exception whose message quotes the key and the
			// value.
			Assert.Equal("\"k\" has a invalid value: \"abc\".", Assert.Throws<Exception>(() => entry.GetValueInt()).Message);
			entry.SetValue("0xZZ");
			Assert.Equal("\"k\" has a invalid value: \"0xZZ\".", Assert.Throws<Exception>(() => entry.GetValueBool()).Message);
		}

		[Fact]
		public void Normalize_OffKeepsNamesAsWritten()
		{
			// With Normalize off, names keep their case and lookups must match it exactly.
			IniFile iniFile = Parse("[Net]\nPort=80\n", false);
			iniFile.AddSection("Extra");
			Assert.Equal("Net Extra", Names(iniFile));
			Assert.Equal("80", iniFile.ReadString("Net", "Port"));
			Assert.Null(iniFile.ReadString("net", "Port"));
			Assert.Null(iniFile.ReadString("Net", "port"));

			IniSection iniSection = new IniSection();
			iniSection.Normalize = false;
			iniSection.SetSectionName("Own");
			iniSection.AddSectionEntry("Key", "v");
			Assert.Equal("Own", iniSection.GetSectionName());
			Assert.True(iniSection.HasEntry("Key"));
			Assert.False(iniSection.HasEntry("key"));
		}

		[Fact]
		public void FileName_FollowsConstructorLoadAndWrite()
		{
			IniFile iniFile = new IniFile();
			Assert.Equal("Dummy", iniFile.ReadFileName(false));
			Assert.Equal("Dummy", iniFile.ReadFileName(true));
			iniFile.WriteFileName("named.ini");
			Assert.Equal("named.ini", iniFile.ReadFileName(false));

			// Only a backslash separates the folder from the name.
			string path = Path.Combine(dir, "cfg\\a.ini");
			// Write records the path. The full form returns the whole path and the short form
			// returns the part after the last backslash.
			iniFile.Write(path);
			Assert.Equal("a.ini", iniFile.ReadFileName(false));
			Assert.Equal(path, iniFile.ReadFileName(true));

			string plain = Path.Combine(dir, "b.ini");
			File.WriteAllText(plain, "");
			// Load records the path too, and both forms are expected to equal it.
			iniFile.Load(plain);
			Assert.Equal(plain, iniFile.ReadFileName(false));
			Assert.Equal(plain, iniFile.ReadFileName(true));
		}

		//|******* Rules *******|
		[Fact]
		public void Normalization_TrimsAndLowerCasesNamesByDefault()
		{
			IniFile iniFile = Parse("[ Net ]\nPort  = 80\n");
			Assert.Equal("net", iniFile.ReadSection(1).GetSectionName());
			Assert.Equal("port", iniFile.ReadSection(1).GetSectionEntry(1).GetKey());
			Assert.Equal("80", iniFile.ReadString(" NET ", " PORT "));
			// Switching the flag off later leaves the stored names lower-case.
			iniFile.Normalize = false;
			// Once Normalize is off, Find stops lower-casing its argument, so Net misses the
			// stored net.
			Assert.Null(iniFile.Find("Net"));
			Assert.NotNull(iniFile.Find("net"));
		}

		[Fact]
		public void Positions_AreOneBasedWithTheirOutOfRangeResults()
		{
			IniFile iniFile = Parse("[a]\nx=1\ny=2\n[b]\n");
			IniSection a = iniFile.ReadSection(1);
			Assert.Equal("a", a.GetSectionName());
			// Past the end, ReadSection gives null, while position 0 throws
			// ArgumentOutOfRangeException. For entries, position 3 of 2 throws
			// IndexOutOfRangeException and position 0 throws ArgumentOutOfRangeException.
			Assert.Null(iniFile.ReadSection(3));
			Assert.Throws<ArgumentOutOfRangeException>(() => iniFile.ReadSection(0));
			Assert.Equal("y", a.GetSectionEntry(2).GetKey());
			Assert.Throws<IndexOutOfRangeException>(() => a.GetSectionEntry(3));
			Assert.Throws<ArgumentOutOfRangeException>(() => a.GetSectionEntry(0));
		}

		[Fact]
		public void Reads_GiveDefaultsOrThrowForEmptyAndInvalidValues()
		{
			// An empty value reads as zero or the default for ReadInt but makes ReadHex throw. 4x
			// throws even with a default. ReadInt reads 0x10 as 16, while ReadBaseSensitive
			// returns the default 5 for it.
			IniFile iniFile = Parse("[v]\nempty=\nbad=4x\nhex=0x10\n");
			Assert.Equal(0, iniFile.ReadInt("v", "empty"));
			Assert.Equal(5, iniFile.ReadInt("v", "empty", 5));
			Assert.Equal(16, iniFile.ReadInt("v", "hex", 5));
			Assert.Throws<Exception>(() => iniFile.ReadInt("v", "bad", 5));
			Assert.ThrowsAny<Exception>(() => iniFile.ReadHex("v", "empty", 5));
			Assert.Equal(5, iniFile.ReadBaseSensitive("v", "hex", 5));
		}

		/// <summary>
		/// These cases show that 001 reads true while 100 and on read false.
		/// </summary>
		[Theory]
		[InlineData("", false)]
		[InlineData("0x10", true)]
		[InlineData("0x0", false)]
		[InlineData("yes", true)]
		[InlineData("001", true)]
		[InlineData("100", false)]
		[InlineData("on", false)]
		[InlineData("True", true)]
		public void GetValueBool_FollowsItsRules(string stValue, bool bExpected)
		{
			Assert.Equal(bExpected, new IniSectionEntry("k", stValue).GetValueBool());
		}

		[Fact]
		public void Duplicates_ThrowExceptThroughAddSectionOfIniSection()
		{
			IniFile iniFile = new IniFile();
			iniFile.AddSection("a");
			Assert.Throws<ArgumentException>(() => iniFile.AddSection(" A "));
			Assert.Throws<ArgumentException>(() => iniFile.InsertSection("a", 1));
			IniSection second = new IniSection("a");
			// Adding a section object with a taken name neither throws nor replaces: the count
			// stays 1 and the first section remains.
			iniFile.AddSection(second);
			Assert.Equal(1, iniFile.GetCount());
			Assert.NotSame(second, iniFile.Find("a"));
			iniFile.AddEntry("a", "k", "1");
			// InsertEntry rejects a key that already exists ignoring case, whereas AddEntry
			// replaces its value.
			Assert.Throws<ArgumentException>(() => iniFile.InsertEntry("a", "K", "2", 1));
		}

		[Fact]
		public void Missing_DeleteEntryThrowsForAnEntryNotASection()
		{
			IniFile iniFile = Parse("[s]\na=1\n");
			// DeleteEntry on a missing section does nothing, but a missing key in an existing
			// section throws.
			iniFile.DeleteEntry("none", "a");
			Assert.Throws<ArgumentException>(() => iniFile.DeleteEntry("s", "b"));
			Assert.Throws<ArgumentException>(() => iniFile.DeleteSection("none"));
			// SetSectionEntry throws for a missing key and adds nothing, as the final entry list
			// shows.
			Assert.Throws<ArgumentException>(() => iniFile.ReadSection("s").SetSectionEntry("b", "2"));
			Assert.Equal("a=1", Entries(iniFile.ReadSection("s")));
		}
	}
}
