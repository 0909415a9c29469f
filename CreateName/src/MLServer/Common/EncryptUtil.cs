/*
 * Converts strings to and from Base64 using UTF-8. FromBase64String throws FormatException on
 * input that is not valid Base64.
 */
using UnityEngine;
using System;

namespace MLServer.Common
{
    public class EncryptUtil
    {
        public static string toBase64String(string s)
        {
            string code = Convert.ToBase64String(System.Text.Encoding.GetEncoding("utf-8").GetBytes(s));
            return code;
        }

        public static string FromBase64String(string s)
        {
            byte[] code1 = Convert.FromBase64String(s);
            string code = System.Text.Encoding.GetEncoding("utf-8").GetString(code1);
            return code;
        }
    }
}
