using UnityEngine.EventSystems;

/// <summary>
/// A button that plays the scale animation of Room_ButtonScale when it is clicked.
/// </summary>
public class ButtonScale : Room_ButtonScale, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {
        PlayScaleAnimation();
    }
}
