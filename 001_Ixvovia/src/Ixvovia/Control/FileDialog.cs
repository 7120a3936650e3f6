using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;

namespace Ixvovia.Control
{
    /// <summary>
    /// Wraps an OpenFileDialog with multi-select enabled and an accumulated filter string.
    /// </summary>
    public class FileDialog
    {
        public enum eFileInfo { NAME, PATH, EXT }

        private string filter;
        private OpenFileDialog fileDialog;
        private Boolean isResultOK;
        
        // Constructor
        public FileDialog(string title)
        {
            this.fileDialog = new OpenFileDialog();
            fileDialog.Title = title;
            // The dialog only accepts files that exist on disk, so every returned path existed
            // when chosen.
            fileDialog.CheckFileExists = true;
            fileDialog.Multiselect = true;
        }

        public void AddExtension(string title, string fileType)
        {
            // Filter pairs are separated by "|": adding ("Text", "*.txt") then ("All", "*.*")
            // gives "Text|*.txt|All|*.*".
            if(filter != null)
            {
                filter += "|";
            }

            filter += title + "|" + fileType;
            fileDialog.Filter = filter;
        }


        public Boolean Show()
        {
            isResultOK = false;
            DialogResult result = fileDialog.ShowDialog();
            
            if( result == DialogResult.OK)
            {
                isResultOK = true;
            }

            return isResultOK;
        }

        #region Public Properties

        /// <summary>
        /// Returns one dictionary per selected file with its full path, name without extension and
        /// extension including the dot, e.g. "C:\a\b.tif" gives "b" and ".tif".
        /// </summary>
        public List<Dictionary<eFileInfo, string>> GetFileInfos()
        {
            List<Dictionary<eFileInfo, string>> fileInfoList = new List<Dictionary<eFileInfo, string>>();

            string[] filesName = fileDialog.FileNames;

            foreach (string fileName in filesName)
            {
                string name = Path.GetFileNameWithoutExtension(fileName);
                string extName = Path.GetExtension(fileName);

                Dictionary<eFileInfo, string> fileInfo = new Dictionary<eFileInfo,string>();
                fileInfo.Add(eFileInfo.PATH, fileName);
                fileInfo.Add(eFileInfo.NAME, name);
                fileInfo.Add(eFileInfo.EXT, extName);

                fileInfoList.Add(fileInfo);
            }

            return fileInfoList;
        }

        #endregion // Public Properties
    }
}
