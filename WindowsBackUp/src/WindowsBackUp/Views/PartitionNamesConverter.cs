/*
 * Turns a collection of partitions into one display string: a leading text, the partition names
 * joined by a separator, then a closing text. The name selector is a method group on a shared
 * cache instance, built the first time Convert needs it and reused afterwards.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Linq;
using System.Collections.ObjectModel;
using WindowsBackUp.Models;

namespace WindowsBackUp.Views
{
    public sealed partial class PartitionNamesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo cultureInfo) {
            ObservableCollection<PartitionInfo> partitions;
            ObservableCollection<PartitionInfo> partitions2;
            partitions = value as ObservableCollection<PartitionInfo>;
            partitions2 = partitions;
            if (partitions2 != null) {
                string left;
                left = StringResources.eco(1380002496);
                string separator;
                separator = StringResources.eco(1380002513);
                // This lazy set takes no lock; two threads racing here would each only store an
                // equivalent delegate.
                if (DelegateCache.PartitionNameSelector == null) {
                    DelegateCache.PartitionNameSelector = DelegateCache.Instance.GetPartitionName;
                }
                return left + string.Join(separator, partitions2.Select(DelegateCache.PartitionNameSelector)) + StringResources.eco(1380002504);
            }
            // Any other value, including null, leaves the target unchanged; ConvertBack throws, so
            // only one-way use works.
            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo cultureInfo) {
            throw new NotSupportedException();
        }
        [Serializable]
        sealed partial class DelegateCache {
            public static Func<PartitionInfo, string> PartitionNameSelector;
            public static readonly DelegateCache Instance = (new DelegateCache());

            internal string GetPartitionName(PartitionInfo partition) => partition.Name;
        }
    }
}
