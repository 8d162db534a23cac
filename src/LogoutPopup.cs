/*
 * Button handlers for a logout popup: one calls the shared logout routine, and the other plays the
 * click sound and destroys this popup object.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LogoutPopup : MonoBehaviour
{
    public void Logout()
    {
        SolriVioUtility.Logout();
    }

    public void DismissLogoutPopup()
    {
        SoundManager.Instance.PlaySFX(SoundManager.buttonClick);
        Destroy(gameObject);
    }
}
