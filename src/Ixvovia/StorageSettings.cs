using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;

namespace Ixvovia
{
    /// <summary>
    /// Class used to manage Parts/Assemblies local storage using the stream API.
    /// It allows Dorlario to save items as simple <key>:<value> form.
    /// This method works well with simple type items like bool, integer, string.
    /// </summary>
    public class StorageSettings
    {
        private const string STORAGE_STREAM_NAME = "com.ixvovia.dorlario.stream";
        private const int READ_BUFFER_LENGTH = 8 * 1024;

        private ISldWorks iSwApp;
        private System.Runtime.InteropServices.ComTypes.IStream stream;
        private bool isOpen = false;

        /// <summary>
        /// Constructor instantiating a StorageSettings
        /// </summary>
        /// <param name="_iSwApp">The SolidWorks application</param>
        public StorageSettings(ISldWorks _iSwApp)
        {
            iSwApp = _iSwApp;
        }

        /// <summary>
        /// Method that opens the current storage stream
        /// </summary>
        /// <param name="isStoring">True to open the stream for writing, false for reading</param>
        /// <returns>True if the stream was opened; false otherwise</returns>
        public bool OpenStream(bool isStoring, string storageStreamName = STORAGE_STREAM_NAME)
        {
            // Assumes a document is active; ActiveDoc is null with no open model.
            ModelDoc2 swModelDoc = (ModelDoc2)iSwApp.ActiveDoc;

            // The storageStreamName argument is ignored here and in CloseStream; the constant
            // stream name is always used. Failure is released at once so no storage handle stays
            // held.
            stream = swModelDoc.IGet3rdPartyStorage(STORAGE_STREAM_NAME, isStoring);
            if (stream == null)
            {
                swModelDoc.IRelease3rdPartyStorage(STORAGE_STREAM_NAME);
                this.isOpen = false;
                return false;
            }
            else
            {
                this.isOpen = true;
                return true;
            }
        }

        /// <summary>
        /// Method that close the current storage stream
        /// </summary>
        public void CloseStream(string storageStreamName = STORAGE_STREAM_NAME)
        {
            ModelDoc2 swModelDoc = (ModelDoc2)iSwApp.ActiveDoc;
            swModelDoc.IRelease3rdPartyStorage(STORAGE_STREAM_NAME);
            this.isOpen = false;
        }

        /// <summary>
        /// Method that stores the given key/value pair within the Part / Assembly stream
        /// </summary>
        /// <param name="key">The key of the array</param>
        /// <param name="value">The value we want to set</param>
        /// <returns>True if successfully set; false otherwise</returns>
        public bool Set<T>(string key, T value)
        {
            // Opening for storing writes a fresh stream, so the pairs already stored are read
            // first and written again with this one.
            Dictionary<string, string> pairs = this.GetAll() ?? new Dictionary<string, string>();
            this.OpenStream(true, STORAGE_STREAM_NAME);
            if (!this.isOpen)
                return false;

            // Each pair is written as <key>:<value> in ASCII, so non-ASCII characters in keys or
            // values are not kept.
            string line = "<" + key + ">:<" + value.ToString() + ">";
            foreach (KeyValuePair<string, string> pair in pairs)
                if (pair.Key != key)
                    line = "<" + pair.Key + ">:<" + pair.Value + ">" + line;
            Byte[] lineAsByteArr;
            lineAsByteArr = System.Text.Encoding.ASCII.GetBytes(line);

            // A 4-byte unmanaged cell receives the written byte count, because IStream reports
            // counts through a pointer; it is freed immediately after reading.
            IntPtr lpBytesWritten = Marshal.AllocHGlobal(4);
            stream.Write(lineAsByteArr, lineAsByteArr.Length, lpBytesWritten);
            int nbBytesWritten = Marshal.ReadInt32(lpBytesWritten);
            Marshal.FreeHGlobal(lpBytesWritten);

            this.CloseStream(STORAGE_STREAM_NAME);

            return true;
        }

        /// <summary>
        /// Method that fetch within the Part / Assembly stream the value according to the given key
        /// </summary>
        /// <param name="key">The key to find within the stream</param>
        /// <returns>The value of the corresponding key</returns>
        public T Get<T>(string key)
        {
            this.OpenStream(false, STORAGE_STREAM_NAME);
            if (!isOpen)
                return default(T);

            int buffLength = READ_BUFFER_LENGTH;
            Byte[] buffer = new Byte[buffLength];
            StringBuilder sb = new StringBuilder();

            IntPtr lpBytesRead = Marshal.AllocHGlobal(4);
            bool eof = false;
            while (!eof)
            {
                // Reads in 8 KB chunks until a read returns 0 bytes; each byte is mapped
                // one-to-one to a char, matching the ASCII written by Set.
                this.stream.Read(buffer, buffLength, lpBytesRead);
                int nbBytesRead = Marshal.ReadInt32(lpBytesRead);

                for (int index = 0; index < nbBytesRead; index++)
                {
                    sb.Append(Convert.ToChar(buffer[index]));
                }

                if (nbBytesRead == 0)
                    eof = true;
            }
            Marshal.FreeHGlobal(lpBytesRead);

            this.CloseStream(STORAGE_STREAM_NAME);

            // The key is inserted unescaped, so regex metacharacters in it change the pattern. The
            // lazy group stops at the first '>', so values containing '>' are cut short, for
            // example "<a>:<x>y>" gives "x".
            string regex = "<" + key + ">:<(.*?)>";
            Match match = Regex.Match(sb.ToString(), regex);
            if (match.Success && match.Groups.Count >= 1)
            {
                Group valueGroup = match.Groups[1];
                if (valueGroup.Captures.Count >= 1)
                {
                    string value = valueGroup.Captures[0].Value;
                    // Conversion uses Convert.ChangeType with the current culture; a value that
                    // does not parse as T throws rather than returning the default.
                    return (T)Convert.ChangeType(value, typeof(T));
                }
            }

            // The default of T is returned both when the stream cannot be opened and when the key
            // is absent, so callers cannot tell these apart.
            return default(T);
        }

        /// <summary>
        /// Get all settings saved within the model part / assembly / drawings.
        /// </summary>
        /// <returns>Collection of name / value saved into the current part / assembly / drawing</returns>
        public Dictionary<string, string> GetAll()
        {
            this.OpenStream(false, STORAGE_STREAM_NAME);
            if (!isOpen)
                return null;

            ModelDoc2 swModelDoc = (ModelDoc2)iSwApp.ActiveDoc;

            System.Runtime.InteropServices.ComTypes.IStream stream = null;
            // The stream OpenStream has taken is read; CloseStream below releases it.
            stream = this.stream;
            if (stream == null)
            {
                this.CloseStream(STORAGE_STREAM_NAME);
                return null;
            }

            int buffLength = READ_BUFFER_LENGTH;
            Byte[] buffer = new Byte[buffLength];
            StringBuilder sb = new StringBuilder();

            IntPtr lpBytesRead = Marshal.AllocHGlobal(4);
            bool eof = false;
            while (!eof)
            {
                stream.Read(buffer, buffLength, lpBytesRead);
                if (Marshal.ReadInt32(lpBytesRead) == 0)
                {
                    eof = true;
                }
                sb.Append(Encoding.ASCII.GetString(buffer, 0, Marshal.ReadInt32(lpBytesRead)));
            }
            Marshal.FreeHGlobal(lpBytesRead);

            this.CloseStream(STORAGE_STREAM_NAME);

            Dictionary<string, string> dicoResults = new Dictionary<string,string>();
            // Pattern with named groups for key and value; like Get, a value ends at the first '>'.
            string regex = "<(?<KEY>[^>]*)>:<(?<VALUE>[^>]*)>";
            Match match = Regex.Match(sb.ToString(), regex);
            while (match.Success)
            {
                GroupCollection groups = match.Groups;
                dicoResults[groups["KEY"].Value] = groups["VALUE"].Value;

                match = match.NextMatch();
            }

            return dicoResults;
        }
    }
}
