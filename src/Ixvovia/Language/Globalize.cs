using System;
using System.IO;
using System.Threading;
using System.Globalization;
using System.Resources;
using System.Reflection;

namespace Ixvovia.Language
{
    public class Globalize
    {

        static string strResourcesPath;

        static ResourceManager rm;


        static Globalize()
        {
            string strExecutable = Assembly.GetExecutingAssembly().CodeBase;
            // CodeBase is a file URI, so Uri.LocalPath turns it back into a path before its folder
            // is taken (the folder of the URI text is no URI on every runtime). Resources are
            // looked up in the folder beside the assembly's parent folder.
            strResourcesPath = Path.GetDirectoryName(new Uri(strExecutable).LocalPath) + "\\..\\Resources";
        }

        /// <summary>
        /// The culture must be set before the resource manager, so lookups use the new UI culture.
        /// </summary>
        public static void GlobalizeApp(string culture)
        {
            SetCulture(culture);
            SetResource();

        }


        private static void SetCulture(string culture)
        {

            // by default, culture is english
            if(culture == null)
            {
                culture = @"en-GB";
            }

            CultureInfo ci = new CultureInfo(culture);
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
        }


        private static void SetResource()
        {
            // Reads "resource*.resources" files from disk rather than embedded resources.
            rm = ResourceManager.CreateFileBasedResourceManager("resource", strResourcesPath, null);
        }


        public static ResourceManager Resources
        {
            get
            {
                return rm;
            }
        }


    }
}
