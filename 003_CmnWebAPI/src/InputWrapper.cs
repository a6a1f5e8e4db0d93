/*
 * Serializable data contract pairing a method name with an input of type T.
 */
using System.Runtime.Serialization;

namespace CmnWebAPI
{
    [DataContract]
    public struct InputWrapper<T>
    {
        [DataMember]
        public string MethodName;
        [DataMember]
        public T Input;
    }
}
