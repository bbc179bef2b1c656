/*
 * Decides how a battle ends from two counts, enemiesCount and friendsCount, which RemoveTank
 * lowers. Nothing is judged until StartBattle runs. After that, each physics step checks the
 * counts, adds 100 coins to the saved total on a win, and starts a countdown. When the countdown
 * ends, Game.Instance.Win or Lose is called once.
 */
using UnityEngine;

public class Battle : MonoBehaviour
{
    public static Battle Instance;

    public int enemiesCount;
    public int friendsCount;

    bool started;
    bool game;
    bool win;
    bool lose;
    bool ended;

    /// <summary>
    /// Seconds of pause between the deciding step and the Win or Lose call, counted down in fixed
    /// steps.
    /// </summary>
    float endDelay;

    // Use this for initialization
    void Awake ()
    {
        Instance = this;

        started = false;
        ended = false;
        game = false;
        win = false;
        lose = false;

        endDelay = 3;
    }
	
	void FixedUpdate ()
	{
        if (started && !ended)
        {
            if (game)
            {
                // Enemies are checked first. If both sides reach zero in the same step, the coins
                // are paid, win and lose are both set, and the final call is Win.
                if (enemiesCount <= 0)
                {
                    int coins = PlayerPrefs.GetInt("Coins");
                    coins += 100;
                    PlayerPrefs.SetInt("Coins", coins);
                    PlayerPrefs.Save();

                    game = false;
                    win = true;
                }

                if (friendsCount <= 0)
                {
                    game = false;
                    lose = true;
                }
            }
            else if(endDelay > 0)
            {
                endDelay -= Time.fixedDeltaTime;
            }
            else
            {
                // Setting ended blocks every later step, so Win or Lose fires only once.
                ended = true;
                if (win)
                {
                    Game.Instance.Win();
                }
                else
                {
                    Game.Instance.Lose();
                }
            }
        }
	}

    public void StartBattle()
    {
        started = true;
        game = true;
        Game.Instance.state = Game.GameState.Game;
    }

    public void RemoveTank(bool isFriend)
    {
        if (isFriend)
        {
            // Neither count is floored, and a value below zero still reads as that side being
            // wiped out.
            friendsCount--;
        }
        else
        {
            enemiesCount--;
        }
    }
}
