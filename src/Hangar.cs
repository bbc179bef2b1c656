/*
 * Runs the tank selection and shop screen. A row of tank models slides 20 units per tank step. The
 * selected index and the coin total are kept in PlayerPrefs, and the buy handlers spend coins on
 * tanks and on gun and turret upgrade tiers. Start restores the saved tank and coins, fetches the
 * arrow buttons and price labels, then fills in prices. Every navigation and buy handler depends
 * on those fetched references. Tier ownership is read from keys built as "t" + tank + "_g" + n or
 * "_t" + n.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class Hangar : MonoBehaviour
{

    public RectTransform prevTankButton;
    public RectTransform nextTankButton;
    public GameObject tankUpgradeDetails;
    public List<GameObject> tanksList;
    private Button nextButton;
    private Button prevButton;
    private Text gunUpdatePrice;
    private Text turretUpdatePrice;
    public HangarTank[] tanks;
    public Transform camPivot;
    int currentTankNum = 0;
    public GameObject playButton;
    public Text coinsText;
    public GameObject buyedTankContainer;
    public GameObject notBuyedTankContainer;
    public Text tankPriceString;
    public int coinCount = 0;
    void Start()
    {
        // Time scale persists across scene loads, so it is reset here.
        Time.timeScale = 1;

        // Run as a coroutine so its one-second wait does not hold up the rest of Start.
        StartCoroutine(ShowAdd());


        // The saved index is not range-checked. It must be a valid index into tanks and tanksList.
        currentTankNum = PlayerPrefs.GetInt("CurrentTank", 0);
        SelectTank(currentTankNum);
        IdleTankAnimetion();
        
        coinCount = PlayerPrefs.GetInt("Coins", 0);
        coinsText.text = coinCount.ToString();

        nextButton = nextTankButton.GetComponent<Button>();
        prevButton = prevTankButton.GetComponent<Button>();
        CheckButtonAccessibility();

        // Child 0 of the details panel is the gun row and child 1 the turret row. In each row,
        // child 1 holds the price text.
        gunUpdatePrice = tankUpgradeDetails.transform.GetChild(0).GetChild(1).GetComponent<Text>();
        turretUpdatePrice = tankUpgradeDetails.transform.GetChild(1).GetChild(1).GetComponent<Text>();
        ResetUpgradeButtonsState();
        ChangeDetailsCost(currentTankNum);

        // Runs last because it uses the buttons fetched above.
        MoveToCurrentTank();
    }

    void MoveToCurrentTank()
    {
        // At index 0 the offset is zero, so the arrows are left as CheckButtonAccessibility set
        // them.
        if (currentTankNum != 0)
        {
            prevButton.interactable = false;
            nextButton.interactable = false;
        }
        for (int i = 0; i < tanksList.Count; i++)
        {
            // Each model's x is shifted by 20 times the index; index 2 moves every model 40 units
            // left. Each tween's completion calls CheckButtonAccessibility to unlock the arrows.
            LeanTween.moveLocalX(tanksList[i].gameObject, tanksList[i].transform.position.x - (20 * currentTankNum), 0.5f).setOnComplete(CheckButtonAccessibility);
        }
    }

    void ResetUpgradeButtonsState()
    {
        tankUpgradeDetails.transform.GetChild(0).gameObject.SetActive(true);
        tankUpgradeDetails.transform.GetChild(1).gameObject.SetActive(true);
    }

    /// <summary>
    /// Marks tier 0 of both parts as owned. It then finds the first of tiers 1 to 3 not yet owned
    /// and shows the price of list entry n-1. Example: with _g1 set and _g2 unset, guns[1].price is
    /// shown. With all three set, that row is hidden, which ResetUpgradeButtonsState undoes on the
    /// next switch. Both lists need at least as many entries as the tiers reached.
    /// </summary>
    void ChangeDetailsCost(int currentTankNum)
    {
        // Written on every call, so any tank that is viewed gets its base turret and gun flagged.
        PlayerPrefs.SetInt("t" + currentTankNum + "_t0", 1);
        PlayerPrefs.SetInt("t" + currentTankNum + "_g0", 1);

        if (PlayerPrefs.GetInt("t" + currentTankNum + "_t1", 0) == 0)
        {
            turretUpdatePrice.text = tanks[currentTankNum].turrets[0].price.ToString();
        }
        else if (PlayerPrefs.GetInt("t" + currentTankNum + "_t2", 0) == 0)
        {
            turretUpdatePrice.text = tanks[currentTankNum].turrets[1].price.ToString();
        }
        else if (PlayerPrefs.GetInt("t" + currentTankNum + "_t3", 0) == 0)
        {
            turretUpdatePrice.text = tanks[currentTankNum].turrets[2].price.ToString();
        }
        else
        {
            tankUpgradeDetails.transform.GetChild(1).gameObject.SetActive(false);
        }

        if (PlayerPrefs.GetInt("t" + currentTankNum + "_g1", 0) == 0)
        {
            gunUpdatePrice.text = tanks[currentTankNum].guns[0].price.ToString();
        }
        else if (PlayerPrefs.GetInt("t" + currentTankNum + "_g2", 0) == 0)
        {
            gunUpdatePrice.text = tanks[currentTankNum].guns[1].price.ToString();
        }
        else if (PlayerPrefs.GetInt("t" + currentTankNum + "_g3", 0) == 0)
        {
            gunUpdatePrice.text = tanks[currentTankNum].guns[2].price.ToString();
        }
        else
        {
            tankUpgradeDetails.transform.GetChild(0).gameObject.SetActive(false);
        }

        PlayerPrefs.Save();

    }

    /// <summary>
    /// Runs once per model each time a slide completes. It only sets flags, so repeated calls give
    /// the same result. It re-enables both arrows, then disables the one at the end of the list.
    /// </summary>
    void CheckButtonAccessibility()
    {
        prevButton.interactable = true;
        nextButton.interactable = true;

        if (currentTankNum == 0)
        {
            prevButton.interactable = false;
        }
        else if (currentTankNum == tanks.Length - 1)
        {
            nextButton.interactable = false;
        }
    }

    void OnGUI()
    {
        

        // Narrow screens (aspect under 1.4, e.g. 4:3 is 1.33) place the arrows 60 units from each
        // edge instead of 110. OnGUI can run several times a frame, and these writes give the same
        // result each time.
        if (Camera.main.aspect < 1.4f)
        {
            prevTankButton.anchoredPosition = new Vector2(60, prevTankButton.anchoredPosition.y);
            nextTankButton.anchoredPosition = new Vector2(-60, nextTankButton.anchoredPosition.y);
        }
        else
        {
            prevTankButton.anchoredPosition = new Vector2(110, prevTankButton.anchoredPosition.y);
            nextTankButton.anchoredPosition = new Vector2(-110, nextTankButton.anchoredPosition.y);
        }


    }

    public void OnFightButton()
    {
        Debug.Log("Play Button Pushed");
        Application.LoadLevel("Loading");
    }

    void Update()
    {


        // On Android the back button arrives as Escape, so it also quits.
        if (Input.GetKeyDown(KeyCode.Escape))
        {

            OnQuitButton();
        }


    }

    public void NextTank()
    {
        ResetUpgradeButtonsState();
        // Both arrows are disabled until the slide tween completes, so repeated taps cannot run
        // currentTankNum past the list or start a slide from a mid-slide position.
        nextButton.interactable = false;
        prevButton.interactable = false;
        // Not range-checked here. The next arrow being disabled at the last index keeps the index
        // inside the list.
        currentTankNum++;
        ChangeDetailsCost(currentTankNum);
        // Saved immediately, so the hangar reopens on this tank next time.
        PlayerPrefs.SetInt("CurrentTank", currentTankNum);
        SelectTank(currentTankNum);

        for (int i = 0; i < tanksList.Count; i++)
        {
            // Every model moves 20 units left of its current x, one slot per press.
            LeanTween.moveLocalX(tanksList[i].gameObject, tanksList[i].transform.position.x - 20, 0.5f).setOnComplete(CheckButtonAccessibility);
        }

        UISounds.PlayClick();
        PlayerPrefs.Save();
    }

    public void PrevTank()
    {
        ResetUpgradeButtonsState();
        prevButton.interactable = false;
        nextButton.interactable = false;
        // Mirror of NextTank: the index goes down and the models move 20 units right. The prev
        // arrow is disabled at index 0.
        currentTankNum--;
        ChangeDetailsCost(currentTankNum);
        PlayerPrefs.SetInt("CurrentTank", currentTankNum);
        SelectTank(currentTankNum);

        for (int i = 0; i < tanksList.Count; i++)
        {
            LeanTween.moveLocalX(tanksList[i].gameObject, tanksList[i].transform.position.x + 20, 0.5f).setOnComplete(CheckButtonAccessibility);
        }

        UISounds.PlayClick();
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Tank 0 is treated as owned here. Another tank counts as owned once key "Tank" + n is above
    /// zero, which shows the play button instead of the price panel.
    /// </summary>
    void SelectTank(int num)
    {
        if (num != 0)
        {
            bool isBuyed = (PlayerPrefs.GetInt("Tank" + num.ToString(), 0) > 0);
            notBuyedTankContainer.SetActive(!isBuyed);
            buyedTankContainer.SetActive(isBuyed);
            playButton.SetActive(isBuyed);

            tankPriceString.text = tanks[num].price.ToString();
        }
        else
        {
            notBuyedTankContainer.SetActive(false);
            buyedTankContainer.SetActive(true);
            playButton.SetActive(true);
        }

        tankUpgradeDetails.SetActive(true);

    }

    void IdleTankAnimetion()
    {

        // Turns the current model 10 degrees about y over one second, then requeues itself on
        // completion, giving endless rotation. currentTankNum is read again on each loop, so after
        // a switch the spin moves to the new model.
        LeanTween.rotateAround(tanksList[currentTankNum].gameObject, new Vector3(0, 1, 0), 10, 1).setOnComplete(IdleTankAnimetion);      

    }

    public void OnBuyTank()
    {
        // Buys only when coins cover the price. Otherwise only the click sound and save run.
        if (coinCount >= tanks[currentTankNum].price)
        {
            // This flag is what SelectTank checks to show the play button.
            PlayerPrefs.SetInt("Tank" + currentTankNum.ToString(), 1);
            coinCount -= tanks[currentTankNum].price;
            PlayerPrefs.SetInt("Coins", coinCount);
            coinsText.text = coinCount.ToString();
            SelectTank(currentTankNum);
        }
        UISounds.PlayClick();
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Charges the current tank's guns[1] price and records ownership under the fixed key Gun_0_1.
    /// </summary>
    public void OnBuyGun_0_1()
    {
        if (coinCount >= tanks[currentTankNum].guns[1].price)
        {
            PlayerPrefs.SetInt("Gun_0_1", 1);
            coinCount -= tanks[currentTankNum].guns[1].price;
            PlayerPrefs.SetInt("Coins", coinCount);
            coinsText.text = coinCount.ToString();
            SelectTank(currentTankNum);
        }
        UISounds.PlayClick();
        PlayerPrefs.Save();
    }

    public void OnBuyTurret_1_1()
    {
        if (coinCount >= tanks[currentTankNum].turrets[1].price)
        {
            PlayerPrefs.SetInt("Turret_1_1", 1);
            coinCount -= tanks[currentTankNum].turrets[1].price;
            PlayerPrefs.SetInt("Coins", coinCount);
            coinsText.text = coinCount.ToString();
            SelectTank(currentTankNum);
        }
        UISounds.PlayClick();
        PlayerPrefs.Save();
    }

    public void OnBuyGun_1_1()
    {
        if (coinCount >= tanks[currentTankNum].guns[1].price)
        {
            PlayerPrefs.SetInt("Gun_1_1", 1);
            coinCount -= tanks[currentTankNum].guns[1].price;
            PlayerPrefs.SetInt("Coins", coinCount);
            coinsText.text = coinCount.ToString();
            SelectTank(currentTankNum);
        }
        UISounds.PlayClick();
        PlayerPrefs.Save();
    }


    /// <summary>
    /// Picks the first unowned tier the same way ChangeDetailsCost does. If that tier is
    /// affordable, it sets the item's playerprefString flag and deducts the price. The next tier
    /// appears only if playerprefString equals the t/_g key checked here. With too few coins, or
    /// all tiers owned, nothing is bought, but coins, labels and prices are still rewritten.
    /// </summary>
    public void OnBuyGun()
    {
        if (PlayerPrefs.GetInt("t" + currentTankNum + "_g1", 0) == 0)
        {
            if (coinCount >= tanks[currentTankNum].guns[0].price)
            {
                PlayerPrefs.SetInt(tanks[currentTankNum].guns[0].playerprefString, 1);
                coinCount -= tanks[currentTankNum].guns[0].price;
            }
        }
        else if (PlayerPrefs.GetInt("t" + currentTankNum + "_g2", 0) == 0)
        {
            if (coinCount >= tanks[currentTankNum].guns[1].price)
            {
                PlayerPrefs.SetInt(tanks[currentTankNum].guns[1].playerprefString, 1);
                coinCount -= tanks[currentTankNum].guns[1].price;
            }
        }
        else if (PlayerPrefs.GetInt("t" + currentTankNum + "_g3", 0) == 0)
        {
            if (coinCount >= tanks[currentTankNum].guns[2].price)
            {
                PlayerPrefs.SetInt(tanks[currentTankNum].guns[2].playerprefString, 1);
                coinCount -= tanks[currentTankNum].guns[2].price;
            }
        }


        PlayerPrefs.SetInt("Coins", coinCount);
        coinsText.text = coinCount.ToString();
        SelectTank(currentTankNum);
        ChangeDetailsCost(currentTankNum);
        UISounds.PlayClick();
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Same tier walk as OnBuyGun, over turrets and the _t keys.
    /// </summary>
    public void OnBuyShield()
    {

        if (PlayerPrefs.GetInt("t" + currentTankNum + "_t1", 0) == 0)
        {
            if (coinCount >= tanks[currentTankNum].turrets[0].price)
            {
                PlayerPrefs.SetInt(tanks[currentTankNum].turrets[0].playerprefString, 1);
                coinCount -= tanks[currentTankNum].turrets[0].price;
            }
        }
        else if (PlayerPrefs.GetInt("t" + currentTankNum + "_t2", 0) == 0)
        {
            if (coinCount >= tanks[currentTankNum].turrets[1].price)
            {
                PlayerPrefs.SetInt(tanks[currentTankNum].turrets[1].playerprefString, 1);
                coinCount -= tanks[currentTankNum].turrets[1].price;
            }
        }
        else if (PlayerPrefs.GetInt("t" + currentTankNum + "_t3", 0) == 0)
        {
            if (coinCount >= tanks[currentTankNum].turrets[2].price)
            {
                PlayerPrefs.SetInt(tanks[currentTankNum].turrets[2].playerprefString, 1);
                coinCount -= tanks[currentTankNum].turrets[2].price;
            }
        }


        PlayerPrefs.SetInt("Coins", coinCount);
        coinsText.text = coinCount.ToString();
        SelectTank(currentTankNum);
        ChangeDetailsCost(currentTankNum);
        UISounds.PlayClick();
    }

    public void OnQuitButton()
    {
        Application.Quit();
    }

    public void OnAddCoinsButton()
    {
        // Coins are granted only in the callback, once the ad reports its result.
        Ads.ShowRewardedAd(AddCoinsCallbackhanler);
    }

    IEnumerator ShowAdd()
    {
        yield return new WaitForSeconds(1); // Wait a second and start ads.
        Ads.ShowAd(null);
    }

    void AddCoinsCallbackhanler(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                // Adds to the stored total, then reloads coinCount from it so the field and label
                // match PlayerPrefs.
                PlayerPrefs.SetInt("Coins", 100 + PlayerPrefs.GetInt("Coins", 0));
                coinCount = PlayerPrefs.GetInt("Coins", 0);
                coinsText.text = coinCount.ToString();
                break;
            // Skipped and failed ads grant nothing.
            case ShowResult.Skipped:
                break;
            case ShowResult.Failed:
                break;
        }
    }

}
