/*
 * Builds and runs the user interface of a SolidWorks add-in. The constructor first checks the host
 * version and loads settings, the license and the language. It then registers a toolbar group, a
 * menu group and a part-document command tab, and creates two property pages. Each command passes
 * its number to ControlDispatcher, which routes it to one handler. Handlers act on the active
 * document: AddOrtho imports coordinate files through the parser dispatcher and creator and groups
 * the results into feature-tree folders, RemoveOrthoFolder deletes such folders with their
 * contents, and the decal handlers change transparency, lighting or mask. RemoveCommandMgr and
 * RemoveTaskPanels undo the setup.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Ixvovia;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using Dorlario.Ortho;
using Dorlario.UI.PropertyPages;

namespace Dorlario.UI
{
    /// <summary>
    /// Holds the handles obtained from SolidWorks and every UI object it creates. The creator, the
    /// parser dispatcher and both property pages receive this instance and reach shared state
    /// through its properties.
    /// </summary>
    public class UserInterface
    {
        #region Private fields

        /// <summary>
        /// Serves as the title and tooltip of both command groups and as the name of the part
        /// command tab.
        /// </summary>
        private const string APP_NAME = "Dorlario";

        /// <summary>
        /// Lowest accepted host version: revision 2013 with service pack 5. CheckSolidWorksVersion
        /// compares against this pair.
        /// </summary>
        private const int MIN_SLDWKS_VER = 2013;
        private const int MIN_SLDWKS_SP = 5;

        private Ixvovia.Control.Alert alert;
        private Ixvovia.Control.ProgressBar progressBar;

        private Dorlario.Ortho.Creator creator;
        private Dorlario.UI.PropertyPages.ImagePropertiesPage imagePropertiesPage;
        private Dorlario.UI.PropertyPages.SettingsPage settingsPage;
        private AppSettings appSettings;

        /// <summary>
        /// Name prefixes for the body folder and for the outer folder that AddOrtho creates;
        /// GetCurrentTimestamp supplies the text appended to each.
        /// </summary>
        private const string BODY_FOLDER_PREFIX = "Body-";
        private const string FTR_FOLDER_PREFIX = "Orthoimages-";
        /// <summary>
        /// Detects the file type and parses coordinate files for AddOrtho.
        /// </summary>
        private Dorlario.Ortho.ParserDispatcher orthoManager;

        private SolidWorks.Interop.sldworks.ISldWorks iSwApp;
        /// <summary>
        /// Writes the embedded icon bitmaps out as files for the main command group; kept as a
        /// field so RemoveCommandMgr can dispose it.
        /// </summary>
        private SolidWorksTools.File.BitmapHandler iBmp;
        private SolidWorks.Interop.sldworks.ICommandManager iCmdMgr;
        private int addinID;
        private int isAddinEnabled;

        private string projectName;

        #endregion

        #region Constructor

        /// <summary>
        /// The order of steps matters here, because each later step reads something that an earlier
        /// step set.
        /// </summary>
        public UserInterface(SolidWorks.Interop.sldworks.ISldWorks iSwApp, int addinID, string projectName)
        {
            this.iSwApp = iSwApp;
            this.addinID = addinID;
            this.projectName = projectName;

            // Created before the version check, which shows its alert through Alert.Instance().
            this.alert = Ixvovia.Control.Alert.Create(iSwApp);

            // A failed check only shows an alert; construction continues either way.
            CheckSolidWorksVersion();

            this.progressBar = new Ixvovia.Control.ProgressBar(iSwApp);

            this.creator = new Dorlario.Ortho.Creator(iSwApp, this);
            this.orthoManager = new ParserDispatcher(iSwApp, this);

            // Settings are loaded before the license load, because that call reads the license
            // path through the AppSettings property, which returns this field.
            this.appSettings = new AppSettings();
            this.appSettings.LoadAndCheckIntegrity();

            Ixvovia.License.License.AsyncLoad(this, this.AppSettings.LicensePath);

            // The language is set before AddCommandMgr and AddTaskPanels, since both take their
            // titles from Resources.GetString.
            Ixvovia.Language.Globalize.GlobalizeApp(appSettings.CurrentLanguage);

            // The command manager must be obtained before AddCommandMgr, which uses it throughout.
            this.iCmdMgr = this.iSwApp.GetCommandManager(this.addinID);
            this.AddCommandMgr(this.projectName);

            this.AddTaskPanels();
        }

        #endregion

        /// <summary>
        /// Reads the host build numbers and shows an incompatibility alert when the revision and
        /// service pack are below the minimum pair. It does not stop the add-in.
        /// </summary>
        public void CheckSolidWorksVersion() {
            string revNumber, buildNumber, customBuildNumber;
            iSwApp.GetBuildNumbers2(out revNumber, out buildNumber, out customBuildNumber);

            // The revision text is split at its first underscore: the part before gives the major
            // version and the part after gives the service pack. The first run of digits in each
            // part is then parsed.
            int spIndex = revNumber.IndexOf("_");
            string revision = revNumber.Substring(0, spIndex);
            string servicePack = revNumber.Substring(spIndex + 1, revNumber.Length - spIndex - 1);

            int revVersion;
            bool parsed = int.TryParse(Regex.Match(revision, @"\d+").Value, out revVersion);

            int serviceVersion;
            parsed |= int.TryParse(Regex.Match(servicePack, @"\d+").Value, out serviceVersion);

            bool sldwksOk = false;
            if (parsed) {
                // Example: revision 2013 with service pack 4 is rejected because 4 < 5, while
                // revision 2014 with any service pack is accepted.
                if (revVersion > MIN_SLDWKS_VER
                    || (revVersion == MIN_SLDWKS_VER && serviceVersion >= MIN_SLDWKS_SP)) {
                    sldwksOk = true;
                }
            }

            if (!sldwksOk) {
                Ixvovia.Control.Alert.Instance().Show(Ixvovia.Control.Alert.eAlertID.INCOMPATIBLE_SLDWKS_VERSION, "", swMessageBoxBtn_e.swMbOk);
            }
        }

        /// <summary>
        /// Declares the commands, decides whether stored toolbar layouts are still valid, creates
        /// the toolbar and menu groups with their icons, activates them, and builds the part
        /// command tab from the resulting command IDs.
        /// </summary>
        private void AddCommandMgr(string projectName)
        {
            // Keys equal the command IDs. The seventh argument is the callback string that passes
            // a number to ControlDispatcher, and that number is not always the key: key 5 sends 3
            // and key 9 sends 8. The key 4 entry is also looked up later to place the tab
            // separator.
            Dictionary<int, Ixvovia.Control.ControlProperties> controls = new Dictionary<int, Ixvovia.Control.ControlProperties>();
            controls.Add(2, new Ixvovia.Control.ControlProperties(2, Ixvovia.Language.Globalize.Resources.GetString("0000"), Ixvovia.Language.Globalize.Resources.GetString("0001"), Ixvovia.Language.Globalize.Resources.GetString("0002"), -1, 0, "ControlDispatcher( 0 )", "EnableControl", 2));
            controls.Add(3, new Ixvovia.Control.ControlProperties(3, Ixvovia.Language.Globalize.Resources.GetString("0003"), Ixvovia.Language.Globalize.Resources.GetString("0004"), Ixvovia.Language.Globalize.Resources.GetString("0005"), -1, 1, "ControlDispatcher( 1 )", "EnableControl", 2));
            controls.Add(4, new Ixvovia.Control.ControlProperties(4, Ixvovia.Language.Globalize.Resources.GetString("0006"), Ixvovia.Language.Globalize.Resources.GetString("0007"), Ixvovia.Language.Globalize.Resources.GetString("0008"), -1, 2, "ControlDispatcher( 2 )", "EnableControl", 2));
            controls.Add(5, new Ixvovia.Control.ControlProperties(5, Ixvovia.Language.Globalize.Resources.GetString("0009"), Ixvovia.Language.Globalize.Resources.GetString("0010"), Ixvovia.Language.Globalize.Resources.GetString("0011"), -1, 4, "ControlDispatcher( 3 )", "EnableControl", 2));
            controls.Add(7, new Ixvovia.Control.ControlProperties(7, Ixvovia.Language.Globalize.Resources.GetString("0025"), Ixvovia.Language.Globalize.Resources.GetString("0025"), Ixvovia.Language.Globalize.Resources.GetString("0025"), -1, 3, "ControlDispatcher( 4 )", "", 1));
            controls.Add(6, new Ixvovia.Control.ControlProperties(6, Ixvovia.Language.Globalize.Resources.GetString("0015"), Ixvovia.Language.Globalize.Resources.GetString("0016"), Ixvovia.Language.Globalize.Resources.GetString("0017"), -1, 6, "ControlDispatcher( 6 )", "EnableControl", 2));
            controls.Add(8, new Ixvovia.Control.ControlProperties(8, Ixvovia.Language.Globalize.Resources.GetString("0043"), Ixvovia.Language.Globalize.Resources.GetString("0043"), Ixvovia.Language.Globalize.Resources.GetString("0043"), -1, 7, "ControlDispatcher( 7 )", "", 2));
            controls.Add(9, new Ixvovia.Control.ControlProperties(9, Ixvovia.Language.Globalize.Resources.GetString("0012"), Ixvovia.Language.Globalize.Resources.GetString("0013"), Ixvovia.Language.Globalize.Resources.GetString("0014"), -1, 5, "ControlDispatcher( 8 )", "EnableControl", 2));

            List<Ixvovia.Control.ControlProperties> proList = controls.Select(d => d.Value).ToList();

            bool ignorePrevious = false;
            // All defined IDs, toolbar and menu alike, form the set that the registry contents are
            // checked against.
            int[] cmdIDsDefined = proList.Select(x => x.ID).ToArray();
            object storedIDs;
            object storedMenuIDs;
            // Stored IDs of both groups from the registry are compared with the IDs defined here;
            // when they differ, the groups are recreated so the toolbar and menu show the current
            // command set.
            bool getDataResult = iCmdMgr.GetGroupDataFromRegistry(1, out storedMenuIDs);
            getDataResult |= iCmdMgr.GetGroupDataFromRegistry(0, out storedIDs);
            // When neither group has registry data, ignorePrevious stays false.
            if (getDataResult) {
                if (!CompareIDs(((int[])storedIDs ?? new int[0]).Concat((int[])storedMenuIDs ?? new int[0]).ToArray(), cmdIDsDefined)) {
                    ignorePrevious = true;
                }
            }

            // Group IDs 0 and 1 are the same IDs read from the registry above and removed in
            // RemoveCommandMgr. The main group carries the toolbar and group 1 carries the menu.
            int cmdGrpId = 0;
            SolidWorks.Interop.sldworks.ICommandGroup mainCmdGroup = iCmdMgr.CreateCommandGroup2(0, APP_NAME, APP_NAME, "", -1, ignorePrevious, ref cmdGrpId);
            SolidWorks.Interop.sldworks.ICommandGroup propCmdGroup = iCmdMgr.CreateCommandGroup2(1, APP_NAME, APP_NAME, "", -1, ignorePrevious, ref cmdGrpId);

            iBmp = new SolidWorksTools.File.BitmapHandler();

            // Icon resources are looked up as projectName plus a fixed suffix, so projectName has
            // to match the assembly's resource names for the files to be created.
            System.Reflection.Assembly thisAssembly = System.Reflection.Assembly.GetAssembly(this.GetType());
            string mainLargeIcon = iBmp.CreateFileFromResourceBitmap(projectName + ".Icons.LargeIconList.bmp", thisAssembly);
            string mainSmallIcon = iBmp.CreateFileFromResourceBitmap(projectName + ".Icons.SmallIconList.bmp", thisAssembly);
            string mainMainIconSmall = iBmp.CreateFileFromResourceBitmap(projectName + ".Icons.SmallMainIcon.bmp", thisAssembly);
            string mainMainIconLarge = iBmp.CreateFileFromResourceBitmap(projectName + ".Icons.LargeMainIcon.bmp", thisAssembly);

            mainCmdGroup.LargeIconList = mainLargeIcon;
            mainCmdGroup.SmallIconList = mainSmallIcon;
            mainCmdGroup.SmallMainIcon = mainMainIconSmall;
            mainCmdGroup.LargeMainIcon = mainMainIconLarge;

            // Toolbar items go into the main group and menu items into group 1. The returned index
            // is kept so the command ID can be looked up after activation.
            foreach (Ixvovia.Control.ControlProperties pro in proList) {
                if (pro.Option == (int)swCommandItemType_e.swToolbarItem) {
                    pro.Index = mainCmdGroup.AddCommandItem2(pro.Title, pro.Position, pro.Hint, pro.Tooltip, pro.IconID, pro.CallbackID, pro.EnableCallback, pro.ID, pro.Option);
                }
            }

            foreach (Ixvovia.Control.ControlProperties pro in proList) {
                if (pro.Option == (int)swCommandItemType_e.swMenuItem) {
                    // Menu items are added with an empty enable callback, whatever their
                    // EnableCallback holds.
                    pro.Index = propCmdGroup.AddCommandItem2(pro.Title, pro.Position, pro.Hint, pro.Tooltip, pro.IconID, pro.CallbackID, "", pro.ID, pro.Option);
                }
            }

            // Both groups are shown only in part documents.
            mainCmdGroup.ShowInDocumentType = (int)swDocTemplateTypes_e.swDocTemplateTypePART;
            mainCmdGroup.HasToolbar = true;
            mainCmdGroup.HasMenu = false;
            mainCmdGroup.Activate();

            propCmdGroup.ShowInDocumentType = (int)swDocTemplateTypes_e.swDocTemplateTypePART;
            propCmdGroup.HasToolbar = false;
            propCmdGroup.HasMenu = true;
            propCmdGroup.Activate();

            // Command IDs are read only after both groups are activated, and they are then fed to
            // the command tab.
            foreach (Ixvovia.Control.ControlProperties pro in proList) {
                if (pro.Option == (int)swCommandItemType_e.swMenuItem) {
                    pro.CmdID = propCmdGroup.get_CommandID(pro.Index);
                }
                else if (pro.Option == (int)swCommandItemType_e.swToolbarItem) {
                    pro.CmdID = mainCmdGroup.get_CommandID(pro.Index);
                }
            }

            {
                // The tab belongs to part documents, matching the document type of the groups.
                int cmdTabId = (int)swDocumentTypes_e.swDocPART;
                SolidWorks.Interop.sldworks.CommandTab cmdTab = iCmdMgr.GetCommandTab(cmdTabId, APP_NAME);

                if (cmdTab != null & !getDataResult | ignorePrevious) {
                    iCmdMgr.RemoveCommandTab(cmdTab);
                    cmdTab = null;
                }

                // A tab is built only when none exists or the old one was just removed.
                if (cmdTab == null) {
                    // Every control, toolbar or menu, becomes a tab button. The style array must
                    // hold one entry per command ID, and every entry is set to horizontal text.
                    int[] cmdTabIDs = proList.Select(x => x.CmdID).ToArray();
                    cmdTab = iCmdMgr.AddCommandTab(cmdTabId, APP_NAME);
                    SolidWorks.Interop.sldworks.CommandTabBox cmdBox = cmdTab.AddCommandTabBox();
                    int[] cmdTabBoxIDs = new int[proList.Count];

                    for (int i = 0; i < cmdTabBoxIDs.Length; i++) {
                        cmdTabBoxIDs[i] = (int)swCommandTabButtonTextDisplayStyle_e.swCommandTabButton_TextHorizontal;
                    }

                    cmdBox.AddCommands(cmdTabIDs, cmdTabBoxIDs);

                    // The separator is placed at the command of the key 4 entry, which dispatches
                    // 2 and so opens the image properties page.
                    cmdTab.AddSeparator(cmdBox, controls[4].CmdID);
                }
            }
        }

        /// <summary>
        /// Receives the number from a command's callback string. int.Parse throws on text that is
        /// not an integer, and numbers without a case, such as 5, do nothing.
        /// </summary>
        public void ControlDispatcher(string data)
        {
            int intData = int.Parse(data);
            switch (intData) {
                case 0:
                    AddOrtho();
                    break;
                case 1:
                    RemoveOrthoFolder();
                    break;
                case 2:
                    ShowImagePropertiesPage();
                    break;
                case 3:
                    ShowHideDecals();
                    break;
                case 4:
                    ShowAboutPopup();
                    break;
                case 6:
                    InvertBackgroundColor();
                    break;
                case 7:
                    ShowSettingsPage();
                    break;
                case 8:
                    ShowCamInsertionPage();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Requires AddCommandMgr to have run, since iBmp is set there. It removes groups 1 and 0,
        /// the IDs created there.
        /// </summary>
        public void RemoveCommandMgr()
        {
            iBmp.Dispose();
            iCmdMgr.RemoveCommandGroup(1);
            iCmdMgr.RemoveCommandGroup(0);
        }

        /// <summary>
        /// Compares two ID lists as multisets by sorting copies and then checking element by
        /// element, so order is ignored but counts matter. Stored {3,2} against defined {2,3} gives
        /// true, while {2,2,3} against {2,3} gives false on length.
        /// </summary>
        private bool CompareIDs(int[] storedIDs, int[] addinIDs)
        {
            List<int> storedList = new List<int>(storedIDs);
            List<int> addinList = new List<int>(addinIDs);

            addinList.Sort();
            storedList.Sort();

            if (addinList.Count != storedList.Count) {
                return false;
            }
            else {
                for (int i = 0; i < addinList.Count; i++) {
                    if (addinList[i] != storedList[i]) {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Creates both pages with localized titles. Only the settings page is refreshed here; the
        /// image page just gets its controls. Always returns true.
        /// </summary>
        public bool AddTaskPanels()
        {
            this.imagePropertiesPage = new ImagePropertiesPage(this);
            this.imagePropertiesPage.Create(Ixvovia.Language.Globalize.Resources.GetString("0021"));
            this.imagePropertiesPage.AddControls();

            this.settingsPage = new SettingsPage(this);
            this.settingsPage.Create(Ixvovia.Language.Globalize.Resources.GetString("0043"));
            this.settingsPage.AddControls();
            this.settingsPage.UpdateControls();

            return true;
        }

        /// <summary>
        /// Calls UpdateControls before every Show, not only once at creation in AddTaskPanels.
        /// </summary>
        public void ShowSettingsPage()
        {
            this.settingsPage.UpdateControls();
            this.settingsPage.Show();
        }

        /// <summary>
        /// Inserts a camera into the active document, sets it to the direction-lock type with its
        /// target chosen by selection, selects the feature named Camera1 among cameras and redraws.
        /// It needs an active document, because a null ActiveDoc fails at the Extension access.
        /// </summary>
        public void ShowCamInsertionPage()
        {
            ModelDoc2 swModel = null;
            ModelDocExtension swModelDocExt = null;
            Camera swCamera = null;

            swModel = (ModelDoc2)iSwApp.ActiveDoc;
            swModelDocExt = swModel.Extension;

            swCamera = (Camera)swModelDocExt.InsertCamera();
            swCamera.Type = (int)swCameraType_e.swCameraType_DirectionLock;
            swCamera.TargetPointBySelection = true;
            swCamera.PositionType = 1;

            swModelDocExt.SelectByID2("Camera1", "CAMERAS", 0, 0, 0, false, 0, null, (int)swSelectOption_e.swSelectOptionDefault);
            swModel.SetUserPreferenceToggle(314, true); //must be set to true after insertion of camera or result in not visible features in 3D view
            swModel.GraphicsRedraw2();
        }

        /// <summary>
        /// Requires AddTaskPanels to have run, and RemoveTaskPanels must not have cleared the page
        /// since.
        /// </summary>
        public void ShowImagePropertiesPage()
        {
            this.imagePropertiesPage.Show();
        }

        /// <summary>
        /// Only drops the references to both pages. ShowSettingsPage and ShowImagePropertiesPage
        /// need AddTaskPanels to run again before they can be used. Always returns true.
        /// </summary>
        public bool RemoveTaskPanels()
        {
            this.imagePropertiesPage = null;
            this.settingsPage = null;
            return true;
        }

        /// <summary>
        /// Lets the user pick coordinate files. For each file it builds an image and a folder named
        /// after the file. When every file succeeds, it wraps those folders in one outer folder,
        /// groups the surface bodies and zooms to fit.
        /// </summary>
        public void AddOrtho()
        {
            Ixvovia.Control.FileDialog fd = new Ixvovia.Control.FileDialog(Ixvovia.Language.Globalize.Resources.GetString("0018"));
            fd.AddExtension(Ixvovia.Language.Globalize.Resources.GetString("0019"), "*.txt");
            fd.AddExtension(Ixvovia.Language.Globalize.Resources.GetString("0020"), "*.lse");
            bool fileChosen = fd.Show();

            if (!fileChosen) {
                return;
            }

            ModelDoc2 swModel = (ModelDoc2)iSwApp.ActiveDoc;

            List<Dictionary<Ixvovia.Control.FileDialog.eFileInfo, string>> allFilesInfo = fd.GetFileInfos();

            // count tracks the files that produced an image with a folder; the outer folder is
            // built only if it matches the number of chosen files.
            int count = 0;
            int typeFolder = (int)swFeatureTreeFolderType_e.swFeatureTreeFolder_Containing;
            List<string> treeFolderNames = new List<string>();

            foreach (Dictionary<Ixvovia.Control.FileDialog.eFileInfo, string> info in allFilesInfo) {
                // Type detection and parsing happen per file, and a null Infos means the file
                // could not be read as coordinates.
                Dorlario.Ortho.eOrthoType orthoType = orthoManager.GetOrthoType(info);

                Dorlario.Ortho.Infos infos = orthoManager.GetOrthoInfos(orthoType, info);
                string pureName = info[Ixvovia.Control.FileDialog.eFileInfo.NAME];
                if (infos == null) {
                    Alert.Show(Ixvovia.Control.Alert.eAlertID.INVALID_COORDINATE_FILE, " : " + pureName, swMessageBoxBtn_e.swMbOk);
                }
                else {
                    ProgressBar.Reset();
                    // The progress range is the tile count plus one; the extra step is advanced
                    // once the folder for the file exists.
                    ProgressBar.Start("Loading orthoimages", 0, infos.Tiles.Count + 1);

                    Dorlario.Ortho.Image image = creator.Create(infos);
                    if (image != null) {
                        // The new image is selected before its folder is created with the
                        // containing folder type.
                        image.Select();

                        // The folder name is the file name, a dash and the timestamp from
                        // GetCurrentTimestamp.
                        string folderName = pureName + "-" + GetCurrentTimestamp();

                        Feature feature = TreeFolder.AddFolder(iSwApp, folderName, typeFolder, true);
                        if (feature == null) {
                            Alert.Show(Ixvovia.Control.Alert.eAlertID.ORTHO_FOLDER_NOT_CREATED, " : " + folderName, swMessageBoxBtn_e.swMbOk);
                            ProgressBar.Stop();
                            // A folder failure ends the whole loop. Later files are left
                            // unprocessed and count stays short, so the outer folder is skipped as
                            // well.
                            break;
                        }
                        treeFolderNames.Add(folderName);
                        ProgressBar.Update();
                        count++;
                    }
                    else {
                        Alert.Show(Ixvovia.Control.Alert.eAlertID.INVALID_COORDINATE_FILE, " : " + pureName, swMessageBoxBtn_e.swMbOk);
                    }
                    ProgressBar.Stop();
                }
            }

            // Example: three files with the second one invalid give count 2, so the per-file
            // folders stay ungrouped. When no files are returned, count is 0 and this block still
            // runs.
            if (count == allFilesInfo.Count) {
                swModel.ClearSelection2(true);
                // All per-file folders are selected so that the outer folder created next is made
                // around them.
                TreeFolder.Select(iSwApp, treeFolderNames);
                string orthoFolderName = FTR_FOLDER_PREFIX + GetCurrentTimestamp();
                Feature feature = TreeFolder.AddFolder(iSwApp, orthoFolderName, typeFolder, true);
                if (feature == null) {
                    Alert.Show(Ixvovia.Control.Alert.eAlertID.ORTHO_FOLDER_NOT_CREATED, " : " + orthoFolderName, swMessageBoxBtn_e.swMbOk);
                    return;
                }
                // Body grouping is skipped for one specific project name.
                if (projectName != "Tomo_2013") {
                    OrganizeSolidBodies(BODY_FOLDER_PREFIX + GetCurrentTimestamp());
                }
                swModel.ViewZoomtofit2();
            }
        }

        /// <summary>
        /// Moves every body of the single surface body folder into a new sub-weld folder with the
        /// given name. It returns that feature, or null on failure.
        /// </summary>
        private Feature OrganizeSolidBodies(string folderName)
        {
            ModelDoc2 swModel = (ModelDoc2)iSwApp.ActiveDoc;
            IFeatureManager swFm = swModel.FeatureManager;
            List<Feature> surfaceBodyFolderList = TreeFolder.GetFeatureByType(iSwApp, "SurfaceBodyFolder");
            // Exactly one surface body folder must exist; zero or several show an alert and return
            // null.
            if (surfaceBodyFolderList.Count != 1) {
                Alert.Show(Ixvovia.Control.Alert.eAlertID.SURFACE_BODY_FOLDER_NOT_FOUND, "", swMessageBoxBtn_e.swMbOk);
                return null;
            }
            Feature surfaceBodyFolderFeature = surfaceBodyFolderList.First();
            BodyFolder surfaceBodyFolder = (BodyFolder)surfaceBodyFolderFeature.GetSpecificFeature2();
            surfaceBodyFolder.GetBodyCount();

            object[] bodies = surfaceBodyFolder.GetBodies();
            var selMgr = swModel.SelectionManager;
            SelectData selData = selMgr.CreateSelectData();
            // Each body is added to the selection with the append flag set to true, and
            // InsertSubWeldFolder then creates the folder while they are selected.
            foreach (Body2 body in bodies) {
                body.Select2(true, selData);
            }

            try {
                Feature subWeldFolderFeature = swFm.InsertSubWeldFolder();
                if (subWeldFolderFeature != null) {
                    subWeldFolderFeature.Name = folderName;
                }

                return subWeldFolderFeature;
            }
            catch (SEHException) {
                return null;
            }

        }

        /// <summary>
        /// The format is hour, minute and second, a dash, then day, month and two-digit year, so
        /// two calls within the same second give the same text.
        /// </summary>
        private string GetCurrentTimestamp()
        {
            return DateTime.Now.ToString("HHmmss-ddMMyy");
        }

        /// <summary>
        /// Returns 1 when a document is open and 0 otherwise.
        /// </summary>
        public int EnablePPage()
        {
            if (iSwApp.ActiveDoc != null)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Deletes each selected folder together with everything up to its matching end marker,
        /// nested folders included.
        /// </summary>
        public void RemoveOrthoFolder()
        {
            ModelDoc2 swModel = (ModelDoc2)iSwApp.ActiveDoc;

            List<Feature> features = TreeFolder.GetSelectedObject<Feature>(iSwApp);
            // When nothing is selected, an alert shows before any change is made.
            if (features.Count == 0) {
                Alert.Show(Ixvovia.Control.Alert.eAlertID.ORTHO_FOLDER_NOT_SELECTED, "", swMessageBoxBtn_e.swMbOk);
                return;
            }
            // The selection is cleared after the list is read, so the deletion acts only on the
            // folder contents gathered below.
            swModel.ClearSelection2(true);
         
            int selectedCount = 0;
            foreach (Feature selectedFeature in features) {
                // Selected items that are not folders are ignored.
                if (selectedFeature.GetTypeName2() != "FtrFolder") continue;

                Feature ftr = selectedFeature;
                int iFolderDepth = 0;

                // The walk goes forward through the tree from the folder. Each folder start adds
                // one to the depth and each end marker takes one away, and the walk stops at depth
                // 0. Example: Outer start is 1, Inner start is 2, its tiles, Inner end is 1, Outer
                // end is 0, then stop.
                while (ftr != null) {
                    string featureName = ftr.Name;
                    string typeName = ftr.GetTypeName2();

                    if (typeName == "FtrFolder")
                    {
                        // End markers are recognized by EndTag in their name, and they are not
                        // selected themselves.
                        if (featureName.Contains("EndTag"))
                        {
                            iFolderDepth = iFolderDepth - 1;

                            if (iFolderDepth == 0)
                                break;
                        }
                        else
                        {
                            ftr.Select2(true, -1);
                            selectedCount++;

                            iFolderDepth = iFolderDepth + 1;
                        }
                    }
                    else
                    {
                        ftr.Select2(true, -1);
                        selectedCount++;
                    }

                    ftr = (Feature)ftr.GetNextFeature(); //will be null after last feature
                }
            }
            // Deletion runs once for everything gathered. If only non-folder items were selected,
            // the alert shows instead.
            if (selectedCount != 0) {
                swModel.EditDelete();
            }
            else {
                Alert.Show(Ixvovia.Control.Alert.eAlertID.ORTHO_FOLDER_NOT_SELECTED, "", swMessageBoxBtn_e.swMbOk);
            }
            return;
        }

        /// <summary>
        /// Applies the page values to the selected decals, or to every decal when none is selected,
        /// and then rebuilds the model once.
        /// </summary>
        public void UpdateImageProperties(sControlValues controlsValues)
        {
            ModelDoc2 swModel = (ModelDoc2)iSwApp.ActiveDoc;
            ModelDocExtension swModelDocExt = null;

            swModelDocExt = swModel.Extension;

            List<Decal> selDecals = Drawing.GetSelectedDecals(iSwApp);
            if (selDecals.Count == 0) {
                // With no decal selected, every decal of the model is used, fetched by 1-based
                // index up to the count.
                for (int i = 1; i <= swModel.Extension.GetDecalsCount(); i++) //get all decals
                {
                    Decal decal = swModel.Extension.GetDecal(i, "Default");
                    selDecals.Add(decal);
                }
            }

            foreach (Decal decal in selDecals) {
                RenderMaterial renderMat = (RenderMaterial)decal;

                // Percent values become fractions. A luminosity of 75 sets brightness, ambient,
                // emission and diffuse to 0.75, and a transparency of 40 sets 0.4.
                renderMat.Brightness = controlsValues.Luminosity / 100d;
                renderMat.Ambient = controlsValues.Luminosity / 100d;
                renderMat.Emission = controlsValues.Luminosity / 100d;
                renderMat.Diffuse = controlsValues.Luminosity / 100d;
                renderMat.Transparency = controlsValues.Transparency / 100d;
            }

            swModel.EditRebuild3();
        }

        /// <summary>
        /// Passes the remaining demo days from the license to the dialog and shows it modally.
        /// </summary>
        public void ShowAboutPopup()
        {
            AboutDialog dialog = new AboutDialog();
            dialog.Init(Ixvovia.License.License.DemoDaysRemaining);
            dialog.ShowDialog();
        }

        /// <summary>
        /// Toggles the visibility of the decal tiles around the selection points. Transparency 1
        /// hides a tile and 0 shows it.
        /// </summary>
        public void ShowHideDecals()
        {
            ModelDoc2 swModel = (ModelDoc2)iSwApp.ActiveDoc;
            ModelDocExtension swModelDocExt = null;
            swModelDocExt = swModel.Extension;

            SelectionMgr swSelMgr = (SelectionMgr)swModel.SelectionManager;

            List<Decal> selDecals = Drawing.GetSelectedDecals(iSwApp);

            int numSelObjects = swSelMgr.GetSelectedObjectCount2(-1);

            // Both a selection and at least one selected decal are needed.
            if (numSelObjects == 0 || selDecals.Count == 0) {
                Ixvovia.Control.Alert.Instance().Show(Ixvovia.Control.Alert.eAlertID.SELECT_A_DECAL, "", swMessageBoxBtn_e.swMbOk);
                return;
            }

            // For each selection point, the center of every selected decal is measured. The
            // nearest decal across all points becomes closestTile, and each decal whose center
            // lies within tileRadius on all three axes joins selectedTiles.
            double tileRadius = AppSettings.TileSelectionRadius;
            List<Decal> selectedTiles = new List<Decal>();
            Decal closestTile = null;
            double minDist = 99999;
            for (int i = 1; i <= numSelObjects; i++) {
                double[] impactedDecalCoord = swSelMgr.GetSelectionPoint2(i, -1);

                // Selections without a point, which come back as null, are skipped.
                if (impactedDecalCoord != null) {
                    double ix = impactedDecalCoord[0];
                    double iy = impactedDecalCoord[1];
                    double iz = impactedDecalCoord[2];

                    foreach (Decal decal in selDecals) {
                        double cx = 0; //to store result centerpoint
                        double cy = 0;
                        double cz = 0;

                        RenderMaterial renderMat = (RenderMaterial)decal;
                        renderMat.GetCenterPoint2(out cx, out cy, out cz);

                        // The radius test is done per axis, as a box around the point, while
                        // closeness uses straight-line distance. Point (0,0,0) and center (3,4,0)
                        // give d = 5, and they pass the box only if tileRadius exceeds 4.
                        double dx = Math.Abs(ix - cx);
                        double dy = Math.Abs(iy - cy);
                        double dz = Math.Abs(iz - cz);

                        double d = Math.Sqrt(Math.Pow(dx, 2) + Math.Pow(dy, 2) + Math.Pow(dz, 2));

                        if (d < minDist) {
                            closestTile = decal;
                            minDist = d;
                        }

                        if (dx < tileRadius && dy < tileRadius && dz < tileRadius) {
                            // A decal near several selection points is added more than once, which
                            // only repeats the same assignment later.
                            selectedTiles.Add(decal);
                        }
                    }
                }
            }
            if (closestTile != null) {
                // The closest tile decides the direction for all collected tiles: if its
                // transparency is exactly 1 they all become 0, otherwise they all become 1, so a
                // mixed group ends uniform.
                Boolean closestTileHidden = ((RenderMaterial)closestTile).Transparency == 1 ? true : false;
                foreach (Decal decal in selectedTiles) {
                    ((RenderMaterial)decal).Transparency = closestTileHidden ? 0 : 1;
                }
            }

            swModel.EditRebuild3();
        }

        /// <summary>
        /// Switches the MaskType of each selected decal between 0 and 3, and any value other than 0
        /// becomes 0. It requires a selected decal, and it refreshes the render materials in the
        /// scene graph instead of rebuilding.
        /// </summary>
        public void InvertBackgroundColor()
        {
            ModelDoc2 swModel = (ModelDoc2)iSwApp.ActiveDoc;
            ModelDocExtension swModelDocExt = null;
            swModelDocExt = swModel.Extension;

            List<Decal> selDecals = Drawing.GetSelectedDecals(iSwApp);
            if (selDecals.Count == 0) {
                Ixvovia.Control.Alert.Instance().Show(Ixvovia.Control.Alert.eAlertID.SELECT_A_DECAL, "", swMessageBoxBtn_e.swMbOk);
                return;
            }

            foreach (Decal decal in selDecals) {
                decal.MaskType = decal.MaskType == 0 ? 3 : 0;
            }

            swModelDocExt.UpdateRenderMaterialsInSceneGraph(true);
        }
        #region Properties

        /// <summary>
        /// The pages and settings are exposed to the classes that receive this instance;
        /// RemoveTaskPanels clears the two page fields behind these properties.
        /// </summary>
        public Dorlario.UI.PropertyPages.ImagePropertiesPage ImagePropertiesPage
        {
            get { return imagePropertiesPage; }
            set { imagePropertiesPage = value; }
        }

        public Dorlario.UI.PropertyPages.SettingsPage SettingsPage
        {
            get { return settingsPage; }
            set { settingsPage = value; }
        }

        public AppSettings AppSettings
        {
            get { return appSettings; }
            set { appSettings = value; }
        }

        public int IsAddinEnabled
        {
            get { return isAddinEnabled; }
            set { isAddinEnabled = value; }
        }

        public SolidWorks.Interop.sldworks.ISldWorks SwApp
        {
            get { return iSwApp; }
            set { iSwApp = value; }
        }

        public SolidWorks.Interop.sldworks.ICommandManager CommandManager
        {
            get { return iCmdMgr; }
            set { iCmdMgr = value; }
        }

        /// <summary>
        /// Alert and ProgressBar are read-only. AddOrtho and OrganizeSolidBodies use them through
        /// these getters.
        /// </summary>
        public Ixvovia.Control.Alert Alert
        {
            get { return alert; }
        }

        public Ixvovia.Control.ProgressBar ProgressBar
        {
            get { return progressBar; }
        }

        #endregion
    }
}
