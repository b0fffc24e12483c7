/// <summary>
/// Scores a region by weighted enemy counts: 1,000,000 per big, 10,000 per medium and 100 per small
/// enemy, plus 10 for a fate region. When a character type is given, it adds the count of other
/// characters of that type minus those in the same-named region. For example, one medium and two
/// small enemies in a fate region give 10,210. Compare returns 0 for the same reference and
/// otherwise orders by score.
/// </summary>
public class RegionThreat
{
    public const int
        MAX = 10000000,
        BIGENEMY = 1000000,
        MEDIUMENEMY = 10000,
        SMALLENEMY = 100,
        FATE = 10;

    public static int getRank(Region region, Character.Type characterType = Character.Type.NONE)
    {
        Enemies.Info enemyInfo = region.enemies.info;
        int enemyRank = BIGENEMY * enemyInfo.bigCnt + MEDIUMENEMY * enemyInfo.mediumCnt + SMALLENEMY * enemyInfo.smallCnt + FATE * (region.isFate ? 1 : 0);
        return enemyRank + getCharacterRegionRank(region, characterType);
    }

    public static int getRank(Character character)
    {
        return getRank(character.location.region, character.characterType);
    }

    static int getCharacterRegionRank(Region region, Character.Type characterType)
    {
        if (characterType == Character.Type.NONE)
            return 0;

        var charactres = GameStateController.Get.GetOtherCharacters(GameStateController.CharacterFilter.ALL, characterType.ToString());
        return charactres.Count - charactres.FindAll(obj => obj.location.region.name == region.name).Count;
    }

    public static int Compare(Region current, Region other, Character.Type characterType = Character.Type.NONE)
    {
        if (current == other)
            return 0;
        return getRank(current, characterType).CompareTo(getRank(other, characterType));
    }
}
