/*
 * Drives the in-game HUD and ship controls. Dragging on this object's collider rotates SpaceShip,
 * and each frame the score is summed from the alien count in EdgeDestroy and astroCount in
 * SSController, both found on the ship. A score above the value saved under highScore is written
 * straight to PlayerPrefs and copied into the HUD and pause-menu labels. A trigger hit from a
 * named collider shows its name in the commander text. When the advanced bundle is active, the hit
 * also lights the matching direction in an eight-slot indicator panel. EdgeDestroy reads and
 * changes the trust bar and healthMeter fields.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class Handler : MonoBehaviour
{
    Vector3 mouseRef;
    Vector3 mouseOffset;
    Vector3 rotation;
    bool isRotating;
    public GameObject SpaceShip;
    public Text commander;
    public Text alienText_Current;
    public Text alienText_Total;

    public Text astroText_Current;
    public Text astroText_Total;

    public Text score_Current;
    public Text score_High;

    EdgeDestroy edge;
    SSController shipCon;

    public Image ssHealthMeter;
    public Image trustedLevel;
    public float healthMeter;

    public GameObject pausemenu;
    public float sensitivity = 0.1f;

    public string highScore;

    public Image CommReact;
    public GameObject indPanel;
    bool isPurchasedAdv;
    public bool advbotUnlock;

    void Start()
    {
        // Indicators switch on only when the stored purchase flag is 321 and this scene's
        // advbotUnlock is ticked; with the flag set but advbotUnlock off, isPurchasedAdv keeps its
        // default false.
        if (PlayerPrefs.GetInt("isPurchasedAdv") == 321)
        {
            if (advbotUnlock)
            {
                isPurchasedAdv = true;
            }
        }
        else
        {
            isPurchasedAdv = false;
        }
        
        shipCon = SpaceShip.GetComponent<SSController>();
        edge = SpaceShip.GetComponentInChildren<EdgeDestroy>();
        rotation = Vector3.zero;
        DateTime t = DateTime.Now;
        // Local clock hours 0–11 give the morning greeting, 12–15 the afternoon greeting, and
        // 16–23 the evening greeting.
        if (t.Hour >= 0 && t.Hour <= 11)
        {
            commander.text = "Good Morning Chief!";
        }
        else if (t.Hour >= 12 && t.Hour <= 15)
        {
            commander.text = "Good Afternoon Chief!";
        }
        else
        {
            commander.text = "Good Evening Chief!";
        }
        score_Current.text = "Current Score";
        score_High.text = "HS: " + PlayerPrefs.GetInt(highScore).ToString();
        // Passing true includes inactive children, so labels in a hidden pause menu are still
        // found and filled by name.
        Text[] scoresPausemenu = pausemenu.GetComponentsInChildren<Text>(true);
        foreach (Text s in scoresPausemenu)
        {
            if (s.name == "Txt_HG_Score")
            {
                s.text = PlayerPrefs.GetInt(highScore).ToString();
            }
            if (s.name == "Txt_ScoreText")
            {
                s.text = "Your Best Score :  ";
            }

        }
        CommReact.sprite = Resources.LoadAll<Sprite>("Commander")[0];
    }

    // Update is called once per frame
    void Update()
    {
        if (isRotating)
        {
            mouseOffset = (Input.mousePosition - mouseRef);
            // Horizontal and vertical drag are summed into one spin: a move of (10, 5) pixels at
            // sensitivity 0.1 turns the ship by -1.5 degrees about z. mouseRef is then reset, so
            // each frame uses only that frame's movement.
            rotation.z = -(mouseOffset.x + mouseOffset.y) * sensitivity;
            SpaceShip.transform.Rotate(rotation);
            mouseRef = Input.mousePosition;
        }

        int scoreValue = edge.alienCount + shipCon.astroCount;

        // Below 1 the label keeps the placeholder text set in Start.
        if (scoreValue >= 1)
        {
            score_Current.text = "CS: " + scoreValue.ToString();
        }

        if (scoreValue > PlayerPrefs.GetInt(highScore, 0))
        {
            PlayerPrefs.SetInt(highScore, scoreValue);
            score_High.text = "HS: " + scoreValue.ToString();
            Text[] scoresPausemenu = pausemenu.GetComponentsInChildren<Text>(true);
            foreach (Text s in scoresPausemenu)
            {
                if (s.name == "Txt_HG_Score")
                {
                    s.text = PlayerPrefs.GetInt(highScore).ToString();
                }
                if (s.name == "Txt_ScoreText")
                {
                    if (scoreValue < PlayerPrefs.GetInt(highScore))
                    {
                        s.text = "Your Best Score :  ";
                    }
                    else
                    {
                        s.text = "NEW High Score :  ";
                    }
                }

            }
        }
        // The drag collider is enabled only at normal time scale, so the ship cannot be rotated
        // while time is stopped or slowed.
        if (Time.timeScale == 1)
        {
            gameObject.GetComponent<BoxCollider2D>().enabled = true;
        }
        else
        {
            gameObject.GetComponent<BoxCollider2D>().enabled = false;
        }
    }

    void OnMouseDown()
    {
        isRotating = true;
        mouseRef = Input.mousePosition;
    }

    void OnMouseUp()
    {
        isRotating = false;
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        commander.text = col.name;
        if (isPurchasedAdv)
        {
            // The eight slots are the first eight Images found in indPanel and its children, in
            // hierarchy order, and are mapped by index to the directions in their names.
            Image northShi = indPanel.GetComponentsInChildren<Image>()[0];
            Image northEastShi = indPanel.GetComponentsInChildren<Image>()[1];
            Image eastShi = indPanel.GetComponentsInChildren<Image>()[2];
            Image southEastShi = indPanel.GetComponentsInChildren<Image>()[3];
            Image southShi = indPanel.GetComponentsInChildren<Image>()[4];
            Image southWestShi = indPanel.GetComponentsInChildren<Image>()[5];
            Image westShi = indPanel.GetComponentsInChildren<Image>()[6];
            Image northWestShi = indPanel.GetComponentsInChildren<Image>()[7];


            Color indAst = new Color32(134, 255, 12, 150);
            Color indBas = new Color32(255, 255, 255, 20);
            Color indEne = new Color32(255, 76, 76, 150);


            // Each astronaut check sets its slot either green or faint, so every hit first resets
            // all eight slots, leaving lit only the slot that matches this collider's name.
            if (col.name == "Astronaut From North")
            {
                northShi.color = indAst;
            }
            else
            {
                northShi.color = indBas;
            }

            if (col.name == "Astronaut From NorthEast")
            {
                northEastShi.color = indAst;
            }
            else
            {
                northEastShi.color = indBas;
            }

            if (col.name == "Astronaut From East")
            {
                eastShi.color = indAst;
            }
            else
            {
                eastShi.color = indBas;
            }

            if (col.name == "Astronaut From SouthEast")
            {
                southEastShi.color = indAst;
            }
            else
            {
                southEastShi.color = indBas;
            }

            if (col.name == "Astronaut From South")
            {
                southShi.color = indAst;
            }
            else
            {
                southShi.color = indBas;
            }

            if (col.name == "Astronaut From SouthWest")
            {
                southWestShi.color = indAst;
            }
            else
            {
                southWestShi.color = indBas;
            }

            if (col.name == "Astronaut From West")
            {
                westShi.color = indAst;
            }
            else
            {
                westShi.color = indBas;
            }

            if (col.name == "Astronaut From NorthWest")
            {
                northWestShi.color = indAst;
            }
            else
            {
                northWestShi.color = indBas;
            }


            // These checks run after the reset above, so an alien name turns only its own slot
            // red; any other collider name leaves all eight slots faint.
            if (col.name == "Alien From North")
            {
                northShi.color = indEne;
            }
            if (col.name == "Alien From NorthEast")
            {
                northEastShi.color = indEne;
            }
            if (col.name == "Alien From East")
            {
                eastShi.color = indEne;
            }
            if (col.name == "Alien From SouthEast")
            {
                southEastShi.color = indEne;
            }
            if (col.name == "Alien From South")
            {
                southShi.color = indEne;
            }
            if (col.name == "Alien From SouthWest")
            {
                southWestShi.color = indEne;
            }
            if (col.name == "Alien From West")
            {
                westShi.color = indEne;
            }
            if (col.name == "Alien From NorthWest")
            {
                northWestShi.color = indEne;
            }
        }

    }
}
