namespace GameProtocol.constans
{
    //英雄数据模型 HeroData 创建时填入
    public class HeroDataModel
    {
        public int code;            //英雄编号
        public string name;         //英雄名字
        public int atkBase;         //物理攻击
        public int defBase;         //普通防御
        public int hpBase;          //生命值上限
        public int mpBase;          //魔法值上限(蓝量)
        public int atkArr;          //每点力量增加的物理攻击力
        public int defArr;          //每点力量增加的防御
        public int hpArr;           //每点力量增加的HP
        public int mpArr;           //每点意志增加的MP
        public float speed;         //移动速度
        /// <summary>
        /// aSpeed is an interval, so a larger value means slower attacks.
        /// </summary>
        public float aSpeed;        //攻击间隔
        public float range;         //普通攻击射程
        public float eyeRange;      //视野范围
        /// <summary>
        /// skills holds skill codes. The array length sets how many skills the hero has.
        /// </summary>
        public int[] skills;        //技能
    }
}
