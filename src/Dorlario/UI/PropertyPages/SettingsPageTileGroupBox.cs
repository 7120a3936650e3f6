/*
 * Adds a slider and a number box to a group box on a settings page and exposes them so the page
 * can read and set the value. Both controls are limited to 0 to 100 and start at 0. The setup
 * matches the image page's group box, except that tooltips are empty and positioning goes through
 * a SettingsPage.
 */
using Ixvovia.PropertyPage;
using SolidWorks.Interop.swconst;
using Ixvovia.Control;
using SolidWorks.Interop.sldworks;
using static Ixvovia.Language.Globalize;
using Licensing;
using System.ComponentModel;

namespace Dorlario.UI.PropertyPages
{
    [LicenseProvider(typeof(Licensing.LicenseStateStore))]
    public class SettingsPageTileGroupBox : APropertyPageGroupBox
    {
        private IPropertyManagerPageSlider slider;
        private IPropertyManagerPageNumberbox numberbox;

        static SettingsPageTileGroupBox()
        {
            LicenseManager.Validate(typeof(SettingsPageTileGroupBox));
        }

        public SettingsPageTileGroupBox(APropertyPage propertyPage, string title, string label) :base(propertyPage, title, label)
        {
        }

        public void AddControls()
        {
            // The slider and number box IDs both start with the box's label, so boxes with
            // different labels request different names.
            int controlSliderID = ControlManager.Instance.CreateID(label + "Slider");
            slider = AddControl(controlSliderID,
                                            title,
                                            "",
                                            swPropertyManagerPageControlType_e.swControlType_Slider,
                                            swPropertyManagerPageControlLeftAlign_e.swControlAlign_LeftEdge,
                                            swAddControlOptions_e.swControlOptions_Enabled | swAddControlOptions_e.swControlOptions_Visible) as IPropertyManagerPageSlider;
            // A null result from the as cast skips the range, start position and placement, and
            // leaves the property null.
            if (slider != null)
            {
                // Range and start are set before placement. Positioning casts the owning page to
                // SettingsPage, so the box must belong to that page type or a
                // NullReferenceException follows.
                slider.SetRange(0, 100);
                slider.Position = 0;
                (propertyPage as SettingsPage).SetControlPosition((IPropertyManagerPageControl)slider, 80, 0, 0);
            }
            int controlNumberboxID = ControlManager.Instance.CreateID(label + "Numberbox");
            numberbox = AddControl(controlNumberboxID,
                                       title,
                                       "",
                                       swPropertyManagerPageControlType_e.swControlType_Numberbox,
                                       swPropertyManagerPageControlLeftAlign_e.swControlAlign_LeftEdge,
                                       swAddControlOptions_e.swControlOptions_Enabled | swAddControlOptions_e.swControlOptions_Visible) as IPropertyManagerPageNumberbox;

            if (numberbox != null)
            {
                // The number box starts at 0 with a unitless range of 0 to 100, matching the
                // slider.
                numberbox.Value = 0;
                numberbox.SetRange((int)swNumberboxUnitType_e.swNumberBox_UnitlessDouble, 0, 100, 1, true);
                (propertyPage as SettingsPage).SetControlPosition((IPropertyManagerPageControl)numberbox, 20, 0, 80);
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
