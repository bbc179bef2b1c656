/*
 * Each physics step passes the joystick's y component and then its x component to Move on the Tank
 * beside this component, which is looked up once in Awake.
 */
using UnityEngine;

public class TankUserControl : MonoBehaviour
{
    private Tank m_Tank;                
            
        private void Awake()
        {
            m_Tank = GetComponent<Tank>();
        }

    private void FixedUpdate()
    {
        Vector2 tankMove = Game.Instance.joystick.JoystickTouch;
        
        m_Tank.Move(tankMove.y, tankMove.x);
    }
}
