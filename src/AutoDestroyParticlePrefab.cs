/*
 * Destroys this GameObject once all four assigned particle systems have finished. Each flag
 * latches true on the first frame its system is found not alive.
 */
using UnityEngine;

public class AutoDestroyParticlePrefab : MonoBehaviour
{
    public ParticleSystem posX;
    public ParticleSystem negX;
    public ParticleSystem posZ;
    public ParticleSystem negZ;

    bool posXDead;
    bool negXDead;
    bool posZDead;
    bool negZDead;

    void  Update ()
    {
        if (!posXDead && posX != null && !posX.IsAlive())
        {
            posXDead = true;
        }

        if (!negXDead && negX != null && !negX.IsAlive())
        {
            negXDead = true;
        }
            
        if (!posZDead && posZ != null && !posZ.IsAlive())
        {
            posZDead = true;
        }

        if (!negZDead && negZ != null && !negZ.IsAlive())
        {
            negZDead = true;
        }

        // A null system never sets its flag, so the object remains unless all four fields are
        // assigned.
        if (posXDead && negXDead && posZDead && negZDead)
        {
            Destroy(gameObject);
        }
    }
}
