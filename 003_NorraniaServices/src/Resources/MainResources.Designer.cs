#pragma warning disable 1591

namespace Norrania.Services.Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class MainResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal MainResources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Norrania.Services.Resources.MainResources", typeof(MainResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string SynchronizerService_EnvoiDeFichiers {
            get {
                return ResourceManager.GetString("SynchronizerService_EnvoiDeFichiers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;{0} - Fichier inconnu.&quot;.
        /// </summary>
        internal static string SynchronizerService_FichierInconnu {
            get {
                return ResourceManager.GetString("SynchronizerService_FichierInconnu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Fin de la synchronisation&quot;.
        /// </summary>
        internal static string SynchronizerService_FinSynchro {
            get {
                return ResourceManager.GetString("SynchronizerService_FinSynchro", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Récupération des éléments du conteneur Azure effectuée&quot;.
        /// </summary>
        internal static string SynchronizerService_RecuperationBlobsAzureEffectuee {
            get {
                return ResourceManager.GetString("SynchronizerService_RecuperationBlobsAzureEffectuee", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Récupération des fichiers du dossier local effectuée&quot;.
        /// </summary>
        internal static string SynchronizerService_RecuperationLocauxEffectuee {
            get {
                return ResourceManager.GetString("SynchronizerService_RecuperationLocauxEffectuee", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;{0} - Suppression sur Azure effectuée&quot;.
        /// </summary>
        internal static string SynchronizerService_SuppressionAzure {
            get {
                return ResourceManager.GetString("SynchronizerService_SuppressionAzure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;{0} - Suppression locale effectuée&quot;.
        /// </summary>
        internal static string SynchronizerService_SuppressionLocale {
            get {
                return ResourceManager.GetString("SynchronizerService_SuppressionLocale", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Téléchargement de fichiers&quot;.
        /// </summary>
        internal static string SynchronizerService_TelechargementDeFichiers {
            get {
                return ResourceManager.GetString("SynchronizerService_TelechargementDeFichiers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Accès concurrentiel: {0}&quot;.
        /// </summary>
        internal static string UploadDownloadService_AccesConcurrentiel {
            get {
                return ResourceManager.GetString("UploadDownloadService_AccesConcurrentiel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;{0} - Accès interdit : vous n&apos;avez pas les droits d&apos;écriture nécessaires&quot;.
        /// </summary>
        internal static string UploadDownloadService_AccesInterdit {
            get {
                return ResourceManager.GetString("UploadDownloadService_AccesInterdit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;{0} - Problème avec Azure : {1}&quot;.
        /// </summary>
        internal static string UploadDownloadService_ProblemeAccesAzure {
            get {
                return ResourceManager.GetString("UploadDownloadService_ProblemeAccesAzure", resourceCulture);
            }
        }
    }
}

#pragma warning restore 1591
