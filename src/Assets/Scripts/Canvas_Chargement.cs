using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

using Unity.Netcode;

public class Canvas_Chargement : MonoBehaviour
{
    void OnEnable()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        StartCoroutine(WaitAndAssignCamera());
    }

    void OnDisable()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }
    
    private IEnumerator WaitAndAssignCamera()
    {
        Camera camera = null;

        // Attendre que la caméra devienne disponible
        while ((camera = Camera.main) == null)
            yield return null;

        Canvas canvas = GetComponent<Canvas>();

        // Vérifier le Render Mode (il faut qu'il soit en Screen Space - Camera)
        if (canvas.renderMode != RenderMode.ScreenSpaceCamera)
        {
            Debug.Log("RenderMode incorrect, on le corrige !");
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
        }

        // Assigner la caméra
        canvas.worldCamera = camera;

        Debug.Log("Caméra assignée au Canvas : " + camera.name);
    }
}
