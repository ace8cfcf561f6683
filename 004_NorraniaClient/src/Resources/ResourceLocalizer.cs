/*
 * Loads localized UI strings from an embedded XML resource chosen by culture name and serves them
 * by key. The constructor applies the current thread's UI culture. Current returns the instance
 * stored in application resources under "localizer", and it is null if no such resource is
 * declared.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Windows;
using System.Diagnostics;
using System.Windows.Resources;

namespace NorraniaClient.Resources
{
    public class ResourceLocalizer
    {
        private readonly Dictionary<String, String> _appStrings = new Dictionary<String, String>();

        public ResourceLocalizer()
        {
            ApplyCulture(System.Threading.Thread.CurrentThread.CurrentUICulture.Name);
        }

        public void ApplyCulture(string cultureName)
        {
            try
            {
                StreamResourceInfo resourceStream = GetStream(cultureName);
                // The dictionary is cleared only after the stream is found, so if GetStream throws
                // the previous strings remain. A failure while reading, such as a repeated Key
                // making Add throw, leaves only the entries added before it.
                _appStrings.Clear();
                XDocument xDoc;
                using (resourceStream.Stream)
                    xDoc = XDocument.Load(resourceStream.Stream);
                IEnumerable<XElement> ressources = xDoc.Element("Resources").Elements("Resource");
                foreach (XElement ressource in ressources)
                {
                    // Each Resource element maps its Key attribute to its text content.
                    _appStrings.Add(ressource.Attribute("Key").Value, ressource.Value);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(String.Format("Impossible de trouver la ressource pour la culture {0}: {1}",
                                              cultureName, ex.Message));
            }
        }
        private static StreamResourceInfo GetStream(string cultureName)
        {
            try
            {
                // For example, culture "en-US" resolves to
                // /NorraniaClient;component/Resources/en-US.xml. If that lookup raises
                // IOException, the code falls back to fr-FR.xml.
                return Application.GetResourceStream(new Uri(string.Format("/NorraniaClient;component/Resources/{0}.xml", cultureName), UriKind.Relative));
            }
            catch (System.IO.IOException)
            {
                Trace.WriteLine(string.Format("Culture introuvable: {0}, langue française par défaut", cultureName));
                return Application.GetResourceStream(new Uri("/NorraniaClient;component/Resources/fr-FR.xml", UriKind.Relative));
            }
        }
        public string this[string key]
        {
            // An unknown key throws KeyNotFoundException.
            get { return _appStrings[key]; }
        }
        public static ResourceLocalizer Current
        {
            get { return Application.Current.Resources["localizer"] as ResourceLocalizer; }
        }
    }
}
