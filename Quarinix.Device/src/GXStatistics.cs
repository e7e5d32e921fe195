using System;

namespace Quarinix.Device
{
    /// <summary>
    /// Read and write counts of a device or a property, and the execution times in
    /// milliseconds.
    /// </summary>
    public class GXStatistics
    {
        int m_ReadCount, m_ReadFailCount, m_WriteCount, m_WriteFailCount;
        double m_ExecutionTime, m_ExecutionTotal;

        public int ReadCount
        {
            get
            {
                return m_ReadCount;
            }
        }

        public int ReadFailCount
        {
            get
            {
                return m_ReadFailCount;
            }
        }

        public int WriteCount
        {
            get
            {
                return m_WriteCount;
            }
        }

        public int WriteFailCount
        {
            get
            {
                return m_WriteFailCount;
            }
        }

        /// <summary>
        /// Duration of the last read or write.
        /// </summary>
        public double ExecutionTime
        {
            get
            {
                return m_ExecutionTime;
            }
        }

        /// <summary>
        /// Average duration of the reads and writes.
        /// </summary>
        public double ExecutionAverage
        {
            get
            {
                int count = m_ReadCount + m_WriteCount;
                return count == 0 ? 0 : m_ExecutionTotal / count;
            }
        }

        /// <summary>
        /// Counts a read or a write that succeeded or failed, and how long it took.
        /// </summary>
        internal void Add(bool read, bool succeeded, double time)
        {
            if (succeeded)
            {
                if (read)
                {
                    ++m_ReadCount;
                }
                else
                {
                    ++m_WriteCount;
                }
                m_ExecutionTime = time;
                m_ExecutionTotal += time;
            }
            else if (read)
            {
                ++m_ReadFailCount;
            }
            else
            {
                ++m_WriteFailCount;
            }
        }

        public void Reset()
        {
            m_ReadCount = m_ReadFailCount = m_WriteCount = m_WriteFailCount = 0;
            m_ExecutionTime = m_ExecutionTotal = 0;
        }
    }
}
