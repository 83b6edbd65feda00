using UnityEngine;
using UnityEngine.EventSystems;

public class HoverButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private int originalIndex;

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Later siblings draw over earlier ones in UI.
        transform.SetAsLastSibling(); // Met ce bouton au premier plan
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // originalIndex must be set in the inspector to this button's resting sibling index.
        transform.SetSiblingIndex(originalIndex); // Remet le bouton à sa position initiale
    }
}
