using System;
using System.Collections.Generic;

namespace supervisionUI.Extensions
{
    public static class GenericExtensions
    {
        /// <summary>
        /// Executes action if object is not null else actionIfNull if not null.
        /// </summary>
        public static void IfNotNull<T>(this T obj, Action<T> action, Action actionIfNull = null) where T: class
        {
            // Only one of the two actions ever runs. action must be non-null whenever obj is
            // non-null.
            if (obj != null)
            {
                action(obj);
                return;
            }

            actionIfNull?.Invoke();
        }

        /// <summary>
        /// Returns true if Collection is empty
        /// </summary>
        public static bool IsEmpty<T>(this ICollection<T> collection)
        {
            // The collection itself must be non-null, or Count throws.
            return collection.Count == 0;
        }
    }
}
