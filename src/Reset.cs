/*
 * Sets Time.timeScale back to 1 when this object starts, resuming normal speed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Reset : MonoBehaviour {
    private void Start()
    {
        Time.timeScale = 1f;
    }
}
