/*
 * Each frame, reads saved astronaut and alien totals and a purchase flag from PlayerPrefs. From
 * these it decides which difficulty and leaderboard buttons can be used, then updates the progress
 * message, background sprites and high-score labels to match. Start must run first, because it
 * caches the label Text and the second Image under each button that Update recolours. Medium opens
 * once both Easy totals reach 1500, Hard opens once both Medium totals reach 1000, and the
 * purchase flag opens both at once. infoClick and infoOff show and hide the info button's
 * GameObject.
 */
using UnityEngine;
using UnityEngine.UI;


public class ComplexityManager : MonoBehaviour
{
    

    public Text informations;

    [Header("Medium Complexity")]
    public Button Medium;  
    Image medPyro;

    [Header("Hard Complexity")]
    public Button Hard;     
    Image harGli;

    [Header("Highscore texts")]
    public Button lbSaturian;
    Text hsSat;
    public Button lbPyropus;
    Text hsPyr;
    public Button lbGliese;
    Text hsGli;

    [Header("Info Mechanism")]
    public Button info;

    [Header("Planet show")]
    public Image refPlanet;

    [Header("Bottom Img")]
    public Image bottomImg;



    private void Start()
    {
        hsSat = lbSaturian.GetComponentInChildren<Text>();
        hsPyr = lbPyropus.GetComponentInChildren<Text>();
        hsGli = lbGliese.GetComponentInChildren<Text>();

        // GetComponentsInChildren includes the button's own GameObject, so index 1 skips the first
        // Image found, usually the button's background; each button needs at least two Images
        // counting itself.
        medPyro = Medium.GetComponentsInChildren<Image>()[1];
        harGli = Hard.GetComponentsInChildren<Image>()[1];
    }

    private void Update()
    {
        int astroEasy = PlayerPrefs.GetInt("AstroTotal_Easy");
        int alienEasy = PlayerPrefs.GetInt("AlienTotal_Easy");
        int astroMedium = PlayerPrefs.GetInt("AstroTotal_Medium");
        int alienMedium = PlayerPrefs.GetInt("AlienTotal_Medium");
        // The remaining counts are clamped at zero below: 1200 saved Easy astronauts gives 300
        // still needed, while 1700 gives -200, which is shown as 0.
        int astrosToPyropus = 1500 - astroEasy;
        int astrosToGliese = 1000 - astroMedium;
        int aliensToPyropus = 1500 - alienEasy;
        int aliensToGliese = 1000 - alienMedium;
        if (astrosToPyropus < 0) { astrosToPyropus = 0; }
        if (aliensToPyropus < 0) { aliensToPyropus = 0; }
        if (astrosToGliese < 0) { astrosToGliese = 0; }
        if (aliensToGliese < 0) { aliensToGliese = 0; }
        string[] messages = { "You have to save " + astrosToPyropus + " Astronauts and Kill " + aliensToPyropus + " Aliens in 'Planet - Saturien' to Unlock 'Planet - Pyropus'.", "You have to save " + astrosToGliese + " Astronauts and Kill " + aliensToGliese + " Aliens in 'Planet - Pyropus' to Unlock 'Planet - Gliese'.", "Congratulation! You have successfully unlocked all Planets, More planets will be available soon..." };

        // 321 is the value the purchase handler stores under this key when the bundle is bought;
        // any other value, including the default 0 for an unset key, falls through to the progress
        // checks.
        if (PlayerPrefs.GetInt("isPurchasedAdv") == 321)
        {
            Medium.interactable = true;
            lbPyropus.interactable = true;
            medPyro.color = new Color32(255, 255, 255, 255);       

            Hard.interactable = true;
            lbGliese.interactable = true;
            harGli.color = new Color32(255, 255, 255, 255);

            informations.text = messages[2];
            refPlanet.sprite = Resources.Load<Sprite>("Complexity/MainMenu_BGElement03_3");
            bottomImg.sprite = Resources.Load<Sprite>("Complexity/MainMenu_BottomSurface_Long02");
        }
        else
        {
            if (PlayerPrefs.GetInt("AstroTotal_Easy") >= 1500 && PlayerPrefs.GetInt("AlienTotal_Easy") >= 1500)
            {
                Medium.interactable = true;
                lbPyropus.interactable = true;
                medPyro.color = new Color32(255, 255, 255, 255);
                informations.text = messages[1];
                refPlanet.sprite = Resources.Load<Sprite>("Complexity/MainMenu_BGElement03_2");
                bottomImg.sprite = Resources.Load<Sprite>("Complexity/MainMenu_BottomSurface_Long01");
            }
            else
            {
                Medium.interactable = false;
                lbPyropus.interactable = false;
                medPyro.color = new Color32(70, 70, 70, 255);
                informations.text = messages[0];
                refPlanet.sprite = Resources.Load<Sprite>("Complexity/MainMenu_BGElement03");
                bottomImg.sprite = Resources.Load<Sprite>("Complexity/MainMenu_BottomSurface_Long");
            }

            // This check runs after the Medium block, so once Hard is unlocked its message and
            // sprites replace the ones just set for Medium.
            if (PlayerPrefs.GetInt("AstroTotal_Medium") >= 1000 && PlayerPrefs.GetInt("AlienTotal_Medium") >= 1000)
            {
                Hard.interactable = true;
                lbGliese.interactable = true;
                harGli.color = new Color32(255, 255, 255, 255);
                informations.text = messages[2];
                refPlanet.sprite = Resources.Load<Sprite>("Complexity/MainMenu_BGElement03_3");
                bottomImg.sprite = Resources.Load<Sprite>("Complexity/MainMenu_BottomSurface_Long02");
            }
            else
            {
                Hard.interactable = false;
                lbGliese.interactable = false;
                harGli.color = new Color32(70, 70, 70, 255);
            }

        }

        // A stored 0, which is also what an unset key returns, shows the placeholder word instead
        // of a score.
        if (PlayerPrefs.GetInt("HighScore_Easy") == 0)
        {
            hsSat.text = "SCORE";
        }
        else
        {
            hsSat.text = PlayerPrefs.GetInt("HighScore_Easy").ToString();
        }

        if (PlayerPrefs.GetInt("HighScore_Medium") == 0)
        {
            // This reads the interactable state set earlier in this same Update, so the LOCKED
            // label follows the unlock rules above, including the purchase flag.
            if (Medium.interactable)
            {
                hsPyr.text = "SCORE";
            }
            else
            {
                hsPyr.text = "LOCKED";
            }
        }
        else
        {
            hsPyr.text = PlayerPrefs.GetInt("HighScore_Medium").ToString();
        }

        if (PlayerPrefs.GetInt("HighScore_Hard") == 0)
        {
            if (Hard.interactable)
            {
                hsGli.text = "SCORE";
            }
            else
            {
                hsGli.text = "LOCKED";
            }
        }
        else
        {
            hsGli.text = PlayerPrefs.GetInt("HighScore_Hard").ToString();
        }

    }

    public void infoClick()
    {
        info.gameObject.SetActive(true);
    }

    public void infoOff()
    {
        info.gameObject.SetActive(false);
    }

    
}
