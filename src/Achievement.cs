using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Empty component with no state; Start and Update do nothing.
/// </summary>
public class Achievement : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
