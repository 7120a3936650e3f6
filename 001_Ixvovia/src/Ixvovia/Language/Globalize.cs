using System;

using System.Resources;
using System.Globalization;
using System.Threading;
using System.IO;
using System.Reflection;

namespace Ixvovia.Language
{
    /// <summary>
    /// Sets the thread culture and loads file-based resources for the UI.
    /// </summary>
    public class Globalize
    {
        public static void GlobalizeApp(String culture)
        {
            SetCulture(culture);
            SetResource();
        }

        private static void SetCulture(String culture)
        {
            // A null culture falls back to "en-GB"; an unknown name makes CultureInfo throw.
            if (culture == null) { culture = "en-GB"; } // Assign to the default culture : "en-GB"
            CultureInfo cultureInfo = new CultureInfo(culture);
            // Only the calling thread is changed; other threads keep their own culture.
            Thread.CurrentThread.CurrentCulture = cultureInfo;
            Thread.CurrentThread.CurrentUICulture = cultureInfo;
        }

        private static void SetResource()
        {
            rm = ResourceManager.CreateFileBasedResourceManager("resource", strResourcesPath, null);

        }

        #region Get/Set Properties

        public static ResourceManager Resources
        {
            get { return rm; }
        }

        #endregion

        #region Private Data
        /// <summary>
        /// Resources live in a folder next to the assembly's parent folder; CodeBase is a URI,
        /// hence the conversion to a local path.
        /// </summary>
        static string strResourcesPath = new System.Uri(Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase)).LocalPath + @"\..\Resources";
        static ResourceManager rm;
        #endregion

    }
}
