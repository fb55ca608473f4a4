/*
 * Connects a child trigger collider to the Unit on its parent. Every physics step marks the path
 * clear, and each trigger enter or stay with another unit calls ResolveCollision on this unit.
 * Unity runs FixedUpdate before that step's trigger callbacks.
 */
using UnityEngine;


public class UnitTriggerScript : MonoBehaviour
{
    private Unit m_unitController;

    // Use this for initialization
    void Start()
    {
        // The object must have a parent. The Unit is cached once at Start.
        m_unitController = transform.parent.gameObject.GetComponent<Unit>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    void FixedUpdate()
    {
        if (m_unitController != null)
        {
            unitController.SetPathClear(true);
        }
    }

    void OnTriggerEnter(Collider col)
    {
        // The other unit is taken from its own trigger script when it has one, or else from a Unit
        // on the touched collider itself.
        UnitTriggerScript ut = col.gameObject.GetComponent<UnitTriggerScript>();
        if (ut != null)
        {
            unitController.ResolveCollision(ut.unitController);
        }
        else
        {
            Unit passThrough = col.gameObject.GetComponent<Unit>();
            if (passThrough != null)
            {
                unitController.ResolveCollision(passThrough);
            }
        }
    }
    public void OnTriggerStay(Collider col)
    {
        UnitTriggerScript ut = col.gameObject.GetComponent<UnitTriggerScript>();
        if (ut != null)
        {
            unitController.ResolveCollision(ut.unitController);
        }
        else
        {
            Unit passThrough = col.gameObject.GetComponent<Unit>();
            if (passThrough != null)
            {
                unitController.ResolveCollision(passThrough);
            }
        }
    }
    public void OnTriggerExit(Collider col)
    {
    }

    public Unit unitController
    {
        get { return m_unitController; }
    }
}
