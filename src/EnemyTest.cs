/*
 * Moves a Rigidbody along x in alternating random phases: moving at a random speed for 2 to 6
 * seconds, then idle for 1 to 4 seconds. Spin and rotation are reset whenever it starts moving
 * again. If it starts moving while more than 10 units from its start, the speed is pointed back
 * toward the start.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class EnemyTest : MonoBehaviour
{
    enum State { IDLE, MOVING };

    State state;

    float timeout;
    float vel;
    Rigidbody _body;
    Transform _transform;

    private Vector3 startPos;

    // Use this for initialization
    void Start()
    {
        _body = rigidbody;
        _transform = transform;
        startPos = _transform.position;

        state = State.MOVING;
        timeout = UnityEngine.Random.Range(2f, 6f);
        vel = UnityEngine.Random.Range(-10f, 11f);
    }

    void FixedUpdate()
    {
        timeout -= Time.deltaTime;
        if (state == State.IDLE)
        {
            if (timeout <= 0)
            {
                state = State.MOVING;
                timeout = UnityEngine.Random.Range(2f, 6f);
                vel = UnityEngine.Random.Range(-10f, 11f);

                _body.angularVelocity = new Vector3(0f, 0f, 0f);
                _body.rotation = Quaternion.identity;

                float xPos = _transform.position.x;

                // E.g. with start x 0, position 12 and vel 5, vel becomes -5; a vel already
                // heading back is kept.
                if (Mathf.Abs(xPos - startPos.x) > 10)
                {
                    if (xPos > startPos.x && vel > 0)
                        vel = -vel;
                    else if (xPos < startPos.x && vel < 0)
                        vel = -vel;
                }
            }
        }
        else if (state == State.MOVING)
        {
            if (timeout <= 0)
            {
                state = State.IDLE;
                timeout = UnityEngine.Random.Range(1f, 4f);
                vel = 0f;
            }
        }

        Vector3 newVel = new Vector3(vel, 0f, 0f);
        // Velocity is rewritten every physics step, so y and z velocity stay 0.
        _body.velocity = newVel;
    }
}
