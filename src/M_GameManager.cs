using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using ZennoVia;

using Times = System.DateTime;



public class M_GameManager : MonoBehaviour, IEventListener
{
    // 초기화 변수
    #region Property
	#region Variables&get/set
    // 싱글톤
    private static M_GameManager instance = null;
	// 외부에서 접근하기 위해서는 아래 메서드로 
	public static M_GameManager Instance
	{
		get { return instance;}
		// Assignments are ignored. instance is set only in Awake.
		set { }
	}
	private StateManager M_gameManager;
    private State S_gameManager_Stage;
    private State S_gameManager_Title;
    private State S_gameManager_Store;

    // 배너 광고 및 전면 광고 시청 확인
    public int noAdsPopUpCount = 0;

    // 추가 게임 획득
    public int oneMoreNowCoin = 0;


    // 튜토리얼 예외 경우 체크
    public bool isHolyDragTutorial = false;

    // 리워드 체크
    public bool isRewardGachaActive = false;

    // 추가 게임 용
    public bool isPossibleOneMore = true;

    public int oneMoreStage = -1;

    public int oneMoreMapIndex = -1;


    // 현재 오디오 부분 쨉히나는 코드 제외
    public bool isShot = false;

    // 현재 스테이지 번호
    public int nowStage = 0;

    // 임시 인덱스
    public int tmpTextMapIndex = 0;

    //초기 넘버
    public int nowRewardIndex = -3;

    #endregion
    # endregion

    #region 게임 시작 시 메서드
    // 가장 처음으로 수행되는 메서드, 변수 등을 설정 해준다.
    private void Awake()
    {
        // The first instance becomes the singleton and survives scene loads. Any later copy
        // destroys itself at once, so AfterAwake and Start run only for the first.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);

            AfterAwake();
        }
        else
        {
            DestroyImmediate(this.gameObject);
            DestroyImmediate(this);
        }
    }

    private void AfterAwake()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.targetFrameRate = 60;
    }

    // EventManager에 본 스크립트에서 받아야 하는 이벤트들의 리스너를 추가

    private void InitEventListener()
    {
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.INIT_GAME, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.CHANGE_SCENE, OnEvent);
       
    }

    private void Start()
    {
        // 리워드 체크
        isRewardGachaActive = false;

        // Added apart from InitEventListener because RemoveAllExceptEvent keeps this one. It is
        // the hook that restores the other listeners after every scene change.
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER, OnEvent);
        InitEventListener();
    }
    #endregion

    #region 이벤트 처리 메서드들 OnEvent / OnInitGame
    // EventManager를 통해 호출되는 이벤트 처리 메서드
    public void OnEvent(EnumList.EVENT_TYPE eventType, Component sender, object param = null)
    {
        switch (eventType)
        {
            case EnumList.EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER:
                OnInitEventListenerInManager();
                break;
            case EnumList.EVENT_TYPE.CHANGE_SCENE:
				// param must be a boxed int build index. Any other type throws on the cast, and
				// null throws as well.
				OnChangeScene ( (int)param );
                break;
            case EnumList.EVENT_TYPE.INIT_GAME:
                OnInitGame();
                break;
        }
    }
    
    // 이벤트 매니저 리스너 초기화용 메서드
    private void OnInitEventListenerInManager()
    {
        InitEventListener();
    }

    // 각 씬별 초기화 메서드
    public void OnInitGame()
    {}
    #endregion

    #region 씬 상태 변환 / 로딩 관련 처리 메서드들
    public void OnChangeScene(int sceneNum)
    {
        // 이벤트 제거 시 다른 매니저 리스너는 제외하고 본 스크립트 리스너만 제거
        M_EventManager.Instance.RemoveAllExceptEvent(EnumList.EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER);
        // Listeners are cleared before the load starts. Until the reload finishes, only
        // INIT_EVENT_LISTENER_IN_MANAGER handlers remain, and this script's own listener on it is
        // what re-adds the rest.
        StartCoroutine(SceneLoading(sceneNum));
    }

    public IEnumerator SceneLoading(int sceneNum)
    {
        AsyncOperation async = SceneManager.LoadSceneAsync(sceneNum);

        // Checks once per frame. isDone turns true only after the scene is loaded and activated.
        while (!async.isDone)
        {
            yield return null;
        }
        // while 루프가 끝났다는거는 모든 씬 로딩이 완료 되었다는 뜻
        // 다시 씬을 전환해 줬으니 UI 갱신해주게 UI 매니저한테 이벤트 보내버림
        // 이후에 각자 스크립트에서 마저 받아 처리할 일들은 처리해서 로딩 완료

        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER, this);
        // Order matters. INIT_EVENT_LISTENER_IN_MANAGER goes out first so managers re-register
        // INIT_GAME and CHANGE_SCENE. If INIT_GAME went first, those handlers would miss it.
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.INIT_GAME, this);
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.INIT_UI_PANEL, this, sceneNum);
    }
    #endregion
}
