/*
 * Catches a player ball, holds it for about 1.2 seconds, then fires `count` new balls in an evenly
 * spaced fan by posting one creation event per ball. The child collider component starts the
 * sequence through ShotBallPlay after disarming itself. The ShotBall coroutine re-arms the
 * collider as its last step. The RETURN_BALL, GAME_OVER and NEXT_BALL_UI events stop a running
 * sequence and re-arm the collider. CLEAR_STAGE only stops the sequence. Awake expects a fixed
 * child order: 0 is the collider, 1 is the shot point and 2 is the count label.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ZennoVia.EnumList;
using ZennoVia.EventManager;

public class O_ChangCount : MonoBehaviour
{

    private Vector3 firstScale;
    private TextMesh countText;
    private Transform shotPos;
    /// <summary>
    /// Holds the most recent ShotBall run so the event handlers can cut it short. Only ShotBallPlay
    /// assigns it.
    /// </summary>
    private Coroutine cor;
    public float power;
    private O_ChangCountCollider collider;
    public int count;
    public Vector2[] dir;
    /// <summary>
    /// ShotBall rotates back to this value at the end of each sequence.
    /// </summary>
    private Quaternion firstRotation;
    private M_SoundManager soundManager;

    public void OnEvent(EVENT_TYPE eventType, Component sender, object param = null)
    {
        switch (eventType)
        {
            case EVENT_TYPE.CLEAR_STAGE:
                OnClear();
                break;
            case EVENT_TYPE.RETURN_BALL:
                OnReturnBall();
                break;
            case EVENT_TYPE.GAME_OVER:
                OnGameOver();
                break;
            case EVENT_TYPE.NEXT_BALL_UI:
                OnNextBallUi();
                break;
        }
    }


    private void InitEventListener()
    {
        M_EventManager.Instance.AddListener(EVENT_TYPE.CLEAR_STAGE, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.RETURN_BALL, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.GAME_OVER, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.NEXT_BALL_UI, OnEvent);
    }



    private void Start()
    {
        soundManager = M_SoundManager.Instance;
        InitEventListener();
    }

    /// <summary>
    /// Stops a running sequence and re-arms the trigger, so a ball held mid-sequence does not leave
    /// the object gray and solid. The activeSelf check avoids calling StopCoroutine on an inactive
    /// object.
    /// </summary>
    private void OnGameOver()
    {
        if (cor != null)
        {
            if (gameObject.activeSelf)
            {
                StopCoroutine(cor);
                collider.ActiveControl(true);
            }
        }
    }

    private void OnReturnBall()
    {
        if (cor != null)
        {
            if (gameObject.activeSelf)
            {
                StopCoroutine(cor);
                collider.ActiveControl(true);
            }
        }
    }

    private void OnNextBallUi()
    {
        if (cor != null)
        {
            if (gameObject.activeSelf)
            {
                StopCoroutine(cor);
                collider.ActiveControl(true);
            }
        }
    }

    /// <summary>
    /// Unlike the other handlers, this one leaves the collider in whatever state it is in.
    /// </summary>
    private void OnClear()
    {
        if (cor != null)
        {
            if (gameObject.activeSelf)
            {
                StopCoroutine(cor);
            }
        }
    }

    void Awake()
    {
        firstScale = transform.localScale;
        // Child indices are fixed. The label shows the fixed `count`, and nothing here changes the
        // label afterwards.
        countText = transform.GetChild(2).GetComponent<TextMesh>();
        countText.text = "X " + count;
        shotPos = transform.GetChild(1);
        collider = transform.GetChild(0).GetComponent<O_ChangCountCollider>();
        firstRotation = transform.rotation;
    }

    public void ShotBallPlay(O_Ball param)
    {
        cor = StartCoroutine(ShotBall(param));
    }


    public IEnumerator ShotBall(O_Ball tmpBall)
    {
        transform.DOKill();
        transform.localScale = firstScale;
        transform.DOPunchScale(Vector3.one * 0.2f, 0.2f, 1, 1);

        // The ball is frozen and pulled to the centre while it shrinks. Gravity stays off until
        // the shots have been posted.
        Rigidbody2D rigid = tmpBall.GetComponent<Rigidbody2D>();
        rigid.velocity = Vector2.zero;
        rigid.gravityScale = 0f;

        Vector3 beforeBallScale = tmpBall.transform.localScale;
        tmpBall.transform.DOScale(0f, 0.05f);

        tmpBall.transform.DOMove(transform.position, 0.1f);
        yield return new WaitForSeconds(0.2f);
        // The fan starts half the range to the right of this object's up vector, and each shot
        // then steps left by angleStep. For example, a range of 60 with count 4 gives a step of
        // 20, so shots go at -30, -10, 10 and 30 degrees from up.
        Quaternion rotateAngle = Quaternion.Euler(0f, 0f, (-0.5f * VarList.changeCountAngleRange));
        Vector3 firstAngle = rotateAngle * transform.up;
        float angleStep = VarList.changeCountAngleRange / (count - 1);
        yield return new WaitForSeconds(1f);
        soundManager.changeCountShot.Play();

        tmpBall.gameObject.SetActive(false);
        // The added-ball count is posted only for balls with a non-negative index. The new balls
        // are created either way.
        if (tmpBall.ballIndex >= 0)
        {
            M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_COUNT_ADD_BALL_COUNT, this, count);
        }

        for (int a = 0; a < count; a++)
        {
            // Each event carries the source ball's index, a velocity of the unit direction scaled
            // by power, and the world position of the shot point.
            M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_COUNT_CREATE_BALL, this, new ChangeCountInfo(tmpBall.ballIndex, firstAngle.normalized * power, shotPos.position));
            firstAngle = Quaternion.Euler(0f, 0f, angleStep) * firstAngle;
        }
        tmpBall.transform.DOScale(beforeBallScale, 0.05f);
        transform.DOKill();
        transform.localScale = firstScale;
        transform.DOPunchScale(Vector3.one * -0.2f, 0.2f, 1, 1);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.CAMERA_SHAKE, this, 0.1f);
        // Taking the ball out of the collider's list lets that same ball trigger this object again
        // later.
        collider.RemoveList(tmpBall.transform);
        rigid.gravityScale = VarList.gravityScale;
        transform.DORotateQuaternion(firstRotation, 0.3f);
        // The trigger is re-armed only after the 0.3 s return rotation has finished.
        yield return new WaitForSeconds(0.3f);
        collider.ActiveControl(true);
    }



    /// <summary>
    /// Waits one frame so physics can apply pending forces, then caps the speed at ballMaxSpeed
    /// while keeping the direction.
    /// </summary>
    public IEnumerator SetVelocity(Rigidbody2D col)
    {
        yield return null;
        if (col.velocity.magnitude > VarList.ballMaxSpeed)
        {
            col.velocity = col.velocity.normalized * VarList.ballMaxSpeed;

        }

    }



    /// <summary>
    /// Converts a direction to degrees measured from straight up. For example, (0,1) gives 0 and
    /// (1,0) gives -90.
    /// </summary>
    private float GetAngle(Vector2 param)
    {
        return Mathf.Atan2(param.y, param.x) * Mathf.Rad2Deg - 90f;
    }


}
