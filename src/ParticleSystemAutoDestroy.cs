/*
 * Destroys its own GameObject as soon as the ParticleSystem on it is no longer alive.
 */
using UnityEngine;

public class ParticleSystemAutoDestroy : MonoBehaviour
{
    private ParticleSystem ps;

    public void Start()
    {
        ps = GetComponent<ParticleSystem>();
    }

    public void Update()
    {
        if (ps != null && !ps.IsAlive())
        {
            GameObject.Destroy(gameObject);
        }
    }
}
