using System;

namespace CmnWebAPI
{
    /// <summary>
    /// Marks an interface whose methods are called remotely.
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface, Inherited = false)]
    public class PrilelixWebInterfaceAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks the class that receives calls of the named interface and passes them to its
    /// implementation.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class PrilelixRpcStubAttribute : Attribute
    {
        public Type InterfaceType { get; private set; }

        public PrilelixRpcStubAttribute(Type interfaceType)
        {
            InterfaceType = interfaceType;
        }
    }

    /// <summary>
    /// Marks the class that implements the named interface by sending each call to a remote stub.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class PrilelixRpcProxyAttribute : Attribute
    {
        public Type InterfaceType { get; private set; }

        public PrilelixRpcProxyAttribute(Type interfaceType)
        {
            InterfaceType = interfaceType;
        }
    }
}
