/*
 * Builds an IEnumerable<T> from a factory delegate that is called afresh on each GetEnumerator, so
 * each foreach gets whatever enumerator the factory returns at that moment.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace CmnGeneral
{
	public struct LambdaEnumerable<T> : IEnumerable<T>
	{
		private System.Func<IEnumerator<T>> m_GetEnumerator;

		public LambdaEnumerable( System.Func<IEnumerator<T>> getEnumerator )
		{
			m_GetEnumerator = getEnumerator;
		}

		public IEnumerator<T> GetEnumerator()
		{
			return m_GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

	}
}
