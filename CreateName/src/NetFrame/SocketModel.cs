/*
 * Carries one network message: the handler code, area, command and an untyped body that
 * MessageEncoding writes as JSON with its type name.
 */
namespace NetFrame.auto
{
    /// <summary>
    /// 网络消息模型: 一级协议(type), 区域(area), 二级协议(command), 消息体(message)
    /// </summary>
    public class SocketModel
    {
        public byte type;
        public int area;
        public int command;
        public object message;

        public SocketModel() { }

        public SocketModel(byte type, int area, int command, object message)
        {
            this.type = type;
            this.area = area;
            this.command = command;
            this.message = message;
        }
    }
}
