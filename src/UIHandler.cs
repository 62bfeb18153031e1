/*
 * Drives the in-game pause and game-end popup. Each frame, Update fills the totals panel from
 * PlayerPrefs and the current panel from the strings and fill meters. When health or trust reaches
 * 0, it freezes time, shows the game-end popup and clears every spawned object. The player can
 * then restore both meters by watching a rewarded ad or by the no-ad retrieve, each capped at
 * totaladwatch uses. Resuming, retrieving and a finished ad all go through waitTime, which runs a
 * slowed countdown with the ship hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;
using System.Collections;

public class UIHandler : MonoBehaviour {

    public GameObject pauseMenu;
    public GameObject totalPanel;
    public GameObject currentPanel;

    public string aliencurrent;
    /// <summary>
    /// Written by SSController as the astronaut count; shown as-is on the current panel.
    /// </summary>
    public string astrocurrent;

    public Image health;
    public Image trust;

    public Image title;
    public Button resume;

    /// <summary>
    /// Only Start sets this to false; once true, Update no longer forces Time.timeScale back to 1.
    /// </summary>
    bool isPaused;

    public Button pauseBtn;

    public GameObject SpaceShip;

    EdgeDestroy edge;
    SSController ship;

    public Image addWatch;

    public Image noadsretrieve;

    Button toWatch;
    Button noadsRetry;
    public Image addTitle;
    public Image retryTitle;

    public GameObject countDown;

    /// <summary>
    /// Finished rewarded ads; compared against totaladwatch, which also caps retrievewithoutAds.
    /// </summary>
    int adCount;
    public int totaladwatch;
    /// <summary>
    /// Rewardvideo presses since the last finished ad.
    /// </summary>
    int clickcount;

    SpriteRenderer ledReset;

    bool isPurchasedAdv;
    int retrievewithoutAds;

    // Use this for initialization
    void Start()
    {

        // The flag is true only when the stored int equals 321, so a missing key (0) reads as
        // false.
        isPurchasedAdv = PlayerPrefs.GetInt("isPurchasedAdv") == 321 ? true : false;

        Advertisement.Initialize("YOUR_GAME_ID");
        pauseMenu.gameObject.SetActive(false);

        isPaused = false;

        ship = SpaceShip.GetComponent<SSController>();
        edge = SpaceShip.GetComponentInChildren<EdgeDestroy>();
        addWatch.gameObject.SetActive(false);

        toWatch = addWatch.gameObject.GetComponentInChildren<Button>(true);
        noadsRetry = noadsretrieve.gameObject.GetComponentInChildren<Button>(true);

        addTitle.sprite = Resources.Load<Sprite>("GameEnd_TitleRetrieve");
        retryTitle.sprite = Resources.Load<Sprite>("GameEnd_NoAdsTitle");

        adCount = 0;
        retrievewithoutAds = 0;
        clickcount = 0;

        // The second SpriteRenderer in hierarchy order, counting one on the ship itself; the ship
        // needs at least two.
        ledReset = SpaceShip.GetComponentsInChildren<SpriteRenderer>()[1];

        closePanel = false;
    }

    // Update is called once per frame
    void Update()
    {
        // Texts are matched by GameObject name, so renaming one in the scene leaves it blank or
        // stale.
        Text[] totalPanelText = totalPanel.GetComponentsInChildren<Text>();

        foreach (Text txt in totalPanelText)
        {
            if (txt.name == "Txt_Total_Alien")
            {
                txt.text = PlayerPrefs.GetInt(edge.alientotalscore).ToString();
            }

            if (txt.name == "Txt_Total_Astro")
            {
                txt.text = PlayerPrefs.GetInt(ship.astrototalscore).ToString();
            }

            if (txt.name == "Txt_Total_Trust")
            {
                txt.text = "100%";
            }
            if (txt.name == "Txt_Total_Health")
            {
                txt.text = "100%";
            }
        }

        Text[] currentPanelText = currentPanel.GetComponentsInChildren<Text>();

        foreach (Text C in currentPanelText)
        {
            if (C.name == "Txt_CU_Alien")
            {
                C.text = aliencurrent;
            }

            if (C.name == "Txt_CU_Astro")
            {
                C.text = astrocurrent;
            }

            if (C.name == "Txt_CU_TL")
            {
                // The cast truncates: a fill of 0.756 shows as 75%.
                C.text = ((int)(trust.fillAmount * 100)).ToString() + "%";
            }

            if (C.name == "Tst_CU_SSHealth")
            {
                C.text = ((int)(health.fillAmount * 100)).ToString() + "%";
            }
        }


        // While this holds, the block runs every frame, so the panel choices below are reapplied
        // each frame and closePanel overrides both of them.
        if (health.fillAmount == 0 || trust.fillAmount == 0)
        {
            pauseMenu.gameObject.SetActive(true);
            Time.timeScale = 0;
            title.sprite = Resources.Load<Sprite>("PopupTitle_GameEnd");
            resume.interactable = false;
            
            if ( isPurchasedAdv)
            {
                noadsretrieve.gameObject.SetActive(true);
                addWatch.gameObject.SetActive(false);
            }

            else
            {
                noadsretrieve.gameObject.SetActive(false);
                addWatch.gameObject.SetActive(true);
            }

            if ( closePanel)
            {
                noadsretrieve.gameObject.SetActive(false);
                addWatch.gameObject.SetActive(false);
            }


            // Equality check: with totaladwatch 3, the watch button is disabled once the third ad
            // finishes.
            if (adCount == totaladwatch)
            {
                toWatch.interactable = false;
                addTitle.sprite = Resources.Load<Sprite>("GameEnd_MaxLevel");
            }

            if (retrievewithoutAds == totaladwatch)
            {
                noadsRetry.interactable = false;
                retryTitle.sprite = Resources.Load<Sprite>("GameEnd_MaxLevel");
            }
            // Runs every frame during game end, so anything spawned is removed at once.
            Destroyer();
        }
        else
        {
            if (!isPaused)
                Time.timeScale = 1;

        }
    }

    public void Pause()
    {
        isPaused = true;
        Time.timeScale = 0;
        resume.interactable = true;
        pauseMenu.gameObject.SetActive(true);
        addWatch.gameObject.SetActive(false);
        noadsretrieve.gameObject.SetActive(false);
        title.sprite = Resources.Load<Sprite>("PopupTitle_Pause");
        Destroyer();
    }

    public void Play()
    {
        // Resumes through the slowed countdown; isPaused stays as Pause left it.
        StartCoroutine(waitTime(0.4f));

        pauseMenu.gameObject.SetActive(false);

        ledReset.sprite = Resources.Load<Sprite>("Empty");
    }

    public void Restart()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        // Time.timeScale is global and persists across scene loads, so it must be reset from the
        // game-end value of 0.
        Time.timeScale = 1;
    }

    public void Rewardvideo()
    {
        // When no ad is ready, nothing is shown, but the press still counts toward clickcount.
        if (Advertisement.IsReady())
        {
            addTitle.sprite = Resources.Load<Sprite>("GameEnd_Wait");
            Advertisement.Show("rewardedVideo", new ShowOptions()
            {
                resultCallback = AdHandle
            });
        }

        clickcount++;
        
        // Fires only on exactly the fourth press since the last finished ad.
        if ( clickcount == 4 && !Advertisement.isShowing)
        {
            addTitle.sprite = Resources.Load<Sprite>("GameEnd_TitleNoInternet");
        }
    }

    public void RetrieveNoAds()
    {
        health.fillAmount = 1;
        trust.fillAmount = 1;

        pauseMenu.gameObject.SetActive(false);
        StartCoroutine(waitTime(0.4f));

        // Keeps Update from setting Time.timeScale to 1 while waitTime runs at 0.1.
        isPaused = true;
        retrievewithoutAds++;
        ledReset.sprite = Resources.Load<Sprite>("Empty");
        addTitle.sprite = Resources.Load<Sprite>("GameEnd_TitleRetrieve");
    }

    bool closePanel;
    public void AdPanelClose()
    {
        closePanel = true;
    }

    /// <summary>
    /// Only Finished and Failed are handled; a Skipped result changes nothing.
    /// </summary>
    private void AdHandle(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                health.fillAmount = 1;
                trust.fillAmount = 1;

                pauseMenu.gameObject.SetActive(false);
                StartCoroutine(waitTime(0.4f));

                isPaused = true;
                adCount++;
                clickcount = 0;
                ledReset.sprite = Resources.Load<Sprite>("Empty");
                addTitle.sprite = Resources.Load<Sprite>("GameEnd_TitleRetrieve");

                break;

            case ShowResult.Failed:
                addTitle.sprite = Resources.Load<Sprite>("GameEnd_TitleNoInternet");
                toWatch.interactable = true;
                break;
        }
    }

    IEnumerator waitTime(float timer)
    {
        // At 0.1 scale the 0.4 second scaled wait lasts about 4 real seconds.
        Time.timeScale = 0.1f;
        countDown.gameObject.SetActive(true);
        // With the ship inactive it cannot take trigger contacts, and Destroyer clears objects
        // already in flight.
        SpaceShip.gameObject.SetActive(false);

        pauseBtn.interactable = false;
        Destroyer();

        yield return new WaitForSeconds(timer);

        Time.timeScale = 1;
        countDown.gameObject.SetActive(false);
        SpaceShip.gameObject.SetActive(true);
        pauseBtn.interactable = true;
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so the objects can still be found for the rest
    /// of that frame.
    /// </summary>
    void Destroyer()
    {
        GameObject[] _tempAstro = GameObject.FindGameObjectsWithTag("Astros");
        foreach (GameObject T in _tempAstro)
            Destroy(T.gameObject);

        GameObject[] _tempEnim = GameObject.FindGameObjectsWithTag("Enims");
        foreach (GameObject T in _tempEnim)
            Destroy(T.gameObject);
    }

    /// <summary>
    /// Works like Pause, when the app goes to the background.
    /// </summary>
    void OnApplicationPause()
    {

        isPaused = true;
        Time.timeScale = 0;
        resume.interactable = true;
        pauseMenu.gameObject.SetActive(true);
        addWatch.gameObject.SetActive(false);
        noadsretrieve.gameObject.SetActive(false);
        title.sprite = Resources.Load<Sprite>("PopupTitle_Pause");
        Destroyer();
    }
}
