/*
 * Runs a four-page instruction panel. Start shows the panel with audio paused until the player
 * closes it once; after that, a saved InsControl value of 5 keeps it hidden on later loads.
 * ButtonToggle switches the page sprite and highlight by button name. The open and close calls
 * change the panel after a short coroutine delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Instructions : MonoBehaviour {

    public Image InsPanel;
    Sprite[] insImgs;
    public Image panel;
    public Button Play;

    public Image[] btnHighlight;
    Color32 selected;
    Color32 nonselected;

    void Start () {
        // Pages come from Resources in load order; ButtonToggle indexes pages 0–3, so at least
        // four sprites are needed, and btnHighlight also needs four entries.
        insImgs = Resources.LoadAll<Sprite>("Instructions");
        panel.sprite = insImgs[0];
        Play.gameObject.SetActive(false);
        selected = new Color32(255,255,255,255);
        nonselected = new Color32(70, 70, 70, 255);
        btnHighlight[0].color = selected;
        btnHighlight[1].color = nonselected;
        btnHighlight[2].color = nonselected;
        btnHighlight[3].color = nonselected;
        
        if (PlayerPrefs.GetInt("InsControl") == 5)
        {
            InsPanel.gameObject.SetActive(false);
        }
        else
        {
            InsPanel.gameObject.SetActive(true);
            AudioListener.pause = true;
        }
        
    }

    public void OpenInstruct()
    {
        StartCoroutine(Delay(true));
    }

    public void CloseInstruct()
    {
        StartCoroutine(Delay(false));
        PlayerPrefs.SetInt("InsControl", 5);
        // Audio stays paused when the MUSIC setting is nonzero and resumes when it is 0 or unset.
        AudioListener.pause = PlayerPrefs.GetInt("MUSIC") != 0;
    }

    public void ButtonToggle(Button btn)
    {
        if (btn.name == "Btn_One")
        {
            panel.sprite = insImgs[0];
            Play.gameObject.SetActive(false);
            btnHighlight[0].color = selected;
            btnHighlight[1].color = nonselected;
            btnHighlight[2].color = nonselected;
            btnHighlight[3].color = nonselected;
        }
        if (btn.name == "Btn_Two")
        {
            panel.sprite = insImgs[1];
            Play.gameObject.SetActive(false);
            btnHighlight[0].color = nonselected;
            btnHighlight[1].color = selected;
            btnHighlight[2].color = nonselected;
            btnHighlight[3].color = nonselected;
        }
        if (btn.name == "Btn_Three")
        {
            panel.sprite = insImgs[2];
            Play.gameObject.SetActive(false);
            btnHighlight[0].color = nonselected;
            btnHighlight[1].color = nonselected;
            btnHighlight[2].color = selected;
            btnHighlight[3].color = nonselected;
        }
        if (btn.name == "Btn_Four")
        {
            panel.sprite = insImgs[3];
            // The Play button appears only on the last page.
            Play.gameObject.SetActive(true);
            btnHighlight[0].color = nonselected;
            btnHighlight[1].color = nonselected;
            btnHighlight[2].color = nonselected;
            btnHighlight[3].color = selected;
        }
    }

   IEnumerator Delay(bool open)
    {
        // WaitForSeconds uses scaled time, so while Time.timeScale is 0 the panel does not change
        // until time runs again.
        yield return new WaitForSeconds(0.4f);
        if (open)
        {
            InsPanel.gameObject.SetActive(true);
        }
        if (!open)
        {
            InsPanel.gameObject.SetActive(false);
        }
    }

}
