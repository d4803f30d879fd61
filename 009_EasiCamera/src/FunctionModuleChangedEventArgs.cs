/*
 * Event data carrying the previous and the new FunctionModule when the active module changes.
 */
using System;

namespace EasiCamera
{
    public class FunctionModuleChangedEventArgs : System.EventArgs
    {
        public FunctionModule OldFunctionModule { get; set; }
        public FunctionModule NewFunctionModule { get; set; }
    }
}
