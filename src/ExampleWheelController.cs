/*
 * Spins a Rigidbody wheel with arrow-key torque about its local X axis and passes its spin rate to
 * a material's _MotionAmount property, so the renderer's motion effect follows the wheel's angular
 * velocity.
 */
using UnityEngine;

public class ExampleWheelController : MonoBehaviour
{
    public float acceleration;
    public Renderer motionVectorRenderer;

    private Rigidbody m_Rigidbody;

    static class Uniforms
    {
        internal static readonly int _MotionAmount = Shader.PropertyToID("_MotionAmount");
    }

    void Start()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
        // The cap is raised to 100 so the wheel can spin fast enough to reach the clamp limit
        // below.
        m_Rigidbody.maxAngularVelocity = 100f;
    }

    void Update()
    {
        if (Input.GetKey(KeyCode.UpArrow))
        {
            m_Rigidbody.AddRelativeTorque(new Vector3(-1f * acceleration, 0, 0), ForceMode.Acceleration);
        }
        else if (Input.GetKey(KeyCode.DownArrow))
        {
            m_Rigidbody.AddRelativeTorque(new Vector3(1f * acceleration, 0, 0), ForceMode.Acceleration);
        }

        // Map angular velocity to wheel motion
        var motion = -m_Rigidbody.angularVelocity.x / 100f;

        if (motionVectorRenderer)
        {
            // For example, an angular velocity X of -40 gives a motion of 0.4, which is clamped to
            // 0.25.
            motionVectorRenderer.material.SetFloat(Uniforms._MotionAmount,
                    Mathf.Clamp(motion, -0.25f, 0.25f)
                );
        }
    }
}
