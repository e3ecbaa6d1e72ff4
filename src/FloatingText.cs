/*
 * Shows floating text for a world position. SetText reparents the object under the Canvas-tagged
 * object, places it at the camera's screen point and starts three coroutines by name. FadeOutCR
 * fades the alpha over cont seconds and then destroys the object, which also ends MoveCR and
 * SizeCR. MoveCR drifts the text by a random vertical offset at 100 units per second. SizeCR grows
 * the text toward 2x for 15 frames, then shrinks it toward 1x for 15 more.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class FloatingText : MonoBehaviour {
	private int duration;
	private string text;
	public float cont;

	void Start () {
	
	}

	// Update is called once per frame
	void Update () {
	
	}

	public void SetText(string text, Color color, Vector3 pos){
		transform.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
		GetComponent<Text>().text = text;
		GetComponent<Text>().color = color;
		transform.position = Camera.main.WorldToScreenPoint(pos);
		// Must be set before the coroutines start, because FadeOutCR reads it as its duration on
		// its first run.
		cont = 1f;
		StartCoroutine("FadeOutCR");
		StartCoroutine("MoveCR");
		StartCoroutine("SizeCR");
	}

	public void SetTextShake(string text, Color color, Vector3 pos){
		SetText(text, color, pos);
	}

	IEnumerator ShakeCR(){
		var duration = cont;
		float currentTime = 0f;
		while (currentTime < duration){
			transform.eulerAngles = new Vector3(0, Random.Range(0, 100));
			currentTime += Time.deltaTime;
			yield return null;
		}
	}


	IEnumerator FadeOutCR(){
		var duration = cont;
		float currentTime = 0f;
		var color = GetComponent<Text>().color;

		while (currentTime < duration){
			var alpha = Mathf.Lerp(1f, 0f, currentTime / duration);
			GetComponent<Text>().color = new Color(color.r, color.g, color.b, alpha);
			currentTime += Time.deltaTime;
			yield return null;
		}

		Destroy(gameObject);
	}

	IEnumerator MoveCR(){
		// Subtracting a negative y offset places the goal above the start.
		Vector3 movePosition = transform.position - new Vector3(0, Random.Range(-80, -120));
		float sqrRemainingDistance = (transform.position - movePosition).sqrMagnitude;
		while (sqrRemainingDistance > float.Epsilon) {
			transform.position = Vector3.MoveTowards (transform.position, movePosition, 100 * Time.deltaTime);
			sqrRemainingDistance = (transform.position - movePosition).sqrMagnitude;
			yield return null;
		}
	}
	protected IEnumerator SizeCR()
	{
		// This local frame counter hides the field cont; it counts exactly 15 grow frames and then
		// 15 shrink frames.
		var cont = 0;
		while(cont < 15)
		{
			cont++;
			Vector3 newSize = Vector3.MoveTowards(transform.localScale, new Vector3(2, 2, 0), 15 * Time.deltaTime);
			transform.localScale = newSize;
			yield return null;
		}
		while(cont < 30)
		{
			cont++;
			Vector3 newSize = Vector3.MoveTowards(transform.localScale, new Vector3(1, 1, 0), 5 * Time.deltaTime);
			transform.localScale = newSize;
			yield return null;
		}
	}
}
