/// <summary>
/// 客户端发送的一级协议(旧名)
/// </summary>
public enum ClientSendType : byte
{
    /// <summary>
    /// These values match the handler codes in PhotonConnect.GetHandler: 0 login, 1 user, 2 match,
    /// 4 fight, 6 boss fight, 7 robot fight.
    /// </summary>
    PLAYER_LOG_OUT = 0,
    GAME_CHALLENGE = 1,
    BEFORE_MATCH = 2,
    BATTLE_END = 4,
    BOSS_BATTLE_END = 6,
    AI_BATTLE_END = 7
}

/// <summary>
/// 二级协议(旧名)
/// </summary>
public enum OpCode
{
    GAME_BEFORE_MATCH = 0,          //MatchProtocol.ENTER_CREQ
    GAME_ENTER_MATCHING = 8,        //UserProtocol.GETPROPS_CREQ
    GAME_START_BOSS = 12,           //UserProtocol.GET_DEFEAT_LORD_CREQ
    CALLBACK_QUESTION = 26          //NORMAL_GAMING_QUITROOM_OK_CREQ
}

public enum EnumMessageType
{
    AccountInfo = 0
}

public class AccountOperationType
{
    /// <summary>
    /// A plain int constant rather than an enum member, so it can be passed as a command with no
    /// cast.
    /// </summary>
    public const int Account_Login = 2;     //LoginProtocol.LOGIN_PHONE_CREQ
}

public enum DataProtocalType
{
    RESTROOM_INFO_ALL = 4
}

public enum SocketCommandType
{
    YOU_ACCEPT_PK = 10,
    YOU_REFUSE_PK = 12
}
