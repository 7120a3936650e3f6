using System;

namespace Dorlario.Ortho.Parser
{
    /// <summary>
    /// A Token Hasher to generate hash code depending on the keyword parsed and the line index.
    /// </summary>
    public static class TokenHasher
    {
        /// <summary>
        /// Creation of the hashCode according to the line index and an ID
        /// </summary>
        /// <param name="lineIndex">The index of the line in the file parsed</param>
        /// <param name="ID">The ID combined with the line index</param>
        public static int GetHashCodeByID(int lineIndex,
                                          int ID)
        {
            // Combines the index and the ID into one key by XOR. With IDs 66, 132 and 360 and
            // small indexes, the keys stay distinct. Example: 4 ^ 66 = 70.
            return lineIndex ^ ID;
        }

        /// <summary>
        /// Must use the same constants as the parsers. An unknown label gives a code of 0, which
        /// XORs back to lineIndex and returns -1.
        /// </summary>
        public static int GetHashCodeByString(int lineIndex,
                                          String label)
        {
            int code = 0;
            switch (label)
            {
                case "TILE_PATH":
                    code = GlobalParser.TILE_PATH;
                    break;
                case "COORD_X":
                    code = GlobalParser.COORD_X;
                    break;
                case "COORD_Y":
                    code = GlobalParser.COORD_Y;
                    break;
                case "COORD_Z":
                    code = GlobalParser.COORD_Z;
                    break;
            }
            code = code ^ lineIndex;
            if (code == lineIndex)
                return -1;
            else
                return code;
        }
    }
}
