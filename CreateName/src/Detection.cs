/*
 * Holds static input checks that return null for valid input, or otherwise a user-facing error
 * message that callers display directly. Rules run in a fixed order, so only the first failing
 * rule is reported.
 */
using UnityEngine;

public class Detection {
    /// <summary>
    /// Checks emptiness, then a minimum of 6 characters, then equality with the repeat; for
    /// example, "abc123" with "abc124" passes the first two and fails the last.
    /// </summary>
    public static string PasswordDetction(string password, string again)
    {
        if (password == null || password == string.Empty)
        {
            return "密码不能为空";
        }
        if (password.Length < 6)
        {
            return "密码不能小于6位";
        }
        if (again != password)
        {
            return "两次输入的密码不相符";
        }
        return null;
    }
    public static string PasswordDetction(string password)
    {
        if (password == null || password == string.Empty)
        {
            return "密码不能为空";
        }
        if (password.Length < 6)
        {
            return "密码不能小于6位";
        }
        return null;
    }
    /// <summary>
    /// 手机检测
    /// </summary>
    /// <param name="v_PhoneNumber"></param>
    /// <returns></returns>
    public static string CellphoneDetction(string v_PhoneNumber) {
        if (string.IsNullOrEmpty(v_PhoneNumber)) {
            return "手机号不能为空";
        }
        if (v_PhoneNumber.Length < 2) {
            return "手机号位数错误";
        }
        string v_PhoneFirst = v_PhoneNumber.Substring(0, 1);        //截取字符串
        string v_PhoneTwo = v_PhoneNumber.Substring(1, 1);          //截取字符串
        if (v_PhoneFirst != "1") {
            return "请输入正确的手机号";
        }
        if (v_PhoneTwo != "3" && v_PhoneTwo != "5" && v_PhoneTwo != "8" && v_PhoneTwo != "7" && v_PhoneTwo != "4") {
            return "请输入正确的手机号";
        }
        if (v_PhoneNumber.Length != 11)
        {
            return "手机号位数错误";
        }
        return null;
    }

    /// <summary>
    /// 验证码检测
    /// </summary>
    /// <param name="code"></param>
    /// <returns></returns>
    public static string VerifyDetction(string code) {
        if (code == null)
        {
            return "验证码不能为空";
        }
        if (code.Length < 6)
        {
            return "验证码错误请重新输入";
        }
        return null;
    }
}
