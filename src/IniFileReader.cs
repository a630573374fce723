/*
 * Parses ini text line by line: ReadSectionName skips to the next [name] header, and
 * ReadSectionData collects name=value lines until a line starting with [, returning that line
 * through lastLine so the caller can pass it to the next ReadSectionName call.
 */
using System;
using System.IO;

using System.Collections.Specialized;

namespace Elrevia.Data.Explorer
{
	[System.Runtime.InteropServices.Guid("67E5D7DC-00E4-3BEB-903F-405BC10A0B8A")]
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
	public class IniFileReader
	{
		protected static string AllTrimString(string value)
		{
			// Only space characters are trimmed, not tabs; an all-space string becomes empty.
			while(value.StartsWith(" "))
			{
				value = value.Substring(1);
			}

			while(value.EndsWith(" "))
			{
				value = value.Substring(0, value.Length-1);
			}
			
			return value;
		}

		protected static string RemoveBrackets(string value)
		{
			while (value.StartsWith(" ") || value.StartsWith("["))
			{
				value = value.Substring(1);
			}

			while (value.EndsWith(" ") || value.EndsWith("]"))
			{
				value = value.Substring(0, value.Length - 1);
			}

			return value;
		}

		protected static void AddToCollection(string line, System.Collections.Specialized.NameValueCollection values)
		{
			int pos = line.IndexOf("=");
			// Lines without = or starting with = are skipped; "  User_Name = sys " adds User_Name
			// with value sys.
			if (pos < 1) return;

			string name = AllTrimString(line.Substring(0, pos));
			string val = AllTrimString(line.Substring(pos + 1));

			values.Add(name, val);
		}

		public static void ReadSectionName(StreamReader reader, out string Section, string LastLine, out bool IsEof)
		{
			IsEof = false;
			Section = null;

			while (!IsEof && Section == null)
			{
				string line;

				if (LastLine == null)
					line = reader.ReadLine();
				else
				{
					line = LastLine;
					LastLine = null;
				}

				if (line == null)
					IsEof = true;
				else
				{
					line = AllTrimString(line);

					// Names are uppercased and stripped of brackets and spaces, so "[ Conn1 ]"
					// gives "CONN1"; lines before the first header are ignored.
					if (line.StartsWith("[") && line.EndsWith("]"))
						Section = RemoveBrackets(line.ToUpper());
				}
			}
		}
		
		public static void ReadSectionData(StreamReader reader, ref string lastLine,
							System.Collections.Specialized.NameValueCollection values, out bool IsEof)
		{
			string line = null;
			IsEof = false;

			while (!IsEof)
			{
				line = reader.ReadLine();

				if (line == null)
					IsEof = true;
				else if (AllTrimString(line).StartsWith("["))
					break;
				else
					AddToCollection(line, values);
			}

			lastLine = line;
		}
	}
}
