/*
 * Picks one of the four assigned clips at random and sets it on the attached audio source on
 * Awake; calling Randomize picks again.
 */
using UnityEngine;

public class RndSound : MonoBehaviour 
{
    public AudioClip sound1;
    public AudioClip sound2;
    public AudioClip sound3;
    public AudioClip sound4;

	void Awake () 
    {
        Randomize();
	}

    public void Randomize()
    {
        // Integer Random.Range excludes the upper bound, so r is 1 to 4 and exactly one branch
        // assigns a clip.
        int r = Random.Range(1, 5);
        if (r == 1)
            audio.clip = sound1;
        if (r == 2)
            audio.clip = sound2;
        if (r == 3)
            audio.clip = sound3;
        if (r == 4)
            audio.clip = sound4;
    }
	void Update () 
    {
	}
}
