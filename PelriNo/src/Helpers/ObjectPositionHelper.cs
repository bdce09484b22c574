/*
 * Keeps the Pos values of ordered detail rows as an unbroken 1..n sequence. Each public method
 * sorts the rows by their current Pos, changes the order or reserves a gap, and writes the new
 * numbers back onto the row objects. UpdatePosition does the renumbering for SyncPosition and
 * Insert.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.Xpo;
using PelriNo.Sys.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelriNo.Helpers
{
    public static class ObjectPositionHelper
    {
        public static void SyncPosition(IEnumerable<IPosition> items)
        {
            if (items == null)
                return;

            List<IPosition> allRows = items.OrderBy(o=>o.Pos).ToList();
            UpdatePosition(allRows);
        }

        /// <summary>
        /// Renumbers the rows while skipping the number right after insertAfter, and returns that
        /// skipped number. With rows at Pos 3, 7 and 9 and insertAfter the second row, they become
        /// 1, 2 and 4 and 3 is returned. If insertAfter is not found, the rows become 1..n and n+1
        /// is returned.
        /// </summary>
        public static int ReserveInsertPosition(IEnumerable<IPosition> source, IPosition insertAfter)
        {
            List<IPosition> allRows = source.OrderBy(o=>o.Pos).ToList();
            int reservedPos;
            reservedPos = allRows.Count + 1;

            for (int i = 1, j = 0; j < allRows.Count; j++)
            {
                allRows[j].Pos = i;
                if (allRows[j] == insertAfter)
                {
                    reservedPos = i + 1;
                    i += 2;
                }
                else
                    i++;
            }

            return reservedPos;
        }

        public static void Insert(CollectionSourceBase collectionSource, IPosition obj, IPosition afterObj)
        {
            List<IPosition> allRows = collectionSource.List.OfType<IPosition>().OrderBy(o => o.Pos).ToList();
            if (afterObj == null)
                allRows.Add(obj);
            else
            {
                // If afterObj is not in the list, IndexOf gives -1, so obj goes to the front.
                int index = allRows.IndexOf(afterObj) + 1;
                allRows.Insert(index, obj);
            }
            UpdatePosition(allRows);

            IObjectSpace os = collectionSource.ObjectSpace;
            IPosition objDetail = os.GetObject(obj);
            collectionSource.Add(objDetail);
        }

        /// <summary>
        /// Writes a Pos only where it differs, so rows already in place are not assigned again.
        /// </summary>
        private static void UpdatePosition(List<IPosition> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                IPosition entity = list[i];
                int v = i + 1;
                if (entity.Pos != v)
                    entity.Pos = v;
            }
        }
    }
}
