/*
 * Adapts a non-generic IEnumerator to IEnumerator<T>, forwarding MoveNext and Reset and passing
 * each Current through a converter. The default converter is a plain cast, which throws
 * InvalidCastException on a mismatched element.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace CmnGeneral
{
	public struct LambdaEnumerator<T> : IEnumerator<T>
	{
		private Func<object, T> m_Converter;
		private IEnumerator m_Enumerator;

		public LambdaEnumerator( IEnumerator enumerator, 
			Func<object, T> converter = null )
		{
			m_Enumerator = enumerator;
			m_Converter = converter == null ? obj => (T)obj : converter;
		}

		public void Dispose()
		{
			// If the underlying enumerator implements IDisposable, this method will call the underlying Dispose method.

			if( m_Enumerator != null )
			{
				if( m_Enumerator is System.IDisposable )
					( (System.IDisposable)m_Enumerator ).Dispose();
				m_Enumerator = null;
			}
		}

		public T Current
		{
			// The converter runs on every read of Current, not once per element.
			get { return m_Converter( m_Enumerator.Current ); }
		}
		object System.Collections.IEnumerator.Current
		{
			get { return Current; }
		}

		public bool MoveNext()
		{
			return m_Enumerator.MoveNext();
		}

		public void Reset()
		{
			m_Enumerator.Reset();
		}

	}
}
