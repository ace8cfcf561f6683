/*
 * Wraps one existing file or directory as a bindable folder-browser item, capturing its absolute
 * path, kind, UTC last-write time and display size once at construction. Every setter is private
 * and raises change notification only when the value differs, so bindings see a fixed snapshot.
 * FriendlyName has no field of its own and is derived from FullName.
 */
using System;
using System.IO;
using GalaSoft.MvvmLight;
using NorraniaClient.Resources;

namespace NorraniaClient.ViewModel
{
    public class FolderBrowserItem : ViewModelBase
    {
        public const string IsDirectoryPropertyName = "IsDirectory";
        private bool _isDirectory;

        public const string RootFolderPropertyName = "RootFolder";
        private string _rootFolder;

        public const string FullNamePropertyName = "FullName";
        private string _fullName;

        public const string FriendlyNamePropertyName = "FriendlyName";

        public const string LastModificationPropertyName = "LastModification";
        private DateTime _lastModification;

        public const string FriendlyLengthPropertyName = "FriendlyLength";
        private string _friendlyLength;

        public FolderBrowserItem(string rootFolder, string fullName)
        {
            // Validation happens before any state is set, so a rejected item never exists
            // half-built.
            if (string.IsNullOrEmpty(rootFolder))
                throw new ArgumentNullException("rootFolder");

            if (!Directory.Exists(fullName) && !File.Exists(fullName))
                throw new ArgumentException(ResourceLocalizer.Current["FolderBrowserItem_DossierInconnu"], "fullName");

            // Both paths are made absolute, so results don't depend on relative segments;
            // RootFolder's existence is never checked.
            RootFolder = System.IO.Path.GetFullPath(rootFolder);
            FullName = System.IO.Path.GetFullPath(fullName);
            IsDirectory = Directory.Exists(fullName);

            if (!IsDirectory)
            {
                LastModification = File.GetLastWriteTimeUtc(FullName);
                // Shows whole kilobytes: 1536 bytes gives 1.5, which rounds to 2, and a 300-byte
                // file shows 0.
                FriendlyLength = string.Format(ResourceLocalizer.Current["FolderBrowserView_Kb"], Math.Round(new FileInfo(FullName).Length/1024f));
            }
            else
            {
                LastModification = Directory.GetLastWriteTimeUtc(FullName);
                // Directories carry no size text.
                FriendlyLength = string.Empty;
            }
        }

        public bool IsDirectory
        {
            get { return _isDirectory; }
            private set
            {
                // Equality guard suppresses redundant notifications; every setter below follows
                // this pattern.
                if (_isDirectory == value) return;

                _isDirectory = value;
                RaisePropertyChanged(IsDirectoryPropertyName);
            }
        }

        public string RootFolder
        {
            get { return _rootFolder; }
            private set
            {
                if (_rootFolder == value) return;

                _rootFolder = value;
                RaisePropertyChanged(RootFolderPropertyName);
            }
        }

        public string FullName
        {
            get { return _fullName; }
            private set
            {
                if (_fullName == value) return;

                _fullName = value;
                RaisePropertyChanged(FullNamePropertyName);
                // Announced here because FriendlyName is computed from FullName.
                RaisePropertyChanged(FriendlyNamePropertyName);
            }
        }

        public string FriendlyName
        {
            // Last path segment; a drive root such as C:\ yields an empty name.
            get { return System.IO.Path.GetFileName(FullName); }
        }

        public DateTime LastModification
        {
            get { return _lastModification; }
            private set
            {
                if (_lastModification == value) return;

                _lastModification = value;
                RaisePropertyChanged(LastModificationPropertyName);
            }
        }

        public string FriendlyLength
        {
            get { return _friendlyLength; }
            private set
            {
                if (_friendlyLength == value) return;

                _friendlyLength = value;
                RaisePropertyChanged(FriendlyLengthPropertyName);
            }
        }
    }
}
