/*
 * Event data holding a single flag that reports whether an external note application is running.
 */
using System;

namespace EasiCamera
{
    public class EasiNoteStatusEventArgs:System.EventArgs
    {
        public bool IsRunning { get; set; }
    
    }
}
