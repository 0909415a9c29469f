/*
 * Recharge tiers, numbered from 0 in the order listed.
 */
namespace GameProtocol.dto.item
{
    //充值类型
    public enum ChargeType
    {
        FirstCharge,
        LowCharge,
        MiddleCharge,
        HighCharge,
        DiamondCharge
    }
}
