using UnityEngine;

public class Detection {
    public static string PasswordDetction(string name, string nameto)
    {
        if (name == null || name == string.Empty)
        {
            return "密码不能为空";
        }
        if (name.Length < 6)
        {
            return "密码不能小于6位";
        }
        if (nameto != name)
        {
            return "两次输入的密码不相符";
        }
        return null;
    }
    public static string PasswordDetction(string name)
    {
        if (name == null || name == string.Empty)
        {
            return "密码不能为空";
        }
        if (name.Length < 6)
        {
            return "密码不能小于6位";
        }
        return null;
    }
    /// <summary>
    /// 手机检测
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public static string CellphoneDetction(string name) {
        string v_PhoneNumber = name;
        if (string.IsNullOrEmpty(name)) {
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
    /// <param name="name"></param>
    /// <returns></returns>
    public static string VerifyDetction(string name) {
        if (name == null)
        {
            return "验证码不能为空";
        }
        if (name.Length < 6)
        {
            return "验证码错误请重新输入";
        }
        return null;
    }
}
