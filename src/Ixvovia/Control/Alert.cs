/*
 * Shows the add-in's warning messages in SolidWorks. Each alert id maps to a fixed text, which
 * Show prefixes with the product tag, extends with an optional suffix and sends to the user as a
 * warning box. One instance is kept statically: Create builds it with the application handle and
 * Instance hands it out afterwards, so Create must run before any caller uses Instance.
 */
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using System.Collections.Generic;

namespace Ixvovia.Control
{
    public class Alert
    {
        /// <summary>
        /// Every value here has an entry in the message table built by the constructor; a value
        /// added without a text makes Show throw KeyNotFoundException for it.
        /// </summary>
        public enum eAlertID
        {
            LICENSE_TRIAL_EXPIRED,
            LICENSE_KO,
            LICENSE_HDW_ID_KO,

            SURFACE_BODY_FOLDER_NOT_FOUND,

            ORTHO_FOLDER_NOT_SELECTED,
            INVALID_COORDINATE_FILE,
            ORTHO_NOT_CREATED,
            ORTHO_FOLDER_NOT_CREATED,
            SAVE_SETTINGS_CHANGES,
            SELECT_A_DECAL,
            CORRUPTED_REGISTRY,
            INCOMPATIBLE_SLDWKS_VERSION,
            PARSE_FILE_ERROR,
            FILE_FORMAT_ERROR,
            TOO_MANY_TILES
        }

        private const string prefix = "[DORLARIO] ";

        private ISldWorks iSwApp;

        private static Alert alert;

        private Dictionary<eAlertID, string> alertMsgs;

        private Alert() 
        {
            // The collection initializer calls Add, so a repeated key would throw when the
            // instance is built.
            alertMsgs = new Dictionary<eAlertID, string>()
            {
                // licensing
                {eAlertID.LICENSE_TRIAL_EXPIRED,            "Trial license expired, you need to purchase a license to continue to use DORLARIO"},
                {eAlertID.LICENSE_KO,                       "A valid license could not be found, please buy a full license or contact support"},
                {eAlertID.LICENSE_HDW_ID_KO,                "Your Hardware ID doesn't match the license hardware ID"},
                {eAlertID.SURFACE_BODY_FOLDER_NOT_FOUND,    "Surface Body Folder not found"},
                {eAlertID.ORTHO_FOLDER_NOT_SELECTED,        "Please select an Orthoimage Folder first"},
                {eAlertID.INVALID_COORDINATE_FILE,     "Unsupported orthoimage file format"},
                {eAlertID.ORTHO_NOT_CREATED,                "Orthoimage cannot be created"},
                {eAlertID.ORTHO_FOLDER_NOT_CREATED,         "Ortho Folder cannot be created"},
                {eAlertID.SAVE_SETTINGS_CHANGES,            "Settings were saved sucessfully"},
                {eAlertID.SELECT_A_DECAL,                   "Please select a decal"},
                {eAlertID.CORRUPTED_REGISTRY,               "Corrupted registry, default setting( s ) value loaded"},
                {eAlertID.TOO_MANY_TILES,                   "Large data set detected, SolidWorks may slow dow or crash: "},
                {eAlertID.INCOMPATIBLE_SLDWKS_VERSION,      "Current SolidWorks version is below 2013 SP05, you may experience malfunction and crash"},
                { eAlertID.PARSE_FILE_ERROR,                "Couldn't parse given file, contact support or read manual for more information about supported file formats"},
                { eAlertID.FILE_FORMAT_ERROR,               "File data may be corrupted, contact support or read manual for more information about supported file formats"},

            };

        }

        /// <summary>
        /// Each call replaces the shared instance, so earlier references keep the old application
        /// handle while Instance returns the newest one.
        /// </summary>
        public static Alert Create(ISldWorks iSwApp)
        {
            alert = new Alert();
            alert.iSwApp = iSwApp;

            return alert;
        }

        /// <summary>
        /// Returns null until Create has been called.
        /// </summary>
        public static Alert Instance()
        {
            return alert;
        }

        /// <summary>
        /// Returns the button code that SendMsgToUser2 reports. The TOO_MANY_TILES text ends with a
        /// colon and space so a suffix reads on: Show(TOO_MANY_TILES, "120") yields "[DORLARIO]
        /// Large data set detected, ... crash: 120".
        /// </summary>
        public int Show(eAlertID alertID, string suffix = "", swMessageBoxBtn_e mode = swMessageBoxBtn_e.swMbOk)
        {
            // A null iSwApp fails here if Create was never called.
            return iSwApp.SendMsgToUser2(prefix + alertMsgs[alertID] + suffix, (int)swMessageBoxIcon_e.swMbWarning, (int)mode);
        }


    }
}
