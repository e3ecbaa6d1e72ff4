/*
 * Animates a UI Image across the canvas toward a screen point or another object, optionally fading
 * it, then runs a stored callback and either pulses the target's scale or destroys itself. Each
 * public Move method sets the sprite, color, start and end, reparents the image under the object
 * tagged Canvas and starts MoveCR; the fade variants also start a fade coroutine that runs
 * alongside it. MoveCR reads the shared fields acao/valor, acaoGO/valorGO, target and isAnimate
 * only once the movement loop has ended.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;

public class FloatingImage : MonoBehaviour {
	private float moveSpeed;
	public Vector3 movePosition;
	public GameObject target;

	/// <summary>
	/// When set, MoveCR calls this with valor once the image arrives.
	/// </summary>
	public Action<float> acao = null;
	private float valor;

	public Action<GameObject> acaoGO = null;
	private GameObject valorGO;
	/// <summary>
	/// Only MoveToGameObjectWorld sets this; when true, MoveCR destroys the image instead of
	/// pulsing the target.
	/// </summary>
	private bool isAnimate = false;

	void Start () {
		
	}

	// Update is called once per frame
	void Update () {

	}

	public void MoveToFadeIn(Sprite s, float scale, Color c, Vector3 start, Vector3 end, Action<float> action){
		GetComponent<Image>().sprite = s;
		GetComponent<Image>().color = c;
		acao = action;
		transform.localScale = new Vector3(scale, scale);

		movePosition = end;
		transform.position = start;
		transform.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
		// Fade moves run at 300 units per second, while the object-targeted moves run at 2000.
		moveSpeed = 300;

		StartCoroutine(MoveCR());
		StartCoroutine(FadeInCR());
	}

	public void MoveToFadeOut(Sprite s, float scale, Color c, Vector3 start, Vector3 end){
		GetComponent<Image>().sprite = s;
		GetComponent<Image>().color = c;
		transform.localScale = new Vector3(scale, scale);

		movePosition = end;
		transform.position = start;
		transform.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
		moveSpeed = 300;

		StartCoroutine(MoveCR());
		StartCoroutine(FadeOutCR());
	}

	public void MoveTo(Sprite s, Vector3 start, GameObject end){
		GetComponent<Image>().sprite = s;

		target = end;

		// Only the start is converted to screen space here, so end must already sit in canvas
		// space; MoveToGameObjectWorld converts both points instead.
		movePosition = end.transform.position;
		transform.position = Camera.main.WorldToScreenPoint(start);
		transform.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);

		moveSpeed = 2000;
		StartCoroutine(MoveCR());
	}

	public void MoveToColored(Sprite s, Color color, Vector3 start, GameObject end, Action<float> a, float v){
		MoveTo(s, start, end);
		// The callback is assigned after MoveTo has started MoveCR. MoveCR reads it only after its
		// loop finishes, which takes at least one frame unless the start is already within the
		// stop radius.
		acao = a;
		valor = v;
		GetComponent<Image>().color = color;
	}

	public void MoveToGameObject(Sprite s, Color color, Vector3 start, GameObject end, Action<GameObject> a, GameObject v){
		MoveTo(s, start, end);
		acaoGO = a;
		valorGO = v;
		GetComponent<Image>().color = color;
	}

	public void MoveToGameObjectWorld(Sprite s, Color color, Vector3 start, GameObject end, Action<GameObject> a, GameObject v){
		GetComponent<Image>().sprite = s;

		target = end;

		movePosition = Camera.main.WorldToScreenPoint(end.transform.position);
		transform.position = Camera.main.WorldToScreenPoint(start);
		transform.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);

		moveSpeed = 2000;
		StartCoroutine(MoveCR());
		acaoGO = a;
		valorGO = v;
		GetComponent<Image>().color = color;
		isAnimate = true;
	}

	public void MoveToColoredNoAction(Sprite s, Color color, Vector3 start, GameObject end){
		MoveTo(s, start, end);
		GetComponent<Image>().color = color;
	}

	/// <summary>
	/// Alpha stays a little above 0 at the end, because the loop exits before currentTime/duration
	/// reaches 1. This coroutine does not destroy the object; MoveCR does.
	/// </summary>
	IEnumerator FadeOutCR(){
		float duration = 0.5f;
		float currentTime = 0f;
		var color = GetComponent<Image>().color;

		while (currentTime < duration){
			var alpha = Mathf.Lerp(1f, 0f, currentTime / duration);
			GetComponent<Image>().color = new Color(color.r, color.g, color.b, alpha);
			currentTime += Time.deltaTime;
			yield return null;
		}
	}

	IEnumerator FadeInCR(){
		float duration = 0.5f;
		float currentTime = 0f;
		var color = GetComponent<Image>().color;

		while (currentTime < duration){
			var alpha = Mathf.Lerp(0f, 1f, currentTime / duration);
			GetComponent<Image>().color = new Color(color.r, color.g, color.b, alpha);
			currentTime += Time.deltaTime;
			yield return null;
		}
	}

	IEnumerator MoveCR(){
		float sqrRemainingDistance = (transform.position - movePosition).sqrMagnitude;
		// A squared distance of 10 stops the move within about 3.16 units of the goal, so exact
		// arrival is not needed.
		while (sqrRemainingDistance > 10) {
			transform.position = Vector3.MoveTowards (transform.position, movePosition, moveSpeed * Time.deltaTime);
			sqrRemainingDistance = (transform.position - movePosition).sqrMagnitude;
			yield return null;
		}

		if (acao != null)
			acao(valor);

		if (acaoGO != null)
			acaoGO(valorGO);

		// With a target, SizeCR pulses it and destroys this image afterwards; otherwise the image
		// is destroyed now, and the line below still runs because Destroy takes effect at the end
		// of the frame.
		if (target != null && !isAnimate){
			StartCoroutine(SizeCR(target));
		}
		else{
			Destroy (gameObject);	
		}

		// Makes the image invisible while SizeCR is still pulsing the target.
		GetComponent<Image>().color = new Color(0, 0, 0, 0);
	}

	protected IEnumerator SizeCR(GameObject t)
	{
		// Targets tagged HealthHeart use base scale 4 and all others use 1. Each of the 10 grow
		// frames moves at most 10*deltaTime toward three times the base, which is about 1.7 units
		// in total at 60 fps. The final line then snaps the scale back to the exact base.
		var scale = t.tag == "HealthHeart" ? new Vector3(4, 4) : new Vector3(1, 1);
		for (int i = 0; i < 10; i++)
		{
			Vector3 newSize = Vector3.MoveTowards(t.transform.localScale, scale * 3, 10 * Time.deltaTime);
			t.transform.localScale = newSize;
			yield return null;
		}
		yield return new WaitForSeconds(0.01f);
		for (int i = 0; i < 10; i++)
		{
			Vector3 newSize = Vector3.MoveTowards(t.transform.localScale, scale, 10 * Time.deltaTime);
			t.transform.localScale = newSize;
			yield return null;
		}
		t.transform.localScale = scale;
		Destroy (gameObject);
	}
}
