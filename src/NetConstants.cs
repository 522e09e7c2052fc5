/// <summary>
/// Holds two shared float constants for networking: a send pause and a teleport distance.
/// </summary>
public abstract class NetConstants
{
    public const float PlayerSendPause = 0.08f;
    public const float TeleportDistance = 3f;
}
