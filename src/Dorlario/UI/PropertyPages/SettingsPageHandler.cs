using Ixvovia.Control;
using Ixvovia.PropertyPage;

namespace Dorlario.UI.PropertyPages
{
    /// <summary>
    /// Handler of the settings page: Save copies the page's values into the settings and writes
    /// them, Browse picks a licence file, and the tile slider and number box follow each other.
    /// Closing the page keeps nothing that was not saved.
    /// </summary>
    public class SettingsPageHandler : APropertyPageHandler
    {
        private UserInterface ui;

        public SettingsPageHandler(UserInterface ui)
        {
            this.ui = ui;
        }

        public override void OnButtonPress(int Id)
        {
            string label = ControlManager.Instance.GetLabel(Id);
            SettingsPage page = ui.SettingsPage;

            if (label == "SaveButton")
            {
                AppSettings settings = ui.AppSettings;
                settings.LicensePath = page.LicensePath;
                settings.CurrentLanguage = page.SelectedLanguage;
                settings.TileSelectionRadius = page.TileSelectionRadius;
                settings.IsComponentsChecked = page.IsComponentsChecked;
                settings.IsSketchGeometryChecked = page.IsSketchGeometryChecked;
                settings.Save();
                ui.Alert.Show(Alert.eAlertID.SAVE_SETTINGS_CHANGES);
            }
            else if (label == "BrowseLicenseButton")
            {
                FileDialog fd = new FileDialog(page.LicensePath);
                fd.AddExtension("*.*", "*.*");
                if (fd.Show())
                {
                    page.LicensePath = fd.GetFileInfos()[0][FileDialog.eFileInfo.PATH];
                }
            }
        }

        public override void OnSliderPositionChanged(int Id, double Value)
        {
            ui.SettingsPage.TileSelectionRadius = Value;
        }

        public override void OnNumberboxChanged(int Id, double Value)
        {
            // The number box is the value kept; the slider shows its whole part.
            if (ControlManager.Instance.GetLabel(Id) == "TileNumberbox")
            {
                ui.SettingsPage.TileBox.Slider.Position = (int)Value;
            }
        }

        public override void OnClose(int Reason)
        {
            // Unsaved edits are dropped: the page shows the saved settings again next time.
            ui.SettingsPage.UpdateControls();
        }
    }
}
