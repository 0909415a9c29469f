/*
 * Enums for experience card and prop types in the game protocol.
 */
namespace GameProtocol
{
    //经验卡类型
    public enum ExpType
    {
        NoCald,
        Exp1_2,
        Exp1_5,
        Exp2,
        Exp3
    }

    //道具类型
    public enum RyType
    {
        NoType
    }
}
