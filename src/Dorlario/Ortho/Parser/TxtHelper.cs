/*
 * Splits a text file into blocks of named regex captures. Patterns are tried one at a time in the
 * dictionary's enumeration order, and each line is tested only against the current pattern, so
 * lines that do not match are skipped. When the last pattern matches, the block is stored and
 * matching restarts at the first pattern.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Dorlario.Ortho.Parser
{
	public static class TxtHelper
	{
		public static List<Dictionary<int, string>> Parse(string filePath, Dictionary<int, string> pattern)
		{
			string[] lines = File.ReadAllLines(filePath);
			RegexBuilder rb = new RegexBuilder(pattern);
			List<Dictionary<int, string>> results = new List<Dictionary<int, string>>();

			Dictionary<int, string> currentBlock = new Dictionary<int, string>();

			int currentPatternIndex = 0;

			foreach (string line in lines)
			{
				Regex currentRegex = rb.Get(pattern.ElementAt(currentPatternIndex).Key);
				Match currentMatch = currentRegex.Match(line);

				if (currentMatch.Success)
				{
					GroupCollection	groups = currentMatch.Groups;

					foreach(string name in currentRegex.GetGroupNames())
					{
						// Group "0" is the whole match and carries no field.
						if (name == "0")
							continue;

						// The key combines the pattern id and the group name through TokenHasher;
						// a key repeated within one block makes Add throw.
						int    key = TokenHasher.GetHashCodeByString(pattern.ElementAt(currentPatternIndex).Key, name);
						string currentInfo = groups[name].Value;

						currentBlock.Add(key, currentInfo);
					}

					currentPatternIndex++;

					// A block still incomplete at the end of the file is never added.
					if (currentPatternIndex == pattern.Count)
					{
						currentPatternIndex = 0;
						results.Add(currentBlock);
						currentBlock = new Dictionary<int, string>();
					}
				}
			}

			return results;
		}
	}
}
