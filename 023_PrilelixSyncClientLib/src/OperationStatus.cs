/*
 * Pairs an enum operation code with a task and a WPF window; the constructor leaves all three
 * unset.
 */
using System;
using System.Threading.Tasks;
using System.Windows;

namespace PrilelixSyncClientLib
{
    class OperationStatus<OpType> where OpType : Enum
    {
        public OpType OpCode { get; set; }
        public Task OpTask { get; set; }
        public Window MainWindow { get; set; }

        public OperationStatus()
        {

        }
    }
}
