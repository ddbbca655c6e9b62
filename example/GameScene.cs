// Unity's part: the scene that the engine would load, built in code with blank art, and the prefabs that the scripts load by name.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Scene objects are created while the scene is not yet running, so no behaviour wakes until
/// LoadScene has run Build to the end. Objects handed to SceneManager.Prefab leave the scene
/// together with their children, and they are later copied by name or through the fields that hold
/// them.
/// </summary>
public static class GameScene
{
    /// <summary>
    /// Kept so that terminal commands can set flags on the adminGame component made in Build.
    /// </summary>
    public static adminGame admin;

    public static void Build()
    {
        GameObject mainCamera = Make("Main Camera", null, "MainCamera");
        mainCamera.AddComponent<Camera>();
        mainCamera.transform.position = new Vector3(-20, 25, -20);
        // Make keeps the world position when it sets a parent, so a child made under the camera at
        // (-20, 25, -20) stays at the world origin: Gradient gets a local position of (20, -25,
        // 20).
        Make("Gradient", mainCamera.transform).AddComponent<SpriteRenderer>();
        GameObject effects = Make("Effects", mainCamera.transform);
        effects.AddComponent<ParticleSystem>();
        for (int i = 0; i < 3; i++)
        {
            Make("Effect " + i, effects.transform).AddComponent<ParticleSystem>();
        }
        GameObject bottomGradients = Make("Bottom Gradients", null, "Bottom Gradients");
        for (int i = 0; i < 2; i++)
        {
            Make("Bottom Gradient " + i, bottomGradients.transform).AddComponent<SpriteRenderer>();
        }
        GameObject startTower = Make("Start Tower", null, "Start Tower");
        // The slots are made from 4 down to 0, so child 0 of the tower is Slot 4 at y = -8, and
        // the last child is Slot 0 at y = 0, the only slot tagged LastCube.
        for (int i = 4; i >= 0; i--)
        {
            GameObject slot = Make("Slot " + i, startTower.transform, i == 0 ? "LastCube" : "Untagged");
            slot.transform.position = new Vector3(0, -2 * i, 0);
            // These two-unit boxes have no Rigidbody, so they never fall and act as floor; the top
            // of Slot 0 is at y = 1.
            slot.AddComponent<Collider>().size = new Vector3(2, 2, 2);
        }
        Make("Directional Light", null, "MainLight").AddComponent<Light>();
        Make("Music", null, "MusicPlayer").AddComponent<AudioSource>();

        // The windows are children of Canvas, only the main menu starts active, and Program prints
        // the texts of whichever windows are active.
        MenuController menu = Make("Canvas").AddComponent<MenuController>();
        menu.mainMenu = Window(menu, "MAIN MENU: play, shop, settings", true);
        menu.inGame = Window(menu, "IN GAME: Enter drops the cube", false);
        // These labels sit under In Game, so they show only while that window is active, and an
        // empty label prints nothing.
        menu.tapToStart = Label(menu.inGame, "TAP TO START").gameObject;
        menu.scoreText = Label(menu.inGame, "");
        menu.afterGame = Window(menu, "GAME OVER: Enter or back", false);
        menu.afterGameText = Label(menu.afterGame, "");
        menu.shop = Window(menu, "SHOP: chest, close, back", false);
        menu.shopText = Label(menu.shop, "");
        menu.settings = Window(menu, "SETTINGS: music, sfx, shadows, back", false);
        menu.settingsText = Label(menu.settings, "");

        admin = Make("Admin").AddComponent<adminGame>();
        admin.screenshotName = "Screenshot";

        // The cube is set up in the scene and then turned into the prefab, so GameCube's Start
        // runs only on copies, because behaviours on objects outside the scene are skipped.
        GameController game = Make("Game Controller").AddComponent<GameController>();
        GameObject cube = Make("Game Cube", null, "Game Cube");
        cube.AddComponent<GameCube>();
        cube.AddComponent<Rigidbody>().isKinematic = true;
        cube.AddComponent<Collider>().size = new Vector3(2, 2, 2);
        game.cubePrefab = SceneManager.Prefab(cube);
        // This makes eight models with 0, 1, 2, 0, 1, 2, 0 and 1 child meshes (i % 3), each a
        // prefab named Cube Model i.
        game.cubesModels = new GameObject[8];
        for (int i = 0; i < game.cubesModels.Length; i++)
        {
            game.cubesModels[i] = Model("Cube Model " + i, i % 3);
        }

        GameObject bonusCube = Make("BonusCube", null, "BonusCube");
        // Both parts are made under BonusCube, so neither is a prefab of its own, and a copied
        // BonusCube gets myCubes pointed at the copy's own parts.
        bonusCube.AddComponent<BonusCube>().myCubes = new[] { Model("Bonus Part", 0, bonusCube.transform), Model("Bonus Part", 0, bonusCube.transform) };
        bonusCube.AddComponent<ParticleSystem>();
        bonusCube.AddComponent<Collider>().isTrigger = true;
        SceneManager.Prefab(bonusCube);
        GameObject bonusCanvas = Make("Canvas (Bonus Cube)", null, "Bonus Canvas");
        bonusCanvas.AddComponent<RectTransform>();
        Make("Text", bonusCanvas.transform).AddComponent<Text>();
        Effect(bonusCanvas, 1);
        // Prefab returns the same object, so the Animator is added after the object has left the
        // scene.
        SceneManager.Prefab(Make("RecordLine", null, "RecordLine")).AddComponent<Animator>();
        GameObject newRecord = Make("NewRecordInGame");
        newRecord.AddComponent<RectTransform>();
        newRecord.AddComponent<Text>().text = "NEW RECORD!";
        Effect(newRecord, 3);
        // The chest's Rigidbody is not kinematic, so a copy falls until it rests on a solid box
        // below it.
        GameObject cubeChest = Make("CubeChest", null, "CubeChest");
        cubeChest.AddComponent<CubeChest>();
        Make("Cubes", cubeChest.transform);
        Make("Close Button", cubeChest.transform).SetActive(false);
        Make("Opened", cubeChest.transform).SetActive(false);
        cubeChest.AddComponent<Rigidbody>();
        cubeChest.AddComponent<Collider>().size = new Vector3(2, 2, 2);
        SceneManager.Prefab(cubeChest);
        SceneManager.Prefab(Make("SetStaticParticle", null, "StaticParticle")).AddComponent<ParticleSystem>();
        // Prefabs are registered by object name, so these are the names passed to Resources.Load,
        // as GameCube does with PerfectScoreSound.
        foreach (string sound in new[] { "AddScoreSound", "PerfectScoreSound", "RandomizeSound" })
        {
            Effect(Make(sound).AddComponent<AudioSource>().gameObject, 1);
        }
        foreach (string particle in new[] { "StaticTowerParticle", "DestroyParticle" })
        {
            Effect(Make(particle).AddComponent<ParticleSystem>().gameObject, 1);
        }
    }

    // The ColorCreator tool as the editor adds it to the running scene, on the round's tower, camera and colours, ticked random and refresh.
    public static ColorCreator AddColorCreator()
    {
        // The scene is running at this point, so AddComponent wakes the tool before its fields are
        // set below; they are in place by its Start, which comes with the next frame's Update.
        ColorCreator creator = Make("Color Creator").AddComponent<ColorCreator>();
        creator.cubes = new List<GameObject>();
        // The first child of each tower child is taken, in child order.
        Transform startTower = GameObject.FindGameObjectWithTag("Start Tower").transform;
        for (int i = 0; i < startTower.childCount; i++)
        {
            creator.cubes.Add(startTower.GetChild(i).GetChild(0).gameObject);
        }
        creator.bottomGradients = GameObject.FindGameObjectWithTag("Bottom Gradients");
        creator.mainCamera = GameObject.FindGameObjectWithTag("MainCamera");
        creator._GRADIENT = GameController.Instance.Gradients[GameController.Instance.SelectedColor];
        creator._BACKGROUND = creator.mainCamera.GetComponent<Camera>().backgroundColor;
        creator.random = true;
        creator.refresh = true;
        return creator;
    }

    static GameObject Make(string name, Transform parent = null, string tag = "Untagged")
    {
        GameObject made = new GameObject(name);
        made.tag = tag;
        made.transform.SetParent(parent);
        return made;
    }

    static GameObject Window(MenuController menu, string title, bool open)
    {
        // A window's own Text holds its title, so the title is printed while the window is active.
        GameObject window = Make(title, menu.transform);
        window.AddComponent<Text>().text = title;
        window.SetActive(open);
        return window;
    }

    static Text Label(GameObject window, string text)
    {
        Text label = Make("Text", window.transform).AddComponent<Text>();
        label.text = text;
        return label;
    }

    // A blank model: a mesh, with some meshes as children; a prefab unless it is made under a parent.
    static GameObject Model(string name, int parts, Transform parent = null)
    {
        GameObject model = Make(name, parent);
        model.AddComponent<MeshRenderer>();
        for (int i = 0; i < parts; i++)
        {
            Make("Part " + i, model.transform).AddComponent<MeshRenderer>();
        }
        return parent == null ? SceneManager.Prefab(model) : model;
    }

    // A sound or an effect that removes itself after its time.
    static void Effect(GameObject prefab, float seconds)
    {
        prefab.AddComponent<Destroyer>().timeToDestroy = seconds;
        SceneManager.Prefab(prefab);
    }
}
