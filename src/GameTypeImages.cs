using System;
using UnityEngine;

/// <summary>
/// The picture of each game mode, shown on the single player panel.
/// </summary>
[Serializable]
public class GameTypeImages
{
    public Sprite Ball;
    public Sprite Football;
    public Sprite Bomb;
}
