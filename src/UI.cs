/*
 * Drives the start and game screens: a music mute saved in PlayerPrefs, a scrolling background,
 * the live height readout, the death summary, scene loading and menu page switching. The static
 * main, set in Start, lets Player report a death.
 */
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine;

public class UI : MonoBehaviour
{
    public static UI main;

    [SerializeField]
    private GameObject deathScreen;

    [SerializeField]
    private Text heightDisplay, info, musicButton;

    [Space]
    [SerializeField]
    private Material background;
    [SerializeField]
    private AudioSource music;
    [Space]
    [SerializeField]
    private GameObject mains, settings, help;

    private void Start()
    {
        // On the first run music defaults to on, so later reads of the key find 1 or 0.
        if(!PlayerPrefs.HasKey("Music"))
        {
            PlayerPrefs.SetInt("Music", 1);
        }

        main = this;
        Scene currentScene = SceneManager.GetActiveScene();

        switch(currentScene.name)
        {

            case "Start":

                // The music button shows white when music is on and red when it is muted.
                musicButton.color = PlayerPrefs.GetInt("Music") == 1 ? Color.white : Color.red;
                music.mute = PlayerPrefs.GetInt("Music") == 0;

                break;

            case "Game":

                music.mute = PlayerPrefs.GetInt("Music") == 0;
                deathScreen.SetActive(false);

                break;

        }

    }

    private void Update()
    {

        background.SetTextureOffset("_MainTex", new Vector2(Time.time, Time.time) * 0.1f);

        Scene currentScene = SceneManager.GetActiveScene();

        switch (currentScene.name)
        {

            case "Start":

                break;

            case "Game":

                // Refreshed every frame from the player's best height.
                heightDisplay.text = Player.height + " FT";

                break;

        }

    }

    public void OnDeath()
    {

        // ShowAd hides the restart and home buttons until its ad step ends.
        Ads.main.ShowAd();

        deathScreen.SetActive(true);

        heightDisplay.enabled = false;

        // Feet per click uses integer division, so a height of 45 over 10 clicks shows 4; zero
        // clicks shows 0.
        info.text = "<GAME OVER>\n\n [ HIGHSCORE = " + PlayerPrefs.GetInt("Highscore") + " ]" + "\n\n [ SCORE = " + Player.height.ToString() + " ]" + "\n\n [ " + (Player.clicks != 0 ? Player.height / Player.clicks : 0) + " FT/CLICK ]";

    }

    public void Restart()
    {
        SceneManager.LoadScene("Game");
    }

    public void Home()
    {
        SceneManager.LoadScene("Start");
    }

    public void Play()
    {
        SceneManager.LoadScene("Game");
    }

    /// <summary>
    /// Page 1 shows the main menu, 2 shows settings and 3 shows help; any other number leaves the
    /// panels as they are.
    /// </summary>
    public void LoadPage(int page)
    {

        switch(page)
        {

            case 1:
                mains.SetActive(true);
                settings.SetActive(false);
                help.SetActive(false);
                break;

            case 2:
                mains.SetActive(false);
                settings.SetActive(true);
                help.SetActive(false);
                break;

            case 3:
                mains.SetActive(false);
                settings.SetActive(false);
                help.SetActive(true);
                break;
        }

    }

    public void MuteMusic()
    {

        // Any stored value other than 1 is treated as muted and flips to 1.
        if (PlayerPrefs.GetInt("Music") == 1)
        {
            PlayerPrefs.SetInt("Music", 0);
        }else
        {
            PlayerPrefs.SetInt("Music", 1);
        }

        musicButton.color = PlayerPrefs.GetInt("Music") == 1 ? Color.white : Color.red;
        music.mute = PlayerPrefs.GetInt("Music") == 0;
    }
}
