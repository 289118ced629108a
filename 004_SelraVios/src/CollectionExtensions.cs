/*
 * Extension helpers for ObservableCollection: a membership test for device lists that matches on
 * IP address, plus a bulk remove and an index lookup that both take a predicate.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SelraVio
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Two devices count as the same only when their NetworkInformation.IPAddress values
        /// compare equal; all other fields are ignored. An empty collection gives false.
        /// </summary>
        public static bool Exists(this ObservableCollection<DeviceInfo> collection, DeviceInfo deviceInfo)
        {
            foreach (DeviceInfo device in collection)
            {
                if (device.NetworkInformation.IPAddress == deviceInfo.NetworkInformation.IPAddress)
                {
                    return true;
                }
            }

            return false;
        }

        public static int Remove<T>(this ObservableCollection<T> collection, Func<T, bool> condition)
        {
            // Matches are copied into a list first, so the collection is not changed while Where
            // is still enumerating it. The returned count is the number removed, 0 when nothing
            // matched.
            List<T> removedItems = collection.Where(condition).ToList();
            foreach (T item in removedItems)
            {
                collection.Remove(item);
            }

            return removedItems.Count;
        }

        public static int IndexOf<T>(this ObservableCollection<T> collection, Func<T, bool> condition)
        {
            T item = collection.FirstOrDefault(each => condition(each));
            // For reference types, no match gives null and so -1. Otherwise the first match is
            // looked up again by equality to find its position.
            if (item == null)
            {
                return -1;
            }
            return collection.IndexOf(item);
        }
    }
}
