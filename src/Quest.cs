/*
 * Tracks one achievement. SetQuest fills its texts and target, and the Add and Complete methods
 * take game events. Each event method returns at once once the quest is complete, and ignores
 * events meant for other quest types. Otherwise it stores progress in PlayerPrefs under a key
 * named after the type, then runs CheckComplete before CheckCompleteMessage, so the flag is set
 * before the message check reads it.
 */
using UnityEngine;

public class Quest : MonoBehaviour {
	public QuestType type;
	public int qtMax;
	public int qtAtual;
	public string description;
	public string descriptionEnglish;
	public string nameQuest;
	public string nameQuestEnglish;
	public bool isQt;
	public bool isComplete;

	/// <summary>
	/// Resets progress but not qtMax or isComplete. FindItem, CompleteGame and Achiev leave isQt
	/// false, so CheckComplete never completes them and only their own Complete method can.
	/// </summary>
	public void SetQuest(QuestType t){
		type = t;
		qtAtual = 0;
		isQt = false;
		if(t == QuestType.FindItem){
			nameQuest = "Broto da Vida";
			description = "Encontre o item escondido.";
			nameQuestEnglish = "Sapling of Life";
			descriptionEnglish = "Find the hidden item.";
		}
		if(t == QuestType.CompleteGame){
			nameQuest = "Finalizador";
			description = "Complete o jogo.";
			nameQuestEnglish = "Finish";
			descriptionEnglish = "Complete the game";
		}
		if(t == QuestType.HaveGold){
			qtMax = 1000;
			nameQuest = "Cofre";
			description = "Tenha "+qtMax+" de ouro.";
			nameQuestEnglish = "Safe";
			descriptionEnglish = "Have "+qtMax+" gold.";
			isQt = true;
		}
		if(t == QuestType.Kill100){
			qtMax = 250;
			nameQuest = "Assassino";
			description = "Mate "+qtMax+" inimigos.";
			nameQuestEnglish = "Assassin";
			descriptionEnglish = "Kill "+qtMax+" enemies.";
			isQt = true;
		}
		if(t == QuestType.Combo){
			qtMax = 5;
			nameQuest = "Combo";
			description = "Mate "+qtMax+" inimigos em 5 turnos.";
			nameQuestEnglish = "Combo";
			descriptionEnglish = "Kill "+qtMax+" enemies in 5 turns.";
			isQt = true;
		}
		if(t == QuestType.Kill100WithBow){
			qtMax = 100;
			nameQuest = "Cacador";
			description = "Mate "+qtMax+" inimigos com arma de longo alcance.";
			nameQuestEnglish = "Hunter";
			descriptionEnglish = "Kill "+qtMax+" enemies with ranged weapons.";
			isQt = true;
		}
		if(t == QuestType.Die100){
			qtMax = 100;
			nameQuest = "Cemiterio";
			description = "Morra "+qtMax+" vezes.";
			nameQuestEnglish = "Graveyard";
			descriptionEnglish = "Die "+qtMax+" times.";
			isQt = true;
		}
		if(t == QuestType.Shrine256){
			qtMax = 2000;
			nameQuest = "Cassino";
			description = "Aposte um total de "+qtMax+" de ouro.";
			nameQuestEnglish = "Casino";
			descriptionEnglish = "Gamble a total of "+qtMax+" gold.";
			isQt = true;
		}
		if(t == QuestType.Achiev){
			nameQuest = "Conquistador";
			description = "Complete todas as outras conquistas.";
			nameQuestEnglish = "Achiever";
			descriptionEnglish = "Complete all the other achievements.";
		}
	}

	/// <summary>
	/// Gives Portuguese text only when a SystemInfo exists and its language is Portuguese. In every
	/// other case, including no SystemInfo at all, it gives English.
	/// </summary>
	public string GetName(){
		if (GameObject.FindObjectOfType<SystemInfo> () != null && GameObject.FindObjectOfType<SystemInfo> ().lang == SystemLanguage.Portuguese)
			return nameQuest;
		return nameQuestEnglish;
	}

	public string GetDescription(){
		if (GameObject.FindObjectOfType<SystemInfo> () != null && GameObject.FindObjectOfType<SystemInfo> ().lang == SystemLanguage.Portuguese)
			return description;
		return descriptionEnglish;
	}

	/// <summary>
	/// Only counter quests complete here, once qtAtual reaches qtMax: a Kill100 quest at 249 kills
	/// stays open, and at 250 it completes.
	/// </summary>
	public void CheckComplete(){
		if(isQt){
			if(qtAtual >= qtMax){
				isComplete = true;
			}
		}
	}

	/// <summary>
	/// After opening the player's quest window, counts the completed quests in SystemInfo's list,
	/// and asks SystemInfo to complete the achievement quest when exactly 8 are complete.
	/// </summary>
	public void CheckCompleteMessage(){
		if(isComplete){
			GameObject.FindObjectOfType<Player> ().OpenWindowInfoQuest (this);
			int qts = 0;
			foreach(Quest q in GameObject.FindObjectOfType<SystemInfo> ().quests){
				if(q.isComplete)
					qts++;
			}
			if(qts == 8){
				GameObject.FindObjectOfType<SystemInfo>().CompleteAchiev();
			}
		}
	}

	public void AddKill(){
		if(isComplete)
			return;
		if(type == QuestType.Kill100){
			qtAtual ++;
			PlayerPrefs.SetInt("Kill100",qtAtual);
			CheckComplete();
			CheckCompleteMessage();
		}
	}

	public void AddGold(int col,int have)
	{
		if(isComplete)
			return;
		if(type == QuestType.HaveGold){
			// Keeps the highest gold amount reported, not a sum: reports of 600 then 400 leave
			// 600, and a report of 1000 completes the quest.
			if(have > qtAtual){
				qtAtual = have;
				PlayerPrefs.SetInt("HaveGold",qtAtual);
				CheckComplete();
				CheckCompleteMessage();
			}
		}
	}

	public void AddKillRanged(){
		if(isComplete)
			return;
		if(type == QuestType.Kill100WithBow){
			qtAtual ++;
			PlayerPrefs.SetInt("Kill100WithBow",qtAtual);
			CheckComplete();
			CheckCompleteMessage();
		}
	}

	public void AddDeath(){
		if(isComplete)
			return;
		if(type == QuestType.Die100){
			qtAtual ++;
			PlayerPrefs.SetInt("Die100",qtAtual);
			CheckComplete();
			CheckCompleteMessage();
		}
	}

	public void Gamble(int have){
		if(isComplete)
			return;
		if(type == QuestType.Shrine256){
			// Unlike gold, bets add up: 500 then 1500 reach the 2000 target.
			qtAtual += have;
			PlayerPrefs.SetInt("Shrine256",qtAtual);
			CheckComplete();
			CheckCompleteMessage();
		}
	}

	public void CompleteFindItem(){
		if(isComplete)
			return;
		if(type == QuestType.FindItem){
			// Completes directly and stores 1 as its flag, with no CheckComplete because isQt is
			// false here.
			isComplete = true;
			PlayerPrefs.SetInt("FindItem",1);
			CheckCompleteMessage();
		}
	}

	public void AddCombo(int c){
		if(isComplete)
			return;
		if (type == QuestType.Combo){
			// As with gold, only a new best combo is stored, so a combo of 3 after a 4 changes
			// nothing.
			if(c > qtAtual){
				qtAtual = c;
				PlayerPrefs.SetInt("Combo",c);
				CheckComplete();
				CheckCompleteMessage();
			}
		}
	}
	public void CompleteGame(){
		if(isComplete)
			return;
		if(type == QuestType.CompleteGame){
			isComplete = true;
			PlayerPrefs.SetInt("CompleteGame",1);
			CheckCompleteMessage();
		}
	}

	public void CompleteAchiev(){
		if(isComplete)
			return;
		if(type == QuestType.Achiev){
			isComplete = true;
			PlayerPrefs.SetInt("Achiev",1);
			CheckCompleteMessage();
		}
	}
}
