/*
 * A UFO that drifts in a straight line while facing the camera and calls the manager's DestroyUFO
 * after 20 seconds of unpaused time or once it leaves view. A static count tracks how many exist,
 * and its sound plays at most once per UFO when it first appears.
 */
using UnityEngine;

public class UFO : MonoBehaviour
{
    Camera cam;
    public static AudioClip ufoSound = null;

    float speed;
    float wobbleSpeed = 1.0f;
    bool started = false;
    Vector3 direction;

    float deathTimer;

    static public int ufoCount = 0;

    bool soundPlayed = false;

    public bool paused = false;

    PlatformPlanetGameManager manager;

    // Start is called before the first frame update
    void Start()
    {
        deathTimer = 0.0f;

        if(ufoSound == null)
        {
            ufoSound = Resources.Load("Games/PlatformPlanet/Audio/UFO") as AudioClip;
        }

        ufoCount++;
    }

    public void SetManager(PlatformPlanetGameManager m)
    {
        manager = m;
    }

    // Update is called once per frame
    void Update()
    {
        if (!paused)
        {

            // The timer runs even before Initialize, but movement and the 20-second check wait for
            // it.
            deathTimer += Time.deltaTime;

            if (started)
            {

                if (cam != null)
                    transform.LookAt(cam.transform, Vector3.up);

                // Direction is used as given, so its length scales the speed; e.g. speed 2 over a
                // 0.02 s frame moves a unit direction 0.04 units.
                Vector3 adjust = direction * (speed * Time.deltaTime);

                Vector3 pos = transform.position;
                pos += adjust;
                transform.position = pos;

                if (deathTimer > 20.0f)
                {
                    manager.DestroyUFO(this);
                }


            }

        }
    }

    public void Initialize(Camera cam, Vector3 startPosition, Vector3 direction, float speed)
    {
        this.cam = cam;
        this.speed = speed;
        this.direction = direction;
        transform.position = startPosition;

        Animation ani = GetComponent<Animation>();

        
        wobbleSpeed = Random.Range(0.25f, 1.25f);

        ani["UFO_Wobble"].speed =  wobbleSpeed;

        started = true;
    }

    public void SetPaused(bool paused)
    {
        this.paused = paused;

        Animation ani = GetComponent<Animation>();
        // Pausing freezes the wobble animation and unpausing restores this UFO's own random speed.
        ani["UFO_Wobble"].speed = paused ? 0.0f : wobbleSpeed;
    }

    public void OnBecameVisible()
    {
        // The sound is skipped while the clip is already playing, so several UFOs do not stack it.
        if(!soundPlayed && manager.HasStarted())
        {
            soundPlayed = true;
            if(!SoundManager.Instance.IsSoundPlaying(ufoSound))
                SoundManager.Instance.PlaySFX(ufoSound, 1f, 1f, 0f, false, false);
        }
    }

    public void OnBecameInvisible()
    {
        manager.DestroyUFO(this);
    }

    public void OnDestroy()
    {
        ufoCount--;
    }
}
