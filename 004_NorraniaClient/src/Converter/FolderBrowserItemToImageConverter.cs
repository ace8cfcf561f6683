/*
 * Picks the icon for a folder browser entry: a FolderBrowserItem with IsDirectory set gets the
 * application resource keyed "Folder", and any other FolderBrowserItem gets "File". Null or any
 * other value type gives null.
 */
using System;
using System.Windows.Data;
using System.Windows;
using NorraniaClient.Resources;
using NorraniaClient.ViewModel;
using System.Globalization;

namespace NorraniaClient.Converter
{
    public class FolderBrowserItemToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var item = value as FolderBrowserItem;
            if (item == null) return null;
            if (item.IsDirectory) return Application.Current.Resources["Folder"]; else return Application.Current.Resources["File"];
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only, so a binding that tries to write back throws.
            throw new NotSupportedException();
        }
    }
}
