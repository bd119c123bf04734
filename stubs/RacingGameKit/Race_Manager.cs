// Stand-in for the racing kit's race manager (RacingGameKit): the kit can't be had here.
// Spawns and registers the racers, counts down, keeps the race time and each racer's total time
// (it runs until the racer finishes or is kicked), runs the time- and lap-knockout kicks and
// reports the player's finish or kick. Driving, AI, lap counting and standings are not rebuilt:
// those are plain values on each Racer_Detail that whoever drives sets.
using System.Collections.Generic;
using UnityEngine;
using RacingGameKit.Interfaces;

namespace RacingGameKit
{
    public delegate void RacerKickedHandler(Racer_Detail RacerData);
    public delegate void RaceEventHandler();

    public class Race_Manager : MonoBehaviour
    {
        public bool RaceInitsOnStartup;
        public bool RaceStartsOnStartup;

        public RaceTypeEnum RaceType = RaceTypeEnum.Circuit;
        public eSpeedTrapMode SpeedTrapMode = eSpeedTrapMode.BestSingleSpeed;
        public int RaceLaps = 1;
        public int TotalRacers;
        public int TimerCountdownFrom = 3;
        public bool StopRaceOnPlayerFinish;

        public eAISpawnMode AiSpawnMode;
        public eAINamingMode AiNamingMode;
        public eAISpawnOrder AiSpawnOrder;

        public bool EnableCatchup;
        public bool OverrideAICatchupSettings;
        public float CatchupInDistance;
        public float CatchupOutDistance;
        public float CatchupPerformanceDrop;

        public GameObject Waypoints;
        public GameObject SpawnPoints;
        public GameObject StartPoint;
        public GameObject FinishPoint;
        public GameObject CheckPoints;

        public GameObject[] AIRacerPrefab = new GameObject[0];
        public List<Racer_Detail> RegisteredRacers = new List<Racer_Detail>();

        public bool IsRaceReady;
        public bool IsRaceStarted;
        public bool IsRaceFinished;
        public bool IsCountingDown;
        public int RacerCountActive;
        public float TimeTotal;
        public float TimeNextCheckPoint;

        public float TimeKOStart = 30f;
        public float TimeKOEach = 20f;
        public float TimeToStartKO;
        public float TimeToNextKO;
        public bool isKOCountdownFinished;
        public bool isKickingFinished;

        public event RacerKickedHandler OnRacerKicked;
        public event RaceEventHandler OnKickCountDownStarted;
        public event RaceEventHandler OnKickingFinished;

        private int m_CountdownLeft;
        private float m_CountdownTime;
        private int m_LeaderLapKicked;

        void Start()
        {
            if (RaceInitsOnStartup) InitRace();
            if (RaceStartsOnStartup) StartRace();
        }

        public void InitRace()
        {
            RegisteredRacers.Clear();
            Transform spawnRoot = SpawnPoints != null ? SpawnPoints.transform : null;

            foreach (GameObject prefab in AIRacerPrefab)
            {
                if (prefab == null) continue;

                GameObject racer = (GameObject)GameObject.Instantiate(prefab);
                int index = RegisteredRacers.Count;
                if (spawnRoot != null && index < spawnRoot.childCount)
                {
                    Transform spawn = spawnRoot.GetChild(index);
                    racer.transform.position = spawn.position;
                    racer.transform.rotation = spawn.rotation;
                }

                Racer_Register register = racer.GetComponent<Racer_Register>();
                Racer_Detail detail = new Racer_Detail();
                detail.RacerObject = racer;
                detail.IsPlayer = register != null && register.IsPlayer;
                detail.RacerName = register != null ? register.RacerName : racer.name;
                detail.RacerStanding = index + 1;
                detail.RacerLap = 1;
                RegisteredRacers.Add(detail);
            }

            RacerCountActive = RegisteredRacers.Count;
            ResetKnockout();
            IsRaceReady = true;
        }

        public void StartRace()
        {
            if (IsRaceStarted || IsCountingDown) return;

            ResetKnockout();
            IsCountingDown = true;
            m_CountdownLeft = System.Math.Max(TimerCountdownFrom, 0);
            m_CountdownTime = 0f;

            IRGKUI ui = RaceUI();
            if (ui != null)
            {
                ui.ShowCountdownWindow = true;
                ui.CurrentCount = m_CountdownLeft;
            }
            if (m_CountdownLeft == 0) BeginRace();
        }

        void Update()
        {
            float dt = Time.deltaTime;

            if (IsCountingDown)
            {
                m_CountdownTime += dt;
                // One step a frame at most, so the UI sees every whole number.
                if (m_CountdownTime >= 1f)
                {
                    m_CountdownTime -= 1f;
                    m_CountdownLeft--;
                    IRGKUI ui = RaceUI();
                    if (ui != null) ui.CurrentCount = m_CountdownLeft;
                    if (m_CountdownLeft <= 0) BeginRace();
                }
                return;
            }

            if (!IsRaceStarted || IsRaceFinished) return;

            TimeTotal += dt;
            foreach (Racer_Detail racer in RegisteredRacers)
                if (!racer.IsKicked && racer.RacerLap <= RaceLaps) racer.RacerTotalTime += dt;

            if (RaceType == RaceTypeEnum.TimeKnockout) UpdateKnockout(dt);
            if (RaceType == RaceTypeEnum.LapKnockout) UpdateLapKnockout();

            CheckPlayerFinish();
        }

        private void BeginRace()
        {
            IsCountingDown = false;
            IsRaceStarted = true;
        }

        private void ResetKnockout()
        {
            TimeToStartKO = TimeKOStart;
            TimeToNextKO = TimeKOEach;
            isKOCountdownFinished = false;
            isKickingFinished = false;
            m_LeaderLapKicked = LeaderLap();
        }

        // Each lap the leader completes kicks the last active racer.
        private void UpdateLapKnockout()
        {
            while (!isKickingFinished && LeaderLap() > m_LeaderLapKicked)
            {
                m_LeaderLapKicked++;
                KickLastRacer();
                if (CountActive() <= 1) FinishKicking();
            }
        }

        private int LeaderLap()
        {
            int lap = 0;
            foreach (Racer_Detail racer in RegisteredRacers)
                if (!racer.IsKicked && racer.RacerLap > lap) lap = racer.RacerLap;
            return lap;
        }

        private void UpdateKnockout(float dt)
        {
            if (isKickingFinished) return;

            if (!isKOCountdownFinished)
            {
                TimeToStartKO -= dt;
                if (TimeToStartKO > 0f) return;

                TimeToStartKO = 0f;
                TimeToNextKO = TimeKOEach;
                isKOCountdownFinished = true;
                if (OnKickCountDownStarted != null) OnKickCountDownStarted();
                if (CountActive() <= 1) FinishKicking();
                return;
            }

            TimeToNextKO -= dt;
            if (TimeToNextKO > 0f) return;

            KickLastRacer();
            if (CountActive() <= 1)
                FinishKicking();
            else
                TimeToNextKO = TimeKOEach;
        }

        private void KickLastRacer()
        {
            Racer_Detail last = null;
            foreach (Racer_Detail racer in RegisteredRacers)
            {
                if (racer.IsKicked) continue;
                if (last == null || racer.RacerStanding > last.RacerStanding) last = racer;
            }
            if (last == null) return;

            last.IsKicked = true;
            RacerCountActive = CountActive();
            if (OnRacerKicked != null) OnRacerKicked(last);
        }

        private void FinishKicking()
        {
            TimeToNextKO = 0f;
            isKickingFinished = true;
            if (OnKickingFinished != null) OnKickingFinished();
        }

        private int CountActive()
        {
            int count = 0;
            foreach (Racer_Detail racer in RegisteredRacers)
                if (!racer.IsKicked) count++;
            return count;
        }

        private void CheckPlayerFinish()
        {
            if (!StopRaceOnPlayerFinish) return;

            foreach (Racer_Detail racer in RegisteredRacers)
            {
                if (!racer.IsPlayer) continue;
                if (racer.RacerLap > RaceLaps || racer.IsKicked)
                {
                    IsRaceFinished = true;
                    IRGKUI ui = RaceUI();
                    if (ui != null) ui.RaceFinished(RaceType.ToString());
                }
                return;
            }
        }

        private IRGKUI RaceUI()
        {
            return GetComponent(typeof(IRGKUI)) as IRGKUI;
        }
    }
}
