/*
 * Wraps a Windows Forms open-file dialog that allows several existing files to be picked. It
 * builds the dialog's type filter one entry at a time, and after a confirmed Show it returns the
 * path, bare name and extension of each chosen file.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using SolidWorks.Interop.swconst;

namespace Ixvovia.Control
{
    public class FileDialog
    {
        public enum eFileInfo
        {
            NAME = 0,
            PATH,
            EXT,
        }

        private string filter;
        private OpenFileDialog fileDialog;
        private bool isResultOK;

        public FileDialog(string title)
        {
            fileDialog = new OpenFileDialog();
            fileDialog.Title = title;
            fileDialog.CheckFileExists = true;
            fileDialog.Multiselect = true;
        }

        /// <summary>
        /// Entries are joined with "|" as the dialog's filter expects: AddExtension("Images",
        /// "*.tif") then AddExtension("All", "*.*") gives "Images|*.tif|All|*.*".
        /// </summary>
        public void AddExtension(string title, string fileType)
        {
            if (filter != null)
            {
                filter += "|";
            }

            filter += (title + "|" + fileType);

            fileDialog.Filter = filter; 
        }

        public bool Show()
        {
            isResultOK = false;
            DialogResult result = fileDialog.ShowDialog();

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                isResultOK = true;
            }

            return isResultOK;
        }


        /// <summary>
        /// Returns one dictionary per selected file; with nothing selected FileNames is empty, and
        /// so is the list.
        /// </summary>
        public List<Dictionary<eFileInfo, string>> GetFileInfos()
        {
            List<Dictionary<eFileInfo, string>> fileInfos = new List<Dictionary<eFileInfo, string>>();

            string[] paths = fileDialog.FileNames;

            foreach (string path in paths)
            {
                // get string file path infos
                string name = Path.GetFileNameWithoutExtension(path);
                // The extension keeps its leading dot: "tile.tif" gives NAME "tile" and EXT
                // ".tif".
                string ext = Path.GetExtension(path);

                // fill dictionary
                var fileInfo = new Dictionary<eFileInfo, string>();
                fileInfo.Add(eFileInfo.PATH, path);
                fileInfo.Add(eFileInfo.NAME, name);
                fileInfo.Add(eFileInfo.EXT, ext);

                // add dictionary in list
                fileInfos.Add(fileInfo);

            }

            return fileInfos;
        }

    }



}
