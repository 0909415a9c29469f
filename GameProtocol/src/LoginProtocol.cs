namespace GameProtocol
{
    //Logincenter的协议.
    public class LoginProtocol
    {
        /// <summary>
        /// Requests are even and each response is the next odd value. -1 has no response code here.
        /// </summary>
        public const int LOGIN_GUEST_CREQ = 0;        //login with guest id

        public const int LOGIN_GUEST_SRES = 1;

        public const int LOGIN_PHONE_CREQ = 2;

        public const int LOGIN_PHONE_SRES = 3;          //响应用户登录

        public const int GUEST_REQUID_CREQ = 4;         //request for a guest UID

        public const int GUEST_REQUID_SRES = 5;         //response of a guest UID

        /// <summary>
        /// This is the only negative code here, so the opcode must be read as a signed int.
        /// </summary>
        public const int QUITGAME_CREQ = -1;          //游客退出游戏request,删除PLAY数据
    }

    /// <summary>
    /// Shares names with PromotionProtocol at different values: First_Charge_CREQ is 18 here and 2
    /// there. Use the class that matches the channel.
    /// </summary>
    public class UserProtocol
    {
        public const int UNLOCK_INFO_CREQ = 0;  //解锁信息

        public const int UNLOCK_INFO_SRES = 1;  //解锁信息

        /// <summary>
        /// 2 and 3 are unused.
        /// </summary>
        public const int ONLINE_CREQ = 4;

        public const int ONLINE_SRES = 5;

        public const int GETSKILL_CREQ = 6;     //获取能力值

        public const int GETSKILL_SRES = 7;     //获取能力值

        public const int GETPROPS_CREQ = 8;     //打开道具界面拿道具信息

        public const int GETPROPS_SRES = 9;     //得到道具信息

        public const int GET_TOTALGOLD_CREQ = 10;       //获取金币信息

        public const int GET_TOTALGOLD_SRES = 11;       //获取金币信息

        public const int GET_DEFEAT_LORD_CREQ = 12;

        public const int GET_DEFEAT_LORD_SRES = 13;

        public const int CHARGE_CREQ = 14;          // 支付请求

        public const int CHARGE_SRES = 15;          // 支付响应

        public const int Promotion_Notice_CREQ = 16;          // 一元购公告 请求

        public const int Promotion_Notice_SRES = 17;          // 一元购公告 响应

        public const int First_Charge_CREQ = 18;          // 是否是第一次充值 请求

        public const int First_Charge_SRES = 19;          // 是否是第一次充值 响应

        public const int Promotion_GetData_CREQ = 20;          // 获取更详细的促销数据 请求

        public const int Promotion_GetData_SRES = 21;          // 获取更详细的促销数据 响应

        public const int Promotion_LowCharge_CREQ = 22;          // 促销 低档位购买 请求

        public const int Promotion_LowCharge_SRES = 23;          // 促销 低档位购买 响应

        public const int Promotion_MidCharge_CREQ = 24;          // 促销 中档位购买 请求

        public const int Promotion_MidCharge_SRES = 25;          // 促销 中档位购买 响应

        public const int Promotion_HighCharge_CREQ = 26;          // 促销 高档位购买 请求

        public const int Promotion_HighCharge_SRES = 27;          // 促销 高档位购买 响应

        public const int Charge_ContinueLogin_Bonus_CREQ = 28;          // 充值连续登录 礼券 请求

        public const int Charge_ContinueLogin_Bonus_SRES = 29;          // 充值连续登录 礼券 响应
    }

    public class PromotionProtocol
    {
        public const int Promotion_Notice_CREQ = 0;          // 一元购公告 请求

        public const int Promotion_Notice_SRES = 1;          // 一元购公告 响应

        public const int First_Charge_CREQ = 2;          // 是否是第一次充值 请求

        public const int First_Charge_SRES = 3;          // 是否是第一次充值 响应

        /// <summary>
        /// 4 and 5 are skipped.
        /// </summary>
        public const int Promotion_GetData_CREQ = 6;          // 获取更详细的促销数据 请求

        public const int Promotion_GetData_SRES = 7;          // 获取更详细的促销数据 响应

        public const int Promotion_LowCharge_CREQ = 8;          // 促销 低档位购买 请求

        public const int Promotion_LowCharge_SRES = 9;          // 促销 低档位购买 响应

        public const int Promotion_MidCharge_CREQ = 10;          // 促销 中档位购买 请求

        public const int Promotion_MidCharge_SRES = 11;          // 促销 中档位购买 响应

        public const int Promotion_HighCharge_CREQ = 12;          // 促销 高档位购买 请求

        public const int Promotion_HighCharge_SRES = 13;          // 促销 高档位购买 响应

        public const int Charge_ContinueLogin_Bonus_CREQ = 14;          // 充值连续登录 礼券 请求

        public const int Charge_ContinueLogin_Bonus_SRES = 15;          // 充值连续登录 礼券 响应
    }
    //SchoolType :	1-复旦 2-台大 3-港大 4-清华 5-北大 6-耶鲁 7-麻省理工 8-巴黎高师 9-剑桥 10-牛津 11-哈佛 12-无学历
    public enum SchoolType : byte
    {
        /// <summary>
        /// Numbering starts at 1, so default(SchoolType), which is 0, names no school. An unset
        /// field reads 0, not NoSchool.
        /// </summary>
        Fudan = 1,
        Taiwan = 2,
        Hongkong = 3,
        Tsinghua = 4,
        Beijing = 5,
        Yale = 6,
        MIT = 7,
        ParisFirst = 8,
        Cambridge = 9,
        Oxford = 10,
        Harvard = 11,
        /// <summary>
        /// This is the highest named value. Casting any other byte up to 255 still compiles and
        /// gives an unnamed value.
        /// </summary>
        NoSchool = 12
    }

}
