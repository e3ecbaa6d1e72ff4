/*
 * Options screen handlers that flip the sound, music and language settings held on a scene
 * SystemInfo object. Each change is saved to PlayerPrefs at once, and the three labels are then
 * redrawn from the live object.
 */
using UnityEngine;
using UnityEngine.UI;

public class Options : MonoBehaviour
{
    public Text sfx, music, language;

    void Start()
    {
        UpdateTexts();
    }

    //Button to load the main menu.
    public void LoadMenu()
    {
        Application.LoadLevel("Main");
    }
    public void SwapSFX()
    {
        // Flips the flag on the live settings object, then stores it with ON saved as 0 and OFF as
        // 1 before the labels are rebuilt.
        FindObjectOfType<SystemInfo>().sfx = !FindObjectOfType<SystemInfo>().sfx;
        PlayerPrefs.SetInt("opt_sfx", FindObjectOfType<SystemInfo>().sfx ? 0 : 1);
        PlayerPrefs.Save();
        UpdateTexts();
    }
    public void SwapMusic()
    {
        FindObjectOfType<SystemInfo>().music = !FindObjectOfType<SystemInfo>().music;
        PlayerPrefs.SetInt("opt_music", FindObjectOfType<SystemInfo>().music ? 0 : 1);
        PlayerPrefs.Save();
        // Turning music off also stops the current track, but only when a SoundManager is present
        // in the scene.
        if (FindObjectOfType<SystemInfo>().music == false && FindObjectOfType<SoundManager>() != null)
        {
            FindObjectOfType<SoundManager>().StopMusic();
        }
        UpdateTexts();
    }
    public void SwapLanguage()
    {
        // Only English and Portuguese alternate; any other language counts as not English and
        // becomes English. It is saved as 0 for English and 1 otherwise.
        FindObjectOfType<SystemInfo>().lang = FindObjectOfType<SystemInfo>().lang == SystemLanguage.English ? SystemLanguage.Portuguese : SystemLanguage.English;
        PlayerPrefs.SetInt("opt_language", FindObjectOfType<SystemInfo>().lang == SystemLanguage.English ? 0 : 1);
        PlayerPrefs.Save();
        UpdateTexts();
    }
    public void ClearData()
    {
        //This will wipe clear all player preferences.
        PlayerPrefs.DeleteAll();
        Destroy(FindObjectOfType<SystemInfo>().gameObject);       
        Application.LoadLevel("Main");
    }

    public void UpdateTexts()
    {
        // With no settings object in the scene, the labels keep their previous text.
        if (FindObjectOfType<SystemInfo>() == null)
            return;
        sfx.text = "SFX: " + (FindObjectOfType<SystemInfo>().sfx ? "ON" : "OFF");
        music.text = "Music: " + (FindObjectOfType<SystemInfo>().music ? "ON" : "OFF");
        language.text = "Language: " + (FindObjectOfType<SystemInfo>().lang == SystemLanguage.English ? "English" : "Portuguese");
    }
}
