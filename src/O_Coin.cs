/*
 * A collectible coin that spins by squeezing its sprite horizontally until a player ball touches
 * it. On collection it posts GAIN_COIN with its amount, then pops, rises and fades. In Start it
 * posts itself in a SET_COIN_UI_TRANS event.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections;
using ZennoVia.EnumList;
using ZennoVia.EventManager;

public class O_Coin : MonoBehaviour
{

    private Collider2D col;
    private SpriteRenderer coinImage;
    private Transform trans;
    private bool isRotate;
    private Transform imageObject;
    public int coinAmount;
    private Transform coinUiTrans;
    private Coroutine rotateCor;
    private WaitForSeconds rotateCoin1 = new WaitForSeconds(0.8f);
    private WaitForSeconds rotateCoin2 = new WaitForSeconds(1.3f);
    private M_SoundManager soundManager;

    public void OnEnable()
    {
        // The value grows with the stage number. For example, a start gain of 10, a unit gain of 2
        // and stage 3 give 10 + 3*2 = 16.
        coinAmount = VarList.stageStartGainCoin + (M_GameManager.Instance.nowStage * VarList.stageUnitGainCoin);
    }

    public void SetCoinUiTrans(Transform param)
    {
        coinUiTrans = param;
    }

    void Awake()
    {
        col = GetComponent<Collider2D>();
        trans = transform;
        imageObject = transform.GetChild(0);
        coinImage = imageObject.GetComponent<SpriteRenderer>();
    }

    IEnumerator Start()
    {
        soundManager = M_SoundManager.Instance;

        if (M_DataManager.Instance.dbUser.isBuyDoubleCoin)
        {
            // Start runs after the first OnEnable, so the doubling applies to the value computed
            // there.
            coinAmount *= 2;
        }

        rotateCor = StartCoroutine(RotateCoin());
        // Waits one frame before posting itself, so other objects' Start methods have run before
        // the event goes out.
        yield return null;
        M_EventManager.Instance.PostNotification(EVENT_TYPE.SET_COIN_UI_TRANS, this, this);

    }

    public void OnTriggerEnter2D(Collider2D col)
    {
        if (col.tag.Equals("PlayerBall"))
        {
            soundManager.oneCoin.Play();
            StartCoroutine(GainCoin());
        }
    }


    /// <summary>
    /// Each cycle squeezes the sprite to zero width over 0.8 s and expands it back over 0.8 s. The
    /// 1.3 s wait then leaves a 0.5 s pause before the next squeeze.
    /// </summary>
    public IEnumerator RotateCoin()
    {
        isRotate = true;
        while (isRotate)
        {
            imageObject.DOScaleX(0f, 0.8f).SetEase(Ease.InExpo);
            yield return rotateCoin1;
            imageObject.DOScaleX(1f, 0.8f).SetEase(Ease.OutExpo);
            yield return rotateCoin2;
        }
    }

    public IEnumerator GainCoin()
    {
        // The collider is disabled first so further ball contacts cannot collect the same coin
        // again.
        col.enabled = false;
        M_EventManager.Instance.PostNotification(EVENT_TYPE.GAIN_COIN, this, coinAmount);
        isRotate = false;
        imageObject.DOKill();
        StopCoroutine(rotateCor);
        // A zero-length tween snaps the scale to one before the punch.
        imageObject.DOScale(Vector3.one, 0f);
        imageObject.DOPunchScale(Vector3.one * 1f, 0.2f, 1, 1);
        trans.DOMoveY(trans.position.y + 1.5f, 0.4f);
        yield return new WaitForSeconds(0.2f);
        coinImage.DOFade(0f,0.2f);
    }




}
