/*
 * Exercises the local SQLite account store and the random name generator. A fresh Play gives an
 * empty database, and a guest login event then writes rows that are read back, updated and
 * replaced. Name.xml supplies the parts that every generated name must come from.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using GameProtocol.dto;
using Xunit;

/// <summary>
/// 本地帐号库与随机名字
/// </summary>
public class StoreTests
{
    [Fact]
    public void TheFirstRunCreatesTheTablesAndAGuestReadsBack()
    {
        using (Play play = new Play())
        {
            DbSqliteAccess db = DbSqliteAccess.getInstance;
            // The data directory is new, so the first run has just created all four tables and no
            // account exists yet.
            Assert.Equal(4, db.ExecuteQueryNoParas("select count(*) from sqlite_master where type='table' and name in ('Account','Problem','SkillTime','PlayerInfo')"));
            Assert.Equal(string.Empty, db.GetOneUid());

            GlobalConst.remember = true;
            // With remember set, the Sightseer event writes the guest into Account, PlayerInfo and
            // SkillTime; unset columns and unknown uids read back as null.
            EventDispatcher.Instance().DispatchEvent("Sightseer", new AccountInfoDTO { uid = "10000009", name = "乙", headid = 4 });
            Assert.Equal("10000009", db.GetOneUid());
            Assert.Equal("True", db.Select("Account", "remember", "10000009"));
            Assert.Null(db.Select("Account", "phone", "10000009"));
            Assert.Equal("乙", db.Select("PlayerInfo", "Name", "10000009"));
            Assert.Equal("00:00:00", db.Select("SkillTime", "TrainingTime", "10000009"));
            Assert.Null(db.Select("Account", "phone", "nobody"));

            // Update takes no uid and the table holds a single row; the reads after
            // CloseSqlConnection show the values survive closing the connection.
            db.Update("Account", "False", "remember");
            db.Update("Account", "13800000000", "phone");
            db.Update("Account", "E1DB6F0379E148A24BE84916D1457BD0", "password");
            db.CloseSqlConnection();
            Assert.Equal(("False", "13800000000", "E1DB6F0379E148A24BE84916D1457BD0"),
                (db.Select("Account", "remember", "10000009"), db.Select("Account", "phone", "10000009"), db.Select("Account", "password", "10000009")));

            EventDispatcher.Instance().DispatchEvent("Sightseer", new AccountInfoDTO { uid = "10000010", name = "丙" });
            // A second guest replaces the first instead of adding a row.
            Assert.Equal(1, db.ExecuteQueryNoParas("select count(*) from Account"));
            Assert.Equal("10000010", db.GetOneUid());
        }
    }

    [Fact]
    public void ARandomNameIsMadeOfTheFilesParts()
    {
        XmlDocument doc = new XmlDocument();
        doc.Load(Path.Combine(System.AppContext.BaseDirectory, "Resources", "Name.xml"));
        Dictionary<string, HashSet<string>> parts = new Dictionary<string, HashSet<string>>();
        foreach (string part in new[] { "FirstName", "MidName", "FamilyName" })
        {
            parts[part] = new HashSet<string>();
            foreach (XmlElement e in doc.SelectNodes("//" + part))
            {
                parts[part].Add(e.GetAttribute("name"));
            }
        }
        for (int i = 0; i < 20; i++)
        {
            // The pattern splits on 的 plus a space and then on a space, so each of the three
            // groups must match a name attribute from its own section; 20 draws cover the
            // randomness.
            Match m = Regex.Match(CreateName.NameData.CreateUserName(), "^(.+)的 (.+) (.+)$");
            Assert.True(m.Success);
            Assert.Contains(m.Groups[1].Value, parts["FirstName"]);
            Assert.Contains(m.Groups[2].Value, parts["MidName"]);
            Assert.Contains(m.Groups[3].Value, parts["FamilyName"]);
        }
    }
}
