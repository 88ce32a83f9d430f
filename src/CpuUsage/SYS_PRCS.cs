using System.Collections.Generic;

using ZalviTo;

namespace ZalviTo.CpuUsage
{
    /// <summary>
    /// PROCESS LIST
    /// </summary>
    class PrcList : List<ProcessInfo>
    {
        /// <summary>
        /// Null entries of the array are skipped, so the list never holds null.
        /// </summary>
        public PrcList(ProcessInfo[] list)
        {
            foreach (ProcessInfo poz in list)
            {
                if (poz != null) Add(poz);
            }
        }

        public class SortByUsage : IComparer<ProcessInfo>
        {
            public int Compare(ProcessInfo p1, ProcessInfo p2)
            {
                // Nulls sort last; otherwise a higher CpuUsageNumber comes first, e.g. 40.0 before
                // 12.5.
                if (p1 == null) return p2 == null ? 0 : 1;
                if (p2 == null) return -1;
                return p2.CpuUsageNumber.CompareTo(p1.CpuUsageNumber);
            }
        }
    }

    class ProcessInfo
    {
        public string Name;
        public string CpuUsage;
        public double CpuUsageNumber;
        public int ID;

        public long OldCpuUsage;

        public ProcessInfo()
        {

        }
    }
}
