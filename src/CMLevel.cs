/*
 * Runs one level of a magnet game. Objects reported by the Spawner are tracked in magneticObjects.
 * Each playing frame, objects that pass x = 6 are taken off the board and their power-ups and
 * achievements are applied. They are then held in a timed queue (chuteCacheObjects with parallel
 * chuteCacheTimers) and released one by one into chuteObjects. Holding the bank button removes the
 * leftmost chute object past bankX and adds the current multiplier to the score, which also drives
 * magnet level-ups. The state overrides set the order: pre-game exit spawns the first wave, play
 * ends through DoGameOver, and post-level saves the score, coins and collected chick codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GarviRio;
using GarviRio.UI;
using GarviRio.Sprite;
using FarseerPhysics;
using Microsoft.Xna.Framework;

/// <summary>
/// Instance casts the shared Level._instance, which Awake sets to this object, so it is only usable
/// after Awake has run.
/// </summary>
public class CMLevel : Level
{
    public string musicName = "mainLoop";
    public string musicNameFever = "fever";
    public float musicSpeedFever = 1f;
    /// <summary>
    /// Passed to backgroundEffect.ApplyRandomEffect when a Hoover power-up fires.
    /// </summary>
    public int cycloneBackgroundIndex = 1;
    public Transform chicksGroup;
    public WorldSprite bankMultiplerSprite;
    public WorldSprite magnetLevelSprite;
    public InGameHUDController hud;
    public TesselatedBkg backgroundEffect;
    /// <summary>
    /// Start fills these four fields. It loads them from the Spawner when NextLevelName is set, and
    /// otherwise keeps the defaults "Test Level", 3000 and tier 0.
    /// </summary>
    private string currentLevelName;
    private string levelDisplayName;
    private int levelCost;
    /// <summary>
    /// levelTier picks the background texture in Start and is passed back to StopEffect when a
    /// power-up ends.
    /// </summary>
    private int levelTier;

    /// <summary>
    /// A chute object can be banked only once its x is below this value.
    /// </summary>
    public float bankX = -2.4f;
    /// <summary>
    /// Seconds an object waits in the chute cache queue before it may move into the chute.
    /// </summary>
    public float chuteTime = 1f;
    public float magnetLevelUpProportion = 1.1f;

    /// <summary>
    /// If more than this many magnetic objects remain, CheckForWaveSpawn holds back the next wave
    /// even after its timer has run out.
    /// </summary>
    public int maxChickCountForNoRespawn = 20;
    /// <summary>
    /// Passed to Spawner.SpawnWave for every regular wave; rotten power-up waves pass 0 instead.
    /// </summary>
    public float timeMultiDecPerWaveAfterMax = 0.01f;

    /// <summary>
    /// magneticObjects holds each spawned object until it crosses into the chute area or is
    /// removed.
    /// </summary>
    public List<Transform> magneticObjects;
    protected List<Transform> chuteObjects;
    /// <summary>
    /// chuteCacheObjects and chuteCacheTimers are parallel lists: timer i belongs to object i, so
    /// every add or remove on one must be matched on the other.
    /// </summary>
    protected List<Transform> chuteCacheObjects;
    protected List<float> chuteCacheTimers;

    /// <summary>
    /// Sprite names of banked objects, appended in OnBankButtonHeld.
    /// </summary>
    protected List<string> bankedObjects;

    /// <summary>
    /// When set, an exploding bomb is still destroyed with shake and sound, but the board is not
    /// cleared and DoGameOver is not called.
    /// </summary>
    public bool invincible;
    /// <summary>
    /// Start also switches this on for level01; it is never switched off here.
    /// </summary>
    public bool showTutorials = false;

    /// <summary>
    /// Each magnet level subtracts this from a new bomb's timer. For example, magnet level 2 with
    /// the default 1 takes 2 off.
    /// </summary>
    public float bombFuseReductionPerMagnetLevel = 1f;

    /// <summary>
    /// DoPowerUp has no case for ExtraLife, so that value has no effect there.
    /// </summary>
    public enum PowerupType { Hoover, ClearBombs, RottenEgg, ExtraLife, Bank_x2, Bank_x3, Bank_x4 };

    /// <summary>
    /// Length of a Bank_x multiplier. It is also the divisor that shrinks the multiplier sprite as
    /// time runs out.
    /// </summary>
    public float bankMultiplierTime = 15f;

    // -- Views --
    public UIRepeatButton bankButton;
    public UILabel scoreCounter;
    public UILabel waveCounterUI;

    /// <summary>
    /// Position at which objects leave the cache and enter the chute.
    /// </summary>
    public Transform chuteSpawnPos;

    public static CMLevel Instance
    {
        get
        {
            return Level._instance as CMLevel;
        }
    }

    private float levelTimer;
    /// <summary>
    /// waveTimer accumulates during play and resets when a wave spawns. waveEnded set to true
    /// blocks further spawns.
    /// </summary>
    private float waveTimer;
    private bool waveEnded;
    public int waveIndex;
    public int currentScore;
    /// <summary>
    /// The Spawner returns this value; a negative value means no waves remain.
    /// </summary>
    private float currentWaveDuration;

    // -- Prompts --
    private bool showingBombsPrompt;
    /// <summary>
    /// While either flag is true, the "Chicks" tutorial prompt stays hidden.
    /// </summary>
    private bool showingRottenPrompt;

    // -- Magnet level up --
    private SegmentMeter magnetLevelUpMeter;
    private Magnet magnet;
    /// <summary>
    /// Set to 1.5 on a level-up and counted down in Update, which then hides the MagnetLevelUp
    /// prompt.
    /// </summary>
    private float magnetLevelUpEffectTimer;

    /// <summary>
    /// Counts removed bombs. Tutorial bomb and rotten prompts are shown only while this is under 2,
    /// and the bomb prompt is hidden on removal only while it is under 4.
    /// </summary>
    private int disarmedBombs;

    public string powerUpSound;
    public string powerUpSoundBad;

    public int CompletionBonus { get; private set; }

    // -- Bank multiplier --

    private int bankMultiplier;
    /// <summary>
    /// The remaining time counts down each frame, and the multiplier drops back to 1 when it
    /// reaches zero.
    /// </summary>
    private float bankMultiplierTimeRemaining;
    /// <summary>
    /// Bounce amount: banking sets it to the multiplier, and Update shrinks it each frame.
    /// </summary>
    private float bankMultiplierSpriteEffect;
    /// <summary>
    /// Resting Y of the multiplier sprite, captured once in Awake.
    /// </summary>
    private float bankMultiplierSpriteY;

    // -- Achievements --
    private float smoothedMagnetisedCount;
    /// <summary>
    /// Chick codes loaded from COL_ keys in Start plus those first met during play; written back in
    /// OnPostLevelStateEnter.
    /// </summary>
    private List<string> collectedChicks;

    public float achievementShowTime = 4f;
    protected float achievementPanelTimer;
    public UIElement achievementPanel;

    /// <summary>
    /// Awake builds every list, so they exist before Start and before any spawn or removal
    /// callback. It reads bankMultiplerSprite's position without a null check, so that sprite must
    /// be assigned even though later code tests it for null.
    /// </summary>
    protected override void Awake()
    {
        this.SetupPhysics();

        base.Awake();
        _instance = this;

        SpriteSheet.FindSheet("ChickMagnetCombined");

        this.magneticObjects = new List<Transform>();
        this.chuteObjects = new List<Transform>();
        this.chuteCacheObjects = new List<Transform>();
        this.chuteCacheTimers = new List<float>();
        this.bankedObjects = new List<string>();

        this.collectedChicks = new List<string>();


        this.magnetLevelUpMeter = this.GetComponentInChildren<SegmentMeter>();
        this.magnet = this.transform.GetComponentInChildren<Magnet>();

        this.magnetLevelUpEffectTimer = 0f;

        this.bankMultiplierSpriteEffect = 0f;
        this.bankMultiplierSpriteY = bankMultiplerSprite.transform.position.y;

        this.showingBombsPrompt = false;
        this.showingRottenPrompt = false;

        this.smoothedMagnetisedCount = 0;

        // Ads are hidden only on a device build and only when the AdFree flag is stored.
        if (!Application.isEditor && GameDatabase.Instance != null && GameDatabase.Instance.GetValueBool("AdFree"))
        {
            AdMobUnityPlugin.HideAds();
        }

    }

    /// <summary>
    /// Resets the completion flag and the multiplier, then loads level data. An empty NextLevelName
    /// loads nothing and renames the level "Editor", so the defaults stay.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        this.disarmedBombs = 0;

        this.levelCompleted = false;
        this.SetBankMultiplier(1);
        this.bankMultiplierTimeRemaining = 0f;

        this.currentLevelName = GameDatabase.Instance.GetValue("NextLevelName");

        this.levelDisplayName = "Test Level";
        this.levelCost = 3000;
        this.levelTier = 0;

        if (!string.IsNullOrEmpty(this.currentLevelName))
        {
            this.GetComponent<Spawner>().LoadWavesFromResource(this.currentLevelName, out this.levelDisplayName, out this.levelCost, out this.levelTier);
        }
        else
        {
            this.currentLevelName = "Editor";
        }

        if (!this.showTutorials)
        {
            // This only turns tutorials on, so a true value set in the inspector survives.
            this.showTutorials = string.Equals(this.currentLevelName, "level01");
        }

        this.backgroundEffect.currentTexture = this.levelTier;

        // Find all collected chicks in the database
        foreach (var key in GameDatabase.Instance.items.Keys)
        {
            if (key.Contains("COL_"))
            {
                this.collectedChicks.Add(key.Replace("COL_", string.Empty));
            }
        }
    }

    /// <summary>
    /// Animates the multiplier sprite. The bounce decays by a factor of 0.8 per frame, not per
    /// second, and the scale runs from 1 at full time down to 0.5. For example, 7.5 of 15 seconds
    /// left with bounce 2 gives 0.75 + 0.5 = 1.25.
    /// </summary>
    protected override void Update()
    {
        // -- Bounce bank multiplier sprite --
        if (this.bankMultiplerSprite != null)
        {
            if (this.bankMultiplierSpriteEffect > 0f)
            {
                this.bankMultiplierSpriteEffect *= 0.8f;
            }

            Vector3 pos = this.bankMultiplerSprite.transform.position;
            pos.y = this.bankMultiplierSpriteY + (this.bankMultiplierSpriteEffect * 0.5f);
            this.bankMultiplerSprite.transform.position = pos;

            float baseScale = 0.5f + 0.5f * (this.bankMultiplierTimeRemaining / this.bankMultiplierTime);
            float scale = baseScale + this.bankMultiplierSpriteEffect * 0.25f;
            this.bankMultiplerSprite.transform.localScale = new Vector3(scale, scale, scale);
        }

        // -- Magnet level up prompt --
        if (this.magnetLevelUpEffectTimer > 0f)
        {
            // Counted with the level's DeltaTime property rather than a frame parameter.
            this.magnetLevelUpEffectTimer -= this.DeltaTime;

            if (this.magnetLevelUpEffectTimer <= 0f)
            {
                this.HidePrompt("MagnetLevelUp");
            }
        }

        base.Update();
    }

    /// <summary>
    /// Tracks every spawned object as magnetic and classifies it by a case-insensitive substring of
    /// its name; a name with "bomb" wins over "rotten".
    /// </summary>
    public void OnObjectSpawned(GameObject spawnedObject)
    {
        this.magneticObjects.Add(spawnedObject.transform);
        var lowerName = spawnedObject.name.ToLower();

        if (lowerName.Contains("bomb"))
        {
            if (this.showTutorials && this.disarmedBombs < 2)
            {
                this.ShowPrompt("Bombs");
                this.showingBombsPrompt = true;
            }

            // Reduce bomb fuse for each level of the magnet
            int magnetLevel = this.magnet.currentLevelIndex;
            Bomb bomb = spawnedObject.GetComponent<Bomb>();
            // The fuse is cut once, at spawn, using the magnet level current at that moment.
            bomb.timer -= this.bombFuseReductionPerMagnetLevel * magnetLevel;
        }
        else if (lowerName.Contains("rotten") && this.showTutorials && this.disarmedBombs < 2)
        {
            this.ShowPrompt("Rotten");
            this.showingRottenPrompt = true;
        }
    }

    /// <summary>
    /// Drops the object from whichever lists hold it. The object's index is used to remove its
    /// timer before the object is removed, because IndexOf would fail after the object is gone.
    /// </summary>
    public void OnObjectRemoved(GameObject removedObject)
    {
        Transform removedTransform = removedObject.transform;
        string lowerName = removedObject.name.ToLower();

        // Remove from lists
        if (this.magneticObjects.Contains(removedTransform))
        {
            this.magneticObjects.Remove(removedTransform);
        }

        if (this.chuteCacheObjects.Contains(removedTransform))
        {
            this.chuteCacheTimers.RemoveAt(this.chuteCacheObjects.IndexOf(removedTransform));
            this.chuteCacheObjects.Remove(removedTransform);
        }

        if (this.chuteObjects.Contains(removedTransform))
        {
            this.chuteObjects.Remove(removedTransform);
        }

        // Every removed bomb counts, whether it was defused, cleared by a power-up or otherwise
        // destroyed.
        if (lowerName.Contains("bomb"))
        {
            this.disarmedBombs++;

            if (this.showTutorials && this.disarmedBombs < 4)
            {
                this.HidePrompt("Bombs");
                this.showingBombsPrompt = false;
            }
        }

        if (lowerName.Contains("rotten") && this.showTutorials)
        {
            this.HidePrompt("Rotten");
            this.showingRottenPrompt = false;
        }
    }

    /// <summary>
    /// Builds a temporary sprite object that DestroyOnTimer removes after destroyTime. Scale and
    /// sprite name are set before Create, the z of pos is replaced, and the object is parented to
    /// the level.
    /// </summary>
    public void DoSplat(Vector3 pos, string spriteName, float scale, float destroyTime, float z)
    {
        GameObject splat = new GameObject("Splat", new Type[] { typeof(WorldSprite), typeof(DestroyOnTimer) });
        WorldSprite ws = splat.GetComponent<WorldSprite>();
        DestroyOnTimer timerDestroy = splat.GetComponent<DestroyOnTimer>();
        timerDestroy.timer = destroyTime;
        ws.scale = scale;
        ws.spriteName = spriteName;
        ws.Create();
        pos.z = z;

        splat.transform.position = pos;
        splat.transform.parent = this.transform;

        splat.SetActive(true);
    }

    /// <summary>
    /// Returns whether the egg holds a chick, after hiding the rotten tutorial prompt for rotten
    /// eggs.
    /// </summary>
    public bool OnEggHatch(Egg egg)
    {
        if (egg.name.ToLower().Contains("rotten") && this.showTutorials)
        {
            this.HidePrompt("Rotten");
            this.showingRottenPrompt = false;
        }

        if (egg.containsChick == false)
        {
            return false;
        }

        return true;
    }

    public void HidePrompt(string promptName)
    {
        this.hud.HidePrompt(promptName);
    }

    public void ShowPrompt(string promptName)
    {
        this.hud.ShowPrompt(promptName);
    }

    public void ShowPrompt(string promptName, string promptText)
    {
        this.hud.ShowPrompt(promptName, promptText);
    }

    public void HideAllPrompts()
    {
        this.hud.HideAllPrompts();
    }

    /// <summary>
    /// Clearing levelCompleted first keeps DoGameOver from playing the rank-up sound. The bomb
    /// leaves magneticObjects before it is destroyed, so the sweep below never touches it.
    /// </summary>
    public void OnBombExploded(Bomb bomb)
    {
        this.levelCompleted = false;
        this.HideAllPrompts();

        CameraShake cameraShake = this.GetComponentInChildren<CameraShake>();
        if (cameraShake != null)
        {
            cameraShake.StartShake(1f);
        }
        Handheld.Vibrate();
        
        SoundManager.Instance.PlaySound("boom");
        SoundManager.Instance.PlaySound("gameover");

        this.magneticObjects.Remove(bomb.transform);
        GameObject.Destroy(bomb.gameObject);

        if (this.invincible)
        {
            return;
        }

        // Collect all objects
        List<Transform> everything = new List<Transform>();
        everything.AddRange(this.chuteObjects);
        everything.AddRange(this.chuteCacheObjects);
        everything.AddRange(this.magneticObjects);

        string[] splats = new string[] { "eggSplat001", "eggSplat002", "eggSplat003" };

        foreach (var obj in everything)
        {
            // Queued objects were deactivated on entry, so only active chicks in the chute or on
            // the board get a splat. Range with int bounds excludes the upper one, so index 0 to 2
            // is picked.
            if (obj.gameObject.activeSelf && obj.GetComponent<Chick>() != null)
            {
                this.DoSplat(obj.position, splats[UnityEngine.Random.Range(0, splats.Length)], 1f, 3f, 0.5f);
            }

            obj.gameObject.SetActive(false);
            GameObject.Destroy(obj.gameObject);
        }

        this.DoGameOver();
    }

    /// <summary>
    /// Ends play for both a cleared level and an explosion. waveEnded stops CheckForWaveSpawn, and
    /// the magnet is destroyed and the lists are emptied before the state switches to Crashed.
    /// </summary>
    public void DoGameOver()
    {
        // Stop Spawning
        this.waveEnded = true;

        SoundManager.Instance.StopMusic();

        if (this.levelCompleted)
        {
            SoundManager.Instance.PlaySound("EF_play_rank_up_02");
        }

        GameObject.Destroy(this.magnet.gameObject);
        this.magneticObjects.Clear();
        this.chuteCacheObjects.Clear();
        this.chuteCacheTimers.Clear();
        this.chuteObjects.Clear();

        this.ChangeState("Crashed");
    }

    /// <summary>
    /// Sorts the chute by x so index 0 is the leftmost object, and banks at most that one per call,
    /// only if it has passed bankX. For example, a multiplier of 3 adds 3 to the score and sets the
    /// bounce to 3.
    /// </summary>
    public void OnBankButtonHeld()
    {
        if (this.chuteObjects.Count > 0)
        {
            this.chuteObjects.Sort((Transform a, Transform b) => { return a.position.x.CompareTo(b.position.x); });

            Transform chuteObj = this.chuteObjects[0];
            if (chuteObj.position.x < this.bankX)
            {
                this.chuteObjects.Remove(chuteObj);
                this.bankedObjects.Add(chuteObj.GetComponent<WorldSprite>().spriteName);

                chuteObj.gameObject.SetActive(false);
                GameObject.Destroy(chuteObj.gameObject);

                this.currentScore += 1 * this.bankMultiplier;
                this.bankMultiplierSpriteEffect = this.bankMultiplier;

                if (this.scoreCounter != null)
                {
                    this.scoreCounter.TextValue = currentScore.ToString();
                }

                SoundManager.Instance.PlaySound("kerching");

                // A level-up flashes the meter and shows a prompt that Update hides after 1.5
                // seconds.
                if (this.magnet.CheckForLevelUp(this.currentScore))
                {
                    this.magnetLevelUpMeter.BeginAlternateFlash(4f, 3f);
                    this.magnetLevelUpEffectTimer = 1.5f;
                    this.ShowPrompt("MagnetLevelUp", "Magnet Level Up!");
                }

                this.UpdateMagnetLevelMeter();
            }

            // On every call, each remaining chute object below y = 0 gets a force of (-10, -10),
            // whether or not anything was banked.
            foreach (Transform chuteObject in this.chuteObjects)
            {
                if (chuteObject.position.y < 0)
                {
                    var body = chuteObject.GetComponent<FSBodyComponent>();

                    var target = new FVector2(-10f, -10f);

                    body.PhysicsBody.ApplyForce(target);
                }
            }

        }
    }

    /// <summary>
    /// Sets Farseer's global solver options (few velocity and position iterations, no continuous
    /// collision) before base.Awake runs.
    /// </summary>
    protected void SetupPhysics()
    {
        FSSettings.EnableDiagnostics = false;
        FSSettings.VelocityIterations = 2;
        FSSettings.PositionIterations = 1;
        FSSettings.ContinuousPhysics = false;
        FSSettings.TOIVelocityIterations = 4;
        FSSettings.TOIPositionIterations = 6;
    }

    /// <summary>
    /// A negative duration marks the level complete and leaves waveIndex and the timer alone.
    /// Otherwise waveIndex advances, so the label shows the number of waves spawned; the first
    /// wave, spawned as index 0, shows "1".
    /// </summary>
    protected void SpawnWave()
    {
        currentWaveDuration = this.GetComponent<Spawner>().SpawnWave(this.waveIndex, this.timeMultiDecPerWaveAfterMax, this.magnet.IsPoweredUp());

        if (currentWaveDuration < 0f)
        {
            // No more waves
            // Level complete
            this.levelCompleted = true;
        }
        else
        {
            this.waveTimer = 0f;
            this.waveEnded = false;
            this.waveIndex++;

            if (this.waveCounterUI != null)
            {
                this.waveCounterUI.Show();
                this.waveCounterUI.TextValue = this.waveIndex.ToString();
            }
        }
    }

    /// <summary>
    /// Checks run in order: ended, crowded, timer, empty board. With the default limit of 20, 21
    /// objects block a due wave, while an empty board spawns the next wave early.
    /// </summary>
    protected bool CheckForWaveSpawn()
    {
        if (this.waveEnded)
        {
            return false;
        }

        if (this.magneticObjects.Count > this.maxChickCountForNoRespawn)
        {
            return false;
        }

        if (this.waveTimer > currentWaveDuration)
        {
            return true;
        }

        if (this.magneticObjects.Count == 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Fills the meter across the span between the previous and next thresholds. For example,
    /// thresholds of 10 and 25 at level index 1 with score 18 give value 8 of range 15. The sprite
    /// shows the entry after the current one.
    /// </summary>
    protected void UpdateMagnetLevelMeter()
    {
        // Work out the score needed to level up the magnet
        int previousScore = (this.magnet.currentLevelIndex == 0) ? 0 : this.magnet.levelUp[this.magnet.currentLevelIndex - 1].score;
        int nextScore = this.magnet.levelUp[this.magnet.currentLevelIndex].score;

        int levelRange = nextScore - previousScore;
        this.magnetLevelUpMeter.SetValue(this.currentScore - previousScore, levelRange);

        this.magnetLevelSprite.Create(this.magnet.levelUp[this.magnet.currentLevelIndex + 1].spriteName);
    }

    protected void DoPowerUp(PowerupType powerUpType)
    {
        switch (powerUpType)
        {
            case PowerupType.Hoover:
                SoundManager.Instance.PlaySound(this.powerUpSound);
                this.magnet.DoPowerUp();
                this.backgroundEffect.ApplyRandomEffect(this.cycloneBackgroundIndex);
                break;

            case PowerupType.RottenEgg:
                Spawner spawner = this.GetComponent<Spawner>();
                SoundManager.Instance.PlaySound(this.powerUpSoundBad);

                // The tagged wave is spawned on top of the current one with no time change and no
                // power-up flag, and waveIndex and waveTimer are untouched; an index of 0 or less
                // is ignored.
                int rottenIndex = spawner.GetNextTaggedWaveIndex(this.waveIndex, "rotten");
                if (rottenIndex > 0)
                {
                    spawner.SpawnWave(rottenIndex, 0f, false);
                }
                break;

            case PowerupType.ClearBombs:// Removes all the bombs from the level            
                SoundManager.Instance.PlaySound(this.powerUpSound);

                // Bombs are found first, each asked to destroy itself, and only then removed from
                // the list.
                var bombs = this.magneticObjects.FindAll((Transform b) => { return b.GetComponent<Bomb>() != null; });

                foreach (var bomb in bombs)
                {
                    bomb.GetComponent<Bomb>().DestroyMe();
                }

                this.magneticObjects.RemoveAll((Transform b) => { return bombs.Contains(b); });
                break;

            case PowerupType.Bank_x2:
                SoundManager.Instance.PlaySound(this.powerUpSound);
                // A new Bank_x pickup replaces the multiplier and restarts the full timer, so
                // picking up x2 during an x4 lowers it to 2.
                this.SetBankMultiplier(2);
                this.bankMultiplierTimeRemaining = this.bankMultiplierTime;
                break;
            case PowerupType.Bank_x3:
                SoundManager.Instance.PlaySound(this.powerUpSound);
                this.SetBankMultiplier(3);
                this.bankMultiplierTimeRemaining = this.bankMultiplierTime;
                break;
            case PowerupType.Bank_x4:
                SoundManager.Instance.PlaySound(this.powerUpSound);
                this.SetBankMultiplier(4);
                this.bankMultiplierTimeRemaining = this.bankMultiplierTime;
                break;

        }
    }

    public void OnPowerUpBegin()
    {
        // Music speed is changed only on entering fever; OnPowerUpEnded restarts the normal track
        // and restores the tier background.
        SoundManager.Instance.PlayMusic(this.musicNameFever);
        SoundManager.Instance.SetMusicSpeed(this.musicSpeedFever);
    }

    public void OnPowerUpEnded()
    {
        SoundManager.Instance.PlayMusic(this.musicName);
        this.backgroundEffect.StopEffect(this.levelTier);
    }

    // -- Bank Multiplier --
    public void SetBankMultiplier(int multiplier)
    {
        this.bankMultiplier = multiplier;

        if (this.bankMultiplerSprite != null)
        {
            string spriteName = string.Empty;
            switch (multiplier)
            {
                case 1:
                    this.bankMultiplerSprite.Hide();
                    return;

                case 2:
                    spriteName = "eggx2";
                    break;

                case 3:
                    spriteName = "eggx3";
                    break;

                case 4:
                    spriteName = "eggx4";
                    break;

                default:
                    break;
            }

            this.bankMultiplerSprite.Create(spriteName);
        }
    }

    /// <summary>
    /// Shows one achievement at a time: one arriving while the panel is visible or its timer is
    /// running is dropped, not queued. The title and image are found among the child elements named
    /// "Title" and "Image".
    /// </summary>
    protected void ShowAchievementPanel(AchievementsMenuController.Achievement achievement)
    {
        if (this.achievementPanelTimer > 0f || (this.achievementPanel != null && !this.achievementPanel.IsHidden))
        {
            // Don't show any other panels untile the current one is hidden or null
            return;
        }

        // Populate the panel with content
        if (this.achievementPanel == null)
        {
            return;
        }

        // Populate the components
        var titleLabel = this.achievementPanel.ChildElements.Where(e => e.name == "Title").FirstOrDefault();
        var imageLabel = this.achievementPanel.ChildElements.Where(e => e.name == "Image").FirstOrDefault();

        if (titleLabel != null)
        {
            titleLabel.TextValue = achievement.name;
        }
        if (imageLabel != null)
        {
            imageLabel.frameName = achievement.sprite;
        }
        
        this.achievementPanel.Show();
        this.achievementPanelTimer = this.achievementShowTime;
    }

    // -- GAME STATES --

    public override void OnPreGameStateEnter()
    {
        this.preGameTime = 1.5f;
        base.OnPreGameStateEnter();

        // Inside the editor waveIndex keeps its inspector value, so play can start from a later
        // wave.
        if (!Application.isEditor)
        {
            this.waveIndex = 0;
        }

        // Audio switches are reread from the database each time pre-game begins.
        SoundManager.Instance.MusicEnabled = GameDatabase.Instance.GetValueBool("MusicEnabled");
        SoundManager.Instance.SoundEnabled = GameDatabase.Instance.GetValueBool("SoundEnabled");
        SoundManager.Instance.PlayMusic(this.musicName);

        this.HideAllPrompts();
        this.ShowPrompt("LevelIntro", this.levelDisplayName + "!");

    }

    public override void OnPreGameStateUpdate(float deltaTime)
    {
        base.OnPreGameStateUpdate(deltaTime);
    }

    /// <summary>
    /// The first wave is spawned when pre-game ends, not from the playing update.
    /// </summary>
    public override void OnPreGameStateExit()
    {
        this.HidePrompt("LevelIntro");
        this.SpawnWave();
        base.OnPreGameStateExit();
    }

    public override void OnPlayingStateEnter()
    {
        base.OnPlayingStateEnter();

        if (this.showTutorials)
        {
            this.ShowPrompt("Touch");
        }

        if (this.magnet != null)
        {
            this.magnet.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Each playing frame runs the tutorial prompts, handles objects entering the chute area,
    /// applies banking, advances waves and moves queued objects into the chute. A bomb that entered
    /// is made to explode only after the base update.
    /// </summary>
    public override void OnPlayingStateUpdate(float deltaTime)
    {
        if (this.showTutorials)
        {
            // Moving average with weight 1/8. Starting at 0 with one magnetised object each frame,
            // it passes 0.5 on the sixth frame, since 0.875 to the sixth power is about 0.45.
            this.smoothedMagnetisedCount = (this.smoothedMagnetisedCount * 7f + this.magnet.GetMagnetisedCount()) / 8f;
            if (this.waveIndex < 4 && this.smoothedMagnetisedCount > 0.5 && !this.showingBombsPrompt && !this.showingRottenPrompt)
            {
                this.ShowPrompt("Chicks");
            }
            else
            {
                this.HidePrompt("Chicks");
            }
        }

        // Objects beyond x = 6 have entered the chute area and leave the board list at once.
        var enteredChute = this.magneticObjects.FindAll((Transform b) => b.position.x > 6f);
        Bomb enteredBomb = null;

        if (enteredChute.Count > 0)
        {
            SoundManager.Instance.PlaySound("birdchirps");

            this.magneticObjects.RemoveAll((Transform b) => { return enteredChute.Contains(b); });

            foreach (Transform t in enteredChute)
            {
                FSBodyComponent body = t.GetComponent<FSBodyComponent>();
                body.body.Friction = 0.01f;
                body.body.Restitution = 0.01f;

                var bomb = t.GetComponent<Bomb>();
                if (bomb != null)
                {
                    // If several bombs enter in one frame, only the last one found is kept for
                    // defuse or explode.
                    enteredBomb = bomb;
                }


                var egg = t.GetComponent<Egg>();
                if (egg != null)
                {
                    // The egg's power-up fires on entry. If ConvertToChick returns false, the rest
                    // of this loop, including deactivation and OnEnteredChute, is skipped for that
                    // egg.
                    this.DoPowerUp(egg.powerUpType);

                    if (egg.ConvertToChick() == false)
                    {
                        continue;
                    }
                }

                var chick = t.GetComponent<Chick>();
                if (chick != null)
                {
                    // Achievements
                    string chickCode = chick.CollectionCode;
                    // Codes are recorded even when no achievement matches, so each chick is
                    // checked at most once per session.
                    if (!this.collectedChicks.Contains(chickCode))
                    {
                        this.collectedChicks.Add(chickCode);
                        var achievement = AchievementsMenuController.achievements.Find(a => a.key == chickCode);
                        if (achievement != null)
                        {
                            this.ShowAchievementPanel(achievement);
                        }
                    }
                }

                // Objects are deactivated and their bodies disabled so they sit outside the
                // physics world while they wait in the queue.
                t.gameObject.SetActive(false);
                body.body.Enabled = false;

                var magneticObject = t.GetComponent<MagneticObject>();
                if (magneticObject != null)
                {
                    magneticObject.OnEnteredChute();
                }
            }

            // Bombs and chickless eggs are not queued for the chute.
            enteredChute.RemoveAll(t => t.GetComponent<Bomb>() != null);
            enteredChute.RemoveAll(t => t.GetComponent<Egg>() != null && t.GetComponent<Egg>().containsChick == false);
            // Check for bomb powerup

            if (enteredBomb != null)
            {
                // Defusers are board chicks whose warpToChute is true; the local variable only
                // supplies that constant.
                var defusers = this.magneticObjects.FindAll(o =>
                    {
                        bool warpToChutes = true;
                        return o.GetComponent<Chick>() != null && o.GetComponent<Chick>().warpToChute == warpToChutes;
                    });

                // Bomb is defused if the powerup is on or there are warp chicks on the board
                if (this.magnet.powerUpTime > 0f || defusers.Count > 0)
                {
                    enteredBomb.DestroyMe();
                    enteredBomb = null;
                }
            }

            // Send the rest to chutes
            chuteCacheObjects.AddRange(enteredChute);

            // Each queued object gets its own timer starting at chuteTime, keeping both lists the
            // same length.
            for (int i = 0; i < enteredChute.Count; i++)
            {
                this.chuteCacheTimers.Add(this.chuteTime);
            }
        }

        // Check if the bankMultiplier has expired
        if (this.bankMultiplierTimeRemaining > 0f)
        {
            this.bankMultiplierTimeRemaining -= this.DeltaTime;

            if (this.bankMultiplierTimeRemaining <= 0f)
            {
                this.SetBankMultiplier(1);
            }
        }

        // Banking also runs during a power-up, and on its own once all waves are spawned and the
        // board is empty, so the chute drains without input.
        if (this.bankButton.ButtonHeld || this.magnet.powerUpTime > 0f || (this.levelCompleted && this.magneticObjects.Count == 0))
        {
            this.OnBankButtonHeld();
        }

        this.waveTimer += deltaTime;

        // Exploding after the base update leads through OnBombExploded to DoGameOver and the
        // Crashed state.
        base.OnPlayingStateUpdate(deltaTime);
        if (enteredBomb != null)
        {
            enteredBomb.Explode();
        }

        if (this.CheckForWaveSpawn())
        {
            this.SpawnWave();
        }

        int chuteCount = this.chuteObjects.Count;
        int chuteCacheCount = this.chuteCacheObjects.Count;

        // A clean finish needs all waves spawned and the board, the queue and the chute all empty.
        if (this.levelCompleted && this.magneticObjects.Count == 0 && chuteCount == 0 && chuteCacheCount == 0)
        {
            this.DoGameOver();
            return;
        }

        if (this.showTutorials)
        {
            // The tutorial bank prompt appears when more than 5 objects wait in the chute early in
            // the level with a low score.
            if (this.waveIndex < 7 && this.currentScore < 8 && chuteCount > 5)
            {
                this.ShowPrompt("Bank");
            }
            else
            {
                this.HidePrompt("Bank");
            }
        }

        if (this.achievementPanelTimer > 0f)
        {
            achievementPanelTimer -= deltaTime;
            if (achievementPanelTimer <= 0 && this.achievementPanel != null)
            {
                // Asking the panel to hide lets ShowAchievementPanel accept the next achievement
                // once IsHidden is true.
                this.achievementPanel.RequestHide();
            }
        }

        // Update chute cache timers
        for (int i = 0; i < chuteCacheCount; i++)
        {
            this.chuteCacheTimers[i] -= deltaTime;
        }

        // Release needs fewer than 10 chute objects, a non-empty queue and an expired head timer.
        if (chuteCount < 10 && chuteCacheCount > 0 && this.chuteCacheTimers[0] < 0)
        {
            // Make sure there is enough space avaiable in the chute
            bool canMove = true;

            if (this.chuteObjects.Count > 0)
            {
                var chuteObject = this.chuteObjects[this.chuteObjects.Count - 1];
                // The newest chute object must have moved at least 0.5 left of the spawn point.
                // For example, with spawn x = 5, an object at 4.7 blocks release.
                if (chuteObject.position.x > this.chuteSpawnPos.position.x - 0.5f)
                {
                    canMove = false;
                }
            }

            if (canMove)
            {
                Transform chuteTransform = this.chuteCacheObjects[0];
                this.chuteCacheObjects.RemoveAt(0);
                this.chuteCacheTimers.RemoveAt(0);
                chuteCacheCount--;

                this.chuteObjects.Add(chuteTransform);
                chuteCacheCount++;

                FSBodyComponent body = chuteTransform.GetComponent<FSBodyComponent>();
                // The object is placed at the spawn point with its own z, and its body is
                // re-enabled and synced to the transform. Its motion is then reset before a
                // leftward impulse and a spin are applied, and it is reactivated last.
                chuteTransform.position = new Vector3(this.chuteSpawnPos.position.x, this.chuteSpawnPos.position.y, chuteTransform.position.z);
                body.body.Enabled = true;
                Utils.ApplyUnityTransform(chuteTransform, body.body);
                body.PhysicsBody.ResetDynamics();
                var impulse = new FVector2(-8f, 0);
                body.PhysicsBody.ApplyLinearImpulse(impulse);
                body.PhysicsBody.ApplyTorque(6f);
                chuteTransform.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Deactivates the magnet and hides the prompts and the achievement panel before the base exit
    /// runs.
    /// </summary>
    public override void OnPlayingStateExit()
    {
        if (this.magnet != null)
        {
            this.magnet.gameObject.SetActive(false);
        }
        this.HideAllPrompts();

        if (this.achievementPanel != null)
        {
            achievementPanel.RequestHide();
        }

        base.OnPlayingStateExit();
    }

    /// <summary>
    /// Hides the level HUD sprites and stops the music, then saves results in order: high score,
    /// completion bonus, totals and collected chicks. After that it saves the database and shows
    /// the game over screen.
    /// </summary>
    public override void OnPostLevelStateEnter()
    {
        this.magnetLevelSprite.Hide();
        this.magnetLevelUpMeter.Hide();

        if (this.bankMultiplerSprite != null)
        {
            this.bankMultiplerSprite.Hide();
        }

        SoundManager.Instance.StopMusic();

        GameDatabase database = GameDatabase.Instance;

        // Save the score
        string levelName = database.GetValue("NextLevelName");
        string levelHighScore = levelName + "_HighScore";
        int prevHighScore = 0;

        // A missing high-score key counts as 0.
        if (database.GetValue(levelHighScore) != null)
        {
            prevHighScore = database.GetValueInt(levelHighScore);
        }

        if (this.currentScore > prevHighScore)
        {
            prevHighScore = this.currentScore;
            database.SetValueInt(levelHighScore, prevHighScore);
        }

        // Coin bonus
        if (this.levelCompleted)
        {
            // Integer arithmetic: a cost of 3250 gives 650 + 100 = 750. A first clear doubles it
            // to 1500; a repeat rounds it down to 700.
            this.CompletionBonus = (levelCost / 5) + 100;
            string levelCompletionKey = levelName + "_Cleared";
            if (database.SetValueIfKeyUnique(levelCompletionKey, true)) // Return true if unique
            {
                // First time through, award double
                this.CompletionBonus *= 2;
            }

            // Round down to a multiple of 100
            this.CompletionBonus = (this.CompletionBonus / 100) * 100;
        }
        else
        {
            this.CompletionBonus = 0;
        }

        database.SetValueInt("PlayerScore", this.currentScore);
        // Coins gain both the score and the completion bonus; PlayerScore keeps only this run's
        // score.
        database.SetValueInt("TotalCoins", database.GetValueInt("TotalCoins") + currentScore + this.CompletionBonus);
        database.SetValueInt("NumberOfPlays", database.GetValueInt("NumberOfPlays") + 1);

        // Save the achievments
        foreach (var chickCode in this.collectedChicks)
        {
            // Only chick codes not already stored are written.
            database.SetValueIfKeyUnique("COL_" + chickCode, true);                            
        }

        database.Save();

        base.ShowGameOver();
        base.OnPostLevelStateEnter();
    }

    public override void OnPostLevelStateUpdate(float deltaTime)
    {
        base.OnPostLevelStateUpdate(deltaTime);
    }

    /// <summary>
    /// Hides the game over screen that OnPostLevelStateEnter showed.
    /// </summary>
    public override void OnPostLevelStateExit()
    {
        base.HideGameOver();
        base.OnPostLevelStateExit();
    }
}
