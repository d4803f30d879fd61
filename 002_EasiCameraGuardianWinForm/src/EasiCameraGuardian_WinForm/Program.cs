using System;
using System.Windows.Forms;
using Sytazo.Composition;
using EasiCamera.Communication.Remoting;

namespace EasiCameraGuardian_WinForm
{
    internal static class Program
    {
        /// <summary>
        /// Runs the hidden form, which also serves <see cref="IGuardian"/> to EasiCamera over .NET
        /// Remoting.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            var form = new Form1();
            Container.Current.Set<IGuardian>(form);
            RemotingGuardianServer.Start();
            Application.Run(form);
        }
    }
}
