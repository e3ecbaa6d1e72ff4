using UnityEngine;
using UnityEngine.UI;

public class BagOpen : MonoBehaviour
{
    public Sprite open;
    public Sprite close;
    public bool isOpen;

    /// <summary>
    /// Flips the state first, so the sprite matches isOpen after each call. Start does nothing, so
    /// the first sprite is whatever the Image has.
    /// </summary>
    public void OpenClose()
    {
        isOpen = !isOpen;
        if(isOpen)
        {
            GetComponent<Image>().sprite = open;
           
        }
        else
        {
            GetComponent<Image>().sprite = close;
            
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
