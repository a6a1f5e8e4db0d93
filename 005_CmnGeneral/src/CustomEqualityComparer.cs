/*
 * Adapts two delegates to IEqualityComparer<T> so that hashed collections can use ad hoc equality;
 * the hash delegate must return equal codes for values the equality delegate treats as equal.
 */
using System;
using System.Collections.Generic;

namespace CmnGeneral
{
    public class CustomEqualityComparer<T> : IEqualityComparer<T>
    {
        protected Func<T, T, bool> m_Equals;
        protected Func<T, int> m_GetHashCode;

        public CustomEqualityComparer(Func<T, T, bool> equals, Func<T, int> getHashCode)
        {
            m_Equals = equals;
            m_GetHashCode = getHashCode;
        }

        public bool Equals(T x, T y)
        {
            return m_Equals.Invoke(x, y);
        }

        public int GetHashCode(T obj)
        {
            return m_GetHashCode.Invoke(obj);
        }
    }
}
