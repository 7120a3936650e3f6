/*
 * Adds two checkboxes, for components and sketch geometry as named, to a settings page group box
 * and exposes them so the page can read or replace them. Their captions come from resource strings
 * and their tooltips are empty. Nothing here sets their checked state, and both fields stay null
 * until AddControls runs.
 */
using System.Text;
using Ixvovia.PropertyPage;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using static Ixvovia.Language.Globalize;
using Ixvovia.Control;
using Licensing;
using System.ComponentModel;

namespace Dorlario.UI.PropertyPages
{
    [LicenseProvider(typeof(Licensing.LicenseStateStore))]
    public class SettingsPageDisplayGroupBox : APropertyPageGroupBox
    {
        private IPropertyManagerPageCheckbox componentsCheckbox;
        private IPropertyManagerPageCheckbox sketchGeometryCheckbox;

        static SettingsPageDisplayGroupBox()
        {
            LicenseManager.Validate(typeof(SettingsPageDisplayGroupBox));
        }

        public SettingsPageDisplayGroupBox(APropertyPage propertyPage, string title, string label)
            : base(propertyPage, title, label)
        {
        }

        public void AddControls()
        {
            // The ID name joins the box's label with a fixed suffix, so two boxes with different
            // labels request different names.
            int componentsCheckboxID = ControlManager.Instance.CreateID(label + "CompCheckbox");
                // The as cast yields null if AddControl returns a control of another type, and the
                // property then returns null.
                componentsCheckbox = AddControl(componentsCheckboxID,
                                            Resources.GetString("0046"),
                                            "",
                                            swPropertyManagerPageControlType_e.swControlType_Checkbox,
                                            swPropertyManagerPageControlLeftAlign_e.swControlAlign_LeftEdge,
                                            swAddControlOptions_e.swControlOptions_Enabled | swAddControlOptions_e.swControlOptions_Visible) as IPropertyManagerPageCheckbox;

            int sketchGeometryCheckboxID = ControlManager.Instance.CreateID(label + "SketchCheckbox");
            // The second checkbox follows the same pattern with its own suffix and caption.
            sketchGeometryCheckbox = AddControl(sketchGeometryCheckboxID,
                                                            Resources.GetString("0047"),
                                                            "",
                                                            swPropertyManagerPageControlType_e.swControlType_Checkbox,
                                                            swPropertyManagerPageControlLeftAlign_e.swControlAlign_LeftEdge,
                                                            swAddControlOptions_e.swControlOptions_Enabled | swAddControlOptions_e.swControlOptions_Visible) as IPropertyManagerPageCheckbox;
        }

         /// <summary>
         /// Setting this property only replaces the stored control reference; it does not add
         /// anything to the page or remove anything from it.
         /// </summary>
         public IPropertyManagerPageCheckbox ComponentsCheckbox
        {
            get
            {
                return componentsCheckbox;
            }

            set
            {
                componentsCheckbox = value;
            }
        }

        public IPropertyManagerPageCheckbox SketchGeometryCheckbox
        {
            get
            {
                return sketchGeometryCheckbox;
            }

            set
            {
                sketchGeometryCheckbox = value;
            }
        }


    }
}
