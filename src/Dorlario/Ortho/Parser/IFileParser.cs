/*
 * Contract for turning a file path into a list of integer-keyed string dictionaries.
 */
using System.Collections.Generic;


namespace Dorlario.Ortho.Parser
{
    public interface IFileParser
    {
        List<Dictionary<int, string>> Parse(string filePath);
    }
}
