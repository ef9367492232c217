/*
 * Runs one level's play session: it wires input, resolves the scene's services and runs a
 * MonsterLove state machine whose states Initializing, GameLoop, Paused, ShowingInfo and GameOver
 * are carried out by the methods named after them. Awake reads the current SaveData, activates the
 * saved checkpoint and sets up the HUD and playtime. Start can load level data and start music,
 * then enters Initializing, which places the player according to the saved start type before
 * handing over to GameLoop. Input callbacks only set flags in the input struct, and each state's
 * Update reads and clears them. Death, portal travel and quitting write to the save data's game
 * progress, which decides how the next Initializing or scene load spawns the player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;
using MonsterLove.StateMachine;

public class GameManager : MonoBehaviour
{

    [Header("Reference")]
    public bool loadDataFromFile;
    public DataHolder currentData;
    /// <summary>
    /// Taken from currentData in Awake and used by most methods here; AddKimoAbility and
    /// GetCurrentData go through currentData.currentSaveData instead.
    /// </summary>
    private SaveData saveData;
    public CheckpointManager checkpoints;

    [Header("Props")]
    [TextArea]
    public string[] abilityText;

    [Header("Status")]

    public GameState currentState;
    /// <summary>
    /// Mirrored into currentState through the Changed event, and PlaytimeManager reads currentState
    /// to count time only during GameLoop.
    /// </summary>
    StateMachine<GameState> state;
    public KimoController kimo;
    public WispyController wispy;
    HUD hud;
    CameraSM cam;
    LevelDataManager levelManager;
    SoundManager sound;
    PlaytimeManager playtimer;

    bool initialized;
    bool gameIsPaused;
    bool debug;
    Vector2 playerPosDebug;

    int currentInfoID = -1;

    /// <summary>
    /// Public so other components, such as ReactivePlatformManager, can subscribe to actions on the
    /// same instance; it is created in Awake, so subscribers need this Awake to have run first.
    /// </summary>
    public PlayerInputActions inputActions;

    [Header("Debug")]
    public bool testingMode;



    public void MakeDebug(Vector2 playerPos)
    {
        debug = true;
        playerPosDebug = playerPos;
    }

    private void Awake()
    {
        inputActions = new PlayerInputActions();
        // These callbacks only raise flags; the state Update methods consume them and call
        // input.Reset, so each press is acted on once.
        inputActions.UIController.Confirm.performed += ctx => input.confirm = true;
        inputActions.UIController.Cancel.performed += ctx => input.cancel = true;
        inputActions.UIController.Start.performed += ctx => input.pause = true;

        levelManager = ServiceLocator.Resolve<LevelDataManager>();
        saveData = currentData.currentSaveData;
       
         // Restores the checkpoint that was active at the last save before anything else reads the
         // checkpoints.
         checkpoints.ActivateCheckpoint(saveData.gameProgress.checkpointID);

        levelManager = ServiceLocator.Resolve<LevelDataManager>();

        kimo = ServiceLocator.Resolve<KimoController>();
        wispy = ServiceLocator.Resolve<WispyController>();

        sound = ServiceLocator.Resolve<SoundManager>();
        cam = ServiceLocator.Resolve<CameraSM>();
        hud = ServiceLocator.Resolve<HUD>();
        hud.Init();

        playtimer = ServiceLocator.Resolve<PlaytimeManager>();
        playtimer.Init(saveData.gameProgress.playingTime);

        // Initialize binds this object's methods by name, so a state such as GameLoop uses
        // GameLoop_Enter and GameLoop_Update when they exist.
        state = StateMachine<GameState>.Initialize(this);
        state.Changed += (GameState st) => { currentState = st; };
    }

    private void OnEnable()
    {
        inputActions.Enable();
    }

    private void OnDisable()
    {
        inputActions.Disable();
    }


    private void Start()
    {
        // With testingMode on, level data and music are skipped and only the state machine starts.
        if (!testingMode)
        {
            if (loadDataFromFile)
            {
                levelManager.LoadDataFromFile(saveData);
            }
            levelManager.InitLevelData();
            sound.PlayBGM(levelManager.musicTheme, true);
        }
        state.ChangeState(GameState.Initializing);
    }

    /// <summary>
    /// Chooses the spawn point from startType. FromPortal and FromDead fully set up both characters
    /// through Initializing and wait for its initialized flag, while FromHit only has wispy carry
    /// kimo back to the last savepoint without setting them up again. With None no case runs, so
    /// the state moves straight to GameLoop.
    /// </summary>
    IEnumerator Initializing_Enter()
    {
        initialized = false;
        hud.BlankScreen();

        Vector2 kimoPos;
        switch (saveData.gameProgress.startType)
        {
            case StartType.FromPortal:
                 kimoPos = debug ? playerPosDebug : ServiceLocator.Resolve<PortalManager>().GetSpawnPosition(saveData.gameProgress.portalID);
                 StartCoroutine(Initializing(kimoPos));
                 while (!initialized) { yield return null; }
                break;

            case StartType.FromDead:
                // After a death the savepoint falls back to the checkpoint, so a later hit
                // respawns there too.
                saveData.gameProgress.savepointID = saveData.gameProgress.checkpointID;
                kimoPos = debug ?playerPosDebug : checkpoints.GetSpawnPosition(saveData.gameProgress.checkpointID);
                StartCoroutine(Initializing(kimoPos));
                while (!initialized) { yield return null; }
                break;

            case StartType.FromHit:
                cam.StopFollowing();
                kimoPos = checkpoints.GetSpawnPosition(saveData.gameProgress.savepointID);
                wispy.PutKimo(kimoPos);
                kimo.PutByWispy(kimoPos);
                cam.StartFollowing();
                hud.Screen_FadeIn(0.5f);
                yield return new WaitForSeconds(0.5f);
                initialized = true;
                break;
        }

        state.ChangeState(GameState.GameLoop);


    }

    /// <summary>
    /// Setup runs in order: HUD, then each character with its maximum properties and abilities plus
    /// its HUD bar, then kimo's position, which wispy follows. The camera starts following and kimo
    /// gets control only after a frame end, and initialized is raised once the 0.5 s fade-in has
    /// had time to finish.
    /// </summary>
    IEnumerator Initializing(Vector2 kimoPos)
    {
        hud.Init();

        kimo.Init(saveData.maxKimoProperties, saveData.kimoAbility);
        hud.InitHealth(saveData.maxKimoProperties.health);

        wispy.Init(saveData.maxWispyProperties, saveData.wispyAbility);
        hud.InitEnergy(saveData.maxWispyProperties.energy);



        kimo.SetPosition(kimoPos);
        wispy.AdjustPositionToKimo();
        wispy.StartControl();
        yield return new WaitForEndOfFrame();
        cam.StartFollowing();

        kimo.StartControl();

        yield return new WaitForEndOfFrame();

        hud.Screen_FadeIn(0.5f);

        yield return new WaitForSeconds(0.5f);

        initialized = true;
    }

    /// <summary>
    /// Shared entry for leaving Paused, ShowingInfo and Initializing: it waits until the HUD is not
    /// busy before restoring normal time scale and unpausing kimo.
    /// </summary>
    IEnumerator GameLoop_Enter()
    {
        yield return new WaitForEndOfFrame();

        while (hud.IsBusy())
        {
            yield return null;
        }

        Time.timeScale = 1;
        kimo.Pause(false);
    }

    void GameLoop_Update()
    {
        // Pressing pause here enters Paused; Paused_Update calls the same toggle to come back.
        if (input.pause)
        {
            TogglePause();
        }

        input.Reset();
    }

    void Paused_Update()
    {
        if (input.pause)
        {
            TogglePause();
        }
        input.Reset();
    }

    void ShowingInfo_Update()
    {
        // Returns before input.Reset, so a confirm pressed while the HUD is animating is kept and
        // acted on once the HUD is free.
        if (hud.IsBusy())
            return;

        if (input.confirm)
        {
            // ShowInfo with show false hides the panel and, as a side effect, changes to
            // ShowingInfo again; the next line then moves on to GameLoop.
            ShowInfo("", false);
            state.ChangeState(GameState.GameLoop);
        }
        input.Reset();
    }

    /// <summary>
    /// Only type 1 grants anything (wall jump); its text is abilityText[0] without a gamepad and
    /// abilityText[1] with one, so the array needs two entries. The game is saved for any type.
    /// </summary>
    public void AddKimoAbility(int abilityType)
    {
        if (abilityType == 1)
        {
            int deviceID = Gamepad.current == null ? 0 : 1;
            currentData.currentSaveData.kimoAbility.wallJump = true;
            ShowInfo(abilityText[deviceID]);
        }
        SaveGame();
    }

    public void ShowInfo(string infoText, bool show = true)
    {
        
        hud.ShowInfo(infoText, show);
        if(show)
            kimo.Pause(true);
        state.ChangeState(GameState.ShowingInfo);
    }

    [ContextMenu("Pause")]
    public void TogglePause()
    {
        if (hud.IsBusy())
            return;

        if (gameIsPaused)
        {
            state.ChangeState(GameState.GameLoop);
            gameIsPaused = false;
        }
        else
        {
            kimo.Pause(true);
            state.ChangeState(GameState.Paused);
            gameIsPaused = true;
            Time.timeScale = 0;
        }

        hud.PauseMenu(gameIsPaused);
    }

    public bool GameIsPaused() => gameIsPaused;

    /// <summary>
    /// A checkpoint is saved to disk at once, unlike a savepoint, which only changes the in-memory
    /// progress used for FromHit respawns.
    /// </summary>
    public void SetCheckpointID(int id)
    {
        saveData.gameProgress.checkpointID = id;
        checkpoints.ActivateCheckpoint(id);
        SaveGame();
    }
   
    public void SetSavepointID(int id)
    {
        saveData.gameProgress.savepointID = id;
    }

    public enum StartType { None, FromPortal, FromHit, FromDead }

    /// <summary>
    /// The start type is stored before changing state so GameOver_Enter, and the Initializing run
    /// after a reload, can read it.
    /// </summary>
    public void GameOver(StartType startType)
    {
        saveData.gameProgress.startType = startType;
        state.ChangeState(GameState.GameOver);
    }

    /// <summary>
    /// A hit keeps the scene: wispy picks kimo up, the screen fades, and Initializing places kimo
    /// at the savepoint. Any other start type reloads the active scene, so Awake and Start run
    /// again with the stored start type. Each 0.6 s wait outlasts its 0.5 s fade.
    /// </summary>
    IEnumerator GameOver_Enter()
    {
        if (saveData.gameProgress.startType == StartType.FromHit)
        {
            wispy.PickKimo();
            yield return new WaitForSeconds(0.5f);
            hud.Screen_FadeOut(0.5f);
            yield return new WaitForSeconds(0.6f);
            state.ChangeState(GameState.Initializing);
        }
        else
        {
            yield return new WaitForSeconds(1);
            hud.Screen_FadeOut(0.5f);
            yield return new WaitForSeconds(0.6f);
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);

        }
    }

    /// <summary>
    /// Records destination level and portal so the next scene's Initializing spawns kimo at that
    /// portal; this path does not save to disk.
    /// </summary>
    public void ChangeLevelFromPortal(Portal.PortalData portalDestination)
    {
        kimo.Freeze(true);

        saveData.gameProgress.startType = StartType.FromPortal;
        saveData.gameProgress.levelName = portalDestination.levelID;
        saveData.gameProgress.portalID = portalDestination.portalID;

        ChangeLevel();     
    }

    void ChangeLevel()
    {
        hud.SimpleSceneLoading(saveData.gameProgress.levelName);
    }
 
    public void SlowTime(float slowDuration,  float durationBackToNormal)
    {
        StartCoroutine(DoSlowTime(slowDuration, durationBackToNormal));
    }

    /// <summary>
    /// Stops time completely, waits slowDuration in unscaled time (scaled time would stand still),
    /// then eases back. Each frame t = elapsed / durationBackToNormal moves the scale toward 1:
    /// with durationBackToNormal 0.5, after 0.25 s t is 0.5 and the scale goes halfway from its
    /// last value to 1. Once elapsed reaches the duration, t is 1, the scale becomes 1 and the loop
    /// ends.
    /// </summary>
    IEnumerator DoSlowTime(float slowDuration,  float durationBackToNormal)
    {
        float pauseTimer = slowDuration;
        float currentTime = 0;
        float currentScale = 0;
        Time.timeScale = currentScale;
        while (pauseTimer > 0)
        {
            pauseTimer -= Time.unscaledDeltaTime;
            yield return null;
        }

        while (currentScale < 1)
        {

            currentTime += Time.unscaledDeltaTime;
            
            var t = currentTime / durationBackToNormal;
            currentScale = Mathf.Lerp(currentScale, 1, t);

            Time.timeScale = currentScale;
          
            yield return null;
        }

        Time.timeScale = 1;
    }


    public SaveData GetCurrentData()
    {
        return currentData.currentSaveData;
    }

    public void Quit()
    {
        // Time scale is global and stays at 0 after a pause unless reset before the menu scene
        // loads.
        Time.timeScale = 1;
        SaveGame();
        hud.SimpleSceneLoading("Main Menu");
    }

    [ContextMenu("Save Data")]
    public void SaveGame()
    {
        saveData.gameProgress.levelName = levelManager.levelData.levelID;
        var match = saveData.GetLevelData(levelManager.levelData.levelID);
        if (match == null)
        {
            print("no level data found. add data.");
            var data = new LevelData();
            data.CloneProgressData(levelManager.levelData);
            saveData.AddLevelData(data);
        }
        else
        {
            print("level data found. replace data.");
            match.CloneProgressData(levelManager.levelData);
        }

        saveData.gameProgress.playingTime = playtimer.GetTime();
        SaveManager.SaveGameData(saveData);
        print("data saved");
    }

    private void OnDestroy()
    {
        // Clears every registration so entries from this scene do not carry over.
        ServiceLocator.Reset();
    }

    public void GotoLink(string link)
    {
        Application.OpenURL(link);
    }

    [System.Serializable]
    public struct UIInput
    {
        public bool confirm;
        public bool cancel;
        public bool pause;

        public void Reset()
        {
            confirm = false;
            cancel = false;
            pause = false;
        }
    }

    [System.Serializable]
    public struct GameProgress
    {
        public int playingTime;
        public string levelName;
        public StartType startType;
        public int checkpointID;
        public int savepointID;
        public string portalID;

        /// <summary>
        /// Leaves playingTime and portalID unchanged.
        /// </summary>
        public void Reset()
        {
            levelName = "";
            startType = StartType.None;
            checkpointID = 0;
            savepointID = 0;

        }
    }

    public UIInput input;

    /// <summary>
    /// Each name, apart from None, is the prefix of its matching _Enter/_Update methods above.
    /// </summary>
    public enum GameState { None, Initializing, GameLoop, Paused,  GameOver, ShowingInfo }

    [NaughtyAttributes.Button]
    void TestInfo()
    {
        AddKimoAbility(1);
    }

}
