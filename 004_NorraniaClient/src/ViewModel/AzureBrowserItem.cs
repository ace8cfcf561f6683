using System;
using System.IO;
using GalaSoft.MvvmLight;
using NorraniaClient.Resources;

namespace NorraniaClient.ViewModel
{
    /// <summary>
    /// This class contains properties that the main View can data bind to.
    /// <para>
    /// See http://www.galasoft.ch/mvvm
    /// </para>
    /// </summary>
    public class AzureBrowserItem : ViewModelBase
    {
        /// <summary>
        /// The <see cref="ContainerUri" /> property's name.
        /// </summary>
        public const string ContainerUriPropertyName = "ContainerUri";

        /// <summary>
        /// The <see cref="Uri" /> property's name.
        /// </summary>
        public const string UriPropertyName = "Uri";

        /// <summary>
        /// The <see cref="IsDirectory" /> property's name.
        /// </summary>
        public const string IsDirectoryPropertyName = "IsDirectory";

        /// <summary>
        /// The <see cref="FriendlyName" /> property's name.
        /// </summary>
        public const string FriendlyNamePropertyName = "FriendlyName";

        /// <summary>
        /// The <see cref="LastModification" /> property's name.
        /// </summary>
        public const string LastModificationPropertyName = "LastModification";

        /// <summary>
        /// The <see cref="FriendlyLength" /> property's name.
        /// </summary>
        public const string FriendlyLengthPropertyName = "FriendlyLength";

        private Uri _containerUri;

        private Uri _uri;

        private bool _isDirectory;

        private DateTime? _lastModification;

        private string _friendlyLength;

        /// <summary>
        /// Folders have no date and no length, so FriendlyLength is empty for them.
        /// </summary>
        public static AzureBrowserItem CreateFolder(Uri containerUri, Uri uri)
        {
            return new AzureBrowserItem(containerUri, uri, null, true, null);
        }

        public static AzureBrowserItem CreateFile(Uri containerUri, Uri uri, DateTime lastModification, long length)
        {
            return new AzureBrowserItem(containerUri, uri, lastModification, false, length);
        }

        /// <summary>
        /// Both URIs are required. A null length counts as 0.
        /// </summary>
        private AzureBrowserItem(Uri containerUri, Uri uri, DateTime? lastModification, bool isDirectory, long? length)
        {
			if (containerUri == null)
			{
				throw new ArgumentNullException("containerUri");
			}
			
            if (uri == null)
            {
                throw new ArgumentNullException("uri");
            }

            ContainerUri = containerUri;
            Uri = uri;
            IsDirectory = isDirectory;
            LastModification = lastModification;

            // Size in kilobytes, rounded to nearest with ties to even: 1536 bytes gives 1.5, shown
            // as 2; 2560 bytes gives 2.5, shown as 2; 512 bytes shows 0.
            FriendlyLength = !IsDirectory
                                 ? string.Format(ResourceLocalizer.Current["AzureBrowserItem_Kb"], Math.Round(((float) (length ?? 0) / 1024))) //{0} Kb
                                 : string.Empty;
        }

        /// <summary>
        /// Gets or sets the container uri.
        /// </summary>
        /// <value>The container uri.</value>
        public Uri ContainerUri
        {
            get
            {
                return _containerUri;
            }

            private set
            {
                if (_containerUri == value)
                {
                    return;
                }

                _containerUri = value;
                RaisePropertyChanged(ContainerUriPropertyName);
            }
        }

        /// <summary>
        /// Gets or sets the resource uri.
        /// </summary>
        /// <value>The blob uri.</value>
        public Uri Uri
        {
            get
            {
                return _uri;
            }

            private set
            {
                if (_uri == value)
                {
                    return;
                }

                _uri = value;

                RaisePropertyChanged(UriPropertyName);
                // FriendlyName is computed from Uri, so it is notified with it.
                RaisePropertyChanged(FriendlyNamePropertyName);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is a directory.
        /// </summary>
        /// <value><c>true</c> if this instance is directory; otherwise, <c>false</c>.</value>
        public bool IsDirectory
        {
            get
            {
                return _isDirectory;
            }

            private set
            {
                if (_isDirectory == value)
                {
                    return;
                }

                _isDirectory = value;
                RaisePropertyChanged(IsDirectoryPropertyName);
            }
        }

        /// <summary>
        /// Gets the friendly name (entry name and extension).
        /// </summary>
        /// <value>The name of the friendly.</value>
        public string FriendlyName
        {
            get
            {
                return GetFriendlyName();
            }
        }

        /// <summary>
        /// Gets or sets the last modification date of the entry.
        /// </summary>
        /// <value>The last modification.</value>
        public DateTime? LastModification
        {
            get
            {
                return _lastModification;
            }

            private set
            {
                if (_lastModification == value)
                {
                    return;
                }

                _lastModification = value;
                RaisePropertyChanged(LastModificationPropertyName);
            }
        }

        public string RelativePath
        {
            get
            {
                return Uri.ToString().Substring(ContainerUri.ToString().Length + 1);
            }
        }

        /// <summary>
        /// Gets the friendly length.
        /// </summary>
        /// <value>The length of the friendly.</value>
        public string FriendlyLength
        {
            get
            {
                return _friendlyLength;
            }

            private set
            {
                if (_friendlyLength == value)
                    return;

                _friendlyLength = value;
                RaisePropertyChanged(FriendlyLengthPropertyName);
            }

        }
        
        private string GetFriendlyName()
        {
            // Folder URIs may end with "/". It is dropped before taking the last segment, so
            // ".../c/docs/" gives "docs".
            if (IsDirectory)
            {
                string path = Uri.ToString();
                if (path.EndsWith("/"))
                    path = path.Substring(0, path.Length - 1);

                int index = path.LastIndexOf("/");
                return path.Substring(index + 1);
            }
            else
                return Path.GetFileName(Uri.ToString());
        }

        /// <summary>
        /// Removes the trailing slash and the last segment. For example, ".../c/docs/sub/" gives
        /// ".../c/docs", with no trailing slash. The result is a folder item on the same container.
        /// </summary>
        public AzureBrowserItem GetParent()
        {
            if (!IsDirectory)
                throw new ArgumentException("Doit être un répertoire");

            string path = Uri.ToString();
            if (path.EndsWith("/"))
                path = path.Substring(0, path.Length - 1);

            int index = path.LastIndexOf("/");
            Uri parent = new Uri(path.Substring(0, index));

            // The length argument has no effect because folder items get an empty FriendlyLength.
            return new AzureBrowserItem(ContainerUri, parent, null, true, 0);
        }
    }
}
