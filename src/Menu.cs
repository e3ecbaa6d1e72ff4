/*
 * Runs the main menu. At start it scatters 100 animated stars and keeps a planet drifting left in
 * a loop. Each Load method starts ZoomChange, which moves this object toward the ship, hides the
 * canvas, zooms the camera in and then loads the named scene.
 */
using UnityEngine;
using System.Collections;

public class Menu : MonoBehaviour {

    public GameObject planet;
    public GameObject star;
    public GameObject loading;
	// Use this for initialization
	void Start () {
        for (int i = 0; i < 100; i++)
        {
            GameObject star1 = Instantiate(star, new Vector3(Random.Range(-100, 100) / 10f, Random.Range(-50, 50) / 10f), Quaternion.identity) as GameObject;
            // The int Range(-10, 10) gives -10 to 9, so scale runs from -0.5 to 0.45, and negative
            // values mirror the star.
            float scale = Random.Range(-10, 10) / 20f;
            star1.transform.localScale = new Vector3(scale, scale);
            star1.GetComponent<Animator>().speed = Random.Range(0.1f, 1);
        }

        GameObject.Find("ShipInit").transform.SetSiblingIndex(100);
        StartCoroutine(MoveWorld());
	}
	
	// Update is called once per frame
	void Update () {
	}

    public IEnumerator MoveWorld()
    {
        Vector3 end = GameObject.Find("End").transform.position;
        Debug.Log("entrou 22222222"  +  end  + " - " +  planet.transform.position);
		// Moves one unit left every 0.1 seconds, for 170 times the planet's x scale steps. It then
		// jumps back to Begin and the coroutine starts itself again, so the drift never ends.
		for(int i = 0; i < 170 * planet.transform.localScale.x;i++)
        {
            Vector3 pos = planet.transform.position;
            planet.transform.position = new Vector3(pos.x - 1, pos.y);
            yield return new WaitForSeconds(0.1f);
        }
        planet.transform.position = GameObject.Find("Begin").transform.position;
        StartCoroutine(MoveWorld());
    }

	
	public void DoNothing() {
	}

    public IEnumerator ZoomChange(string loadLevel)
    {
        
        StartCoroutine(MoveCR(GameObject.Find("ShipInit").transform.position - new Vector3(0,1)));
        GameObject.Find("Canvas").SetActive(false);
        // Fifty frames of 0.1 shrink the orthographic size by 5 in total before the scene loads.
        for (int i = 0; i < 50; i++)
        {
            Camera.main.orthographicSize -= 0.1f;
            yield return null;
        }
        loading.SetActive(true);
        
        Application.LoadLevel(loadLevel);
    }

	
	IEnumerator MoveCR(Vector3 movePosition)
    {
        float sqrRemainingDistance = (transform.position - movePosition).sqrMagnitude;
        // Stops once the squared distance is 10 or less, about 3.16 units short of the target,
        // moving at 10 units per second.
        while (sqrRemainingDistance > 10f)
        {
            transform.position = Vector3.MoveTowards(transform.position, movePosition, 10f * Time.deltaTime);
            sqrRemainingDistance = (transform.position - movePosition).sqrMagnitude;
            yield return null;
        }
    }

    public void Load()
    {
        // GetInt returns 0 for a missing key, so the first launch runs the tutorial and records
        // that it did.
        if (PlayerPrefs.GetInt("PlayedTutorial") == 0)
        {
            FindObjectOfType<SystemInfo>().isTutorial = true;
            PlayerPrefs.SetInt("PlayedTutorial",1);
        }
        else
        {
            FindObjectOfType<SystemInfo>().isTutorial = false;
        }
        StartCoroutine(ZoomChange("Play"));
    }

    public void LoadTutorial()
    {
        FindObjectOfType<SystemInfo>().isTutorial = true;
        StartCoroutine(ZoomChange("Play"));
    }
    
    public void LoadPedia()
    {
        StartCoroutine(ZoomChange("Item"));
    }

	public void LoadOptions()
	{
        StartCoroutine(ZoomChange("Options"));
	}
	
	public void LoadQuests()
	{
        StartCoroutine(ZoomChange("Quest"));
	}

    
}
