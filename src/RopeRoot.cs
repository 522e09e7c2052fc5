using UnityEngine;

/// <summary>
/// The bomb's fuse. It burns down by shrinking along its length (local z).
/// </summary>
public class RopeRoot : MonoBehaviour
{
    protected Vector3 FullScale;

    private void Awake()
    {
        FullScale = transform.localScale;
    }

    /// <summary>
    /// Shows the fuse at the given fraction of its full length, kept within 0..1.
    /// </summary>
    public void SetCompleteDistance(float distance)
    {
        transform.localScale = new Vector3(FullScale.x, FullScale.y, FullScale.z * Mathf.Clamp(distance, 0f, 1f));
    }

    public void Reset()
    {
        transform.localScale = FullScale;
    }
}
