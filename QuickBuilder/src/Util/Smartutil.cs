using System;
using Infragistics.Win.UltraWinTree;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;

namespace QuickBuilder.Util
{
    public class SmartUtil
    {
         /// <summary>
         /// Orders tools by caption text with a culture-sensitive string compare; Bisect relies on
         /// the collection being sorted by this same ordering.
         /// </summary>
         public static int Compare(ToolBase x, ToolBase y)
        {
            return x.SharedProps.Caption.CompareTo(y.SharedProps.Caption);
        }

        /// <summary>
        /// assume source contains a sorted list. we use
        /// a binary search to bisect -- ie. find a location
        /// to add things.
        /// </summary>
        /// <param name="sic"></param>
        /// <param name="i"></param>
        /// <returns></returns>
        public static int Bisect(ToolsCollection sic, ToolBase i)
        {
            int floor = 0;
            int ceiling = sic.Count - 1;
            int answer = -1;
            while (floor <= ceiling)
            {
                int mid = (floor + ceiling) / 2;
                int comp = Compare(sic[mid], i);
                // An equal caption returns that index, so a duplicate goes next to the existing
                // tool rather than at a fixed side.
                if (comp == 0)
                    return mid;
                else if (comp < 0)       // hit too low
                {
                    floor = mid + 1;
                }
                else
                {
                    ceiling = mid - 1;   // hit too high
                }
            }
            // Not found: floor is the index where i keeps the order, e.g. captions A,C,E and i=D
            // end with floor 2; an empty collection gives 0.
            answer = floor;   // return the nominal spot
            return answer;
        }
    }
}
