/*
 * Keeps a shadow sprite under an owner object every frame and fades it out once the owner starts
 * dying. Awake records the sprite's authored scale and finds the owner's SpawnableObject. Update
 * then places the sprite either at the x,z guide or at the owner plus a fixed offset, with a
 * chosen height. It gives the sprite a 90 degree pitch and a chosen yaw, and shrinks it with
 * distance from a scale reference. Positioning, rotation and scaling need the sprite, x,z guide
 * and owner all set, while the fade needs only the sprite and a SpawnableObject.
 */
using UnityEngine;

public class BlobShadow : MonoBehaviour
{
    public GameObject m_owner;					// Something to bind the shadow to
    public Transform m_xzGuide;					// Supplies the shadow's x,z position

    public Transform m_yawGuide;				// A reference transform just for the yaw
    public float m_yawGuideOffset;				// Offset from this for fine tuning the roation

    public GameObject m_blobSprite;				// The shadow sprite, faded out when the owner dies

    public float m_forceYawAngle;
    public bool m_bUseForceYawAngle;
    public bool m_bUseForceOffset;
    public Vector3 m_forceOffset = Vector3.zero;

    public bool m_bUsePrefabPosition = false;

    public Transform m_shadowScaleRef;
    public float m_shadowRateChange = 0.125f;
    public float m_extraHeighOffset;

    public bool m_resetYPosition;				// So that no matter the position of the owner, the shadow always stays close to the ground
    public float m_resetYHeight = 0.25f;

    /// <summary>
    /// Base for distance scaling, so each frame scales from the authored size rather than
    /// compounding on the previous frame.
    /// </summary>
    private Vector3 m_originalScale;

    private SpawnableObject m_spawnable;
    private bool m_bDying;
    public float m_shadowFadeOnDeathTime = 1.5f;
    /// <summary>
    /// Set once, since the dying check stops running after m_bDying becomes true.
    /// </summary>
    private float m_deathStart;

    private void Awake()
    {
        if ( m_blobSprite != null )
        {
            m_originalScale = m_blobSprite.transform.localScale;
        }
        if ( m_owner != null )
        {
            m_spawnable = m_owner.GetComponentInChildren<SpawnableObject>();
        }
        m_bDying = false;
    }

    void Update()
    {
        if ( m_spawnable != null && !m_bDying )
        {
            // Nothing ever resets m_bDying, so the fade only runs one way.
            m_bDying = ( m_spawnable.IsDeadOrDying() || m_spawnable.IsRetiring() );
            if ( m_bDying )
            {
                m_deathStart = Time.time;
            }
        }

        // Update the overall position
        if ( m_blobSprite != null && m_xzGuide != null && m_owner != null	) 
        {
            // Prefab position leaves the sprite where it is, but rotation and scaling below still
            // apply.
            if ( m_bUsePrefabPosition )
            {
                // Do nothing
            }
            else if ( !m_bUseForceOffset )
            {
                // Height starts from the owner; only x and z come from the guide.
                Vector3 xzVector = m_owner.transform.position;
                xzVector.x = m_xzGuide.position.x;
                xzVector.z = m_xzGuide.position.z;

                if ( m_resetYPosition )
                {
                    // Height ignores the owner, e.g. 0.25 plus an extra offset of 0.1 gives 0.35
                    // whether the owner is on the ground or in the air.
                    xzVector.y = m_resetYHeight + m_extraHeighOffset;
                }
                else
                {
                    xzVector.y = xzVector.y + m_extraHeighOffset;
                }


                m_blobSprite.transform.position = xzVector;
            }
            else
            {
                // The x,z guide is not used for position here, though it must still be non-null
                // for this block to run.
                Vector3 xzVector = m_owner.transform.position + m_forceOffset;
                if ( m_resetYPosition )
                {
                    xzVector.y = m_resetYHeight + m_extraHeighOffset;
                }
                else
                {
                    xzVector.y = xzVector.y + m_extraHeighOffset;
                }

                m_blobSprite.transform.position = xzVector;
            }

            Quaternion newQuaternion = new Quaternion();
            Vector3 eulers = newQuaternion.eulerAngles;
            // Pitch is always 90 degrees and roll is zeroed; the three branches differ only in
            // yaw.
            eulers.x = 90f;
            if ( m_bUseForceYawAngle )
            {
                eulers.y = m_forceYawAngle;
                eulers.z = 0f;
                newQuaternion.eulerAngles = eulers;
                // This branch sets world rotation, while the other two set localRotation, so their
                // result depends on the sprite's parent.
                m_blobSprite.transform.rotation = newQuaternion;	// this is the global rotation
            }
            else if ( m_yawGuide == null )
            {
                // Use the quaternion from the owner for the shadow
                eulers.y = m_owner.transform.localRotation.eulerAngles.y;
                eulers.z = 0f;
                newQuaternion.eulerAngles = eulers;
                m_blobSprite.transform.localRotation = newQuaternion;
            }
            else
            {
                // Use the yaw-reference (e.g a camera) for the shadow
                eulers.y = m_yawGuide.localRotation.eulerAngles.y + m_yawGuideOffset;
                eulers.z = 0f;
                newQuaternion.eulerAngles = eulers;
                m_blobSprite.transform.localRotation = newQuaternion;
            }

            // Check if it has a scale guide..
            if ( m_shadowScaleRef != null )
            {
                float distance = Mathf.Abs( ( m_shadowScaleRef.position - m_owner.transform.position ).magnitude );
                Vector3 newScale = m_originalScale;
                // Factor is 1/(1 + distance * rate): at distance 8 with rate 0.125 it is 0.5,
                // halving the original scale, and at distance 0 the scale is unchanged.
                newScale = newScale * ( ( 1f / ( 1f + ( distance * m_shadowRateChange ) ) ) );
                m_blobSprite.transform.localScale = newScale;
            }

        }

        if ( m_bDying && m_blobSprite!= null)
        {
            float elapsed = Time.time - m_deathStart;
            // Linear fade: with 1.5 seconds, alpha is 0.5 after 0.75 seconds, and the clamp holds
            // it at 0 after that.
            float alpha = 1f - elapsed/m_shadowFadeOnDeathTime;
            alpha = Mathf.Clamp( alpha, 0f, 1f );
            if ( m_blobSprite.renderer != null && m_blobSprite.renderer.material != null )
            {
                Color col = m_blobSprite.renderer.material.color;
                col.a = alpha;
                m_blobSprite.renderer.material.color = col;
            }
        }
    }

    void Start()
    {

    }
}
