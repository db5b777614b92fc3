/*
 * Shows a loading bar while the streamed menu level downloads, then, once at least 2 seconds have
 * passed, fades to black and loads the level a single time.
 */
using UnityEngine;
using System.Collections;

public class LoadingScene : MonoBehaviour
{
    public Tween		Loading;
    public Tween		twLoadingBar;
    public UISlicedSprite spBar;

    private bool		isComplete;
    private float		barSize;
    private float		barSpeed;
    private float		curBarSize;

    void Start (){
        Loading.Open ();
        twLoadingBar.Open ();
        barSize = spBar.transform.localScale.x;
        // The bar starts at 20 percent of its authored width.
        curBarSize = barSize * 0.2f;
        spBar.transform.localScale = new Vector3 (curBarSize, spBar.transform.localScale.y, 1);
    }

    void Update (){
        if (isComplete)
            return;
        float barScale = 0;
        if (Time.time > 2.0f && Application.CanStreamedLevelBeLoaded ("newMenu")){
            barScale = 1;
            StartCoroutine ("LoadMenu");
            isComplete = true;
        } else {
            // Stream progress maps onto 20 to 100 percent of the bar; half loaded targets 0.6 of
            // barSize.
            barScale = barSize * Mathf.Lerp (0.2f, 1.0f, Application.GetStreamProgressForLevel ("newMenu"));
            spBar.transform.localScale = new Vector3 (curBarSize, spBar.transform.localScale.y, 1);
        }
        curBarSize = Mathf.SmoothDamp (curBarSize, barScale, ref barSpeed, 0.5f);
    }

    IEnumerator LoadMenu (){
        GameObject.Find ("white").GetComponent <Tween>().ColorTo (Color.black, 0.25f);
        Loading.Close ();
        twLoadingBar.Close ();
        // Waits for the 0.25 s fade and the tween close before switching levels.
        yield return new WaitForSeconds (0.25f);
        Application.LoadLevel ("newMenu");
    }
}
