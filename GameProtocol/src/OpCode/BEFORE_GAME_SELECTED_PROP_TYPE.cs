/*
 * Pre-match experience card choice: 1 to 4 pick a card, -1 picks none.
 */
namespace GameProtocol.OpCode
{
    public enum BEFORE_GAME_SELECTED_PROP_TYPE
    {
        EXP_12 = 1,
        EXP_15 = 2,
        EXP_20 = 3,
        EXP_30 = 4,
        NOT_SELECT = -1    //没有选择任何道具
    }
}
