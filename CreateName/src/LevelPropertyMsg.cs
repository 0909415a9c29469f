/*
 * Plain data holder pairing a school with a player's identity, currency counts and level
 * statistics.
 */
using GameProtocol;
public class LevelPropertyMsg
{
    public SchoolType school;
    public string nickname;

    public uint diamondNumber;
    public uint goldNumber;
    public string uid;
    public string phoneNumber;

    public uint level;
    public uint totalQuestions;
    public uint duaration;

}
