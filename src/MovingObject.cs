using System.Collections;
using UnityEngine;

/// <summary>
/// MovingObject provides a framework for direction, movement, etc. on a 2D grid.
/// </summary>
public abstract class MovingObject : MonoBehaviour
{
    [HideInInspector]
    public LayerMask blockingLayer; // Layer on which collision will be checked.
    [HideInInspector]
    public LayerMask pickupLayer; // layer for raycastig items to pickup
    [HideInInspector]
    public Vector2 endHold; // Last tile the object moved on
    protected BoxCollider2D boxCollider; // The BoxCollider2D component attached to this object.
    private Rigidbody2D rb2D; // The Rigidbody2D component attached to this object.
    private float inverseMoveTime; // Used to make movement more efficient.
    public bool moving = false; // true if we are moving from one tile to the next

    [HideInInspector]
    private float moveTime = 0.15f;


    //Protected, virtual functions can be overridden by inheriting classes.
    protected virtual void Start()
    {
        boxCollider = GetComponent<BoxCollider2D>();
        inverseMoveTime = 1f / moveTime;
        endHold = transform.position;
        pickupLayer.value = 8;
    }


    //Move returns true if it is able to move and false if not. 
    //Move takes parameters for x direction, y direction and a RaycastHit2D to check collision.
    protected bool Move(int xDir, int yDir, out RaycastHit2D hit)
    {
        //Store start position to move from, based on objects current transform position.
        Vector2 start = transform.position;

        // Calculate end position based on the direction parameters passed in when calling Move.
        Vector2 end = start + new Vector2(xDir, yDir);

        //Disable the boxCollider so that linecast doesn't hit this object's own collider.
        GetComponent<BoxCollider2D>().enabled = false;

        //Cast a line from start point to end point checking collision on blockingLayer.
        hit = Physics2D.Linecast(start, end, blockingLayer);

        //Re-enable boxCollider after linecast
        GetComponent<BoxCollider2D>().enabled = true;

        //no gameobject at end
        if (hit.transform == null ||

            ((GetType() == typeof(Player))
            && GetComponent<Player>().HasMiscItem(MiscItems.Astral)
            && hit.transform.gameObject.GetComponent<Wall>() != null))
        {
            //set last move
            endHold = end;

            //Start a sliiiiide
            StartCoroutine(SmoothMovement(end));

            // Enemy sprites face the opposite way from the player's, so the yaw for a given
            // direction is flipped for Enemy: moving right gives 180 for an enemy and 0 for the
            // player.
            if (xDir > 0)
                transform.eulerAngles = new Vector3(0, (GetType() == typeof(Enemy)) ? 180 : 0, 0);
            if (xDir < 0)
                transform.eulerAngles = new Vector3(0, (GetType() == typeof(Enemy)) ? 0 : 180, 0);

            // Enemies register the destination tile and disable their collider before the slide,
            // so later linecasts in the same turn do not hit them mid-move.
            if (GetType() == typeof(Enemy))
            {
                GameManager.instance.AddMoveBloc(end); //save move to calculate stairs later on
                boxCollider.enabled = false;
            }

            // Every successful Move by a Player or Enemy increments movingEnemies; OnFinishMoving
            // decrements it when SmoothMovement ends, so the count stays balanced only if each
            // slide runs to completion.
            if (GetType() == typeof(Enemy) || GetType() == typeof(Player))
            {
                GameManager.instance.movingEnemies++;
            }

            //The object was able to move
            return true;
        }

        //We could not move
        return false;
    }

    /// <summary>
    /// Same linecast as Move without moving or turning; any hit blocks, with no Astral wall
    /// exception.
    /// </summary>
    protected bool CanMove(int x, int y, out RaycastHit2D hit)
    {
        //Store start position to move from, based on objects current transform position.
        Vector2 start = transform.position;

        // Calculate end position based on the direction parameters passed in when calling Move.
        Vector2 end = start + new Vector2(x, y);

        //Disable the boxCollider so that linecast doesn't hit this object's own collider.
        boxCollider.enabled = false;

        //Cast a line from start point to end point checking collision on blockingLayer.
        hit = Physics2D.Linecast(start, end, blockingLayer);

        //Re-enable boxCollider after linecast
        boxCollider.enabled = true;

        //no gameobject at end
        if (hit.transform == null)
        {
            //The object was able to move
            return true;
        }

        //We could not move
        return false;
    }

    //AttemptTeleport returns true if the target tile is free and false if not.
    //It takes the x and y offset of the target tile.
    protected virtual bool AttemptTeleport(int x, int y)
    {

        RaycastHit2D hit = new RaycastHit2D();

        //Store start position to move from, based on objects current transform position.
        Vector2 start = transform.position;

        // Calculate end position based on the direction parameters passed in when calling Move.
        Vector2 end = start + new Vector2(x, y);

        //Disable the boxCollider so that linecast doesn't hit this object's own collider.
        boxCollider.enabled = false;

        //Cast a line from start point to end point checking collision on blockingLayer (the end point).
        hit = Physics2D.Linecast(end, end, blockingLayer);


        //Re-enable boxCollider after linecast
        boxCollider.enabled = true;

        //no gameobject at end
        if (hit.transform == null)
        {
            //The object was able to move
            return true;
        }

        //We could not move
        return false;
    }

    //for teleport
    public virtual void Teleport(int x, int y)
    {
        //Check if able to move
        if (AttemptTeleport(x, y))
        {
            StartCoroutine(FadeOutCR(x, y));
            // endHold is set as soon as the fade starts, although the transform only jumps after
            // the half-second fade-out.
            endHold = new Vector3(x + transform.position.x, y + transform.position.y);
        }
    }


    /// <summary>
    /// Fades alpha 1 to 0 over 0.5 s, jumps by (x, y), then fades back in over 0.5 s, so a teleport
    /// takes about one second in all.
    /// </summary>
    protected virtual IEnumerator FadeOutCR(int x, int y)
    {
        float duration = .5f;
        float currentTime = 0;
        Color color = GetComponent<SpriteRenderer>().color;

        while (currentTime < duration)
        {
            float alpha = Mathf.Lerp(1, 0, currentTime / duration);
            GetComponent<SpriteRenderer>().color = new Color(color.r, color.g, color.b, alpha);

            currentTime += Time.deltaTime;
            yield return null;
        }

        transform.position = transform.position + new Vector3(x, y);

        currentTime = 0;

        // For a Player, OutsideFinishMoving runs right after the jump and before the fade-in, so
        // play can continue while the sprite is still fading back.
        if (GetType() == typeof(Player))
            FindObjectOfType<Player>().OutsideFinishMoving();

        while (currentTime < duration)
        {
            float alpha = Mathf.Lerp(0, 1, currentTime / duration);
            GetComponent<SpriteRenderer>().color = new Color(color.r, color.g, color.b, alpha);

            currentTime += Time.deltaTime;

            yield return null;
        }
    }

    /// <summary>
    /// Probes only the tile at offset (x, y), not the path to it, and returns the object only if it
    /// has a component of type T.
    /// </summary>
    protected virtual GameObject AttemptClick<T>(int x, int y)
    {
        RaycastHit2D hit = new RaycastHit2D();

        //Store start position to move from, based on objects current transform position.
        Vector2 start = transform.position;

        // Calculate end position based on the direction parameters passed in when calling Move.
        Vector2 end = start + new Vector2(x, y);

        //Disable the boxCollider so that linecast doesn't hit this object's own collider.
        boxCollider.enabled = false;

        //Cast a line from start point to end point checking collision on blockingLayer (the end point).
        hit = Physics2D.Linecast(end, end, blockingLayer);


        //Re-enable boxCollider after linecast
        boxCollider.enabled = true;

        //no gameobject at end
        if (hit.transform != null)
        {
            if (hit.transform.GetComponent<T>() != null)
                return hit.transform.gameObject;
        }

        //Nothing of type T there
        return null;
    }

    /// <summary>
    /// boxCollider is only assigned in Start, so this falls back to GetComponent when it is called
    /// before Start has run.
    /// </summary>
    public virtual GameObject AttemptClickAny(Vector3 pos)
    {
        RaycastHit2D hit = new RaycastHit2D();

        //Store start position to move from, based on objects current transform position.
        Vector2 start = transform.position;

        // Calculate end position based on the direction parameters passed in when calling Move.
        Vector2 end = start + new Vector2(pos.x, pos.y);

        //Disable the boxCollider so that linecast doesn't hit this object's own collider.
        if (boxCollider != null)
            boxCollider.enabled = false;
        else
            GetComponent<BoxCollider2D>().enabled = false;

        //Cast a line on the end point checking collision on blockingLayer
        hit = Physics2D.Linecast(end, end, blockingLayer);


        //Re-enable boxCollider after linecast
        if (boxCollider != null)
            boxCollider.enabled = true;
        else
            GetComponent<BoxCollider2D>().enabled = true;

        //something at end
        if (hit.transform != null)
        {
            return hit.transform.gameObject;
        }

        //Nothing there
        return null;
    }

    //The AttemptMove function takes the x and y direction the unit is attempting to move in.
    //If the unit is blocked, OnCantMove is called with the blocking object.
    protected virtual void AttemptMove(int xDir, int yDir)
    {

        // Move runs first, so a free tile starts the slide here; OnCantMove is reached only when
        // the linecast hit something and movement was refused.
        RaycastHit2D hit;

        //run Move and store whether it was successful.
        bool canMove = Move(xDir, yDir, out hit);

        // Check if a gameobject would be found in there
        if (hit.transform == null)
            return;

        GameObject hitComp = hit.transform.gameObject;

        // Check if we couldn't move
        // Check if the object we are blocked by exists (enemy for player or vice versa)
        if (!canMove && hitComp != null)
            OnCantMove(hitComp);
    }

    /// <summary>
    /// A zero offset makes the linecast probe this object's own tile with its collider disabled, so
    /// whatever else sits there on blockingLayer is destroyed.
    /// </summary>
    public void DestroyAnyTouching()
    {
        GameObject hitComp = AttemptClickAny(Vector3.zero);

        if (hitComp != null)
        {

            Destroy(hitComp); // destroy whatever is on this item therefore collecting it.
        }
    }

    /// <summary>
    /// The damage value is shown as floating text tinted by damage type; Physical and any unlisted
    /// type stay white.
    /// </summary>
    public virtual void OnHit(float dmg, DamageType d = DamageType.Physical)
    {
        Color color = Color.white;

        if (d == DamageType.Magic)
            color = new Color32(255, 0, 255, 255);
        if (d == DamageType.Poison)
            color = Color.green;
        if (d == DamageType.Fire)
            color = new Color32(255, 100, 100, 255);

        GameManager.instance.FloatingText(dmg + "", color, transform.position);
    }

    //Co-routine for moving units from one space to next, takes a parameter end to specify where to move to.
    protected IEnumerator SmoothMovement(Vector3 end)
    {
        // moving stays true until the coroutine reaches OnFinishMoving; input is blocked for the
        // whole slide.
        moving = true; // no input allowed

        //Calculate the remaining distance to move based on the square magnitude of the difference between current position and end parameter. 
        //Square magnitude is used instead of magnitude because it's computationally cheaper.
        float sqrRemainingDistance = (transform.position - end).sqrMagnitude;

        //While that distance is greater than a very small amount (Epsilon, almost zero):
        while (sqrRemainingDistance > float.Epsilon)
        {
            //Find a new position proportionally closer to the end, based on the moveTime
            Vector3 newPostion = Vector3.MoveTowards(transform.position, end, inverseMoveTime * Time.deltaTime);

            //Move the transform to the calculated position.
            transform.position = newPostion;

            //Recalculate the remaining distance after moving.
            sqrRemainingDistance = (transform.position - end).sqrMagnitude;

            //Return and loop until sqrRemainingDistance is close enough to zero to end the function
            yield return null;
        }

        OnFinishMoving();

        yield return null;
    }


    protected virtual void OnFinishMoving()
    {
        moving = false; // can get back to input

        GameManager.instance.movingEnemies--;
    }

    /// <summary>
    /// Called with the object that blocked the linecast when a move is refused.
    /// </summary>
    protected abstract void OnCantMove(GameObject go);
}
