using System;
using System.Collections.Generic;
using System.Linq;

using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;

namespace Ixvovia.Control
{
    /// <summary>
    /// Singleton that shows the add-in's warning messages through the host application; Create must
    /// run before Instance is used, or Instance returns null.
    /// </summary>
    public class Alert
    {
        // Operations
        public enum eAlertID
        {
            LICENSE_TRIAL_EXPIRED, LICENSE_KO, LICENSE_HDW_ID_KO, SURFACE_BODY_FOLDER_NOT_FOUND, ORTHO_FOLDER_NOT_SELECTED,
            INVALID_COORDINATE_FILE, ORTHO_NOT_CREATED, ORTHO_FOLDER_NOT_CREATED, SAVE_SETTINGS_CHANGES, SELECT_A_DECAL,
            CORRUPTED_REGISTRY, INCOMPATIBLE_SLDWKS_VERSION, PARSE_FILE_ERROR, FILE_FORMAT_ERROR, TOO_MANY_TILES
        }

        /// <summary>
        /// Prepended to every message so the user can tell which add-in raised it.
        /// </summary>
        private const string prefix = "[DORLARIO] ";

        private ISldWorks iSwApp;

        private static Alert alert;

        private Dictionary<eAlertID, string> alertMsgs;

        // Constructor
        private Alert()
        {
            // ORTHO_NOT_CREATED has no entry here, so Show with that ID throws
            // KeyNotFoundException.
            alertMsgs = new Dictionary<eAlertID, string>
            {
                { eAlertID.LICENSE_TRIAL_EXPIRED, "Trial license expired, you need to purchase a license to continue to use DORLARIO"},
                { eAlertID.LICENSE_KO, "A valid license could not be found, please buy a full license or contact support"},
                { eAlertID.LICENSE_HDW_ID_KO, "Your Hardware ID doesn't match the license hardware ID"},
                { eAlertID.SURFACE_BODY_FOLDER_NOT_FOUND, "Surface Body Folder not found"},
                { eAlertID.ORTHO_FOLDER_NOT_SELECTED, "Please select an Orthoimage Folder first"},
                { eAlertID.INVALID_COORDINATE_FILE, "Unsupported orthoimage file format"},
                { eAlertID.ORTHO_FOLDER_NOT_CREATED, "Ortho Folder cannot be created"},
                { eAlertID.SAVE_SETTINGS_CHANGES, "Settings were saved sucessfully"},
                { eAlertID.SELECT_A_DECAL, "Please select a decal"},
                { eAlertID.CORRUPTED_REGISTRY, "Corrupted registry, default setting( s ) value loaded"},
                { eAlertID.TOO_MANY_TILES, "Large data set detected, SolidWorks may slow dow or crash: "},
                { eAlertID.INCOMPATIBLE_SLDWKS_VERSION , "Current SolidWorks version is below 2013 SP05, you may experience malfunction and crash"},
                { eAlertID.PARSE_FILE_ERROR, "Couldn't parse given file, contact support or read manual for more information about supported file formats"},
                { eAlertID.FILE_FORMAT_ERROR, "File data may be corrupted, contact support or read manual for more information about supported file formats"}
            };
        }

        // Get/Set 
        //  - Create the singleton from the solidworks Application object (once at the start of the addin)
        public static Alert Create(ISldWorks iSwApp)
        {
            // Each call replaces the previous singleton, so only the last application object
            // passed in is used.
            alert = new Alert();
            alert.iSwApp = iSwApp;
            return alert;
        }

        //  - Retrieve the available singleton (during use of the addin)
        public static Alert Instance()
        {
            return alert;
        }

        // - Search the id in the message lookup table, and show the text to the user
        public Int32 Show(eAlertID alertID, string suffix = "", swMessageBoxBtn_e mode = swMessageBoxBtn_e.swMbOk)
        {
            // The suffix is appended after the table text, e.g. TOO_MANY_TILES ends with ": " so a
            // tile count can follow. The return value is the button the user pressed, per the mode
            // passed.
            return iSwApp.SendMsgToUser2(prefix + alertMsgs[alertID] + suffix, (int)swMessageBoxIcon_e.swMbWarning, (int)mode);
        }
    }//class
}//namespace
