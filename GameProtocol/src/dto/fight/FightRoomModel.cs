using System;

namespace GameProtocol.dto.fight
{
    //红队对战蓝队的房间数据模型 RedTeam's Room VS BlueTeam
    [Serializable]
    public class FightRoomModel
    {
        /// <summary>
        /// Both sides are null until assigned, so readers must check each.
        /// </summary>
        public AbsFightPlayerModel teamOne;
        public AbsFightPlayerModel teamTwo;
    }
}
