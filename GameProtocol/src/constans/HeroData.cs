/*
 * Builds a static table of hero base stats keyed by hero code. The static constructor runs once,
 * before heroMap is first used, and calls create for each hero, which copies its arguments into a
 * new HeroDataModel and adds it to the map.
 */
using System;
using System.Collections.Generic;
namespace GameProtocol.constans
{
    //物理攻击 普通防御 生命值上限 魔法值上限(蓝量) 每点力量增加的物理攻击力 每点力量增加的HP 每点意志增加的MP
    //移动速度 攻击间隔 普通攻击射程 视野范围 vision range
    public class HeroData
    {
        /// <summary>
        /// Readonly fixes only the reference; callers can still add or change entries.
        /// </summary>
        public static readonly Dictionary<int, HeroDataModel> heroMap = new Dictionary<int, HeroDataModel>();
        static HeroData()
        {
            // Arguments are positional, so here atkBase is 100, defBase 20, hpBase 500, mpBase
            // 300, atkArr 5, defArr 2, hpArr 30, mpArr 10, speed 1, aSpeed 0.5, range and eyeRange
            // 200, and the trailing 1, 2, 3, 4 become skills.
            create(1, "阿狸", 100, 20, 500, 300, 5, 2, 30, 10, 1, 0.5f, 200, 200, 1, 2, 3, 4);
            create(2, "阿木木", 100, 20, 500, 300, 5, 2, 30, 10, 1, 0.5f, 200, 200, 1, 2, 3, 4);
            create(3, "埃希", 100, 20, 500, 300, 5, 2, 30, 10, 1, 0.5f, 200, 200, 6, 2, 3, 4);
            create(4, "盲僧", 100, 20, 500, 300, 5, 2, 30, 10, 1, 0.5f, 200, 200, 3, 2, 3, 4);
        }




        private static void create(int code, String name,
                                int atkBase,
                                int defBase,
                                 int hpBase,
                                 int mpBase,
                                 int atkArr,
                                 int defArr,
                                 int hpArr,
                                 int mpArr,
                                 float speed,
                                 float aSpeed,
                                 float range,
                                 float eyeRange,
                                 params int[] skills)
        {

            HeroDataModel hd = new HeroDataModel();
            hd.code = code;
            hd.name = name;
            hd.atkBase = atkBase;
            hd.defBase = defBase;
            hd.hpBase = hpBase;
            hd.mpBase = mpBase;
            hd.atkArr = atkArr;
            hd.defArr = defArr;
            hd.hpArr = hpArr;
            hd.mpArr = mpArr;
            hd.speed = speed;
            hd.aSpeed = aSpeed;
            hd.range = range;
            hd.eyeRange = eyeRange;
            hd.skills = skills;
            // Dictionary.Add throws on a duplicate code, and inside the static constructor that
            // makes the whole type fail to initialize, so each code must be unique.
            heroMap.Add(code, hd);
        }
    }
}
