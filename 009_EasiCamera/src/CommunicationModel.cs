namespace EasiCamera
{
    public class CommunicationModel
    {
        /// <summary>
        /// Success is the first member, so it is this enum's default value (0). CmdSuccess means
        /// the command was sent but may not have run.
        /// </summary>
        public enum SendDataResult
        {
            Success,
            /// <summary>
            /// 命令发送成功，但可能因为某些因素而未执行
            /// </summary>
            CmdSuccess,
            /// <summary>
            /// 程序异常未能启动
            /// </summary>
            ProgramCannotStart,
            /// <summary>
            /// 机器上的exe文件不存在
            /// </summary>
            FileNotExist,
            /// <summary>
            /// 配置文件中不存在该路径，未安装此进程
            /// </summary>
            ProgramNotInstall,
            /// <summary>
            /// 程序未启动
            /// </summary>
            ProgramNotRunning,
            /// <summary>
            /// 程序端口未启动，连接失败
            /// </summary>
            ProgramServerConnectFail,
            /// <summary>
            /// 其他异常
            /// </summary>
            OtherException,
            AllFilePathNotFound,
        };
    }
}
