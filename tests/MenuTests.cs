/*
 * Tests drive the main menu, name entry, room joining, save restoration, the settings screen and
 * the Discord presence, stepping frames with Frames between actions so that scene changes and
 * network callbacks take effect before the asserts. Each test calls Menu() first. Tests that
 * change process-wide state, such as the quit flag, screen resolution and quality level, set it
 * back at the end.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Photon.Pun;
using UnityEngine;
using Xunit;
using static Game;

public class MenuTests
{
    [Fact]
    public void MenuNavigatesAndQuits()
    {
        var menu = Menu();
        menu.GotoOptions();
        Assert.True(menu.optionsMenu.activeSelf && !menu.main.activeSelf);
        menu.Back();
        Assert.True(menu.main.activeSelf && !menu.optionsMenu.activeSelf && !menu.backButton.gameObject.activeSelf);
        menu.ChooseName();
        Assert.True(menu.nameChooser.activeSelf && !menu.main.activeSelf);
        menu.Back();
        Assert.True(menu.main.activeSelf && !menu.nameChooser.activeSelf);
        menu.ButtonSound();
        Assert.Equal(1, menu.button.plays);
        menu.Quit();
        Assert.True(Application.quitRequested);
        // Application.quitRequested is static, so it is cleared here to keep later tests from
        // seeing a quit request.
        Application.quitRequested = false;
    }

    [Fact]
    public void SavedNameConnectsAndBackDisconnects()
    {
        var menu = Menu();
        // The save is written before ChooseName so the stored name is used at once and connecting
        // starts without typing a name.
        WriteSave(new GameData { playerName = "Ann" });
        menu.ChooseName();
        Assert.Equal("Ann", PhotonNetwork.NickName);
        Assert.True(menu.connectionInfoTexts[1].activeInHierarchy && PhotonNetwork.IsConnected);
        // One frame lets the connection finish, which swaps the connection info panel for the
        // multiplayer panel.
        Frames(1);
        Assert.True(menu.multiplayer.activeInHierarchy && !menu.connectionInfos.activeSelf);
        menu.Back();
        // Back disconnects, and after a frame the third info text and the name chooser are shown
        // again.
        Frames(1);
        Assert.False(PhotonNetwork.IsConnected || menu.multiplayer.activeSelf);
        Assert.True(menu.connectionInfoTexts[2].activeInHierarchy && menu.nameChooser.activeSelf);
    }

    /// <summary>
    /// Boundary cases: 1 and 11 characters are rejected, while 2 and 10 are accepted.
    /// </summary>
    [Theory]
    [InlineData("A", false)]
    [InlineData("Ab", true)]
    [InlineData("Abcdefghij", true)]
    [InlineData("Abcdefghijk", false)]
    public void NameMustHaveTwoToTenCharacters(string name, bool accepted)
    {
        var menu = Menu();
        menu.ChooseName();
        menu.nameInput.text = name;
        menu.EnterMultiplayer();
        Assert.Equal(!accepted, menu.incorrectNameText.activeSelf);
        Assert.Equal(accepted, PhotonNetwork.IsConnected);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void RoomWithANameLoadsTheGameOnline(bool create)
    {
        var menu = Menu();
        menu.nameInput.text = "Bob";
        menu.EnterMultiplayer();
        Frames(1);
        var joiner = Find<RoomJoiner>();
        (create ? joiner.createInput : joiner.joinInput).text = "";
        // The same handler serves both the empty attempt and the valid one, so each case tests a
        // single button.
        Action enter = create ? joiner.OnCreateRoomButtonPressed : joiner.OnJoinRoomButtonPressed;
        enter();
        Frames(2);
        // With an empty room name, no Player exists even after two frames.
        Assert.Null(Find<Player>());
        (create ? joiner.createInput : joiner.joinInput).text = "r1";
        enter();
        Frames(2);
        Assert.Equal("Bob", Find<Player>().PlayerName);
        Assert.False(PhotonNetwork.OfflineMode);
        // Saving writes the player's name, which is then read back through GameSaver.Load.
        Press("Save");
        Assert.Equal("Bob", GameSaver.Load().playerName);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void SavedPlaceIsRestoredOnlyOffline(bool offline)
    {
        var menu = Menu();
        WriteSave(new GameData { playerPosition = new Vector3(5, 0, 0), playerRotation = new Vector3(0, 90, 0), playerHealth = 70, playerXp = 300 });
        // Offline play goes through singleplayer. Online play creates room "r1" directly after
        // setting a nickname.
        if (offline) Find<RoomJoiner>().GotoSingleplayer();
        else
        {
            PhotonNetwork.NickName = "Bob";
            PhotonNetwork.CreateRoom("r1");
        }
        Frames(3);
        var player = Find<Player>();
        // Position and rotation come from the save only offline: x is 5 offline and 0 online.
        // Health 70 and XP 300 are restored in both cases.
        Assert.Equal(offline ? 5 : 0, player.transform.position.x, 3);
        Assert.Equal(offline ? 90 : 0, player.transform.eulerAngles.y, 1);
        Assert.Equal((70f, 300), (player.health, player.Xp));
    }

    [Fact]
    public void SettingsListAndApply()
    {
        var menu = Menu();
        menu.GotoOptions();
        Frames(1);
        var settings = Find<SettingsMenu>();
        // The resolution list has three entries, and 1920x1080, at index 1, is selected, the same
        // size the test sets again at its end.
        Assert.Equal(new[] { "1280x720", "1920x1080", "2560x1440" }, settings.resolutionDropdown.options.ConvertAll(o => o.text));
        Assert.Equal(1, settings.resolutionDropdown.value);
        Assert.Equal(QualitySettings.names.Length, settings.qualityDropdown.options.Count);
        Assert.Equal(QualitySettings.GetQualityLevel(), settings.qualityDropdown.value);
        Assert.True(settings.fullscreenToggle.isOn);
        settings.SetFullscreen(false);
        settings.SetResolution(0);
        settings.SetQuality(0);
        settings.SetVolume(-20);
        Assert.Equal((1280, false, 0), (Screen.width, Screen.fullScreen, QualitySettings.GetQualityLevel()));
        Assert.True(settings.mainMixer.GetFloat("volume", out var volume) && volume == -20);
        // Restores 1920x1080 fullscreen and quality level 2 after the changes above.
        Screen.SetResolution(1920, 1080, true);
        QualitySettings.SetQualityLevel(2);
    }

    [Fact]
    public void DiscordPresenceReachesTheClient()
    {
        // Points the runtime directory at a fresh temporary folder, so the client started next and
        // the game share that location.
        Environment.SetEnvironmentVariable("XDG_RUNTIME_DIR", Directory.CreateTempSubdirectory().FullName);
        using var client = DiscordClient.Start();
        string log = Log(() =>
        {
            Menu();
            Until(() => client.LastActivity?.Contains("In menu") == true);
            Frames(60);
            Find<RoomJoiner>().GotoSingleplayer();
            Until(() => client.LastActivity.Contains("Singleplayer mode"));
        });
        Assert.Contains("\"state\":\"Playing\"", client.LastActivity);
        Assert.Contains("\"large_image\":\"blast-icon\"", client.LastActivity);
        Assert.Contains(",10]", client.LastActivity);
        Assert.Contains("Discord: connected to " + Environment.UserName + "#", log);
        Assert.Contains("Discord: shutdown", log);
    }

    /// <summary>
    /// Polls the condition, stepping one frame and sleeping 20 ms on each pass, for up to 20
    /// seconds. That allows at most about 1000 passes, and fewer because frames take time. The
    /// final assert turns a timeout into a test failure.
    /// </summary>
    private static void Until(Func<bool> done)
    {
        var clock = Stopwatch.StartNew();
        while (!done() && clock.Elapsed.TotalSeconds < 20)
        {
            Frames(1);
            Thread.Sleep(20);
        }
        Assert.True(done());
    }
}
