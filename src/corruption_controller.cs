/*
 * Keeps the player's corruption count and mirrors it to a UI Text and to the Dialogue System Lua
 * variable Corruption_level, which dispell_on_use reads to decide whether a barrier can be
 * dispelled.
 */
using UnityEngine;
using UnityEngine.UI;
using PixelCrushers.DialogueSystem;

public class corruption_controller : MonoBehaviour {
    public int corruption_count;
    public GameObject corruption_gui;

    public void GainCorruption(int incr)
    {
        corruption_count += incr;
        DialogueLua.SetVariable("Alert", "Gained " + incr + " Corruption");
        UpdateCorruption();
    }

    public void LoseCorruption(int decr)
    {
        // Clamps at zero: count 3 with decr 5 gives 0 rather than -2, and an exact match, 3 minus
        // 3, also ends at 0.
        if (corruption_count-decr > 0) 
        {
            corruption_count -= decr;
        }
        else
        {
            corruption_count = 0;
        }
        UpdateCorruption();
    }

    void UpdateCorruption()
    {
        // corruption_gui must carry a Text component, or this line throws.
        corruption_gui.GetComponent<Text>().text = corruption_count.ToString();
        DialogueLua.SetVariable("Corruption_level", corruption_count.ToString());
        print("Updating..." + corruption_count);
        int corruption_level = DialogueLua.GetVariable("Corruption_level").AsInt;
        print(corruption_level);
    }
}
