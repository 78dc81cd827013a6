using Coffee.UIExtensions;
using DG.Tweening;
using UnityEngine;
using NPAPI;
using NPAPI.RaidBattle;
using APIClass;
using ElneRo;
using ElneRo.Managers;using UnityEngine.UI;
using UnityEngine.EventSystems;
using FBAuth;
using UnityEngine.Rendering;
using Fr01;
using kernel;


  

public class Gameplay_Test : MonoBehaviour
{
    void Awake()
    {
        Debug.unityLogger.logEnabled = true;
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
