/*
 * Checks the menus: the first-start coin grant, sound and music settings kept across scenes, the
 * main menu's ads and Escape, tank browsing and buying, upgrades, coin ads and loading. Menu sets
 * the balance after the start menu's own grant, so that balance is what the hangar shows.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 1 to 9: start menu, settings, main menu, hangar and loading.</summary>
public class MenuTests
{
    static void Menu(int coins = 300)
    {
        Play.Start("StartMenu");
        PlayerPrefs.SetInt("Coins", coins);
        Commands.Click("Start");
    }

    /// <summary>
    /// Play.Active gives null for a hidden object, so reading a hidden label throws
    /// NullReferenceException.
    /// </summary>
    static string Text(string name) { return Play.Active(name).GetComponent<Text>().text; }

    [Fact]
    public void FirstStartGivesCoinsOnceStartOpensTheMenuExitQuits()
    {
        Play.Start("StartMenu");
        // The first start grants 300 coins; after a restart the saved 40 stays, so the grant
        // happens once.
        Assert.Equal(300, PlayerPrefs.GetInt("Coins"));
        PlayerPrefs.SetInt("Coins", 40);
        PlayerPrefs.Save();
        Play.Restart("StartMenu");
        Assert.Equal(40, PlayerPrefs.GetInt("Coins"));
        Commands.Click("Start");
        Assert.Equal("MainMenu", Application.loadedLevelName);
        Play.Restart("StartMenu");
        Commands.Click("Exit");
        Assert.True(Host.quit);
    }

    [Fact]
    public void SoundSettingIsKeptAndSilencesClicks()
    {
        Menu();
        // Clicking SoundOn turns sound off and shows SoundOff, kept after restart. The click on
        // SoundOff is the first sound heard.
        Commands.Click("SoundOn");
        Play.Restart("MainMenu");
        Assert.NotNull(Play.Active("SoundOff"));
        Assert.Null(Play.Active("SoundOn"));
        Commands.Click("NextTank");
        Assert.Equal(0, Play.Count("sound: click"));
        Commands.Click("SoundOff");
        Assert.Equal(1, Play.Count("sound: click"));
        Assert.NotNull(Play.Active("SoundOn"));
    }

    [Fact]
    public void MusicSettingIsKeptShownAndSilencesMusic()
    {
        Menu();
        Assert.Equal(1, Play.Count("sound: menu_music"));
        // MusicOn stops the menu music at once; after restarts neither menu nor battle music
        // starts until MusicOff restores both.
        Commands.Click("MusicOn");
        Assert.False(Play.One<MainMenu>().audioSource.isPlaying);
        Play.Restart("MainMenu");
        Assert.NotNull(Play.Active("MusicOff"));
        Assert.Null(Play.Active("MusicOn"));
        Assert.Equal(0, Play.Count("sound: menu_music"));
        Play.Restart("Game_0");
        Assert.Equal(0, Play.Count("sound: battle_music"));
        Play.Restart("MainMenu");
        Commands.Click("MusicOff");
        Assert.True(Play.One<MainMenu>().audioSource.isPlaying);
        Play.Restart("Game_0");
        Assert.Equal(1, Play.Count("sound: battle_music"));
    }

    [Fact]
    public void MainMenuShowsOneAdAfterTenSecondsAndEscapeQuits()
    {
        Menu();
        Host.Run(9.5f);
        Assert.Equal(1, Play.Count("ad: video")); // the hangar's own, after 1 s
        Host.Run(1);
        // The main menu's own ad comes at ten seconds, and no other follows in the next twenty.
        Assert.Equal(2, Play.Count("ad: video"));
        Host.Run(20);
        Assert.Equal(2, Play.Count("ad: video"));
        Commands.Key(KeyCode.Escape);
        Assert.True(Host.quit);
    }

    [Fact]
    public void BrowsingSlidesTheModelsAndKeepsTheChoice()
    {
        Menu();
        Hangar hangar = Play.One<Hangar>();
        Button next = hangar.nextTankButton.GetComponent<Button>(), prev = hangar.prevTankButton.GetComponent<Button>();
        // Prev is off on the first tank and Next is off while the slide runs; after 0.6 seconds
        // the models sit 20 units apart, with tank 1 centred.
        Assert.False(prev.interactable);
        Commands.Click("NextTank");
        Assert.False(next.interactable);
        Host.Run(0.6f);
        Assert.Equal(-20, hangar.tanksList[0].transform.localPosition.x, 2);
        Assert.Equal(0, hangar.tanksList[1].transform.localPosition.x, 2);
        Assert.True(next.interactable && prev.interactable);
        // An unowned tank shows its price, 500, and hides Fight.
        Assert.Equal("500", Text("TankPrice"));
        Assert.Null(Play.Active("Fight"));
        Commands.Click("NextTank");
        Host.Run(0.2f);
        // Prev clicked mid-slide does nothing: tank 2, the last, ends centred with Next off, and
        // its model keeps turning.
        Commands.Click("PrevTank");
        Host.Run(0.6f);
        Assert.Equal(0, hangar.tanksList[2].transform.localPosition.x, 2);
        Assert.False(next.interactable);
        float turn = hangar.tanksList[2].transform.eulerAngles.y;
        Host.Run(1.5f);
        Assert.NotEqual(turn, hangar.tanksList[2].transform.eulerAngles.y);
        Play.Restart("MainMenu");
        Commands.Click("PrevTank");
        Host.Run(0.6f);
        Assert.Equal(0, Play.One<Hangar>().tanksList[2].transform.localPosition.x, 2);
    }

    [Fact]
    public void BuyingATankTakesItsPriceOnlyWhenCoinsSuffice()
    {
        Menu();
        Commands.Click("NextTank");
        Commands.Click("BuyTank");
        // 300 coins cannot buy the 500 tank; two coin ads bring the balance to 500, and the
        // purchase leaves 0 and shows Fight.
        Assert.Equal(300, PlayerPrefs.GetInt("Coins"));
        Assert.Null(Play.Active("Fight"));
        Commands.Click("AddCoins");
        Commands.Click("AddCoins");
        Commands.Click("BuyTank");
        Assert.Equal(0, PlayerPrefs.GetInt("Coins"));
        Assert.Equal("0", Text("Coins"));
        Assert.NotNull(Play.Active("Fight"));
    }

    [Fact]
    public void UpgradesBuyTheNextLevelMoveThePriceAndHideTheRow()
    {
        Menu(600);
        // With 600 coins the gun levels cost 100, 200 and 300 exactly. After the third the row
        // hides, and with 0 left the 100 shield buy fails.
        Assert.Equal("100", Text("GunPrice"));
        Commands.Click("BuyGun");
        Assert.Equal(1, PlayerPrefs.GetInt("t0_g1"));
        Assert.Equal("200", Text("GunPrice"));
        Commands.Click("BuyGun");
        Assert.Equal("300", Text("GunPrice"));
        Commands.Click("BuyGun");
        Assert.Equal(1, PlayerPrefs.GetInt("t0_g3"));
        Assert.Null(Play.Active("GunRow"));
        Assert.Equal(0, PlayerPrefs.GetInt("Coins"));
        Commands.Click("BuyShield");
        Assert.Equal(0, PlayerPrefs.GetInt("t0_t1"));
        Assert.Equal("100", Text("ShieldPrice"));
    }

    [Fact]
    public void AWatchedAdAddsHundredCoins()
    {
        Menu();
        Commands.Click("AddCoins");
        // One coin ad adds 100, shown at once and kept after quitting.
        Assert.Equal(400, PlayerPrefs.GetInt("Coins"));
        Assert.Equal("400", Text("Coins"));
        Commands.Click("Quit");
        Play.Restart("StartMenu");
        Commands.Click("Start");
        Assert.Equal("400", Text("Coins"));
    }

    [Fact]
    public void FightLoadsAMapBehindAFillingBar()
    {
        Menu();
        Commands.Click("Fight");
        Assert.Equal("Loading", Application.loadedLevelName);
        Image bar = Play.Active("LoadingBar").GetComponent<Image>();
        Host.Run(0.04f);
        // 0.04 seconds into Loading the bar is between 0.1 and 0.9, and a Game_ map follows by
        // 0.54.
        Assert.InRange(bar.fillAmount, 0.1f, 0.9f);
        Host.Run(0.5f);
        Assert.StartsWith("Game_", Application.loadedLevelName);
    }

    [Fact]
    public void WithWaitTapIfEndTheMapWaitsForTapToContinue()
    {
        Menu();
        // Scenes.waitTapIfEnd is static and set before Fight, so Loading holds for two seconds
        // until TapToContinue is clicked.
        Scenes.waitTapIfEnd = true;
        Commands.Click("Fight");
        Host.Run(2);
        Assert.Equal("Loading", Application.loadedLevelName);
        Commands.Click("TapToContinue");
        Assert.StartsWith("Game_", Application.loadedLevelName);
    }
}
