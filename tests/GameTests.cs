/*
 * Drives the game end to end through Program.Run commands, then checks scene objects and the
 * static fields of the game's scripts. Open and Play rebuild the world, because Engine.Frame
 * clears every object before it loads a requested scene. Time.time, PlayerPrefs, Input and
 * Advertisement.ready are static and carry over unless a test resets them. Play builds fresh games
 * until a condition holds, and Hook and Fall turn the generated world into clicks and steering.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Program;

public class GameTests
{
    /// <summary>
    /// Find also searches inactive objects, so this reaches components on hidden pages.
    /// </summary>
    static T Get<T>(string name) => Find(name).GetComponent<T>();
    static Transform Me => Find("Player").transform;
    /// <summary>
    /// The screen text that Program.Run returns is discarded; each line still runs its frames.
    /// </summary>
    static void Run(params string[] lines) => Array.ForEach(lines, line => Program.Run(line));

    static void Play(Func<bool> ready = null)
    {
        for (int i = 0; i < 200; i++)
        {
            Open();
            Run("press Play");
            // A null ready gives null, which is not false, so the first game is taken; a predicate
            // that returns false sends the loop back to Open, for up to 200 tries.
            if (ready?.Invoke() != false)
            {
                return;
            }
        }
        Assert.Fail("no game was ready");
    }

    // Clicks a still platform of the kind a level up; false if none is in reach.
    static bool Hook(string kind, int frames = 40)
    {
        Vector3 p = Me.position, c = Camera.main.transform.position;
        // A standing player is at y 1.5 and the first level at 8, so the target is exactly 6.5
        // above; an x that is a multiple of 5 marks a platform still in its slot.
        Vector3 t = GameObject.all.Where(o => o.name == kind).Select(o => o.transform.position)
            .FirstOrDefault(t => t.y == p.y + 6.5f && t.x % 5 == 0 && Math.Abs(t.x - p.x) < 15);
        // This inverts Camera.ScreenToWorldPoint. For a target at (5, 8) with the camera at (0,
        // 0), the click is at pixel (450, 380).
        Run($"click {(int)(400 + 10 * (t.x - c.x))} {(int)(300 + 10 * (t.y - c.y))}", "wait " + frames);
        // When nothing matches, t is the zero vector: the click still happens, but y 0 reports
        // false.
        return t.y > 0;
    }

    // Steers off the spawn platform; 230 frames fall to death.
    static void Fall(int frames = 230) => Run(Enumerable.Repeat("axis 1", 15).Append("wait " + frames).ToArray());

    [Fact]
    public void MenuShowsOnePageAtATime()
    {
        Open();
        Run("press Settings");
        Assert.True(Find("SettingsPage").activeSelf && !Find("MainPage").activeSelf);
        // Both pages have a Back button, and Run only finds buttons on active objects, so the
        // visible page's Back is pressed.
        Run("press Back", "press Help");
        // No page has the number 4, and the assertion expects the Help page to stay shown.
        UI.main.LoadPage(4);
        Assert.True(Find("HelpPage").activeSelf && !Find("MainPage").activeSelf && !Find("SettingsPage").activeSelf);
    }

    [Fact]
    public void MusicButtonTogglesTheStoredFlag()
    {
        PlayerPrefs.DeleteAll();
        Open();
        // The tuple is boxed as object, so Assert.Equal compares the stored int, the label colour
        // and the mute flag by value in one step.
        Func<object> state = () => (PlayerPrefs.GetInt("Music"), Get<Text>("Music").color, Get<AudioSource>("UI").mute);
        Assert.Equal((1, Color.white, false), state());
        Run("press Settings", "press Music");
        Assert.Equal((0, Color.red, true), state());
        Run("press Music");
        Assert.Equal((1, Color.white, false), state());
        Run("press Music", "press Back", "press Play");
        // The muted setting must reach the Game scene's separate AudioSource.
        Assert.True(Get<AudioSource>("UI").mute);
    }

    [Fact]
    public void PlayRestartAndHomeLoadTheScenes()
    {
        Play(() => Hook("danger", 100));
        Assert.True(Player.isDead && Player.clicks == 1 && Player.height > 1);
        Run("press Restart");
        Assert.True(!Player.isDead && Player.clicks == 0 && Player.height == 1);
        // The 300 frames run 70 past the fall's 230, more than the 65 frames that
        // AdsHideRestartAndHomeUntilTheAdEnds waits for Home to return. Otherwise press Home could
        // find no active button and only print the help text.
        Fall(300);
        Run("press Home");
        Assert.Equal("Start", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ClickOnPlatformHooksAndPullsThePlayer()
    {
        Play(() => Hook("plain", 1));
        LineRenderer line = Get<LineRenderer>("Player");
        Vector3 hook = Find("Hook").transform.position;
        Assert.True(Player.clicks == 1 && line.enabled && !Get<Rigidbody2D>("Player").simulated);
        // Lerp with t = 5/60, or 1/12, puts the first point one twelfth of the way from the start
        // (0, 1.5) toward the hook.
        Assert.Equal(new[] { Vector3.Lerp(new Vector3(0, 1.5f), hook, 5 * Time.deltaTime), hook }, line.points);
        Run("wait 40");
        // The exact 9.5 holds because physics snaps a landing body to the box top. The level's top
        // is 8.5, and the player's half-height is 1.
        Assert.True(Me.position.y == 9.5f && !line.enabled && Player.height == 9);
    }

    [Fact]
    public void AxisSteersThePlayer()
    {
        Play();
        Run("axis -1");
        // One frame at axis -1 moves the player exactly -0.2.
        Assert.Equal(-0.2f, Me.position.x);
    }

    [Fact]
    public void HeightShowsThePeakReached()
    {
        Play();
        Fall(100);
        // The player is below -10, and the display still shows the peak of 1.
        Assert.True(Me.position.y < -10 && Get<Text>("Height").text == "1 FT");
    }

    [Fact]
    public void PlayerRidesThePlatformItLandsOn()
    {
        Play();
        Object spawn = Get<Object>("spawn");
        spawn.setSpeed(2);
        Run("wait 10");
        Assert.True(Me.parent == spawn.transform && spawn.transform.position.x != 0);
        // The 3 is decimal precision, so the rider's x must match the platform's x to three
        // places.
        Assert.Equal(spawn.transform.position.x, Me.position.x, 3);
        spawn.setSpeed(0);
        // Fall(0) still runs one frame, because a wait runs at least one.
        Fall(0);
        Assert.Null(Me.parent);
    }

    [Fact]
    public void DeathShowsTheScreenAndRaisesTheHighscore()
    {
        PlayerPrefs.DeleteAll();
        Play();
        Fall();
        Assert.Equal(1, PlayerPrefs.GetInt("Highscore"));
        Assert.EndsWith("[ 0 FT/CLICK ]", Get<Text>("Info").text);
        Play(() => Hook("danger"));
        Vector3 end = Me.position;
        Run("wait 20");
        // The position must stay frozen for 20 frames after death.
        Assert.True(Player.isDead && Me.position == end && !Get<SpriteRenderer>("Player").enabled && Me.children.Count == 1);
        Assert.True(Find("DeathScreen").activeSelf && !Get<Text>("Height").enabled);
        int h = Player.height;
        // With one click, the per-click figure equals the height h.
        Assert.Equal($"<GAME OVER>\n\n [ HIGHSCORE = {h} ]\n\n [ SCORE = {h} ]\n\n [ {h} FT/CLICK ]", Get<Text>("Info").text);
        Play();
        Fall();
        // A later death at height 1 must not lower the stored highscore h.
        Assert.Equal(h, PlayerPrefs.GetInt("Highscore"));
    }

    [Fact]
    public void AdsHideRestartAndHomeUntilTheAdEnds()
    {
        // Restart stays visible when no ad rolls, so Play keeps making games until one death hides
        // it.
        Func<bool> adRolled = () =>
        {
            Fall();
            return !Find("Restart").activeSelf;
        };
        Play(adRolled);
        Assert.False(Find("Home").activeSelf);
        Run("wait 65");
        Assert.True(Find("Restart").activeSelf && Find("Home").activeSelf);
        Advertisement.ready = false;
        Play(adRolled);
        Run("wait 370");
        // Ready is restored before the assert so that a failure does not leave later tests without
        // ads.
        Advertisement.ready = true;
        Assert.True(Find("Home").activeSelf);
    }

    [Fact]
    public void WorldGrowsAsThePlayerClimbs()
    {
        Func<float[]> levels = () => Find("WorldGen").transform.children.Select(l => l.position.y).ToArray();
        Play(() => Hook("plain") && Hook("plain"));
        Assert.True(Me.position.y > 16 && Find("spawn") == null);
        // Ten levels, 8 apart, from 8 to 80.
        Assert.Equal(Enumerable.Range(1, 10).Select(i => 8f * i), levels());
    }

    [Fact]
    public void PlatformsMoveAndFadeUntilThePlayerDies()
    {
        // A moving level leaves its slots, 5 apart.
        Transform moving = null;
        // The predicate stores the platform it finds in moving as a side effect.
        Play(() => (moving = GameObject.all.FirstOrDefault(o => o.GetComponent<Object>() != null && o.transform.position.x % 5 != 0)?.transform) != null);
        // GameObject.all is in creation order, and the prefab fader comes first. Last therefore
        // picks a generated fader, which is active and updated.
        SpriteRenderer fader = GameObject.all.Last(o => o.name == "fader").GetComponent<SpriteRenderer>();
        // 380 frames at 1/60 s are about 6.33 s, more than one sine period of 6.28 s, so the fader
        // goes through both the visible and the invisible phase.
        for (int i = 0; i < 380; i++)
        {
            Run("wait 1");
            Assert.Equal(new Color(0, 0, 1, Mathf.Clamp(Mathf.Sin(Time.time), 0, 1)), fader.color);
            Assert.Equal(fader.color.a > 0, fader.GetComponent<BoxCollider2D>().enabled);
        }
        Fall();
        (float, Color) frozen = (moving.position.x, fader.color);
        Run("wait 60");
        // Both values must stay unchanged for 60 frames after death.
        Assert.Equal(frozen, (moving.position.x, fader.color));
    }

    [Fact]
    public void CameraEasesTowardThePlayer()
    {
        Play();
        Run("axis 1");
        Vector3 camera = Camera.main.transform.position;
        Run("wait 1");
        // The camera moves one twelfth of the way toward the player's position plus the offset (0,
        // 0, -10).
        Assert.Equal(Vector3.Lerp(camera, Me.position + new Vector3(0, 0, -10), 5 * Time.deltaTime), Camera.main.transform.position);
    }

    [Fact]
    public void BackgroundScrollsWithTimeAndThePlayer()
    {
        Open();
        Assert.Equal(new Vector2(Time.time, Time.time) * 0.1f, background.offsets["_MainTex"]);
        Play();
        Run("axis 1", "wait 1");
        Vector2 offset = background.offsets["_MainTex"];
        // Only the first of the two frames carries axis 1, so the player is at x 0.2, and the x
        // offset leads the y offset by 0.2 × 0.1.
        Assert.Equal(0.02f, offset.x - offset.y, 4);
        Assert.Equal(Time.time * 0.1f, offset.y);
    }

    [Fact]
    public void PressesThatHookNothingAreNotCounted()
    {
        Play();
        // Pixel (0, 0) points at the spawn platform.
        Run("click 0 0", "click 0 300");
        // The touch is added to the same frame as the following click, and the assertion expects
        // that frame to count no click.
        Input.touches.Add(new Touch(TouchPhase.Began, new Vector2(390, 280)));
        Run("click 0 300");
        Assert.Equal(0, Player.clicks);
        Run("touch 390 280");
        Assert.Equal(1, Player.clicks);
    }
}
