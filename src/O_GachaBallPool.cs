/*
 * Scatters its child balls at random points inside the rectangle set by the two corner transforms,
 * with random draw orders. It keeps their rigidbodies so AddForceBall can kick every ball in a
 * random direction with the same strength.
 */
using UnityEngine;

public class O_GachaBallPool : MonoBehaviour
{

    Rigidbody2D[] balls;
    public Transform topLeft;
    public Transform bottomRight;
    void Start()
    {
        int childCnt = transform.childCount;
        balls = new Rigidbody2D[childCnt];
        for (int a = 0; a < childCnt; a++)
        {
            Transform tmpTrans = transform.GetChild(a);
            tmpTrans.localPosition = new Vector3(Random.Range(topLeft.localPosition.x, bottomRight.localPosition.x), Random.Range(bottomRight.localPosition.y, topLeft.localPosition.y), tmpTrans.position.z);
            // The integer Random.Range excludes its upper bound, so the order is 1, 2 or 3.
            tmpTrans.GetComponent<SpriteRenderer>().sortingOrder = Random.Range(1, 4);
            balls[a] = tmpTrans.GetComponent<Rigidbody2D>();
        }
    }

    public void AddForceBall()
    {
        M_SoundManager.Instance.kick.Play();
        foreach (Rigidbody2D r in balls)
        {
            // Each ball gets a random unit direction times 1000.
            r.AddForce(new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f)).normalized * 1000);
        }
    }
}
