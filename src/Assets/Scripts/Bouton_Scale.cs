/*
 * Gives a UI button hover and click feedback, and can quit the game. Entering sets the Animator's
 * isMouseOver flag and tints the target image dark red, and leaving restores the color saved in
 * Awake. Clicking fires isClickOn, turns the image black and disables the optional other button.
 * QuitGame starts the logout request and a separate two-second timer that then quits.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class Bouton_Scale : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    [SerializeField]
    private Image cible;

    private Animator animator;
    private Color originalColor;
    [SerializeField]
    private Button buttonToDisable;

    void Awake()
    {
        animator = GetComponent<Animator>();
        // Saved before any pointer event so OnPointerExit can restore it, so cible must be
        // assigned in the Inspector.
        originalColor = cible.color; // Sauvegarde la couleur initiale
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        animator.SetBool("isMouseOver", true);
        cible.color = new Color(0.5f, 0.0f, 0.0f);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        animator.SetBool("isMouseOver", false);
        cible.color = originalColor; // Utilise la couleur initiale
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        animator.SetTrigger("isClickOn");
        cible.color = new Color(0f, 0f, 0f);

        if (buttonToDisable != null)
        {
            buttonToDisable.interactable = false;
        }
    }

    public void QuitGame()
    {
        Debug.Log("Jeu quitté !");
        StartCoroutine(GameManager.Instance.SendLogoutRequest(GameManager.Instance.BDD_id));
        // Both coroutines run side by side, so the quit comes two seconds later whether or not the
        // logout request has finished.
        StartCoroutine(PauseQuitGame());
    }

    private IEnumerator PauseQuitGame()
    {
        yield return new WaitForSeconds(2f);
        Application.Quit();
    }

}
