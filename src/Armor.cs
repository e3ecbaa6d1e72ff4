using UnityEngine;
using UnityEngine.UI;

public class Armor : MonoBehaviour
{
    /// <summary>
    /// Plain data; Start and Update below do nothing.
    /// </summary>
    public int hp;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
