/*
 * Singleton that runs a play session. After the FTUEFinished event it spawns missiles on the far
 * side of the planet at random intervals, picking speeds from server tiers by how many have
 * spawned; on game over it destroys every enemy with staggered explosions. It also fans out flares
 * that lure enemies and launches the nuke. Each frame it merges slow-motion requests into
 * Time.timeScale and grabs a share screenshot when slow motion begins. The handlers subscribed in
 * Awake drive the session and are removed in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Core.Analytics;
using Core.Audio;
using Core.Utils;

using Quests;
using UI;
using XP = Core.XP;

public class Gameplay : MonoSingleton<Gameplay>
{
    private const float MIN_TIME_BETWEEN_ROCKETS = 1.0f;
    private const float MAX_TIME_BETWEEN_ROCKETS = 2.0f;

    private const float FLARE_SPEED = 2f;
    private const float FLARE_SPREAD_DEGREES = 180f;

    private const float EXPLOSION_DELAY = 0.2f;

    [SerializeField]
    private Enemy[] m_rocketPrefabs;

    [SerializeField]
    private Flare m_flarePrefab;

    [SerializeField]
    private NukeBlast m_nukeBlastPrefab;

    [SerializeField]
    private User m_user;

    [SerializeField]
    private GameObject m_explosionModel;

    /// <summary>
    /// Spawned enemies in spawn order; flare n targets entry n, and the list's peak length feeds
    /// the quest objective.
    /// </summary>
    private List<Enemy> m_enemies = new List<Enemy>();

    private bool m_generatingRocket = false;
    /// <summary>
    /// Set only when a screenshot callback returns and cleared on game over, so once a grab
    /// arrives, later slowdowns in that game take none.
    /// </summary>
    private bool m_takenSharedMomentScreenGrab = false;

    /// <summary>
    /// Peak number of simultaneous entries in m_enemies during one game.
    /// </summary>
    private int m_maxEnemyCount = 0;

    private const float SLOMO_MIN_TIME_SCALE = 0.1f;
    /// <summary>
    /// Lowest scale requested since the last RefreshTimeScale; 1 means no request.
    /// </summary>
    private float m_lowestRequestedTimeScale = 1f;

    private Planet m_currentPlanet;

    private long m_startStamp;

    /// <summary>
    /// Drives the speed-tier choice in SpawnRocket; reset by GameStarted but not by a continue.
    /// </summary>
    private int m_totalNumberEnemiesSpawned = 0;

    public User user
    {
        get { return m_user; }
    }

    public long startTimeStamp
    {
        get { return m_startStamp; }
    }

    protected override void Init()
    {
    }

    protected override void Awake()
    {
        base.Awake();
        RocketUIEvents.GameResetPressed += GameResetPressed;
        GameEvents.GameOver += GameOver;
        GameEvents.ExplosionRequest += ExplosionRequest;
        GameEvents.NavigateToPlanet += NavigateToPlanet;
        GameEvents.FTUEFinished += FTUEFinished;
        GameEvents.OneMoreChanceAnimationFinished += OneMoreChanceAnimationFinished;
    }

    protected override void Start()
    {
        base.Start();
        m_currentPlanet = PlanetSystem.CurrentInstance.GetCurrentPlanet();
    }

    public void GameStarted()
    {
        m_totalNumberEnemiesSpawned = 0;
    }

    private void ExplosionRequest(Vector3 position, Quaternion rotation)
    {
        Instantiate(m_explosionModel, position, rotation);
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.SFX_EXPLOSION, AudioChannels.CHANNEL_SFX);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        GameEvents.ExplosionRequest -= ExplosionRequest;
        RocketUIEvents.GameResetPressed -= GameResetPressed;
        GameEvents.GameOver -= GameOver;
        GameEvents.NavigateToPlanet -= NavigateToPlanet;
        GameEvents.FTUEFinished -= FTUEFinished;
        GameEvents.OneMoreChanceAnimationFinished -= OneMoreChanceAnimationFinished;
    }

    protected override void Update()
    {
        RefreshTimeScale();
    }

    private void NavigateToPlanet(Planet planet)
    {
        m_currentPlanet = planet;
    }

    private void FTUEFinished()
    {
        // The flag keeps a repeated event from starting a second spawn loop.
        if (!m_generatingRocket)
        {
            m_generatingRocket = true;
            Enemy.MissileDestroyedCount = 0;

            StartCoroutine(GenerateRockets());

            if(SlowDeviceCheck.IsCheckNeeded())
            {
                SlowDeviceCheck.StartCheck();
            }

            m_startStamp = Date.GetEpochTimeMills();
        }
    }

    private void GameOver()
    {
        m_generatingRocket = false;
        // Stops the spawn loop along with any pending explosion or screenshot coroutines.
        StopAllCoroutines();
        m_takenSharedMomentScreenGrab = false;

        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
        for (int i = 0; i < enemies.Length; i++)
        {
            Destroy(enemies[i]);
            // Destroy takes effect at the end of the frame, so the transform can still be read for
            // the explosion scheduled here.
            StartCoroutine(DelayedExplosion(i, enemies[i].transform.position, enemies[i].transform.rotation));
        }
        QuestSystem.Instance.SendQuestObjectiveEvent("HaveXMissilesChasingYou", new TargetValueMetadata(m_maxEnemyCount));
        m_maxEnemyCount = 0;
    }

    private void OneMoreChanceAnimationFinished()
    {
        // Continue waves
        m_generatingRocket = true;
        // The spawn count is kept, so missiles continue at the speed tier reached before the
        // continue.
        StartCoroutine(GenerateRockets());

        m_startStamp = Date.GetEpochTimeMills();
    }

    private IEnumerator DelayedExplosion(int i, Vector3 position, Quaternion rotation)
    {
        // Explosion i fires after 0.2 * (i + 1) seconds, so the first three come at 0.2, 0.4 and
        // 0.6 s, a chain rather than one blast.
        yield return new WaitForSeconds(EXPLOSION_DELAY + (EXPLOSION_DELAY * i));
        ExplosionRequest(position, rotation);
    }

    private void GameResetPressed()
    {
        
    }

    private IEnumerator GenerateRockets()
    {
        while (true)
        {
            SpawnRocket();
            // WaitForSeconds uses scaled time, so slow motion also stretches the gap between
            // spawns.
            yield return new WaitForSeconds(UnityEngine.Random.Range(MIN_TIME_BETWEEN_ROCKETS, MAX_TIME_BETWEEN_ROCKETS));
        }
    }

    private Quaternion GetRandomSpawnRotationForEnemy()
    {
        // The integer Range overload gives whole degrees from 0 to 359 on each axis.
        return Quaternion.Euler(new Vector3()
        {
            x = UnityEngine.Random.Range(0, 360),
            y = UnityEngine.Random.Range(0, 360),
            z = UnityEngine.Random.Range(0, 360)
        });
    }

    private void SpawnRocket()
    {
        var settings = ApolloGameSettingsManager.Instance.GetGameSettings();

        Vector3 directionVector = m_user.transform.position - m_currentPlanet.transform.position;
        // Mirrors the user through the planet centre: with the planet at the origin and the user
        // at (0, 1.2, 0), the spawn is at (0, -1.2, 0), the far side at the same distance.
        Vector3 spawnPosition = m_currentPlanet.transform.position - directionVector;
        Quaternion randomRotation = GetRandomSpawnRotationForEnemy();

        Enemy enemy = Instantiate(m_rocketPrefabs[UnityEngine.Random.Range(0, m_rocketPrefabs.Length)], spawnPosition, randomRotation);
        float currentAngle = Vector3.Angle(m_user.transform.forward, enemy.transform.forward);

        // Rerolls the rotation until the missile's heading differs from the user's facing by at
        // least the configured minimum angle.
        while (currentAngle < settings.gameplaySettings.enemyMinAngleToPlayer)
        {
            randomRotation = GetRandomSpawnRotationForEnemy();
            enemy.transform.rotation = randomRotation;
            currentAngle = Vector3.Angle(m_user.transform.forward, enemy.transform.forward);
        }

        // Rocket.Awake captured its velocity from the first rotation, so it is recalculated after
        // the rerolls.
        enemy.ReCalcStartVelocity();

        // Fallback speeds, used when the settings carry no speed tiers.
        float missileSpeed = 1.5f + UnityEngine.Random.value * 0.1f;
        float missileTurnSpeed = 2f + UnityEngine.Random.value * 5f;

        if (settings != null && settings.gameplaySettings != null && settings.gameplaySettings.enemySpeeds != null && settings.gameplaySettings.enemySpeeds.Length > 0)
        {
            int index = 0;
            ApolloServerObjects.ApolloGameSettings.GameplaySettings.EnemySpeeds enemySpeeds = null;

            // Picks the last tier whose enemiesSpawned threshold has been reached and stops at the
            // first one not yet reached, so tiers must be in ascending order. With thresholds 0,
            // 10, 25 and 12 spawned, index 1 is used; if even the first threshold is unreached,
            // tier 0 still applies.
            for (int i = 0; i < settings.gameplaySettings.enemySpeeds.Length; i++)
            {
                enemySpeeds = settings.gameplaySettings.enemySpeeds[i];

                if (enemySpeeds.enemiesSpawned <= m_totalNumberEnemiesSpawned)
                {
                    index = i;
                }
                else
                {
                    break;
                }
            }

            enemySpeeds = settings.gameplaySettings.enemySpeeds[index];
            missileSpeed = UnityEngine.Random.Range(enemySpeeds.minMoveSpeed, enemySpeeds.maxMoveSpeed);
            missileTurnSpeed = UnityEngine.Random.Range(enemySpeeds.minTurnSpeed, enemySpeeds.maxTurnSpeed);
        }

        enemy.Configure(m_user, m_currentPlanet, missileSpeed, missileTurnSpeed);

        m_enemies.Add(enemy);
        m_totalNumberEnemiesSpawned++;

        // Keeps the highest simultaneous count for the quest report at game over.
        if (m_enemies.Count > m_maxEnemyCount)
        {
            m_maxEnemyCount = m_enemies.Count;
        }
    }

    public void RemoveRocket(Enemy enemy)
    {
        m_enemies.Remove(enemy);
    }

    public int NumberOfEnemies
    {
        get { return m_enemies.Count; }
    }

    public Enemy GetEnemy(int n)
    {
        // n must be a valid index; the List indexer throws when it is out of range.
        return m_enemies[n];
    }

    public void SpawnFlares(int n)
    {
        for (int i = 0; i < n; i++)
        {
            SpawnFlare(i, n);
        }
    }

    private void SpawnFlare(int n, int totalNumberOfFlares)
    {
        Vector3 spawnPosition = m_user.transform.position;
        Vector3 oldRotation = m_user.transform.rotation.eulerAngles;
        Vector3 pivotDirection = m_currentPlanet.transform.position - spawnPosition;
        // Flares fan out over 180 degrees around the axis from the user toward the planet centre,
        // starting 90 degrees off the user's facing; with 3 flares the offsets are 90, 180 and 270
        // degrees.
        Quaternion rotOffset = Quaternion.AngleAxis(90f + ((FLARE_SPREAD_DEGREES / (totalNumberOfFlares - 1)) * n), pivotDirection);
        Quaternion spawnRotation = rotOffset * Quaternion.Euler(oldRotation);
        Flare flare = Instantiate(m_flarePrefab, spawnPosition, spawnRotation);

        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.FLARES_ACTIVATED, AudioChannels.CHANNEL_SFX);
        flare.Configure(m_currentPlanet, FLARE_SPEED);

        // Each flare lures the enemy at the same list index; enemies beyond the flare count keep
        // their target.
        if (n < NumberOfEnemies)
        {
            GetEnemy(n).SetTarget(flare.gameObject);
        }
    }

    public void TriggerNuke()
    {
        // Parented to the planet so the blast moves with it; Init supplies the user that the
        // blast's Update orients toward.
        NukeBlast nukeBlast = Instantiate(m_nukeBlastPrefab, m_currentPlanet.transform);
        nukeBlast.Init(m_user); 
        nukeBlast.StartBlast();
    }

    public void RequestTimeScale(float scale)
    {
        // Requests below 0.1 are raised to 0.1, so this path never stops time.
        scale = Mathf.Max(SLOMO_MIN_TIME_SCALE, scale);
        // Only the lowest request per frame counts, and the slow-motion sound starts only when a
        // request lowers it.
        if (scale < m_lowestRequestedTimeScale)
        {
            MonoSingleton<AudioManager>.Instance.Play(AudioClips.SLOW_MOTION, AudioChannels.CHANNEL_SLOWDOWNSFX);
            m_lowestRequestedTimeScale = scale;
        }
    }

    private void RefreshTimeScale()
    {
        // True only on the first frame of a slowdown, when the scale is still 1 but a lower one is
        // pending, so the screenshot catches the moment slow motion starts.
        if (Time.timeScale == 1f && Time.timeScale != 0f && m_lowestRequestedTimeScale < 1f && !m_takenSharedMomentScreenGrab)
        {
            TryToTakeSharedMomentPic();
        }

        // A paused game (scale 0) stays paused and keeps the pending request. Otherwise the
        // request is applied and cleared, so callers must repeat it every frame to keep slow
        // motion.
        if (Time.timeScale > 0f)
        {
            Time.timeScale = m_lowestRequestedTimeScale;
            m_lowestRequestedTimeScale = 1f;
        }

        AudioChannel audioChannel = MonoSingleton<AudioManager>.Instance.GetChannel(AudioChannels.CHANNEL_SLOWDOWNSFX);
        AudioSource audioSource = audioChannel.GetAudioSource();
        // The slow-motion sound stops once normal speed is back.
        if (Time.timeScale == 1f && audioSource.isPlaying)
        {
            MonoSingleton<AudioManager>.Instance.Stop(AudioChannels.CHANNEL_SLOWDOWNSFX);
        }
    }

    public void TryToTakeSharedMomentPic()
    {
        bool connected = (Application.internetReachability != NetworkReachability.NotReachable);

        // No screenshot is attempted when the device is offline.
        if (connected)
        {
            StartCoroutine(TakeSharedMomentPic(m_user.transform.position));
        }
    }

    private IEnumerator TakeSharedMomentPic(Vector3 worldPosition)
    {
        // Waiting for the end of the frame lets rendering finish before the canvas is captured.
        yield return new WaitForEndOfFrame();
        // Viewport coordinates run from 0 to 1 across the screen and locate the user within the
        // snapshot.
        Vector2 viewportPoint = Camera.main.WorldToViewportPoint(worldPosition);

        SnapShot.TakeCanvasSnapshot(viewportPoint, delegate (Texture2D croppedTexture2D) {
            PopupShareMoment.SetScreenShot(croppedTexture2D);
            m_takenSharedMomentScreenGrab = true;
        }, 1.0f);
    }

    public void KillEnemiesWithinRange(float rangeDegrees)
    {
        // Walking from the end keeps the remaining indices valid if Die removes the entry from the
        // list.
        for (int i = m_enemies.Count - 1; i >= 0; i--)
        {
            Enemy enemy = m_enemies[i];
            Vector3 enemyVector = enemy.transform.position - m_currentPlanet.transform.position;
            Vector3 playerVector = m_user.transform.position - m_currentPlanet.transform.position;
            // Angle measured at the planet centre between enemy and user: 90 reaches every enemy
            // on the user's hemisphere, 180 all but those exactly opposite.
            float angle = Vector3.Angle(enemyVector, playerVector);

            if (angle < rangeDegrees)
            {
                enemy.Die();
            }
        }
    }
}
