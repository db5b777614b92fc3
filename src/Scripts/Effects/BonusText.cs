using UnityEngine;

using System.Collections.Generic;

/// <summary>
/// Shows a popup text that stacks on one of two global shelf lists, tricks on the left and bonuses
/// on the right, with the newest on top and the previous top shrunk. A stage value moves it from
/// appearing to waiting to fading, timed in real time; bonus texts fade by themselves, trick texts
/// wait for Accept or Fail, and Die removes the text from its shelf and hides it.
/// </summary>
public class BonusText : MonoBehaviour {

    public float					sizeAppear = 80.0f;
    public float					sizeBig = 50.0f;
    public float					sizeSmall = 32.0f;
    public float					leftOffset = 0;
    public float					upOffset = 0;
    public float					shelfOffset = 0;
    public string					bonusKind = string.Empty;

    private BonusTextKinds			kind;
    private BonusTextColors			color;
    private List<BonusText>			shelf;
    private float					curUpOffset;
    private TextWithShadow			text;
    private int						stage; //0 Appear 1 Wait -1 Fade
    private float					timer;
    private bool					diminished;

    void Awake (){
        text = GetComponentInChildren <TextWithShadow>();
        transform.parent = Global.instance.guiRoot;
    }

    void Start () {	
	}

    void Update (){
        // Dividing by timeScale below turns scaled frame time back into real time, so a near-zero
        // scale is skipped.
        if (Time.timeScale < 0.01f)
            return;

        float rate = 1.0f;
        if (stage == 0)
            rate = 1.0f;
        if (stage == 0 && timer >= 1){
            stage = 1;
            timer = 0;
        }
        // Trick texts have no timeout in stage 1.
        if (kind == BonusTextKinds.btBonus && stage == 1){
            rate = 1;
            if (timer >= 1) Fade ();
        }
        if (stage == -1 && timer >= 0.5f){
            Die ();
        }
        timer += Time.deltaTime / Time.timeScale * rate;
    }

    public void UpdateText (string _text){
        text.SetText (_text, false, 3);
        // New text during the wait restarts the 1 second bonus timeout.
        if (stage == 1)
            timer = 0;
    }
    public Color GetColor (){
        return  Color.white;
    }

    public void Appear (string _text, BonusTextKinds _kind = BonusTextKinds.btBonus, BonusTextColors _color = BonusTextColors.btcDefault) {
        Global.Log ("Appearing bonus text " + name + " text : " + _text);
        gameObject.SetActiveRecursively (true);
        kind = _kind;
        color = _color;
        curUpOffset = upOffset;
        text.SetText (_text, false, 3);
        // Grows in at sizeAppear and settles to sizeBig over 0.5 s, while the alpha rises from 0
        // over 0.25 s.
        GetComponent <Tween>().ScaleFromTo (Vector3.one * sizeAppear, Vector3.one * sizeBig, 0.5f);
        Color tempCol = GetColor ();
        tempCol.a = 0;
        text.SetColor (tempCol);
        text.AnimColor (GetColor (), 0.25f);
        transform.localScale = Vector3.one * sizeAppear;

        switch (_kind){
            case BonusTextKinds.btTrick: shelf = Global.instance.trickShelf; 
                text.SetAnchor (TextAnchor.MiddleLeft);
                transform.localPosition = new Vector3 (leftOffset, -curUpOffset, 0);
                break;
            case BonusTextKinds.btBonus: shelf = Global.instance.bonusShelf; 
                text.SetAnchor (TextAnchor.MiddleRight);
                transform.localPosition = new Vector3 (-leftOffset, -curUpOffset, 0);
                break;
        }

        // Removing first keeps a reappearing text from being listed twice; the old top is
        // diminished before this one takes index 0.
        shelf.Remove (this);
        if (shelf.Count > 0) shelf [0].Diminish ();
        shelf.Insert (0, this);

        UpdateShelf ();

        stage = 0;
        timer = 0;
    }
    public void Accept (){
        text.AnimColor (new Color (0.5f, 1, 0.5f, 0), 0.5f);
        stage = -1;
        timer = 0;
    }
    public void Fail (){
        text.AnimColor (new Color (1, 0, 0, 0), 0.5f);
        stage = -1;
        timer = 0;
    }
    public void Fade (){
        Color tempCol = text.customColor;
        tempCol.a = 0;
        text.AnimColor (tempCol, 0.5f);
        stage = -1;
        timer = 0;
    }
    public void Die (){
        Global.Log ("Dying bonus text " + name + " text : " + text.text);
        shelf.Remove (this);
        gameObject.SetActiveRecursively (false);
    }
    public void UpdateShelf (){
        // Each entry is placed below the previous one by shelfOffset; with upOffset 10 and
        // shelfOffset 30 the Y positions are -10, -40 and -70.
        float curY = upOffset;
        foreach (BonusText shelved in shelf){
            shelved.curUpOffset = curY;
            // This text's kind sets the side for every entry on the shelf.
            switch (kind){
                case BonusTextKinds.btTrick: shelved.GetComponent <Tween>().MoveTo (new Vector3 (leftOffset, -shelved.curUpOffset, 0), 0.25f); break;
                case BonusTextKinds.btBonus: shelved.GetComponent <Tween>().MoveTo (new Vector3 (-leftOffset, -shelved.curUpOffset, 0), 0.25f); break;
            }
            curY += shelfOffset;
        }
    }
    public void Diminish (){
        diminished = true;
        GetComponent <Tween>().ScaleTo (Vector3.one * sizeSmall, 0.5f);
        Color tempCol = GetColor ();
        tempCol.a = 0.8f;
        text.AnimColor (tempCol, 0.5f);
    }
}
