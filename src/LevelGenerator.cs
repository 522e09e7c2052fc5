/*
 * Lays out the arena. Goals of players who are not destroyed go evenly around a circle whose
 * radius fits the goal length. Barrier pieces fill the empty sides when there are fewer than four
 * goals. Pooled trees and bushes are scattered in rings outside the circle. Generate is the entry
 * point: it reads GameManager.Goals and sets Radius, which Ball.ResetBall uses for spawning.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Random = UnityEngine.Random;

public class LevelGenerator : MonoBehaviour
{
    public Goal GoalPrefab;
    public GameObject BandePrefab;
    public float GoalLength;
    public float GoalLengthSmall;
    public GameObject TreePrefab;
    public GameObject BushPrefab;
    public int TreeCount;
    public int BushCount;

    /// <summary>
    /// Zero until Generate first runs past its goal-count check.
    /// </summary>
    public float Radius { get; protected set; }

    protected List<GameObject> TreePool;
    protected List<GameObject> BushPool;

    protected List<GameObject> Banden;

    protected GameManager GameManager;

    private void Start()
    {
        GameManager = GameObject.FindObjectOfType<GameManager>();
    }

    private void Update()
    {
    }

    public void Generate()
    {
        var goals = new List<Goal>(GameManager.Goals.FindAll(g => g.Player.PlayerInfo.State != PlayerInfo.PlayerStateCode.Destoryed));
        // With fewer than two active goals, nothing is placed and Radius keeps its old value.
        if (goals.Count < 2) return;
        foreach (var goal in GameManager.Goals)
        {
            goal.gameObject.SetActive(goal.Player.PlayerInfo.State != PlayerInfo.PlayerStateCode.Destoryed);
            // Hidden goals' players are moved far away, to x = 1000.
            if (!goal.gameObject.activeSelf) goal.Player.transform.position = new Vector3(1000, 0, 0);
        }

        var SmallGoalLimit = 15;

        // Pools are built only when missing or shorter than the configured count, and are reused
        // on later calls.
        if (TreePool == null || TreePool.Count < TreeCount)
        {
            TreePool = new List<GameObject>();
            for (var i = 0; i < TreeCount; i++) TreePool.Add(Instantiate(TreePrefab, transform));
        }

        if (BushPool == null || BushPool.Count < BushCount)
        {
            BushPool = new List<GameObject>();
            for (var i = 0; i < BushCount; i++) BushPool.Add(Instantiate(BushPrefab, transform));
        }

        if (Banden == null || Banden.Count < 2)
        {
            Banden = new List<GameObject>();
            for (var i = 0; i < 2; i++) Banden.Add(Instantiate(BandePrefab, transform));
        }
        // Both barriers are hidden first, and only the ones needed are turned back on below.
        foreach (var b in Banden) b.gameObject.SetActive(false);

        // With four or fewer goals the layout is always a square. For example, 3 goals sit at 0°,
        // 90° and 180°, and the 270° side gets a barrier.
        var angle = 360f / goals.Count;
        if (goals.Count <= 4)
            angle = 90;

        var goalLength = goals.Count > SmallGoalLimit ? GoalLengthSmall : GoalLength;

        // Distance from the center to the side of a regular polygon with side goalLength. For
        // example, length 10 with 4 sides gives 5 / tan 45° = 5, and 6 goals give 5 / tan 30° ≈
        // 8.66.
        Radius = (goalLength / 2) / Mathf.Tan(0.5f * angle * Mathf.Deg2Rad);
        // At least four slots are filled. Slots past the goals use Banden[i - goals.Count]; with
        // at least two goals, at most two barriers are needed.
        for (var i = 0; i < Mathf.Max(4, goals.Count); i++)
        {
            var rad = new Vector3(Radius, 0);

            if (i < goals.Count)
            {
                var goal = goals[i];
                goal.transform.position = Quaternion.AngleAxis(i * angle, Vector3.up) * rad;
                goal.transform.rotation = Quaternion.AngleAxis(i * angle, Vector3.up);

                goal.Stop = MenuManager.Game_Mode == GameManager.GameMode.BOMB;

                // More than 15 goals switches to small goals, matching the shorter GoalLengthSmall
                // used for the radius.
                goal.Small = goals.Count > SmallGoalLimit;

                rad = new Vector3(Radius - 5, 0); // 5 in front of the goal so the player has some space
                // The player stands 1 unit up, rotated to i × angle − 90° about the vertical axis.
                goal.Player.Set(Quaternion.AngleAxis(i * angle, Vector3.up) * rad + Vector3.up, Quaternion.Euler(0, i * angle - 90, 0));
            }
            else
            {
                var banden = Banden[i - goals.Count];
                banden.gameObject.SetActive(true);
                banden.transform.position = Quaternion.AngleAxis(i * angle, Vector3.up) * rad;
                banden.transform.rotation = Quaternion.AngleAxis(i * angle, Vector3.up);
            }
        }

        for (var i = 0; i < TreePool.Count; i++)
        {
            // Trees sit 5–40 units beyond the radius, at a random whole-degree angle, since the
            // int overload of Random.Range is used.
            var rad = new Vector3(Random.Range(Radius + 5, Radius + 40), 0);
            TreePool[i].transform.position = Quaternion.AngleAxis(Random.Range(0, 360), Vector3.up) * rad;
            TreePool[i].transform.rotation = Quaternion.AngleAxis(Random.Range(0, 360), Vector3.up);
            TreePool[i].transform.localScale = Vector3.one * Random.Range(1f, 2f);
        }
        for (var i = 0; i < BushPool.Count; i++)
        {
            var rad = new Vector3(Random.Range(Radius + 40, Radius + 65), 0);
            // Bushes sit 40–65 units out, spaced evenly by index instead of randomly.
            BushPool[i].transform.position = Quaternion.AngleAxis(i * 360f / BushPool.Count, Vector3.up) * rad;
            BushPool[i].transform.rotation = Quaternion.AngleAxis(Random.Range(0, 360), Vector3.up);
            BushPool[i].transform.localScale = Vector3.one * Random.Range(5f, 7f);
        }
    }
}
