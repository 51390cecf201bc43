/*
 * Keeps a happiness value clamped between 0 and 100 and shows it on a UI bar, whose width follows
 * the fraction and whose colour is yellow, orange or red. Each increase or decrease clamps the
 * value and then redraws the bar. The Invoke methods start changes of one point every second.
 */
using UnityEngine;
using UnityEngine.UI;

public class HappinessController : MonoBehaviour
{
    public GameObject happiness_metre;
    public float happiness_level;
    private float max_level = 100f;
    private float min_level = 0f;

    void Start()
    {
        UpdateHappinessMetre();
    }

    public void InvokeDecay(float num)
    {
        // Each call adds another repeating schedule, so calling this twice makes happiness decay
        // by two points per second.
        InvokeRepeating("DecayHappiness", 1f, 1f);
    }

    public void InvokeRestoration(float num)
    {
        InvokeRepeating("Restoration", 1f, 1f);
    }

    void DecayHappiness()
    {
        DecreaseHappiness(1f);
    }

    void Restoration()
    {
        IncreaseHappiness(1f);
    }

    public void IncreaseHappiness(float incr)
    {
        if(happiness_level+incr < max_level)
        {
            happiness_level += incr;
        }
        else
        {
            happiness_level = max_level;
        }

        UpdateHappinessMetre();
    }

    public void DecreaseHappiness(float decr)
    {
        if (happiness_level - decr > min_level)
        {
            happiness_level -= decr;
        }
        else
        {
            happiness_level = min_level;
        }

        UpdateHappinessMetre();
    }

    private void UpdateHappinessMetre()
    {
        // Fraction of the full range: a level of 60 gives 0.6, which is not above 0.75, so the bar
        // turns orange.
        float percentage = happiness_level / (max_level - min_level);

        Vector3 newMetreScale = new Vector3(percentage, happiness_metre.transform.localScale.y, happiness_metre.transform.localScale.z);
        happiness_metre.transform.localScale = newMetreScale;

        Color newColor;
        //Set color based on levels
        if (percentage > 0.75f){
            newColor = Color.yellow;
        }
        else if (percentage > 0.25f){
            // Orange: full red, 0.64 green and no blue.
            newColor = new Color(255f/255f, 0.64f, 0);
        }
        else{
            newColor = Color.red;
        }

        happiness_metre.GetComponent<Image>().color = newColor;
    }
}
