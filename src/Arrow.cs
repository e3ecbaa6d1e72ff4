/*
 * A sprite arrow that sits on the player and turns to point at an exit transform. It hides itself
 * at start. While enabled, it follows the player every frame. Hiding and showing only change the
 * sprite's alpha, so the arrow keeps its color.
 */
using UnityEngine;
using UnityEngine.UI;

public class Arrow : MonoBehaviour
{
    public Transform exit;
    public Transform player;
    public bool enabledItem;
    
    // Start is called before the first frame update
    void Start()
    {
        // Start caches the player's transform once and begins with the arrow hidden.
        player = FindObjectOfType<Player>().transform;
        DisableArrow();
    }

    // Update is called once per frame
    void Update()
    {
        if (enabledItem)
        {
            OnMove();
        }
    }

    public void OnMove()
    {
        transform.position = player.position;
        // Using Vector3.forward as the forward axis and the direction to the exit as the up vector
        // makes the sprite's local up axis point at the exit. The exit must be set before
        // EnableArrow is called.
        transform.rotation = Quaternion.LookRotation(Vector3.forward, exit.position - transform.position);
    }
    public void EnableArrow()
    {
        Color color = GetComponent<SpriteRenderer>().color;
        GetComponent<SpriteRenderer>().color = new Color(color.r, color.g, color.b, 1);
        enabledItem = true;
    }
    public void DisableArrow()
    {
        Color color = GetComponent<SpriteRenderer>().color;
        GetComponent<SpriteRenderer>().color = new Color(color.r, color.g, color.b, 0);
        enabledItem = false;
    }

    public void SetExit(Transform exit)
    {
        this.exit = exit;
    }
}
