/*
 * A destructible wall that plays a random chop sound and switches to its damaged sprite on every
 * hit. Once its hit points reach zero, it clears its board tile and deactivates. Any collider
 * tagged "Projectile" that enters it is stopped and destroyed.
 */
using UnityEngine;

public class Wall : MonoBehaviour
{
    public int hp = 4;
    public Sprite dmgSprite;
    public AudioClip chopSound1;
    public AudioClip chopSound2;
    public Sprite[] sprites;
    private SpriteRenderer spriteRenderer;

    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    public void DamageWall(int loss)
    {
        SoundManager.instance.RandomizeSfx(chopSound1, chopSound2);
        spriteRenderer.sprite = dmgSprite;

        hp -= loss;
        if (hp <= 0)
        {
            // The (int) casts cut off the fractional part of the position to get the board tile to
            // clear.
            GameManager.instance.boardScript.RemoveBlock((int)this.transform.position.x, (int)this.transform.position.y);
            gameObject.SetActive(false);
        }
    }

    public void UpdateSprite()
    {
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Projectile")
        {
            other.GetComponent<Bullet>().isFlying = false;
            Destroy(other.gameObject);
        }
    }
}
