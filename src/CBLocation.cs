/// <summary>
/// Lists screen locations as fixed integer codes: None is -1, and the others run from 1 to 16 with
/// no gaps.
/// </summary>
public enum CBLocation{
    None=-1,
    Startup=1,
    /// <summary>
    /// GAME REGION
    /// </summary>
    HomeScreen=2,               
    MainMenu=3,
    GameScreen=4,
    Achievements=5,
    Quests=6,
    Pause=7,
    LevelStart=8,
    LevelComplete=9,            
    TurnComplete=10,
    IAPStore=11,
    ItemStore=12,
    GameOver=13,
    LeaderBoard=14,
    Settings=15,
    Quit=16,
}
