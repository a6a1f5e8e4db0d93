/*
 * Wraps a query result so that every enumerator it hands out carries the SQL text, for use in
 * error messages.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace CmnDatabaseExt {
  /// <summary>
  ///   Provides enumeration access to the results of a SQL query.
  /// </summary>
  /// <typeparam name="T">Enumeration type</typeparam>
  public class SqlEnumerable<T>: IEnumerable<T> {

		private String m_Sql;
		private IEnumerable<T> m_Enumerable;

		public SqlEnumerable(String sql, IEnumerable<T> enumerable) {
			m_Sql = sql;
			m_Enumerable = enumerable;
		}

		public IEnumerator<T> GetEnumerator() {
			// Each call wraps a fresh inner enumerator. Repeated enumeration works only if the
			// inner sequence allows it.
			return new SqlEnumerator<T>(m_Sql, m_Enumerable.GetEnumerator());
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}

	}

}
