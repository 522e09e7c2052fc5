/*
 * Places this renderer as a flat arrow on the ground, 1.2 units from its parent Player, pointing
 * toward that player's goal. It is hidden in bomb mode, when there is no player or goal, and
 * within 10 units of the goal.
 */
using UnityEngine;

class GoalPointer : MonoBehaviour
{
    protected Player Player;
    protected SkinnedMeshRenderer Renderer;
    protected GameManager GameManager;

    private void Awake()
    {
        Player = GetComponentInParent<Player>();
        Renderer = GetComponent<SkinnedMeshRenderer>();
        GameManager = FindObjectOfType<GameManager>();
    }

    void Update()
    {
        // The bomb mode does not contain goals
        Renderer.enabled = Player != null && Player.Goal != null && MenuManager.Game_Mode != GameManager.GameMode.BOMB;

        if (!Renderer.enabled)
        {
            return;
        }

        Vector3 distance = Player.Goal.transform.position - Player.transform.position;

        // Hiding here does not stop the steps below, so the arrow is still placed while invisible.
        if(distance.magnitude < 10)
        {
            Renderer.enabled = false;
        }

        // Set Direction and Position
        transform.position = Player.transform.position + distance.normalized * 1.2f;

        // Set Rotation
        transform.rotation = Quaternion.AngleAxis(Vector3.SignedAngle(Vector3.forward, distance.normalized, Vector3.up), Vector3.up);

        // Set Height - Very Bad
        transform.position = new Vector3(transform.position.x, 0.05f, transform.position.z);
    }
}
