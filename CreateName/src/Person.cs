using UnityEngine;

/// <summary>
/// Plain data holder; echo stays null unless a caller assigns it.
/// </summary>
public class Person {
        /// <summary>
        /// 存储用户标识
        /// </summary>
        public int id;
        /// <summary>
        /// 存储用户名
        /// </summary>
        public string name;
        /// <summary>
        /// Email
        /// </summary>
        public string email;
        /// <summary>
        /// 包含了服务器返回IP信息类
        /// </summary>
        public EchoInfo echo;

    
}
