/*
 * Holds the five menu windows and their texts, switches between them and tells GameController
 * about each switch, and turns PlayerPrefs values into the settings, shop and after-game texts.
 * Instance is set in Awake, so callers reach it once the scene has woken. MenuChanging stays true
 * for half a second after each switch, cleared by a coroutine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MenuController : MonoBehaviour
{
    public static MenuController Instance;
    public GameObject mainMenu;
    public GameObject inGame;
    public GameObject afterGame;
    public GameObject shop;
    public GameObject settings;
    public GameObject tapToStart;
    public Text scoreText;
    public Text afterGameText;
    public Text settingsText;
    public Text shopText;
    public int chestPrice = 100;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Any name other than the four listed gives the settings window.
    /// </summary>
    public GameObject Window(string name)
    {
        switch (name)
        {
            case "MM": return mainMenu;
            case "IG": return inGame;
            case "AG": return afterGame;
            case "SH": return shop;
            default: return settings;
        }
    }

    // "XXtoYY": closes window XX and opens YY.
    public void ChangeUiWindow(string change)
    {
        // Only characters 0-1 and 4-5 are read, so the string needs at least six characters.
        string from = change.Substring(0, 2);
        string to = change.Substring(4, 2);
        GameController.Instance.MenuChanging = true;
        Window(from).SetActive(false);
        Window(to).SetActive(true);
        GameController.Instance.MainMenuOpened = to != "IG";
        if (to == "IG")
        {
            if (tapToStart != null)
            {
                tapToStart.SetActive(true);
            }
            RefreshScoreOnScreen();
            GameController.Instance.StartGame();
        }
        if (from == "AG" && to == "MM")
        {
            GameController.Instance.RefreshGameField();
        }
        if (to == "SH")
        {
            RefreshShop();
        }
        StartCoroutine(Changing());
    }

    IEnumerator Changing()
    {
        yield return new WaitForSeconds(0.5f);
        GameController.Instance.MenuChanging = false;
    }

    public void DisableTapToStart()
    {
        if (tapToStart != null)
        {
            tapToStart.SetActive(false);
        }
    }

    public void RefreshScoreOnScreen()
    {
        scoreText.text = "Score: " + GameController.Instance.CurrentScore;
    }

    public void RefreshAfterGameScreen(int allMoney, int score, int best, int cubes)
    {
        // The best is compared with the cube count, not the score, and money is shown with this
        // score added: 40 saved and a score of 12 show 52.
        afterGameText.text = "Score: " + score + "  Cubes: " + cubes + "  " + (cubes > best ? "New best!" : "Best: " + best) + "  Money: " + (allMoney + score);
    }

    public void RefreshSettingsToggles()
    {
        settingsText.text = "Music: " + OnOff("Music") + "  SFX: " + OnOff("SFX") + "  Shadows: " + OnOff("Shadows");
    }

    string OnOff(string setting)
    {
        // A setting that was never saved reads as 0, so it shows off.
        return PlayerPrefs.GetInt(setting) == 1 ? "on" : "off";
    }

    public void ChangeSetting(string setting)
    {
        // This flips 0 and 1, so a setting that was never saved becomes 1.
        PlayerPrefs.SetInt(setting, 1 - PlayerPrefs.GetInt(setting));
        GameController.Instance.RefreshGameSettings();
    }

    public void RefreshShop()
    {
        shopText.text = "Money: " + PlayerPrefs.GetInt("AllMoney") + "  Cubes: " + GameController.Instance.openedCubes.Length + "/" + GameController.Instance.cubesModels.Length + "  Chest: " + chestPrice;
    }

    public void OpenChest()
    {
        // Nothing happens when money is short or every model is already opened.
        if (PlayerPrefs.GetInt("AllMoney") >= chestPrice && GameController.Instance.openedCubes.Length < GameController.Instance.cubesModels.Length)
        {
            PlayerPrefs.SetInt("AllMoney", PlayerPrefs.GetInt("AllMoney") - chestPrice);
            RefreshShop();
            // The chest appears ten units above the top cube, at x = z = 0, and falls from there.
            Vector3 above = new Vector3(0, GameController.Instance.LastCube.transform.position.y + 10, 0);
            Instantiate(Resources.Load<GameObject>("CubeChest"), above, new Quaternion());
        }
    }
}
