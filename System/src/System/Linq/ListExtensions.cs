/*
 * Extension helpers for lists and sequences. They remove items that match a predicate, either the
 * first one or all of them, and run an action on each item. They also split a read-only list into
 * groups in one of two ways: by dealing items round-robin into a fixed number of groups, or by
 * cutting consecutive runs of a maximum size.
 */
using System;
using System.Collections.Generic;

namespace System.Linq
{
    public static class ListExtensions
    {

        /// <summary> Remove the first element that satisfies the predicate </summary>
        public static bool RemoveFirst<T>(this IList<T> list, Func<T, bool> predicate)
        {
            // Scans from the front and stops at the first match, so at most one element is
            // removed.
            for (var i = 0; i < list.Count; i++)
            {
                var item = list[i];

                if (predicate(item))
                {
                    list.RemoveAt(i);
                    return true;
                }
            }

            return false;
        }

        /// <summary> Remove all elements that satisfy the predicate </summary>
        public static int Remove<T>(this IList<T> list, Func<T, bool> predicate)
        {
            int Count = 0;
            // Walks backward so that RemoveAt only shifts elements that have already been checked.
            // Walking forward would skip the element right after each removal.
            for (int i = list.Count - 1; i >= 0; i--)
            {
                var element = list[i];

                if (predicate(element))
                {
                    list.RemoveAt(i);
                    Count++;
                }
            }

            return Count;
        }

        /// <summary>
        /// Runs the action on every item and returns how many items were visited. The class
        /// constraint means the action works on the referenced objects themselves.
        /// </summary>
        public static int Update<T>(this IEnumerable<T> list, Action<T> update)
            where T : class
        {
            var Count = 0;

            foreach (var item in list)
            {
                update(item);
                Count++;
            }

            return Count;
        }

        public static T[][] RandomGroup<T>(this IReadOnlyList<T> array, int groupCount)
        {
            // groupCount must be positive whenever the array has items, because the first item
            // always goes to groups[0].
            var groups = new List<T>[groupCount];

            for (var i = 0; i < groupCount; i++)
                groups[i] = new List<T>();

            var currentGroupNumber = 0;
            for (var i = 0; i < array.Count; i++)
            {
                // Deals items in order round-robin: 5 items into 2 groups gives [a,c,e] and [b,d].
                groups[currentGroupNumber].Add(array[i]);

                currentGroupNumber++;

                if (currentGroupNumber >= groupCount)
                    currentGroupNumber = 0;
            }

            return groups.Select(x => x.ToArray()).ToArray();
        }

        public static T[][] RandomGroupByMemberCount<T>(this IReadOnlyList<T> array, int maxGroupMembers)
        {
            var minimumMemberCountInGroup = maxGroupMembers;

            // An array no longer than the limit, including an empty one, comes back as a single
            // group.
            if (array.Count <= minimumMemberCountInGroup)
                return new[] { array.ToArray() };

            var groups = new List<T[]>();

            var i = 0;

            var memberCount = array.Count;

            while (i <= memberCount - 1)
            {
                var remainingMembersLength = memberCount - i;

                // Cuts full chunks from the front, and the leftover becomes the last, shorter
                // group: 7 items with limit 3 gives [0..2], [3..5], [6].
                if (remainingMembersLength >= minimumMemberCountInGroup)
                {
                    groups.Add(array.Skip(i).Take(minimumMemberCountInGroup).ToArray());
                    i += minimumMemberCountInGroup;
                    continue;
                }

                groups.Add(array.Skip(i).ToArray());
                break;
            }

            return groups.ToArray();
        }
    }
}
