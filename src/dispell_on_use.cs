/*
 * Makes an object a barrier that can be dispelled. On use, it reads Corruption_level from Lua and,
 * if that is at least dispel_cost, plays the player's Dispell trigger, sets an alert, spends the
 * cost through corruption_controller and destroys itself after two seconds. Entering its trigger
 * sets the prompt on its Usable component.
 */
using UnityEngine;
using PixelCrushers.DialogueSystem;

public class dispell_on_use : MonoBehaviour {
    public int dispel_cost;
    private int corruption;
    // Set on dispelling, so using the barrier again before it is destroyed does nothing.
    private bool isDispelled = false;
    public Animator pl_anim;
    public string alert_on_dispell;
    public bool startRestoration;
    public bool startDecay;

    void OnUse()
    {
        corruption = DialogueLua.GetVariable("Corruption_level").AsInt;
        if (isDispelled == false && corruption >= dispel_cost)
        {
            Dispell();
        }
    }
    void Dispell(){
        isDispelled = true;
        // The two-second delay keeps the object alive for the rest of this method and the
        // animation, and isDispelled blocks repeat uses during that time.
        Destroy(gameObject, 2);
		pl_anim = GameObject.FindGameObjectWithTag("UMA_player").GetComponent<Animator>();
        DialogueLua.SetVariable("Alert", "Mental Barrier Destroyed");
        DialogueLua.SetVariable("Alert", alert_on_dispell);
        pl_anim.SetTrigger("Dispell");
		GameObject.Find("CorruptionManager").GetComponent<corruption_controller>().LoseCorruption(dispel_cost);

        if (startRestoration)
        {
            // Both flags can be set, in which case HappinessManager receives both messages, each
            // with 2 as its argument.
            GameObject.Find("HappinessManager").SendMessage("InvokeRestoration", 2f);
        }
        if (startDecay)
        {
            GameObject.Find("HappinessManager").SendMessage("InvokeDecay", 2f);
        }
    }

   void OnTriggerEnter (Collider col)
    {
        // The prompt is chosen only on entry, so a change in corruption while inside the trigger
        // shows only after leaving and entering again.
        int corruption = DialogueLua.GetVariable("Corruption_level").AsInt;
        if (corruption >= dispel_cost)
        {
            GetComponent<Usable>().overrideUseMessage = "Press Space to Dispell Mental Fortification";
        }
        else
        {
            GetComponent<Usable>().overrideUseMessage = "Need " + dispel_cost + " Corruption to Dispell Mental Fortification";
        }
    }
}
