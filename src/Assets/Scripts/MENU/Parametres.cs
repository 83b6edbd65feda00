using UnityEngine;
using UnityEngine.UI;

public class Parametres : MonoBehaviour
{
    [SerializeField]
    private Animator animator;                                      // Animator du Toggle
    [SerializeField]
    private GameObject cadenas;                                     // Cache du Toggle Karma
    [SerializeField]
    private GameObject flag1;                                       // Flag Français
    [SerializeField]
    private GameObject flag2;                                       // Flag Anglais
    [SerializeField]
    private Toggle karmaToggle;                                     // Toggle Karma
    [SerializeField]
    private Toggle circleToggle;                                    // Toggle Circle
    [SerializeField]
    private Slider sliderSfx;                                       // Slider volume Sfx
    [SerializeField]
    private Slider sliderMusic;                                     // Slider volume Musique
    [SerializeField]
    private Slider sliderReflexion;                                 // Slider Niveau Reflexion

    /// <summary>
    /// Sauvegarde la valeur dans GameManager.G_Karma.
    /// </summary>
    public void OnToggledisplayCadenas()
    {       
        GameManager.Instance.G_Karma = karmaToggle.isOn;
    }    

    /// <summary>
    /// Déclenche l'animation du bouton toggle sur sa sélection.
    /// </summary>
    public void OnToggleValueChanged()
    {
        animator.SetBool("Circle_On", circleToggle.isOn);
    }

    /// <summary>
    /// Vérifie si le bouton toggle doit être désactivé ou non.
    /// </summary>
    public void OpenParam()
    {
        // Listeners are bound to the current GestionMusicsSounds.Instance each time the panel
        // opens.
        sliderMusic.onValueChanged.RemoveListener(GestionMusicsSounds.Instance.UpdateVolumeMusic);     // retirés puis ajoutés : un seul appel par changement
        sliderReflexion.onValueChanged.RemoveListener(GestionMusicsSounds.Instance.UpdateNiveauReflexion);
        sliderSfx.onValueChanged.RemoveListener(GestionMusicsSounds.Instance.UpdateVolumeSound);
        sliderMusic.onValueChanged.AddListener(GestionMusicsSounds.Instance.UpdateVolumeMusic);
        sliderReflexion.onValueChanged.AddListener(GestionMusicsSounds.Instance.UpdateNiveauReflexion);
        sliderSfx.onValueChanged.AddListener(GestionMusicsSounds.Instance.UpdateVolumeSound);
        gameObject.SetActive(true);                                     // Activer ce gameObject (T clear).
        // Sliders are filled after the listeners are attached, so a value that differs from the
        // slider's current one fires onValueChanged and pushes the saved setting to
        // GestionMusicsSounds.
        sliderReflexion.value = GameManager.Instance.G_Reflexion;
        sliderMusic.value = GameManager.Instance.G_Music;
        sliderSfx.value = GameManager.Instance.G_SFX;
        circleToggle.isOn = GameManager.Instance.G_Circle;
        // Set directly because assigning an unchanged isOn raises no event, so
        // OnToggleValueChanged would not run.
        animator.SetBool("Circle_On", GameManager.Instance.G_Circle);

        // 0 shows the French flag and 1 the English one; any other value leaves both flags as they
        // were.
        switch (GameManager.Instance.G_language)
        {
            case 0:
                flag1.SetActive(true);                                  // Flag français display.
                flag2.SetActive(false);
                break;
            case 1:
                flag1.SetActive(false);
                flag2.SetActive(true);                                  // Flag anglais display.
                break;
            default:
                break;
        }
        
        // Loaded before the lock check, so a locked toggle still shows the saved value.
        karmaToggle.isOn = GameManager.Instance.G_Karma;                // Chargement de la valeur

        // Below 30 XP the padlock covers the karma toggle and it cannot be changed; from 30 XP it
        // is unlocked.
        if (GameManager.Instance.G_XP < 30)                                // Verification de l'activation du toggle 
        {
           cadenas.SetActive(true);
            karmaToggle.interactable = false;
        }
        else
        {
            cadenas.SetActive(false);
            karmaToggle.interactable = true;
        }
    }
      
    /// <summary>
    /// Sauvegarde le volume Sfx et Musique.
    /// </summary>
    public void CloseParam()
    {
        // The language comes from GameManager, not from a widget, because DisplayFlag writes it
        // there directly.
        GestionMusicsSounds.Instance.SaveVolume(sliderMusic.value, sliderSfx.value, GameManager.Instance.G_language, karmaToggle.isOn, circleToggle.isOn, sliderReflexion.value);
        gameObject.SetActive(false);                                    // Désactiver ce gameObject (T clear).
    }

    /// <summary>
    /// Afficher le bon Flag dans les paramètres.
    /// </summary>
    public void DisplayFlag()
    {
        // Flips between 0 and 1 and swaps the visible flag; any other value changes nothing.
        switch (GameManager.Instance.G_language)
        {
            case 0:
                flag1.SetActive(false);                                 // Flag français cacher.
                GameManager.Instance.G_language = 1;                    // Changer pour la langue anglaise (do switch command).
                flag2.SetActive(true);                                  // Flag anglais afficher.
                break;
            case 1:
                flag2.SetActive(false);                                 // Flag anglais cacher.
                GameManager.Instance.G_language = 0;                    // Changer pour la langue français (do switch command).
                flag1.SetActive(true);                                  // Flag français afficher.
                break;
            default:
                break;
        }
    }
}
