/*
 * Spawns astronaut or alien prefabs at random on eight fixed points around the origin, then
 * launches them toward the centre. Start loads both prefabs and starts a countdown coroutine;
 * InvokeRepeating then calls SpawnObj at a fixed interval. Every frame, Update finds all objects
 * tagged Astros or Enims. Any object still standing exactly on a spawn point gets a name, a
 * velocity, a facing angle and an enabled collider. Objects spawned by SpawnObj match those points
 * only until they first move.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShooterBehav : MonoBehaviour
{

    /// <summary>
    /// Prefabs loaded by name in Start; SpawnObj picks one of the two for each spawn.
    /// </summary>
    GameObject astros;
    GameObject aliens;
    /// <summary>
    /// Refilled by a tag search each frame in Update.
    /// </summary>
    GameObject[] eachastro;
    GameObject[] eachalien;

    public float speed;
    /// <summary>
    /// Seconds between spawns, passed as the repeat rate to InvokeRepeating.
    /// </summary>
    public float spawnTime;
    /// <summary>
    /// zeroSpeed, sideSpeed and fullSpeed are the velocity components, set once in Start from
    /// speed: 0, 1.5 times and 2 times speed. With speed 2 that gives 0, 3 and 4.
    /// </summary>
    private float zeroSpeed;
    private float sideSpeed;
    private float fullSpeed;

    public GameObject countDown;

    public string astronautName;
    public string alienName;
    private void Start()
    {
        // Resources.Load returns null when no asset has that name, and "as GameObject" also gives
        // null for a non-GameObject asset; Instantiate in SpawnObj needs a real prefab.
        astros = Resources.Load(astronautName) as GameObject;
        aliens = Resources.Load(alienName) as GameObject;
        // Spawning waits for the 3 second countdown plus the 2 second InvokeRepeating delay, so
        // the first object appears after about 5 seconds of scaled time.
        StartCoroutine(waitTime(3));

        zeroSpeed = 0;
        sideSpeed = 1.5f * speed;
        // Diagonal points sit at (±6, ±8), and (1.5, 2) has the same 3:4 ratio, so every object
        // heads straight at the origin. With speed 2, NorthEast gets (-3, -4), 5 units a second,
        // and reaches the origin from 10 units away in 2 seconds.
        fullSpeed = 2 * speed;
    }

    private void Update()
    {
        // Only objects still on a spawn point are set up; once they move, they no longer match any
        // branch, so their velocity is set just once. Unity's Vector3 == allows tiny differences.
        eachastro = GameObject.FindGameObjectsWithTag("Astros");
        foreach (GameObject i in eachastro)
        {
            // Angle 0 faces upward (the South case moves up at 0), so 180 turns the sprite to face
            // its downward travel.
            if (i.transform.position == new Vector3(0, +8, 0))
            {
                i.name = "Astronaut From North";
                i.GetComponent<Rigidbody2D>().velocity = new Vector2(zeroSpeed, -fullSpeed);
                i.transform.localEulerAngles = new Vector3(0, 0, 180);

                // Each branch hides the renderer on the first child and turns the Collider2D on;
                // GetChild(0) needs the prefab to have at least one child.
                i.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = false;
                i.GetComponent<Collider2D>().enabled = true;
            }

            if (i.transform.position == new Vector3(+6, +8, 0))
            {
                i.name = "Astronaut From NorthEast";
                i.GetComponent<Rigidbody2D>().velocity = new Vector2(-sideSpeed, -fullSpeed);
                // 37 degrees is close to the angle of the 3:4 slope (about 36.87); -217 is the
                // same turn as 143, which faces down-left along (-3, -4).
                i.transform.localEulerAngles = new Vector3(0, 0, -217);

                i.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = false;
                i.GetComponent<Collider2D>().enabled = true;
            }

            if (i.transform.position == new Vector3(+6, 0, 0))
            {
                i.name = "Astronaut From East";
                // Side points move only horizontally; 90 and -90 turn the sprite to face left and
                // right.
                i.GetComponent<Rigidbody2D>().velocity = new Vector2(-fullSpeed, zeroSpeed);
                i.transform.localEulerAngles = new Vector3(0, 0, 90);

                i.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = false;
                i.GetComponent<Collider2D>().enabled = true;
            }

            if (i.transform.position == new Vector3(+6, -8, 0))
            {
                i.name = "Astronaut From SouthEast";
                i.GetComponent<Rigidbody2D>().velocity = new Vector2(-sideSpeed, fullSpeed);
                i.transform.localEulerAngles = new Vector3(0, 0, 37);

                i.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = false;
                i.GetComponent<Collider2D>().enabled = true;
            }

            if (i.transform.position == new Vector3(0, -8, 0))
            {
                i.name = "Astronaut From South";
                i.GetComponent<Rigidbody2D>().velocity = new Vector2(zeroSpeed, fullSpeed);
                i.transform.localEulerAngles = new Vector3(0, 0, 0);

                i.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = false;
                i.GetComponent<Collider2D>().enabled = true;
            }

            if (i.transform.position == new Vector3(-6, -8, 0))
            {
                i.name = "Astronaut From SouthWest";
                i.GetComponent<Rigidbody2D>().velocity = new Vector2(sideSpeed, fullSpeed);
                i.transform.localEulerAngles = new Vector3(0, 0, -37);

                i.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = false;
                i.GetComponent<Collider2D>().enabled = true;
            }

            if (i.transform.position == new Vector3(-6, 0, 0))
            {
                i.name = "Astronaut From West";
                i.GetComponent<Rigidbody2D>().velocity = new Vector2(fullSpeed, zeroSpeed);
                i.transform.localEulerAngles = new Vector3(0, 0, -90);

                i.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = false;
                i.GetComponent<Collider2D>().enabled = true;
            }

            if (i.transform.position == new Vector3(-6, +8, 0))
            {
                i.name = "Astronaut From NorthWest";
                i.GetComponent<Rigidbody2D>().velocity = new Vector2(sideSpeed, -fullSpeed);
                i.transform.localEulerAngles = new Vector3(0, 0, -143);

                i.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = false;
                i.GetComponent<Collider2D>().enabled = true;
            }
        }

        // Uses the same points, velocities and angles as the astronaut pass, but switches off the
        // Animator found on the object or its children instead of hiding a child renderer.
        eachalien = GameObject.FindGameObjectsWithTag("Enims");
        foreach (GameObject ie in eachalien)
        {
            if (ie.transform.position == new Vector3(0, 8, 0))
            {
                ie.name = "Alien From North";
                ie.GetComponent<Rigidbody2D>().velocity = new Vector2(zeroSpeed, -fullSpeed);
                ie.transform.localEulerAngles = new Vector3(0, 0, 180);
                ie.gameObject.GetComponentInChildren<Animator>().enabled = false;
                ie.gameObject.GetComponent<Collider2D>().enabled = true;
            }

            if (ie.transform.position == new Vector3(+6, +8, 0))
            {
                ie.name = "Alien From NorthEast";
                ie.GetComponent<Rigidbody2D>().velocity = new Vector2(-sideSpeed, -fullSpeed);
                ie.transform.localEulerAngles = new Vector3(0, 0, -217);
                ie.gameObject.GetComponentInChildren<Animator>().enabled = false;
                ie.gameObject.GetComponent<Collider2D>().enabled = true;
            }

            if (ie.transform.position == new Vector3(+6, 0, 0))
            {
                ie.name = "Alien From East";
                ie.GetComponent<Rigidbody2D>().velocity = new Vector2(-fullSpeed, zeroSpeed);
                ie.transform.localEulerAngles = new Vector3(0, 0, 90);
                ie.gameObject.GetComponentInChildren<Animator>().enabled = false;
                ie.gameObject.GetComponent<Collider2D>().enabled = true;
            }

            if (ie.transform.position == new Vector3(+6, -8, 0))
            {
                ie.name = "Alien From SouthEast";
                ie.GetComponent<Rigidbody2D>().velocity = new Vector2(-sideSpeed, fullSpeed);
                ie.transform.localEulerAngles = new Vector3(0, 0, 37);
                ie.gameObject.GetComponentInChildren<Animator>().enabled = false;
                ie.gameObject.GetComponent<Collider2D>().enabled = true;
            }

            if (ie.transform.position == new Vector3(0, -8, 0))
            {
                ie.name = "Alien From South";
                ie.GetComponent<Rigidbody2D>().velocity = new Vector2(zeroSpeed, fullSpeed);
                ie.transform.localEulerAngles = new Vector3(0, 0, 0);
                ie.gameObject.GetComponentInChildren<Animator>().enabled = false;
                ie.gameObject.GetComponent<Collider2D>().enabled = true;
            }

            if (ie.transform.position == new Vector3(-6, -8, 0))
            {
                ie.name = "Alien From SouthWest";
                ie.GetComponent<Rigidbody2D>().velocity = new Vector2(sideSpeed, fullSpeed);
                ie.transform.localEulerAngles = new Vector3(0, 0, -37);
                ie.gameObject.GetComponentInChildren<Animator>().enabled = false;
                ie.gameObject.GetComponent<Collider2D>().enabled = true;
            }

            if (ie.transform.position == new Vector3(-6, 0, 0))
            {
                ie.name = "Alien From West";
                ie.GetComponent<Rigidbody2D>().velocity = new Vector2(fullSpeed, zeroSpeed);
                ie.transform.localEulerAngles = new Vector3(0, 0, -90);
                ie.gameObject.GetComponentInChildren<Animator>().enabled = false;
                ie.gameObject.GetComponent<Collider2D>().enabled = true;
            }

            if (ie.transform.position == new Vector3(-6, +8, 0))
            {
                ie.name = "Alien From NorthWest";
                ie.GetComponent<Rigidbody2D>().velocity = new Vector2(sideSpeed, -fullSpeed);
                ie.transform.localEulerAngles = new Vector3(0, 0, -143);
                ie.gameObject.GetComponentInChildren<Animator>().enabled = false;
                ie.gameObject.GetComponent<Collider2D>().enabled = true;
            }
        }
    }

    private void SpawnObj()
    {
        // These eight points must match Update's position checks; an object spawned anywhere else
        // would never get a velocity.
        Vector2[] pos_a = { new Vector2(0, +8), 
                            new Vector2(+6, +8), 
                            new Vector2(+6, 0), 
                            new Vector2(+6, -8), 
                            new Vector2(0, -8), 
                            new Vector2(-6, -8), 
                            new Vector2(-6, 0), 
                            new Vector2(-6, +8) };

        // Index 0 is the astronaut and 1 the alien; Random.Range(0, 2) returns 0 or 1 with equal
        // chance.
        GameObject[] Obj_a = { astros, aliens };

        // The Vector2 becomes a Vector3 with z 0, which is what lets Update's Vector3 checks match
        // it.
        Instantiate(Obj_a[Random.Range(0, 2)], pos_a[Random.Range(0, 8)], Quaternion.identity);
    }
    
    /// <summary>
    /// Shows the countdown object at (0, -2.5) for timer seconds, then starts repeated spawning,
    /// hides the countdown and puts it back at the origin.
    /// </summary>
    IEnumerator waitTime(float timer)
    {
        countDown.gameObject.SetActive(true);
        countDown.GetComponent<Animator>().SetTrigger("Speed");
        countDown.transform.position = new Vector3(0, -2.5f, 0);
        // WaitForSeconds runs on scaled time, so a changed Time.timeScale stretches or shrinks
        // this wait.
        yield return new WaitForSeconds(timer);
        // The method is looked up by its name string, so renaming SpawnObj means it is no longer
        // found. The first call comes 2 seconds later, then one every spawnTime seconds.
        InvokeRepeating("SpawnObj", 2f, spawnTime);
        countDown.gameObject.SetActive(false);
        countDown.transform.position = Vector3.zero;
    }
}
