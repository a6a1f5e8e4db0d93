/*
 * Debugging and logging helpers: formatted Trace output, an exception factory, an expression that
 * traces a value while compiled code runs, and log4net error logging with full exception chains. A
 * TextReader wrapper also remembers the most recent characters read through it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq.Expressions;
using System.Reflection;
using log4net;

namespace CmnGeneral
{
    public static class DebugHelp
    {
        /// <summary>
        /// Uses Trace.Write without a line break, so the format must supply one, as TraceValueExpr
        /// does with "\n".
        /// </summary>
        public static void TRACE(string format, params Object[] parameters)
        {
            Trace.Write(String.Format(format, parameters));
        }

        public static void TRACE(this Object obj)
        {
            Trace.WriteLine(obj.ToString());
        }

        public static Exception NEW_EXCEPTION(string format, params Object[] parameters)
        {
            return new Exception(String.Format(format, parameters));
        }

        /// <summary>
        /// The description is formatted once, when the expression is built. At run time the value
        /// is boxed to object and written as "description: value". The block's type is void, so it
        /// works as a statement and does not pass expr's value on.
        /// </summary>
        public static Expression TraceValueExpr(this Expression expr, string descriptionFormat, params object[] parameters)
        {
            string description = String.Format(descriptionFormat, parameters);
            var _args = Expression.Parameter(typeof(object[]), "args");
            return Expression.Block(new[] { _args },
                    Expression.Assign(_args, Expression.New(typeof(Object[]).GetConstructor(new[] { typeof(Int32) }), Expression.Constant(2))),
                    Expression.Assign(Expression.ArrayAccess(_args, Expression.Constant(0)), Expression.Constant(description)),
                    Expression.Assign(Expression.ArrayAccess(_args, Expression.Constant(1)), Expression.ConvertChecked(expr, typeof(Object))),
                    Expression.Call(typeof(DebugHelp).GetMethod("TRACE", new Type[] { typeof(string), typeof(object[]) }),
                        Expression.Constant("{0}: {1}\n"), _args)
                );
        }

        /// <summary>
        /// Logs at error level with the full exception chain, prefixed by the formatted message
        /// when format is given.
        /// </summary>
        public static void StdException(this ILog log, Exception ex, string format = null, params object[] parameters)
        {
            string exFormat = ex.ToStringDetailed();
            if (format!=null)
            {
                log.ErrorFormat("{0}: {1}", String.Format(format, parameters), exFormat);
            }
            else
            {
                log.Error(exFormat);
            }
        }

        /// <summary>
        /// Recurses through the chain: an AggregateException adds one "Sub-exception:" entry per
        /// inner exception, and any other exception appends its InnerException as "Inner
        /// exception:", so nested chains expand to the bottom.
        /// </summary>
        public static string ToStringDetailed(this Exception ex)
        {
            string ret;
            if (ex is AggregateException)
            {
                AggregateException aex = (AggregateException)ex;
                System.Text.StringBuilder sb = new System.Text.StringBuilder(ex.ToString());
                foreach (var subex in aex.InnerExceptions)
                {
                    sb.AppendLine("Sub-exception: " + subex.ToStringDetailed());
                }
                ret = sb.ToString();
            }
            else
            {
                ret = ex.ToString();
                if (ex.InnerException != null)
                {
                    ret += String.Format("\r\nInner exception: {0}", ex.InnerException.ToStringDetailed());
                }
            }
            return ret;
        }

        /// <summary>
        /// Passes reads through to the wrapped reader and keeps the last MAX_CHARS characters in
        /// m_CharQueue, dropping the oldest once the count exceeds the limit. Disposing this reader
        /// disposes the wrapped one.
        /// </summary>
        public class TextReaderInspect : TextReader
        {
            protected const int MAX_CHARS = 16384;
            protected TextReader m_BaseReader;
            protected Queue<char> m_CharQueue = new Queue<char>(MAX_CHARS+1);
            /// <summary>
            /// Marks a character that has been peeked and recorded. Example: Peek records 'a', a
            /// second Peek records nothing, Read returns 'a' without recording it and clears the
            /// flag, and the next Read records 'b'.
            /// </summary>
            protected bool m_bPeek;

            public TextReaderInspect(TextReader baseReader)
            {
                m_BaseReader = baseReader;
            }

            protected override void Dispose(bool disposing)
            {
                m_BaseReader.Dispose();
            }

            public override Int32 Peek()
            {
                int ret = m_BaseReader.Peek();
                // End of input (-1) is never recorded and leaves the flag unchanged.
                if (ret >= 0)
                {
                    if (!m_bPeek)
                    {
                        m_CharQueue.Enqueue(unchecked((char)ret));
                        if (m_CharQueue.Count > MAX_CHARS)
                        {
                            m_CharQueue.Dequeue();
                        }
                    }
                    m_bPeek = true;
                }
                return ret;
            }

            public override Int32 Read()
            {
                int ret = m_BaseReader.Read();
                if (ret >= 0)
                {
                    if (!m_bPeek)
                    {
                        m_CharQueue.Enqueue(unchecked((char)ret));
                        if (m_CharQueue.Count > MAX_CHARS)
                        {
                            m_CharQueue.Dequeue();
                        }
                    }
                    m_bPeek = false;
                }
                return ret;
            }
        }
    }
}
