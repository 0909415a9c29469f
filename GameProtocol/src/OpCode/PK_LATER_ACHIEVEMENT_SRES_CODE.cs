/*
 * Negative failure codes for post-match achievement settlement, carried in
 * RecvResultDTO.errorCode.
 */
namespace GameProtocol.OpCode
{
    public enum PK_LATER_ACHIEVEMENT_SRES_CODE
    {
        CALC_HONOR_ACHIEVEMENT_ERROR = -1, //称谓结算异常
        CALC_TOTALGOLD_ACHIEVEMENT_ERROR = -2, //累计金币成就异常
        CALC_SGLGOLD_ACHIEVEMENT_ERROR = -3 //单局金币成就异常
    }
}
