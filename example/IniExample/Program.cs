using System;
using System.IO;
using PELTELOR.ElreVia.IniFiles;

// Prints the sections of an INI file, raises [example] runs by one and saves the file.
class Program
{
	static int Main(string[] args)
	{
		string path = args[0];
		IniFile iniFile = new IniFile();
		try
		{
			iniFile.Load(path);
		}
		catch(FileNotFoundException ex)
		{
			Console.WriteLine(ex.Message);
			return 1;
		}
		StreamWriter stdout = new StreamWriter(Console.OpenStandardOutput());
		iniFile.Write(stdout);
		stdout.Flush();
		if(iniFile.Find("example") == null)
			iniFile.AddSection("example");
		if(!iniFile.Find("example").HasEntry("runs"))
			iniFile.AddEntry("example", "runs", "0");
		iniFile.WriteInt("example", "runs", iniFile.ReadInt("example", "runs") + 1);
		iniFile.Write(path);
		return 0;
	}
}
