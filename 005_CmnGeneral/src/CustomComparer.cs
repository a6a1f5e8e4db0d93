/*
 * Wraps one comparison delegate as both generic and non-generic IComparer. The object overload
 * casts both arguments to T, so arguments of another type throw InvalidCastException.
 */
using System;

namespace CmnGeneral
{
    public class CustomComparer<T> : System.Collections.IComparer, System.Collections.Generic.IComparer<T>
    {
        protected Func<T, T, int> m_Compare;

        public CustomComparer(Func<T, T, int> compare)
        {
            m_Compare = compare;
        }

        public int Compare(T x, T y)
        {
            return m_Compare.Invoke(x, y);
        }

        public int Compare(object x, object y)
        {
            return Compare((T)x, (T)y);
        }
    }
}
