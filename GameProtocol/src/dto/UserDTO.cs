/*
 * Serializable player profile with level, experience, match tallies and honor name states.
 */
using System;

namespace GameProtocol.dto
{
    [Serializable]
    public class UserDTO
    { 
        public string uid;      //ID
        public string name;     //姓名
        public int    level;     //edu degree
        public int exp;         //当前经验
        public int winCount;    //win程度
        public int loseCount;   //loss程度
        public int ranCount;    //逃跑
        public int[] honorNameList;     //称谓状态

        public UserDTO() { }
        /// <summary>
        /// The parameters take name before uid, unlike the field order. exp is not set and stays 0,
        /// and honorNameList keeps the caller's array rather than a copy.
        /// </summary>
        public UserDTO(string name, string uid, int level, int win, int lose, int ran, int[] honorNameList)
        {
            this.uid = uid;
            this.name = name;
            this.winCount = win;
            this.loseCount = lose;
            this.ranCount = ran;
            this.level = level;
            this.honorNameList = honorNameList;
        }
    }
}
