/*
 * Builds a language selector. The constructor fills a map from display names to culture codes, and
 * AddControls puts the names into a combo box. SelectedLanguage translates between the combo box
 * index and the culture code in both directions. Both the list and the setter walk the same
 * dictionary, so a combo box index and the dictionary's enumeration position must agree.
 */
using System.Collections.Generic;
using System.Linq;
using Ixvovia.PropertyPage;
using SolidWorks.Interop.swconst;
using static Ixvovia.Language.Globalize;
using Ixvovia.Control;
using SolidWorks.Interop.sldworks;
using Licensing;
using System.ComponentModel;

namespace Dorlario.UI.PropertyPages
{
    [LicenseProvider(typeof(Licensing.LicenseStateStore))]
    public class SettingsPageLanguageGroupBox : APropertyPageGroupBox
    {
        private IPropertyManagerPageCombobox langListbox;
        /// <summary>
        /// Keys are the names shown to the user and values are culture codes. Add throws on a
        /// duplicate key.
        /// </summary>
        private Dictionary<string, string> languages;

        static SettingsPageLanguageGroupBox()
        {
            LicenseManager.Validate(typeof(SettingsPageLanguageGroupBox));
        }

        public SettingsPageLanguageGroupBox(APropertyPage propertyPage, string title, string label) : base(propertyPage, title, label)
        {
            // fr => Français / en => English
            languages = new Dictionary<string, string>();

            languages.Add("English", "en-GB");
            languages.Add("Français", "fr-FR");
            languages.Add("Español", "es-ES");
            languages.Add("Deutsch", "de-DE");
        }

        public void AddControls()
        {
            int langListBoxId = ControlManager.Instance.CreateID(label + "List");
            langListbox = AddControl(langListBoxId,
                                            title,
                                            "",
                                            swPropertyManagerPageControlType_e.swControlType_Combobox,
                                            swPropertyManagerPageControlLeftAlign_e.swControlAlign_LeftEdge,
                                            swAddControlOptions_e.swControlOptions_Enabled | 
                                            swAddControlOptions_e.swControlOptions_Visible) as IPropertyManagerPageCombobox;

            if (langListbox != null)
            {
                // Only the keys are shown, in the dictionary's enumeration order.
                string[] langs = languages.Select(entry => entry.Key).ToArray();
                langListbox.AddItems(langs);
                (propertyPage as SettingsPage).SetControlPosition((IPropertyManagerPageControl)langListbox, 100, 0, 0);
            }
        }

        public IPropertyManagerPageCombobox LangListbox
        {
            get
            {
                return langListbox;
            }
        }

        public Dictionary<string, string> Languages
        {
            get
            {
                return languages;
            }
        }

        public string SelectedLanguage
        {
            get
            {
                // Looks up the selected item's text as a key. Text that is not a key throws
                // KeyNotFoundException, and the getter also fails if AddControls did not create
                // the combo box.
                return languages[langListbox[langListbox.CurrentSelection]];
            }
            set
            {
                // Counts positions while searching for the culture code. With entries enumerated
                // in the order they were added, "es-ES" selects index 2. A code that is not in the
                // map leaves the selection unchanged.
                short i = 0;
                foreach (KeyValuePair<string, string> entry in languages)
                {
                    if (entry.Value == value)
                    {
                        langListbox.CurrentSelection = i;
                        break;
                    }
                    i++;
                }
            }
        }
    }
}
