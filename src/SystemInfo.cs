/*
 * Keeps game-wide state that outlives scene loads: sound, music and language options, experience
 * fields, unlock lists and the quest list. On Start, any extra copy destroys itself. The surviving
 * instance stays alive across loads, builds one Quest object per quest from the prefab, restores
 * each quest's progress from PlayerPrefs and reads the saved options. Gameplay events reach it
 * through the Add/Complete methods, which pass each event on to every quest. Each frame, Update
 * hides or shows two unlock markers in the scene.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Advertisements;

public enum SystemLanguage { Portuguese, English }

public class SystemInfo : MonoBehaviour
{

    /// <summary>
    /// HideInInspector covers all three fields in this declaration. Start sets them to 0, 100 and
    /// 1.
    /// </summary>
    [HideInInspector]
    public float xpAtual, xpNextLevel, lvl;
    public List<GameObject> items;
    public List<GameObject> itemsAchievements;
    public List<Quest> quests;
    public List<Quest> activeQuests;
    public bool sfx = true;
    public bool music = true;

    public int boxes;
    public SystemLanguage lang;

    public AudioClip clickSound;

    public List<GameObject> itemNewUnlocked;

    public bool isTutorial;

    public GameObject quest, newItemText;

    public float scalingX;

    /// <summary>
    /// Only changes the field. Nothing in this method writes opt_language back to PlayerPrefs.
    /// </summary>
    public void SwapLanguage()
    {
        if (lang == SystemLanguage.English)
            lang = SystemLanguage.Portuguese;
        else if (lang == SystemLanguage.Portuguese)
            lang = SystemLanguage.English;
    }

    public void ShowAd()
    {
        // Depends on Start having called Advertisement.Initialize, which it does only where ads
        // are supported.
        Advertisement.Show();
    }
    // Use this for initialization
    void Start()
    {
        // These two assignments run before the duplicate check, so a copy that is about to be
        // destroyed gets them too. On the kept instance, lang is later replaced by the saved
        // option.
        lang = SystemLanguage.English;
        boxes = 1;
        // The count includes this object, so a result above one means another instance already
        // exists. This copy then removes itself, and all of the setup below runs only on the first
        // instance.
        if (FindObjectsOfType<SystemInfo>().Length > 1)
            Destroy(gameObject);

        else
        {
            // Width relative to a 1200-pixel reference, e.g. a 1920-pixel-wide screen gives 1.6.
            scalingX = (float)Screen.width / 1200.0f;

            if (Advertisement.isSupported)
            {
                Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", false);
            }

            DontDestroyOnLoad(this.gameObject);
            xpAtual = 0;
            xpNextLevel = 100;
            lvl = 1;
            // Replaces whatever list the inspector assigned, so the quests built below are the
            // only entries.
            quests = new List<Quest>();

            // Each quest object is kept across loads, parented here and given its type. Its
            // progress is then read from a PlayerPrefs key spelled like the QuestType name, with 0
            // as the default.
            GameObject qst = Instantiate(quest, Vector3.zero, Quaternion.identity) as GameObject;
            DontDestroyOnLoad(qst);
            qst.transform.SetParent(this.transform);
            qst.GetComponent<Quest>().SetQuest(QuestType.Kill100);
            qst.GetComponent<Quest>().qtAtual = PlayerPrefs.GetInt("Kill100", 0);
            quests.Add(qst.GetComponent<Quest>());


            qst = Instantiate(quest, Vector3.zero, Quaternion.identity) as GameObject;
            DontDestroyOnLoad(qst);
            qst.transform.SetParent(this.transform);
            qst.GetComponent<Quest>().SetQuest(QuestType.Kill100WithBow);
            qst.GetComponent<Quest>().qtAtual = PlayerPrefs.GetInt("Kill100WithBow", 0);
            quests.Add(qst.GetComponent<Quest>());

            qst = Instantiate(quest, Vector3.zero, Quaternion.identity) as GameObject;
            DontDestroyOnLoad(qst);
            qst.transform.SetParent(this.transform);
            qst.GetComponent<Quest>().SetQuest(QuestType.HaveGold);
            qst.GetComponent<Quest>().qtAtual = PlayerPrefs.GetInt("HaveGold", 0);
            quests.Add(qst.GetComponent<Quest>());

            qst = Instantiate(quest, Vector3.zero, Quaternion.identity) as GameObject;
            DontDestroyOnLoad(qst);
            qst.transform.SetParent(this.transform);
            qst.GetComponent<Quest>().SetQuest(QuestType.Combo);
            qst.GetComponent<Quest>().qtAtual = PlayerPrefs.GetInt("Combo", 0);
            quests.Add(qst.GetComponent<Quest>());

            qst = Instantiate(quest, Vector3.zero, Quaternion.identity) as GameObject;
            DontDestroyOnLoad(qst);
            qst.transform.SetParent(this.transform);
            qst.GetComponent<Quest>().SetQuest(QuestType.Die100);
            qst.GetComponent<Quest>().qtAtual = PlayerPrefs.GetInt("Die100", 0);
            quests.Add(qst.GetComponent<Quest>());

            qst = Instantiate(quest, Vector3.zero, Quaternion.identity) as GameObject;
            DontDestroyOnLoad(qst);
            qst.transform.SetParent(this.transform);
            qst.GetComponent<Quest>().SetQuest(QuestType.Shrine256);
            qst.GetComponent<Quest>().qtAtual = PlayerPrefs.GetInt("Shrine256", 0);
            quests.Add(qst.GetComponent<Quest>());

            qst = Instantiate(quest, Vector3.zero, Quaternion.identity) as GameObject;
            DontDestroyOnLoad(qst);
            qst.transform.SetParent(this.transform);
            qst.GetComponent<Quest>().SetQuest(QuestType.FindItem);
            // These last three quests store a flag rather than a count. Only a saved 1 marks them
            // complete.
            qst.GetComponent<Quest>().isComplete = PlayerPrefs.GetInt("FindItem", 0) == 1;
            quests.Add(qst.GetComponent<Quest>());

            qst = Instantiate(quest, Vector3.zero, Quaternion.identity) as GameObject;
            DontDestroyOnLoad(qst);
            qst.transform.SetParent(this.transform);
            qst.GetComponent<Quest>().SetQuest(QuestType.CompleteGame);
            qst.GetComponent<Quest>().isComplete = PlayerPrefs.GetInt("CompleteGame", 0) == 1;
            quests.Add(qst.GetComponent<Quest>());

            qst = Instantiate(quest, Vector3.zero, Quaternion.identity) as GameObject;
            DontDestroyOnLoad(qst);
            qst.transform.SetParent(this.transform);
            qst.GetComponent<Quest>().SetQuest(QuestType.Achiev);
            qst.GetComponent<Quest>().isComplete = PlayerPrefs.GetInt("Achiev", 0) == 1;
            quests.Add(qst.GetComponent<Quest>());

            // Runs only after every count and flag is loaded, so quests that were saved at or past
            // their goal show as complete.
            foreach (Quest qts in quests)
                qts.CheckComplete();

            // A stored 0, or a missing key (read as 0), means the sound is on; any other value
            // turns it off. On a fresh install, sfx and music are both on.
            int op = PlayerPrefs.GetInt("opt_sfx");
            if (op == 0)
                sfx = true;
            else sfx = false;

            op = PlayerPrefs.GetInt("opt_music");
            if (op == 0)
                music = true;
            else music = false;


            // 0 or a missing key gives English; any other stored value gives Portuguese.
            op = PlayerPrefs.GetInt("opt_language");
            if (op == 0)
                lang = SystemLanguage.English;
            else lang = SystemLanguage.Portuguese;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // GameObject.Find returns only active objects, so ItemUnlocked is switched off on the same
        // frame it is found active. BoxUnlocked is hidden once boxes drops to 0 or below.
        if (GameObject.Find("ItemUnlocked") != null)
        {
            GameObject.Find("ItemUnlocked").SetActive(false);
        }
        if (GameObject.Find("BoxUnlocked") != null)
        {
            if (boxes > 0)
                GameObject.Find("BoxUnlocked").SetActive(true);
            else
                GameObject.Find("BoxUnlocked").SetActive(false);
        }
    }

    /// <summary>
    /// Each event method forwards to every quest in the list, which Start fills. The Quest methods
    /// themselves are left to judge whether the event counts.
    /// </summary>
    public void AddKill()
    {
        foreach (Quest qts in quests)
            qts.AddKill();
    }

    public void AddKillRanged()
    {
        foreach (Quest qts in quests)
            qts.AddKillRanged();

    }

    /// <summary>
    /// Both numbers are passed to each quest unchanged.
    /// </summary>
    public void AddGold(int col, int hav)
    {
        foreach (Quest qts in quests)
            qts.AddGold(col, hav);


    }

    public void AddDeath()
    {
        foreach (Quest qts in quests)
            qts.AddDeath();

    }

    public void AddGamble(int c)
    {
        foreach (Quest qts in quests)
            qts.Gamble(c);

    }

    public void CompleteFindItem()
    {
        foreach (Quest qts in quests)
            qts.CompleteFindItem();
    }

    public void CompleteCombo(int c)
    {
        foreach (Quest qts in quests)
            qts.AddCombo(c);
    }

    public void CompleteGame()
    {
        foreach (Quest qts in quests)
            qts.CompleteGame();
    }

    public void CompleteAchiev()
    {
        foreach (Quest qts in quests)
            qts.CompleteAchiev();
    }
}

/// <summary>
/// Start spells the PlayerPrefs keys exactly like these names. The numeric order here differs from
/// the creation order in Start, and no code here relies on the numbers.
/// </summary>
public enum QuestType { Kill100, Kill100WithBow, HaveGold, CompleteGame, FindItem, Combo, Die100, Shrine256, Achiev }
