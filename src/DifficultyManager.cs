/*
 * Holds one Inspector-editable AnimationCurve per bot strategy and exposes the scene's
 * DifficultyManager through the static Instance set in Awake.
 */
using UnityEngine;

class DifficultyManager : MonoBehaviour
{
    [Header("Propabilities")]
    public AnimationCurve Agressive;
    public AnimationCurve AgressiveHousekeeping;
    public AnimationCurve Mixed;
    public AnimationCurve Defensive;
    public AnimationCurve Sniper;
    public AnimationCurve AgainstHuman;
    [HideInInspector]
    public static DifficultyManager Instance;

    void Awake()
    {
        // FindObjectOfType returns the first active instance it finds, which may not be this one
        // if the scene holds several.
        Instance = FindObjectOfType<DifficultyManager>();
    }
}
