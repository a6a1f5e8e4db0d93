/*
 * Data contract pairing ExceptionInfo error details with an output of type T.
 */
using System.Net.Http;
using System.Runtime.Serialization;

namespace CmnWebAPI
{
    [DataContract]
    public struct OutputWrapper<T>
    {
        [DataMember]
        public ExceptionInfo Error;
        [DataMember]
        public T Output;
    }
}
