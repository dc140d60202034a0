/*
 * Drives one pooled ball through its life. Awake subscribes it to stage-clear, recall and
 * deactivate events and reads its kind from the object's layer. Each OnEnable restores physics and
 * recomputes damage from the user's ball data at ballIndex. While shooting, FixedUpdate disables
 * the ball and posts DIE_BALL once it drops below the camera's bottom edge, and a recalled ball is
 * eased toward a point just under that edge. Fast collisions may award coins, spawn copies or fire
 * hit effects, all through the event manager.
 */
using UnityEngine;
using ZennoVia.EnumList;

public class O_Ball : MonoBehaviour
{
    public Vector3 returnPos;
    public bool isReturn;
    public Transform spriteTrans;
    public Vector3 firstScale;
    public int ballDamage;
    public int ballIndex;
    /// <summary>
    /// Awake sets at most one of these three flags, chosen by layer; a ball on any other layer gets
    /// no coin, copy or revive behaviour.
    /// </summary>
    bool isMoneyBall;
    bool isReviveBall;
    bool isCopyBall;
    /// <summary>
    /// When set, FixedUpdate clears it once the two centres are farther apart than the two radii
    /// summed.
    /// </summary>
    public CircleCollider2D inAndOutTrans;

    protected Rigidbody2D rigidComp;
    protected M_SoundManager soundManager;

    protected float deadLine;
    protected Transform trans;
    protected CircleCollider2D coll;

    protected M_GameManager gameManager;
    /// <summary>
    /// Both are reread from VarList on each enable; a value of N gives a 1-in-N chance per
    /// qualifying hit, since the integer Random.Range(0, N) returns 0 to N-1.
    /// </summary>
    int coinBallAffectProb;
    int copyBallAffectProb;
    public float collRadius;

    void OnEvent(EVENT_TYPE eventType, Component sender, object param = null)
    {
        switch (eventType)
        {
            case EVENT_TYPE.CLEAR_STAGE:
                OnClear();
                break;
            case EVENT_TYPE.RETURN_BALL:
                OnReturnBall();
                break;
            case EVENT_TYPE.BALL_INACTIVE:
                OnBallInactive();
                break;
        }
    }

    void InitEventListener()
    {
        M_EventManager.Instance.AddListener(EVENT_TYPE.CLEAR_STAGE, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.RETURN_BALL, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.BALL_INACTIVE, OnEvent);
    }

    void Awake()
    {
        InitEventListener();
        if (gameObject.layer == (int)LAYER_NAME.REVIVE_BALL)
        {
            isReviveBall = true;
        }
        else if (gameObject.layer == (int)LAYER_NAME.MONEY_BALL)
        {
            isMoneyBall = true;
        }
        else if (gameObject.layer == (int)LAYER_NAME.COPY_BALL)
        {
            isCopyBall = true;
        }
        rigidComp = GetComponent<Rigidbody2D>();
        coll = GetComponent<CircleCollider2D>();

        trans = transform;
        // The first child is taken as the sprite, and its starting scale is kept so OnReturnBall
        // can restore it.
        spriteTrans = trans.GetChild(0);
        firstScale = spriteTrans.localScale;
        collRadius = coll.radius;
    }

    void OnReturnBall()
    {
        // Inactive pooled balls hear the event too, and this guard leaves them untouched.
        if (gameObject.activeSelf)
        {
            // Geri çağırıldığında önceki değerleri sıfırlamak lazım
            spriteTrans.localScale = firstScale;
            trans.localScale = firstScale;
            rigidComp.velocity = Vector3.zero;
            // Kinematic with the collider off lets FixedUpdate move the ball by position without
            // physics pushing back.
            rigidComp.bodyType = RigidbodyType2D.Kinematic;
            coll.enabled = false;
            isReturn = true;
        }
    }

    void OnBallInactive()
    {
        if (gameObject.activeSelf)
        {
            coll.enabled = false; // deneme aşamasında bütün hepsinin toplu şekilde aktive olması sıkıntı yarattı
            rigidComp.velocity = Vector2.zero;
            gameObject.SetActive(false);
        }
    }

    void OnEnable()
    {
        coinBallAffectProb = VarList.coinBallAffectProb;
        copyBallAffectProb = VarList.copyBallAffectProb;
        inAndOutTrans = null;
        deadLine = Camera.main.ViewportToWorldPoint(new Vector3(0f, 0f, 0f)).y; //Top kameranın kapsama alanından çıkarsa Ekranın ters tarafından Ters açıyla gelmesi için problem çıkarıyordu
        // returnPos sits half a unit below deadLine, so a recalled ball eased toward it passes
        // under the line.
        returnPos = new Vector3(0f, deadLine - 0.5f, 0f);
        isReturn = false;
        // OnEnable undoes the recall state, making a reused ball dynamic, at rest and able to
        // collide again.
        rigidComp.bodyType = RigidbodyType2D.Dynamic;
        rigidComp.velocity = Vector2.zero;
        coll.enabled = true;
        M_DataManager dataManager = M_DataManager.Instance;
        ballDamage = dataManager.dbUser.ballInfo[ballIndex].beginDamage;

        // Example: beginDamage 10, riseDamage 3 and level 4 give 10 + 3 × 3 = 19; at level 1 the
        // bonus is 0, and the check below also skips negative products.
        int tmpAffectDamage = dataManager.dbUser.ballInfo[ballIndex].riseDamage * (dataManager.dbUser.ballLevel[ballIndex] - 1);

        if (tmpAffectDamage > 0)
        {
            ballDamage += tmpAffectDamage;
        }

    }

    void Start()
    {
        deadLine = Camera.main.ViewportToWorldPoint(new Vector3(0f, 0f, 0f)).y; //Top kameranın kapsama alanından çıkarsa Ekranın ters tarafından Ters açıyla gelmesi için problem çıkarıyordu
        returnPos = new Vector3(0f, deadLine - 0.5f, 0f);
        soundManager = M_SoundManager.Instance;
        gameManager = M_GameManager.Instance;
    }

    void FixedUpdate()
    {
        if (gameManager.isShot)
        {
            // deadLine is the world y of the viewport's bottom edge, so leaving the bottom of the
            // screen ends the ball.
            if (trans.position.y < deadLine)
            {
                M_EventManager.Instance.PostNotification(EVENT_TYPE.DIE_BALL, this, isReviveBall);
                gameObject.SetActive(false);
            }
        }

        if (isReturn)
        {
            // Each step covers a fixed fraction of the remaining distance, so the ball slows as it
            // nears returnPos and never lands exactly on it.
            trans.position = Vector3.Lerp(trans.position, returnPos, Time.deltaTime * 5f);
        }

        if (inAndOutTrans != null)
        {
            float distance = Vector3.Distance(trans.position, inAndOutTrans.transform.position);
            if (distance > inAndOutTrans.radius + collRadius)
            {
                inAndOutTrans = null;
            }
        }
    }

    void OnSetCameraRange() //kamera range değiştiğinde deadline ı resetlemek için koyuldu
    {
        if (gameObject.activeSelf)
        {
            deadLine = Camera.main.ViewportToWorldPoint(new Vector3(0f, 0f, 0f)).y; //Top kameranın kapsama alanından çıkarsa Ekranın ters tarafından Ters açıyla gelmesi için problem çıkarıyordu
            returnPos = new Vector3(0f, deadLine - 0.5f, 0f);
        }
    }

    void OnClear()
    {
        if (gameObject.activeSelf)
        {
            coll.enabled = false; // deneme aşamasında bütün hepsinin toplu şekilde aktive olması sıkıntı yarattı
            // The sound and particle position go out before the object is disabled.
            soundManager.lastFirework.Play();
            rigidComp.velocity = Vector2.zero;
            M_EventManager.Instance.PostNotification(EVENT_TYPE.CLEAR_BALL_PARTICLE, this, trans.position);
            gameObject.SetActive(false);
        }
    }
    public void OnTriggerExit2D(Collider2D col)
    {
        if (col.tag.Equals("ChangeCount"))
        {
            // Leaving a "ChangeCount" trigger makes this collider solid, so the ball collides
            // normally afterwards.
            coll.isTrigger = false;
        }
    }
    public void OnDisable()
    {
        isReturn = false;
    }
    public void OnCollisionEnter2D(Collision2D col)
    {

        // Speed is read at contact: above 5 the coin and copy rolls run, and above 20 the hit
        // sound, shake and particle also fire, so a speed of 25 triggers both blocks.
        float velMagni = rigidComp.velocity.magnitude;
        if (velMagni > 5)
        {
            if (isMoneyBall && Random.Range(0, coinBallAffectProb) == 0)
            {
                soundManager.oneCoin.Play();
                M_EventManager.Instance.PostNotification(EVENT_TYPE.GAIN_COIN, this, VarList.moneyBallAmount);
                M_EventManager.Instance.PostNotification(EVENT_TYPE.CREATE_GET_COIN_PARTICLE, this, trans.position);
            }
            if (isCopyBall && Random.Range(0, copyBallAffectProb) == 0)
            {
                soundManager.copy.Play();
                M_EventManager.Instance.PostNotification(EVENT_TYPE.CREATE_COPY_BALL, this, trans.position);
            }
        }
        if (velMagni > 20)
        {
            soundManager.generalHit.Play();
            M_EventManager.Instance.PostNotification(EVENT_TYPE.CAMERA_SHAKE, this, 0.1f);
            M_EventManager.Instance.PostNotification(EVENT_TYPE.BALL_PARTICLE, this, new BallParticle(ballIndex, trans.position));
        }
    }

}
