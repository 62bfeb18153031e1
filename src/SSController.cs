/*
 * Reacts to the ship's 2D trigger contacts. Objects tagged Enims are destroyed, lower the health
 * meter and show a scared commander line. Objects tagged Astros are destroyed, raise the current
 * count and add one to a total saved in PlayerPrefs. Start must run first: it caches the Handler
 * and UIHandler components and loads the Commander sprites that both branches use.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SSController : MonoBehaviour {

    public GameObject OtherGameObject;
    private Handler hnd;

    public int astroCount;

    public GameObject UIManager;

    private UIHandler manager;

    /// <summary>
    /// PlayerPrefs key for the saved astronaut total; UIHandler reads the same key for its totals
    /// panel.
    /// </summary>
    public string astrototalscore;
    Sprite[] commander;
    // Use this for initialization
    void Start()
    {
        hnd = OtherGameObject.GetComponent<Handler>();
        astroCount = 0;
        hnd.astroText_Current.text = "Current";
        hnd.astroText_Total.text = "Total";

        hnd.astroText_Total.text = PlayerPrefs.GetInt(astrototalscore).ToString();
        hnd.ssHealthMeter.fillAmount = 1;

        manager = UIManager.GetComponent<UIHandler>();
        manager.astrocurrent = "NIL";

        // The branches below pick indices 0 to 4 for Astros and 5 to 9 for Enims, so this folder
        // must hold at least ten sprites.
        commander = Resources.LoadAll<Sprite>("Commander");
    }

    void OnTriggerEnter2D(Collider2D Other)
    {

        string[] errorMessage = { "Oh, My God!", "Don't do it again!", "That's Too Bad", "This is Hopeless!", "That's Bad!",
                                "Scared!!!", "Attention, Please!", "Help!", "I don't like this!!" };
        string[] greetings = { "WoooW", "So relaxing!", "How Sweet!", "I Wonder",
                                "Let's Celebrate!", "Lovely", "Oooh, It's shiny!", "Ha Ha Ha Ha", "Amazing"};

        if (Other.gameObject.CompareTag("Enims"))
        {

            // Integer Random.Range excludes its upper bound, so 0 to 8 reaches every entry of the
            // nine-entry arrays.
            hnd.commander.text = errorMessage[UnityEngine.Random.Range(0, 9)];
            hnd.CommReact.sprite = commander[UnityEngine.Random.Range(5, 10)];

            Destroy(Other.gameObject);
            gameObject.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("AlienIn");
            gameObject.GetComponent<AudioSource>().Play();
            // Image clamps fillAmount to 0..1, so repeated hits stop at 0, which is the value
            // UIHandler checks to end the game.
            hnd.ssHealthMeter.fillAmount -= hnd.healthMeter;

            gameObject.GetComponentInChildren<Animator>().SetBool("isAlien", true);
            gameObject.GetComponentInChildren<Animator>().SetBool("isAstro", false);
        }
        if (Other.gameObject.CompareTag("Astros"))
        {
            hnd.commander.text = greetings[UnityEngine.Random.Range(0, 9)];
            hnd.CommReact.sprite = commander[UnityEngine.Random.Range(0, 5)];

            Destroy(Other.gameObject);
            astroCount += 1;
            hnd.astroText_Current.text = astroCount.ToString();
            manager.astrocurrent = astroCount.ToString();
            gameObject.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("AstroIn");
            gameObject.GetComponent<AudioSource>().Play();

            // Read, add one and write back, so each contact raises the saved total by exactly one;
            // 41 becomes 42, and the text shows 42.
            int astrocounttotal = PlayerPrefs.GetInt(astrototalscore) + 1;
            PlayerPrefs.SetInt(astrototalscore, astrocounttotal);
            hnd.astroText_Total.text = PlayerPrefs.GetInt(astrototalscore).ToString();

            gameObject.GetComponentInChildren<Animator>().SetBool("isAstro", true);
            gameObject.GetComponentInChildren<Animator>().SetBool("isAlien", false);
        }
    }


}
