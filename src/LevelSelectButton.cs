/*
 * A level select tile that caches its background, lock icon and label from the LevelButtonGraphics
 * child in Awake. SetLocked keeps the locked flag, the lock icon sprite and the tile background in
 * step.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LevelSelectButton : MonoBehaviour
{
    public Color colorTint;

    public Sprite lockedSprite;
    public Sprite unlockedSprite;

    public Sprite lockedTile;
    public Sprite unlockedTile;

    Image backgroundImage;
    TextMeshProUGUI text;
    Image lockIcon;

    private bool locked = true;

    void Awake()
    {
        // These lookups assume the full child path exists. A missing child makes Find return null
        // and the chained call throws, while the warning below only covers a missing text
        // component.
        backgroundImage = transform.Find("LevelButtonGraphics").Find("Background").gameObject.GetComponent<Image>();
        lockIcon = transform.Find("LevelButtonGraphics").Find("LockIcon").gameObject.GetComponent<Image>();
        text =  transform.Find("LevelButtonGraphics").Find("Text").gameObject.GetComponent<TextMeshProUGUI>();
        if (text == null)
        {
            Debug.LogWarning("Component not found");
        }

        colorTint = Color.grey;
        locked = true;
    }

    public void SetColorTint(Color c)
    {
        backgroundImage.color = c;
    }

    /// <summary>
    /// Only swaps the sprite; the locked field is updated by SetLocked, which calls this.
    /// </summary>
    public void SetTileBackground(bool locked)
    {
        if (locked) {
            backgroundImage.GetComponent<Image>().sprite = lockedTile;
        } else {
            backgroundImage.GetComponent<Image>().sprite = unlockedTile;
        }
    } 

    public void SetText(string s)
    {
        text.text = s;
    }

    public void SetLocked(bool locked)
    {
        this.locked = locked;
        lockIcon.sprite = locked ? lockedSprite : unlockedSprite;
        SetTileBackground(locked);
    }

    public bool IsLocked()
    {
        return this.locked;
    }

    
}
