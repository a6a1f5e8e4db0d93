/*
 * Serializable structs holding two public values, A and B, either of two types or of one shared
 * type.
 */
using System;

namespace CmnGeneral
{
	[Serializable]
	public struct SimplePair<T1, T2>
	{
		public T1 A;
		public T2 B;

		public SimplePair( T1 a, T2 b )
		{
			A = a;
			B = b;
		}
	}

	[Serializable]
	public struct SimplePair<T>
	{
		public T A;
		public T B;

		public SimplePair( T a, T b )
		{
			A = a;
			B = b;
		}
	}

}
