/*
 * Scales a rigidbody's linear and angular velocity by (1 - Friction) on every physics step, so 0
 * leaves the motion as it is and 1 stops it.
 */
using System;
using UnityEngine;

public class FrictionJoint3D : MonoBehaviour
{
    [Range(0, 1)]
    public float Friction;
    protected Rigidbody Rigidbody;


    private void Awake()
    {
        Rigidbody = GetComponent<Rigidbody>();
    }

    private void FixedUpdate()
    {
        Rigidbody.velocity *= (1-Friction);
        Rigidbody.angularVelocity *= (1-Friction);
    }
}
