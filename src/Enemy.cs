/*
 * Runs one grid enemy's turn-based behaviour. Each MoveEnemy call ticks its status effects and
 * counts down a wait counter, then does one of four things: steps in a fixed line, steps at random
 * while confused, fires a projectile along a row or column, or follows a Pathfinder path toward
 * its target. Start registers the enemy with GameManager, may roll it into an elite variant, and
 * creates a screen-space text that shows the counter and anchors the health bar. Damage from
 * OnHit, OnHitByEnemy, trigger contacts and shadow collisions ends in CheckIfDead, which drops
 * loot, releases stuck arrows, and removes the enemy from the manager's list before destroying it.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Enemy : MovingObject
{
    /// <summary>
    /// Full length of the wait countdown, set in Start from moveSpeedBase, one less for a Fast
    /// elite.
    /// </summary>
    private int movementSpeed;
    /// <summary>
    /// Turns left to wait before acting. MoveEnemy decrements it and returns while it is above
    /// zero, so it is 0 on an acting turn.
    /// </summary>
    [HideInInspector]
    public int movementSpeedA;
    /// <summary>
    /// Used only by WaitMoveMove. After each wait the enemy acts movementTurns + 1 times in a row,
    /// and the last of those acts restarts the wait.
    /// </summary>
    public int movementTurns;
    [HideInInspector]
    public int movementTurnsA;
    /// <summary>
    /// Line direction: 0 left, 1 right, 2 down, 3 up. Flipping the low bit reverses it within each
    /// pair.
    /// </summary>
    private int moveDirection;
    [HideInInspector]
    public EliteType type;
    /// <summary>
    /// Path from Pathfinder, read and consumed from its last element.
    /// </summary>
    public List<Int2> moveList;
    /// <summary>
    /// Set when a flying projectile sticks in this enemy. It keeps the HUD visible and makes
    /// CheckIfDead release the child arrows.
    /// </summary>
    public bool hasArrow;
    public MovePattern movementPattern;
    public AttackType attack;
    public int attackRange;
    public int moveSpeedBase;
    public float hpBase;
    [HideInInspector]
    public AudioClip enemyAttack1;
    [HideInInspector]
    public AudioClip enemyAttack2;

    /// <summary>
    /// Cleared by SetNormalEnemy; read only once, in Start.
    /// </summary>
    private bool isGenerateElite = true;
    private float hpMax;
    private float hp;
    private Animator animator;
    /// <summary>
    /// The player from Start on, or for a follower the nearest other enemy, falling back to this
    /// enemy's own transform when there is none.
    /// </summary>
    private Transform target;
    private bool skipMove;
    private bool isFollower;
    /// <summary>
    /// The four status counters below hold turns remaining, and MoveEnemy ticks them.
    /// </summary>
    private int stun;
    private int poison;
    private int corrosion;
    private int confusion;
    public bool isShadow;
    /// <summary>
    /// Base tint that UpdateMoveText dims or restores, so any tint change must also update this
    /// field.
    /// </summary>
    private Color modColor;
    private GameObject moveText;
    public GameObject UIMoveText;
    public GameObject bullet;
    [HideInInspector]
    public bool sawPlayer;
    [HideInInspector]
    public bool isVisible;

    public Enemy() {
    }

    /// <summary>
    /// Hiding is refused while any status counter is running or an arrow is stuck, so icons and
    /// arrow markers stay on screen.
    /// </summary>
    public void DisableHUD()
    {
        if (poison > 0 || corrosion > 0 || stun > 0 || confusion > 0)
            return;

        if (!hasArrow)
            moveText.gameObject.SetActive(false);
    }

    public void EnableHUD()
    {
        moveText.gameObject.SetActive(true);
    }

    /// <summary>
    /// A tap toggles the text; showing it also sends the "TapEnemy" tutorial trigger. A refused
    /// DisableHUD leaves the tap with no visible effect.
    /// </summary>
    void OnMouseDown()
    {
        if (!moveText.gameObject.activeSelf)
        {
            EnableHUD();
            FindObjectOfType<Player>().SetTutorialTrigger("TapEnemy");
        }
        else DisableHUD();
    }

    public void OnShadow()
    {
        isVisible = false;
    }

    public void OffShadow()
    {
        isVisible = true;
    }

    /// <summary>
    /// Makes OnCantMove strike enemies instead of the player, faces the sprite the other way by a
    /// 180 degree Y turn, and aims at the nearest other enemy.
    /// </summary>
    public void Follow()
    {
        isFollower = true;
        transform.eulerAngles = new Vector3(0, 180);
        GetNearestTarget();
    }

    /// <summary>
    /// Tints the sprite black at alpha 150 of 255 and stores that as modColor so UpdateMoveText
    /// keeps the shadow look.
    /// </summary>
    public void ShadowTransform()
    {
        Follow();
        isShadow = true;
        GetComponent<SpriteRenderer>().color = new Color32(000, 000, 000, 150);
        modColor = GetComponent<SpriteRenderer>().color;
    }

    /// <summary>
    /// Linear scan by squared distance. The start value is squared, so enemies beyond about 316
    /// units are never picked.
    /// </summary>
    public void GetNearestTarget()
    {
        Transform e = null;
        float dis = 100000;


        foreach (Enemy i in GameManager.instance.enemies)
        {
            if (i != this)
            {
                float d = (i.transform.position-transform.position).sqrMagnitude;

                if (dis > d)
                {
                    e = i.transform;
                    dis = d;
                }
            }
        }

        target = e;

        if (target == null)
            target = transform;

    }

    /// <summary>
    /// Gathers enemies in the 3x3 block around this one, skipping any on the target's tile; this
    /// enemy counts itself unless it stands there. It hands them to Pathfinder, then asks for a
    /// path between the truncated tile coordinates of itself and the target.
    /// </summary>
    public void SetMoveList()
    {
        if (sawPlayer)
        {
            List<Enemy> allList = new List<Enemy>();

            foreach (Enemy i in GameManager.instance.enemies)
            {
                if (i.transform.position.x >= transform.position.x - 1 && i.transform.position.x <= transform.position.x + 1 && i.transform.position.y >= transform.position.y - 1 && i.transform.position.y <= transform.position.y + 1 && i.transform.position != target.transform.position)
                {
                    allList.Add(i);
                }
            }

            Pathfinder.SetMapEnemies(allList);
            moveList = Pathfinder.CalculatePath(new Int2((int)transform.position.x, (int)transform.position.y), new Int2((int)target.transform.position.x, (int)target.transform.position.y));

        }
    }

    /// <summary>
    /// Order matters: moveList must exist before the closing OnFinishMoving reads it, and moveText
    /// must exist before HealthBar.Set, DisableHUD and UpdateMoveText use it.
    /// </summary>
    protected override void Start()
    {

        moveList = new List<Int2>();

        GameManager.instance.AddEnemyToList(this);

        animator = GetComponent<Animator>();
        target = GameObject.FindGameObjectWithTag("Player").transform;

        base.Start();

        // Range(0, 100) yields 0 to 99, so 91 to 99 match, a 9 in 100 chance; each of the three
        // elite kinds then has equal odds.
        if (UnityEngine.Random.Range(0, 100) > 90 && isGenerateElite)
        {
            int i = UnityEngine.Random.Range(0, 3);

            if (i == 0)
            {
                type = EliteType.Fast;
                hpMax = hpBase;
                movementSpeed = moveSpeedBase - 1;
                GetComponent<SpriteRenderer>().color = new Color32(100, 255, 100, 255);
            }

            if (i == 1)
            {
                type = EliteType.Tank;
                hpMax = hpBase + 1;
                movementSpeed = moveSpeedBase;
                GetComponent<SpriteRenderer>().color = new Color32(255, 100, 100, 255);

            }

            if (i == 2)
            {
                type = EliteType.Retaliate;
                hpMax = hpBase;
                movementSpeed = moveSpeedBase;
                GetComponent<SpriteRenderer>().color = new Color32(50, 50, 255, 255);

            }

        }

        else
        {
            type = EliteType.None;
            hpMax = hpBase;
            movementSpeed = moveSpeedBase;
        }

        modColor = GetComponent<SpriteRenderer>().color;

        hp = hpMax;
        // The starting countdown is random in 0 to movementSpeed - 1, for example 0, 1 or 2 for a
        // speed of 3, so enemies spawned together start out of step.
        movementSpeedA = UnityEngine.Random.Range(0, movementSpeed);

        if (movementPattern == MovePattern.Line)
            moveDirection = UnityEngine.Random.Range(0, 4);

        // The text lives under the Canvas, not under the enemy, so UpdateMoveText must reposition
        // it and OnDestroy must remove it.
        moveText = Instantiate(UIMoveText, Vector3.zero + new Vector3(0, -40), Quaternion.identity) as GameObject;
        moveText.transform.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);


        GetComponent<HealthBar>().Set(hpMax, moveText.transform);
        GetComponent<HealthBar>().UpdateHP(hp);


        DisableHUD();
        UpdateMoveText();

        // Applies the shadow state and HUD placement once at spawn, as after a move.
        OnFinishMoving();
    }

	/// <summary>
	/// Has an effect only when called before Start runs.
	/// </summary>
	public void SetNormalEnemy()
	{
		isGenerateElite = false;
	}

    /// <summary>
    /// Puts the text 30 pixels below the enemy on screen and shows "remaining/full", for example
    /// "2/3". The sprite is drawn at half brightness while counting down.
    /// </summary>
    public void UpdateMoveText()
    {
        moveText.transform.position = Camera.main.WorldToScreenPoint(transform.position) + new Vector3(0, -30);

        if (movementSpeedA > 0)
        {
            Color c = modColor;
            GetComponent<SpriteRenderer>().color = new Color(c.r / 2, c.g / 2, c.b / 2, c.a);
        }
        else
        {
            Color c = modColor;
            GetComponent<SpriteRenderer>().color = new Color(c.r, c.g, c.b, c.a);
        }


        moveText.GetComponent<Text>().text = "" + movementSpeedA + "/" + movementSpeed;
    }

    protected override void AttemptMove(int xDir, int yDir)
    {
        base.AttemptMove(xDir, yDir);
        UpdateMoveText();
    }

    /// <summary>
    /// Slides g toward end at 10 units per second, stopping on arrival or once its Bullet.isFlying
    /// is cleared, and destroys g in both cases.
    /// </summary>
    protected IEnumerator SmoothMovement(Vector3 end, GameObject g)
    {

        float sqrRemainingDistance = (g.transform.position - end).sqrMagnitude;

        while (sqrRemainingDistance > 0f && g.GetComponent<Bullet>().isFlying)
        {
            g.transform.position = Vector3.MoveTowards(g.transform.position, end, 10f * Time.deltaTime);

            sqrRemainingDistance = (g.transform.position - end).sqrMagnitude;

            yield return null;
        }

        Destroy(g);
        yield return null;


    }
    /// <summary>
    /// True only for Ranged attackers whose target shares a row or column and lies strictly within
    /// attackRange on each axis. With attackRange 4 and whole-number positions, that reaches 3
    /// tiles.
    /// </summary>
    public bool IsInRange()
    {
        if (attack == AttackType.Ranged)
        {
            if (target.position.x == transform.position.x || target.position.y == transform.position.y)
            {
                if (target.transform.position.x > transform.position.x - attackRange)
                {
                    if (target.transform.position.y > transform.position.y - attackRange)
                    {
                        if (target.transform.position.x < transform.position.x + attackRange)
                        {
                            if (target.transform.position.y < transform.position.y + attackRange)
                            {
                                return true;
                            }

                        }

                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Repeats IsInRange's test, then fires only when the line toward the target is open or its
    /// first hit carries the target's tag.
    /// </summary>
    public void RangedEnemy()
    {
        if (attack == AttackType.Ranged)
        {
            if (target.position.x == transform.position.x || target.position.y == transform.position.y)
            {

                if (target.transform.position.x > transform.position.x - attackRange)
                {
                    if (target.transform.position.y > transform.position.y - attackRange)
                    {
                        if (target.transform.position.x < transform.position.x + attackRange)
                        {
                            if (target.transform.position.y < transform.position.y + attackRange)
                            {
                                RaycastHit2D raycast;
                                
                                
                                // Only the raycast hit that CanMove reports is used here.
                                CanMove((int)target.transform.position.x - (int)transform.position.x, (int)target.transform.position.y - (int)transform.position.y, out raycast);

                                if (raycast.transform == null || raycast.transform.tag == target.tag)
                                {
                                    GameObject projectile = Instantiate(bullet);
                                    projectile.transform.position = transform.position;
                                    projectile.GetComponent<Bullet>().isFlying = true;


                                    Vector3 difference = target.position - transform.position;
                                    // Angle about Z in degrees, so a target straight above gives
                                    // 90 and the bullet faces it.
                                    float rotZ = Mathf.Atan2(difference.y, difference.x) * Mathf.Rad2Deg;
                                    projectile.transform.rotation = Quaternion.AngleAxis(rotZ, Vector3.forward);

                                    StartCoroutine(SmoothMovement(target.position, projectile));
                                }



                            }

                        }

                    }
                }
            }
        }
    }

    /// <summary>
    /// Corrosion and confusion tick on every call, waiting turns included. Stun returns before the
    /// countdown, so stunned turns do not shorten the wait.
    /// </summary>
    public void MoveEnemy()
    {

        UpdateMoveText();
        GetComponent<HealthBar>().RemoveDebuff();

        if (poison > 0)
        {
            // Goes through OnHit, so a corroded enemy takes 0.75 here instead of 0.5.
            OnHit(0.5f, DamageType.Poison);
            poison--;
            // An enemy the poison kills takes no further action.
            if (hp <= 0)
                return;
        }

        if (corrosion > 0)
        {
            corrosion--;
        }

        if (confusion > 0)
        {
            confusion--;
        }

        if (stun > 0)
        {
            stun--;
            return;
        }





        if (movementSpeedA > 0)
        {
            movementSpeedA--;
            UpdateMoveText();

            // Fire boss skill fires on waiting turns except the first after a reset. With
            // movementSpeed 3, the counter goes 3, then 2 (no skill), 1 (skill), 0 (skill).
            if (movementSpeedA < movementSpeed - 1)
            {
                if (GetComponent<Boss>() != null)
                {
                    if (GetComponent<Boss>().type == BossType.Fire)
                    {
                        GetComponent<Boss>().SkillUse();
                    }
                }
            }

            return;
        }

        // Spawn boss skill fires on every acting turn.
        if (GetComponent<Boss>() != null)
        {
            if (GetComponent<Boss>().type == BossType.Spawn)
            {
                GetComponent<Boss>().SkillUse();
            }
        }

        // These patterns restart the full wait after every acting turn.
        if (movementPattern == MovePattern.WaitMove || movementPattern == MovePattern.Static)
        {
            movementSpeedA = movementSpeed;
        }
        else if (movementPattern == MovePattern.WaitMoveMove)
        {
            // Trace with movementTurns 2: act (reset, wait starts), wait, act (2 to 1), act (1 to
            // 0), act (reset, wait starts).
            if (movementTurnsA > 0)
            {
                movementTurnsA--;
            }
            else
            {
                movementTurnsA = movementTurns;
                movementSpeedA = movementSpeed;
            }
        }








        // A confused enemy takes one random orthogonal step instead of any pattern move, a Line
        // mover included.
        if (confusion > 0)
        {
			int rand = UnityEngine.Random.Range (0, 4);

            if (rand == 0)
            {
                AttemptMove(0, 1);
            }
            if (rand == 1)
            {
                AttemptMove(0, -1);
            }
            if (rand == 2)
            {
                AttemptMove(1, 0);
            }
            if (rand == 3)
            {
                AttemptMove(-1, 0);
            }

            return;
        }

        int horizontal = 0;
        int vertical = 0;

        if (movementPattern == MovePattern.Line)
        {
            if (moveDirection == 0)
                horizontal = -1;

            if (moveDirection == 1)
                horizontal = 1;

            if (moveDirection == 2)
                vertical = -1;

            if (moveDirection == 3)
                vertical = 1;

            // Wall objects in the dark are inactive, so the board map turns the mover back there as
            // a wall in the light does.
            int cell = GameManager.instance.boardScript.GetMapa((int)transform.position.x + horizontal, (int)transform.position.y + vertical);
            if (cell == 1 || cell == 2)
            {
                // XOR with 1 turns 0 and 1 into each other and 2 and 3 into each other, reversing
                // the direction; the turn is spent without moving.
                moveDirection ^= 1;
                return;
            }

            AttemptMove(horizontal, vertical);
            return;
        }

        // Player stealth stops every targeted action below (static attacks, shots and path steps)
        // but not Line or confused movement.
        if (FindObjectOfType<Player>().stealth > 0)
            return;


        // Picks one axis. The move is vertical only when exactly in the target's column; otherwise
        // it is horizontal toward the target, so from (3,7) toward (5,2) it is horizontal 1.
        if (Mathf.Abs(target.position.x - transform.position.x) < float.Epsilon)
            vertical = target.position.y > transform.position.y ? 1 : -1;
        else
            horizontal = target.position.x > transform.position.x ? 1 : -1;

        if (movementPattern == MovePattern.Static)
        {
            // A Static enemy never walks; it strikes only when AttemptClick finds the player in
            // that direction.
            if (AttemptClick<Player>(horizontal, vertical) != null)
            {
                AttemptMove(horizontal, vertical);
            }
            return;
        }

        if (IsInRange())
        {
            RangedEnemy();
            return;
        }

        SetMoveList();
        // Path nodes are used from the end of the list, so the last element is the next tile.
        // OnFinishMoving removes it once the move is done. With no path, as for a shadow with no
        // other enemy to follow, the enemy stays.
        if (moveList.Count == 0)
            return;
        AttemptMove(moveList[moveList.Count - 1].X - (int)transform.position.x, moveList[moveList.Count - 1].Y - (int)transform.position.y);
    }

    /// <summary>
    /// Called when a move is blocked by go. If go carries the target's tag, a normal enemy hits the
    /// player for 0.5 and plays its attack animation and sound. A follower hits the enemy instead:
    /// a shadow deals 1 and dies, and any other follower deals 0.5, takes 0.5 back, and retargets
    /// if its victim died.
    /// </summary>
    protected override void OnCantMove(GameObject go)
    {
        if (go.tag == target.tag)
        {
            if (!isFollower)
            {
                Player p = go.GetComponent<Player>();
                p.OnHit(0.5f);
            }
            else
            {
                go.GetComponent<Enemy>().OnHitByEnemy(isShadow ? 1f : 0.5f, this);
                if (isShadow)
                {
                    hp = 0;
                    CheckIfDead();
                }
                else
                {
                    OnHit(0.5f, DamageType.Physical);
                    if (go.GetComponent<Enemy>().hp <= 0)
                    {
                        GetNearestTarget();
                    }
                }

                return;
            }

            animator.SetTrigger("enemyAttack");

            SoundManager.instance.RandomizeSfx(enemyAttack1, enemyAttack2);
        }

        // Same reversal as the XOR in MoveEnemy. It also runs for non-Line patterns, where
        // moveDirection is not used for movement.
        if (go.tag == "Wall" || go.tag == "Enemy")
        {
			if (moveDirection == 0)
				moveDirection = 1;

			else if (moveDirection == 1)
				moveDirection = 0;

			else if (moveDirection == 2)
				moveDirection = 3;

			else if (moveDirection == 3)
				moveDirection = 2;
        }
    }

    /// <summary>
    /// While waiting, shows a gray "Z" offset by up to half a unit horizontally and a quarter unit
    /// vertically.
    /// </summary>
    public void SleepZZZ()
    {
        if (movementSpeedA > 0)
        {
            GameManager.instance.FloatingText("Z", Color.gray, transform.position + new Vector3(UnityEngine.Random.Range(-30, 30) / 60f, UnityEngine.Random.Range(-15, 15) / 60f));
        }


    }

    /// <summary>
    /// Pops the reached path node and refreshes shadow visibility. The player's EnemyAroundActivate
    /// runs after each move too.
    /// </summary>
    protected override void OnFinishMoving()
    {
        boxCollider.enabled = true;
        base.OnFinishMoving();
        UpdateMoveText();

        FindObjectOfType<Player>().EnemyAroundActivate();

        if (moveList.Count > 0 && moveList[moveList.Count - 1] != null)
        {
            moveList.RemoveAt(moveList.Count - 1);

        }

        if (GameManager.instance.boardScript.OnShadow(new Vector2(transform.position.x, transform.position.y)))
            OnShadow();
        else
            OffShadow();

    }

    public float GetHP()
    {
        return hp;
    }

    /// <summary>
    /// Corrosion multiplies damage by 1.5 and turns its type into Magic, for example 0.5 becomes
    /// 0.75. A corroded hit therefore never counts as Attack or Shadow below.
    /// </summary>
    public override void OnHit(float dmg, DamageType d = DamageType.Physical)
    {
        FindObjectOfType<Player>().SetTutorialTrigger("Hit");

        if (corrosion > 0)
        {
            dmg *= 1.5f;
            d = DamageType.Magic;
        }

        hp -= dmg;
        GetComponent<HealthBar>().UpdateHP(hp);
        base.OnHit(dmg, d);

        // Attack damage on a non-boss pushes the wait counter up by one, or by two when it would
        // land on 1, so 0 becomes 2 and 2 becomes 3.
        if (d == DamageType.Attack && GetComponent<Boss>() == null)
        {
            movementSpeedA++;

            if (movementSpeedA == 1)
            {
                movementSpeedA++;
            }
        }

        // A killing Shadow hit, when a SystemInfo exists, revives the enemy at 1 hp as a shadow
        // follower with no wait, so CheckIfDead below lets it live.
        if (FindObjectOfType<SystemInfo>() != null && d == DamageType.Shadow && hp <= 0)
        {
            ShadowTransform();
            GetNearestTarget();
            hp = 1;
            hpMax = 1;
            GetComponent<HealthBar>().SetHPMax(0);
            movementSpeed = 0;
            movementSpeedA = 0;
            movementPattern = MovePattern.WaitMove;
        }


        CheckIfDead();
    }

    /// <summary>
    /// Skips corrosion, the tutorial trigger and the Attack counter bump that OnHit applies.
    /// </summary>
    public void OnHitByEnemy(float dmg, Enemy e)
    {
        hp -= dmg;
        base.OnHit(dmg, DamageType.Physical);
        GetComponent<HealthBar>().UpdateHP(hp);
        CheckIfDead();
    }

    /// <summary>
    /// The count replaces any running stun rather than adding to it. One debuff icon is added per
    /// turn, and the HUD is shown.
    /// </summary>
    public void Stun(int turns)
    {
        stun = turns;

        for (int i = 0; i < turns; i++)
            GetComponent<HealthBar>().AddDebuff(Debuff.Stun, moveText.transform);

        EnableHUD();
    }

    public void Poison(int turns)
    {
        poison = turns;

        for (int i = 0; i < turns; i++)
            GetComponent<HealthBar>().AddDebuff(Debuff.Poison, moveText.transform);

        EnableHUD();
    }

    public void Corrosion(int turns)
    {
        corrosion = turns;

        for (int i = 0; i < turns; i++)
            GetComponent<HealthBar>().AddDebuff(Debuff.Corrosion, moveText.transform);

        EnableHUD();
    }

    public void Confusion(int turns)
    {
        confusion = turns;

        for (int i = 0; i < turns; i++)
            GetComponent<HealthBar>().AddDebuff(Debuff.Confusion, moveText.transform);

        EnableHUD();
    }

    /// <summary>
    /// Does nothing while hp is above zero.
    /// </summary>
    public void CheckIfDead()
    {
        if (hp <= 0)
        {
            if (GetComponent<Boss>() != null)
            {
                // A dead boss reveals the exit.
                GameManager.instance.boardScript.exitInstance.SetActive(true);
            }

            FindObjectOfType<Player>().SetTutorialTrigger("Kill");

            // Up to two stuck arrows are dropped onto the enemy's floor. After the first leaves, the
            // next one becomes child 0.
            if (hasArrow && transform.childCount > 0)
            {
                transform.GetChild(0).GetComponent<Bullet>().SetArrow();

                if (FindObjectOfType<Player>().HasMiscItem(MiscItems.KillingBlow))
                {
                    FindObjectOfType<Player>().PickUpArrow(transform.GetChild(0).gameObject);
                }

                transform.GetChild(0).transform.parent = transform.parent;

                if (transform.childCount > 0)
                {
                    transform.GetChild(0).GetComponent<Bullet>().SetArrow();

                    if (FindObjectOfType<Player>().HasMiscItem(MiscItems.KillingBlow))
                    {
                        FindObjectOfType<Player>().PickUpArrow(transform.GetChild(0).gameObject);
                    }

                    transform.GetChild(0).transform.parent = transform.parent;
                }
            }

            Player p = FindObjectOfType<Player>();

            p.AddKill();

            // The drop depends on kind: bosses fill a chest, elites leave a fuel, hp or
            // gold-bearing resource, and others leave gold worth CalculateGold.
            if (GetComponent<Boss>() != null)
                GameManager.instance.boardScript.PlaceItemInChest(transform.position - new Vector3(0,0), false);
            else if (type == EliteType.Fast)
                GameManager.instance.boardScript.InstantiateBoard(GameManager.instance.boardScript.GetFuel(), transform.position);
            else if (type == EliteType.Tank)
                GameManager.instance.boardScript.InstantiateBoard(GameManager.instance.boardScript.GetHP(), transform.position);
            else if (type == EliteType.Retaliate)
                GameManager.instance.boardScript.InstantiateBoard(GameManager.instance.boardScript.GetResourceWithGold(), transform.position);
            else
            {
                GameObject g = GameManager.instance.boardScript.InstantiateBoard(GameManager.instance.gold, transform.position);
                g.GetComponent<Gold>().SetQt(CalculateGold());
            }


            if (FindObjectOfType<SystemInfo>() != null)
            {
                FindObjectOfType<SystemInfo>().AddKill();
            }

            if (p.HasMiscItem(MiscItems.DragonBreath))
            {
                GameObject f = Instantiate(GameManager.instance.fire, transform.position, Quaternion.identity) as GameObject;
                f.GetComponent<Fire>().SetFire("Enemy", transform.position - p.transform.position, 1);
            }

            // The manager's list is updated at once, while Destroy takes effect only later in the
            // frame.
            GameManager.instance.RemoveEnemyFromList(this);
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// The text sits under the Canvas, so it would outlive the enemy without this.
    /// </summary>
    private void OnDestroy()
    {
        if (moveText != null)
            Destroy(moveText.gameObject);
    }

    /// <summary>
    /// Five gold per whole point of max hp, scaled to 50 to 130 percent with the upper end
    /// exclusive: hpMax 2 gives Range(5, 13), so 5 to 12.
    /// </summary>
    public int CalculateGold()
    {
        int numGold = 0;
        numGold += (int)hpMax * 5;
        numGold = UnityEngine.Random.Range((int)(numGold * 0.5f), (int)(numGold * 1.3f));
        return numGold;
    }

    /// <summary>
    /// A flying projectile sticks in the enemy as a child and deals the player's weapon damage.
    /// Traps and gold explosions are consumed on contact.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Projectile")
        {
            if (other.GetComponent<Bullet>().isFlying)
            {
                hasArrow = true;
                EnableHUD();

                other.gameObject.GetComponent<Bullet>().isFlying = false;
                other.transform.SetParent(transform);
                other.transform.position = transform.position;
                other.GetComponent<Bullet>().SetStuck();
                OnHit(FindObjectOfType<Player>().weapon.GetComponent<Weapon>().damage, DamageType.Physical);

                // hp is still readable after the killing hit because Destroy is deferred.
                if (FindObjectOfType<SystemInfo>() != null && hp <= 0)
                {
                    FindObjectOfType<SystemInfo>().AddKillRanged();
                }
    
                if (FindObjectOfType<Player>().HasMiscItem(MiscItems.ArrowExplode))
                {
                    // A copy, since a splash kill leaves the list.
                    foreach (Enemy e in GameManager.instance.enemies.ToArray())
                    {
                        // The 3x3 splash includes this enemy itself, so it takes a further 0.5
                        // Fire.
                        if (e.transform.position.x >= transform.position.x - 1 && e.transform.position.x <= transform.position.x + 1 && e.transform.position.y >= transform.position.y - 1 && e.transform.position.y <= transform.position.y + 1)
                        {
                            e.OnHit(0.5f, DamageType.Fire);
                        }
                    }
                }
            }
        }

        if (other.tag == "Trap")
        {
            Destroy(other.gameObject);
            // Uses OnHit's default Physical type.
            OnHit(1);
        }

        if (other.tag == "GoldExplode")
        {
            Destroy(other.gameObject);
            OnHit(0.5f, DamageType.Magic);
        }
    }
}
