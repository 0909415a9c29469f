/*
 * Outcome of using an egg or updown: 1 success, -1 shortage.
 */
namespace GameProtocol.OpCode  //供游戏里边直接使用的code
{
    public enum USE_EGG_UPDOWN_SRES
    {
        USE_OK = 1,
        NOT_ENOUGH = -1    //鸡蛋不足
    }
}
