/*
 * Declares a disposable interface tagged PrilelixWebInterface, whose members vary the return type,
 * an optional string token, and out or ref int parameters.
 */
using System;
using System.Threading.Tasks;

namespace CmnWebAPI
{
    // Test methods
    [PrilelixWebInterface]
    public interface ITestInterface : IDisposable
    {
        void Test1();
        void Test2(string token);
        void Test3a(string token, out int extra);
        void Test3b(out int extra);
        void Test4a(string token, ref int extra);
        void Test4b(ref int extra);
        string Test5();
        string Test6(string token);
        string Test7a(string token, out int extra);
        string Test7b(out int extra);
        string Test8a(string token, ref int extra);
        string Test8b(ref int extra);

        /// <summary>
        /// The async forms return Task or Task&lt;string&gt;, each with or without a token.
        /// </summary>
        Task AsyncTest1();
        Task AsyncTest2(string token);
        Task<string> AsyncTest3();
        Task<string> AsyncTest4(string token);
    }
}
