/*
 * Runs a bot player by handing each physics step to a strategy object, but only on the client that
 * owns the player's photon view. The strategy is set directly through SetStragegy or drawn by
 * ShuffleStragegy, which weights each choice with difficulty curves.
 */
using System.Collections.Generic;
using UnityEngine;

public class Enemy : MonoBehaviour {
    [HideInInspector]
    public Player Player;
    protected IEnemyStrategy EnemyStrategy;
    protected GameManager GameManager; 

    public Ball FollowBall;
    public enum Stragegy
    {
        AGRESSIVE,
        DEFENSIVE,
        SNIPER,
        NONE,
        AGAINST_HUMAN,
        MIXED,
        AGRESSIVE_HOUSEKEEPING
    }
    public int DebugStrat;

    private void Start()
    {
        Player = GetComponent<Player>();
        GameManager = FindObjectOfType<GameManager>();
        this.Player.Bot = true;
    }

    private void FixedUpdate()
    {
        // Other clients skip the bot logic, so only the owner steers it.
        if (Player == null || Player.PlayerInfo == null || !Player.PlayerInfo.photonView.IsMine)
        {
            return;
        }

        if (EnemyStrategy != null)
        {
            EnemyStrategy.Step(GameManager, Player);
        }
    }

    public void SetStragegy(Stragegy strategy)
    {
        switch (strategy) {

            case Stragegy.AGRESSIVE:
                EnemyStrategy = new AgressiveStrategy();
                break;
            case Stragegy.DEFENSIVE:
                EnemyStrategy = new DefensiveStrategy();
                break;
            case Stragegy.SNIPER:
                EnemyStrategy = new SniperStrategy();
                break;
            case Stragegy.AGRESSIVE_HOUSEKEEPING:
                EnemyStrategy = new AgressiveHouseKeeping();
                break;
            case Stragegy.MIXED:
                EnemyStrategy = new MixedStrategy();
                break;
            case Stragegy.AGAINST_HUMAN:
                // A difficulty of 10 or more passes 0 to the strategy, and a lower one passes 10.
                if (MenuManager.Game_Difficulty >= 10) {
                    EnemyStrategy = new AgainstHumanStrategy(0);
                } else {
                    EnemyStrategy = new AgainstHumanStrategy(10);
                }
                break;
            case Stragegy.NONE:
                EnemyStrategy = null;
                break;
        }
        DebugStrat = (int)strategy;
    }

    internal void ShuffleStragegy()
    {
        // The difficulty is divided by 12 before it is used to sample the curves.
        var difficulty = MenuManager.Game_Difficulty / 12f;
        List<Stragegy> stragegies = new List<Stragegy> { Stragegy.AGRESSIVE, Stragegy.AGRESSIVE_HOUSEKEEPING, Stragegy.MIXED, Stragegy.DEFENSIVE, Stragegy.SNIPER, Stragegy.AGAINST_HUMAN };
        List<int> Weigths = new List<int> { 
            (int)DifficultyManager.Instance.Agressive.Evaluate   (difficulty),
            (int)DifficultyManager.Instance.AgressiveHousekeeping.Evaluate(difficulty),
            (int)DifficultyManager.Instance.Mixed.Evaluate(difficulty),
            (int)DifficultyManager.Instance.Defensive.Evaluate(difficulty),
            (int)DifficultyManager.Instance.Sniper.Evaluate      (difficulty),
            (int)DifficultyManager.Instance.AgainstHuman.Evaluate(difficulty)
        };
        for (int i = 0; i < Weigths.Count; i++)
        {
            // Negative curve values count as zero, and a zero weight is never the entry that
            // pushes the running sum past rand, so it cannot be drawn.
            Weigths[i] = Mathf.Max(0, Weigths[i]);
        }
        
        Stragegy Strat = Stragegy.NONE;
        int weigth = 0;
        for (int i = 0; i < Weigths.Count; i++)
        {
            weigth += Weigths[i];
        }
        // If every weight is zero, rand is 0 and the loop runs to the end, which selects
        // AGAINST_HUMAN.
        int rand = Random.Range(0, weigth);
        weigth = 0;
        // The loop picks the entry whose weight takes the running sum past rand. For example,
        // weights of 2, 0, 3 with rand = 3 give 2, then 2, then 5 > 3, so MIXED is chosen.
        for (int i = 0; i < Weigths.Count && weigth <= rand; i++)
        {
            weigth += Weigths[i];
            Strat = stragegies[i];
        }
        SetStragegy(Strat);
    }
}
