using System.Security.Cryptography;
using System.Text;

/// <summary>
/// 全局数据处理
/// </summary>
public class GlobalData
{
    /// <summary>
    /// 文本(UTF-8)的 MD5, 大写十六进制
    /// </summary>
    public static string GenerateFileMD5Upper(string text)
    {
        // The name says File, but this hashes the UTF-8 bytes of the text itself. "X2" pads each
        // byte to two uppercase digits, so the 16-byte hash always gives 32 characters.
        byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text));
        StringBuilder sb = new StringBuilder();
        foreach (byte b in hash)
        {
            sb.Append(b.ToString("X2"));
        }
        return sb.ToString();
    }

    /// <summary>
    /// 合并为 "a/b"
    /// </summary>
    public static string Merge(int a, int b)
    {
        return a + "/" + b;
    }

    /// <summary>
    /// 金币加千位分隔符, 如 1,000,000
    /// </summary>
    public static string DisposeGold(int gold)
    {
        // Uses the current culture's group separator; 1234567 becomes "1,234,567" where that
        // separator is a comma.
        return gold.ToString("#,0");
    }
}
