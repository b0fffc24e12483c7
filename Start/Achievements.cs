// The start's scene: the achievements and leaderboards screens.
using UnityEngine;

static partial class Scene
{
    static void Achievements()
    {
        // The achievements panel prefab is stored on setup. Its SetupAchievements component then
        // gets its fields wired to the child widgets created here.
        var ach = setup.achievementsPanelPrefab = Prefab("Achievements");
        var a = Add<SetupAchievements>(ach);
        Label(ach, "MenuAchievements");
        a.menuButton = Back(ach);
        a.header = Text(ach, "Header", "");
        a.itemsScrollView = Scroll(ach, "List");
        a.grid = Grid(a.itemsScrollView.gameObject);
        // Each achievement row is its own prefab carrying an AchievementItem. The locked sprite is
        // given only by name.
        a.itemPrefab = Prefab("Achievement");
        var item = Add<AchievementItem>(a.itemPrefab);
        item.iconSprite = Sprite(a.itemPrefab, "Icon", "");
        item.lockedSpriteName = "Achievement-Locked";
        item.titleLabel = Label(a.itemPrefab, "Title");
        item.descriptionLabel = Label(a.itemPrefab, "Description");
        item.progressBgSprite = Sprite(a.itemPrefab, "ProgressBg", "Achievement-Progress-Bg");
        // The progress sprite is created as a child of its background sprite.
        item.progressSprite = Sprite(item.progressBgSprite.gameObject, "Progress", "Achievement-Progress");

        var lead = setup.leaderboardsPanelPrefab = Prefab("Leaderboards");
        var l = Add<SetupLeaderboards>(lead);
        l.header = Label(lead, "MenuLeaderboards");
        Button(lead, "Back", l, "OnMenu", "SetupBack");
        l.popupList = Popup(lead, "Board", l, "OnLeaderboardChange", "LeaderboardsBoard");
        // The player's own row and the row prefab are both built by Entry, so they carry the same
        // fields.
        l.myItem = Entry(Obj("Mine", lead));
        l.itemsScrollView = Scroll(lead, "List");
        l.grid = Grid(l.itemsScrollView.gameObject);
        // Assigns the row prefab and gives it the row parts in a single expression.
        Entry(l.itemPrefab = Prefab("Entry"));
    }

    // A leaderboard row: rank, avatar, name and score.
    static LeaderboardItem Entry(GameObject go)
    {
        // Adds a LeaderboardItem to the given object and attaches rank, avatar, name and score as
        // its children. The item is returned so the caller can keep it.
        var e = Add<LeaderboardItem>(go);
        e.rankLabel = Text(go, "Rank", "");
        e.avatarTexture = Add<UITexture>(go, "Avatar");
        e.playerNameLabel = Text(go, "Name", "");
        e.scoreLabel = Text(go, "Score", "");
        return e;
    }
}
