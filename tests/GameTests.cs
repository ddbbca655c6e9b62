/*
 * Drives the game's controllers through whole frames and checks drops, scoring, window changes,
 * settings, the shop chest, colour themes and saved values. Each test steers play with
 * menu.ChangeUiWindow and space-key taps, then waits on the game's state with RunUntil. DropAt and
 * Round build on RunUntil to time each drop by the swinging cube's x position. All tests share
 * PlayerPrefs, the controllers' static Instance and the Colors.txt theme file, which one test
 * rewrites and then restores.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the example's scene on empty saved data and runs its frames.
public class GameTests
{
    /// <summary>
    /// Being a property, each use reads the current Instance, so whatever object holds it after a
    /// LoadScene inside a test is the one reached.
    /// </summary>
    GameController game => GameController.Instance;
    MenuController menu => MenuController.Instance;
    /// <summary>
    /// The theme file as the tests split it: themes are joined by "@@@", and within one theme the
    /// background and the gradient's two ends are joined by "@".
    /// </summary>
    static readonly string colors = Path.Combine(Application.dataPath, "Resources", "Colors.txt");

    /// <summary>
    /// xUnit builds a new instance for each test, so this runs before every test; saved values are
    /// cleared before the load so the scene starts as on a first launch.
    /// </summary>
    public GameTests()
    {
        PlayerPrefs.DeleteAll();
        SceneManager.LoadScene(GameScene.Build);
    }

    /// <summary>
    /// The condition is checked before each frame, so one that already holds runs no frames; the
    /// 100000 cap turns a hang into a failed assert rather than an endless loop.
    /// </summary>
    static void RunUntil(Func<bool> done)
    {
        for (int frame = 0; frame < 100000 && !done(); frame++)
        {
            SceneManager.RunFrame();
        }
        Assert.True(done());
    }

    /// <summary>
    /// The last object tagged "Game Cube" is taken as the one now in play.
    /// </summary>
    static GameObject CurrentCube() => GameObject.FindGameObjectsWithTag("Game Cube").Last();

    /// <summary>
    /// ToHtmlStringRGB drops alpha, so colours compare by their rounded RGB bytes only, e.g. r = 1
    /// gives "FF".
    /// </summary>
    static string Html(Color color) => "#" + ColorUtility.ToHtmlStringRGB(color);

    static Color Background() => GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>().backgroundColor;

    static void Tap()
    {
        SceneManager.Press(KeyCode.Space);
        SceneManager.RunFrame();
    }

    // Taps once the swinging cube has reached x.
    void DropAt(float x)
    {
        // Waiting also for CanDrop and for the menu change to end makes the tap fall when a drop
        // is allowed.
        RunUntil(() => game.CanDrop && !game.MenuChanging && CurrentCube().transform.position.x >= x);
        Tap();
    }

    // Plays a round: some cubes land, then one is dropped far off the tower.
    void Round(int landings)
    {
        // "MMtoIG" moves from the main menu into play, as the window test asserts.
        menu.ChangeUiWindow("MMtoIG");
        for (int landed = 1; landed <= landings; landed++)
        {
            // Dropping at x -1 lands on the tower, while the drop at 3 below misses it and ends
            // the round.
            DropAt(-1);
            // Waiting for the count to reach landed keeps each drop from starting before the
            // previous cube has landed.
            RunUntil(() => game.CubesDropped == landed);
        }
        DropAt(3);
        RunUntil(() => game.GameLose);
    }

    void TapBackToMenu()
    {
        // The window test shows that a tap made straight after the loss leaves the after-game
        // window open, so this waits for the change to finish first.
        RunUntil(() => !game.MenuChanging);
        Tap();
    }

    [Fact]
    public void DroppedCubeLandsScoresAndTheNextComesFasterAndHigher()
    {
        menu.ChangeUiWindow("MMtoIG");
        GameObject first = CurrentCube();
        float height = first.transform.position.y, speed = game.CubesSpeed;
        DropAt(-1);
        RunUntil(() => game.CubesDropped == 1);
        // The landed cube's first child carries the name of the selected model.
        Assert.Equal(game.openedCubes[game.CurrentCubeModel].name, first.transform.GetChild(0).gameObject.name);
        Assert.Equal(2, first.transform.position.y, 3);
        Assert.Equal(1, game.CurrentScore);
        // Bonus cubes are removed so that the second drop's score comes only from its landing.
        Array.ForEach(GameObject.FindGameObjectsWithTag("BonusCube"), Object.Destroy);
        // Dropping 0.05 short of the first cube's x still ends with both at the same x, and it
        // adds 2 rather than 1, giving 1 + 2.
        DropAt(first.transform.position.x - 0.05f);
        RunUntil(() => game.CubesDropped == 2);
        Assert.Equal(1 + 2, game.CurrentScore);
        Assert.Equal(first.transform.position.x, game.LastCube.transform.position.x);
        Assert.True(game.CubesSpeed > speed && CurrentCube().transform.position.y > height);
    }

    [Fact]
    public void CubeDroppedOffTheTowerEndsTheRoundOnce()
    {
        Round(1);
        // More frames run after the loss here; money stays 1, so the round's score was added only
        // once.
        RunUntil(() => CurrentCube().transform.position.y < -10);
        Assert.Equal(1, PlayerPrefs.GetInt("AllMoney"));
        Assert.True(menu.afterGame.activeSelf);
    }

    [Fact]
    public void WindowsGoFromPlayToAfterGameAndBackToTheMenu()
    {
        menu.ChangeUiWindow("MMtoIG");
        Assert.True(menu.inGame.activeSelf && menu.tapToStart.activeSelf && !menu.mainMenu.activeSelf && !game.MainMenuOpened);
        Assert.Equal("Score: 0", menu.scoreText.text);
        DropAt(3);
        Assert.False(menu.tapToStart.activeSelf);
        RunUntil(() => game.GameLose);
        Assert.True(menu.afterGame.activeSelf && !menu.inGame.activeSelf && game.MainMenuOpened);
        // Every value reads 0 because the only cube dropped missed the tower.
        Assert.Equal("Score: 0  Cubes: 0  Best: 0  Money: 0", menu.afterGameText.text);
        Tap();
        Assert.True(menu.afterGame.activeSelf);
        TapBackToMenu();
        Assert.True(menu.mainMenu.activeSelf && !menu.afterGame.activeSelf && !game.GameLose);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Game Cube"));
    }

    [Fact]
    public void SettingsFlipApplyAndStaySoAfterARestart()
    {
        menu.ChangeUiWindow("MMtoST");
        // A first launch saves Music 0 and SFX and Shadows 1, so one flip each gives music on and
        // the other two off.
        menu.ChangeSetting("Music");
        menu.ChangeSetting("SFX");
        menu.ChangeSetting("Shadows");
        Assert.False(game.SFX);
        // The reload reads the flipped values back from PlayerPrefs.
        SceneManager.LoadScene(GameScene.Build);
        Assert.Equal("Music: on  SFX: off  Shadows: off", menu.settingsText.text);
        Assert.False(game.SFX || GameObject.FindGameObjectWithTag("MusicPlayer").GetComponent<AudioSource>().mute);
        Assert.Equal(LightShadows.None, GameObject.FindGameObjectWithTag("MainLight").GetComponent<Light>().shadows);
    }

    [Fact]
    public void ChestIsBoughtOnlyWithTheMoneyAndALockedModel()
    {
        menu.ChangeUiWindow("MMtoSH");
        // With no money, no chest appears.
        menu.OpenChest();
        Assert.Null(GameObject.FindGameObjectWithTag("CubeChest"));
        PlayerPrefs.SetInt("AllMoney", 250);
        // Seven of the eight models are saved as opened, leaving model 7 as the only locked one.
        PlayerPrefs.SetString("Cubes", "0,1,2,3,4,5,6");
        game.RefreshOpenedCubes();
        menu.OpenChest();
        CubeChest chest = GameObject.FindGameObjectWithTag("CubeChest").GetComponent<CubeChest>();
        Assert.Equal(7, chest.cubeToOpen);
        // The chest costs 100: 250 - 100 = 150, and 8/8 already counts the model it holds.
        Assert.Equal("Money: 150  Cubes: 8/8  Chest: 100", menu.shopText.text);
        RunUntil(() => chest.transform.GetChild(1).gameObject.activeSelf && chest.transform.GetChild(2).gameObject.activeSelf);
        Assert.Equal(2, chest.transform.position.y, 3);
        // A second OpenChest while a chest is out takes no more money.
        menu.OpenChest();
        Assert.Equal(150, PlayerPrefs.GetInt("AllMoney"));
        game.DestroyCubeChest();
        RunUntil(() => chest == null);
    }

    [Fact]
    public void ColorCreatorSavesItsThemeWhereLoadColorsReadsIt()
    {
        // Kept so the finally block restores the file even when an assert fails.
        string themes = File.ReadAllText(colors);
        try
        {
            ColorCreator creator = GameScene.AddColorCreator();
            RunUntil(() => !creator.random);
            creator.saveColor = true;
            RunUntil(() => !creator.saveColor);
            Assert.Equal(Html(creator._BACKGROUND), Html(Background()));
            // A save appends exactly one theme: "@@@", then background, gradient start and
            // gradient end, each as "#RRGGBB".
            Assert.Equal(themes + "@@@" + Html(creator._BACKGROUND) + "@" + Html(creator._GRADIENT.Evaluate(0)) + "@" + Html(creator._GRADIENT.Evaluate(1)), File.ReadAllText(colors));
            SceneManager.LoadScene(GameScene.Build);
            // After the reload the appended theme is the last of the gradients.
            Assert.Equal(Html(creator._GRADIENT.Evaluate(1)), Html(game.Gradients.Last().Evaluate(1)));
        }
        finally
        {
            File.WriteAllText(colors, themes);
        }
    }

    [Fact]
    public void FirstLaunchOpensFiveDifferentModelsAndSetsTheSavedValues()
    {
        Assert.Equal(5, game.openedCubes.Distinct().Count());
        // Expected in key order: FirstEnter 1, AllMoney 0, BestScore 0, Music 0, SFX 1, Shadows 1.
        Assert.Equal(new[] { 1, 0, 0, 0, 1, 1 }, new[] { "FirstEnter", "AllMoney", "BestScore", "Music", "SFX", "Shadows" }.Select(PlayerPrefs.GetInt));
    }

    [Fact]
    public void RoundTakesTheColoursOfATheme()
    {
        string[] themes = File.ReadAllText(colors).Split("@@@");
        // theme[0] is the background, and theme[2] is the gradient end that the last cube's
        // material takes.
        string[] theme = themes[game.SelectedColor].Split('@');
        Assert.Equal(themes.Length, game.Gradients.Length);
        Assert.Equal(theme[0], Html(Background()));
        Assert.Equal(theme[0], Html(GameObject.FindGameObjectWithTag("Bottom Gradients").transform.GetChild(0).GetComponent<SpriteRenderer>().color));
        Assert.Equal(theme[2], Html(GameObject.FindGameObjectWithTag("LastCube").transform.GetChild(0).GetComponent<MeshRenderer>().materials[0].color));
    }

    [Fact]
    public void AutoplayDropsOverTheCentrePerfectly()
    {
        game.autoPlay = true;
        menu.ChangeUiWindow("MMtoIG");
        RunUntil(() => game.CubesDropped == 3);
        Assert.Equal(3, game.PerfectDrops);
    }

    [Fact]
    public void CubeFallingThroughABonusCubeAddsOne()
    {
        menu.ChangeUiWindow("MMtoIG");
        // Placed above x -1, so the cube dropped there falls through it.
        GameObject bonus = Object.Instantiate(Resources.Load<GameObject>("BonusCube"), new Vector3(-1, 4, 1), new Quaternion());
        DropAt(-1);
        RunUntil(() => game.CubesDropped == 1);
        // 1 for the landing plus 1 for the bonus cube.
        Assert.Equal(1 + 1, game.CurrentScore);
        Assert.True(bonus == null);
        Assert.Equal("+1", GameObject.FindGameObjectWithTag("Bonus Canvas").transform.GetChild(0).GetComponent<Text>().text);
    }

    [Fact]
    public void TowerTurnsStaticAtTheThirdAndTheNinthCube()
    {
        menu.ChangeUiWindow("MMtoIG");
        for (int landed = 1; landed <= 9; landed++)
        {
            DropAt(-1);
            RunUntil(() => game.CubesDropped == landed);
            // SkipLast(1) leaves out the cube now swinging and counts only those that have landed.
            int still = GameObject.FindGameObjectsWithTag("Game Cube").SkipLast(1).Count(c => c.GetComponent<Rigidbody>().isKinematic);
            // For example, after the fifth landing three cubes are kinematic, and after the ninth
            // all nine are.
            Assert.Equal(landed < 3 ? 0 : landed < 9 ? 3 : 9, still);
        }
    }

    [Fact]
    public void LostRoundsAddTheirScoreToTheMoneyAndBeatenBestsShowTheRecord()
    {
        Round(2);
        int money = game.CurrentScore;
        TapBackToMenu();
        Round(1);
        money += game.CurrentScore;
        // With a best score of 2, the record line stands at y 5.
        Assert.Equal(5, GameObject.FindGameObjectWithTag("RecordLine").transform.position.y);
        Assert.Equal((2, money), (PlayerPrefs.GetInt("BestScore"), PlayerPrefs.GetInt("AllMoney")));
        TapBackToMenu();
        // The index the next child added to the menu will take, which is where the record text is
        // expected after a beaten best.
        int texts = menu.transform.childCount;
        Round(3);
        Assert.Equal("NEW RECORD!", menu.transform.GetChild(texts).GetComponent<Text>().text);
        Assert.Equal(3, PlayerPrefs.GetInt("BestScore"));
    }

    [Fact]
    public void VideoRewardAddsItsCountToTheMoney()
    {
        game.AddVideoReward(30);
        Assert.Equal(30, PlayerPrefs.GetInt("AllMoney"));
    }

    [Fact]
    public void AdminDeletesTheSavedDataAndTakesAScreenshot()
    {
        PlayerPrefs.SetInt("AllMoney", 50);
        GameScene.admin.deletePrefs = GameScene.admin.makeScreenshot = true;
        RunUntil(() => !GameScene.admin.deletePrefs);
        SceneManager.LoadScene(GameScene.Build);
        Assert.Equal(0, PlayerPrefs.GetInt("AllMoney"));
        string shot = Directory.GetFiles(".", "Screenshot_*.png").Single();
        Assert.Equal(137, File.ReadAllBytes(shot)[0]);
        File.Delete(shot);
    }

    [Fact]
    public void DestroyerRemovesItsObjectAfterItsTimeAndDeactivatorTurnsItsObjectOff()
    {
        GameObject sound = Object.Instantiate(Resources.Load<GameObject>("AddScoreSound"));
        // After 270 frames the sound still exists, so its removal comes later and RunUntil waits
        // for it.
        for (int frame = 0; frame < 270; frame++)
        {
            SceneManager.RunFrame();
        }
        Assert.False(sound == null);
        RunUntil(() => sound == null);
        GameObject panel = new GameObject("Panel");
        panel.AddComponent<Deactivator>().DeactivateMe();
        Assert.False(panel.activeSelf);
    }

    [Fact]
    public void OpenedCubesAreReadFromTheSavedList()
    {
        PlayerPrefs.SetString("Cubes", "6,2");
        game.RefreshOpenedCubes();
        // The saved order is kept: "6,2" gives model 6, then model 2.
        Assert.Equal(new[] { game.cubesModels[6], game.cubesModels[2] }, game.openedCubes);
    }
}
