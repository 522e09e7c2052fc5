/*
 * Shows the difficulty coins for the current game mode. On enable it reads the unlocked and
 * last-animated levels from SaveGame, marks the current level as animated and saves, then sets
 * each coin's interactivity and animation. Pressing a coin calls StartGame, which configures
 * MenuManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISinglePlayerCoins : UIPanel
{
	protected MenuManager MenuManager;
	public Image GameTypeImage;
	public Text GameTypeText;
	public GameTypeImages GameTypeTextures;

	public Button[] Coins;

	// Use this for initialization
	public void Awake ()
	{
		MenuManager = FindObjectOfType<MenuManager>();
	}

	public void OnEnable ()
	{
		int diff = 0, diffAnimated = 0;
		switch (MenuManager.Game_Mode)
		{
			case GameManager.GameMode.BALL:
				GameTypeImage.sprite = GameTypeTextures.Ball;
				GameTypeText.text = I18n.Fields["classic"];
				diff = SaveGame.Instance.BallDiffiulty;
				diffAnimated = SaveGame.Instance.BallDiffiultyAnimated;
				// Recording the level as animated now means the big animation plays only on the
				// first visit after an unlock.
				SaveGame.Instance.BallDiffiultyAnimated = SaveGame.Instance.BallDiffiulty;
				break;
			case GameManager.GameMode.FOOTBALL:
				GameTypeImage.sprite = GameTypeTextures.Football;
				GameTypeText.text = I18n.Fields["football"];
				diff = SaveGame.Instance.FootballDiffiulty;
				diffAnimated = SaveGame.Instance.FootballDiffiultyAnimated;
				SaveGame.Instance.FootballDiffiultyAnimated = SaveGame.Instance.FootballDiffiulty;
				break;
			case GameManager.GameMode.BOMB:
				GameTypeImage.sprite = GameTypeTextures.Bomb;
				GameTypeText.text = I18n.Fields["bomb"];
				diff = SaveGame.Instance.BombDiffiulty;
				diffAnimated = SaveGame.Instance.BombDiffiultyAnimated;
				SaveGame.Instance.BombDiffiultyAnimated = SaveGame.Instance.BombDiffiulty;
				break;
		}

		// save change right away, because only the animator will play it back, not the actual game
		SaveGame.Save();

		for (int i = 0; i < Coins.Length; i++)
		{
			var anim = Coins[i].GetComponentInChildren<Animator>();
			if (anim.isInitialized)
			{
				// Rebind resets the animator so state from a previous enable does not carry over.
				anim.Rebind();
			}

			Coins[i].interactable = i <= diff;
			// Coins up to both levels appear big at once; coins above diffAnimated but up to diff,
			// such as coin 3 with diff 3 and diffAnimated 2, play the big animation.
			if (i <= diff && i <= diffAnimated)
			{
				anim.SetTrigger("InstantBig");
			}

			if (i <= diff && i > diffAnimated)
			{
				anim.SetTrigger("BigAnimation");
			}

			anim.SetBool("Active", i == diff);
		}
	}

	// Update is called once per frame
	void Update ()
	{

	}

	public void StartGame (int difficulty)
	{
		// The wins needed grow every three levels: difficulty 0 to 2 needs 1 win, and 3 to 5 needs
		// 2.
		MenuManager.Game_SinglePlayerWinsLeft = (difficulty / 3) + 1;
		MenuManager.Game_BotCount = 29;
		MenuManager.Game_Difficulty = difficulty;
		MenuManager.StartGame(true);
	}
}
