/*
 * On the first Player-tagged contact, moves the Respawn object, sets the Level HUD's ShowBossLives
 * and may start ShowBook; _enabled limits this to one run.
 */
using UnityEngine;
using System.Collections;

public class Checkpoint : MonoBehaviour 
{
    [SerializeField]
    private Show3DBook _triggerBook = null;

    bool _enabled = true;

    void Start()
    {
    }

	void Update ()
	{
	}
	
	void OnTriggerEnter(Collider other)
	{
        if (_enabled && other.tag == "Player")
        {
            GameObject respawn = GameObject.FindGameObjectWithTag("Respawn");
            // Two units ahead along the marker's forward axis from its collider's bounds center.
            respawn.transform.position = new Vector3(collider.bounds.center.x, collider.bounds.center.y, collider.bounds.center.z) + transform.forward * 2;
            respawn.transform.rotation = transform.rotation;

            GameObject go = GameObject.FindGameObjectWithTag("Level");
            go.GetComponent<HUD>().ShowBossLives = true;

            if (_triggerBook != null)
                StartCoroutine(ShowBook(_triggerBook));

            _enabled = false;
        }
	}

    IEnumerator ShowBook(Show3DBook book)
    {
        yield return new WaitForSeconds(1.5f);
        
        // Polls each second, so the book can open up to a second after unpausing.
        while (LevelController.IsPaused)
            yield return new WaitForSeconds(1f);

        book.Trigger();
    }
}
