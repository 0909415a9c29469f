using UnityEngine;

/// <summary>
/// Plain data holder with one public field; Person embeds one as its echo field.
/// </summary>
public class EchoInfo  {
        /// <summary>
        /// 服务器返回的本机IP
        /// </summary>
        public string message;
}
