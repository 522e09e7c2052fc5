/*
 * Strategy contract whose Step receives the game manager and a player.
 */
using UnityEngine;

public interface IEnemyStrategy
{
	void Step(GameManager gameManager, Player player);
}
