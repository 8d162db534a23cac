/*
 * Plays a banner reveal. DisplayBannerWithDelay colours the pieces and text, turns on each direct
 * child named BannerPiece one by one, and starts a scale-up-and-back wave on each. It then waits
 * until the flagged piece finishes, pops the BannerText child in, holds for endDelay seconds, and
 * can scale the banner out, run afterAction and destroy it. The setters must be called before the
 * coroutine starts. ResetBanner hides the pieces and zero-scales the text so the banner can be
 * shown again.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PulseBanner : MonoBehaviour
{

    /// <summary>
    /// Starts true and only AnimateBannerPiece clears it, for the flagged piece; the text stage
    /// waits on it.
    /// </summary>
    private bool animating = true;
    /// <summary>
    /// Seconds between turning on pieces; a WaitForSeconds yield resumes on a later frame, so
    /// pieces are at least one frame apart however small this is.
    /// </summary>
    private float bannerPieceSpeed = 0.0005f;
    /// <summary>
    /// Peak scale of each piece in the wave before it returns to 1.
    /// </summary>
    private float bannerScaleUpForWave = 1.45f;

    public Color imageColour;
    public Color textColour;

    public bool removeAfter;
    public Action afterAction;

    private AudioClip banner_animate_sound;
    private AudioClip banner_text_sound;

    /// <summary>
    /// endDelay is how long the finished banner stays up before the optional removal.
    /// </summary>
    public IEnumerator DisplayBannerWithDelay(float delay, float endDelay = 3f)
    {
        SetColors();

        int childCount = transform.childCount;

        if (banner_animate_sound != null)
        {
            SoundManager.Instance.PlaySFXDuck(banner_animate_sound, 1f, 1.1f);
        }

        //This will show each piece of the banner
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (child.transform.name == "BannerPiece")
            {
                GameObject bannerPiece = child.transform.gameObject;
                bannerPiece.SetActive(true);
                // The flag goes to the child at index childCount - 8; with 20 children that is
                // index 12. The wait below ends only if that child is named BannerPiece.
                StartCoroutine(AnimateBannerPiece(bannerPiece, i == transform.childCount - 8));
                yield return new WaitForSeconds(bannerPieceSpeed);
            }
        }

        while (animating)
        {
            yield return null;
        }

        //This animates the mesh text in
        if (banner_text_sound != null)
        {
            SoundManager.Instance.PlaySFX(banner_text_sound, 1f);
        }

        // Scales the text from 0 past full size to 1.1, then settles it back to 1.
        yield return StartCoroutine(AnimateHelper.SmoothStepGameObjectScale(transform.Find("BannerText").gameObject, 0f, 1.1f, 2.5f));
        yield return StartCoroutine(AnimateHelper.SmoothStepGameObjectScale(transform.Find("BannerText").gameObject, 1.1f, 1f, 2.5f));

        yield return new WaitForSeconds(endDelay);

        if (removeAfter)
        {
            // scale this thing down
            yield return StartCoroutine(AnimateHelper.SmoothStepGameObjectScale(transform.gameObject, 1f, 0f, 2f, false, true));

            if (afterAction != null)
            {
                // Runs before Destroy, while the banner object still exists.
                afterAction();
            }

            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Scales the piece up to bannerScaleUpForWave and back down to 1, waiting for each step to
    /// finish before starting the next.
    /// </summary>
    private IEnumerator AnimateBannerPiece(GameObject bannerPiece, bool lastOne)
    {
        yield return StartCoroutine(AnimateHelper.SmoothStepGameObjectScale(bannerPiece, 1f, bannerScaleUpForWave, 2f, false, true));
        yield return StartCoroutine(AnimateHelper.SmoothStepGameObjectScale(bannerPiece, bannerScaleUpForWave, 1f, 2f, false, true));

        if (lastOne)
        {
            animating = false;
        }
    }

    /// <summary>
    /// transform.Find returns null when there is no BannerText child, so this and the other text
    /// calls then throw.
    /// </summary>
    public void SetText(string text)
    {
        transform.Find("BannerText").GetComponent<TextMeshProUGUI>().text = text;
    }

    public void SetTextFontSize(float size)
    {
        transform.Find("BannerText").GetComponent<TextMeshProUGUI>().fontSize = size;
    }

    public void SetRemoveAfter(bool value)
    {
        removeAfter = value;
    }

    public void SetAfterAction(Action after)
    {
        afterAction = after;
    }

    public void SetBannerPieceSpeed(float bannerSpeed)
    {
        bannerPieceSpeed = bannerSpeed;
    }

    public void SetBannerScaleUpForWave(float scale)
    {
        bannerScaleUpForWave = scale;
    }

    public void SetBannerAnimateSound(AudioClip clip)
    {
        banner_animate_sound = clip;
    }

    public void SetBannerTextSound(AudioClip clip)
    {
        banner_text_sound = clip;
    }

    /// <summary>
    /// Only direct children are checked by name, so the colours must be set before
    /// DisplayBannerWithDelay, which calls this first.
    /// </summary>
    public void SetColors()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (child.transform.name == "BannerPiece")
            {
                child.GetComponent<Image>().color = imageColour;
            }
        }

        transform.Find("BannerText").GetComponent<TextMeshProUGUI>().color = textColour;
    }

    /// <summary>
    /// GetComponentsInChildren skips inactive objects, so only pieces that are still showing are
    /// turned off here.
    /// </summary>
    public void ResetBanner()
    {
        foreach (Image pieces in transform.GetComponentsInChildren<Image>())
        {
            if (pieces.transform.name == "BannerPiece")
            {
                pieces.gameObject.SetActive(false);
            }
        }

        transform.Find("BannerText").localScale = Vector3.zero;
    }
}
