/*
 * A Unit that, unless dead, slides along world X each frame at five times its current speed,
 * scaled by the X part of its facing; other lifecycle calls just defer to Unit.
 */
using UnityEngine;

public class TestVehicle : Unit
{
    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
    }

    protected override void Update()
    {
        base.Update();

        if(currentState != UnitState.STATE_DEATH)
        {
            gameObject.transform.position = gameObject.transform.position + new Vector3((Time.deltaTime * m_currentSpeed * 5f) * transform.forward.x, 0, 0);
        }
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
    }
}
