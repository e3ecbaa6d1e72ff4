/*
 * Applies a collected item's effect to the player according to its type, and shows the item's info
 * window while the mouse is held on it. GetItem tests every type in turn, so HeartGold and
 * HeartFuel also get the shared extra heart. It ends by refreshing the player's texts.
 */
using UnityEngine;

public class Misc : MonoBehaviour {
	
	public MiscItems type;

	void OnMouseDown()
	{
		FindObjectOfType<Player>().OpenWindowInfo(this.gameObject);
	}

	void OnMouseUp()
	{
		FindObjectOfType<Player>().CloseWindowInfo();
	}
	
	public void GetItem()
	{
		if (type == MiscItems.Sapling)
		{
			FindObjectOfType<SystemInfo>().CompleteFindItem();
		}
		if (type == MiscItems.Key)
		{
			FindObjectOfType<Arrow>().EnableArrow();
		}

		Player p = FindObjectOfType<Player>();
		if (type == MiscItems.ArmorRed)
		{
			p.hpMax += 1;
			p.GetComponent<HealthBar>().AddHPMax();
			// The new heart is added first, then one physical hit is taken.
			p.OnHit(1,DamageType.Physical);
		}
		if (type == MiscItems.ArmorGreen)
		{
			p.hpMax += 1;
			p.GetComponent<HealthBar>().AddHPMax();
			p.Heal(1, false);
		}
		// Each of these types raises max HP by one heart.
		if (type == MiscItems.ArmorWhite || type == MiscItems.HeartGold || type == MiscItems.HeartFuel
		    || type == MiscItems.Heart || type == MiscItems.HeartDouble)
		{
			p.hpMax += 1;
			p.GetComponent<HealthBar>().AddHPMax();
		}
		if (type == MiscItems.HeartGold)
		{
			p.AddGold(15);
		}
		if (type == MiscItems.HeartFuel)
		{
			p.AddFuel(15);
		}
		if (type == MiscItems.Aljava)
		{
			p.AddBullet(1);
		}
		if (type == MiscItems.ArrowExplode)
		{
			p.AddBullet(1);
		}
		if (type == MiscItems.HelmGreen)
		{
			p.maxRange += 1;
			p.minRange += 1;
		}
		if (type == MiscItems.HelmRed)
		{
			p.minRange += 1;
		}
		if (type == MiscItems.HelmWhite)
		{
			p.maxRange += 1;
		}
		if (type == MiscItems.Shielding)
		{
			p.shieldMax += 1;
			p.GetComponent<ShieldBar>().AddHPMax();
		}
		if (type == MiscItems.Relic)
		{
			p.shieldMax += 1;
			p.GetComponent<ShieldBar>().AddHPMax();
		}
		if (type == MiscItems.GlassShield)
		{
			p.GetComponent<ShieldBar>().SetBlockedShield(0);
		}
		if (type == MiscItems.Cheap)
		{
			ItemSell[] items = GameObject.FindObjectsOfType<ItemSell>();
			for(int i = 0;i < items.Length;i++)
			{
				items[i].HalfCost();
			}
		}
		if (type == MiscItems.Watch)
		{

            // Returning here skips UpdateTexts.
            if (FindObjectOfType<Player>().activeItem == null)
                return;
            ActiveItem a = FindObjectOfType<Player>().activeItem.GetComponent<ActiveItem>();
			if (a != null)
			{
                // Halves both the cooldown maximum and the current cooldown.
                a.CDMax /= 2;
                a.CDAtual /= 2;
			}

		}

		p.UpdateTexts();
	}
}
