/*
 * Holds a weapon's type, material, attack area and kill counter. Generate gives a random material
 * out of all six and tints the sprite. ChangeMaterial rerolls among the first four until the
 * material changes and copies the tint to the UI icon. AddKill counts kills for Blood and Energy
 * bonuses and then tells the player.
 */
using UnityEngine;

public enum WeaponType { Dagger, LongSword, Bow, Shovel, Broken }
public enum WeaponMaterial { Normal, Blood, Energy, Durasteel, Gold, Dark }

public class Weapon : MonoBehaviour
{
    public WeaponType type;
    public WeaponMaterial material;

    public Vector2[] area;
    public GameObject animationHold;
    public int cont = 0;
    public int contBlood = 5, contEnergy = 1, damage = 1;

    public void Refresh()
    {
        // A Broken weapon gets six random offsets per call, each axis from -2 to 2, since the int
        // upper bound is excluded. Offsets can repeat.
        if (type == WeaponType.Broken)
        {
            area = new Vector2[6];
            for (int i = 0; i < 6; i++)
                area[i] = new Vector2(Random.Range(-2, 3), Random.Range(-2, 3));
        }
    }

    public void Generate()
    {
        // Each material has a 1/6 chance. Normal leaves the color as it is, and only Durasteel
        // sets damage to 2.
        int numberColor = Random.Range(0, 6);
        if (numberColor == 0)
            material = WeaponMaterial.Normal;
        if (numberColor == 1)
        {
            material = WeaponMaterial.Blood;
            gameObject.GetComponent<SpriteRenderer>().color = new Color(255, 0, 0);
        }
        if (numberColor == 2)
        {
            material = WeaponMaterial.Energy;
            gameObject.GetComponent<SpriteRenderer>().color = new Color(00, 255, 0);
        }
        if (numberColor == 3)
        {
            material = WeaponMaterial.Durasteel;
            gameObject.GetComponent<SpriteRenderer>().color = new Color(0, 0, 255);
            damage = 2;
        }

        if (numberColor == 4)
        {
            material = WeaponMaterial.Gold;
            gameObject.GetComponent<SpriteRenderer>().color = new Color32(255, 200, 0, 255);
        }

        if (numberColor == 5)
        {
            material = WeaponMaterial.Dark;
            gameObject.GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.5f, 0.5f);
        }
    }

    public Color GetColor (WeaponMaterial w)
    {
        if (w == WeaponMaterial.Normal)
            return new Color(255, 255, 255);
        if (w == WeaponMaterial.Blood)
            return new Color(255, 0, 0);

        if (w == WeaponMaterial.Energy)
            return new Color(00, 255, 0);

        if (w == WeaponMaterial.Durasteel)
            return new Color(0, 0, 255);


        if (w == WeaponMaterial.Gold)
            return new Color32(255, 200, 0, 255);

        
        return Color.white;
            
    }

    public void ChangeMaterial(UnityEngine.UI.Image UIWeapon)
    {
        // Reset first so only a Durasteel result keeps damage at 2.
        damage = 1;
        while (true)
        {
            // The cast depends on the enum order Normal, Blood, Energy, Durasteel mapping to 0
            // through 3, so Gold and Dark are never drawn here. From Gold or Dark the first draw
            // always differs; otherwise each draw has a 3/4 chance to end the loop.
            int numberColor = Random.Range(0, 4);
            WeaponMaterial mat = (WeaponMaterial)(numberColor);
            if (mat != material)
            {
                material = mat;
                
                gameObject.GetComponent<SpriteRenderer>().color = GetColor(mat);
                UIWeapon.color = gameObject.GetComponent<SpriteRenderer>().color;
                if (mat == WeaponMaterial.Durasteel)
                    damage = 2;
                return;

            }
        }

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void AddKill()
    {
        cont++;

        // With contBlood 5, the fifth kill heals 0.5 and resets the counter. With contEnergy 1, an
        // Energy weapon adds 5 fuel on every kill. The counter keeps rising for other materials.
        if (cont >= contBlood && material == WeaponMaterial.Blood)
        {
            FindObjectOfType<Player>().Heal(0.5f, true);
            cont = 0;
        }
        if (cont >= contEnergy && material == WeaponMaterial.Energy)
        {
            FindObjectOfType<Player>().AddFuel(5);
            cont = 0;
        }

        // Runs after the bonus checks on every kill, whatever the material.
        FindObjectOfType<Player>().UpdateKill();
    }

    public string GetLeftKills()
    {
        if (material == WeaponMaterial.Blood)
        {
            // Kills left before the next heal, e.g. cont 2 gives "3". Every other material gets an
            // empty string.
            return "" + (contBlood - cont);
        }

        return "";
    }
}
