/*
 * Holds case-insensitive, compiled regexes keyed by an integer id, which TxtHelper fetches one
 * pattern at a time.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Dorlario.Ortho.Parser
{
	internal class RegexBuilder
	{
		private Dictionary<int, Regex> regexes;

		public RegexBuilder(Dictionary<int, string> patterns)
		{
			regexes = new Dictionary<int, Regex>();
			Add(patterns);
		}

		public void Add(int id, string pattern)
		{
			// A duplicate id is silently ignored here, whereas the dictionary overload below
			// throws on one.
			if (!regexes.ContainsKey(id))
			{
				regexes.Add(id, new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled));
			}
		}

		public void Add(Dictionary<int, string> patterns)
		{
			foreach (var pattern in patterns)
				regexes.Add(pattern.Key, new Regex(pattern.Value, RegexOptions.IgnoreCase | RegexOptions.Compiled));
		}

		public Regex Get(int id)
		{
			Regex regex = null;
			if (regexes.TryGetValue(id, out regex))
			{
				return regex;
			}

			// An unknown id yields null, not an exception.
			return null;
		}
	}
}
