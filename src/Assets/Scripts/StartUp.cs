/*
 * Registers the game manager's scene listener, then shows the Title panel with no delay.
 */
using UnityEngine;
using ElneRo;

public class StartUp : MonoBehaviour
{
    void Start()
    {
        MonoBehaviourSingleton<GameManager>.Instance.RegisterSceneListener();
        MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.Title, 0f);
    }
}
