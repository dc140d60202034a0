/*
 * Three small carriers that bundle ball-related values so they can be passed as one object. One
 * holds a ball index with a velocity and a shot position. Another holds a ball transform with its
 * velocity, an in-and-out transform, a starting scale and the ball's script. The last holds a ball
 * index with a particle position. Each constructor copies its arguments into the public fields as
 * given, without checks.
 */
using DG.Tweening;
using UnityEngine;
using ZennoVia;
using ZennoVia.EnumList;

public class ChangeCountInfo
{
    public int ballIndex;
    public Vector2 ballVelocity;
    public Vector2 shotPos;

    public ChangeCountInfo(int tmpBallIndex, Vector2 tmpBallVelocity, Vector2 tmpShotPos)
    {
        this.ballIndex = tmpBallIndex;
        this.ballVelocity = tmpBallVelocity;
        this.shotPos = tmpShotPos;
    }
}

public class InAndOutInfo
{
    public int index;
    public Transform ball;
    public Vector2 velocity;
    public Transform inAndOut;
    public Vector3 firstScale;
    public O_Ball ballScript;

    public InAndOutInfo(int tmpIndex, Transform tmpBall, Vector2 tmpVelocity, Transform tmpInAndOut, Vector3 tmpFirstScale, O_Ball tmpBallScript)
    {
        this.index = tmpIndex;
        this.ball = tmpBall;
        this.velocity = tmpVelocity;
        this.inAndOut = tmpInAndOut;
        this.firstScale = tmpFirstScale;
        this.ballScript = tmpBallScript;
    }
}

public class BallParticle
{
    public int ballIndex;
    public Vector3 pos;

    public BallParticle(int tmpBallIndex, Vector3 tmpPos)
    {
        this.ballIndex = tmpBallIndex;
        this.pos = tmpPos;
    }
}
