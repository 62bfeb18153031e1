/*
 * Counts aliens that hit the ship's edge and penalises astronaut hits, reporting both to the
 * Handler found on otherGameObject. Start must run first, to cache Handler and UIHandler and load
 * the Commander sprites. Each alien hit raises the session count and the PlayerPrefs total under
 * alientotalscore. Each astronaut hit lowers the Handler's trust bar by its healthMeter.
 */
using UnityEngine;
using UnityEngine.UI;

public class EdgeDestroy : MonoBehaviour {

    public GameObject otherGameObject;
    Handler hnd;
    public int alienCount;
    public GameObject UIManager;
    UIHandler manager;
    public string alientotalscore;
    Sprite[] commander;

	void Start () {
        hnd = otherGameObject.GetComponent<Handler>();
        alienCount = 0;
        hnd.alienText_Current.text = "Current";
        hnd.alienText_Total.text = "Total";
        hnd.alienText_Total.text = PlayerPrefs.GetInt(alientotalscore).ToString();
        hnd.trustedLevel.fillAmount = 1;
        manager = UIManager.GetComponent<UIHandler>();
        manager.aliencurrent = "NIL";
        // Sprites 0–4 are used for alien kills and 5–9 for astronaut losses, so the Commander
        // folder must hold at least ten.
        commander = Resources.LoadAll<Sprite>("Commander");
	}
	
    void OnCollisionEnter2D(Collision2D col)
    {
        string[] messagedead = { "Oh, No!", "Damn!", "That's Too Bad", "I'm crying!", "Really?", "Grrrr!", "No! No! No! No!", "Oops", "Attention, Please!", "Come On!", "I'm Angry"};
        string[] messagekilled = {"Good Job!", "I am so Evil", "That was close", "I Wonder", "Go Away!!!", "Well done, Chief!", "Oooh, It's shiny!", "Keep it up, Chief!", "Amazing" };
        if (col.gameObject.CompareTag("Enims"))
        {
            alienCount += 1;
            hnd.alienText_Current.text = alienCount.ToString();
            manager.aliencurrent = alienCount.ToString();
            // Random.Range with ints excludes the maximum, so (0, 9) can pick any of the nine
            // messages.
            hnd.commander.text = messagekilled[Random.Range(0, 9)];
            hnd.CommReact.sprite = commander[Random.Range(0, 5)];
            int aliencounttotal = PlayerPrefs.GetInt(alientotalscore) + 1;
            PlayerPrefs.SetInt(alientotalscore, aliencounttotal);
            hnd.alienText_Total.text = PlayerPrefs.GetInt(alientotalscore).ToString();
            // Disabling the collider stops the same alien from scoring again during the 1.3 second
            // delay before it is destroyed.
            col.gameObject.GetComponent<Collider2D>().enabled = false;
            col.gameObject.GetComponentInChildren<Animator>().enabled = true;
            col.gameObject.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("AlienExplotion");
            col.gameObject.GetComponent<AudioSource>().Play();
            Destroy(col.gameObject,1.3f);
        }
        if (col.gameObject.CompareTag("Astros"))
        {
            hnd.commander.text = messagedead[Random.Range(0, 11)];
            hnd.CommReact.sprite = commander[Random.Range(5, 10)];
            col.gameObject.GetComponent<Collider2D>().enabled = false;
            var spriteRend = col.transform.GetChild(0).GetComponent<SpriteRenderer>();
            // This swaps in the sprite from the first child's renderer for the object's remaining
            // 0.7 seconds.
            col.gameObject.GetComponent<SpriteRenderer>().sprite = spriteRend.sprite;
            col.gameObject.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("AstroDie");
            col.gameObject.GetComponent<AudioSource>().Play();
            Destroy(col.gameObject, 0.7f);
            hnd.trustedLevel.fillAmount -= hnd.healthMeter;
        }
    }


}
