/*
 * Hosts the sign-in popup as a panel. In builds a new SignInControl around the view and sets up
 * the UI before base.In. OnIn plays the spine and builds the reward tiles. OnOut resets the view
 * and the control, drops the control, and resumes the lobby popup queue when the lobby is current
 * and no event is playing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using ElneRo;
using ENUM;
using MasterClass;


namespace CLASS
{
    public class Popup_SignIn : GamePanel
    {
        #region Public Member
        public SignInView view;
        #endregion

        #region Private Member
        private SignInControl control;
        #endregion



        #region Unity 
        public override void In()
        {
            control = new SignInControl(view);
            control.SetUI();
            base.In();
        }

        protected override void OnIn()
        {
            view.PlaySpine();
            view.CreateDailyRewardsAndSetInfo();
        }

        public override void Out(UnityAction action)
        {
            base.Out(action);
        }

        protected override void OnOut()
        {
            view.ResetUI();
            control.Reset();
            // Cleared so the next In builds a fresh control.
            control = null;
            if (!MonoBehaviourSingleton<EventManager>.Instance.IsPlaying && MonoBehaviourSingleton<GamePanelManager>.Instance.CurrentPanel.type == GamePanelType.GameLobby)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<GameLobby_Main>(GamePanelType.GameLobby, PanelType.Main).CheckNextPopupQueue();
            }
        }
        #endregion

    }
}
