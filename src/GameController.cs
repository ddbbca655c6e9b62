/*
 * Runs one stacking game round by round: the singleton spawns a cube at a rising height, other
 * components drop it and report points back, and a loss hands control to the menu. Awake seeds
 * saved preferences on first launch, loads colour sets from a text resource and resets the field.
 * Spawning raises the height, speed and bonus chance together and periodically freezes the settled
 * tower. FixedUpdate eases the camera toward a height-based target or a shake target. GameOver
 * unfreezes the tower and saves money and best score, and RefreshGameField resets all round state
 * for the next start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the latest instance, so other scripts reach this controller without a
    /// reference.
    /// </summary>
    public static GameController Instance;
    public bool autoPlay;
    private GameObject mainCamera;
    private GameObject bottomGradients;
    private GameObject startTower;
    public GameObject cubePrefab;
    /// <summary>
    /// Prefabs the player may use, filled by RefreshOpenedCubes from the comma-separated "Cubes"
    /// preference.
    /// </summary>
    public GameObject[] openedCubes;        
    public GameObject[] cubesModels;
    private int currentCubeModel;
    /// <summary>
    /// Where the next cube appears; only its y changes during a round, and FixedUpdate reads it to
    /// lift the camera.
    /// </summary>
    private Vector3 currentPosForSpawn;
    private Vector3 startAnglesCamera;
    private Vector3 shakeCameraPos;
    private Vector3 shakeCameraAngles;
    private Vector3 cameraPositionBeforeShake;
    private Vector3 startCameraPos;
    private float currentYForDestroy;
    private bool gameStarted;
    private bool canDrop;
    private float cubesSpeed;
    private GameObject currentCube;
    private int cubesDropped;
    public Gradient[] gradients;
    private Color32[] backgroundColors;
    private int selectedColor;
    private GameObject lastCube;
    private int currentScore;
    private bool gameLose;
    private bool newRecord;
    private bool cameraShaking;
    /// <summary>
    /// True keeps the camera following the tower; GameOver clears it so FixedUpdate pulls back to a
    /// wide fixed view.
    /// </summary>
    private bool cameraStandart = true;
    private bool mainMenuOpened = true;
    private int perfectDrops;
    private bool menuChanging;
    /// <summary>
    /// Drop count at which the tower is next frozen; starts at startCubesForStatic each round and
    /// its step grows by staticCalles.
    /// </summary>
    private int currentCubesForStatic;
    private int startCubesForStatic = 3;
    private int staticCalles;
    /// <summary>
    /// Cubes spawned since the last freeze; emptied after each freeze so the next one covers only
    /// newer cubes.
    /// </summary>
    public List<GameObject> AllGameCubes;
    /// <summary>
    /// Counts StartGame calls until the tap hint is destroyed.
    /// </summary>
    private int tapsToDropDestroying;
    public bool cubesRotation = true;
    public bool SFX = true;
    Vector3 startPosForSpawn = new Vector3(-4, 10, 4);
    float yForSpawnBuffer = 2;
    /// <summary>
    /// Percentage by which the vertical spawn step grows on each spawn until the hard-game count is
    /// reached.
    /// </summary>
    float yPercantageForSpawn = 2.25f;         
    /// <summary>
    /// Percent chance of a bonus cube on the next spawn; reset to zero per round and raised after
    /// every spawn.
    /// </summary>
    float chanceToBonus = 20f;
    GameObject recordLine;
    float yForDestroy = .5f;
    int cubesForHardGame = 15;
    float cubesStartSpeed = 5;
    float maxSpeedForCubes = 20;         
    /// <summary>
    /// Average speed gain per spawn in percent, scaled by a random 70 to 114 percent factor in
    /// SpawnNewCube.
    /// </summary>
    float cSpeedBonusPerc = 8;
    public int CurrentCubeModel
    {
        get
        {
            return currentCubeModel;
        }
    }
    public float CurrentYForDestroy
    {
        get
        {
            return currentYForDestroy;
        }
    }
    public bool CanDrop
    {
        get
        {
            return canDrop;
        }

        set
        {
            canDrop = value;
        }
    }
    public float CubesSpeed
    {
        get
        {
            return cubesSpeed;
        }
    }
    public int CubesDropped
    {
        get
        {
            return cubesDropped;
        }
    }
    public Gradient[] Gradients
    {
        get
        {
            return gradients;
        }
    }
    public int SelectedColor
    {
        get
        {
            return selectedColor;
        }
    }
    public int CurrentScore
    {
        get
        {
            return currentScore;
        }
    }
    public bool GameLose
    {
        get
        {
            return gameLose;
        }
    }
    public bool MainMenuOpened
    {
        get
        {
            return mainMenuOpened;
        }

        set
        {
            mainMenuOpened = value;
        }
    }
    public GameObject LastCube
    {
        get
        {
            return lastCube;
        }

        set
        {
            lastCube = value;
        }
    }
    public int PerfectDrops
    {
        get
        {
            return perfectDrops;
        }

        set
        {
            perfectDrops = value;
        }
    }
    public bool MenuChanging
    {
        get
        {
            return menuChanging;
        }

        set
        {
            menuChanging = value;
        }
    }

    /// <summary>
    /// Order matters: opened cubes, the camera, tagged objects and colours must all exist before
    /// RefreshGameField reads them, and RefreshGameSettings needs the menu singleton.
    /// </summary>
    void Awake()
    {
        Application.targetFrameRate = 300;
        Instance = this;
        // On first launch, sets defaults and unlocks five distinct random models, saved as indices
        // such as "3,0,7,1,4".
        if(PlayerPrefs.GetInt("FirstEnter") == 0)
        {
            PlayerPrefs.SetInt("FirstEnter", 1);
            PlayerPrefs.SetInt("AllMoney", 0);
            PlayerPrefs.SetInt("BestScore", 0);
            PlayerPrefs.SetInt("Music", 0);
            PlayerPrefs.SetInt("SFX", 1);
            PlayerPrefs.SetInt("Shadows", 1);

            string cubes = string.Empty;
            List<int> cubesOpen = new List<int>();

            for (int i = 0; i < 5; i++)
            {
                int cube = -1;
                // Redraws until the index is new; needs at least five models or this loop never
                // ends.
                while (cube == -1 || cubesOpen.Contains(cube))
                {
                    cube = UnityEngine.Random.Range(0, cubesModels.Length);
                }
                cubesOpen.Add(cube);

                cubes += cube;
                if (i != 4) cubes += ",";
            }
            PlayerPrefs.SetString("Cubes", cubes);
        }
        RefreshOpenedCubes();
        mainCamera = GameObject.FindGameObjectWithTag("MainCamera");
        startCameraPos = mainCamera.transform.position;
        startAnglesCamera = mainCamera.transform.eulerAngles;
        bottomGradients = GameObject.FindGameObjectWithTag("Bottom Gradients");
        startTower = GameObject.FindGameObjectWithTag("Start Tower");
        LoadColors();
        RefreshGameField();
        RefreshGameSettings();
    }   

    /// <summary>
    /// A click or Space drops the current cube during play, or after a loss opens the menu, unless
    /// a menu transition is running.
    /// </summary>
    void Update()
    {         
        if (Input.GetKeyDown(KeyCode.Mouse0) || Input.GetKeyDown(KeyCode.Space))
        {
            if (!menuChanging)
            {
                if (!gameLose)
                {
                    if(!mainMenuOpened && canDrop)
                    {
                        MenuController.Instance.DisableTapToStart();
                        currentCube.GetComponent<GameCube>().Drop();
                    }                    
                }
                else
                {
                    MenuController.Instance.ChangeUiWindow("AGtoMM");
                }
            }
        }

        // Auto play drops the cube only while its x and z both lie strictly within ±0.075 of the
        // origin.
        if(autoPlay)
        {
            if (canDrop)
            {                
                float zonaCorectitudine = .075f;
                if (currentCube.transform.position.x > -zonaCorectitudine)
                {
                    if(currentCube.transform.position.x < zonaCorectitudine)
                    {
                        if(currentCube.transform.position.z > -zonaCorectitudine)
                        {
                            if(currentCube.transform.position.z < zonaCorectitudine)
                            {
                                currentCube.GetComponent<GameCube>().Drop();
                            }
                        }
                    }
                }
            }
        }   
    }
    
    /// <summary>
    /// Lerping by fixedDeltaTime closes a fixed share of the gap each step, 2 percent when the step
    /// is 0.02 s, giving an eased follow.
    /// </summary>
    private void FixedUpdate()
    {
        if (!cameraShaking)
        {
            mainCamera.transform.eulerAngles = Vector3.Lerp(mainCamera.transform.eulerAngles, startAnglesCamera, Time.fixedDeltaTime);
            if (cameraStandart)
            {
                Vector3 targetPos = startCameraPos;

                // The camera backs off by 14/15 ≈ 0.933 on x and z per drop, so after 6 drops it
                // is 5.6 back and 1.2 higher plus the spawn-height gain; from 15 drops the offset
                // stops at 14 and 3.
                if (cubesDropped < cubesForHardGame)
                {
                    targetPos.x -= (14f / cubesForHardGame) * cubesDropped;
                    targetPos.z -= (14f / cubesForHardGame) * cubesDropped;
                    targetPos.y += (currentPosForSpawn.y - startPosForSpawn.y) + (3f / cubesForHardGame) * cubesDropped;
                }
                else
                {
                    targetPos.x -= 14f;
                    targetPos.z -= 14f;
                    targetPos.y += (currentPosForSpawn.y - startPosForSpawn.y) + 3f;
                }
                mainCamera.transform.position = Vector3.Lerp(mainCamera.transform.position, targetPos, Time.fixedDeltaTime);
            }
            else
            {
                // Wide view used after a loss; doubled rate makes it move faster than normal
                // following.
                mainCamera.transform.position = Vector3.Lerp(mainCamera.transform.position, new Vector3(-40, 31, -40), Time.fixedDeltaTime * 2);
            }
        }
        else
        {
            // While shaking, both position and angles ease toward the random targets that Shaking
            // sets every 0.05 s.
            mainCamera.transform.position = Vector3.Lerp(mainCamera.transform.position, shakeCameraPos, Time.fixedDeltaTime);
            mainCamera.transform.eulerAngles = Vector3.Lerp(mainCamera.transform.eulerAngles, shakeCameraAngles, Time.fixedDeltaTime);
        }
    }       

    /// <summary>
    /// Shows a line at the best height, y = 1 + best * 2, so a best of 10 puts it at 21; reused
    /// lines replay their enable animation.
    /// </summary>
    public void StartGame()
    {
        if(PlayerPrefs.GetInt("BestScore") != 0)
        {
            if(recordLine == null)
            {
                recordLine = Instantiate(Resources.Load("RecordLine")) as GameObject;
            }
            else
            {
                recordLine.GetComponent<Animator>().Play("Enable");
                // Toggling the object off and on restarts it so the replayed animation takes
                // effect.
                recordLine.SetActive(false);
                recordLine.SetActive(true);
            }        
            recordLine.transform.position = new Vector3(.5f, 1 + PlayerPrefs.GetInt("BestScore") * 2, .5f);
        }
        gameStarted = true;
        // The first spawn passes false, so height, speed and drop count stay at their reset
        // values.
        SpawnNewCube(false);

        // The count rises on the first three starts, so the tap hint is destroyed from the fourth
        // start onward.
        if(tapsToDropDestroying >= 3)
        {
            if(MenuController.Instance.tapToStart != null)
                Destroy(MenuController.Instance.tapToStart);
        }
        else
        {
            tapsToDropDestroying++;
        }
    }

    /// <summary>
    /// Spawns the next moving cube and, for later spawns, advances height, speed, drop count and
    /// freeze state; nothing happens after a loss.
    /// </summary>
    public void SpawnNewCube(bool notFirst)
    {
        if (!gameLose)
        {
            currentCube = Instantiate(cubePrefab, currentPosForSpawn, new Quaternion());
            // Each earlier drop makes the new cube 5 units lighter than the prefab.
            currentCube.GetComponent<Rigidbody>().mass -= cubesDropped * 5;
            if (notFirst)
            {
                if(cubesDropped < cubesForHardGame)
                {
                    // The step grows by 2.25 percent per spawn: 2, 2.045, about 2.091 and so on,
                    // until 15 drops resets it to 2.
                    yForSpawnBuffer += (yForSpawnBuffer / 100) * yPercantageForSpawn;
                }
                else
                {
                    yForSpawnBuffer = 2;
                }
                currentPosForSpawn.y += yForSpawnBuffer;
                currentYForDestroy += 2;
                // Growth is speed times 0.08 times r percent with r from 70 to 114; at speed 5 and
                // r = 100 the new speed is 5.4, then clamped to 5 through 20.
                cubesSpeed += cubesSpeed / 100f * ((cSpeedBonusPerc / 100) * UnityEngine.Random.Range(70, 115));

                if (cubesSpeed < cubesStartSpeed)
                    cubesSpeed = cubesStartSpeed;

                if (cubesSpeed >= maxSpeedForCubes)
                    cubesSpeed = maxSpeedForCubes;

                cubesDropped++;

                // Thresholds run 3, 9, 16, 24: each freeze adds 6 plus the number of earlier
                // freezes.
                if (cubesDropped >= currentCubesForStatic)
                {
                    currentCubesForStatic += 6 + staticCalles;
                    staticCalles++;

                    Vector3 particlePos = AllGameCubes[AllGameCubes.Count - 1].transform.position;
                    particlePos.y += 2;
                    GameObject particle = Instantiate(Resources.Load("StaticTowerParticle")) as GameObject;
                    particle.transform.position = particlePos;

                    // Marks each tracked cube with a particle and makes it kinematic, so the lower
                    // tower no longer reacts to physics.
                    for (int i = 0; i < AllGameCubes.Count; i++)
                    {
                        var _particle = Instantiate(Resources.Load<GameObject>("SetStaticParticle"), AllGameCubes[i].transform);
                        _particle.transform.localPosition = Vector3.zero;
                        AllGameCubes[i].GetComponent<Rigidbody>().isKinematic = true;
                        if (i == (AllGameCubes.Count - 1))
                            break;
                    }
                    AllGameCubes = new List<GameObject>();
                }
            }
            // Added after any freeze, so the new cube starts the next group.
            AllGameCubes.Add(currentCube);

            // A bonus cube appears 2 units above the last placed cube, offset up to 1.5 on a
            // random diagonal, tinted with the round's gradient.
            if (lastCube != null)
            {
                if (UnityEngine.Random.Range(0f, 100f) <= chanceToBonus)
                {
                    var bonusCube = Instantiate(Resources.Load("BonusCube")) as GameObject;
                                        
                    float xZforSpawn = UnityEngine.Random.Range(0f, 1.5f);
                    if (UnityEngine.Random.Range(0, 2) == 0)
                    {
                        bonusCube.transform.position = new Vector3(xZforSpawn, lastCube.transform.position.y + 2, -xZforSpawn);
                    }
                    else
                    {
                        bonusCube.transform.position = new Vector3(-xZforSpawn, lastCube.transform.position.y + 2, xZforSpawn);
                    }                                        

                    bonusCube.GetComponent<BonusCube>().SetColors(gradients[selectedColor]);
                }
            }

            // Raising the chance by 0.5 to 4 per spawn makes bonuses more likely the longer no
            // round reset happens.
            chanceToBonus += UnityEngine.Random.Range(.5f, 4);
        }
        
    }

    /// <summary>
    /// Maps each saved index to a model; a piece that fails to parse leaves the index at 0, so
    /// model 0 is used.
    /// </summary>
    public void RefreshOpenedCubes()
    {
        string[] savedCubes = PlayerPrefs.GetString("Cubes").Split(',');
        openedCubes = new GameObject[savedCubes.Length];
        for (int i = 0; i < savedCubes.Length; i++)
        {
            int cube;
            int.TryParse(savedCubes[i],out cube);
            openedCubes[i] = cubesModels[cube];
        }
    }

    /// <summary>
    /// Resets a round: clears tagged cubes, picks a model and colour set, restyles the start tower,
    /// background and particles, and zeroes counters.
    /// </summary>
    public void RefreshGameField()
    {
        AllGameCubes = new List<GameObject>();
        currentCubeModel = UnityEngine.Random.Range(0, openedCubes.Length);
        GameObject[] gameCubes = GameObject.FindGameObjectsWithTag("Game Cube");
        for(int i = gameCubes.Length - 1; i >= 0; i--)
        {
            Destroy(gameCubes[i]);
        }

        GameObject[] bonuscubes = GameObject.FindGameObjectsWithTag("BonusCube");
        for (int i = bonuscubes.Length - 1; i >= 0; i--)
        {
            Destroy(bonuscubes[i]);
        }

        cubesSpeed = cubesStartSpeed;
        currentPosForSpawn = startPosForSpawn;
        currentYForDestroy = yForDestroy;
        cubesDropped = 0;
        gameStarted = false;
        canDrop = false;
        mainCamera.transform.position = startCameraPos;
        cameraStandart = true;

        selectedColor = UnityEngine.Random.Range(0, gradients.Length);
        print("Color gamma = " + selectedColor);
        for (int i = 0; i < startTower.transform.childCount; i++)
        {
            // Removes the old model under each tower slot before adding a new one, so slots hold
            // one model each.
            if (startTower.transform.GetChild(i).childCount != 0)
            {
                Destroy(startTower.transform.GetChild(i).GetChild(0).gameObject);
            }
                
            var model = Instantiate(openedCubes[currentCubeModel], startTower.transform.GetChild(i));
            if(model.GetComponent<MeshRenderer>() != null)
            {
                // Tower models and their children take the gradient's end colour, matching the top
                // of the colour range.
                model.GetComponent<MeshRenderer>().materials[0].color = gradients[selectedColor].Evaluate(1);
            }
            for (int j = 0; j < model.transform.childCount; j++)
            {
                model.transform.GetChild(j).GetComponent<MeshRenderer>().materials[0].color = gradients[selectedColor].Evaluate(1);
            }
        }
       
        for (int i = 0; i < bottomGradients.transform.childCount; i++)
        {
            bottomGradients.transform.GetChild(i).GetComponent<SpriteRenderer>().color = backgroundColors[selectedColor];
        }
        mainCamera.GetComponent<Camera>().backgroundColor = backgroundColors[selectedColor];

        mainCamera.transform.GetChild(0).GetComponent<SpriteRenderer>().color = gradients[selectedColor].Evaluate(UnityEngine.Random.Range(.45f, .55f));

        // Deactivates the container and every effect, enables one random effect, then reactivates
        // the container so only that one runs.
        mainCamera.transform.GetChild(1).gameObject.SetActive(false);
        for (int i = 0; i < mainCamera.transform.GetChild(1).childCount; i++)
        {
            mainCamera.transform.GetChild(1).GetChild(i).gameObject.SetActive(false);
        }
        int randomI = UnityEngine.Random.Range(0, mainCamera.transform.GetChild(1).childCount);
        mainCamera.transform.GetChild(1).GetChild(randomI).gameObject.SetActive(true);
        ParticleSystem.MainModule particlesMain = mainCamera.transform.GetChild(1).GetChild(randomI).GetComponent<ParticleSystem>().main;
        Color32 c1 = gradients[selectedColor].Evaluate(0);
        Color32 c2 = gradients[selectedColor].Evaluate(1);
        // Keeps the effect's existing transparency: an alpha of 0.5 becomes byte 127 on both
        // gradient ends.
        float currentA = particlesMain.startColor.colorMin.a;
        c1.a = (byte)(255 * currentA);
        c2.a = (byte)(255 * currentA);
        particlesMain.startColor = new ParticleSystem.MinMaxGradient(c1, c2);
        mainCamera.transform.GetChild(1).gameObject.SetActive(true);

        // The tagged start block stands in as the last cube, so the first spawn can already place
        // a bonus above it.
        lastCube = GameObject.FindGameObjectWithTag("LastCube");
        currentScore = 0;
        yForSpawnBuffer = 2f;
        gameLose = false;
        newRecord = false;
        perfectDrops = 0;
        staticCalles = 0;
        chanceToBonus = 0;
        currentCubesForStatic = startCubesForStatic;             
    }

    /// <summary>
    /// Unfreezes every cube so the tower can fall, stops particles from looping, and switches the
    /// camera to the wide view.
    /// </summary>
    public void GameOver()
    {
        GameObject[] gameCubes = GameObject.FindGameObjectsWithTag("Game Cube");
        foreach (GameObject cube in gameCubes)
        {
            cube.GetComponent<Rigidbody>().isKinematic = false;
        }
        GameObject[] particles = GameObject.FindGameObjectsWithTag("StaticParticle");
        foreach (GameObject particle in particles)
        {
            particle.GetComponent<ParticleSystem>().loop = false;
        }

        cameraStandart = false;
        gameLose = true;
        // The summary is built from stored values read before the saves below, so it shows the
        // previous best.
        MenuController.Instance.RefreshAfterGameScreen(PlayerPrefs.GetInt("AllMoney"), currentScore, PlayerPrefs.GetInt("BestScore"), cubesDropped);
        MenuController.Instance.ChangeUiWindow("IGtoAG");
        // Money grows by points, while the best score stores the drop count, the same value the
        // record line uses.
        PlayerPrefs.SetInt("AllMoney", PlayerPrefs.GetInt("AllMoney") + currentScore);
        if (PlayerPrefs.GetInt("BestScore") < cubesDropped)
        {
            PlayerPrefs.SetInt("BestScore", cubesDropped);
        }
    }

    /// <summary>
    /// Entries in the Colors text are split by "@@@"; each holds three "@"-separated hex colours:
    /// background, gradient start and gradient end.
    /// </summary>
    void LoadColors()
    {
        TextAsset txt = (TextAsset)Resources.Load("Colors", typeof(TextAsset));
        var allColors = txt.text.Split(new[] { "@@@" }, StringSplitOptions.None);
        gradients = new Gradient[allColors.Length];
        backgroundColors = new Color32[allColors.Length];
        for (int i = 0; i < allColors.Length; i++)
        {
            var colors = allColors[i].Split('@');
            backgroundColors[i] = ConvertFromHex(colors[0]);
            gradients[i] = CreateGradient(ConvertFromHex(colors[1]), ConvertFromHex(colors[2]));

        }
    }

    Color32 ConvertFromHex(string hex)
    {
        Color color;
        ColorUtility.TryParseHtmlString(hex, out color);
        return color;
    }

    /// <summary>
    /// Builds a fully opaque two-key gradient blending the first colour at 0 into the second at 1.
    /// </summary>
    Gradient CreateGradient(Color32 firstColor, Color32 secondColor)
    {
        Gradient gradient = new Gradient();

        GradientColorKey[] colorKey = new GradientColorKey[2];
        colorKey[0].color = firstColor;
        colorKey[0].time = 0.0f;
        colorKey[1].color = secondColor;
        colorKey[1].time = 1.0f;

        GradientAlphaKey[] alphaKey = new GradientAlphaKey[2];
        alphaKey[0].alpha = 1.0f;
        alphaKey[0].time = 0.0f;
        alphaKey[1].alpha = 1.0f;
        alphaKey[1].time = 1.0f;

        gradient.SetKeys(colorKey, alphaKey);
        return gradient;
    }

    /// <summary>
    /// Adds points, refreshes the score display and, once per round, shows a new-record message and
    /// hides the record line when drops exceed a nonzero best.
    /// </summary>
    public void AddToScore(int amount)
    {
        if (SFX)
        {
            Instantiate(Resources.Load<GameObject>("AddScoreSound"), mainCamera.transform.position, new Quaternion());
        }        
        currentScore += amount;
        MenuController.Instance.RefreshScoreOnScreen();

        if(!newRecord && PlayerPrefs.GetInt("BestScore") < cubesDropped && PlayerPrefs.GetInt("BestScore") != 0)
        {            
            GameObject text = Instantiate(Resources.Load("NewRecordInGame") as GameObject, MenuController.Instance.transform);
            text.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            newRecord = true;
            if(recordLine != null)
            {
                recordLine.GetComponent<Animator>().Play("Disable");
            }            
        }
    }

    public void ShakeCamera(float power)
    {
        StartCoroutine(Shaking(power));
    }
    /// <summary>
    /// Six random targets held 0.05 s each give about 0.3 s of shake; roll only tilts one way,
    /// since its offset ranges from 0 to power.
    /// </summary>
    IEnumerator Shaking(float power)
    {
        cameraShaking = true;
        // Offsets are based on the position at the start, so targets do not drift further on each
        // step.
        cameraPositionBeforeShake = mainCamera.transform.position;
        for (int i = 0; i < 6; i++)
        {
            shakeCameraAngles = startAnglesCamera;
            shakeCameraAngles.x += UnityEngine.Random.Range(-power, power);
            shakeCameraAngles.y += UnityEngine.Random.Range(-power, power);
            shakeCameraAngles.z += UnityEngine.Random.Range(0, power);

            shakeCameraPos = cameraPositionBeforeShake;
            shakeCameraPos.x += UnityEngine.Random.Range(-power, power);
            shakeCameraPos.y += UnityEngine.Random.Range(-power, power);
            shakeCameraPos.z += UnityEngine.Random.Range(-power, power);
            yield return new WaitForSeconds(.05f);
        }
        cameraShaking = false;
    }      

    public void DestroyCubeChest()
    {
        StartCoroutine(_DestroyCubeChest());
    }
    /// <summary>
    /// Spawns a burst beside the chest, waits 0.1 s so it starts first, then removes the chest;
    /// nothing happens without a tagged chest.
    /// </summary>
    IEnumerator _DestroyCubeChest()
    {
        GameObject spawnedCube = GameObject.FindGameObjectWithTag("CubeChest");
        if(spawnedCube != null)
        {
            Instantiate(Resources.Load("DestroyParticle"), new Vector3(spawnedCube.transform.position.x - 1.2f, spawnedCube.transform.position.y + .7f, spawnedCube.transform.position.z - 1.2f), new Quaternion());
            yield return new WaitForSeconds(0.1f);
            Destroy(spawnedCube);
        }        
    }

    /// <summary>
    /// Applies saved shadow, sound and music flags, each on only when the stored value is 1, then
    /// syncs the menu toggles.
    /// </summary>
    public void RefreshGameSettings()
    {
        if(PlayerPrefs.GetInt("Shadows") == 1)
        {
            GameObject.FindGameObjectWithTag("MainLight").GetComponent<Light>().shadows = LightShadows.Soft;
        }
        else
        {
            GameObject.FindGameObjectWithTag("MainLight").GetComponent<Light>().shadows = LightShadows.None;
        }
        if(PlayerPrefs.GetInt("SFX") == 1)
        {
            SFX = true;
        }
        else
        {
            SFX = false;
        }
        if (PlayerPrefs.GetInt("Music") == 1)
        {
            GameObject.FindGameObjectWithTag("MusicPlayer").GetComponent<AudioSource>().mute = false;
        }
        else
        {
            GameObject.FindGameObjectWithTag("MusicPlayer").GetComponent<AudioSource>().mute = true;
        }

        MenuController.Instance.RefreshSettingsToggles();
    }

    /// <summary>
    /// Freezes game time while hidden and restores normal speed when shown.
    /// </summary>
    private void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            Time.timeScale = 0f;
        }
        else
        {
            Time.timeScale = 1f;
        }
    }

    public void AddVideoReward(int count)
    {
        PlayerPrefs.SetInt("AllMoney", PlayerPrefs.GetInt("AllMoney") + count);
    }
}
