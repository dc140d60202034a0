/*
 * Turns a press-drag-release gesture into a shot for the current ball. Events set the ball
 * (SET_NOW_BALL) and toggle readiness (READY_SHOT). A press records the start point and shows the
 * aim marker. Each drag recomputes a direction opposite the finger's travel and a 0–1 pull that
 * stretches the arrow and lowers the shot head, and release applies the force through ShotCor. On
 * layer 11 aiming is limited to the upper half and clamped at least touchAngleMax above
 * horizontal, and power and gravity are fixed; other layers aim in any direction.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ZennoVia;
using ZennoVia.EnumList;

public class O_TouchPanel : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    /// <summary>
    /// Pull strength from 0 to 1, set by OnDrag and read on release to choose the power between
    /// strokePowerMin and strokePowerMax.
    /// </summary>
    private float dragAmount;

    /// <summary>
    /// Arrow heights at zero and full pull, captured in Start: the arrow's authored rect height,
    /// and that height times touchArrowMaxScale.
    /// </summary>
    private float touchArrowMinScaleY;
    private float touchArrowMaxScaleY;
    private RectTransform shotArrowRect;

    /// <summary>
    /// The shot head slides from ballFirstPos down toward ballMaxDownPos as the pull grows, and
    /// back up when the shot fires.
    /// </summary>
    public Transform ballMaxDownPos;
    public Transform ballFirstPos;
    public Transform ballShotPos;
    public Transform shotHead;
    public Transform shotArrow;
    public GameObject aimImage;

    /// <summary>
    /// Changed only through READY_SHOT; press, drag and the firing branch of release all require
    /// it.
    /// </summary>
    public bool isShotReady = false;

    public bool isClick = false;
    public bool isDrag = false;
    private Vector2 downPos;
    private Vector2 upPos;

    private Vector2 renewPos;
    
    public GameObject O_PlayerBall;
    private Rigidbody2D O_PlayerBall_Rigidbody;
    private Transform playerBallTrans;
    private Vector3[] lintPos;

    /// <summary>
    /// touchDir is press minus current position, so it points opposite the finger's drag; dir is
    /// its normalized or clamped form and becomes the shot direction.
    /// </summary>
    private Vector2 touchDir;
    private Vector2 dir;
    private Vector2 hitAndBallDir;

    /// <summary>
    /// Degree bounds measured against +x, built in Start: outside min..max a layer-11 aim is
    /// clamped, outside mostMin..mostMax it is rejected.
    /// </summary>
    private float minAngle;
    private float maxAngle;
    private float mostMinAngle;
    private float mostMaxAngle;
    /// <summary>
    /// True only while the current drag is long enough and, on layer 11, points upward; release
    /// fires only when it is set.
    /// </summary>
    private bool isPossibleShot = false;

    /// <summary>
    /// param must be a GameObject for SET_NOW_BALL and a bool for READY_SHOT, or the casts throw.
    /// </summary>
    public void OnEvent(EVENT_TYPE eventType, Component sender, object param = null)
    {
        switch (eventType)
        {
            case EVENT_TYPE.SET_NOW_BALL:
                OnSetNowBall((GameObject)param);
                break;
            case EVENT_TYPE.READY_SHOT:
                OnReadyShot((bool)param);
                break;
        }
    }

    private void InitEventListener()
    {
        M_EventManager.Instance.AddListener(EVENT_TYPE.SET_NOW_BALL, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.READY_SHOT, OnEvent);
    }

    private void OnReadyShot(bool param)
    {
        isShotReady = param;
    }

    /// <summary>
    /// Caches the body and transform that OnDrag, OnPointerUp and ShotCor use, then posts
    /// READY_SHOT true, an event this panel also listens for.
    /// </summary>
    private void OnSetNowBall(GameObject param)
    {
        O_PlayerBall = param;
        O_PlayerBall_Rigidbody = O_PlayerBall.GetComponent<Rigidbody2D>();
        playerBallTrans = O_PlayerBall.transform;

        M_EventManager.Instance.PostNotification(EVENT_TYPE.READY_SHOT, this, true);
    }

    void Start()
    {
        // With touchAngleMax 20 and touchDisableAngleMax 0 this gives clamp bounds 20..160 and
        // reject bounds 0..180.
        minAngle = VarList.touchAngleMax;
        maxAngle = 180 - VarList.touchAngleMax;
        mostMinAngle = VarList.touchDisableAngleMax;
        mostMaxAngle = 180 - VarList.touchDisableAngleMax;

        shotArrowRect = shotArrow.GetComponent<RectTransform>();
        touchArrowMinScaleY = shotArrowRect.rect.height;
        touchArrowMaxScaleY = shotArrowRect.rect.height * VarList.touchArrowMaxScale;

        InitEventListener();

        lintPos = new Vector3[2];

        // Zero-duration scale to 0 so the first press grows the marker from nothing.
        aimImage.transform.DOScale(0, 0);
        aimImage.SetActive(false);

        shotHead.transform.position = ballFirstPos.position;
        shotArrow.transform.position = ballFirstPos.position;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Ignores presses while a gesture is already active or before a ball is ready.
        if (!isClick && isShotReady)
        {
            // Pausing stops a shrink tween left from the last release, whose completion would
            // otherwise hide the marker again.
            aimImage.transform.DOPause();
            aimImage.transform.DOScale(1, 0.1f);

            Vector3 screenToWorldPosition = Camera.main.ScreenToWorldPoint(eventData.position);
            aimImage.transform.position = new Vector3(screenToWorldPosition.x, screenToWorldPosition.y, 0);
            aimImage.SetActive(true);

            downPos = eventData.position;
            renewPos = eventData.position;

            isClick = true;
            isPossibleShot = false;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (O_PlayerBall != null)
        {
            // Layer 11 gets restricted, clamped aiming; every other layer aims freely.
            if (O_PlayerBall.layer == 11)
            {
                if (isClick && isShotReady)                                                                                                     // ghost ball.
                {
                    isDrag = true;
                    touchDir = downPos - eventData.position;
                    // Scaled so length ignores resolution: on a 1000-pixel-tall screen a 100-pixel
                    // drag measures 100 × 20 / 1000 = 2.
                    float length = touchDir.magnitude * VarList.touchLeghtFix;

                    if (length < VarList.touchMinRange)
                    {
                        dragAmount = 0;

                        shotArrow.gameObject.SetActive(false);
                        isPossibleShot = false;
                    }
                    else
                    {
                        // Unsigned angle in 0..180, so the y sign check below is what limits
                        // aiming to the upper half.
                        float angle = Vector2.Angle(touchDir, new Vector2(1, 0));

                        if (angle > mostMinAngle && angle < mostMaxAngle && touchDir.y > 0)
                        {
                            shotArrow.gameObject.SetActive(true);
                            aimImage.SetActive(true);

                            if (angle > minAngle && angle < maxAngle && touchDir.y > 0)
                            {
                                shotArrow.transform.up = touchDir;
                                dir = touchDir.normalized;
                            }
                            else
                            {
                                // Outside the clamp bounds the direction snaps to touchAngleMax
                                // above horizontal on the side the drag points to, for example 20°
                                // up-right or 20° up-left.
                                if (touchDir.x > 0)
                                {
                                    Quaternion rotation = Quaternion.Euler(0, 0, VarList.touchAngleMax);

                                    Vector3 newVec = rotation * Vector3.right;

                                    shotArrow.transform.up = newVec;
                                    dir = newVec;
                                }
                                else
                                {
                                    Quaternion rotation = Quaternion.Euler(0, 0, -VarList.touchAngleMax);

                                    Vector3 newVec = rotation * Vector3.left;

                                    shotArrow.transform.up = newVec;
                                    dir = newVec;
                                }
                            }

                            // Pull fraction: with touchMinRange about 0.906 and touchMaxRange
                            // three times that, a length of 2.264 gives (2.264 − 0.906) / 2.717,
                            // about 0.5.
                            if (length < VarList.touchMaxRange + VarList.touchMinRange)
                            {
                                dragAmount = (length - VarList.touchMinRange) / VarList.touchMaxRange;
                                
                                float newRectSize = Mathf.Lerp(touchArrowMinScaleY, touchArrowMaxScaleY, dragAmount);
                                shotArrowRect.sizeDelta = new Vector2(shotArrowRect.rect.width, newRectSize);

                                // The head lowers in step with the pull and reaches ballMaxDownPos
                                // at full strength.
                                float headYPos = Mathf.Lerp(ballFirstPos.position.y, ballMaxDownPos.position.y, dragAmount);
                                Vector3 lineVec = new Vector3(shotHead.position.x, headYPos, shotHead.position.z);

                                shotHead.position = lineVec;
                                shotArrow.gameObject.SetActive(true);

                                isPossibleShot = true;
                                // Re-read from the arrow so dir matches the clamped or direct
                                // angle just applied.
                                dir = shotArrow.transform.up.normalized;
                            }
                            else
                            {
                                // Past the full range the pull saturates at 1 and the visuals hold
                                // at their maximum.
                                dragAmount = 1;
                                shotArrowRect.sizeDelta = new Vector2(shotArrowRect.rect.width, touchArrowMaxScaleY);

                                Vector3 lineVec = new Vector3(shotHead.position.x, ballMaxDownPos.position.y, shotHead.position.z);

                                shotHead.position = lineVec;
                                shotArrow.gameObject.SetActive(true);

                                isPossibleShot = true;
                                dir = shotArrow.transform.up.normalized;
                            }
                        }
                        else
                        {
                            // A drag pointing level or downward resets the head and hides the
                            // arrow and marker, so releasing then cancels.
                            shotHead.position = ballFirstPos.position;
                            isPossibleShot = false;

                            shotArrow.gameObject.SetActive(false);
                            aimImage.SetActive(false);
                        }
                    }
                    renewPos = eventData.position;
                }
            }
            else
            {
                if (isClick && isShotReady)                                                                                                     
                {
                    isDrag = true;
                    touchDir = downPos - eventData.position;
                    float newDis = touchDir.magnitude * VarList.touchLeghtFix;

                    // Any direction is accepted here, including downward ones.
                    dir = touchDir.normalized;

                    if (newDis < VarList.touchMinRange)
                    {
                        dragAmount = 0;

                        shotArrow.gameObject.SetActive(false);
                        isPossibleShot = false;
                    }
                    else if (newDis < VarList.touchMaxRange + VarList.touchMinRange)
                    {
                        dragAmount = (newDis - VarList.touchMinRange) / VarList.touchMaxRange;

                        float newRectSize = Mathf.Lerp(touchArrowMinScaleY, touchArrowMaxScaleY, dragAmount);
                        shotArrowRect.sizeDelta = new Vector2(shotArrowRect.rect.width, newRectSize);

                        float headYPos = Mathf.Lerp(ballFirstPos.position.y, ballMaxDownPos.position.y, dragAmount);
                        Vector3 lineVec = new Vector3(shotHead.position.x, headYPos, shotHead.position.z);

                        shotHead.position = lineVec;
                        shotArrow.gameObject.SetActive(true);
                        shotArrow.transform.up = touchDir;

                        isPossibleShot = true;
                    }
                    else
                    {
                        dragAmount = 1;
                        shotArrowRect.sizeDelta = new Vector2(shotArrowRect.rect.width, touchArrowMaxScaleY);

                        Vector3 lineVec = new Vector3(shotHead.position.x, ballMaxDownPos.position.y, shotHead.position.z);

                        shotHead.position = lineVec;
                        shotArrow.gameObject.SetActive(true);
                        shotArrow.transform.up = touchDir;

                        isPossibleShot = true;
                    }

                    renewPos = eventData.position;
                }
            }
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Fires only for a ready, dragged gesture with a valid pull; a short or rejected drag
        // falls to the cancel branch below.
        if (isClick && isDrag && isPossibleShot && isShotReady)
        {
            shotArrow.gameObject.SetActive(false);

            isDrag = false;
            upPos = eventData.position;
            isClick = false;

            M_GameManager.Instance.isShot = true;

            Vector2 direction = (upPos - downPos).normalized;
            // For example a 0.5 pull gives 400 + 0.5 × 1100 = 950.
            float power = Mathf.Lerp(VarList.strokePowerMin, VarList.strokePowerMax, dragAmount);

            if (O_PlayerBall.layer == 11)
            {
                // Layer 11 ignores the pull: fixed strokePowerGhost and zero gravity.
                power = VarList.strokePowerGhost;
                O_PlayerBall_Rigidbody.gravityScale = VarList.gravityScaleGhost;
                M_EventManager.Instance.PostNotification(EVENT_TYPE.BLOCK_TRIGGER_CONTROL, this, true);
            }
            else
            {
                O_PlayerBall_Rigidbody.gravityScale = VarList.gravityScale;
                M_EventManager.Instance.PostNotification(EVENT_TYPE.BLOCK_TRIGGER_CONTROL, this, false);
            }

            M_EventManager.Instance.PostNotification(EVENT_TYPE.INACTIVE_BALL_INFO, this, false);

            // This panel listens for READY_SHOT itself, so the false also clears its own
            // isShotReady until a later true.
            M_EventManager.Instance.PostNotification(EVENT_TYPE.READY_SHOT, this, false);
            
            isPossibleShot = false;
            O_PlayerBall.GetComponent<Collider2D>().enabled = true;

            aimImage.transform.DOPause();
            aimImage.transform.DOScale(0, 0.1f).OnComplete(() =>
            {
                aimImage.SetActive(false);
            });

            M_EventManager.Instance.PostNotification(EVENT_TYPE.TUTORIAL_READY_3, this);

            // dir points opposite the drag; it is negated here and negated again in ShotCor, so
            // the force acts along dir.
            StartCoroutine(ShotCor(-dir, power));
        }
        else if (isClick && !isPossibleShot)
        {
            isDrag = false;
            upPos = eventData.position;
            isClick = false;
            isPossibleShot = false;

            aimImage.transform.DOPause();
            aimImage.transform.DOScale(0, 0.1f).OnComplete(() =>
            {
                aimImage.SetActive(false);
            });
        }
    }

    /// <summary>
    /// Returns the shot head to rest height with a small punch and applies the force 0.05 s later,
    /// as the head arrives; after another 0.5 s the head drops below ballMaxDownPos.
    /// </summary>
    public IEnumerator ShotCor(Vector2 tmpDirection, float tmpPower)
    {
        shotHead.DOMoveY(ballFirstPos.position.y, 0.05f).SetEase(Ease.Linear).OnComplete(() =>
        {
            shotHead.DOPunchPosition(new Vector3(0, 0.4f, 0), 0.05f, 1);
        });

        yield return new WaitForSeconds(0.05f);

        // Example: a drag straight down gives dir (0,1), tmpDirection (0,−1) and forceVec (0,
        // power), pushing the ball upward.
        Vector2 forceVec = -new Vector2(tmpDirection.x * tmpPower, tmpDirection.y * tmpPower);
        O_PlayerBall_Rigidbody.AddForce(forceVec);

        if(O_PlayerBall.layer == 12)
        {
            // Only layer-12 balls share the applied force, as this event's param.
            M_EventManager.Instance.PostNotification(EVENT_TYPE.SHOT_RELAY_BALL, this, forceVec);
        }
        
        yield return new WaitForSeconds(0.5f);
        // InBack easing lifts the head slightly before it drops one unit below ballMaxDownPos.
        shotHead.DOMoveY(ballMaxDownPos.position.y - 1.0f, 0.4f).SetEase(Ease.InBack);
    }
}
