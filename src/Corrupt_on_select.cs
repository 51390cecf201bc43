/*
 * Lets a usable object be corrupted once, but only when the player has enough corruption. OnUse
 * compares the Dialogue System Lua variable Corruption_level with corruption_cost and plays the
 * player's Corrupt animation trigger. One second later, SendCorrupt messages the corruption and
 * happiness managers that Start found by name. OnTriggerEnter uses the same check to rewrite the
 * use prompt.
 */
using UnityEngine;
using PixelCrushers.DialogueSystem;

public class Corrupt_on_select : MonoBehaviour
{
    private bool isCorrupt = false;
    public int corruption_worth;
    public int corruption_cost;
    public float happiness_damage;
    private Animator pl_anim;

    private GameObject corruption_manager;
    private GameObject happiness_manager;

    void Start()
    {
        corruption_manager = GameObject.Find("CorruptionManager");
        happiness_manager = GameObject.Find("HappinessManager");
    }

    void OnUse()
    {
        if(isCorrupt == false)
        {
            var corruptionlevel = DialogueLua.GetVariable("Corruption_level").AsInt;
            if (corruptionlevel >= corruption_cost){
                pl_anim = GameObject.FindGameObjectWithTag("UMA_player").GetComponent<Animator>();
                // Set before the delayed call, so using the object again during the one-second
                // wait cannot queue a second payout.
                isCorrupt = true;
                pl_anim.SetTrigger("Corrupt");
                Invoke("SendCorrupt", 1f);
            }

        }
    }

    void SendCorrupt()
    {
        corruption_manager.SendMessage("LoseCorruption", corruption_cost);
        corruption_manager.SendMessage("GainCorruption", corruption_worth);
        happiness_manager.SendMessage("DecreaseHappiness", happiness_damage);
        // Broadcasts Corrupt to the other scripts on this same GameObject.
        SendMessage("Corrupt");
    }

    void OnTriggerEnter(Collider col)
    {
        var corruptionlevel = DialogueLua.GetVariable("Corruption_level").AsInt;
        if (corruptionlevel >= corruption_cost){
            GetComponent<Usable>().overrideUseMessage = "Press Space to Corrupt Memory";
        }
        else{
            GetComponent<Usable>().overrideUseMessage = "Need "+corruption_cost+" Corruption to Corrupt Memory";
        }
    }
}
