/*
 * On Awake, enables Unity logging, caps the frame rate at 60, initializes SpriteManager and then
 * shows the Gameplay panel.
 */
using DG.Tweening;
using UnityEngine;
using APIClass;
using ElneRo;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;


  

public class Gameplay_Test : MonoBehaviour
{
    void Awake()
    {
        Debug.unityLogger.logEnabled = true;
        // VSync is turned off so that targetFrameRate takes effect.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 60;

        MonoBehaviourSingleton<SpriteManager>.Instance.Init();

        Ready();
    }

    private void Ready()
    {
        MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.Gameplay);
    }
}
