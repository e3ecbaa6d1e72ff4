/*
 * Moves a fire one tile per MoveFire call in a fixed direction and damages whatever it targets on
 * its new tile. It goes out after a hit, on any collider at its tile, on a nonzero board cell, or
 * when blocked, leaving the manager's fire list each time.
 */
using UnityEngine;


public class Fire : MovingObject
{
    public Vector3 moveDirection;
    public string targetTag;
    public float damage;
    private bool isDestroy;

    /// <summary>
    /// The direction is truncated per axis when moving, so (1, 0) steps one tile right per call and
    /// a fraction below 1 moves nothing on that axis.
    /// </summary>
    public void SetFire(string target, Vector3 m, float dmg)
    {
        targetTag = target;
        moveDirection = m;
        damage = dmg;
        transform.SetParent(GameObject.Find("Board").transform);
    }

    public void MoveFire()
    {
			AttemptMove ((int)moveDirection.x, (int)moveDirection.y);
    }

    /// <summary>
    /// Tiles match by exact float equality. Every enemy on the tile is hit, not just the first.
    /// </summary>
    protected override void OnFinishMoving()
    {
        bool h = false;

        if (targetTag == "Enemy")
        {
            for (int i = 0; i < GameManager.instance.enemies.Count; i++)
            {
                var e = GameManager.instance.enemies[i];

                if (e.transform.position.x == transform.position.x)
                {
                    if (e.transform.position.y == transform.position.y)
                    {
                        h = true;
                        e.OnHit(damage, DamageType.Fire);
                    }
                }
            }
        }

        if (targetTag == "Player")
        {
            Player p = FindObjectOfType<Player>();

            if (p.transform.position.x == transform.position.x)
            {
                if (p.transform.position.y == transform.position.y)
                {
                    h = true;
                    p.OnHit(damage, DamageType.Fire);
                }
            }
        }

        if (h || AttemptClickAny(Vector3.zero) != null || isDestroy || GameManager.instance.boardScript.GetMapa((int)transform.position.x, (int)transform.position.y) > 0)
        {
			GameManager.instance.RemoveFireFromList(this);
            Destroy(gameObject);

        }
    }

    /// <summary>
    /// A blocked fire goes out; OnDestroy takes it off the manager's list.
    /// </summary>
    protected override void OnCantMove(GameObject go)
    {
        Debug.Log("colisao");
        Destroy(gameObject);
    }

    private void OnDestroy()
    {
		// Also covers fires destroyed by OnCantMove or anywhere else.
		GameManager.instance.RemoveFireFromList (this);
    }
}
