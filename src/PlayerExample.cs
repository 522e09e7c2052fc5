using UnityEngine;

public class PlayerExample : MonoBehaviour {

    public float moveSpeed;
    public Joystick joystick;

    private void Update()
    {
        //Just using a 2D version of a Vector3 to adjust for players facing forward instead of up
        //This can be set up a number of ways, I recommend camera or model relative for 3D games
        Vector3 moveVector = (transform.right * joystick.Horizontal + transform.forward * joystick.Vertical).normalized;
        // Normalized, so any stick deflection moves at full moveSpeed; the joystick sets only
        // direction.
        transform.Translate(moveVector * moveSpeed * Time.deltaTime);
    }
}
