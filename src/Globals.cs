/// <summary>
/// Holds shared constants, here an upper limit of 30 players.
/// </summary>
public class Globals
{
	public const int MAX_PLAYER = 30;
}
