/*
 * Grows a sprite to 2.5 times its starting x scale while fading it out, then destroys the object.
 */
using UnityEngine;
using System.Collections;




namespace Games.HoneycombHex
{
    public class DarkRune : MonoBehaviour
    {
        public float speed = 40;

        // Use this for initialization
        void Start()
        {
            // disapper with time
            StartCoroutine(Disappear(transform.localScale.x));
        }

        IEnumerator Disappear(float defaultScale)
        {
            float targetScale = defaultScale * 2.5f;

            float rest = targetScale - transform.localScale.x;
            while(rest>0)
            {
                float offset = speed * Time.deltaTime;
                // On the last step offset is cut to what is left, so x lands exactly on the
                // target; for example, start 1, target 2.5 and speed 40 at 60 fps give x = 1.667,
                // 2.333, then 2.5.
                if (rest > offset)
                {
                    rest = targetScale - (transform.localScale.x + offset);
                }
                else
                {
                    offset = rest;
                    rest = 0;
                }
                transform.localScale = new Vector3(transform.localScale.x + offset,
                    transform.localScale.y + offset, transform.localScale.z);

                // Alpha falls linearly from 1.2 at the start scale to 0 at the target.
                GetComponent<SpriteRenderer>().color = new Color(GetComponent<SpriteRenderer>().color.r, GetComponent<SpriteRenderer>().color.g, 
                    GetComponent<SpriteRenderer>().color.b, (targetScale - transform.localScale.x) * 1.2f / (targetScale - defaultScale));
                yield return null;
            }

            Destroy(gameObject);

        }
    }
}
