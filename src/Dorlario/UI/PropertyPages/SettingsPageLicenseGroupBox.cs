/*
 * Adds a text box for a license path and a browse button to a settings page group box. LicensePath
 * reads or writes the text box's content. The button's caption comes from a resource string, and
 * no click handling is attached here.
 */
using System.Collections.Generic;
using System.Text;
using Ixvovia.PropertyPage;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using static Ixvovia.Language.Globalize;
using Ixvovia.Control;
using System.Windows.Forms;
using SolidWorks.Interop.swcommands;
using Licensing;
using System.ComponentModel;

namespace Dorlario.UI.PropertyPages
{
    [LicenseProvider(typeof(Licensing.LicenseStateStore))]
    public class SettingsPageLicenseGroupBox : APropertyPageGroupBox
    {
        private PropertyManagerPageButton browseButton;
        private IPropertyManagerPageTextbox licTextbox;

        static SettingsPageLicenseGroupBox()
        {
            LicenseManager.Validate(typeof(SettingsPageLicenseGroupBox));
        }

        public SettingsPageLicenseGroupBox(APropertyPage propertyPage, string title, string label) : base(propertyPage, title, label)
        {
        }

        public void AddControls()
        {
            // The text box ID is requested with the label plus "List", while the button below uses
            // a fixed name that does not depend on the label.
            int licTextBoxId = ControlManager.Instance.CreateID(label + "List");
            licTextbox = AddControl(licTextBoxId,
                                            "",
                                            "",
                                            swPropertyManagerPageControlType_e.swControlType_Textbox,
                                            swPropertyManagerPageControlLeftAlign_e.swControlAlign_LeftEdge,
                                            swAddControlOptions_e.swControlOptions_Enabled |
                                            swAddControlOptions_e.swControlOptions_Visible) as IPropertyManagerPageTextbox;
            // The height is set only when the as cast produced a text box.
            if (licTextbox != null)
            {
                licTextbox.Height = 15;
            }

            int browseButtonId = ControlManager.Instance.CreateID("BrowseLicenseButton");
            // The button is added with an empty tooltip and kept in a field of the concrete page
            // button type.
            browseButton = AddControl(browseButtonId,
                                               Resources.GetString("0042"),
                                               "", 
                                    swPropertyManagerPageControlType_e.swControlType_Button,
                                    swPropertyManagerPageControlLeftAlign_e.swControlAlign_LeftEdge,
                                    swAddControlOptions_e.swControlOptions_Enabled |
                                    swAddControlOptions_e.swControlOptions_Visible) as PropertyManagerPageButton;
        }

        /// <summary>
        /// Both accessors go straight to the text box, so AddControls must have run and produced a
        /// text box, or they throw.
        /// </summary>
        public string LicensePath
        {
            get
            {
                return licTextbox.Text;
            }

            set
            {
                licTextbox.Text = value;
            }
        }

    }
}
