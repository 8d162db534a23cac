/*
 * Shows a flat marker on a block. Once Begin is called, it widens to double the block's x and z
 * size while fading out, then destroys itself. Start caches the renderer's material, Begin sets
 * position, scale and clock, and Update drives fade and growth each frame.
 */
using UnityEngine;

public class AccuracyMarker : MonoBehaviour
{
    const float scaleFactor = 2.0f;

    float duration;
    float timer;
    public bool started;

    float progress;
    Vector3 startScale;
    Vector3 targetScale;

    Renderer rend;
    Material mat;

    public void Start()
    {
        rend = GetComponent<Renderer>();

        if(rend)
          mat = rend.material;
    }

    void Update()
    {
        if(started)
        {
            // This is the fraction of duration elapsed since Begin. With duration 1, 0.25 s in
            // gives alpha 0.75 and SmoothStep 0.15625 of the growth.
            progress = (Time.time - timer) / duration;

            if(mat != null)
            {
                Color c = mat.color;
                c.a = 1 - progress;
                mat.color = c;
            }
            Vector3 targetScale = Vector3.Lerp(startScale, this.targetScale, Mathf.SmoothStep(0.0f, 1.0f, progress));
                transform.localScale = targetScale;

            // Removal waits until progress passes 1, after the final full-size, transparent frame.
            if(progress > 1.0f)
                Destroy(gameObject);
        }
    }

    public void Begin(Vector3 blockScale, Vector3 blockPos, float duration = 1.0f)
    {
           const float yScaleOffset = 0.01f;
           Vector3 pos = blockPos;
           pos.y -= 0.1f; // we need to move the  y -axis to the center of the block.. but we can move it only by this amount
            pos.y += yScaleOffset;// a little z - fighting won't be possible
        // The net y is blockPos.y minus 0.09.
        transform.position = pos;
        // y stays at the offset so the marker remains flat.
        startScale = new Vector3(blockScale.x, yScaleOffset, blockScale.z);
        targetScale = startScale * scaleFactor;
        targetScale.y = yScaleOffset;

        transform.localScale = startScale;

        timer = Time.time;
        this.duration = duration;

        started = true;
    }
}
