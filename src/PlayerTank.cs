/*
 * Connects the player's tank to the HUD. The reload fill is updated every physics step, and the
 * health bar and add-health button are updated on damage. On destruction, input is removed and the
 * tank is stopped. The add-health button shows a rewarded ad, and only a finished ad restores full
 * health. The game state is set back to Game whatever the ad result.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class PlayerTank : MonoBehaviour 
{
	public TankUserControl tuc;
	public TankUserShooting tus;
		
	public Tank tank;

	void Start () 
	{
		Game.Instance.addHealthButton.onClick.AddListener(OnAddHealthButton);
	}
	
	void FixedUpdate ()
	{
		// The fill shrinks as reloading progresses.
		Game.Instance.reloadProgressImage.fillAmount = 1f - tank.turret.gun.ReloadingProgress;
	}

	public void OnDamage()
	{
		float healthPersent = (float)tank.health / (float)tank.maxHealth;

		Game.Instance.playerHealthBar.fillAmount = healthPersent;
		// The add-health button and its tween are active only below 98 % health, and are hidden
		// once health reaches zero.
		Game.Instance.addHealthButton.gameObject.SetActive(healthPersent < 0.98f);
		Game.Instance.addHealthButtonTweener.Enabled = healthPersent < 0.98f;
		
		if(tank.health <= 0)
		{
			Game.Instance.addHealthButton.gameObject.SetActive(false);
		}
	}
	
	public void OnDestroying()
	{
		Destroy(tuc);
		Destroy(tus);
		Game.Instance.shootButton.onClick.RemoveListener(tus.Shot);

		// Zero input stops the chassis after its control scripts have been removed.
		tank.body.chassis.ExternalInput(0f, 0f);

		Battle.Instance.RemoveTank(true);
	}

	public void OnAddHealthButton()
	{
		Debug.Log("OnAddHealthButton method call");
		Ads.ShowRewardedAd(HealthCallbackhanler);
	}
	private void HealthCallbackhanler(ShowResult result)
	{
		switch (result)
		{
			case ShowResult.Finished:
				Game.Instance.state = Game.GameState.Pause;
				tank.health = tank.maxHealth;
				float healthPersent = (float)tank.health / (float)tank.maxHealth;
				Game.Instance.playerHealthBar.fillAmount = healthPersent;
				Game.Instance.addHealthButton.gameObject.SetActive(healthPersent < 0.98f);
				Game.Instance.addHealthButtonTweener.Enabled = false;
				break;
			case ShowResult.Skipped:
				Debug.Log("Ad Skipped");
				break;
			case ShowResult.Failed:
				Debug.Log("Ad failed");
				break;
			default:
				break;
		}
		Game.Instance.state = Game.GameState.Game;
	}
}
