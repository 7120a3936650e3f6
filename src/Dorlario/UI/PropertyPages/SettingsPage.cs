using System.ComponentModel;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using Ixvovia.PropertyPage;
using Ixvovia.Control;
using Ixvovia.Language;
using System.Media;
using System.IO;

namespace Dorlario.UI.PropertyPages
{
    /// <summary>
    /// Ties this page to LicenseStateStore so the static constructor's validation uses that
    /// provider.
    /// </summary>
    [LicenseProvider(typeof(Licensing.LicenseStateStore))]
    public class SettingsPage : APropertyPage
    {
        #region Private members

        /// <summary>
        /// These fields stay null until AddControls runs, so UpdateControls and every property
        /// below must only be used after it.
        /// </summary>
        private SettingsPageLanguageGroupBox languageBox = null;
        private SettingsPageLicenseGroupBox licenseBox = null;
        private SettingsPageTileGroupBox tileBox = null;
        private SettingsPageDisplayGroupBox displayBox = null;
        private PropertyManagerPageButton saveButton = null;

        #endregion

        /// <summary>
        /// Runs once before the first instance or static use; if LicenseManager.Validate throws a
        /// LicenseException, it surfaces as a TypeInitializationException and the type stays
        /// unusable for the rest of the process.
        /// </summary>
        static SettingsPage()
        {
            LicenseManager.Validate(typeof(SettingsPage));
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ui"></param>
        public SettingsPage(UserInterface ui)
            : base(ui)
        {
            // Called before the handler is created, so every new page starts from a fresh helper
            // state.
            Helpers.Reset();

            // Create pages event handler and attach it to property manager page
            handler = new SettingsPageHandler(ui);
        }

        /// <summary>
        /// Add controls in UI page
        /// </summary>
        public override void AddControls()
        {
            string label = "License";
            // Group boxes are created in display order: license, language, tile, display, then the
            // save button.
            licenseBox = new SettingsPageLicenseGroupBox(this, Globalize.Resources.GetString("0040"), label);
            // Each group's ID comes from its label plus "Group", so the four labels must stay
            // distinct or two groups would request the same key.
            int id = ControlManager.Instance.CreateID(label + "Group"); 
            licenseBox.Create(id);
            licenseBox.AddControls();

            label = "Language";
            languageBox = new SettingsPageLanguageGroupBox(this, Globalize.Resources.GetString("0038"), label);
            id = ControlManager.Instance.CreateID(label + "Group"); 
            languageBox.Create(id);
            languageBox.AddControls();

            label = "Tile";
            tileBox = new SettingsPageTileGroupBox(this, Globalize.Resources.GetString("0044"), label);
            id = ControlManager.Instance.CreateID(label + "Group"); 
            tileBox.Create(id);
            tileBox.AddControls();

            label = "Display";
            displayBox = new SettingsPageDisplayGroupBox(this, Globalize.Resources.GetString("0045"), label);
            id = ControlManager.Instance.CreateID(label + "Group");
            displayBox.Create(id);
            displayBox.AddControls();

            // Now Save PD page button
            id = ControlManager.Instance.CreateID("SaveButton");
            saveButton = (PropertyManagerPageButton)AddControl(id, Globalize.Resources.GetString("0039"), Globalize.Resources.GetString("0037"), swPropertyManagerPageControlType_e.swControlType_Button, swPropertyManagerPageControlLeftAlign_e.swControlAlign_LeftEdge, 
                swAddControlOptions_e.swControlOptions_Visible | swAddControlOptions_e.swControlOptions_Enabled);
            // Positions the save button by its control handle; the numbers are passed through as
            // given.
            SetControlPosition((IPropertyManagerPageControl)saveButton, 50, -1, 25);
        }

        /// <summary>
        /// Fill controls in UI page
        /// </summary>
        public override void UpdateControls()
        {
            // Set default values in combobox
            languageBox.SelectedLanguage = ui.AppSettings.CurrentLanguage;
            // Set default license path in textbox
            licenseBox.LicensePath = ui.AppSettings.LicensePath;
            // Set default selection tile radius in slider and numberbox
            tileBox.Slider.Position = (int)ui.AppSettings.TileSelectionRadius;
            // The slider takes an int, so it gets the truncated radius (2.7 shows as 2) while the
            // numberbox keeps the exact value; TileSelectionRadius reads the numberbox, so saving
            // keeps the fraction.
            tileBox.Numberbox.Value = ui.AppSettings.TileSelectionRadius;
            // Set default option components- and/or sketchgeometry-checkbox "Checked" state
            displayBox.ComponentsCheckbox.Checked = ui.AppSettings.IsComponentsChecked;
            displayBox.SketchGeometryCheckbox.Checked = ui.AppSettings.IsSketchGeometryChecked;
        }

        public SettingsPageTileGroupBox TileBox
        {
            get { return tileBox; }
        }

        /// <summary>
        /// Selected language in the language combobox in PD
        /// </summary>
        public string SelectedLanguage
        {
            // Read-only here; the language is written only through UpdateControls from the app
            // settings.
            get { return languageBox.SelectedLanguage; }
        }

        /// <summary>
        /// License path in the license textbox in PD
        /// </summary>
        public string LicensePath
        {
            get { return licenseBox.LicensePath; }
            set { licenseBox.LicensePath = value; }
        }

        /// <summary>
        /// Radius of the sphere around the mouse pointer
        /// </summary>
        public double TileSelectionRadius
        {
            get { return tileBox.Numberbox.Value; }
            set { tileBox.Numberbox.Value = value; }
        }

        /// <summary>
        /// Components checkbox check state
        /// </summary>
        public bool IsComponentsChecked
        {
            get { return displayBox.ComponentsCheckbox.Checked; }
            set { displayBox.ComponentsCheckbox.Checked = value; }
        }

        /// <summary>
        /// SketchGeometry checkbox check state
        /// </summary>
        public bool IsSketchGeometryChecked
        {
            get { return displayBox.SketchGeometryCheckbox.Checked; }
            set { displayBox.SketchGeometryCheckbox.Checked = value; }
        }
    }
}
