/*
 * Serializable account record joining credentials and profile with a login result, where LOGIN_OK
 * is 0 and each failure code is negative.
 */
using System;
using GameProtocol.OpCode;

namespace GameProtocol.dto
{
    [Serializable]
    public class AccountInfoDTO
    {
        public string uid;
        public string phoneNr;
        public string password;
        public string name;
        public int level;
        public int headid;
        public string honor_name;
        public LOGIN_CODE_SRES login_status;   //登陆状态
    }
}
