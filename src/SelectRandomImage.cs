/*
 * Each time the object is enabled, its Image shows one sprite chosen at random from images.
 */
using UnityEngine;

public class SelectRandomImage : MonoBehaviour
{
    public Sprite[] images;

    void OnEnable()
    {
        int imageIndex = UnityEngine.Random.Range(0, images.Length);
        GetComponent<UnityEngine.UI.Image>().sprite = images[imageIndex];
    }
}
