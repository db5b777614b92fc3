/*
 * Trick holds one trick's inspector-set settings plus its runtime state (active, count, time) and
 * owns at most one on-screen BonusText label. Activate marks the trick active and refreshes the
 * label; UpdateText builds the label text and takes a new label from Global.instance when one is
 * needed. Land, Fail and Reset clear the runtime state and end the label with Accept, Fail or Die
 * respectively. Award reads time and count, so call it before any of those three, which zero them.
 */
using System;
using UnityEngine;

[Serializable]
public class Trick
{
    public string      name = "trick";
    public int         price = 100;
    public string      anim = string.Empty;
    public int         tier = 1;
    public bool        inMenu = true;
    public bool        isLocked = false;
    public bool        isOwned  = false;
    public bool        newTrick = false;

    public bool        origIsLocked = false;
    public bool        origIsOwned = false;
    public bool        isDisabled = false;
    public string      customMenuCombo = string.Empty;
    public float       animSpeed = 1.0f;
    public float       animTime = 0.0f;
    public float       animTimeToEnd = 0.5f;
    public float       minTime = 0.5f;
    public bool        ikBody = true;
    public bool        ikHead = true;
    public bool        ikLegs = true;
    public bool        ikArms = true;
    public string      condCombo = string.Empty;
    //score
    public int         score = 0;
    public bool        timed = false;
    public bool        holding = false;
    public Vector3     angles = Vector3.zero;
    public float       angleTime = 1;
    public bool        rotating = false;
    public bool        rotatingAnim = false;
    public bool        rotatingFreeZ = false;
    public int         condBackFlip = 0;
    public int         condFrontFlip = 0;
    public int         condWheelBInTouch = 0;
    public int         condWheelFInTouch = 0;
    public float       forkAngle = 0;
    [HideInInspector]
    public bool        startedHolding = false;
    [HideInInspector]
    public bool        endedHolding = false;
    [HideInInspector]
    public bool        active = false;
    [HideInInspector]
    public bool        animStarted = false;
    [HideInInspector]
    public int         count = 0;
    [HideInInspector]
    public float       time = 0.0f;

    /// <summary>
    /// Null whenever no label is currently owned; UpdateText fills it and Land, Fail and Reset set
    /// it back to null.
    /// </summary>
    private BonusText   bonusText = null;

	// --------------------------------------------------------------------   
    public void Activate()
    {
        // A timed trick that is already active keeps its current label and only has its text
        // refreshed; every other call shows a fresh label.
        UpdateText(!active || !timed);        
        active = true;
    }

	// --------------------------------------------------------------------   
    public void UpdateText(bool doReappear = false)
    {
        string strName = name;

        if (timed)
        {
            // Time is truncated to whole seconds and one tenth digit, e.g. time 3.47 gives "trick
            // 3.4".
            strName += " " + Mathf.FloorToInt(time) + "." + Mathf.FloorToInt((time - Mathf.FloorToInt(time))*10);
        }
        else
        if (count > 1)
        {
            // The count prefix appears only above one and never on timed tricks, e.g. count 3
            // gives "3X trick".
            strName = count + "X " + strName;
        }
        
        
        if (doReappear ||
            !bonusText)
        {
            // The old label is ended before a new one is taken, so the trick never owns two labels
            // at once.
            if (bonusText)
            {
                bonusText.Die();
            }

            bonusText = Global.instance.FreeBonusText();           

            BonusTextColors color = BonusTextColors.btcDefault;
            // Tiers 1, 2 and 3 map to bronze, silver and gold; any other tier keeps the default
            // color.
            switch (tier)
            {
                case 1:
                    color = BonusTextColors.btcBronze;
                    break;
                case 2:
                    color = BonusTextColors.btcSilver;
                    break;
                case 3:
                    color = BonusTextColors.btcGold;
                    break;
            }   
            bonusText.Appear(strName, BonusTextKinds.btTrick, color);
        }
        bonusText.UpdateText(strName);
    }

	// --------------------------------------------------------------------   
    public void ResetParams()
    {
        animStarted = false;
        active = false;
        time = 0;
        count = 0;        
    }

	// --------------------------------------------------------------------   
    public void Land()
    {
        ResetParams();
        if (bonusText)
        {
            bonusText.Accept();
            bonusText = null;
        }
    }
    
	// --------------------------------------------------------------------   
    public int Award()
    {
        if (timed)
        {
            // Timed tricks score per second, rounded, e.g. 2.5 seconds at score 100 gives 250;
            // untimed tricks give count times score, which is zero when count is zero.
            return Mathf.RoundToInt(time * score);
        }
        else
        {
            return count * score;
        }
    }

	// --------------------------------------------------------------------   
    public void Fail()
    {
        ResetParams();
        if (bonusText)
        {
            bonusText.Fail();
            bonusText = null;
        }
    }
    
	// --------------------------------------------------------------------   
    public void Reset()
    {
        ResetParams();
        if (bonusText)
        {
            bonusText.Die();
            bonusText = null;
        }
    }
}
