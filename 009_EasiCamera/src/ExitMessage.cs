/*
 * Handles window message key 32769 by running the close command only when param equals the numeric
 * value of the current app type.
 */
using System;

namespace EasiCamera
{
    [WindowMessage(FunctionKey = 32769)]
    public sealed class ExitMessage : IWindowMessageAction
    {
        public void Execute(int param)
        {
            Sytazo.IO.Log.Info($@"ExitMessage received with param: {param}");
            if ((int)EC.AppConfig.CurrentAppType.Type == param)
            {
                ECCommands.ExecuteCommand(ECCommands.Close);
            }
        }
    }
}
