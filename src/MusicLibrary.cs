using UnityEngine;

/// <summary>
/// Songs of the game scene; GameManager plays WinSong when a round is won.
/// </summary>
public class MusicLibrary : MonoBehaviour
{
    public AudioSource WinSong;
}
