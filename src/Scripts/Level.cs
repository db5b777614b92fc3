using UnityEngine;

public class Level : MonoBehaviour {
	public string scene = "";			//track scene, also the menu picture
	public string text = "";
	public string kind = "sprint";		//sprint, cross, enduro, tutorial, freestyle, hillclimb
	public int tier = 1;				//0 training .. 5 final
	public int numLaps = 1;				//freestyle: the runs
	public int numRacers = 4;			//with the player
	public float timerLimit = 60;		//freestyle run time
	public bool trickMode = false;
	public float AdditionalLight = 0;
	public int[] money;					//prize per place
	public Ach[] achs;					//three challenges
	public string unlock = "";			//what winning unlocks: "level:Name, bike:Name, trick:Name, power, control, nitro, paint, decals, rims, armor, nitropack, protraining"

	//progress
	public bool isLocked = false;
	public bool isDisabled = false;
	public bool newLevel = false;
	public int recordPlace = 0;
	public float recordTime = 0;
	public int recordScore = 0;
}
