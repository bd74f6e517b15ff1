public static partial class Scenes
{
    static void BuildLevel(LeaderBoard.LeaderBoardKey key, GameManager.E_LevelType type) { Manager(type); }
    static void BuildHub() { Manager(GameManager.E_LevelType.Level); }
}
