/*
 * Shows the player's hit points as a row of heart images, with debuff icons below it. Set must run
 * first: it builds the hearts and an empty debuff list, and every other method reads hearts or
 * hearts[0]. UpdateHP repaints the hearts as full, half or empty. SetScale and SetPosition lay the
 * row out, and SetHPMax and AddHPMax rebuild or extend it while keeping the current scale. Debuff
 * icons are placed relative to the first heart and are later removed by matching their sprites.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class HealthBar : MonoBehaviour
{
    [HideInInspector]
    public List<GameObject> hearts;
    public Sprite full;
    public Sprite half;
    public Sprite empty;
    public Sprite halfFall;
    public Sprite halfFallFlip;
    public Sprite fullFall;

    public Sprite poison;
    public Sprite corrosion;
    public Sprite stun;
    public Sprite pet;
    public Sprite confusion;

    public GameObject UIHeart;

    [HideInInspector]
    public List<GameObject> debuffs;

    [HideInInspector]
    public float scaleHP;

	/// <summary>
	/// Hearts are centred on x = 0: with maxHP 3 and scale 1 they go to x = -16, 0 and 16, at y =
	/// 30. The loop runs while i is below a float, so a fractional maxHP rounds the count up: 2.5
	/// gives three hearts.
	/// </summary>
	public void Set(float maxHP,Transform parent)
    {
        float scale = FindObjectOfType<SystemInfo>().scalingX;
        hearts = new List<GameObject>();
        for (int i = 0; i < maxHP; i++)
        {
            hearts.Add(Instantiate(UIHeart, new Vector2(i * (16 * scale) - (maxHP - 1) * (16 * scale) / 2, 30 * scale), Quaternion.identity) as GameObject);
            // Each heart takes twice the player's scale, and a later SetScale can override it.
            hearts[i].transform.localScale = FindObjectOfType<Player>().transform.localScale * 2;
            hearts[i].transform.SetParent(parent);
            hearts[i].GetComponent<Image>().sprite = empty;
        }
        debuffs = new List<GameObject>();
    }

    public void AddDebuff(Debuff d, Transform parent)
    {
        debuffs.Add(Instantiate(UIHeart, Vector3.zero, Quaternion.identity) as GameObject);
        // Any debuff that is not poison, corrosion, stun or confusion gets the pet sprite.
        debuffs[debuffs.Count-1].GetComponent<Image>().sprite = (d == Debuff.Poison) ? poison : (d == Debuff.Corrosion) ? corrosion : (d == Debuff.Stun) ? stun : (d == Debuff.Confusion) ? confusion : pet;
        debuffs[debuffs.Count-1].transform.SetParent(parent);
        debuffs[debuffs.Count-1].transform.localScale = FindObjectOfType<Player>().transform.localScale * 2;
        // Icons sit 16 units below the first heart and 16 units apart, so the third icon is at
        // (32, -16) from it. This needs at least one heart.
        debuffs[debuffs.Count-1].transform.position = (new Vector3((debuffs.Count-1) * 16, -16)) + hearts[0].transform.position;
    }

    /// <summary>
    /// Removes at most one icon of each of the four kinds, matched by sprite, then closes the gaps;
    /// pet icons stay. Each loop stops right after Remove, so it never walks the list after it has
    /// changed.
    /// </summary>
    public void RemoveDebuff()
    {
        foreach (GameObject g in debuffs)
        {
            if (g.GetComponent<Image>().sprite == poison)
            {
                Destroy(g);
                debuffs.Remove(g);
                break;
            }
        }
        foreach (GameObject g in debuffs)
        {
            if (g.GetComponent<Image>().sprite == corrosion)
            {
                Destroy(g);
                debuffs.Remove(g);
                break;
            }
        }
        foreach (GameObject g in debuffs)
        {
            if (g.GetComponent<Image>().sprite == stun)
            {
                Destroy(g);
                debuffs.Remove(g);
                break;
            }
        }
        foreach (GameObject g in debuffs)
        {
            if (g.GetComponent<Image>().sprite == confusion)
            {
                Destroy(g);
                debuffs.Remove(g);
                break;
            }
        }
		SetPositionDebuff ();
    }

	public void SetPositionDebuff()
	{
		for (int i = 0; i < debuffs.Count; i++) {
			debuffs[i].transform.position = (new Vector3(i * 16, -16)) + hearts[0].transform.position;
		}
	}
	
	public void SetScale(float scale)
	{
		for (int i = 0; i < hearts.Count; i++) {
			hearts[i].transform.localScale = new Vector3(scale, scale);
		}
		scaleHP = scale;
	}
	
	public void SetPosition(Vector3 pos)
	{
		for (int i = 0; i < hearts.Count; i++) {
			// Spacing is 18 times each heart's x scale, starting at pos: at scale 2 the hearts go
			// to x offsets 0, 36 and 72.
			hearts[i].transform.position = new Vector3(i * 18 * hearts[i].transform.localScale.x, 0) + pos;		
		}
	}

    /// <summary>
    /// Scans from the first heart and returns the first one that is empty or half, or null when
    /// every heart is full.
    /// </summary>
    public GameObject GetLastEmptyObject()
    {
        for (int i = 0; i < hearts.Count; i++)
        {
            if (hearts[i].GetComponent<Image>().sprite == empty || hearts[i].GetComponent<Image>().sprite == half)
            {
                return hearts[i];
            }
        }
        return null;
    }

    public void SetHPMax(int value)
    {
       // Read before the hearts are destroyed, because Set resets each heart to twice the player's
       // scale and SetScale then restores this value. Requires an object named HPText.
       float scale = hearts[0].transform.localScale.x;
       for (int i = 0; i < hearts.Count; i++)
       {
           Destroy(hearts[i]);
       }
       // Set clears the debuff list, so its icons go with the old row.
       foreach (GameObject g in debuffs)
       {
           Destroy(g);
       }
       hearts = new List<GameObject>();
       Set(value, GameObject.Find("HPText").transform);
       SetScale(scale);
       SetPosition(GameObject.Find("HPText").transform.position);
    }

    public void AddHPMax()
    {
        // The new heart goes 16 scaled units right of the last one. The whole row is then laid out
        // again from a point 16 scaled units left of the first heart, at 18-unit spacing.
        hearts.Add(Instantiate(UIHeart, hearts[hearts.Count-1].transform.position + new Vector3(16f * hearts[0].transform.localScale.x,0), Quaternion.identity) as GameObject);
        hearts[hearts.Count - 1].transform.localScale = hearts[0].transform.localScale;
        hearts[hearts.Count - 1].transform.SetParent(hearts[0].transform.parent);
        hearts[hearts.Count - 1].GetComponent<Image>().sprite = empty;

        SetScale(hearts[0].transform.localScale.x);
        SetPosition(hearts[0].transform.position - new Vector3(hearts[0].transform.localScale.x * 16, 0));
    }
	
	public void UpdateHP(float health)
	{
		int i = 0;
		// The loop stops when health falls to zero or below, or when it runs out of hearts, as a
		// shadow's empty row does at once.
		while(i < hearts.Count)
		{
			// With 4 hearts and health 2.5: full, full, then half with health set to 0. The loop
			// breaks at i = 3 and the last heart is set empty. Health at 0 or below fills no
			// heart.
			if(health >= 1) 
			{
				hearts[i].GetComponent<Image>().sprite = full;
				health--;
				i++;
			}
			else if(health > 0)
			{
				hearts[i].GetComponent<Image>().sprite = half;
				health = 0;
				i++;
			}

			if(health <= 0)
				break;
		}
		
		for (int o = i; o < hearts.Count; o++) {
			hearts[o].GetComponent<Image>().sprite = empty;
		}
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
