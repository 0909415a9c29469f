/*
 * Builds a random player name of the form "First的 Mid Family" from the Name text asset in
 * Resources. ReadAndLoadXml parses the asset and keeps its UserInfo node in the static userName,
 * which every other method reads. CreateUserName reloads the file on each call, counts the usable
 * entries of each category and draws a random id per category. It then looks each id up by
 * scanning all children of UserInfo.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

namespace CreateName {
    /// <summary>
    /// 随机生成玩家名字
    /// </summary>
    public class NameData {
        /// <summary>
        /// Null until ReadAndLoadXml runs; the lookup methods enumerate it directly, so they need a
        /// load first.
        /// </summary>
        public static XmlNode userName;
        public static string localUrl = null;

        /// <summary>
        /// 读取并加载名字xml
        /// </summary>
        public static void ReadAndLoadXml() {
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the XML are not fetched.
            xmlDoc.XmlResolver = null;
            Debug.Log("加载xml文档");
            // ToString on the loaded TextAsset yields its text, which is then parsed as XML.
            localUrl = Resources.Load("Name").ToString();
            xmlDoc.LoadXml(localUrl);
            userName = xmlDoc.SelectSingleNode("UserInfo");
        }

        /// <summary>
        /// Each child of UserInfo is expected to hold one element with the given tag; only those
        /// whose name attribute is non-empty are counted.
        /// </summary>
        public static int GetNameCount(string user) {
            List<string> names = new List<string>();
            foreach (XmlNode node in userName) {
                XmlElement element = (XmlElement)node.SelectSingleNode(user);
                string name = element.GetAttribute("name");
                if (name != string.Empty) {
                    names.Add(element.GetAttribute("name"));
                }
            }
            return names.Count;
        }

        /// <summary>
        /// Scans every child rather than stopping at the first hit, so a later duplicate id
        /// overrides an earlier one; no match returns null.
        /// </summary>
        public static string GetFirstName(string id) {
            string name = null;
            foreach (XmlNode node in userName) {
                XmlElement element = (XmlElement)node.SelectSingleNode("FirstName");
                if (id == element.GetAttribute("id")) {
                    name = element.GetAttribute("name");
                }
            }
            return name;
        }

        public static string GetMidName(string id) {
            string name = null;
            foreach (XmlNode node in userName) {
                XmlElement element = (XmlElement)node.SelectSingleNode("MidName");
                if (id == element.GetAttribute("id")) {
                    name = element.GetAttribute("name");
                }
            }
            return name;
        }

        public static string GetFamilyName(string id) {
            string name = null;
            foreach (XmlNode node in userName) {
                XmlElement element = (XmlElement)node.SelectSingleNode("FamilyName");
                if (id == element.GetAttribute("id")) {
                    name = element.GetAttribute("name");
                }
            }
            return name;
        }

        public static string CreateUserName() {
            string name = string.Empty;
            ReadAndLoadXml();
            // Random.Range with ints excludes the upper bound, so the +1 makes the count
            // inclusive: with 5 entries the id falls in 1..5. This assumes ids run from 1 without
            // gaps; with 0 entries it still yields 1.
            int firstId = Random.Range(1, GetNameCount("FirstName") + 1);
            int midId = Random.Range(1, GetNameCount("MidName") + 1);
            int familyId = Random.Range(1, GetNameCount("FamilyName") + 1);
            // A lookup that returns null contributes nothing to the concatenation, leaving only
            // the separators.
            name = GetFirstName(firstId.ToString()) + "的 " + GetMidName(midId.ToString()) + " " + GetFamilyName(familyId.ToString());
            return name;
        }
    }
}
