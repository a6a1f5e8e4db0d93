using System.Linq; 
using System.Windows.Forms;

namespace PelroTo
{
    public class clsRunningAverage
    {
	    public const ushort c_uPtsToAvg = 10;
        private ushort m_uMaxPtsToAvg = c_uPtsToAvg;
        private double[] m_dValues = null;
        private double m_dSum;
        private ushort m_uIndex;
        private ushort m_uNumPntsInAvgArray;
        private double m_dAvg;
        private bool m_bFilter;

        public double dAvg
        {
            set { m_dAvg = value; }
            get { return m_dAvg; }
        }

        public double[] dValues
        {
            get { return m_dValues; }
        }
    
        public ushort uNumValues
        {
            get { return m_uNumPntsInAvgArray; }

        }

        public ushort uMaxPtsToAvg
        {
            set
            {
                m_uMaxPtsToAvg = value;
                // The values array grows with the number of points to average.
                if (m_uMaxPtsToAvg > m_dValues.Length)
                    System.Array.Resize(ref m_dValues, m_uMaxPtsToAvg);
            }
            get { return m_uMaxPtsToAvg; }
        }

        public bool Filter
        {
            set { m_bFilter = value; }
        }

        public int IndexOfOldestValue
        {
            get { return m_uIndex; }
        }

        public double Sum
        {
            get { return m_dSum; }
        }

        /// <summary>
        /// Stores data in order to remmeber and thus calculate a running average.
        /// The array of values in this class is considered circular
        /// (don’t allocate more values than the size of the array)
        /// </summary>
        public clsRunningAverage()
        {
            m_dValues = new double[c_uPtsToAvg];
            vReset();
        }

        /// <summary>
        /// Stores data in order to remmeber and thus calculate a running average.
        /// The array of values in this class is considered circular
        /// (don’t allocate more values than the size of the array)
        /// </summary>
        /// <param name="uMaxPtsToAvg"></param>
        public clsRunningAverage(ushort uMaxPtsToAvg)
        {
            m_dValues = new double[uMaxPtsToAvg];
            vReset();
            m_uMaxPtsToAvg = uMaxPtsToAvg;
        }

        public void vReset()
        {
            m_dAvg = 0;
            m_dSum = 0;
            m_uIndex = 0;
            m_uNumPntsInAvgArray = 0;

            for(int i = 0; i < m_dValues.Length; i++)
                m_dValues[i] = 0;
        }

        public double dRunningAvg(double dNewValue)
        {
            if (m_uMaxPtsToAvg <= 1) //If the Maximum number of Values that should be average is smaller than or equal to 1 simply saving the new Value.
            {
                m_dValues[m_uIndex] = dNewValue;
                m_dAvg = dNewValue;
            }
            else
            {
                if (m_bFilter && m_uMaxPtsToAvg > 4 && m_uNumPntsInAvgArray >= m_uMaxPtsToAvg)
                {
                    m_dSum = m_dSum - m_dValues[m_uIndex] + dNewValue;
                    m_dValues[m_uIndex] = dNewValue;
                    m_dAvg = dSort_avg();
                }
                else
                {
                    m_dSum = m_dSum - m_dValues[m_uIndex]; //Substracting the oldest Value and thus deleting it from the Sum.
                    m_dValues[m_uIndex] = dNewValue; //Overwriting the oldest Value with the new Value.
                    m_dSum = m_dSum + dNewValue; //Adding the new Value to to the numbers already in the sum.

                    if (m_uNumPntsInAvgArray < m_uMaxPtsToAvg)
                    {
                        m_uNumPntsInAvgArray++;
                    }

                    m_dAvg = m_dSum / m_uNumPntsInAvgArray;
                }

                if (++m_uIndex >= m_uMaxPtsToAvg)
                {
                    m_uIndex = 0;
                }
            }
            return m_dAvg;
        }

        /// <summary>
        /// Most recent value stored in the class.
        /// </summary>
        /// <returns></returns>
        public double dValue()
        {
            int index;
            if (m_uMaxPtsToAvg <= 1)
            {
                index = 0;
            }
            else
            {
                if (m_uIndex == 0)
                {
                    index = m_uMaxPtsToAvg - 1;
                }
                else
                {
                    index = m_uIndex - 1;
                }
            }
            return m_dValues[index];
        }

        /// <summary>
        /// Oldest value stored in the class.
        /// </summary>
        /// <returns></returns>
        public double dOldestValue()
        {
            double dValue;
            if (m_uNumPntsInAvgArray < m_uMaxPtsToAvg)
            {
                dValue = m_dValues[0];
            }
            else
            {
                dValue = m_dValues[m_uIndex];
            }
            return dValue;
        }

        /// <summary>
        /// Last previous value stored in the class.
        /// </summary>
        /// <returns></returns>
        public double dPrevValue()
        {
            int index;
            if (m_uMaxPtsToAvg <= 1)
            {
                index = 0;
            }
            else
            {
                if (m_uIndex == 0)
                {
                    index = m_uMaxPtsToAvg - 2;
                }
                else if (m_uIndex == 1)
                {
                    index = m_uMaxPtsToAvg - 1;
                }
                else
                {
                    index = m_uIndex - 2;
                }
            }
            return m_dValues[index];
        }

        /// <summary>
        /// Copies the recorded values and sort them from the lowest to the highest value.
        /// Next it calculates an average averaging all but the two highest and two lowest values.
        /// </summary>
        /// <returns></returns>
        private double dSort_avg()
        {
            int i;
            bool sorted;
            double tempvalue, avg;
            double[] dTempValues = new double[m_uMaxPtsToAvg];

            for (i = 0; i < m_uMaxPtsToAvg; i++)
                dTempValues[i] = m_dValues[i]; //Copying all recorded values to a temporary array to sort them.

            sorted = false;

            while (!sorted)
            {
                sorted = true; //setting sort flag; if loop below no sorting is necessary hece sort flag remains true and while loop
                               //is exited.

                for (i = 0; i < dTempValues.Length - 1; i++)
                {
                    if (dTempValues[i] > dTempValues[i + 1]) // compare the two neighbouring indices of the array
                    {
                        sorted = false; //Values are not properly sorted hence trigger new run of while loop.
                        tempvalue = dTempValues[i]; //store value to change index
                        dTempValues[i] = dTempValues[i + 1]; //first value takes up content of sorted value
                        dTempValues[i + 1] = tempvalue; //new index of second takes up content of first value
                    }
                }
            }

            avg = 0;
            for (i = 2; i < dTempValues.Length - 2; i++)
            {
                avg = avg + dTempValues[i];
            }
            avg = avg / (dTempValues.Length - 4);

            return avg;
        }



        /// <summary>
        /// Return average of the first half of the stored values
        /// </summary>
        /// <returns></returns>
        public double dAvg_first_half()
        {
            double dAvg = 0;
            int i;
            int half = m_uNumPntsInAvgArray / 2;
            if (half > 0)
            {
                dAvg = 0;
                for (i = 0; i < half; i++)
                {
                    dAvg = dAvg + m_dValues[i];
                }
                dAvg = dAvg / half;
            }
            return dAvg;
        }

        /// <summary>
        /// Return average of the second half of the stored values
        /// </summary>
        /// <returns></returns>
        public double dAvg_second_half()
        {
            double dAvg = 0;
            int i;
            int half = m_uNumPntsInAvgArray / 2;
            if (half > 0)
            {
                dAvg = 0;
                for (i = half; i < m_uNumPntsInAvgArray; i++)
                {
                    dAvg = dAvg + m_dValues[i];
                }
                dAvg = dAvg / (m_uNumPntsInAvgArray - half);
            }
            return dAvg;
        }
    }
}
