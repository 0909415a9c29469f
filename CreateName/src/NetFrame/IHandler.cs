namespace NetFrame.auto
{
    /// <summary>
    /// 消息处理者: 按一级协议分发到各自的处理者
    /// </summary>
    public interface IHandler
    {
        /// <summary>
        /// Gets one decoded message already routed here by its type and switches on its command.
        /// </summary>
        void MessageReceive(SocketModel model);
    }
}
