/*
 * Checks the static hero table, four heroes keyed 1 to 4 with their names, stat fields and skill
 * lists, while the assembly attribute turns off parallel test runs, since every Play session
 * shares process environment variables and static client state.
 */
using GameProtocol.constans;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ProtocolTests
{
    [Fact]
    public void HeroDataHoldsTheFourHeroesWithTheirStatsAndSkills()
    {
        Assert.Equal(new[] { 1, 2, 3, 4 }, HeroData.heroMap.Keys);
        HeroDataModel ali = HeroData.heroMap[1];
        Assert.Equal("阿狸", ali.name);
        Assert.Equal((100, 20, 500, 300), (ali.atkBase, ali.defBase, ali.hpBase, ali.mpBase));
        Assert.Equal((5, 2, 30, 10), (ali.atkArr, ali.defArr, ali.hpArr, ali.mpArr));
        Assert.Equal((1f, 0.5f, 200f, 200f), (ali.speed, ali.aSpeed, ali.range, ali.eyeRange));
        Assert.Equal(new[] { 1, 2, 3, 4 }, ali.skills);
        Assert.Equal(new[] { "阿狸", "阿木木", "埃希", "盲僧" }, new[] { HeroData.heroMap[1].name, HeroData.heroMap[2].name, HeroData.heroMap[3].name, HeroData.heroMap[4].name });
        // Heroes 3 and 4 differ from hero 1 only in the first skill id.
        Assert.Equal(new[] { 6, 2, 3, 4 }, HeroData.heroMap[3].skills);
        Assert.Equal(new[] { 3, 2, 3, 4 }, HeroData.heroMap[4].skills);
        Assert.Equal(4, HeroData.heroMap[4].code);
    }
}
