/*
 * Grows the object's scale from 0.1 to a diameter of 10, holds it there for 30 seconds, then
 * shrinks it back to 0.1 and asks NetworkCriticalPathStrict to run TerminateStasisGrenade by name.
 * While the object exists, it scans its current radius every half second and also reacts to
 * trigger entries. Each collider found gets a SlowMotionComponent or has its existing one
 * refreshed. Units pass a stricter depth test than other objects.
 */
using UnityEngine;

public class StasisGrenade : SpawnableObject
{
    float currentTime;
    float maxTime;
    float checkTime;
    float radius;
    Vector3 targetScale;

    // Use this for initialization
    void Start()
    {
        transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);        
        radius = 5f;
        // The diameter is twice the radius, so the target is 10, which is exactly the ceiling of
        // the clamp in SetTargetScale.
        SetTargetScale(radius * 2.0f);
        maxTime = 30f;
        currentTime = maxTime;
    }
	
	// Update is called once per frame
	void Update ()
    {
        if (currentTime > 0f)
        {
            // The timer counts down only while it is positive. The first time it drops below zero,
            // it is pinned at zero and the shrink target is set once.
            currentTime -= Time.deltaTime;

            if (currentTime < 0f)
            {
                currentTime = 0f;
                SetTargetScale(0.1f);
            }
        }

        // The lerp with factor 3 times deltaTime covers part of the remaining gap each frame and
        // never reaches the target exactly. Snapping once within 0.1 lets this exact comparison
        // stop the lerp.
        if (transform.localScale.x != targetScale.x)
        {
            transform.localScale = Vector3.Lerp(transform.localScale, targetScale, 3.0f * Time.deltaTime);
            if (Mathf.Abs(transform.localScale.x - targetScale.x) <= 0.1f)
            {
                transform.localScale = targetScale;
            }
        }
        

        if (checkTime > 0f)
        {
            checkTime -= Time.deltaTime;
        }
        else
        {
            // checkTime starts at zero, so the first scan runs on the first frame and then every
            // 0.5 seconds.
            checkTime = 0.5f;
            CheckObjects();
        }        

        // The shrink target of 0.1 is reached through the snap above, so this fires only after the
        // timer has run out and the object has fully shrunk.
        if (transform.localScale.x <= 0.1f && currentTime <= 0f)
        {
            NetworkCriticalPathStrict("TerminateStasisGrenade");
        }
    }

    void OnTriggerEnter(Collider col)
    {
        AddSelective(col);
    }

    void AddSelective(Collider col)
    {
        if (col.gameObject.GetComponent<Unit>())
        {
            // A unit counts only when its centre lies within the current radius minus 30% of its
            // capsule radius. For example, at scale 10 with capsule radius 1, the centre must be
            // within 4.7.
            if (Vector3.Distance(transform.position, col.gameObject.transform.position) <= transform.localScale.x * 0.5f - col.gameObject.GetComponent<CapsuleCollider>().radius * 0.3f)
            {
                AddSlowMotionComponent(col.gameObject);
            }
        }
        else
        {
            AddSlowMotionComponent(col.gameObject);
        }       
    }
    
    void CheckObjects()
    {
        // The overlap radius is half the x scale, matching the diameter held in targetScale, so
        // the scanned area follows the growing and shrinking.
        Collider[] hits = Physics.OverlapSphere(transform.position, transform.localScale.x * 0.5f);

        foreach (Collider hit in hits)
        {
            AddSelective(hit);
        }
    }

    void AddSlowMotionComponent(GameObject target)
    {
        // An existing component is refreshed through ResetTime instead of a second one being
        // added.
        if (target.GetComponent<SlowMotionComponent>() == null)
        {
            target.AddComponent<SlowMotionComponent>();
        }
        else
        {
            target.GetComponent<SlowMotionComponent>().ResetTime();
        }
    }

    protected void TerminateStasisGrenade()
    {
        Destroy(gameObject);
    }

    void SetTargetScale(float val)
    {
        float clampedVal = Mathf.Clamp(val, 0f, 10.0f);
        targetScale = new Vector3(clampedVal, clampedVal, clampedVal);
    }

}
