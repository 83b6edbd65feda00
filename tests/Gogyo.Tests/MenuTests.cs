/*
 * Menu panels run without the API stub: settings, music, XP board, tutorial, help overlay, zoom,
 * buttons and gamepad cursor. Each test builds a fresh menu through Menu, which creates a Game,
 * runs one simulated second and then sets the player's XP. The settings test reuses the first
 * game's prefs file in a second game, so the saved values are read at the next start. Two tests
 * change process-wide state (the GOGYO_OFFLINE variable, the canvas position), and the offline
 * test restores its variable in a finally block.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// Les panneaux du menu, sans serveur : réglages, musique, XP, tutoriel, aide, zoom, boutons, curseur de manette.
public class MenuTests
{
    /// <summary>
    /// XP is written after the first simulated second of the menu. Passing prefs starts the game
    /// from an existing preferences file.
    /// </summary>
    static Game Menu(int xp = 0, string prefs = null)
    {
        var game = new Game(prefsFile: prefs);
        game.Wait(1f);
        GameManager.Instance.G_XP = xp;
        return game;
    }

    [Fact]
    public void SettingsLoadLockKarmaSwitchLanguageAndAreSavedForTheNextStart()
    {
        string prefs;
        // With 29 XP the karma option is locked: the padlock is shown and its toggle cannot be
        // used. The default music volume is 0.25 and the circle toggle starts on.
        using (var game = Menu(xp: 29))
        {
            game.Do("click Canvas_Menu/Bouton_Param");
            Assert.Equal(0.25f, game.Find<Slider>("Canvas_Menu/Panel_Param/sliderMusic").value);
            Assert.True(game.Find<Toggle>("Canvas_Menu/Panel_Param/circleToggle").isOn);
            Assert.True(game.Find("Canvas_Menu/Panel_Param/cadenas").activeSelf);
            Assert.False(game.Find<Toggle>("Canvas_Menu/Panel_Param/karmaToggle").interactable);
            game.Do("slide Canvas_Menu/Panel_Param/sliderMusic 0.8");
            game.Do("click Canvas_Menu/Panel_Param/Bouton_Flag");
            Assert.True(game.Find("Canvas_Menu/Panel_Param/flag2").activeSelf);
            Assert.False(game.Find("Canvas_Menu/Panel_Param/flag1").activeSelf);
            game.Do("toggle Canvas_Menu/Panel_Param/karmaToggle on");
            game.Do("click Canvas_Menu/Panel_Param/Bouton_Close");
            Assert.False(game.Find("Canvas_Menu/Panel_Param").activeSelf);
            prefs = game.PrefsFile;
        }
        // The second game reads the same prefs file, so the slider value 0.8, language 1 (from the
        // flag button) and karma are restored. At 30 XP the padlock is gone and the toggle can be
        // used.
        using (var next = Menu(xp: 30, prefs: prefs))
        {
            Assert.Equal(0.8f, GameManager.Instance.G_Music);
            Assert.Equal(1, GameManager.Instance.G_language);
            Assert.True(GameManager.Instance.G_Karma);
            next.Do("click Canvas_Menu/Bouton_Param");
            Assert.False(next.Find("Canvas_Menu/Panel_Param/cadenas").activeSelf);
            Assert.True(next.Find<Toggle>("Canvas_Menu/Panel_Param/karmaToggle").interactable);
        }
    }

    [Fact]
    public void MusicPlaysTheShuffledTracksAtTheSavedVolumeAndSoundsPlay()
    {
        using var game = Menu();
        var music = game.Find<AudioSource>("GameManager/musicSource");
        // After 2.5 simulated seconds, one of six tracks is playing at the saved 0.25 volume.
        // Waiting the clip's full length makes the source move on to a different clip at the same
        // volume.
        game.Wait(2.5f);
        Assert.True(music.isPlaying);
        Assert.Contains(music.clip.name, new[] { "music_0", "music_1", "music_2", "music_3", "music_4", "music_5" });
        Assert.Equal(0.25f, music.volume);
        var first = music.clip;
        game.Wait(music.clip.length);
        Assert.NotSame(first, music.clip);
        Assert.Equal(0.25f, music.volume);

        game.Do("click Canvas_Menu/Bouton_Param");
        game.Do("slide Canvas_Menu/Panel_Param/sliderMusic 0.6");
        // The slider changes the volume of the playing source right away, without closing the
        // panel.
        Assert.Equal(0.6f, music.volume);
        // Sound index 3 loads the clip named "sound_3" on the separate sound source.
        game.Do("call Transition.FauxPlaySound 3");
        var sound = game.Find<AudioSource>("GameManager/soundSource");
        Assert.Equal("sound_3", sound.clip.name);
        Assert.True(sound.isPlaying);
    }

    [Fact]
    public void XpBoardShowsTextsPadlocksAndBuyLinks()
    {
        // At 60 XP, padlocks 0 to 2 are hidden and 3 to 6 are shown. DisplayCacheXP shows the
        // cover for 100 and hides it for 60, which equals the player's XP.
        using var game = Menu(xp: 60);
        game.Do("click Canvas_Menu/Bouton_XP");
        Assert.Equal("60", game.Find<TMP_Text>("Canvas_Menu/Panel_XP/xpDisplay").text);
        Assert.StartsWith("   vous pouvez jouer", game.Find<TMP_Text>("Canvas_Menu/Panel_XP/blocDisplay").text);
        bool[] locked = Enumerable.Range(0, 7).Select(i => game.Find($"Canvas_Menu/Panel_XP/cadenas_{i}").activeSelf).ToArray();
        Assert.Equal(new[] { false, false, false, true, true, true, true }, locked);
        game.Do("call Affiche_Text_XP.DisplayCacheXP 100");
        Assert.True(game.Find("Canvas_Menu/Panel_XP/cacheXP").activeSelf);
        game.Do("call Affiche_Text_XP.DisplayCacheXP 60");
        Assert.False(game.Find("Canvas_Menu/Panel_XP/cacheXP").activeSelf);
        // With the default language, the French buy panel is shown and the UK one hidden.
        game.Do("call Affiche_Text_XP.DisplayBuy");
        Assert.True(game.Find("Canvas_Menu/Panel_XP/buy_FR").activeSelf);
        Assert.False(game.Find("Canvas_Menu/Panel_XP/buy_UK").activeSelf);
        game.Do("click Canvas_Menu/Panel_XP/Bouton_Buy");
        Assert.True(game.Logged("OpenURL: https://gamestudio.example/gogyo"));
        game.Do("click Canvas_Menu/Panel_XP/bouton_back");
        Assert.False(game.Find("Canvas_Menu/Panel_XP").activeSelf);
    }

    [Fact]
    public void WithoutNetworkTheLinksBlinkTheBadConnexionText()
    {
        // While this variable is set, links do not open. Instead the bad-connection text is on at
        // once, off 0.15 seconds later, and still off after 3 more seconds. No OpenURL is logged.
        // The finally block clears the variable so later tests have network again.
        Environment.SetEnvironmentVariable("GOGYO_OFFLINE", "1");
        try
        {
            using var game = Menu();
            var bad = game.Find<TMP_Text>("Canvas_Chargement/badConnexion_txt");
            game.Do("click Canvas_Menu/Bouton_Tuto");
            game.Do("call Affiche_Text_Tuto.OpenYoutube");
            Assert.True(bad.enabled);
            game.Wait(0.15f);
            Assert.False(bad.enabled);
            game.Wait(3f);
            Assert.False(bad.enabled);
            Assert.False(game.Logged("OpenURL"));
        }
        finally { Environment.SetEnvironmentVariable("GOGYO_OFFLINE", null); }
    }

    [Fact]
    public void TutorialShowsItsTextsAndOpensTheVideos()
    {
        using var game = Menu();
        game.Do("click Canvas_Menu/Bouton_Tuto");
        var affiche = game.Find<TMP_Text>("Canvas_Menu/Panel_Tuto/afficheDisplay").text;
        Assert.NotEqual("", affiche);
        Assert.NotEqual("", game.Find<TMP_Text>("Canvas_Menu/Panel_Tuto/blocDisplay").text);
        // Index 0 copies the same text the tutorial already shows in afficheDisplay.
        game.Do("call Affiche_Text_Tuto.DisplayRajoutText 0");
        Assert.Equal(affiche, game.Find<TMP_Text>("Canvas_Menu/Panel_Tuto/rajoutDisplay").text);
        game.Do("call Affiche_Text_Tuto.OpenYoutube");
        Assert.True(game.Logged("OpenURL: https://www.youtube.com/"));
    }

    [Fact]
    public void HelpOverlayShowsThenHidesAfterEightSeconds()
    {
        using var game = Menu();
        game.Do("click Canvas_Menu/Bouton_Gogyo");
        var overlay = game.Find("Canvas_Menu/Affiche_TextExplain/Canvas_Explain");
        Assert.True(overlay.activeSelf);
        Assert.Equal("Découvrir les règles du jeu.", game.Find<TMP_Text>("Canvas_Menu/Affiche_TextExplain/Canvas_Explain/Tuto_Txt").text);
        game.Wait(7.9f);
        Assert.True(overlay.activeSelf);
        game.Wait(0.2f);
        Assert.False(overlay.activeSelf);
        game.Do("call Affiche_TextExplain.DisableTheButtonGogyo");
        Assert.False(game.Find<Button>("Canvas_Menu/Bouton_Gogyo").interactable);
        game.Do("call Affiche_TextExplain.EnableTheButtonGogyo");
        Assert.True(game.Find<Button>("Canvas_Menu/Bouton_Gogyo").interactable);
    }

    [Fact]
    public void ZoomButtonsTreeAndCircle()
    {
        using var game = Menu();
        GameObject Part(int i) => game.Find("Canvas_Menu/tableau_" + i);
        // Zoom_Scale 3 changes the scale of parts 0, 3, 4 and 5 among the first seven.
        // Zoom_Scale_Plateau 7 sets part 7 to a scale x of 1.284 (compared to 3 decimals). De_Zoom
        // puts all ten parts back to scale one.
        game.Do("call Zoom.Zoom_Scale 3");
        Assert.Equal(new[] { true, false, false, true, true, true, false }, Enumerable.Range(0, 7).Select(i => Part(i).transform.localScale != Vector3.one).ToArray());
        game.Do("call Zoom.Zoom_Scale_Plateau 7");
        Assert.Equal(1.284f, Part(7).transform.localScale.x, 3);
        game.Do("call Zoom.De_Zoom");
        Assert.All(Enumerable.Range(0, 10), i => Assert.Equal(Vector3.one, Part(i).transform.localScale));

        // Clicking Credits moves it to the last sibling, so it draws on top. Clicking Gogyo puts
        // it back at its old index.
        var credits = game.Find("Canvas_Menu/Bouton_Credits");
        int index = credits.transform.GetSiblingIndex();
        game.Do("click Canvas_Menu/Bouton_Credits");
        Assert.Equal(credits.transform.parent.childCount - 1, credits.transform.GetSiblingIndex());
        game.Do("click Canvas_Menu/Bouton_Gogyo");
        Assert.Equal(index, credits.transform.GetSiblingIndex());

        // The click sets the isMouseOver bool, fires the isClickOn trigger and turns the button
        // image black.
        var quit = game.Find<Animator>("Canvas_Menu/Bouton_Quit");
        game.Do("click Canvas_Menu/Bouton_Quit");
        Assert.True(quit.GetBool("isMouseOver"));
        Assert.Contains("isClickOn", quit.triggers);
        Assert.Equal(new Color(0, 0, 0), game.Find<Image>("Canvas_Menu/Bouton_Quit").color);

        // Over 0.5 seconds, the tree's Wind value lands between 0.5 and 0.6, and the circle turns
        // 100 degrees. For example, starting at y = 300 it ends at (300 + 100) % 360 = 40. Once
        // G_Circle is false, the angle does not change.
        var tree = game.Find<Animator>("Canvas_Menu/cherryTreeAni");
        var circle = game.Find("Canvas_Menu/CircleRotate").transform;
        float y = circle.eulerAngles.y;
        game.Wait(0.5f);
        Assert.InRange(tree.GetFloat("Wind"), 0.5f, 0.6f);
        Assert.Equal((y + 100f) % 360f, circle.eulerAngles.y, 0);
        GameManager.Instance.G_Circle = false;
        y = circle.eulerAngles.y;
        game.Wait(0.5f);
        Assert.Equal(y, circle.eulerAngles.y);
    }

    [Fact]
    public void GamepadCursorTakesOverAndSubmitClicksWhatLiesUnderIt()
    {
        using var game = Menu();
        game.Find("Canvas_Menu").transform.position = new Vector3(Screen.width / 2, Screen.height / 2, 0);   // le canevas au centre de l'écran, comme Unity le place
        game.Do("click Canvas_Menu/Bouton_Tuto");
        Assert.True(game.Find("Canvas_Menu/Panel_Tuto").activeSelf);
        // The panel is hidden by hand so that reopening it can only come from the gamepad submit.
        game.Find("Canvas_Menu/Panel_Tuto").SetActive(false);
        Assert.True(game.Find("Canvas_Menu/mouseCursor").activeSelf);
        // Thirty right-arrow presses, 0.05 seconds apart, swap the mouse cursor for the gamepad
        // cursor.
        for (int i = 0; i < 30; i++) { game.Do("key RightArrow"); game.Wait(0.05f); }
        Assert.True(game.Find("Canvas_Menu/gamepadCursor").activeSelf);
        Assert.False(game.Find("Canvas_Menu/mouseCursor").activeSelf);
        // The panel reopening shows that Return clicked the element under the gamepad cursor.
        game.Do("key Return");
        game.Wait(0.05f);
        Assert.True(game.Find("Canvas_Menu/Panel_Tuto").activeSelf);
    }
}
