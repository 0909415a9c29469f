using GameProtocol;

/// <summary>
/// 提交使用的道具
/// </summary>
public class SubmitUsedPropMsg
{
    public string uid;
    /// <summary>
    /// NoType and NoCald are the "nothing chosen" values of these enums.
    /// </summary>
    public RyType rytype;
    public ExpType exptype;
}

namespace Send
{
    /// <summary>
    /// 验证码消息
    /// </summary>
    public class VerifyCodeMsg
    {
        public string verifyCode;
    }
}
