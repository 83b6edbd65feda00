using UnityEngine;

/// <summary>
/// Turns this object to face the main camera around the vertical axis only. It also keeps an
/// outline just behind it.
/// </summary>
public class BillBoard : MonoBehaviour
{
    [SerializeField] private GameObject outlinePlayer;
    private float distanceBehind = -0.02f;  // Distance pour placer derrière l'objet

    void Update()
    {
        Camera cameraMain = Camera.main;

        if (cameraMain != null)
        {
            // 🔹 Calcul du nouvel angle du personnage (Billboard)
            Vector3 dirToMainCam = cameraMain.transform.position - transform.position;
            // The height difference is dropped, so the object stays upright instead of tilting
            // towards the camera.
            dirToMainCam.y = 0f; // Ignorer l'inclinaison
            Quaternion targetRotation = Quaternion.LookRotation(dirToMainCam);
            transform.rotation = targetRotation;

            // 🔹 Placement de l'outline derrière l’objet
            if (outlinePlayer != null)
            {
                Vector3 directionToMainCam = (transform.position - cameraMain.transform.position).normalized;
                // distanceBehind is negative, so the outline moves 0.02 units further from the
                // camera along the camera-to-object line. That keeps it drawn behind the object.
                Vector3 behindObjectPosition = transform.position - directionToMainCam * distanceBehind;

                outlinePlayer.transform.position = behindObjectPosition;
                outlinePlayer.transform.rotation = targetRotation; // Alignement de l’outline
            }
        }
    }

}
