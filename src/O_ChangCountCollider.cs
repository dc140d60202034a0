/*
 * The child trigger of a change-count object switches between an armed state, which is yellow and
 * a trigger, and a spent state, which is gray and solid. The first player ball to enter while the
 * trigger is armed disarms it and hands the ball to the parent's ShotBall sequence. That sequence
 * later removes the ball from the list and re-arms the trigger.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections.Generic;

public class O_ChangCountCollider : MonoBehaviour
{

    private O_ChangCount changeCount;
    private SpriteRenderer switchImage;
    /// <summary>
    /// Lists the balls currently being processed, so a ball that re-enters during its own sequence
    /// does not start a second one.
    /// </summary>
    private List<Transform> transList = new List<Transform>();
    private Collider2D collider;
    private M_SoundManager soundManager;

    private void Start()
    {
        soundManager = M_SoundManager.Instance;
    }

    private void Awake()
    {
        changeCount = transform.parent.GetComponent<O_ChangCount>();
        switchImage = GetComponent<SpriteRenderer>();
        collider = GetComponent<Collider2D>();
        // Every instance starts armed.
        ActiveControl(true);
    }

    public void ActiveControl(bool isActive)
    {
        if (isActive)
        {
            switchImage.color = Color.yellow;
            collider.isTrigger = true;
        }
        else
        {
            switchImage.color = Color.gray;
            collider.isTrigger = false;
        }
    }



    public void OnTriggerEnter2D(Collider2D col)
    {

        if (col.tag.Equals("PlayerBall"))
        {
            soundManager.changeCountReady.Play();
            bool isExistInList = false;
            // The ready sound plays on every player-ball entry, including one from a ball that is
            // already listed.
            foreach (Transform t in transList)
            {
                if (col.transform == t)
                {
                    isExistInList = true;
                    break;
                }
            }
            if (!isExistInList)
            {

                ActiveControl(false);
                transList.Add(col.transform);
                // Makes the ball pass through while it is held. The copy ball turns itself solid
                // again when it leaves a "ChangeCount" trigger.
                col.GetComponent<Collider2D>().isTrigger = true;
                O_Ball ball = col.GetComponent<O_Ball>();
                changeCount.ShotBallPlay(ball);

            }
        }
    }

    public void RemoveList(Transform param)
    {
        if (transList.Contains(param))
        {
            transList.Remove(param);
        }
    }
}
