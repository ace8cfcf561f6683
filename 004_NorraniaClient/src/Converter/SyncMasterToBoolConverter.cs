/*
 * Converts a SyncMaster value to a bool for bindings that compare it with the one enum member
 * named by the converter parameter. The reverse direction turns a checked state back into that
 * member.
 */
using System;
using System.Windows.Data;
using Norrania.Entities;
using System.Globalization;

namespace NorraniaClient.Converter
{
    public class SyncMasterToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The type check is exact, so null or any other type throws instead of converting to
            // false.
            if (value == null || value.GetType() != typeof(SyncMaster)) throw new ArgumentException("Doit être de type SyncMaster", "value");
            if (parameter == null) throw new ArgumentNullException("parameter");

            var syncMaster = (SyncMaster)value;
            SyncMaster paramSyncMaster;
            // The parameter must be a string. Any other type fails the cast with
            // InvalidCastException before TryParse runs.
            if (!Enum.TryParse((string)parameter, out paramSyncMaster))
                throw new ArgumentException("Impossible d'identifier le paramètre qui doit être de type SyncMaster", "parameter");
            
            return paramSyncMaster == syncMaster;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || value.GetType() != typeof(bool)) throw new ArgumentException("Doit être de type bool", "value");
            if (parameter == null) throw new ArgumentNullException("parameter");

            SyncMaster syncMaster;
            if (!Enum.TryParse((string)parameter, out syncMaster))
                throw new ArgumentException("Impossible d'identifier le paramètre qui doit être de type SyncMaster", "parameter");

            // True returns the member named by the parameter, while false returns null rather than
            // a SyncMaster value.
            if ((bool)value) return syncMaster; else return null;
        }
    }
}
