/*
 * Serializable count of a player's props; the card, egg and updown counts are unsigned, while
 * goldNr is signed.
 */
using System;

namespace GameProtocol.dto
{
    [Serializable]
    public class OwnedPropsDTO
    {
        public uint xpLowCard;
        public uint xpMidCard;
        public uint xpHighCard;
        public uint xpHighestCard;
        public uint eggCount;
        public uint updown;
        public int goldNr;
    }
}
