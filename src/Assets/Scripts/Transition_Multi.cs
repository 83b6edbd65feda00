/*
 * Returns from a networked game to the menu: it shuts down and destroys any assigned
 * NetworkManager, triggers the out animations and loads level 0. It also forwards a sound index to
 * GestionMusicsSounds.
 */
using Unity.Netcode;
using UnityEngine;

public class Transition_Multi : MonoBehaviour
{
    [Header("Gogyo Animation")]
    [SerializeField] Animator transition, networkFond, boutonRond, gogyo;
    [SerializeField] NetworkManager networkManager; 

    public void RetourMenu()
    {

        if (networkManager != null)
        {
            if (networkManager.IsServer)
            {
                networkManager.Shutdown(); 
            }
            else if (networkManager.IsClient)
            {
                networkManager.Shutdown(); 
            }

            // The GameObject is destroyed even when the manager was neither server nor client.
            Destroy(networkManager.gameObject); 
        }

        networkFond.SetTrigger("In_Out");
            boutonRond.SetTrigger("In_Out");
        gogyo.SetTrigger("In_Out");
        transition.Play("Transition_Out Animation");
        
            GameManager.Instance.LoadLevel(0);


    }

    public void FauxPlatoPlaySound(int soundIndex)
    {
        GestionMusicsSounds.Instance.PlaySound(soundIndex);

    }
}
