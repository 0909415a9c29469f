/*
 * Holds a robot opponent's two answer accuracy rates and display name.
 */
namespace GameProtocol.dto.Robot
{
    public class LordDTO
    {
        public float _CorrectRateNormal;  // 普通题目的正确率
        public float _CorrectRateKey;  // 得分题目的正确率
        public string boss_Name; //boss的名字
    }
}
