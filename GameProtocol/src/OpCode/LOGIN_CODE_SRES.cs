namespace GameProtocol.OpCode
{
    public enum LOGIN_CODE_SRES  //登陆状态
    {
        ACCOUNT_NOTEXIST = -1, //此账户不存在
        ACCOUNT_ONLINE_ING = -2,  //游戏中
        PWD_ERROR = -3, //密码错误
        PARAMETER_EMPTY = -4, //协议字段为空
        /// <summary>
        /// LOGIN_OK is 0, the default, so an unset status reads as success.
        /// </summary>
        LOGIN_OK = 0, //可登录
    }
}
