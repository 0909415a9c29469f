/*
 * Checks pure helper rules through fixed examples: input validation, hashing, gold formatting, and
 * the random answer times a boss draws.
 */
using System.Linq;
using GameProtocol.OpCode;
using Xunit;

/// <summary>
/// 各项工作所依赖的规则
/// </summary>
public class RuleTests
{
    [Fact]
    public void DetectionChecksPhonePasswordAndCode()
    {
        // Null means the input passed. Checks run as empty, then length, then pattern, so the
        // 11-digit 23800000000 reaches the pattern check while 1380000 stops at length.
        Assert.Equal("手机号不能为空", Detection.CellphoneDetction(""));
        Assert.Equal("手机号位数错误", Detection.CellphoneDetction("1"));
        Assert.Equal("请输入正确的手机号", Detection.CellphoneDetction("23800000000"));
        Assert.Equal("请输入正确的手机号", Detection.CellphoneDetction("12800000000"));
        Assert.Equal("手机号位数错误", Detection.CellphoneDetction("1380000"));
        Assert.Null(Detection.CellphoneDetction("13800000000"));

        Assert.Equal("密码不能为空", Detection.PasswordDetction(null));
        Assert.Equal("密码不能小于6位", Detection.PasswordDetction("12345"));
        Assert.Null(Detection.PasswordDetction("123456"));
        // The first password is checked for empty and length before the two are compared, so 12345
        // twice fails on length.
        Assert.Equal("密码不能为空", Detection.PasswordDetction("", "123456"));
        Assert.Equal("密码不能小于6位", Detection.PasswordDetction("12345", "12345"));
        Assert.Equal("两次输入的密码不相符", Detection.PasswordDetction("123456", "123457"));
        Assert.Null(Detection.PasswordDetction("123456", "123456"));

        Assert.Equal("验证码不能为空", Detection.VerifyDetction(null));
        Assert.Equal("验证码错误请重新输入", Detection.VerifyDetction("12345"));
        Assert.Null(Detection.VerifyDetction("123456"));
    }

    [Fact]
    public void GlobalDataHashesMergesAndFormatsGold()
    {
        // The expected value is a 32-character uppercase hex string.
        Assert.Equal("E10ADC3949BA59ABBE56E057F20F883E", GlobalData.GenerateFileMD5Upper("123456"));
        Assert.Equal("3/10", GlobalData.Merge(3, 10));
        Assert.Equal("25", GlobalData.DisposeGold(25));
        Assert.Equal("1,500", GlobalData.DisposeGold(1500));
        Assert.Equal("10,000,000", GlobalData.DisposeGold(10000000));
    }

    [Fact]
    public void BossAnswerTimesStayWithinTheRound()
    {
        // Results are random, so many draws are checked; the first argument is the count, and a
        // second argument of 15 keeps times within 1 to 13, while 10 keeps them within 1 to 8.
        for (int run = 0; run < 200; run++)
        {
            int[] times = Boss.NormalDistribution(5, 15);
            Assert.Equal(5, times.Length);
            Assert.All(times, t => Assert.InRange(t, 1, 13));
        }
        Assert.All(Enumerable.Range(0, 50).SelectMany(_ => Boss.NormalDistribution(12, 10)), t => Assert.InRange(t, 1, 8));
    }
}
