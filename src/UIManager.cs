/*
 * Menu-side buttons and settings. Start syncs the music toggle from PlayerPrefs. In the MainMenu
 * scene it also hides the LBLogin object and disables the shop's no-ads button, depending on
 * stored flags. The public methods are hooks that load scenes, play sounds, store the music choice
 * or show and hide the panels passed to them.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

public class UIManager : MonoBehaviour
{

    public Toggle bgMusic;

    AudioSource buttonclick;

    // Use this for initialization
    void Start()
    {

        //Toggler
        bgMusic.isOn = PlayerPrefs.GetInt("MUSIC") == 0;

        buttonclick = Resources.Load<AudioSource>("AstroIn");

        if (SceneManager.GetActiveScene().name == "MainMenu")
        {
            GameObject LBLogin = GameObject.Find("LBLogin");
            // The login object is hidden only when the stored "success" value equals 2.
            if (PlayerPrefs.GetInt("success") == 2)
            {
                LBLogin.gameObject.SetActive(false);
            }

            GameObject reference = GameObject.Find("Canvas");
            // The shop is the thirteenth child of Canvas; reordering Canvas children changes which
            // object is used.
            Transform shop = reference.gameObject.GetComponent<Transform>().GetChild(12);
            Button noAdsButton = shop.GetComponentInChildren<Button>(true);

            // Same 321 check as UIHandler uses for its isPurchasedAdv flag.
            if (PlayerPrefs.GetInt("isPurchasedAdv") == 321)
            {
                noAdsButton.interactable = false;
            }
        }
    }

    public void loadScene(string sceneLoad)
    {
        StartCoroutine(DelaySceneLoad(sceneLoad));
    }

    public void DirloadScene(string sceneLoad)
    {
        SceneManager.LoadScene(sceneLoad);
    }

    public void SoundPlay(AudioSource aud)
    {
        aud.Play();
    }

    IEnumerator DelaySceneLoad(string sceneLoad)
    {
        // WaitForSeconds uses scaled time, so this delay depends on the current Time.timeScale.
        yield return new WaitForSeconds(0.4f);
        SceneManager.LoadScene(sceneLoad);
    }

    public void SoundToggle(Toggle tgl)
    {
        // Stores 0 for on and 1 for off, which is how Start reads it back: a missing key (0) means
        // music on. AudioListener.pause then stops all audio for any non-zero value.
        PlayerPrefs.SetInt("MUSIC", (tgl.isOn) ? 0 : 1);
        AudioListener.pause = PlayerPrefs.GetInt("MUSIC") != 0;
    }

    /// <summary>
    /// Each Open and Close pair only activates or deactivates the object passed in from the button.
    /// </summary>
    public void OpenSettings(GameObject stngs)
    {
        stngs.SetActive(true);
    }

    public void CloseSettings(GameObject stngs)
    {
        stngs.SetActive(false);
    }

    public void OpenShop(GameObject shpng)
    {
        shpng.SetActive(true);
    }

    public void CloseShop(GameObject shpng)
    {
        shpng.SetActive(false);
    }

    public void OpenCreditInfo(GameObject crdit)
    {
        crdit.SetActive(true);
    }

    public void CloseCreditInfo(GameObject crdit)
    {
        crdit.SetActive(false);
    }

    public void OpenPrivacy(GameObject prvcy)
    {
        prvcy.SetActive(true);
    }

    public void ClosePrivacy(GameObject prvcy)
    {
        prvcy.SetActive(false);
    }
}
