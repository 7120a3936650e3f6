/*
 * Builds and fills the image property page. AddControls creates a luminosity group box and a
 * transparency group box, each with a slider and a number box, plus an apply button.
 * UpdateControls copies values from the render materials of the selected decals into those
 * controls as percentages. The properties read or write the number boxes directly, so AddControls
 * must run before them and before UpdateControls, or the fields they use are null. ControlsValue
 * packs both number box values into an sControlValues snapshot.
 */
using System.Collections.Generic;
using System.Text;
using Ixvovia.PropertyPage;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using Ixvovia.Control;
using static Ixvovia.Language.Globalize;
using Licensing;
using System.ComponentModel;

namespace Dorlario.UI.PropertyPages
{
    [LicenseProvider(typeof(Licensing.LicenseStateStore))]
    public class ImagePropertiesPage : APropertyPage
    {
        private ImagePropertiesPageGroupBox luminosityBox;
        private ImagePropertiesPageGroupBox transparencyBox;
        private PropertyManagerPageButton applyButton;
        #region Constructors

        static ImagePropertiesPage()
        {
            LicenseManager.Validate(typeof(ImagePropertiesPage));
        }

        public ImagePropertiesPage(UserInterface ui)
            : base(ui)
        {
            handler = new ImagePropertiesPageHandler(ui);
        }

        #endregion

        #region Methods

        public override void AddControls()
        {
            string labelString = "Luminosity";

            luminosityBox = new ImagePropertiesPageGroupBox(this, Resources.GetString("0022"), labelString);
            // The group box ID is requested with the label plus "Group", so the two boxes ask for
            // different names. Create runs with this ID before AddControls adds the box's slider
            // and number box.
            int luminosityBoxId = ControlManager.Instance.CreateID(labelString + "Group");
            luminosityBox.Create(luminosityBoxId);
            luminosityBox.AddControls();

            // The same variable is reused, so the second box gets "Transparency" as its label and
            // as the base of its ID names.
            labelString = "Transparency";
            transparencyBox = new ImagePropertiesPageGroupBox(this, Resources.GetString("0023"), labelString);
            int transparencyBoxId = ControlManager.Instance.CreateID(labelString + "Group");
            transparencyBox.Create(transparencyBoxId);
            transparencyBox.AddControls();

            int buttonApplyID = ControlManager.Instance.CreateID("ApplyButton");
            
            applyButton = AddControl(buttonApplyID,
                                               Resources.GetString("0024"),
                                               Resources.GetString("0037"), 
                                    swPropertyManagerPageControlType_e.swControlType_Button,
                                    swPropertyManagerPageControlLeftAlign_e.swControlAlign_LeftEdge,
                                    swAddControlOptions_e.swControlOptions_Enabled |
                                    swAddControlOptions_e.swControlOptions_Visible) as PropertyManagerPageButton;
                    

            SetControlPosition((IPropertyManagerPageControl)applyButton, 50, -1, 25);
        }

        

        public override void UpdateControls()
        {
            // Every selected decal is visited and each one overwrites all four controls. With
            // several decals selected, the controls show the last one's values; with none
            // selected, the controls keep their current values.
            List<Decal> selectedDecals = Drawing.GetSelectedDecals(ui.SwApp);
            
            // Mise à jour des valeurs sur les barres de défilement et numéros pour la face sélectionnée
            foreach (RenderMaterial image in selectedDecals)
            {
                // The foreach casts each decal to RenderMaterial, and null entries are skipped.
                if (image != null)
                {
                    // Transparency is scaled to 0–100 and truncated, so 0.257 becomes 25.
                    int transparencyValue = (int)(image.Transparency * 100);
                    // Luminosity is the mean of brightness, ambient, diffuse and emission, scaled
                    // and truncated: 0.2, 0.4, 0.6 and 0.0 sum to 1.2, divide to 0.3 and give 30.
                    int luminosityValue = (int)((image.Brightness + image.Ambient + image.Diffuse + image.Emission) / 4 * 100 );


                    // Slider and number box receive the same value, so each pair shows one number.
                    luminosityBox.Slider.Position = luminosityValue;
                    luminosityBox.Numberbox.Value = luminosityValue;
                    transparencyBox.Slider.Position = transparencyValue;
                    transparencyBox.Numberbox.Value = transparencyValue;
                }
            }
        }

        #endregion


        #region Properties

        public ImagePropertiesPageGroupBox LuminosityBox
        {
            get
            {
                return luminosityBox;
            }

            set
            {
                luminosityBox = value;
            }
        }

        public ImagePropertiesPageGroupBox TransparencyBox
        {
            get { return transparencyBox; }
        }

        public double Luminosity
        {
            get
            {
                // This reads the number box, not the slider, and throws if AddControls has not yet
                // created the group box.
                return luminosityBox.Numberbox.Value;
            }

            set
            {
                luminosityBox.Numberbox.Value = value;
            }
        }

        public double Transparency
        {
            get
            {
                return transparencyBox.Numberbox.Value;
            }

            set
            {
                transparencyBox.Numberbox.Value = value;
            }
        }

        public sControlValues ControlsValue
        {
            get
            {
                // Returns a new struct holding the current number box values, so later changes to
                // the controls do not alter it.
                return new sControlValues() { Luminosity = luminosityBox.Numberbox.Value, Transparency = transparencyBox.Numberbox.Value };
            }
        }

        #endregion

    }

    public struct sControlValues
    {
        public double Luminosity;
        public double Transparency;

        static sControlValues()
        {
            LicenseManager.Validate(typeof(sControlValues));
        }
    }
}
