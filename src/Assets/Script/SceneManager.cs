/*
 * A MonoBehaviour switches the game between prefab-based scenes. SetNextScene only records the
 * request, and Update carries it out on a later frame once NetworkManager is not waiting and, when
 * leaving the lobby, once the LobbyScene reports it is not waiting. SetScene returns pooled
 * objects, closes popups, destroys the current scene object, unloads unused assets and forces a
 * collection, then instantiates the next scene prefab from Resources. It also keeps the previous
 * scene type and handles pausing through Time.timeScale.
 */
using UnityEngine;

public class SceneManager : MonoBehaviour {
	
	public static SceneManager Instance = null;

	GameObject m_scene = null;
	/// <summary>
	/// Indexed by (int) of the scene type, so every type passed to SetScene must cast into 0 to 3.
	/// </summary>
	private GameObject[] m_scenePrefab = new GameObject[4];
	
	Const.SceneType m_sceneType = Const.SceneType.kInvalid;
	Const.SceneType m_sceneTypeNext = Const.SceneType.kInvalid;
	Const.SceneType m_sceneTypePre = Const.SceneType.kInvalid;
	
	void Awake() {
		if(Instance==null) {
			Instance = this;
		}
		
		for(int i = 0; i < 4; i++){
			m_scenePrefab[i] = null;
		}
		
		// The login scene is queued here, and Update loads it on the first frame that has no
		// network wait.
		SetNextScene(Const.SceneType.kLoginScene);
	}
	
	void OnDestory() {
		if(Instance == this) {
			Instance = null;
		}
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if(m_sceneTypeNext!=Const.SceneType.kInvalid) {
		
		
			// wait
			if(NetworkManager.Instance.IsWaiting){
				return;
			}
		
			// end scene
			if(m_sceneType == Const.SceneType.kLobbyScene) {
				
				LobbyScene lobbyScene = GetLobbyScene();
				
				if(lobbyScene == null){
					SetScene(m_sceneTypeNext);
					return;
				}
				
				// LobbyEnd is set on every frame while the lobby keeps LobbyWait true. The switch
				// happens on the first frame it is false. If the object has no LobbyScene
				// component, the switch happens at once.
				lobbyScene.LobbyEnd = true;
				if(lobbyScene.LobbyWait == false){
					SetScene(m_sceneTypeNext);
				}
				
			} else {
				SetScene(m_sceneTypeNext);
			}
		}
	}
	
	void SetScene(Const.SceneType type) {
		
		ObjectPoolManager.Instance.ReturnPoolObjectAll();
		
		PopupManager.Instance.ClosePopupAll();
		
		if(m_sceneType!=Const.SceneType.kInvalid) {
			Destroy(m_scene);
			// Clearing the slot means that returning to a scene, even the same type, instantiates
			// a fresh copy.
			m_scenePrefab[(int)m_sceneType] = null;
	
			Resources.UnloadUnusedAssets();
			
			System.GC.Collect();
		}
		
		m_sceneTypePre = m_sceneType;
		m_sceneType = type;
		// Resetting the pending type here stops Update from repeating the switch on the next
		// frame.
		m_sceneTypeNext = Const.SceneType.kInvalid;
		
		if(m_scenePrefab[(int)type] == null){
			string path = GetScenePrefabPath(type);
			
			Object obj = Resources.Load(path, typeof(Object));
			
			m_scenePrefab[(int)type] = Instantiate(obj) as GameObject;
		}
		
		m_scene = m_scenePrefab[(int)type];
	}
	
	public string GetScenePrefabPath(Const.SceneType sceneType) {
		switch(sceneType) {
		case Const.SceneType.kLoginScene: 			return "Prefabs/Scene/LoginScene";
		case Const.SceneType.kLobbyScene: 			return "Prefabs/Scene/LobbyScene";
		case Const.SceneType.kGameScene:			return "Prefabs/Scene/GameScene";
		case Const.SceneType.kGameResultScene: 		return "Prefabs/Scene/GameResultScene";
		}
		return string.Empty;
	}
	
	public void SetNextScene(Const.SceneType type) {
		
		m_sceneTypeNext = type;
		
		// Time runs again as soon as the request is made, before the switch itself, so a paused
		// game resumes right away.
		Time.timeScale = 1.0f;
		
		if(GuideManager.Instance) {
			GuideManager.Instance.CloseGuidePopup();
		}
	}
	
	public Scene GetScene() {
		
		// Not checked against the scene type, so this returns whatever Scene component the current
		// scene object has.
		return m_scene.GetComponent<Scene>();
	}
	
	public LoginScene GetLoginScene() {
		if(m_sceneType == Const.SceneType.kLoginScene) {
			return m_scene.GetComponent<LoginScene>();
		}
		return null;
	}
	
	public LobbyScene GetLobbyScene() {
		if(m_sceneType == Const.SceneType.kLobbyScene) {
			return m_scene.GetComponent<LobbyScene>();
		}
		return null;
	}
	
	public GameScene GetGameScene() {
		if(m_sceneType == Const.SceneType.kGameScene) {
			return m_scene.GetComponent<GameScene>();
		}
		return null;
	}
	
	public GameResultScene GetGameResultScene() {
		if(m_sceneType == Const.SceneType.kGameResultScene) {
			return m_scene.GetComponent<GameResultScene>();
		}
		return null;
	}
	
	public bool IsGameScene(){
		return m_sceneType == Const.SceneType.kGameScene;
	}
	
	public bool IsLobbyScene() {
		return m_sceneType == Const.SceneType.kLobbyScene;
	}
	
	public bool IsLobbySceneFromLoginScene() {
		// True only until the next switch, because that switch overwrites m_sceneTypePre.
		if(m_sceneTypePre == Const.SceneType.kLoginScene && m_sceneType==Const.SceneType.kLobbyScene) {
			return true;
		}
		return false;
	}
	
	public void SetPauseEnable(){
		Time.timeScale = 0.0f;
	}
	
	public void SetPauseDisable(){
		Time.timeScale = 1.0f;
	}
	
	public bool IsPause() {
		if(Time.timeScale == 0.0f) {
			return true;
		}
		return false;
	}
	
	public bool IsScene(Const.SceneType sceneType) {
		if(m_sceneType != sceneType) {
			return false;
		}
		
		// A pending switch to another scene makes this false. For example, in the lobby with the
		// game scene pending, IsScene for the lobby returns false.
		if(m_sceneTypeNext != Const.SceneType.kInvalid && m_sceneTypeNext!=sceneType) {
			return false;
		}
		
		return true;
	}
}
