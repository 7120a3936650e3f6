/*
 * Keeps five settings as strings in a dictionary mirrored to one registry key.
 * LoadAndCheckIntegrity must run first: it creates the key with defaults when it is missing, reads
 * every value, and swaps any value that fails its format check for the default. It then fills the
 * dictionary and calls Save, so the key ends up holding only valid values. After that the typed
 * properties read and write the dictionary, and Save writes it back.
 */
using System.IO;
using System;
using System.Collections.Generic;
using Ixvovia.Registry;
using Ixvovia.Control;
using SolidWorks.Interop.swconst;
using System.Text.RegularExpressions;

namespace Dorlario
{
    public class AppSettings
    {
        private string settingsKey;
        /// <summary>
        /// Empty until LoadAndCheckIntegrity fills it, so reading a typed property before then
        /// throws KeyNotFoundException.
        /// </summary>
        private Dictionary<string, string> values;
        /// <summary>
        /// Used both to seed a new key and to replace stored values that fail validation.
        /// </summary>
        private Dictionary<string, string> defaultValues;

        public AppSettings()
        {
            settingsKey = @"Software\Ixvovia\Dorlario";

            values = new Dictionary<string, string>();

            defaultValues = new Dictionary<string, string>()
            {
                {"Language", "en-GB"},
                {"LicensePath", @"C:\Program Files\Ixvovia\Dorlario\trial.license"},
                {"TileSelectionRadius", "3"},
                {"IsComponentsChecked", "True"},
                {"IsSketchGeometryChecked", "True"}
            };
        }

        /// <summary>
        /// Returns false only when the key was missing and could not be opened for writing after
        /// being created. Otherwise it returns true, even if some values were replaced. Call it
        /// once per instance, because Dictionary.Add throws for a key that is already present.
        /// </summary>
        public bool LoadAndCheckIntegrity()
        {
            RegistryEntry registryEntry = new RegistryEntry();

            //open query mode then close it
            registryEntry.Open(settingsKey, false);
            // A failed read-only open is taken to mean the key does not exist yet, so it is
            // created and opened writable.
            if (!registryEntry.IsOpen)
            {
                registryEntry.Create(settingsKey);

                //record mode
                bool ok = registryEntry.Open(settingsKey, true);
                if (ok)
                {
                    registryEntry.SetValue("Language", defaultValues["Language"]);
                    registryEntry.SetValue("LicensePath", defaultValues["LicensePath"]);
                    registryEntry.SetValue("TileSelectionRadius", defaultValues["TileSelectionRadius"]);
                    registryEntry.SetValue("IsComponentsChecked", defaultValues["IsComponentsChecked"]);
                    registryEntry.SetValue("IsSketchGeometryChecked", defaultValues["IsSketchGeometryChecked"]);
                }
                else
                {
                    return false;
                }
            }
            
            // Each read falls back to the default when the value is absent, so a key with missing
            // entries still yields five strings.
            string language = registryEntry.GetValue("Language", defaultValues["Language"]) as string;
            string licensePath = registryEntry.GetValue("LicensePath", defaultValues["LicensePath"]) as string;
            string tileSelectionRadius = registryEntry.GetValue("TileSelectionRadius", defaultValues["TileSelectionRadius"]) as string;
            string isComponentsChecked = registryEntry.GetValue("IsComponentsChecked", defaultValues["IsComponentsChecked"]) as string;
            string isSketchGeometryChecked = registryEntry.GetValue("IsSketchGeometryChecked", defaultValues["IsSketchGeometryChecked"]) as string;

            bool allValid = true;
            // Needs two lowercase letters, a hyphen and two uppercase letters: en-GB passes, but
            // en-gb and en fail.
            if (!Regex.IsMatch(language, @"^[a-z]{2}[-][A-Z]{2}$"))
            {
                language = defaultValues["Language"];
                allValid = false;
            }
            // A stored path is kept only if the file exists now.
            if (!File.Exists(licensePath))
            {
                licensePath = defaultValues["LicensePath"];
                allValid = false;
            }
            // Only non-negative numbers are accepted, so 3 and 2.5 pass but -1 does not.
            if (!Regex.IsMatch(tileSelectionRadius, @"^\d+([.,]\d+)?$"))
            {
                tileSelectionRadius = defaultValues["TileSelectionRadius"];
                allValid = false;
            }
            // The check is case-sensitive, so true or TRUE is reset to the default. The property
            // setters write True or False, which pass.
            if (!isComponentsChecked.Equals("True") && !isComponentsChecked.Equals("False"))
            {
                isComponentsChecked = defaultValues["IsComponentsChecked"];
                allValid = false;
            }
            if (!isSketchGeometryChecked.Equals("True") && !isSketchGeometryChecked.Equals("False"))
            {
                isSketchGeometryChecked = defaultValues["IsSketchGeometryChecked"];
                allValid = false;
            }

            // A single alert covers any number of replaced values.
            if (!allValid)
            {
                Alert.Instance().Show(Alert.eAlertID.CORRUPTED_REGISTRY, "", swMessageBoxBtn_e.swMbOk);
            }
            
            values.Add("Language", language);
            values.Add("LicensePath", licensePath);
            values.Add("TileSelectionRadius", tileSelectionRadius);
            values.Add("IsComponentsChecked", isComponentsChecked);
            values.Add("IsSketchGeometryChecked", isSketchGeometryChecked);

            // Closed before Save because Save opens its own writable entry on the same key.
            registryEntry.Close();

            //force the re-writing of the registry so it becomes clean
            Save();

            return true;
        }

        /// <summary>
        /// Writes every dictionary entry to the key. Registry values that are not in the dictionary
        /// are left untouched.
        /// </summary>
        public void Save()
        {
            RegistryEntry registryEntry = new RegistryEntry();

            //record mode
            registryEntry.Open(settingsKey, true);

            foreach(KeyValuePair<string, string> keyValuePair in values)
            {
                registryEntry.SetValue(keyValuePair.Key, keyValuePair.Value);
            }

            registryEntry.Close();
        }

        #region Properties

        /// <summary>
        /// The setter replaces the whole dictionary, so the typed properties then need the new one
        /// to hold all five keys.
        /// </summary>
        public Dictionary<string, string> Values
        {
            get { return values; }
            set { values = value; }
        }

        public string CurrentLanguage
        {
            get { return values["Language"]; }
            set { values["Language"] = value; }
        }

        public string LicensePath
        {
            get { return values["LicensePath"]; }
            set { values["LicensePath"] = value; }
        }

        public double TileSelectionRadius
        {
            get { return Convert.ToDouble(values["TileSelectionRadius"]); }
            set { values["TileSelectionRadius"] = value.ToString(); }
        }

        public bool IsComponentsChecked
        {
            get { return Convert.ToBoolean(values["IsComponentsChecked"]); }
            set { values["IsComponentsChecked"] = value.ToString(); }
        }

        public bool IsSketchGeometryChecked
        {
            get { return Convert.ToBoolean(values["IsSketchGeometryChecked"]); }
            set { values["IsSketchGeometryChecked"] = value.ToString(); }
        }

        #endregion Properties
    }
}
