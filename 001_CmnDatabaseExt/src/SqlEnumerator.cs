/*
 * Forwards to an inner enumerator. Any exception from MoveNext, Current or Reset is rethrown as a
 * new Exception whose message contains the SQL, with the original as InnerException.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace CmnDatabaseExt {
  /// <summary>
  ///   Provides enumeration access to the results of a SQL query.
  /// </summary>
  /// <typeparam name="T">Enumeration type</typeparam>
  public class SqlEnumerator<T>: IEnumerator<T>, IEnumerator {

		private String m_Sql;
		private IEnumerator<T> m_Enumerator;

		public SqlEnumerator(String sql, IEnumerator<T> enumerator) {
			m_Sql = sql;
			m_Enumerator = enumerator;
		}

		public T Current {
			get {
				try {
					return m_Enumerator.Current;
				} catch (Exception ex) {
					throw new Exception(String.Format("Error enumerating SQL:\n{0}", m_Sql), ex);
				}
			}
		}

		public void Dispose() {
			// Dispose is forwarded without wrapping, so its exceptions carry no SQL text.
			m_Enumerator.Dispose();
		}

		Object IEnumerator.Current {
			get { return Current; }
		}

		public bool MoveNext() {
			try {
				return m_Enumerator.MoveNext();
			}	catch (Exception ex) {
				throw new Exception(String.Format("Error enumerating SQL:\n{0}", m_Sql), ex);
			}
		}

		public void Reset() {
			try {
				m_Enumerator.Reset();
			} catch (Exception ex) {
				throw new Exception(String.Format("Error enumerating SQL:\n{0}", m_Sql), ex);
			}
		}

	}

}
