// Unity's part for a terminal: starts the scene, runs its frames in real time and turns typed lines into taps and buttons.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// This is made by the first theme command and kept for the rest of the run.
    /// </summary>
    static ColorCreator colorCreator;
    /// <summary>
    /// These hold the last printed screen and theme, so each is printed again only when it changes.
    /// </summary>
    static string shownScreen, shownColor;
    static double nextCubeLine;

    public static void Main()
    {
        Console.WriteLine("Enter taps; play, shop, settings, back, chest, close, music, sfx, shadows, auto, theme, save, reset, shot, quit.");
        SceneManager.LoadScene(GameScene.Build);
        ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
        // Console.ReadLine blocks, so lines are read on a background thread and handed to the
        // frame loop through the queue; the end of input becomes quit.
        new Thread(() =>
        {
            for (string line; (line = Console.ReadLine()) != null;)
            {
                lines.Enqueue(line.Trim());
            }
            lines.Enqueue("quit");
        }) { IsBackground = true }.Start();
        Stopwatch clock = Stopwatch.StartNew();
        // The sleep holds each frame until the clock reaches gameTime: at 0.02 s a frame, the 51st
        // iteration waits until one second has passed, and when frames run slow the loop does not
        // sleep.
        for (double gameTime = 0; ; gameTime += Time.deltaTime)
        {
            // Lines are handled before the frame runs, so a tap pressed here is down during this
            // frame.
            while (lines.TryDequeue(out string line))
            {
                if (line == "quit")
                {
                    return;
                }
                Command(line);
            }
            SceneManager.RunFrame();
            Show(gameTime);
            Thread.Sleep(TimeSpan.FromSeconds(Math.Max(0, gameTime - clock.Elapsed.TotalSeconds)));
        }
    }

    // A button works only on the window that shows it.
    static void Command(string line)
    {
        MenuController menu = MenuController.Instance;
        GameController game = GameController.Instance;
        // The first active window in this order is the open one; when none is active it is null
        // and no guarded button matches.
        string open = Array.Find(new[] { "MM", "IG", "AG", "SH", "ST" }, window => menu.Window(window).activeSelf);
        switch (line)
        {
            case "": SceneManager.Press(KeyCode.Space); break;
            case "play" when open == "MM": menu.ChangeUiWindow("MMtoIG"); break;
            case "shop" when open == "MM": menu.ChangeUiWindow("MMtoSH"); break;
            case "settings" when open == "MM": menu.ChangeUiWindow("MMtoST"); break;
            // The change back to the main menu is built from the open window, as in AGtoMM.
            case "back" when open == "AG" || open == "SH" || open == "ST": menu.ChangeUiWindow(open + "toMM"); break;
            case "chest" when open == "SH": menu.OpenChest(); break;
            case "close" when open == "SH": game.DestroyCubeChest(); break;
            case "music" when open == "ST": menu.ChangeSetting("Music"); break;
            case "sfx" when open == "ST": menu.ChangeSetting("SFX"); break;
            case "shadows" when open == "ST": menu.ChangeSetting("Shadows"); break;
            case "auto":
                game.autoPlay = !game.autoPlay;
                Console.WriteLine("autoplay " + (game.autoPlay ? "on" : "off"));
                break;
            case "theme":
                if (colorCreator == null)
                {
                    colorCreator = GameScene.AddColorCreator();
                }
                colorCreator.random = true;
                break;
            case "save" when colorCreator != null: colorCreator.saveColor = true; break;
            case "reset": GameScene.admin.deletePrefs = true; break;
            case "shot": GameScene.admin.makeScreenshot = true; break;
            // A known button whose window is not open also lands here.
            default: Console.WriteLine("(no such button here)"); break;
        }
    }

    // Prints what the player would see, when it changes, and the swinging cube a few times a second.
    static void Show(double gameTime)
    {
        // The active texts are joined with bars and the leading bar is cut: with only the main
        // menu open this gives MAIN MENU: play, shop, settings.
        string screen = Texts(MenuController.Instance.transform).TrimStart(' ', '|');
        GameObject chest = GameObject.FindGameObjectWithTag("CubeChest");
        screen += chest == null ? "" : " | the chest opens cube model " + chest.GetComponent<CubeChest>().cubeToOpen;
        if (screen != shownScreen)
        {
            Console.WriteLine(shownScreen = screen);
        }
        if (colorCreator != null && colorCreator.createdColor != shownColor)
        {
            Console.WriteLine("theme " + (shownColor = colorCreator.createdColor));
        }
        // At most four swing lines a second are printed, and only while CanDrop is set.
        if (GameController.Instance.CanDrop && gameTime >= nextCubeLine)
        {
            nextCubeLine = gameTime + 0.25;
            // New objects join the end of the scene list, so the last cube found is the newest.
            GameObject[] cubes = GameObject.FindGameObjectsWithTag("Game Cube");
            float x = cubes[cubes.Length - 1].transform.position.x;
            char[] line = "................|................".ToCharArray();
            // An x from -4 to 4 maps to indices 0 to 32 of the 33-character line: x = 0 lands on
            // the bar at 16, and x = 1.3 on index 21.
            line[(int)Math.Round((x + 4) * 4)] = '#';
            Console.WriteLine("cube " + new string(line) + " x = " + x.ToString("0.00"));
        }
    }

    static string Texts(Transform shown)
    {
        Text text = shown.GetComponent<Text>();
        // The root's own text always counts, but a child and its subtree count only while that
        // child's activeSelf is set.
        string texts = text == null || text.text == "" ? "" : " | " + text.text;
        for (int i = 0; i < shown.childCount; i++)
        {
            texts += shown.GetChild(i).gameObject.activeSelf ? Texts(shown.GetChild(i)) : "";
        }
        return texts;
    }
}
