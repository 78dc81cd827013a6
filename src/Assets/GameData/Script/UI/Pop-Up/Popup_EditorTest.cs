/*
 * Developer test popup that drives a login-and-setup chain and then lets a tester edit a test
 * party and start a gameplay stage. The Login button sends the test ID to Ab_Version, and each
 * callback hands on to the next step: InitBundle, OnServer_List, CheckMasterData, CheckTransData,
 * OnLogin, and finally OnPlayer_Guardian, which reveals the master-data update panel. The update
 * or skip button then fills the character frames from GameplayTestManager's party in SetCharacter.
 * The stage ID is validated against the daily master data's stage_data both when it is edited and
 * again before the Gameplay scene loads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using System.IO;
using System.Text;
using ElneRo;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// 開發者 面板
/// </summary>
public class Popup_EditorTest : GamePanel {

	public CharacterFrameLR[] character_Frames;
	public EditorTest_Info infoTest;
	public EditorTest_Guardian guardianTest;
	public EditorTest_Story storyTest;

	public GameObject main_Obj;
	public GameObject top_Obj;
	public GameObject player_Obj;	
	public GameObject start_Obj;
	public GameObject reset_Obj;
	public GameObject mainUpdate_Obj;
	public GameObject update_Obj;
	public GameObject skipUpdate_Obj;
	public GameObject login_Obj;
	public GameObject guardian_Obj;
	public GameObject story_Obj;

	public GameObject login_Button;
	public GameObject delete_Button;
	public InputField id_Field;
	public InputField mapID_Field;
	public WebViewObject webView_Obj;
	public GameObject info_Obj;
	public Text status_Text;

	/// <summary>
	/// Set by OnCharacterFrame to the clicked frame's id when that id is non-empty and not "0".
	/// </summary>
	private string m_ID;
	/// <summary>
	/// Index of the frame last clicked in OnCharacterFrame; RefreshCharacter redraws only that
	/// frame.
	/// </summary>
	private int m_Index;
    /// <summary>
    /// Read by In; it keeps its default of false unless SetInfo runs first.
    /// </summary>
    private bool m_IsRestart;

	/// <summary>
	/// True only while main_Obj is inactive; Show reactivates it, while Hide closes the whole popup
	/// through PanelManager.
	/// </summary>
	public bool IsHide { get { return !main_Obj.activeSelf; } }

	/// <summary>
	/// Every button shares OnClick, which dispatches by comparing the sender with each field, so a
	/// new button needs a listener here and a branch there.
	/// </summary>
	private void Start() {
		EventListener.Get(start_Obj).onClick = OnClick;
		EventListener.Get(reset_Obj).onClick = OnClick;
		EventListener.Get(update_Obj).onClick = OnClick;
		EventListener.Get(skipUpdate_Obj).onClick = OnClick;
		EventListener.Get(login_Button).onClick = OnClick;
		EventListener.Get(guardian_Obj).onClick = OnClick;
		EventListener.Get(delete_Button).onClick = OnClick;
		EventListener.Get(story_Obj).onClick = OnClick;
		status_Text.text = "請點擊下方更新總表";
		// Both fields are handled by ValueCheck when editing ends, which tells them apart by
		// reference.
		id_Field.onEndEdit.AddListener((string a) => { ValueCheck(id_Field); });
		mapID_Field.onEndEdit.AddListener((string a) => { ValueCheck(mapID_Field); });
		for (int i = 0; i < character_Frames.Length; i++) {
			character_Frames[i].onClick = OnCharacterFrame;
		}
		MonoBehaviourSingleton<GameManager>.Instance.RegisterSceneListener();
    }

    public override void SetInfo(params object[] data) {
        m_IsRestart = Utility.LoadBool(data[0], false);
    }

    /// <summary>
    /// On a normal entry it shows the login form, prefilled from the saved TESTID. On a restart it
    /// skips login and rebuilds the party view straight away.
    /// </summary>
    public override void In() {
        if (!m_IsRestart) {
            login_Obj.SetActive(true);
            player_Obj.SetActive(false);
            top_Obj.SetActive(false);
            mainUpdate_Obj.SetActive(false);
            string userID = PlayerPrefs.GetString("TESTID", string.Empty);
            if (!string.IsNullOrEmpty(userID)) {
                id_Field.text = userID;
            }
        } else {            
            SetCharacter();
        }
    }

    public void Hide() {
		PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.EditorTest);
	}

	public void Show() {
		main_Obj.SetActive(true);
	}

	public void RefreshCharacter() {
		// The party is keyed by the frame index as a string, so frame 2 reads entry "2".
		GameplayTestManager.PartyTest.Character characterData = MonoBehaviourSingleton<GameplayTestManager>.Instance.Party.character[m_Index.ToString()];
		character_Frames[m_Index].SetInfo(characterData.id, characterData.level, characterData.star_lv, characterData.quality_lv);
	}

	private void SetMasterData() {
		login_Obj.SetActive(false);
		mainUpdate_Obj.SetActive(true);
	}

	private IEnumerator ShowWebView() {
		var m_URL = "http://www.google.com";
		if (m_URL.StartsWith("http")) {
			webView_Obj.LoadURL(m_URL.Replace(" ", "%20"));
		} else {
			var exts = new string[] { ".jpg", ".html" };
			foreach (var ext in exts) {
				var url = m_URL.Replace(".html", ext);
				var src = Path.Combine(Application.streamingAssetsPath, url);
				var dst = Path.Combine(Application.persistentDataPath, url);
				byte[] result = null;
				// A source path containing "://" cannot be read with File, so it is fetched
				// through WWW and the coroutine waits for it.
				if (src.Contains("://")) {
					var www = new WWW(src);
					yield return www;
					result = www.bytes;
				} else {
					result = File.ReadAllBytes(src);
				}
				File.WriteAllBytes(dst, result);
				if (ext == ".html") {
					webView_Obj.LoadURL("file://" + dst.Replace(" ", "%20"));
					break;
				}
			}
		}
		webView_Obj.SetVisibility(true);
	}

	/// <summary>
	/// Loads the test party and writes entries "0" through Length-1 into the matching frames, so
	/// the party must hold a key for every frame. It then restores the saved stage ID, defaulting
	/// to "main_0101", and pushes it to DataManager.
	/// </summary>
	private void SetCharacter() {
		mainUpdate_Obj.SetActive(false);
		player_Obj.SetActive(true);
		top_Obj.SetActive(true);
		status_Text.text = string.Empty;
		MonoBehaviourSingleton<GameplayTestManager>.Instance.Load();
		GameplayTestManager.PartyTest party = MonoBehaviourSingleton<GameplayTestManager>.Instance.Party;
		for (int i = 0; i < character_Frames.Length; i++) {
			GameplayTestManager.PartyTest.Character characterData = party.character[i.ToString()];
			character_Frames[i].SetInfo(characterData.id, characterData.level, characterData.star_lv, characterData.quality_lv);
		}
		guardianTest.SetInfo();
		mapID_Field.text = PlayerPrefs.GetString("StageID", "main_0101");
		MonoBehaviourSingleton<DataManager>.Instance.SetStageID(mapID_Field.text);
	}

	private void ValueCheck(InputField target) {
		if (target == id_Field) {
			PlayerPrefs.SetString("TESTID", id_Field.text);
		} else if (target == mapID_Field) {
			// An unknown ID is replaced by an error message. The stored StageID and the
			// DataManager value stay unchanged, and the start button's own lookup rejects the
			// message text.
			if (!MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().stage_data.ContainsKey(mapID_Field.text)) {
				mapID_Field.text = "關卡ID輸入錯誤";
			} else {
				PlayerPrefs.SetString("StageID", mapID_Field.text);
				MonoBehaviourSingleton<DataManager>.Instance.SetStageID(mapID_Field.text);
			}
		}
	}

	/// <summary>
	/// Takes the bundle version returned by the Ab_Version call, initialises asset bundles with it
	/// and waits one frame. It then issues the master-version and server-list requests between
	/// SetStart and Execute.
	/// </summary>
	private IEnumerator InitBundle() {
		int version = MonoBehaviourSingleton<GameAPI>.Instance.GetAb_Version().ab_version;
		MonoBehaviourSingleton<GameAPI>.Instance.SetAssetBundleVersion(version);
		MonoBehaviourSingleton<AssetBundleManager>.Instance.Init(string.Empty, string.Empty, version.ToString());
		yield return null;
        MonoBehaviourSingleton<GameAPI>.Instance.SetStart();
		MonoBehaviourSingleton<GameAPI>.Instance.Master_Version_V2();
		MonoBehaviourSingleton<GameAPI>.Instance.Server_List(OnServer_List);
		MonoBehaviourSingleton<GameAPI>.Instance.Execute();
	}

	private void OnClick(GameObject obj) {
		if (obj == start_Obj) {
			// The stage is re-checked here because the field may still hold the error text written
			// by ValueCheck.
			if (!string.IsNullOrEmpty(mapID_Field.text) && MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().stage_data.ContainsKey(mapID_Field.text)) {
				MonoBehaviourSingleton<GameManager>.Instance.LoadScenes("Gameplay");
			}
		} else if (obj == reset_Obj) {
			// Clears both preference stores and then reloads the GameplayTest scene; the delete
			// button below clears the same stores without reloading.
			PlayerPrefs.DeleteAll();
			ObscuredPrefs.DeleteAll();
			StartCoroutine(LoadScene());
		} else if (obj == update_Obj) {
			status_Text.text = "更新中";
			MonoBehaviourSingleton<GameplayTestManager>.Instance.GetMasterData(delegate {
				SetCharacter();
			});
		} else if (obj == login_Button) {
			if (!string.IsNullOrEmpty(id_Field.text)) {
				MonoBehaviourSingleton<GameAPI>.Instance.SetPlatformID(id_Field.text);
				MonoBehaviourSingleton<GameAPI>.Instance.SetToken("123");
				MonoBehaviourSingleton<GameAPI>.Instance.Ab_Version(delegate (bool isSuccess, int errorCode, object userData) {
					if (isSuccess) {
						StartCoroutine(InitBundle());
					}
				});
			}
		} else if (obj == delete_Button) {
			ObscuredPrefs.DeleteAll();
			PlayerPrefs.DeleteAll();
		} else if (obj == skipUpdate_Obj) {
			MonoBehaviourSingleton<GameplayTestManager>.Instance.GetEditorData(delegate {
				SetCharacter();
			});
		} else if (obj == guardian_Obj) {
			guardianTest.SetInfo();
			guardianTest.gameObject.SetActive(true);
			// Hides the top bar while the guardian panel is open.
			top_Obj.SetActive(false);
		} else if (obj == story_Obj) {
			storyTest.SetInfo();
			storyTest.gameObject.SetActive(true);
		}
	}


	private void OnServer_List(bool isSuccess, int errorCode, object userData) {
		if (isSuccess) {
			CheckMasterData();
		}
	}

	private void CheckMasterData() {
		string localVersion = ObscuredPrefs.GetString("Master_Version", string.Empty);
		string serverVersion = string.Empty;		
		// Either branch continues to CheckTransData; the first also stores serverVersion under
		// Master_Version.
		if (!Utility.StringCheck(localVersion) || localVersion != serverVersion) {
			localVersion = serverVersion;
			ObscuredPrefs.SetString("Master_Version", localVersion);
			CheckTransData();
		} else {
			CheckTransData();
		}
	}

	private void OnMaster_Data(bool isSuccess, int errorCode, object userData) {
		if (isSuccess) {
			CheckTransData();
		}
	}

	private void CheckTransData() {
		string localVersion = ObscuredPrefs.GetString("Trans_Version", string.Empty);
		string serverVersion = string.Empty;
		MonoBehaviourSingleton<GameAPI>.Instance.SetTransVersion(serverVersion);
		// As in CheckMasterData, both branches log in to "S1", and the first also saves
		// Trans_Version.
		if (!Utility.StringCheck(localVersion) || localVersion != serverVersion) {
			localVersion = serverVersion;
			ObscuredPrefs.SetString("Trans_Version", localVersion);
			MonoBehaviourSingleton<GameAPI>.Instance.Login("S1", OnLogin);
		} else {
			MonoBehaviourSingleton<GameAPI>.Instance.Login("S1", OnLogin);
		}
	}

	private void OnTrans_Data(bool isSuccess, int errorCode, object userData) {
		if (isSuccess) {
			MonoBehaviourSingleton<GameAPI>.Instance.Login("S1", OnLogin);
		}
	}

	/// <summary>
	/// After a successful login it stores the session and sends the player data requests in one
	/// SetStart/Execute round. Only the guardian request has a callback, and that callback advances
	/// the chain. On error code 601 it creates a player and retries the login through
	/// OnPlayer_Create.
	/// </summary>
	private void OnLogin(bool isSuccess, int errorCode, object userData) {
		if (isSuccess) {
			APIClass.Login loginResult = MonoBehaviourSingleton<GameAPI>.Instance.GetLogin();
			MonoBehaviourSingleton<GameAPI>.Instance.SetSession(loginResult.session);
            MonoBehaviourSingleton<GameAPI>.Instance.SetStart();            
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Me();
			MonoBehaviourSingleton<GameAPI>.Instance.Player_Get_Lng_List();
			MonoBehaviourSingleton<GameAPI>.Instance.Player_Get_Soul_List();
			MonoBehaviourSingleton<GameAPI>.Instance.Player_Practice_Query();
			MonoBehaviourSingleton<GameAPI>.Instance.Player_Guardian(OnPlayer_Guardian);
			MonoBehaviourSingleton<GameAPI>.Instance.Execute();
		} else if (errorCode == 601) {
			MonoBehaviourSingleton<GameAPI>.Instance.Player_Create("S1", OnPlayer_Create);
		}
	}

	private void OnPlayer_Create(bool isSuccess, int errorCode, object userData) {
		if (isSuccess) {
			MonoBehaviourSingleton<GameAPI>.Instance.Login("S1", OnLogin);
		} else {
			MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage("Error when creating player", 1f);
		}
	}

	private void OnPlayer_Guardian(bool isSuccess, int errorCode, object userData) {
		if (isSuccess) {
			SetMasterData();
		}
	}

	/// <summary>
	/// If no frame matches obj, m_Index keeps its previous value. An empty id or "0" opens
	/// character setup for the slot; any other id opens that character's detail view.
	/// </summary>
	private void OnCharacterFrame(string id, GameObject obj) {
		for (int i = 0; i < character_Frames.Length; i++) {
			if (character_Frames[i].gameObject == obj) {
				m_Index = i;
				infoTest.SetIndex(m_Index);
				break;
			}
		}
		if (!Utility.StringCheck(id) || id == "0") {
			infoTest.SetCharacterInfo(m_Index);
		} else {
			m_ID = id;
			infoTest.SetID(m_ID);
			infoTest.ShowDetail();
		}
	}

	private IEnumerator LoadScene() {
		AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("GameplayTest");
		while (!asyncLoad.isDone) {
			yield return null;
		}
	}

}
