/*
 * Each frame nudges a wind value toward a random turning point, reverses direction when it is
 * reached, and passes the value to the animator's "Wind" float.
 */
using UnityEngine;

public class CherryTree : MonoBehaviour
{

    public Animator cherryTreeAni;

    private void Update()
    {
        if (windPower >= windXtreme)
        {
            // The new low target stays below 0.5, under the current value, so the next check does
            // not flip the direction straight back.
            windSens = false;
            windXtreme = Random.Range(0.05f, 0.5f);
        }

        if (windPower <= windXtreme)
        {
            windSens = true;
            windXtreme = Random.Range(0.6f, 1f);
        }

        if (windSens == true)
        {
            // The step is per frame, so the sway speed depends on frame rate.
            windPower += 0.00001f;
        }
        else
        {
            windPower -= 0.00001f;
        }


        if (!cherryTreeAni.Equals(null) && cherryTreeAni.enabled)
        {
            cherryTreeAni.SetFloat("Wind", windPower);
        }

    }

    private float windPower = 0.5f;
    /// <summary>
    /// Above the 0.5 start, so the first frame sets a climbing target between 0.6 and 1.
    /// </summary>
    private float windXtreme = 1.1f;
    private bool windSens = true;

}
