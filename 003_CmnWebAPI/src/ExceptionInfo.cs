using System;
using System.Runtime.Serialization;

namespace CmnWebAPI
{
    /// <summary>
    /// An exception as it travels back to the caller: its type, message, stack trace and inner
    /// exception. ToException makes an exception to throw on the caller's side, of the same type
    /// when that type can be loaded there and takes a message and an inner exception, else a plain
    /// Exception; the far side's stack trace goes into its Data.
    /// </summary>
    [DataContract]
    public class ExceptionInfo
    {
        [DataMember]
        public string TypeName;
        [DataMember]
        public string Message;
        [DataMember]
        public string StackTrace;
        [DataMember]
        public ExceptionInfo InnerException;

        public ExceptionInfo()
        {
        }

        public ExceptionInfo(Exception ex)
        {
            TypeName = ex.GetType().AssemblyQualifiedName;
            Message = ex.Message;
            StackTrace = ex.StackTrace;
            InnerException = ex.InnerException == null ? null : new ExceptionInfo(ex.InnerException);
        }

        public Exception ToException()
        {
            Exception inner = InnerException?.ToException();
            Exception result = null;
            Type type = TypeName == null ? null : Type.GetType(TypeName, false);
            if (type != null && typeof(Exception).IsAssignableFrom(type))
            {
                var ctor = type.GetConstructor(new[] { typeof(string), typeof(Exception) });
                if (ctor != null)
                {
                    result = (Exception)ctor.Invoke(new object[] { Message, inner });
                }
            }
            if (result == null)
            {
                result = new Exception(Message, inner);
            }
            result.Data["RemoteStackTrace"] = StackTrace;
            return result;
        }
    }
}
