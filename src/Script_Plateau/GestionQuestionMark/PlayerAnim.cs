/*
 * Animates the player and its outline in step: a coroutine started once rolls a wink chance every
 * two seconds until Activate(false), then triggers the victory animation.
 */
using System.Collections;
using UnityEngine;

public class PlayerAnim : MonoBehaviour
{
    [SerializeField] private Animator anim;
    [SerializeField] private Animator animOutline;
    private bool isActivated = true; // Permet de stopper la coroutine
    private int randomValue;

    public void Activate(bool Onoff)
    {
        isActivated = Onoff;
    }

    void Start()
    {
        StartCoroutine(CheckForWink());
    }


    IEnumerator CheckForWink()
    {
        while (isActivated)
        {
            yield return new WaitForSeconds(2f);
            // Integer Range excludes its upper bound, so values 1 to 3 come out and a wink fires
            // about one time in three.
            randomValue = Random.Range(1, 4);
            if (randomValue == 1)
            {
                anim.SetTrigger("winkPlayer");
                animOutline.SetTrigger("winkPlayer");
            }
        }

        anim.ResetTrigger("winkPlayer");
        animOutline.ResetTrigger("winkPlayer");
        EndGame();
    }

    public void EndGame()
    {
        anim.SetTrigger("victoryPlayer");
        animOutline.SetTrigger("victoryPlayer");
    }
}
