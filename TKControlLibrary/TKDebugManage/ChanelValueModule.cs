/*
 * Holds the filter statistics for one channel: the count, the sum, the largest and smallest value,
 * and the current filter value, as plain read-write properties with no logic of their own.
 */
using System.Runtime.ConstrainedExecution;

namespace TKControlLibrary.TKDebugManage
{
    public class ChanelValueModule
    {
        int filterCount;
        int filterSum;
        /// <summary>
        /// The maximum starts at the lowest int and the minimum at the highest, so any real value
        /// lies above the maximum and below the minimum.
        /// </summary>
        int maxFilter = int.MinValue;
        int minFilter = int.MaxValue;
        int filterValue;
        public int FilterCount { get => filterCount; set => filterCount = value; }
        public int FilterSum { get => filterSum; set => filterSum = value; }
        public int MaxFilter { get => maxFilter; set => maxFilter = value; }
        public int MinFilter { get => minFilter; set => minFilter = value; }
        public int FilterValue { get => filterValue; set => filterValue = value; }

        

    }
}
