/*
 * A child ball spawned by the copy ball. Its damage is derived from ball slot 23 and scaled down.
 * It follows the same clear, return, game-over and next-ball events as the main balls. It switches
 * between trigger and solid around change-count areas.
 */
using DG.Tweening;
using UnityEngine;
using ZennoVia.EnumList;
using ZennoVia.EventManager;

public class O_CopyBallChild : O_Ball
{

    public void OnEvent(EVENT_TYPE eventType, Component sender, object param = null)
    {
        switch (eventType)
        {
            case EVENT_TYPE.CLEAR_STAGE:
                OnClear();
                break;
            case EVENT_TYPE.NEXT_BALL_UI:
                OnNextBallUi();
                break;
            case EVENT_TYPE.GAME_OVER:
                OnGameOver();
                break;
            case EVENT_TYPE.RETURN_BALL:
                OnReturnBall();
                break;
        }
    }

    private void InitEventListener()
    {
        M_EventManager.Instance.AddListener(EVENT_TYPE.CLEAR_STAGE, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.NEXT_BALL_UI, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.GAME_OVER, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.RETURN_BALL, OnEvent);
    }

    private void OnReturnBall()
    {
        if (gameObject.activeSelf)
        {
            spriteTrans.localScale = firstScale;

            trans.localScale = firstScale;
            rigidComp.velocity = Vector3.zero;
            rigidComp.bodyType = RigidbodyType2D.Kinematic;
            coll.enabled = false;
            isReturn = true;
        }

    }


    private void OnEnable()
    {
        // Clears leftover state from earlier use, because these objects are re-enabled rather than
        // created again.
        inAndOutTrans = null;
        rigidComp.bodyType = RigidbodyType2D.Dynamic;
        isReturn = false;
        // deadLine is the world y of the bottom edge of the camera view, and the return target
        // sits 0.5 below it.
        deadLine = Camera.main.ViewportToWorldPoint(new Vector3(0, 0, 0)).y;
        returnPos = new Vector3(0, deadLine - 0.5f, 0);

        M_DataManager dm = M_DataManager.Instance;
        ballDamage = dm.dbUser.ballInfo[23].beginDamage;
        // Damage is the base value plus the rise value for each level above 1, then multiplied by
        // copyBallChildDamageRate, with a floor of 1. For example, base 10, rise 2, level 5 and
        // rate 0.5 give (10 + 8) * 0.5 = 9.
        int damageTmp = dm.dbUser.ballInfo[23].riseDamage * (dm.dbUser.ballLevel[23] - 1);
        // At level 1 the product is zero, so no rise is added.
        if (damageTmp > 0)
        {
            ballDamage += damageTmp;
        }
        ballDamage = (int)(ballDamage * VarList.copyBallChildDamageRate);
        if (ballDamage < 1)
        {
            ballDamage = 1;
        }

    }

    private void Awake()
    {
        rigidComp = GetComponent<Rigidbody2D>();
        coll = GetComponent<CircleCollider2D>();
        trans = transform;
        collRadius = coll.radius;
        spriteTrans = trans.GetChild(0);
        firstScale = spriteTrans.localScale;
    }

    private void Start()
    {
        deadLine = Camera.main.ViewportToWorldPoint(new Vector3(0, 0, 0)).y;
        soundManager = M_SoundManager.Instance;
        InitEventListener();
        gameManager = M_GameManager.Instance;
    }



    /// <summary>
    /// While a shot is in progress, a ball that falls below the view is deactivated. A returning
    /// ball eases toward returnPos, covering about deltaTime*5 of the remaining distance each
    /// frame.
    /// </summary>
    private void Update()
    {
        if (gameManager.isShot)
        {
            if (trans.position.y < deadLine)
            {
                gameObject.SetActive(false);
            }
        }
        if (isReturn)
        {
            trans.position = Vector3.Lerp(trans.position, returnPos, Time.deltaTime * 5);
        }
        if (inAndOutTrans != null)
        {
            float distanceTmp = Vector3.Distance(trans.position, inAndOutTrans.transform.position);
            // The reference is dropped once the centres are farther apart than the two radii
            // combined. For example, radii of 0.5 and 0.2 clear it beyond 0.7.
            if (distanceTmp > (inAndOutTrans.radius + collRadius))
            {
                inAndOutTrans = null;
            }
        }
    }

    void OnSetCameraRange()
    {
        deadLine = Camera.main.ViewportToWorldPoint(new Vector3(0, 0, 0)).y;
    }

    private void OnNextBallUi()
    {
        gameObject.SetActive(false);
    }

    private void OnGameOver()
    {
        gameObject.SetActive(false);
    }

    private void OnClear()
    {
        rigidComp.velocity = Vector2.zero;
        // The clear particle is posted at the current position before the ball disappears.
        M_EventManager.Instance.PostNotification(EVENT_TYPE.CLEAR_BALL_PARTICLE, this, trans.position);
        gameObject.SetActive(false);
    }

    public void OnTriggerExit2D(Collider2D col)
    {
        if (col.tag.Equals("ChangeCount"))
        {
            // The ball was spawned as a trigger so it could pass out of the change-count area.
            // Leaving that area makes it solid again.
            coll.isTrigger = false;
        }
    }



    public void OnDisable()
    {
        isReturn = false;
        // Resetting to trigger here makes every reuse start able to pass through, and the exit
        // handler then turns it solid.
        coll.isTrigger = true;
    }

    public void OnCollisionEnter2D(Collision2D col)
    {
        // 최고속 나왔을때 
        if (rigidComp.velocity.magnitude > 20f)
        {
            // Above 20 units per second, each collision adds a camera shake and a ball particle.
            M_EventManager.Instance.PostNotification(EVENT_TYPE.CAMERA_SHAKE, this, 0.1f);
            M_EventManager.Instance.PostNotification(EVENT_TYPE.BALL_PARTICLE, this, new BallParticle(0, trans.position));
        }
    }





}
