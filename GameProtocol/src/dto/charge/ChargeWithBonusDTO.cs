/*
 * Describes recharge offers: ChargeWithBonusDTO groups a first-charge offer and low, mid and high
 * tiers. Each tier is a PromotionEntity listing the price and the diamonds, eggs, updowns and
 * experience cards it grants.
 */
using System;

namespace GameProtocol.dto.charge
{
    [Serializable]
    public class ChargeWithBonusDTO
    {
        public PromotionEntity promotionFirstCharge; //是否是第一次充值
        public PromotionEntity promotionLow; //充值低档
        public PromotionEntity promotionMid; //充值中档
        public PromotionEntity promotionHigh; //充值高档
    }

    [Serializable]
    public class PromotionEntity
    {
        public double rmb; //充值金额
        public int zsCharge; //充值获得钻石
        public int egg;      //充值获得鸡蛋
        public int updown;   //充值获得压半
        public int lowExpCard; //充值获得经验卡1.2
        public int midExpCard; //充值获得经验卡1.5
        public int highExpCard; //充值获得经验卡2.0
        public int topExpCard; //充值获得经验卡3.0
        public int zsBonus;  //充值赠送钻石
    }
}
