/*
 * Adds a slider and a number box to a group box on an image properties page and exposes them so
 * the page can read and set their values. Both controls are limited to 0 to 100 and start at 0.
 * Control IDs are requested with names built from the box's label, so boxes with different labels
 * make different requests.
 */
using Ixvovia.PropertyPage;
using SolidWorks.Interop.swconst;
using Ixvovia.Control;
using SolidWorks.Interop.sldworks;
using Licensing;
using System.ComponentModel;

namespace Dorlario.UI.PropertyPages
{
    [LicenseProvider(typeof(Licensing.LicenseStateStore))]
    public class ImagePropertiesPageGroupBox : APropertyPageGroupBox
    {
        private IPropertyManagerPageSlider slider;
        private IPropertyManagerPageNumberbox numberbox;

        static ImagePropertiesPageGroupBox()
        {
            LicenseManager.Validate(typeof(ImagePropertiesPageGroupBox));
        }

        public ImagePropertiesPageGroupBox(APropertyPage propertyPage, string title, string label) :base(propertyPage, title, label)
        {
        }

        public void AddControls()
        {
            int controlSliderID = ControlManager.Instance.CreateID(label + "Slider");
            // The result of AddControl is cast with as, so a control of an unexpected type leaves
            // the field null and the setup below is skipped.
            slider = AddControl(controlSliderID,
                                            title,
                                            "Slide left to right",
                                            swPropertyManagerPageControlType_e.swControlType_Slider,
                                            swPropertyManagerPageControlLeftAlign_e.swControlAlign_LeftEdge,
                                            swAddControlOptions_e.swControlOptions_Enabled | swAddControlOptions_e.swControlOptions_Visible) as IPropertyManagerPageSlider;
            // Positioning casts the owning page to ImagePropertiesPage, so this box must sit on
            // that page type or the call throws.
            if (slider != null)
            {
                // The range 0 to 100 matches the percentages that the page's UpdateControls writes
                // into this slider.
                slider.SetRange(0, 100);
                slider.Position = 0;
                (propertyPage as ImagePropertiesPage).SetControlPosition((IPropertyManagerPageControl)slider, 80, 0, 0);
            }
            int controlNumberboxID = ControlManager.Instance.CreateID(label + "Numberbox");
            numberbox = AddControl(controlNumberboxID,
                                       title,
                                       "Slide left to right",
                                       swPropertyManagerPageControlType_e.swControlType_Numberbox,
                                       swPropertyManagerPageControlLeftAlign_e.swControlAlign_LeftEdge,
                                       swAddControlOptions_e.swControlOptions_Enabled | swAddControlOptions_e.swControlOptions_Visible) as IPropertyManagerPageNumberbox;

            if (numberbox != null)
            {
                // The number box starts at 0 as a unitless double between 0 and 100.
                numberbox.Value = 0;
                numberbox.SetRange((int)swNumberboxUnitType_e.swNumberBox_UnitlessDouble, 0, 100, 1, true);
                (propertyPage as ImagePropertiesPage).SetControlPosition((IPropertyManagerPageControl)numberbox, 20, 0, 80);
            }
        }

        public IPropertyManagerPageSlider Slider
        {
            get
            {
                return slider;
            }

            set
            {
                slider = value;
            }
        }

        public IPropertyManagerPageNumberbox Numberbox
        {
            get
            {
                return numberbox;
            }

            set
            {
                numberbox = value;
            }
        }


    }
}
