using UnityEngine;

//контрольная точка: респавн с нитро, которое было у игрока здесь; финиш; задание туториала
public class Checkpoint : MonoBehaviour {

	public bool						isFinish;
	public string					tutorialTask = "";	//трюк задания: "CanCan", "Backflip", "Combo"
	public string					tutGoalText = "";	//задание туториала ("" - обычная точка)
	public string					tutHelpText = "";
	public Tween					twTutHelp;			//панель подсказки задания
	[HideInInspector]
	public bool						isActive;

	private float					nitro;				//нитро игрока при взятии точки
	private bool					done;				//задание выполнено
	private Tutorial				tutorial;

	void Update (){
		if (!tutorial || done || Global.moto.curCheckpoint != this)
			return;
		//задание выполнено, когда туториал сообщил о приземлении трюка
		if (tutorialTask == "CanCan" && tutorial.landedCanCan ||
			tutorialTask == "Backflip" && tutorial.landedBackflip ||
			tutorialTask == "Combo" && tutorial.landedCombo)
			Done ();
	}

	//задание закрыто: выполнено или пройдено дальше
	void Done (){
		if (tutGoalText == "" || done)
			return;
		done = true;
		Global.menuControl.TutorialDone ();
	}

	//first - первое задание туториала, байк ещё ждёт на старте
	public void Activate (bool first = false){
		MotoControl moto = Global.moto;
		isActive = true;
		//до следующей точки доехал - прошлое задание закрыто
		if (moto.curCheckpoint)
			moto.curCheckpoint.Done ();
		moto.curCheckpoint = this;
		nitro = moto.nitroAmount;

		if (tutGoalText == "")
			return;
		if (!first)
			moto.LockControls ();	//экран задания снимает блокировку
		tutorial = GameObject.Find ("Tutorial").GetComponent <Tutorial>();
		tutorial.OnActivateCheckPoint ();
		Global.menuControl.ActivateTutScreen (tutGoalText, tutHelpText, twTutHelp);
	}

	public void Finish (){
		isActive = true;
		if (Global.moto.curCheckpoint)
			Global.moto.curCheckpoint.Done ();	//финиш закрывает последнее задание
		Global.instance.FinishTrack ();
	}

	public void Respawn (){
		Global.moto.nitroAmount = nitro;
		if (tutorial && !done)
			Global.menuControl.ShowTutorial (tutGoalText, tutHelpText, twTutHelp);
	}
}
