/*
 * A solid block that pays coins on every player-ball collision and stays in place. Each hit posts
 * GAIN_COIN and a coin particle event at the ball's position.
 */
using UnityEngine;
using ZennoVia.EnumList;
using ZennoVia.EventManager;

public class O_CoinBlock : MonoBehaviour
{

    private int coinAmount;
    private M_SoundManager soundManager;

    private void Start()
    {
        soundManager = M_SoundManager.Instance;
        // The double-coin purchase is read once, at Start.
        if(M_DataManager.Instance.dbUser.isBuyDoubleCoin)
        {
            coinAmount = VarList.moneyBlockAmount * 2;
        }
        else
        {
            coinAmount = VarList.moneyBlockAmount;
        }
    }

    public void OnCollisionEnter2D(Collision2D col)
    {
        if (col.collider.tag.Equals("PlayerBall"))
        {
            soundManager.oneCoin.Play();
            M_EventManager.Instance.PostNotification(EVENT_TYPE.GAIN_COIN, this, coinAmount);
            M_EventManager.Instance.PostNotification(EVENT_TYPE.CREATE_GET_COIN_PARTICLE, this, col.transform.position);
        }
    }

}
